<%@ Page Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox ID="ebName" Bind="AssetType.Description" Required="true" runat="server" />
<wx:EditBox ID="ebClass" runat="server" />
<wx:EditBox ID="ebIcon" runat="server" />
<wx:TabViewer ID="TPViewer" runat="server" />
