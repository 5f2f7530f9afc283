<%@ Page Language="C#" Inherits="ZenreNo.PageModules.CRMImage.CRMImageView" MasterPageFile="~/MasterPages/CrmImagesMaster.Master" %>
<asp:Content ContentPlaceHolderID="ContentTitle" runat="server">
    <asp:Label ID="PageTitleLabel" runat="server" Text="Image" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderButtons1" runat="server">
    <asp:PlaceHolder ID="PlaceHolderButtons" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ImageContent" runat="server">
    <asp:ScriptManagerProxy ID="SCMPImageEdit" runat="server" />
    <asp:PlaceHolder ID="Picture" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderButtons2" runat="server">
    <asp:PlaceHolder ID="PlaceHolderButtons2" runat="server" />
</asp:Content>
