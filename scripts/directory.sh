#!/usr/bin/env bash
# Runs a command with the directory stand-in (stubs/ldap) started, and with the LDAP host names
# the program uses (rootDSE and its naming context dc=example,dc=test; Mono reads them as host
# names) mapped to 127.0.0.1 in a private hosts file, inside a private mount namespace.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/stubs/ldap/start.sh"
hosts=$(mktemp)
cat /etc/hosts > "$hosts"
printf '127.0.0.1 rootDSE\n127.0.0.1 dc=example,dc=test\n' >> "$hosts"
exec unshare -m sh -c 'mount --bind "$0" /etc/hosts && exec "$@"' "$hosts" "$@"
