<%@ Control Language="c#" AutoEventWireup="false" Codebehind="src/DisplayRecord.ascx.cs" Inherits="CrashRecordsViewer.DisplayRecord" %>
<p>
	<asp:Button id="btnPrevious" runat="server" Text="Previous" />
	<asp:Label id="lblShowRecord" runat="server" />
	<asp:Button id="btnNext" runat="server" Text="Next" />
</p>
<div class="record"><%= xmlOutput %></div>
