<%@ Page Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox ID="ebName" Bind="AssetType.Description" runat="server" />
<wx:DropDownBox ID="ddbClass" Items="Simple,Network,Segment" runat="server" />
<wx:EditBox ID="ebIcon" runat="server" />
<wx:TabViewer ID="TPViewer" runat="server" />
