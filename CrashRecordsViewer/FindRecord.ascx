<%@ Control Language="c#" AutoEventWireup="false" Codebehind="src/FindRecord.ascx.cs" Inherits="CrashRecordsViewer.FindRecord" %>
<%-- Each cell binds its label, then whether its listbox shows, then the listbox's DataSource, columns
     0 to 3 in turn. Visible is bound on a placeholder around the listbox because Mono binds a
     control's DataSource before its other properties, and DataSource at column 3 moves the row on. --%>
<asp:DataGrid id="dgItems" runat="server" AutoGenerateColumns="False" ShowHeader="False" BorderWidth="0" CellPadding="4">
	<Columns>
				<asp:TemplateColumn>
					<ItemTemplate>
						<asp:Label id="lblFilter0" runat="server" Text='<%# PopulateLabel(0) %>' /><br>
						<asp:PlaceHolder id="phListbox0" runat="server" Visible='<%# VisibleListBox(0) %>'>
							<asp:ListBox id="Listbox0" runat="server" SelectionMode="Multiple" Rows="6" DataTextField="Name" DataValueField="Code" DataSource='<%# PopulateListBox(0) %>' />
						</asp:PlaceHolder>
					</ItemTemplate>
				</asp:TemplateColumn>
				<asp:TemplateColumn>
					<ItemTemplate>
						<asp:Label id="lblFilter1" runat="server" Text='<%# PopulateLabel(1) %>' /><br>
						<asp:PlaceHolder id="phListbox1" runat="server" Visible='<%# VisibleListBox(1) %>'>
							<asp:ListBox id="Listbox1" runat="server" SelectionMode="Multiple" Rows="6" DataTextField="Name" DataValueField="Code" DataSource='<%# PopulateListBox(1) %>' />
						</asp:PlaceHolder>
					</ItemTemplate>
				</asp:TemplateColumn>
				<asp:TemplateColumn>
					<ItemTemplate>
						<asp:Label id="lblFilter2" runat="server" Text='<%# PopulateLabel(2) %>' /><br>
						<asp:PlaceHolder id="phListbox2" runat="server" Visible='<%# VisibleListBox(2) %>'>
							<asp:ListBox id="Listbox2" runat="server" SelectionMode="Multiple" Rows="6" DataTextField="Name" DataValueField="Code" DataSource='<%# PopulateListBox(2) %>' />
						</asp:PlaceHolder>
					</ItemTemplate>
				</asp:TemplateColumn>
				<asp:TemplateColumn>
					<ItemTemplate>
						<asp:Label id="lblFilter3" runat="server" Text='<%# PopulateLabel(3) %>' /><br>
						<asp:PlaceHolder id="phListbox3" runat="server" Visible='<%# VisibleListBox(3) %>'>
							<asp:ListBox id="Listbox3" runat="server" SelectionMode="Multiple" Rows="6" DataTextField="Name" DataValueField="Code" DataSource='<%# PopulateListBox(3) %>' />
						</asp:PlaceHolder>
					</ItemTemplate>
				</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>
<asp:Button id="btnFind" runat="server" Text="Find" />
<asp:Button id="btnClear" runat="server" Text="Clear" />
