<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox ID="ddbParentType" runat="server" />
<wx:Grid ID="gParentOfAssetType" Bind="ParentsOfAssetType" runat="server">
	<wx:GridColumn ID="gcAssetType" DataField="AssetType" runat="server" />
	<wx:GridColumn ID="gcDescription" DataField="Description" runat="server" />
</wx:Grid>
<wx:Grid ID="gChildOfAssetType" Bind="ChildrenOfAssetType" runat="server">
	<wx:GridColumn ID="gcAssetType" DataField="AssetType" runat="server" />
	<wx:GridColumn ID="gcDescription" DataField="Description" runat="server" />
</wx:Grid>
<wx:Grid ID="gEndPointOf" Bind="EndPointList" runat="server">
	<wx:GridColumn ID="gcAssetType" DataField="AssetType" runat="server" />
	<wx:GridColumn ID="gcDescription" DataField="Description" runat="server" />
</wx:Grid>
<wx:Grid ID="gNetworkEndPoints" Bind="NetworkEndPointList" runat="server">
	<wx:GridColumn ID="gcAssetType" DataField="AssetType" runat="server" />
	<wx:GridColumn ID="gcDescription" DataField="Description" runat="server" />
</wx:Grid>
