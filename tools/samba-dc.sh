#!/usr/bin/env bash
# Runs the Active Directory domain controller for the tests: Debian's Samba AD DC on 127.0.0.1, no DNS.
#   tools/samba-dc.sh start   installs Samba when missing, provisions once into $SAMBA_DC_DIR, loads
#                             tests/SolbeNex.Tests/Data/directory.ldif and exchange.ldif, starts samba, waits
#                             for LDAP and prints the settings as `export NAME=value` lines (eval them)
#   tools/samba-dc.sh stop    ends the samba started here (by its pid file)
set -euo pipefail
cd "$(dirname "$0")/.."
DIR=${SAMBA_DC_DIR:-/tmp/solbenex-samba}
LDIF=tests/SolbeNex.Tests/Data/directory.ldif EXCHANGE=tests/SolbeNex.Tests/Data/exchange.ldif
# the port of the WebDAV stand-in, as the Exchange server's HTTP binding in exchange.ldif names it
WEBDAV_PORT=$(sed -n 's/^msExchServerBindings: :\([0-9]*\):$/\1/p' "$EXCHANGE")
REALM=SOLBENEX.TEST DOMAIN=SOLBENEX PASSWORD='Solbe-Nex-Admin-1'
PIDFILE=$DIR/run/samba.pid

running() { [ -s "$PIDFILE" ] && [ "$(cat "/proc/$(cat "$PIDFILE")/comm" 2>/dev/null)" = samba ]; }

stop() {
  running || return 0
  local pid; pid=$(cat "$PIDFILE")
  kill "$pid"
  for _ in $(seq 100); do kill -0 "$pid" 2>/dev/null || return 0; sleep 0.1; done
  echo "samba ($pid) did not stop" >&2; return 1
}

install_packages() {
  command -v samba >/dev/null && command -v ldbadd >/dev/null && dpkg -s samba-ad-provision samba-dsdb-modules >/dev/null 2>&1 && return 0
  # keep the packages' own services from starting (policy-rc.d is read by invoke-rc.d)
  local policy=/usr/sbin/policy-rc.d own=
  [ -e $policy ] || { printf '#!/bin/sh\nexit 101\n' > $policy; chmod +x $policy; own=1; }
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends \
    samba samba-ad-dc samba-ad-provision samba-dsdb-modules ldb-tools >/dev/null
  [ -z "$own" ] || rm -f $policy
}

provision() {
  # provisioned with this data already: keep it; otherwise (new machine or changed LDIF) provision anew
  cat "$LDIF" "$EXCHANGE" | cmp -s - "$DIR/data.ldif" && return 0
  stop; rm -rf "$DIR"; mkdir -p "$DIR/run"
  samba-tool domain provision --targetdir="$DIR" --realm=$REALM --domain=$DOMAIN --host-name=dc \
    --server-role=dc --dns-backend=NONE --adminpass="$PASSWORD" \
    --option="interfaces = lo" --option="bind interfaces only = yes" --option="pid directory = $DIR/run" \
    >"$DIR/provision.log" 2>&1 || { cat "$DIR/provision.log" >&2; return 1; }
  # simple binds without TLS (System.DirectoryServices.Protocols on Linux sends credentials that way)
  sed -i 's/^\[global\]$/&\n\tldap server require strong auth = no/' "$DIR/etc/smb.conf"
  ldbadd -H "$DIR/private/sam.ldb" "$LDIF" >/dev/null
  # Exchange's schema and organisation: one run per part ending in schemaUpdateNow (see exchange.ldif)
  awk -v part="$DIR/exchange-" '{ print > (part n+0 ".ldif") } /^schemaUpdateNow:/ { n++ }' "$EXCHANGE"
  for part in "$DIR"/exchange-?.ldif; do
    ldbmodify -H "$DIR/private/sam.ldb" --option="dsdb:schema update allowed = true" "$part" >/dev/null
  done
  cat "$LDIF" "$EXCHANGE" > "$DIR/data.ldif"
}

start() {
  install_packages; provision
  if ! running; then
    if (exec 3<>/dev/tcp/127.0.0.1/389) 2>/dev/null; then echo "127.0.0.1:389 is taken by another program" >&2; return 1; fi
    samba -s "$DIR/etc/smb.conf"
    for i in $(seq 120); do
      ldbsearch -H ldap://127.0.0.1 -s base -b '' dnsHostName >/dev/null 2>&1 && break
      if [ "$i" = 120 ] || { [ "$i" -gt 10 ] && ! running; }; then
        echo "samba did not answer on 127.0.0.1:389; see /var/log/samba" >&2; return 1
      fi
      sleep 0.5
    done
  fi
  cat <<EOF
export SOLBENEX_LDAP_SERVER=127.0.0.1
export SOLBENEX_LDAP_DOMAIN=$DOMAIN
export SOLBENEX_LDAP_DNSDOMAIN=${REALM,,}
export SOLBENEX_LDAP_BASEDN=DC=solbenex,DC=test
export SOLBENEX_LDAP_USER=Administrator@${REALM,,}
export SOLBENEX_LDAP_PASSWORD=$PASSWORD
export SOLBENEX_WEBDAV_PORT=$WEBDAV_PORT
EOF
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
