#!/bin/bash
# Builds both parts, the example and the tests, then runs every test under Mono on a virtual display.
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build -nologo -v q Pelvivel.UltraGraphics/example/Example.csproj || exit 1
dotnet build -nologo -v q tests/Tests.csproj || exit 1
cd tests/bin/Debug/net48 || exit 1
export MONO_IOMAP=all
timeout 1800 xvfb-run -a mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" Tests.dll -parallel none -noshadow 2>&1 | tee /tmp/xunit.out
rc=$?
total=$(grep -o 'Total: [0-9]*' /tmp/xunit.out | tail -1 | grep -o '[0-9]*')
failed=$(grep -o 'Failed: [0-9]*' /tmp/xunit.out | tail -1 | grep -o '[0-9]*')
errors=$(grep -o 'Errors: [0-9]*' /tmp/xunit.out | tail -1 | grep -o '[0-9]*')
echo "$(( ${total:-0} - ${failed:-0} )) passed, $(( ${failed:-0} + ${errors:-0} )) failed"
[ -n "$total" ] && [ "${failed:-1}" = 0 ] && [ "${errors:-1}" = 0 ] && exit $rc
exit 1
