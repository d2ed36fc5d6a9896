#!/bin/bash
# Starts NETConfig on a fresh temporary copy of the stand-in Windows machine in this folder,
# so stubs/NETConfig stays unchanged. On a machine without a display: xvfb-run -a bash stubs/NETConfig/start.sh
set -e
here="$(cd "$(dirname "$0")" && pwd)"
cd "$here/../.."
dotnet build -nologo -v q NETConfig/NETConfig.csproj
machine="$(mktemp -d /tmp/netconfig-machine.XXXXXX)"
cp -r "$here/registry" "$here/Windows" "$machine/"
echo "Stand-in machine copied to $machine"
export MONO_REGISTRY_PATH="$machine/registry" SystemRoot="$machine/Windows" MONO_IOMAP=all
exec mono NETConfig/bin/Debug/net48/NETConfig.exe
