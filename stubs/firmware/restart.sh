#!/usr/bin/env bash
# Stand-in for the firmware's restart script: does nothing, since the real one restarts the
# housing's SSH server, which would cut the connection of whoever runs the updater here.
