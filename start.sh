#!/bin/bash
# Builds the program and starts it (the editor edition) in its output folder, where it keeps its data, with the
# stand-in service of stubs/Service answering its http:// requests through http_proxy. A single argument is a
# video to open at start.
set -e
root="$(cd "$(dirname "$0")" && pwd)"
args=(); for a in "$@"; do args+=("$(realpath -m "$a")"); done
dotnet build "$root/001_WeldaniaVideoSubtitles/WeldaniaVideoSubtitles.csproj" -nologo -v:q
"$root/stubs/Service/start-service.sh" > /dev/null
export http_proxy=http://127.0.0.1:8911
cd "$root/001_WeldaniaVideoSubtitles/bin/Debug/net48"
MONO_IOMAP=all exec mono WeldaniaVideoSubtitles.exe "${args[@]}"
