#!/usr/bin/env bash
# Stands in for the payroll program that starts ELMStart: builds it, puts the payroll export
# (Payroll.xml) and the hour/lesson wage-type file into the settings folder, the test
# certificates into the Cert folder beside the exe, starts the distributor stand-in on
# 127.0.0.1:$PORT (default 8080) and runs ELMStart.exe with the given arguments, by default
# -AppLang=D -AppVersion=1 -Year=2024 -WithGui=1 -FileNameHourLessons=hours.txt.
set -e
top="$(cd "$(dirname "$0")/../.." && pwd)"
port=${PORT:-8080}
dotnet build "$top/stubs/Distributor" -v q -nologo >/dev/null
bin="$top/002_ELMStart/bin/Debug/net48"
settings=/usr/share/Sage/Transmitter
mkdir -p "$settings" "$HOME/Desktop"
cp "$top/stubs/payroll/Payroll.xml" "$settings/"
printf '1100\n\n' > "$settings/hours.txt"
[ -f "$bin/Cert/Distributor.crt" ] || "$top/stubs/payroll/make-certs.sh" "$bin/Cert"
mono "$top/stubs/Distributor/bin/Debug/net48/Distributor.exe" "$port" &
distributor=$!
trap 'kill $distributor' EXIT
sleep 1
[ $# -gt 0 ] || set -- -AppLang=D -AppVersion=1 -Year=2024 -WithGui=1 -FileNameHourLessons=hours.txt
ELM_DISTRIBUTOR_URL="http://127.0.0.1:$port/" MONO_IOMAP=all mono "$bin/ELMStart.exe" "$@"
