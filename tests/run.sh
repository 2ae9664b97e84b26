#!/usr/bin/env bash
# Builds the solution and runs every test assembly under Mono with xunit's console runner
# (it gives the tests an entry assembly, which AppCacheHelper needs).
set -u
cd "$(dirname "$0")/.."
dotnet build IxdeRio.sln -c Debug -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The stand-ins the tests use, on this machine, at the ports of the tests' settings.
twitter_port=$(grep -o '127.0.0.1:[0-9]*' tests/IxdeRio.Core.Tests/App.config | head -1 | cut -d: -f2)
dotnet stubs/Twitter/bin/Debug/net10.0/TwitterStub.dll "$twitter_port" > /tmp/ixderio-twitter.log 2>&1 &
stubs=$!
trap 'kill $stubs 2>/dev/null' EXIT
sleep 1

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
