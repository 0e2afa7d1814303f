#!/bin/bash
# Restores and builds the three parts and the tests, then runs the tests under Mono with a display
# and a registry of their own (HOME holds Mono's HKEY_CURRENT_USER, MONO_REGISTRY_PATH its
# HKEY_CLASSES_ROOT), in a temporary folder that is removed afterwards.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
scratch=$(mktemp -d)
trap 'rm -rf "$scratch"' EXIT
HOME="$scratch" MONO_REGISTRY_PATH="$scratch/hkcr" xvfb-run -a \
    mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll
