<%@ Control Language="C#" Inherits="ZenreNo.CRMImage.UI.WebControls.CRMImageItem" %>
<div class="CrmImageThumbnail">
    <asp:HyperLink ID="ImgView" runat="server" NavigateUrl='<%# imageView %>'>
        <asp:Image ID="CrmImg" runat="server" ImageUrl='<%# imageSrc %>' AlternateText='<%# imageCaption %>' />
    </asp:HyperLink>
    <div>
        <asp:Label ID="imgCaption" runat="server" Text='<%# imageCaption %>' />
        <asp:Label ID="imgCategory" runat="server" Text='<%# imageCategory %>' Visible="false" />
    </div>
    <asp:Label ID="imgShortDescription" runat="server" Text='<%# imageShortDescription %>' />
    <asp:HyperLink ID="ImgEdit" runat="server" NavigateUrl='<%# imageEdit %>' Text="Edit" Visible='<%# ImageIsEditable %>' />
    <asp:ImageButton ID="BtnDelImage" runat="server" AlternateText="Delete" CommandName="DeleteImage"
        CommandArgument='<%# imageDelete %>' Visible='<%# ImageIsDeletable %>' />
</div>
