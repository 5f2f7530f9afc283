<%@ Application Language="C#" Inherits="ZenreNo.Site.Global" %>
