#!/usr/bin/env bash
# Builds the ntdsapi stand-in and the solution, starts the Samba DC (tools/samba-dc.sh), runs all tests
# and stops the DC. Exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
[ -e /usr/include/ldap.h ] || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq libldap-dev >/dev/null; }
make -s -C stubs/ntdsapi
dotnet build SolbeNex.sln
trap 'bash tools/samba-dc.sh stop' EXIT
settings=$(bash tools/samba-dc.sh start)
eval "$settings"
dotnet test SolbeNex.sln --no-build
