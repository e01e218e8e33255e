#!/usr/bin/env bash
# The test command: installs what is missing, builds everything, starts the local mail servers
# and runs the tests under Xvfb; exits non-zero on any failure.
set -e
cd "$(dirname "$0")/.."
bash scripts/install.sh
dotnet build GuardExpress.slnx
bash scripts/mail-servers.sh start
trap 'bash scripts/mail-servers.sh stop' EXIT
MONO_IOMAP=all xvfb-run -a dotnet test tests/Tests.csproj --no-build
