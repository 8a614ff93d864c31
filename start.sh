#!/bin/bash
# Builds the program and starts it (the editor edition). A single argument is a video to open at start.
set -e
root="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$root/001_WeldaniaVideoSubtitles/WeldaniaVideoSubtitles.csproj" -nologo -v:q
MONO_IOMAP=all exec mono "$root/001_WeldaniaVideoSubtitles/bin/Debug/net48/WeldaniaVideoSubtitles.exe" "$@"
