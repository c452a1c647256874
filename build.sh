#!/usr/bin/env bash
# Builds everything (C stand-ins, VelmeBex and its example, NTwain stand-in, MiFP, tests) and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
make -C stubs/native
dotnet build VelmeBex/example/VelmeBexExample.csproj
dotnet build zeus/zeus.csproj
# Mono finds the C stand-ins through the dllmaps; the test host also needs them on the library path.
export MONO_IOMAP=all
export LD_LIBRARY_PATH="$PWD/stubs/native/build${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet test tests/MiFP.Tests.csproj
