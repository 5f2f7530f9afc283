<%@ Control Language="C#" Inherits="ZenreNo.PageModules.CRMAddImage.CRMAddImage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:ScriptManagerProxy ID="SCMPFastAddPage" runat="server" />
<telerik:RadFormDecorator ID="FormDecorator1" runat="server" />
<telerik:RadTabStrip ID="RadTabStrip1" runat="server" MultiPageID="RadMultiPage1" SelectedIndex="0" AutoPostBack="true">
    <Tabs>
        <telerik:RadTab Text="Entity and module" Selected="true" />
        <telerik:RadTab Text="Place in the form" Enabled="false" />
        <telerik:RadTab Text="Summary" Enabled="false" />
    </Tabs>
</telerik:RadTabStrip>
<telerik:RadMultiPage ID="RadMultiPage1" runat="server" SelectedIndex="0">
    <telerik:RadPageView ID="RadPageView1" runat="server" Selected="true">
        <asp:Literal ID="LitPage1" runat="server" Text="Entity" />
        <telerik:RadComboBox ID="RadComboEntities" runat="server" />
        <asp:Literal ID="Literal2" runat="server" Text="Image module" />
        <telerik:RadComboBox ID="ComboModules" runat="server" />
        <asp:ImageButton ID="BtnNext" runat="server" AlternateText="Next" ValidationGroup="Main" />
    </telerik:RadPageView>
    <telerik:RadPageView ID="PageView2" runat="server">
        <asp:Literal ID="Literal1" runat="server" Text="Form" />
        <telerik:RadTreeView ID="RadFormTree" runat="server" />
        <telerik:RadComboBox ID="RadComboTab" runat="server" AutoPostBack="true" />
        <telerik:RadComboBox ID="RadComboSection" runat="server" />
        <asp:ImageButton ID="BtnNext2" runat="server" AlternateText="Next" ValidationGroup="Main" />
    </telerik:RadPageView>
    <telerik:RadPageView ID="PageView3" runat="server">
        <asp:Panel ID="PnSummary" runat="server" />
        <asp:ImageButton ID="updateBtn" runat="server" AlternateText="Update" ValidationGroup="Main" />
        <asp:ImageButton ID="ResetBtn" runat="server" AlternateText="Reset" CausesValidation="false" />
    </telerik:RadPageView>
</telerik:RadMultiPage>
<telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
