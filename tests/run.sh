#!/usr/bin/env bash
# Builds everything and runs the tests under Mono and Xvfb; ends with the line "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build welveren.sln -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
home=$(mktemp -d)   # the program's registry and data folders live under HOME while the tests run
HOME=$home xvfb-run -a mono "$runner" tests/welveren.Tests/bin/Debug/net48/welveren.Tests.dll -noshadow -noappdomain | tee "$home/out.txt"
totals=$(grep -E '^=== TEST EXECUTION SUMMARY ===|Total: [0-9]+' "$home/out.txt" | grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' | tail -1)
total=$(echo "$totals" | sed -E 's/Total: ([0-9]+).*/\1/'); errors=$(echo "$totals" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$totals" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); skipped=$(echo "$totals" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$totals" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
rm -rf "$home"
# The runner's own exit code is not used: Mono's WinForms may crash in a finalizer at exit after the totals are out.
[ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
