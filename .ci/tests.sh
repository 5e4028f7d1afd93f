#!/usr/bin/env bash
# Builds once, then runs the tests one class at a time, each class in a fresh Mono test host under its own Xvfb.
# Mono's WinForms (libX11, libgdiplus) can crash or hang the test host now and then while the conversion threads show
# their message boxes; a class whose host crashes or hangs (ended after $CLASS_SECONDS, default 180 s) is run once
# more, alone, and a line says so. A test that fails is not run again. Needs the Dovecot of .ci/dovecot.sh.
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all MONO_WINFORMS_XIM_STYLE=disabled MONO_DEBUG=no-gdb-backtrace PATH="$PWD/stubs:$PATH" IMAP_HOST_OVERRIDE=127.0.0.1:10143
project=tests/WLMConverterWizard.Tests.csproj
dotnet build "$project" -nologo -v q -clp:ErrorsOnly || exit 1
log=$(mktemp)
passed=0; failed=0
for class in $(sed -n 's/^ *public class \([A-Za-z]*Tests\)$/\1/p' tests/*.cs); do
  for try in 1 2; do
    timeout -k 15 "${CLASS_SECONDS:-180}" xvfb-run -a dotnet test "$project" --no-build -nologo \
      --filter "FullyQualifiedName~WLMConverterWizard.Tests.$class." > "$log" 2>&1
    rc=$?
    summary=$(grep -E '^(Passed|Failed)! ' "$log")
    if [ $rc = 124 ] || [ $rc = 137 ] || grep -q 'Test host process crashed' "$log" || [ -z "$summary" ]; then
      [ $try = 1 ] && { echo "$class: the test host crashed or hung (exit $rc$(grep -m1 -o 'Reason: .*' "$log" | sed 's/^/, /')); running $class once more alone"; continue; }
      cat "$log"; echo "$class: the test host crashed or hung twice"; failed=$((failed + 1)); break
    fi
    [ $rc = 0 ] || cat "$log"
    echo "$class: $summary"
    passed=$((passed + $(sed -n 's/.*Passed: *\([0-9]*\),.*/\1/p' <<<"$summary")))
    failed=$((failed + $(sed -n 's/.*Failed: *\([0-9]*\),.*/\1/p' <<<"$summary")))
    break
  done
done
rm -f "$log"
echo "$passed passed, $failed failed"
[ $failed = 0 ]
