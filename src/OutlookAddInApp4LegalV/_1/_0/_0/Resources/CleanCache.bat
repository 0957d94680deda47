@echo off
rem Clean the add-in's temporary files: empty its temp, attachments and selectedEmails folders.
set "ADDIN=%APPDATA%\App4Legal"
for %%D in (temp attachments selectedEmails) do (
    if exist "%ADDIN%\%%D" rd /s /q "%ADDIN%\%%D"
    md "%ADDIN%\%%D"
)
