#!/usr/bin/env bash
# The project's one command.
#   ./run.sh test              install what is missing, build the solution, run the tests
#   ./run.sh build             install what is missing and build
#   ./run.sh start [database]  build if needed and start the program
set -euo pipefail
cd "$(dirname "$(readlink -f "$0")")"
export MONO_IOMAP=all
# no X input method: Mono's set-up of one can stall a window under Xvfb for minutes
export MONO_WINFORMS_XIM_STYLE=disabled

install() {
  local pkgs="mono-complete xvfb xauth xdotool fonts-dejavu-core firebird3.0-server-core libfbclient2 firebird3.0-utils" missing=""
  for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
  if [ -n "$missing" ]; then
    echo "installing:$missing"
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
  fi
  # FirebirdClient calls its client library "fbembed" from generated code, to which Mono applies
  # only global dllmaps: map it to Debian's embedded-capable libfbclient in the user's Mono config.
  if ! grep -qs 'dll="fbembed"' ~/.mono/config; then
    mkdir -p ~/.mono
    [ -s ~/.mono/config ] || echo '<configuration>' > ~/.mono/config
    sed -i '/<\/configuration>/d' ~/.mono/config
    printf '  <dllmap dll="fbembed" target="libfbclient.so.2" />\n</configuration>\n' >> ~/.mono/config
  fi
}

build() {
  dotnet build Alrato.slnx -c Debug -nologo -clp:"ErrorsOnly;Summary" -v quiet
}

run_tests() {
  local runner
  runner="$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
  mkdir -p tests/out
  set +e
  xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/Alrato.Tests.dll -noshadow -xml tests/out/results.xml
  local rc=$?
  set -e
  python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('tests/out/results.xml').getroot().find('assembly')
print(f"tests: {int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {a.get('skipped')} skipped")
PY
  return $rc
}

case "${1:-test}" in
  build) install; build ;;
  test) install; build; run_tests ;;
  start) shift; install; [ -f 003_AlratoFf/bin/Debug/Alrato.Ff.exe ] || build
         # the stand-in for the vendor's web service (stubs/OnlineService), when it isn't running
         if ! (exec 3<>/dev/tcp/127.0.0.1/8731) 2>/dev/null; then
           mono stubs/OnlineService/bin/Debug/OnlineService.exe >/tmp/online-service.log 2>&1 &
         fi
         exec mono 003_AlratoFf/bin/Debug/Alrato.Ff.exe "$@" ;;
  *) echo "usage: ./run.sh test | build | start [database]" >&2; exit 2 ;;
esac
