@echo off
rem A stand-in updater written for this project, served by the stand-in product server in update.zip.
rem Called as: update.cmd --pid <process id> --exe "<program path>" [--arg <product key>]
rem It waits for the program to exit and starts it again (the stand-in has no newer program to install).
setlocal
:parse
if "%~1"=="" goto wait
if /i "%~1"=="--pid" set "PID=%~2"
if /i "%~1"=="--exe" set "EXE=%~2"
if /i "%~1"=="--arg" set "ARG=%~2"
shift
goto parse
:wait
if not defined PID goto start
tasklist /FI "PID eq %PID%" 2>nul | find "%PID%" >nul
if errorlevel 1 goto start
timeout /t 1 /nobreak >nul
goto wait
:start
if not defined EXE goto end
if defined ARG (start "" "%EXE%" "%ARG%") else (start "" "%EXE%")
:end
endlocal
