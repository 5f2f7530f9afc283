<%@ Page Language="C#" Inherits="ZenreNo.PageModules.CRMImage.CRMImageBookAdd" MasterPageFile="~/MasterPages/CrmImagesMaster.Master" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="img" TagName="CRMImageBookSelect" Src="~/PageModules/CRMImage/CRMImageBookSelect.ascx" %>
<asp:Content ContentPlaceHolderID="ContentTitle" runat="server">
    <asp:Label ID="PageTitleLabel" runat="server" Text="Add pictures" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderButtons1" runat="server">
    <asp:PlaceHolder ID="PlaceHolderButtons" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ImageContent" runat="server">
    <asp:ScriptManagerProxy ID="SCMPImageBookAdd" runat="server" />
    <telerik:RadProgressManager ID="Radprogressmanager1" runat="server" />
    <telerik:RadScriptBlock ID="RadScriptBlock1" runat="server" />
    <telerik:RadTabStrip ID="RadTabStrip1" runat="server" MultiPageID="RadMultiPage1" SelectedIndex="0">
        <Tabs>
            <telerik:RadTab Text="From the library" Selected="true" />
            <telerik:RadTab Text="New pictures" />
        </Tabs>
    </telerik:RadTabStrip>
    <telerik:RadMultiPage ID="RadMultiPage1" runat="server" SelectedIndex="0">
        <telerik:RadPageView ID="PageView1" runat="server" Selected="true">
            <asp:Label ID="PageTitleLib" runat="server" Text="Pictures of the library" />
            <img:CRMImageBookSelect ID="ImgeBookSel" runat="server" AlbumPath='<%# AlbumPath %>'
                ImageLibId='<%# moduleSettingsDic["IMAGE_IMAGELIBID"].ToInt() %>'
                RequestEntityName='<%# RequestEntityTypename %>' EntityID='<%# EntityID %>' />
        </telerik:RadPageView>
        <telerik:RadPageView ID="PageView2" runat="server">
            <asp:Label ID="PageTitleCreate" runat="server" Text="New pictures" />
            <telerik:RadTabStrip ID="RadTabStrip2" runat="server" MultiPageID="RadMultiPage2" SelectedIndex="0">
                <Tabs>
                    <telerik:RadTab Text="Files" Selected="true" />
                    <telerik:RadTab Text="Server folder" />
                    <telerik:RadTab Text="Parameters" />
                </Tabs>
            </telerik:RadTabStrip>
            <telerik:RadMultiPage ID="RadMultiPage2" runat="server" SelectedIndex="0">
                <telerik:RadPageView ID="FilePageView" runat="server" Selected="true">
                    <telerik:RadUpload ID="RadUpload1" runat="server" />
                    <asp:Literal ID="BulkFormatLiteral" runat="server" Text="Name format ({0} caption, {1} number)" />
                    <asp:TextBox ID="BulkFormat" runat="server" />
                </telerik:RadPageView>
                <telerik:RadPageView ID="BulkPageView" runat="server">
                    <asp:Literal ID="BulkDirLiteral" runat="server" Text="Server folder" />
                    <asp:TextBox ID="BulkDir" runat="server" />
                </telerik:RadPageView>
                <telerik:RadPageView ID="ImageParameters" runat="server">
                    <asp:Literal ID="Literal2" runat="server" Text="Flip" />
                    <telerik:RadComboBox ID="selFlip" runat="server">
                        <Items>
                            <telerik:RadComboBoxItem Text="None" Value="FlipNone" Selected="true" />
                            <telerik:RadComboBoxItem Text="Horizontal" Value="FlipX" />
                            <telerik:RadComboBoxItem Text="Vertical" Value="FlipY" />
                            <telerik:RadComboBoxItem Text="Both" Value="FlipXY" />
                        </Items>
                    </telerik:RadComboBox>
                    <asp:Literal ID="Literal3" runat="server" Text="Rotate" />
                    <telerik:RadComboBox ID="selRotate" runat="server">
                        <Items>
                            <telerik:RadComboBoxItem Text="None" Value="RotateNone" Selected="true" />
                            <telerik:RadComboBoxItem Text="90" Value="Rotate90" />
                            <telerik:RadComboBoxItem Text="180" Value="Rotate180" />
                            <telerik:RadComboBoxItem Text="270" Value="Rotate270" />
                        </Items>
                    </telerik:RadComboBox>
                </telerik:RadPageView>
            </telerik:RadMultiPage>
            <asp:Image ID="Img2Edit" runat="server" Visible="false" />
            <telerik:RadProgressArea ID="RadProgressArea1" runat="server" />
            <asp:Literal ID="Literal4" runat="server" Text="Caption" />
            <asp:TextBox ID="Caption" runat="server" />
            <asp:Literal ID="Literal5" runat="server" Text="Category" />
            <telerik:RadComboBox ID="RadComboCat" runat="server" />
            <asp:Literal ID="OrderLiteral" runat="server" Text="Order" />
            <telerik:RadNumericTextBox ID="Order" runat="server" />
            <asp:Literal ID="Literal1" runat="server" Text="Keywords" />
            <asp:TextBox ID="KeyWords" runat="server" />
            <telerik:RadTabStrip ID="RadTabStrip3" runat="server" MultiPageID="RadMultiPage3" SelectedIndex="0">
                <Tabs>
                    <telerik:RadTab Text="Description" Selected="true" />
                    <telerik:RadTab Text="Long description" />
                </Tabs>
            </telerik:RadTabStrip>
            <telerik:RadMultiPage ID="RadMultiPage3" runat="server" SelectedIndex="0">
                <telerik:RadPageView ID="RadPageView1" runat="server" Selected="true">
                    <telerik:RadEditor ID="RadEditorSD" runat="server" />
                </telerik:RadPageView>
                <telerik:RadPageView ID="RadPageView2" runat="server">
                    <telerik:RadEditor ID="RadEditorLD" runat="server" />
                </telerik:RadPageView>
            </telerik:RadMultiPage>
        </telerik:RadPageView>
    </telerik:RadMultiPage>
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderMessage" runat="server">
    <asp:Label ID="Message" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderButtons2" runat="server">
    <asp:PlaceHolder ID="PlaceHolderButtons2" runat="server" />
</asp:Content>
