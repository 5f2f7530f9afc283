<%@ Control Language="C#" Inherits="ZenreNo.CRMImage.UI.WebControls.CRMImageItem" %>
<div class="CrmImageView">
    <h2><asp:Label ID="imgCaption" runat="server" Text='<%# imageCaption %>' /></h2>
    <asp:Image ID="CrmImg" runat="server" ImageUrl='<%# imageModifiedSrc %>' AlternateText='<%# imageCaption %>' />
    <div><asp:Literal ID="imgShortDescription" runat="server" Text='<%# imageShortDescription %>' /></div>
    <div><asp:Literal ID="imgLongDescription" runat="server" Text='<%# imageLongDescription %>' /></div>
</div>
