#!/usr/bin/env bash
# Starts the add-in in the stand-in Revit host (stubs/RevitHost) through its .addin manifest and runs
# its self-test on the example cases (examples/selftest.json) against the stand-in web services.
# Everything it writes goes to out/: the report is out/selftest.log.
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet build CYMERIX.TopoMap.slnx
source stubs/WebServices/start.sh
start_services 5088

rm -rf out && mkdir -p out/data out/config && cp examples/selftest.json out/
export XDG_DATA_HOME="$PWD/out/data" XDG_CONFIG_HOME="$PWD/out/config"
export CYMERIX_OT_KEY=stand-in-opentopography-key
export CYMERIX_TOPOMAP_SELFTEST=out/selftest.json
# The self-test ends the host's process itself once it has written the report.
dotnet stubs/RevitHost/bin/Debug/net8.0-windows/RevitHost.dll 002_ContourExport/bin/Debug/net8.0-windows/CYMERIX.TopoMap.Revit.addin || true
cat out/selftest.log
