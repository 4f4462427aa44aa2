#!/usr/bin/env bash
# Builds and starts the program under Mono, on Xvfb when there is no display, with the directory
# stand-in reachable (scripts/directory.sh). It runs through a copy of the mono binary named after
# the program, so that the program's single-instance check, which compares process names, sees
# another running copy. A launcher already in place and the same is kept: copying over it would
# leave a running copy with a deleted executable, which no longer counts under that name.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build src/Recovery/Recovery.csproj -nologo -v q >/dev/null
dir=src/Recovery/bin/Debug/net48
cmp -s "$(command -v mono)" "$dir/EdbRecovery" || cp -f "$(command -v mono)" "$dir/EdbRecovery"
. scripts/display.sh
export MONO_IOMAP=all
cd "$dir"
exec bash ../../../../../scripts/directory.sh ./EdbRecovery EdbRecovery.exe "$@"
