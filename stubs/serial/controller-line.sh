#!/usr/bin/env bash
# Stand-in for the cable to the OES controller, a device that is not here: a pseudo-terminal pair
# made by socat. The plug-in opens the end linked as $1 (a name that starts with COM, in the
# working directory); the bytes written to the end linked as $2 reach it as the controller's.
# Mono opens the pty only with modemlines.so loaded (LD_PRELOAD). It runs until it is stopped.
exec socat pty,raw,echo=0,link="$1" pty,raw,echo=0,link="$2"
