# Sourced by test.sh and start.sh: installs and starts what BelriZo needs on this machine (Debian,
# Mono, Xvfb, CUPS with the cups-pdf "PDF" queue) and the stand-ins in stubs/, which are stopped again
# when the calling script ends. All it prints goes to standard error: standard output is the page's.
set -e
cd "$(dirname "${BASH_SOURCE[0]}")"

missing=""
for need in mono:mono-complete Xvfb:xvfb xauth:xauth cupsd:cups pdftotext:poppler-utils xdotool:xdotool gcc:gcc python3:python3; do
    command -v "${need%%:*}" >/dev/null || missing="$missing ${need#*:}"
done
[ -e /usr/lib/cups/backend/cups-pdf ] || missing="$missing printer-driver-cups-pdf"
if [ -n "$missing" ]; then
    apt-get update -qq >&2
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >&2
fi

grep -q 'posapi\.localhost' /etc/hosts || echo '127.0.0.1 pos.localhost posapi.localhost' >> /etc/hosts

pgrep -x cupsd >/dev/null || cupsd
for _ in $(seq 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.2; done
lpstat -v PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
lpadmin -d PDF

standin_pids=""
trap 'kill $standin_pids 2>/dev/null || true' EXIT

if [ -z "$DISPLAY" ]; then
    export DISPLAY=:99
    Xvfb :99 -screen 0 1600x1000x24 -nolisten tcp >/dev/null 2>&1 &
    standin_pids="$standin_pids $!"
    for _ in $(seq 50); do xdotool getdisplaygeometry >/dev/null 2>&1 && break; sleep 0.2; done
fi

# The stand-ins keep what they receive in $STANDIN_DIR: calls.log (and any logo) for the data centre,
# <printer>.raw for the spooler.
mkdir -p "$STANDIN_DIR"
export WINSPOOL_DIR="$STANDIN_DIR"
python3 stubs/datacenter.py 8080 "$STANDIN_DIR" >&2 &
standin_pids="$standin_pids $!"
python3 stubs/card-machine.py 8088 >&2 &
standin_pids="$standin_pids $!"

# Builds the spooler stand-in beside BelriZo.exe in the folder given.
build_winspool() {
    gcc -shared -fPIC -o "$1/libwinspool.drv.so" stubs/winspool/winspool.c
}
