#!/usr/bin/env bash
# Builds the solution and runs every test assembly under Mono with xunit's console runner
# (it gives the tests an entry assembly, which AppCacheHelper needs).
set -u
cd "$(dirname "$0")/.."
dotnet build IxdeRio.sln -c Debug -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The stand-ins and the example site that the tests use, on this machine, at the ports of the tests' settings.
port() { grep "key=\"$1\"" tests/IxdeRio.Core.Tests/App.config | grep -oE '127\.0\.0\.1[:,][0-9]+' | grep -oE '[0-9]+$'; }
bash 001_IxdeRioCore/example/setup.sh || exit 1
dotnet stubs/Twitter/bin/Debug/net10.0/TwitterStub.dll "$(port TwitterUserTimelineUrlToFormat)" > /tmp/ixderio-twitter.log 2>&1 &
stubs="$!"
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStub.dll "$(port SqlServerConnectionString)" > /tmp/ixderio-sqlserver.log 2>&1 &
stubs="$stubs $!"
mono stubs/AspNetHost/bin/Debug/net48/AspNetHost.exe "$(port ExampleSiteUrl)" 001_IxdeRioCore/example > /tmp/ixderio-site.log 2>&1 &
stubs="$stubs $!"
trap 'kill $stubs 2>/dev/null' EXIT
for key in TwitterUserTimelineUrlToFormat SqlServerConnectionString ExampleSiteUrl; do
  for _ in $(seq 60); do (echo > "/dev/tcp/127.0.0.1/$(port $key)") 2>/dev/null && break; sleep 0.5; done
done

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
