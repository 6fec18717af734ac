<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid ID="gUnitType" Bind="AssetType.UnitTypes" runat="server">
	<wx:GridColumn ID="gcUnitType" DataField="UnitType.Code" runat="server" />
	<wx:GridColumn ID="gcUnitOfWork" DataField="UnitOfWork.Code" runat="server" />
	<wx:GridColumn ID="gcUnitEffective" DataField="EffectiveDate" runat="server" />
	<wx:GridColumn ID="gcUnitExpire" DataField="ExpireDate" runat="server" />
	<wx:GridColumn ID="gcOriginalUnitType" DataField="UnitType.Code" runat="server" />
</wx:Grid>
