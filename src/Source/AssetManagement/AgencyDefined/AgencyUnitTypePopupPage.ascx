<%@ Control Language="C#" Inherits="Welririx.AssetManagement.AgencyDefined.AgencyUnitTypePopupPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox ID="SearchEdit_ebUnitType" runat="server" />
<wx:CheckBox ID="cbEffective" Value="true" runat="server" />
<wx:Grid ID="sGrid" runat="server" />
