#!/usr/bin/env bash
# Builds the solution and runs every test assembly under Mono with xunit's console runner
# (it gives the tests an entry assembly, which AppCacheHelper needs).
set -u
cd "$(dirname "$0")/.."
dotnet build IxdeRio.sln -c Debug -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0; failed=0; status=0
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  out=$(mono "$runner" "$dll" -noappdomain 2>&1); rc=$?
  echo "$out"
  [ $rc -eq 0 ] || status=1
  summary=$(echo "$out" | grep -E 'Total: [0-9]+' | tail -1)
  total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/'); fail=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
  errs=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
  [ -n "$summary" ] || { status=1; continue; }
  passed=$((passed + total - fail)); failed=$((failed + fail + errs))
done
echo "$passed passed, $failed failed"
exit $status
