# Sourced: gives the windows a display, starting Xvfb on :99 when none is set.
if [ -z "${DISPLAY:-}" ]; then
  if [ ! -S /tmp/.X11-unix/X99 ]; then
    Xvfb :99 -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
    for i in $(seq 50); do [ -S /tmp/.X11-unix/X99 ] && break; sleep 0.2; done
  fi
  export DISPLAY=:99
fi
