#!/usr/bin/env bash
# Builds the program and the tests, starts the tests' Dovecot, runs every test under Mono and Xvfb.
set -e
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
bash tests/dovecot.sh start
trap 'bash tests/dovecot.sh stop' EXIT
export MONO_IOMAP=all PATH="$PWD/stubs/bin:$PATH"
xvfb-run -a mono tests/bin/Debug/net48/runner/xunit.console.exe tests/bin/Debug/net48/Tests.dll -noappdomain
