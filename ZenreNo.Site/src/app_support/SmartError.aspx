<%@ Page Language="C#" %>
<%-- Where the portal sends a request it cannot serve (Config.SmartErrorRedirect). --%>
<!DOCTYPE html>
<html><head><title>Not available</title></head>
<body><p>This page is not available.</p></body></html>
