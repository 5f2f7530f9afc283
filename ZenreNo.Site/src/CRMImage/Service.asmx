<%@ WebService Language="C#" Class="ZenreNo.CRMImage.Service, ZenreNo.Site" %>
