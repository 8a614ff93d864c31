#!/bin/bash
# Starts the stand-in service (Program.cs) in the background: builds it when needed, waits until it
# answers, prints its PID (nothing when the port already answers). Then run the program with
# http_proxy=http://127.0.0.1:<port>.
# usage: start-service.sh [port] [state folder]    (defaults: 8911, stubs/Service/data)
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
port=${1:-8911}
data=${2:-$dir/data}
exe="$dir/bin/Debug/net48/StandInService.exe"
if [ ! -f "$exe" ] || [ -n "$(find "$dir" "$dir/../../001_WeldaniaVideoSubtitles/src/Weldania/Video/Subtitles/Serialize" -maxdepth 1 -name '*.cs' -newer "$exe")" ]; then
    dotnet build "$dir/StandInService.csproj" -nologo -v:q >&2
fi
answers() { curl -sf -o /dev/null -x "http://127.0.0.1:$port" "http://zmt.subtitles.example/update.php"; }
if answers; then
    echo "port $port already answers (a stand-in service left running?); nothing started" >&2
    exit 0
fi
mkdir -p "$data"
nohup mono "$exe" "$port" "$data" >> "$data/service.log" 2>&1 &
pid=$!
for i in $(seq 50); do
    if answers; then
        echo $pid
        exit 0
    fi
    kill -0 $pid 2>/dev/null || { echo "the stand-in service did not start, see $data/service.log" >&2; exit 1; }
    sleep 0.2
done
kill $pid
echo "the stand-in service does not answer on port $port" >&2
exit 1
