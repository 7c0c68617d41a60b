#!/usr/bin/env bash
# bash run.sh test: installs Mono where it is missing, builds, and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
    sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo apt-get update
    $sudo apt-get install -y mono-complete
fi
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
case "${1:-}" in
    test)
        dotnet build tests/Tests.csproj -nologo -v quiet
        mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll
        ;;
    *)
        echo "usage: bash run.sh test" >&2
        exit 2
        ;;
esac
