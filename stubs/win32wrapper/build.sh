#!/bin/sh
# Builds the Win32Wrapper.dll stand-in of 019: sh stubs/win32wrapper/build.sh <output dir>  (e.g. build/Bin)
set -e
out="${1:-.}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/libwin32wrapper.so" "$(dirname "$0")/win32wrapper.c"
