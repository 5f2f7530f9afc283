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
<telerik:RadGrid ID="ImageSelectGrid" runat="server" AllowMultiRowSelection="true">
    <MasterTableView DataKeyNames="ImageId" AutoGenerateColumns="false">
        <Columns>
            <telerik:GridBoundColumn DataField="ImageId" UniqueName="ImageId" HeaderText="Id" />
            <telerik:GridTemplateColumn UniqueName="Picture" HeaderText="Picture">
                <ItemTemplate><asp:Image ID="Thumb" runat="server" ImageUrl='<%# GetImageUrl(Container.DataItem) %>' /></ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridBoundColumn DataField="adn_name" UniqueName="adn_name" HeaderText="Name" />
            <telerik:GridTemplateColumn UniqueName="ShortDescription" HeaderText="Description">
                <ItemTemplate><%# GetShortDescription(Container.DataItem) %></ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<input type="button" value="Add" onclick="addSelectedImages()" />
<asp:Image ID="GridBottom" runat="server" Visible="false" />
<telerik:RadGrid ID="DetailsGrid" runat="server" OnItemUpdated="DetailsGrid_ItemUpdated">
    <MasterTableView AutoGenerateColumns="false" EditMode="EditForms">
        <Columns>
            <telerik:GridBoundColumn DataField="Caption" UniqueName="Caption" HeaderText="Caption" ColumnEditorID="TextEditor" />
            <telerik:GridBoundColumn DataField="ShortDescription" UniqueName="ShortDescription" HeaderText="Description" ColumnEditorID="TextEditor2" />
            <telerik:GridBoundColumn DataField="Keywords" UniqueName="Keywords" HeaderText="Keywords" ColumnEditorID="TextEditor" />
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<telerik:GridTextBoxColumnEditor ID="TextEditor" runat="server" />
<telerik:GridTextBoxColumnEditor ID="TextEditor2" runat="server" />
