<%@ Control Language="C#" %>
<%@ Register TagPrefix="zn" Namespace="ZenreNo.UI.WebControls" Assembly="ZenreNo" %>
<%-- The default page layout: the panes control puts the active page's modules into its panes (PaneName). --%>
<zn:ZenreNoPanesBase runat="server" />
