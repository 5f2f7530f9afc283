<%@ Control Language="C#" Inherits="ZenreNo.PageModules.CRMImage.CRMImageSingle" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<telerik:RadFormDecorator ID="FormDecorator1" runat="server" />
<asp:ScriptManagerProxy ID="SCMPCRMImage" runat="server" />
<telerik:RadToolTipManager ID="RadToolTipManager1" runat="server" />
<asp:DataList ID="dlPictures" runat="server"><ItemTemplate></ItemTemplate></asp:DataList>
