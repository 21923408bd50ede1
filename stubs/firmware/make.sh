#!/usr/bin/env bash
# Makes the stand-in firmware archive from the files beside this script: 1000 header bytes, then a
# tar.gz of mantis.py (padded by a comment to 408305 bytes), install.sh and restart.sh.
# Usage: make.sh OUTPUT_FILE
set -eu
here=$(dirname "$(readlink -f "$0")")
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
cp "$here/install.sh" "$here/restart.sh" "$work/"
{ cat "$here/mantis.py"; head -c $((408305 - $(wc -c <"$here/mantis.py"))) /dev/zero | tr '\0' '#'; } >"$work/mantis.py"
chmod 755 "$work"/*
{ head -c 1000 /dev/zero; tar -czf - -C "$work" --owner=0 --group=0 mantis.py install.sh restart.sh; } >"$1"
