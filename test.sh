#!/usr/bin/env bash
# Builds the solution, runs every test assembly under Mono (in Xvfb when no DISPLAY is set)
# with the xunit console runner, and ends with "N passed, N failed".
set -u
cd "$(dirname "$0")"
if [ -z "${DISPLAY:-}" ] && [ -z "${IN_XVFB:-}" ]; then
  IN_XVFB=1 exec xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" "$0" "$@"
fi
export PATH="$(pwd)/stubs/bin:$PATH"
# With arguments (names of test projects, e.g. ZwBase.Tests), builds and runs only those.
projects=()
if [ $# -gt 0 ]; then
  for n in "$@"; do projects+=("tests/$n/$n.csproj"); done
  for p in "${projects[@]}"; do
    dotnet build "$p" -nologo -v q -clp:ErrorsOnly -nodeReuse:false || { echo "0 passed, 1 failed"; exit 1; }
  done
else
  projects=(tests/*/*.csproj)
  dotnet build Parts.sln -nologo -v q -clp:ErrorsOnly -nodeReuse:false || { echo "0 passed, 1 failed"; exit 1; }
fi
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
passed=0; failed=0; skipped=0; status=0
for proj in "${projects[@]}"; do
  name=$(basename "$proj" .csproj)
  dll=$(dirname "$proj")/bin/Debug/net48/$name.dll
  [ -f "$dll" ] || { echo "missing $dll" >&2; failed=$((failed + 1)); status=1; continue; }
  log=$(mktemp)
  # Output goes to a file, not a pipe, so a stray child process cannot hold the run open. A runner
  # that hangs is stopped: 30 s after it has printed its summary (Mono can hang unloading the test
  # AppDomain), or after 10 minutes in all, when the assembly counts as failed.
  timeout -k 10 600 mono --debug "$runner" "$dll" -nologo -noshadow -parallel none > "$log" 2>&1 < /dev/null &
  pid=$!
  grace=0
  while kill -0 "$pid" 2>/dev/null; do
    sleep 1
    if grep -q "TEST EXECUTION SUMMARY" "$log"; then
      grace=$((grace + 1))
      [ "$grace" -lt 30 ] || kill "$pid" 2>/dev/null
    fi
  done
  wait "$pid"
  cat "$log"
  line=$(grep -E "^\s*$name\s+Total:" "$log" | tail -1)
  if [ -z "$line" ]; then failed=$((failed + 1)); status=1; rm -f "$log"; continue; fi
  t=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
  f=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line")
  e=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
  s=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
  passed=$((passed + t - f - s)); failed=$((failed + f + e)); skipped=$((skipped + s))
  [ "$((f + e))" -eq 0 ] || status=1
  rm -f "$log"
done
echo "$passed passed, $failed failed, $skipped skipped"
exit $status
