# Sourced: gives the windows a display, starting Xvfb on a free display number when none is set
# (a socket left behind by an earlier Xvfb is no proof that a server answers).
if [ -z "${DISPLAY:-}" ]; then
  xvfb_out=$(mktemp)
  Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>"$xvfb_out" >/dev/null 2>&1 &
  for i in $(seq 100); do [ -s "$xvfb_out" ] && break; sleep 0.2; done
  export DISPLAY=":$(head -n 1 "$xvfb_out")"
fi
