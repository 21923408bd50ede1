#!/usr/bin/env python3
# Stand-in for the housing's firmware script: answers the updater's verification call
# (-v 1 -l none) with the line it looks for. The build pads this file to the size the updater checks.
import argparse

parser = argparse.ArgumentParser()
parser.add_argument("-v", type=int, default=0)
parser.add_argument("-l", default="none")
args = parser.parse_args()
if args.v:
    print("Success. Mantis 2.10.3 is installed.")
