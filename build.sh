#!/usr/bin/env bash
# Installs what is missing, builds Remote Desktop Manager and its tests, and runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

packages="mono-devel libgtk3.0-cil-dev libmono-sqlite4.0-cil xvfb xauth libwebkit2gtk-4.1-0 libvte-2.91-0 xdg-utils python3 openssh-server curl"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
fi

dotnet build tests/RemoteDesktopManager.Tests/RemoteDesktopManager.Tests.csproj -c Release -nologo -v q

runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
set +e
xvfb-run -a -s "-screen 0 1280x800x24" mono "$runner" tests/RemoteDesktopManager.Tests/bin/Release/net48/RemoteDesktopManager.Tests.dll -noshadow | tee "$log"
status=${PIPESTATUS[0]}
set -e

summary=$(grep -aoE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$log" | tail -n 1)
read -r total errors failed skipped <<< "$(echo "$summary" | grep -oE "[0-9]+" | tr '\n' ' ')"
echo "tests: $((total - errors - failed - skipped)) passed, $((errors + failed)) failed, ${skipped} skipped"
if [ "$total" -eq 0 ]; then
    echo "no test ran"
    exit 1
fi
exit "$status"
