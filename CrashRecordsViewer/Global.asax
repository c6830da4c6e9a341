<%@ Application Codebehind="src/global.asax.cs" Inherits="CrashRecordsViewer.Global" %>
