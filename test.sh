#!/usr/bin/env bash
# Builds every part and runs every test. Installs from Debian what a fresh machine lacks.
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v nunit-console >/dev/null || need+=(nunit-console)
[ -f /usr/lib/cli/nunit.framework-2.6.3/nunit.framework.dll ] || need+=(libnunit-framework2.6.3-cil)
command -v sqlite3 >/dev/null || need+=(sqlite3)
command -v Xvfb >/dev/null || need+=(xvfb)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}"
fi

projects=(DBACommon/DBACommon.csproj DBAService/DBAService.csproj DbaCli/DbaCli.csproj
          DBASupport/DBASupport.csproj DBACommon/test/DBACommon.Tests.csproj DBAService/test/DBAService.Tests.csproj
          stubs/CallServer/CallServer.csproj DbaCli/test/DbaCli.Tests.csproj DBASupport/test/DBASupport.Tests.csproj
          DBAGUI/DBAGUI.csproj DBAGUI/test/DBAGUI.Tests.csproj)
for p in "${projects[@]}"; do dotnet build -nologo -v q "$p"; done

# The call server's file servers (vsftpd, sshd on 127.0.0.2) for the live session tests.
bash stubs/callserver-files.sh

# A display for the manager's dialog tests.
Xvfb :97 -screen 0 1024x768x24 >/dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb 2>/dev/null || true' EXIT
export DISPLAY=:97

status=0 run=0 failed=0
for t in DBACommon/test/bin/DBACommon.Tests.dll DBAService/test/bin/DBAService.Tests.dll \
         DbaCli/test/bin/DbaCli.Tests.dll DBASupport/test/bin/DBASupport.Tests.dll DBAGUI/test/bin/DBAGUI.Tests.dll; do
    out=$(cd "$(dirname "$t")" && nunit-console -nologo "$(basename "$t")" 2>&1) || status=1
    echo "$out"
    line=$(echo "$out" | grep -E '^Tests run:' || echo "Tests run: 0, Errors: 1, Failures: 0")
    r=$(echo "$line" | sed -E 's/.*Tests run: ([0-9]+).*/\1/')
    e=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
    f=$(echo "$line" | sed -E 's/.*Failures: ([0-9]+).*/\1/')
    run=$((run + r)); failed=$((failed + e + f))
done
echo "Total: $((run - failed)) passed, $failed failed"
exit $status
