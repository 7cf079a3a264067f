#!/bin/sh
# Stand-in for the embedded RustDesk client, a Windows program that can't be had here:
# it names the file name it was started under and its folder, then runs until a line
# (or the end) arrives on standard input, which stands for the user ending the session.
echo "support client $(basename "$0") started in $(pwd)"
read -r line
echo "support session ended"
