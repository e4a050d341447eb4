#!/usr/bin/env bash
# Builds everything and runs the tests under Mono (inside xvfb-run when there is no display).
set -eu
cd "$(dirname "$0")"
dotnet build tests/ElbeVel.Tests/ElbeVel.Tests.csproj -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
# The feed-platform stand-in keeps the user's store under $XDG_DATA_HOME: the tests get one of their own.
export XDG_DATA_HOME=$(mktemp -d)
trap 'rm -rf "$XDG_DATA_HOME"' EXIT
xvfb=""; [ -n "${DISPLAY:-}" ] || xvfb="xvfb-run -a"
timeout 1500 $xvfb mono "$runner" tests/ElbeVel.Tests/bin/Debug/net48/ElbeVel.Tests.dll -noshadow -parallel none -appdomains denied "$@"
