# Sourced by .ci/run and examples/selftest.sh: start_services PORT starts the stand-in web services
# in the background, stops them by their process id when the calling script exits, waits until they
# answer and points the Core's web clients at them (CYMERIX_TOPOMAP_SERVICES).
start_services() {
    dotnet stubs/WebServices/bin/Debug/net8.0/WebServices.dll --urls "http://127.0.0.1:$1" --Logging:LogLevel:Default=Warning &
    server=$!
    trap 'kill "$server" 2>/dev/null || true; wait "$server" 2>/dev/null || true' EXIT
    for _ in $(seq 60); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && break
        kill -0 "$server"
        sleep 1
    done
    export CYMERIX_TOPOMAP_SERVICES="http://127.0.0.1:$1/"
}
