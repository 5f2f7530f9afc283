<%@ Control Language="C#" Inherits="ZenreNo.CRMImage.UI.WebControls.CRMImageBookImageItem" %>
<div class="CrmImageBookThumbnail">
    <asp:HyperLink ID="ImgView" runat="server" NavigateUrl='<%# imageView %>'>
        <asp:Image ID="CrmImg" runat="server" ImageUrl='<%# imageSrc %>' AlternateText='<%# imageCaption %>' />
    </asp:HyperLink>
    <div><asp:Label ID="imgCaption" runat="server" Text='<%# imageCaption %>' /></div>
    <asp:HyperLink ID="ImgEdit" runat="server" NavigateUrl='<%# imageEdit %>' Text="Edit" Visible='<%# ImageIsEditable %>' />
    <asp:ImageButton ID="BtnDelImage" runat="server" AlternateText="Delete" CommandName="DeleteImage"
        CommandArgument='<%# imageDelete %>' Visible='<%# ImageIsDeletable %>' />
</div>
