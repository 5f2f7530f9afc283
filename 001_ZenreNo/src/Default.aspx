<%@ Page Language="C#" Inherits="ZenreNo.UI.DefaultCRMPage" %>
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
        <asp:PlaceHolder ID="LayoutHolder" runat="server" />
    </form>
</body>
</html>
