#!/usr/bin/env bash
# bash run.sh test: installs Mono where it is missing, builds, and runs the tests under Mono.
# bash run.sh start: the same install and build, then the table in the terminal (example/); the
# saved game lives in PlayerPrefs.json in the folder it is started from.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
if ! command -v mono >/dev/null; then
    sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo apt-get update
    $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
case "${1:-}" in
    test)
        cd "$here"
        dotnet build tests/Tests.csproj -nologo -v quiet -clp:NoSummary
        # In the runner's own application domain: Mono 6.8 can hang for good while it unloads a test
        # domain whose timer thread (from the tests' HTTP requests) is aborted. MONO_PATH lets the
        # domain that a test makes find the test assemblies.
        MONO_PATH=tests/bin/Debug/net48 mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noappdomain
        ;;
    start)
        dotnet build "$here/example/Start.csproj" -nologo -v quiet -clp:NoSummary >&2
        exec mono "$here/example/bin/Debug/net48/Start.exe"
        ;;
    *)
        echo "usage: bash run.sh test|start" >&2
        exit 2
        ;;
esac
