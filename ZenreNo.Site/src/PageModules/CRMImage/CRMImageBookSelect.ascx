<%@ Control Language="C#" Inherits="ZenreNo.PageModules.CRMImage.CRMImageBookSelect" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:ScriptManagerProxy ID="SCMPBookSelect" runat="server" />
<telerik:RadAjaxManagerProxy ID="RAMPBookSelect" runat="server" />
<telerik:RadScriptBlock ID="RadScriptBlock1" runat="server">
    <script type="text/javascript">
        // adds the selected pictures to the book: the page hands "AddNewProduct" on to SetAction
        function addSelectedImages() { <%= Page.ClientScript.GetPostBackEventReference(ImageSelectGrid, "AddNewProduct:") %>; }
    </script>
</telerik:RadScriptBlock>
<asp:Literal ID="Litereal1" runat="server" Text="Choose the pictures, then add them" />
<asp:Image ID="imgTop" runat="server" Visible="false" />
<telerik:RadGrid ID="ImageSelectGrid" runat="server" MasterTableView-DataKeyNames="ImageId" />
<input type="button" value="Add" onclick="addSelectedImages()" />
<asp:Image ID="GridBottom" runat="server" Visible="false" />
<telerik:RadGrid ID="DetailsGrid" runat="server" OnItemUpdated="DetailsGrid_ItemUpdated" />
<telerik:GridTextBoxColumnEditor ID="TextEditor" runat="server" />
<telerik:GridTextBoxColumnEditor ID="TextEditor2" runat="server" />
