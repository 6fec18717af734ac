<%@ Control Language="C#" Inherits="Welririx.AssetManagement.AgencyDefined.AgencyComponentTypePopupPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox ID="SearchEdit_ebComponentType" runat="server" />
<wx:CheckBox ID="cbEffective" Value="true" runat="server" />
<wx:Grid ID="gdSearch" runat="server" />
