#!/usr/bin/env bash
# Builds the win32 stand-in (win32.c) into stubs/win32/bin/libwin32stub.so when it is missing or
# older than its source. ElbeVel.exe.config maps kernel32.dll, user32.dll and winmm.dll to it.
set -eu
cd "$(dirname "$0")"
mkdir -p bin
if [ ! -f bin/libwin32stub.so ] || [ win32.c -nt bin/libwin32stub.so ]; then
	gcc -shared -fPIC -O2 -Wall -o bin/libwin32stub.so win32.c -ldl
fi
