<%@ Page Language="C#" Inherits="ZenreNo.UI.DefaultCRMPage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%-- The portal's page: the active page's layout (Design/DesktopLayouts/<layout>/DefaultModulesPage.ascx) goes into LayoutHolder. --%>
<script runat="server">
    protected override void Add2PlaceHolder(Control c)
    {
        LayoutHolder.Controls.Add(c);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="ADNScriptManager" runat="server" />
        <asp:PlaceHolder ID="LayoutHolder" runat="server" />
    </form>
</body>
</html>
