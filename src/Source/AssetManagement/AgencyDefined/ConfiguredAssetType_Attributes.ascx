<%@ Control Language="C#" Inherits="Welririx.AssetManagement.AgencyDefined.ConfiguredAssetType_Attributes" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox ID="ebDetailPage" Bind="AssetType.DetailPageClass" runat="server" />
<wx:Grid ID="gAvailableAttributes" Bind="AvailableAttributes" runat="server">
	<wx:GridColumn ID="gcAvailableCode" DataField="Code" runat="server" />
</wx:Grid>
<wx:Grid ID="gSelectedAttributes" Bind="SelectedAttributes" runat="server">
	<wx:GridColumn ID="gcSelectedCode" DataField="Code" runat="server" />
</wx:Grid>
