#!/usr/bin/env bash
# Stands in for installing the Windows RSS Platform: builds the stand-in if needed and puts it where
# MainForm looks under Mono (Environment.SystemDirectory is "" there, so "\msfeeds.dll" is /msfeeds.dll).
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
dll="$here/bin/Debug/net48/Microsoft.Feeds.Interop.dll"
if [ ! -f "$dll" ] || [ -n "$(find "$here" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll")" ]; then
  dotnet build "$here/Microsoft.Feeds.Interop.csproj" -nologo -v q
fi
sudo=""
[ -w / ] || sudo="sudo"
$sudo install -m 644 "$dll" /msfeeds.dll
$sudo install -m 755 "$here/msfeedssync.sh" /msfeedssync.exe
echo "Feed platform stand-in installed: /msfeeds.dll, /msfeedssync.exe"
