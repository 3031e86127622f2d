#!/bin/sh
# Builds the Win32 stand-in: bash stubs/win32/build.sh <output dir>  (e.g. build/Bin)
set -e
out="${1:-.}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -D_GNU_SOURCE -o "$out/libwin32stub.so" "$(dirname "$0")/win32.c" -lpthread -ldl
