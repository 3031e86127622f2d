#!/bin/sh
# Builds the Simple MAPI stand-in: bash stubs/mapi32/build.sh <output dir>  (e.g. build/Bin)
# Mono finds it for [DllImport("mapi32")] as libmapi32.so beside the calling assembly.
set -e
out="${1:-.}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/libmapi32.so" "$(dirname "$0")/mapi32.c"
