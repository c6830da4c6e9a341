<%@ Page language="c#" Codebehind="src/Viewer.aspx.cs" AutoEventWireup="false" Inherits="CrashRecordsViewer.Viewer" %>
<%@ Register TagPrefix="uc1" TagName="FindRecord" Src="FindRecord.ascx" %>
<%@ Register TagPrefix="uc1" TagName="DisplayRecord" Src="DisplayRecord.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Crash Records Viewer</title>
	</HEAD>
	<body>
		<form id="Viewer" method="post" runat="server">
			<asp:HyperLink id="lnkBack" runat="server" NavigateUrl="Contents.aspx">Back to contents</asp:HyperLink>
			<asp:Button id="btnReload" runat="server" Text="Reload data" />
			<h2>Find crash records</h2>
			<uc1:FindRecord id="findRecord" runat="server" />
			<uc1:DisplayRecord id="displayRecord" runat="server" />
		</form>
	</body>
</HTML>
