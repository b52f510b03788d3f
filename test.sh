#!/usr/bin/env bash
# Installs what BelriZo needs here (see setup.sh), builds it with its tests and runs them with xunit
# under Mono, on Xvfb, CUPS and the stand-ins, with a fresh data folder and stand-in folder.
export STANDIN_DIR="$(mktemp -d)"
export XDG_DATA_HOME="$(mktemp -d)"
. "$(dirname "$0")/setup.sh"
dotnet build tests/BelriZo.Tests.csproj -nologo -v q
build_winspool tests/bin/Debug/net48
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/BelriZo.Tests.dll -noshadow
