#!/usr/bin/env bash
# Builds the solution and runs the tests; starts Xvfb first when there is no display.
set -uo pipefail
cd "$(dirname "$0")/.."
. scripts/display.sh
export MONO_IOMAP=all
dotnet test PrinoVex.sln "$@"
