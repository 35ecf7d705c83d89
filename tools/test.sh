#!/usr/bin/env bash
# Builds the solution and runs all tests. Exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build SolbeNex.sln
dotnet test SolbeNex.sln --no-build
