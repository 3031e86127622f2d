#!/bin/sh
# Builds the LogonUser stand-in: sh stubs/LogonUser/build.sh <output dir>  (e.g. build/Bin)
set -e
out="${1:-.}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/liblogonuser.so" "$(dirname "$0")/logonuser.c"
