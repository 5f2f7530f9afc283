<%@ Control Language="C#" Inherits="ZenreNo.PageModules.CRMImage.CRMImage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="adn" Namespace="ZenreNo.UI.WebControls" Assembly="ZenreNo" %>
<%@ Register TagPrefix="adn" Namespace="ZenreNo.UI.WebControls" Assembly="ZenreNo.CRMImage" %>
<telerik:RadFormDecorator ID="FormDecorator1" runat="server" />
<asp:ScriptManagerProxy ID="SCMPCRMImage" runat="server" />
<telerik:RadToolTipManager ID="RadToolTipManager1" runat="server" />
<telerik:RadDockLayout ID="RadDockLayout1" runat="server">
    <telerik:RadDock ID="GridDock" runat="server">
        <ContentTemplate>
            <asp:Literal ID="Literal2" runat="server" Text="Category" />
            <telerik:RadComboBox ID="RadComboCat" runat="server" AutoPostBack="true" />
            <asp:Literal ID="Literal3" runat="server" Text="Sort by" />
            <telerik:RadComboBox ID="RadComboSort" runat="server" AutoPostBack="true">
                <Items>
                    <telerik:RadComboBoxItem Text="Id" Value="ImageId" />
                    <telerik:RadComboBoxItem Text="Caption" Value="Caption" />
                    <telerik:RadComboBoxItem Text="Category" Value="Category" />
                    <telerik:RadComboBoxItem Text="Date" Value="CreatedDate" />
                    <telerik:RadComboBoxItem Text="Keywords" Value="Keywords" />
                </Items>
            </telerik:RadComboBox>
            <telerik:RadComboBox ID="RadComboDir" runat="server" AutoPostBack="true">
                <Items>
                    <telerik:RadComboBoxItem Text="Ascending" Value="ASC" />
                    <telerik:RadComboBoxItem Text="Descending" Value="DESC" />
                </Items>
            </telerik:RadComboBox>
            <asp:DataList ID="dlPictures" runat="server"><ItemTemplate></ItemTemplate></asp:DataList>
            <adn:Paging ID="pgPictures" runat="server" />
        </ContentTemplate>
    </telerik:RadDock>
</telerik:RadDockLayout>
<telerik:RadAjaxManagerProxy ID="RAMPCRMImage" runat="server" />
