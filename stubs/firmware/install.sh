#!/usr/bin/env bash
# Stand-in for the firmware's installer: the real one sets the script up on the housing.
echo "Installation success"
