<%@ Page Language="C#" %>
<html><body>ASP.NET is up.</body></html>
