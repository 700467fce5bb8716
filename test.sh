#!/usr/bin/env bash
# Installs what is missing, builds the solution and the serial-line stand-in, then runs the tests
# with the xunit console runner under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

missing=()
for package in mono-devel xvfb xauth socat gcc; do
	dpkg -s "$package" >/dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

dotnet build
mkdir -p stubs/serial/bin
gcc -shared -fPIC -Wall -o stubs/serial/bin/modemlines.so stubs/serial/modemlines.c -ldl

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
preload="$PWD/stubs/serial/bin/modemlines.so"
cd tests/bin/Debug/net48
# -noappdomain: in a second AppDomain the entry assembly is null, and the publisher check would
# fail on that rather than on the key.
xvfb-run -a env LD_PRELOAD="$preload" mono "$runner" OesFootball.Tests.dll -noappdomain
