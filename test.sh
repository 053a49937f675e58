#!/usr/bin/env bash
# Builds everything and runs all tests; installs and starts what the tests need when it is missing.
set -u
cd "$(dirname "$0")"
# Catalogue database (stubs/db/setup.sh) for SqlRequest
export CATALOGUE_DB="Server=127.0.0.1;Port=3306;User ID=catalogue;Password=catalogue;Database=catalogue"
bash stubs/db/setup.sh || { echo "0 passed, 1 failed"; exit 1; }
out=$(mktemp)
dotnet test Program.sln 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
passed=$(grep -oE 'Passed: +[0-9]+' "$out" | grep -oE '[0-9]+' | awk '{s+=$1} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$out" | grep -oE '[0-9]+' | awk '{s+=$1} END {print s+0}')
[ "$rc" -ne 0 ] && [ "$failed" -eq 0 ] && failed=1
echo "$passed passed, $failed failed"
rm -f "$out"
exit "$rc"
