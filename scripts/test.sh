#!/usr/bin/env bash
# Builds the solution and runs the tests: on Xvfb when there is no display, with the directory
# stand-in reachable (scripts/directory.sh).
set -uo pipefail
cd "$(dirname "$0")/.."
. scripts/display.sh
export MONO_IOMAP=all
bash scripts/directory.sh dotnet test PrinoVex.sln "$@"
