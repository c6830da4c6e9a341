<%@ Page language="c#" Codebehind="src/Contents.aspx.cs" AutoEventWireup="false" Inherits="CrashRecordsViewer.Contents" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Crash Records</title>
	</HEAD>
	<body>
		<form id="Contents" method="post" runat="server">
			<h2>Crash Records</h2>
			<ul>
				<li><asp:HyperLink id="lnkViewer" runat="server" NavigateUrl="Viewer.aspx">Find and view crash records</asp:HyperLink></li>
				<li><asp:HyperLink id="lnkSummary" runat="server" NavigateUrl="Summary.aspx">Summary of crash records</asp:HyperLink></li>
				<li><asp:HyperLink id="lnkCode" runat="server" NavigateUrl="data/crashes.xml">Crash records data (XML)</asp:HyperLink></li>
			</ul>
		</form>
	</body>
</HTML>
