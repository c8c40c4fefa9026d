#!/usr/bin/env bash
# ./run.sh NAME [ARGS...]: starts the program NAME.exe from its build output under Mono,
# in Xvfb when no DISPLAY is set. Build first with ./test.sh or dotnet build Parts.sln.
set -u
cd "$(dirname "$0")"
root=$(pwd)
name=$1; shift
exe=$(find "$root" -path '*/bin/Debug/net48/*' -name "$name.exe" -not -path '*/tests/*' | head -1)
[ -n "$exe" ] || { echo "no build of $name.exe: run dotnet build Parts.sln first" >&2; exit 1; }
export PATH="$root/stubs/bin:$PATH"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" mono --debug "$exe" "$@"
fi
exec mono --debug "$exe" "$@"
