#!/usr/bin/env bash
# Builds the program and its tests, runs the tests under Mono and ends with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/AlvoRio.Tests/AlvoRio.Tests.csproj -c Release -nologo -v q
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export MONO_IOMAP=all
set +e
mono "$runner" tests/AlvoRio.Tests/bin/Release/net48/AlvoRio.Tests.dll -noshadow -xml /tmp/alvorio-tests.xml
rc=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("/tmp/alvorio-tests.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {a.get('failed')} failed")
PY
exit $rc
