#!/usr/bin/env bash
# Builds everything, then runs the tests under Mono inside a virtual display.
set -eu
cd "$(dirname "$0")"
dotnet build MultiVariableArray.sln -c Release -nologo -v q
RUNNER="$(dotnet msbuild tests/MultiVariableArray.Tests/MultiVariableArray.Tests.csproj -getProperty:XunitConsole48Path)"
mkdir -p TestResults
rc=0
xvfb-run -a mono "$RUNNER" tests/MultiVariableArray.Tests/bin/Release/net48/MultiVariableArray.Tests.dll -nologo -noshadow -parallel none -xml TestResults/xunit.xml || rc=$?
sed -n 's/.*<assembly [^>]*passed="\([0-9]*\)" failed="\([0-9]*\)" skipped="\([0-9]*\)".*/\1 passed, \2 failed, \3 skipped/p' TestResults/xunit.xml
exit $rc
