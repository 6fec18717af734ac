<%@ Control Language="C#" Inherits="Welririx.AssetManagement.AgencyDefined.ConfiguredAssetTypeLookup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox ID="ddbClass" Items="ALL,SIMPLE,NETWORK,SEGMENT" runat="server" />
<wx:DropDownBox ID="ddbStatus" Items="ACTIVE,EXPIRED" runat="server" />
<wx:Grid ID="gdSearch" runat="server" />
