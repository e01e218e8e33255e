#!/usr/bin/env bash
# The local mail servers that the Alleza mail tests and the example talk to, on loopback only:
#   Postfix  SMTP 127.0.0.1:2525  (HELO from 127.0.0.1, or EHLO with AUTH CRAM-MD5, LOGIN, PLAIN
#                                  through Dovecot's auth)
#            and 127.0.0.1:2526   (the same, with AUTH as the last line of the EHLO reply)
#   Dovecot  POP3 127.0.0.1:11110 (USER/PASS and APOP)
# One mail domain, mail.test, with the users user1, user2 and user3 (passwords pass1, pass2,
# pass3); a message sent through Postfix lands in the maildirs that Dovecot serves.
# Usage, as root: scripts/mail-servers.sh start|stop   (start begins with empty mailboxes)
set -e
DIR=/var/lib/guardexpress-mail
MAIL=/var/mail/vhosts

stop() {
	postfix stop >/dev/null 2>&1 || true
	[ -f $DIR/dovecot.conf ] && dovecot -c $DIR/dovecot.conf stop >/dev/null 2>&1 || true
	sleep 1
}

wait_port() {
	for i in $(seq 1 50); do
		(exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
		sleep 0.2
	done
	echo "mail-servers: nothing listens on port $1" >&2
	return 1
}

case "$1" in
stop) stop; exit 0 ;;
start) ;;
*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac

stop
mkdir -p $DIR
rm -rf $MAIL/mail.test
mkdir -p $MAIL
chown mail:mail $MAIL

: > $DIR/users
: > $DIR/vmailbox
for n in 1 2 3; do
	echo "user$n@mail.test:{PLAIN}pass$n" >> $DIR/users
	echo "user$n@mail.test mail.test/user$n/" >> $DIR/vmailbox
done
chmod 640 $DIR/users
chown root:dovecot $DIR/users

cat > $DIR/dovecot.conf <<CONF
protocols = pop3
listen = 127.0.0.1
base_dir = /run/dovecot-guardexpress
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login cram-md5 apop
default_login_user = dovenull
default_internal_user = dovecot
log_path = $DIR/dovecot.log
mail_location = maildir:$MAIL/%d/%n
first_valid_uid = 8
pop3_uidl_format = %08Xu%08Xv
passdb {
  driver = passwd-file
  args = $DIR/users
}
userdb {
  driver = static
  args = uid=mail gid=mail home=$MAIL/%d/%n
}
service pop3-login {
  inet_listener pop3 {
    address = 127.0.0.1
    port = 11110
  }
}
service auth {
  inet_listener sasl {
    address = 127.0.0.1
    port = 12345
  }
}
CONF
dovecot -c $DIR/dovecot.conf

cp /usr/share/postfix/main.cf.debian /etc/postfix/main.cf
cp /usr/share/postfix/master.cf.dist /etc/postfix/master.cf
postconf -e \
	"myhostname = localhost" \
	"mydestination = localhost" \
	"inet_interfaces = loopback-only" \
	"inet_protocols = ipv4" \
	"mynetworks = 127.0.0.0/8" \
	"alias_maps =" "alias_database =" \
	"maillog_file = $DIR/postfix.log" \
	"smtpd_tls_security_level = none" \
	"smtpd_sasl_auth_enable = yes" \
	"smtpd_sasl_type = dovecot" \
	"smtpd_sasl_path = inet:127.0.0.1:12345" \
	"smtpd_relay_restrictions = permit_mynetworks permit_sasl_authenticated reject_unauth_destination" \
	"virtual_mailbox_domains = mail.test" \
	"virtual_mailbox_base = $MAIL" \
	"virtual_mailbox_maps = texthash:$DIR/vmailbox" \
	"virtual_uid_maps = static:8" \
	"virtual_gid_maps = static:8" \
	"virtual_minimum_uid = 1"
postconf -M "127.0.0.1:2525/inet = 127.0.0.1:2525 inet n - n - - smtpd"
postconf -M "127.0.0.1:2526/inet = 127.0.0.1:2526 inet n - n - - smtpd -o smtpd_discard_ehlo_keywords=silent-discard,enhancedstatuscodes,8bitmime,dsn,smtputf8,chunking"
postconf -F "*/*/chroot = n"
postfix start >/dev/null 2>&1

wait_port 11110
wait_port 2525
wait_port 2526
echo "mail-servers: Postfix on 127.0.0.1:2525 and :2526, Dovecot POP3 on 127.0.0.1:11110"
