#!/usr/bin/env bash
# Stand-in for the Active Directory in which the export view checks the target accounts: an
# OpenLDAP server (Debian's slapd) on 127.0.0.1:389 holding sAMAccountName and
# msExchHomeServerName for three accounts (jdoe and asmith with a mailbox, nomail without).
# Starts it unless it already answers; the data lives in $LDAP_DIR (default /tmp/edb-ldap).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=${LDAP_DIR:-/tmp/edb-ldap}
answers() { ldapsearch -x -H ldap://127.0.0.1:389 -b "dc=example,dc=test" "(sAMAccountName=jdoe)" >/dev/null 2>&1; }
answers && exit 0
rm -rf "$dir"
mkdir -p "$dir/db"
sed "s#@DIR@#$dir#g; s#@HERE@#$here#g" "$here/slapd.conf" > "$dir/slapd.conf"
/usr/sbin/slapadd -f "$dir/slapd.conf" -l "$here/data.ldif" >/dev/null 2>&1
/usr/sbin/slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:389/"
for i in $(seq 50); do
  answers && exit 0
  sleep 0.1
done
echo "slapd did not start" >&2
exit 1
