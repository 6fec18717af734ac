<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid ID="gAvailableAttributes" Bind="AvailableAttributes" runat="server">
	<wx:GridColumn ID="gcAvailableCode" DataField="Code" runat="server" />
</wx:Grid>
<wx:Grid ID="gSelectedAttributes" Bind="SelectedAttributes" runat="server">
	<wx:GridColumn ID="gcSelectedCode" DataField="Code" runat="server" />
</wx:Grid>
