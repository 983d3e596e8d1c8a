#!/usr/bin/env bash
# Starts the app on the device stand-in together with the server stand-ins; commands on standard input.
set -euo pipefail
cd "$(dirname "$0")/../.."
mkdir -p .appdata
export SSL_CERT_FILE="${SSL_CERT_FILE:-$PWD/.appdata/standin-ca.pem}"
# RAILAPP_ARTIFACTS puts the build output elsewhere (several builds at once).
exec dotnet run --project stubs/Device -v q ${RAILAPP_ARTIFACTS:+--artifacts-path "$RAILAPP_ARTIFACTS"} -- --servers --data "${RAILAPP_DATA:-.appdata/device}" "$@"
