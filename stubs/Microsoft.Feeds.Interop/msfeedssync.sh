#!/bin/sh
# Stands in for the Windows RSS Platform's msfeedssync.exe (the scheduled background sync). The stand-in
# store lives inside the program's own process and downloads there, so this has nothing to run; MainForm
# only checks that the file exists (MainForm.cs:310-319).
exit 0
