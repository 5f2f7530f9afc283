<%@ Control Language="C#" Inherits="ZenreNo.CRMImage.UI.WebControls.CRMImageBookItem" %>
<%@ Register TagPrefix="adn" Namespace="ZenreNo.UI.WebControls" Assembly="ZenreNo" %>
<%@ Register TagPrefix="adn" Namespace="ZenreNo.UI.WebControls" Assembly="ZenreNo.CRMImage" %>
<div class="CrmImageBook">
    <h3><asp:Label ID="imgAttachedName" runat="server" Text='<%# AttachedName %>' /></h3>
    <asp:DataList ID="DLItems" runat="server"><ItemTemplate></ItemTemplate></asp:DataList>
    <adn:Paging ID="pgPictures" runat="server" />
</div>
