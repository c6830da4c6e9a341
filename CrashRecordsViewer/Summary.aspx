<%@ Page language="c#" Codebehind="src/Summary.aspx.cs" AutoEventWireup="false" Inherits="CrashRecordsViewer.Summary" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Crash Records Summary</title>
	</HEAD>
	<body>
		<form id="Summary" method="post" runat="server">
			<asp:HyperLink id="lnkBack" runat="server" NavigateUrl="Contents.aspx">Back to contents</asp:HyperLink>
			<h2><asp:Label id="dgSummaryTitle" runat="server" Text="Crash records summary" /></h2>
			<asp:DataGrid id="dgSummary" runat="server" AllowSorting="True" AllowPaging="True" PageSize="5" CellPadding="3">
				<HeaderStyle BackColor="#336699" ForeColor="White" Font-Bold="True" />
				<PagerStyle Mode="NumericPages" />
			</asp:DataGrid>
		</form>
	</body>
</HTML>
