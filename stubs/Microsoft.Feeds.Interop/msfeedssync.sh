#!/bin/sh
# Stands in for the Windows RSS Platform's msfeedssync.exe (the scheduled background sync). The stand-in
# downloads in the process that keeps the store (the running ElbeVel), so this has nothing to run; MainForm
# only checks that the file exists (MainForm.cs:310-319).
exit 0
