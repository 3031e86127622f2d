#!/bin/sh
# Builds the fsxmp stand-in: bash stubs/fsxmp/build.sh <output dir>  (e.g. build/Drivers)
set -e
out="${1:-.}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -D_GNU_SOURCE -o "$out/libfsxmp.so" "$(dirname "$0")/fsxmp.c"
