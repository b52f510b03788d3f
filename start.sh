#!/usr/bin/env bash
# Starts BelriZo on this machine: installs and starts what it needs (see setup.sh), builds, and runs
# the window under Xvfb when there is no display. Standard input is the page (web messages and
# URLs, a line each); what the program posts to the page comes out on standard output.
STANDIN_DIR="${STANDIN_DIR:-$HOME/belrizo-standins}"
. "$(dirname "$0")/setup.sh"
dotnet build src/BelriZo.csproj -nologo -v q >&2
build_winspool src/bin/Debug/net48
mono src/bin/Debug/net48/BelriZo.exe
