<%@ Control Language="C#" Inherits="ZenreNo.PageModules.CRMImage.CRMImageBook" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="adn" Namespace="ZenreNo.UI.WebControls" Assembly="ZenreNo" %>
<%@ Register TagPrefix="adn" Namespace="ZenreNo.UI.WebControls" Assembly="ZenreNo.CRMImage" %>
<telerik:RadFormDecorator ID="FormDecorator1" runat="server" />
<asp:ScriptManagerProxy ID="SCMPCRMImageBook" runat="server" />
<telerik:RadToolTipManager ID="RadToolTipManager1" runat="server" />
<asp:DataList ID="dlPictures" runat="server"><ItemTemplate></ItemTemplate></asp:DataList>
<adn:Paging ID="pgPictures" runat="server" />
<telerik:RadAjaxManagerProxy ID="RAMPCRMImageBook" runat="server" />
