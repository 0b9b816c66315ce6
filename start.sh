#!/usr/bin/env bash
# Starts the reader on this machine: MariaDB with the reader's database, the AP Media API
# stand-in (port 8300, key demo-key) and the Flow stand-in (port 80, the default Flow URL's),
# then the program, under Xvfb when no DISPLAY is set. Run as root.
set -e
cd "$(dirname "$0")"
./setup-db.sh
dotnet build src -nologo -v q
out=src/bin/Debug/net48
sed -i 's#key="APMediaAPI" value="[^"]*"#key="APMediaAPI" value="http://localhost:8300/media/v/"#' $out/dummyReader.exe.config
python3 stubs/apmedia.py 8300 demo-key stubs/apmedia.json & ap=$!
python3 stubs/flow.py 80 stubs/flow.json & flow=$!
trap 'kill $ap $flow' EXIT
if [ -n "$DISPLAY" ]; then mono $out/dummyReader.exe; else xvfb-run -a mono $out/dummyReader.exe; fi
