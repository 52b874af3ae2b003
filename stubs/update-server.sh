#!/usr/bin/env bash
# Stand-in for the update server the update window downloads from: lays out a folder holding the
# version file and the release file under the path the program asks for (both copies of the given
# program) and serves it on 127.0.0.1 with python3's http.server.
# Use: stubs/update-server.sh PROGRAM.exe [PORT]
set -euo pipefail
program=$1
port=${2:-8000}
root=$(mktemp -d)
mkdir "$root/EggoBot"
cp "$program" "$root/EggoBot/Version.exe"
cp "$program" "$root/EggoBot/EggoBot_Release.exe"
echo "serving $root on http://127.0.0.1:$port"
exec python3 -m http.server "$port" --bind 127.0.0.1 --directory "$root"
