#!/usr/bin/env bash
# Builds everything, starts MariaDB and Redis on loopback, runs the xunit tests under Mono and prints "N passed, N failed".
set -uo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
export MONO_IOMAP=all
bash 001_ABServer/db/start.sh || exit 1
# the hosts the tests start lay out report PDFs in a Windows Forms grid, which needs an X display (README)
if [ -z "${DISPLAY:-}" ] && command -v Xvfb >/dev/null; then
  Xvfb :99 -nolisten tcp >/dev/null 2>&1 &
  export DISPLAY=:99
fi
dotnet build Enterprise.sln -nologo -v q 2>&1 | grep -E "error|Warn.*[1-9] Warn|Build succeeded|Time" | tail -20
[ "${PIPESTATUS[0]}" = 0 ] || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp)
mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow "$@" 2>&1 | tee "$out"
line=$(grep -E "Total: [0-9]+" "$out" | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/'); total=${total:-0}
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); failed=${failed:-0}
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/'); errors=${errors:-0}
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/'); skipped=${skipped:-0}
passed=$((total - failed - skipped))
failed=$((failed + errors))
[ "$total" -gt 0 ] || failed=$((failed + 1))
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
