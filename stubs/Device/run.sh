#!/usr/bin/env bash
# Starts the app on the device stand-in together with the server stand-ins; commands on standard input.
set -euo pipefail
cd "$(dirname "$0")/../.."
mkdir -p .appdata
export SSL_CERT_FILE="${SSL_CERT_FILE:-$PWD/.appdata/standin-ca.pem}"
exec dotnet run --project stubs/Device -v q -- --servers --data "${RAILAPP_DATA:-.appdata/device}" "$@"
