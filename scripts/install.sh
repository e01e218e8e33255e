#!/usr/bin/env bash
# Installs the Debian packages the project needs, as root, when any is missing: Mono with
# Windows Forms, System.Web and the i18n encodings (Shift_JIS, ISO-2022-JP), Xvfb and a Japanese
# font for the UI texts, libgdiplus and gcc for the shell32 stand-in, libpcap for the capture
# device list, Postfix and Dovecot.
set -e
PACKAGES="mono-devel libmono-system-windows-forms4.0-cil libmono-system-web4.0-cil libmono-i18n4.0-all
	xvfb xauth fonts-ipafont-gothic libgdiplus gcc libpcap0.8 postfix dovecot-pop3d"
need=""
for p in $PACKAGES; do
	dpkg -s "$p" 2>/dev/null | grep -q "^Status: install ok installed" || need="$need $p"
done
[ -z "$need" ] && exit 0
apt-get update
echo "postfix postfix/main_mailer_type select No configuration" | debconf-set-selections
DEBIAN_FRONTEND=noninteractive apt-get install -y $need
