<%@ Control Language="C#" %>
<%-- The default page layout: the active page's modules go into its panes (PaneName). --%>
<div id="leftpane"><asp:PlaceHolder ID="leftpane" runat="server" /></div>
<div id="contentpane"><asp:PlaceHolder ID="contentpane" runat="server" /></div>
<div id="rightpane"><asp:PlaceHolder ID="rightpane" runat="server" /></div>
