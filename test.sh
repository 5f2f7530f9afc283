#!/bin/bash
# Builds everything, starts the services the tests need (start.sh), runs the tests.
set -e
root=$(cd "$(dirname "$0")" && pwd)
"$root/start.sh"
dotnet test "$root/ZenreNo.sln" -nologo
