namespace CrashRecordsViewer
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	/// <summary>
	/// User control that shows one labelled listbox per configured filter label, four to a grid
	/// row, and turns the selected items into filter requirements.
	/// </summary>
	public class FindRecord : System.Web.UI.UserControl
	{
		private const int NUM_COLUMNS = 4;
		private const string LABEL_CURRENT_ROW = "labelcurrentrow";
		private const string LISTBOX_CURRENT_ROW = "listboxcurrentrow";
		private const string NAME_COLUMN = "Name";
		private const string CODE_COLUMN = "Code";
		private const string CHOICE_LABEL_KEY = "choice_label";
		private const string LISTBOX_PREFIX = "Listbox";

		protected System.Web.UI.WebControls.Button btnClear;
		protected System.Web.UI.WebControls.Button btnFind;
		protected System.Web.UI.WebControls.DataGrid dgItems;

		private FilterManager fm;
		private string[] labels;

		/// <summary>
		/// The grid is built only on the first request. On postback the listboxes and their
		/// selections come back from view state.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				Refresh();
			}
		}

		// Gets/sets the zero-based row index kept in view state as "listboxcurrentrow"
		private int ListBoxCurrentRow
		{
			get
			{
				// Unboxing throws when view state holds no value, so Refresh must run before any
				// read.
				return (int)ViewState[LISTBOX_CURRENT_ROW];
			}
			set
			{
				ViewState[LISTBOX_CURRENT_ROW] = value;
			}
		}

		// Gets/sets the zero-based row index kept in view state as "labelcurrentrow"
		private int LabelCurrentRow
		{
			get
			{
				// Same precondition as ListBoxCurrentRow.
				return (int)ViewState[LABEL_CURRENT_ROW];
			}
			set
			{
				ViewState[LABEL_CURRENT_ROW] = value;
			}
		}

		// Resets the variable used for labeling the listboxes, the variable used for popping values
		// in the listboxes, and calls the binding function for the datagrid
		public void Refresh()
		{
			// Reset labelcurrentrow and listboxcurrentrow
			LabelCurrentRow = 0;
			// Both counters must be zero before DataBind. The grid template calls PopulateLabel
			// and PopulateListBox cell by cell, and each call reads the current row.
			ListBoxCurrentRow = 0;

			// Bind the datagrid
			// Create rows based on number of elements in labels. There are four to a row
			int dgCols = (labels.Length/NUM_COLUMNS) + ((labels.Length % NUM_COLUMNS) > 0 ? 1 : 0);
			
			DataSet ds = new DataSet();
			// The rows carry no data. They only make the grid emit one item per group of four
			// labels.
			ds.Tables.Add();
			// Create a naive datatable with "dgCols" rows
			for(int i = 0; i < dgCols; i++)
			{
				DataRow row = ds.Tables[0].NewRow();
				ds.Tables[0].Rows.Add(row);
			}
			dgItems.DataSource = ds;
			dgItems.DataBind();
		}

		// Gets whether the listbox in column "column" should be displayed
		public bool VisibleListBox(int column)
		{
			// The cell's label index is column + row * 4. For example, row 2, column 1 is label 9,
			// which is shown only if there are at least 10 labels.
			return (labels.Length-1) >= (column + (ListBoxCurrentRow * NUM_COLUMNS));
		}

		// Returns a DataSet containing a name and code column to be used 
		// in the listbox databinding.
		public DataSet PopulateListBox(int column)
		{
			// Create a DataSet containing a Name column and Code column
			DataSet ds = new DataSet();
			ds.Tables.Add();
			ds.Tables[0].Columns.Add(NAME_COLUMN);
			ds.Tables[0].Columns.Add(CODE_COLUMN);

			ListItemCollection choices;

			// get field(s) associated with column numbered currentrow & row numbered column
			if(column + (ListBoxCurrentRow * NUM_COLUMNS) <= labels.Length-1)
			{
				choices = fm.GetChoiceList(labels[column + (ListBoxCurrentRow * NUM_COLUMNS)]);
				foreach(ListItem li in choices)
				{
					DataRow row = ds.Tables[0].NewRow();
					row[0] = li.Text;
					row[1] = li.Value;
					ds.Tables[0].Rows.Add(row);
				}
			}
			// Column 3 is the last cell of a row, so the counter moves on only after all four
			// listboxes of a row are bound. Binding cells in any other order would shift every
			// later row.
			if(column == 3)
			{
				ListBoxCurrentRow++;
			}

			return ds;
		}

		// Gets a filter label
		public string PopulateLabel(int column)
		{
			string label = string.Empty;

			// Pick the label for this column of the current row
			if(column + (LabelCurrentRow * NUM_COLUMNS) <= labels.Length-1)
			{
				label = labels[column + (LabelCurrentRow * NUM_COLUMNS)];
			}

			// Pop the label "stack"
			if(column == 3)
			{
				LabelCurrentRow++;
			}
			return label;
		}

		#region Web Form Designer generated code
		/// <summary>
		/// fm and labels are set here so they exist before Load and the click handlers read them on
		/// every request.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			fm = new FilterManager();
			labels = Configuration.GetValues(CHOICE_LABEL_KEY);

			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnFind_Click(object sender, System.EventArgs e)
		{
			// Gather requirements from listboxes
			ReplaceAllRequirements();

			// Fire FilterUpdated event.
			OnFilterUpdated(EventArgs.Empty);
		}

		// This method replaces ALL filter requirements
		private void ReplaceAllRequirements()
		{
			// remove all requirements in this context
			fm.ClearRequirements(new WebContext(this.Context));

			// Index i follows label order, which matches the row-by-row, left-to-right order the
			// listboxes were bound in. Because requirements are cleared first, a group with
			// nothing selected ends up with no requirement.
			int i = 0;
			foreach(string label in labels)
			{
				// Determine what items in each list are selected and store their value in a 
				// a list. Use this list as requirements by using the fm.AddRequirement function
				ReplaceRequirements(label, FindListBox(i).Items);
				i++;
			}
		}

		/// <summary>
		/// Uses the members datagrid to find a listbox with id "Listbox# 
		/// where # is the column.
		/// </summary>
		/// <param name="index">A number that in the user interface is the left to right counting
		/// order of listboxes</param>
		/// <returns>A ListBox that was on the screen, or null</returns>
		private ListBox FindListBox(int index)
		{
			// Index 6 gives row 1, column 2, so the control sought is Listbox2 of the second grid
			// item. The same IDs repeat on every row, so the search is scoped to that cell.
			int row = index/NUM_COLUMNS;
			int column = index%NUM_COLUMNS;

			return dgItems.Items[row].Cells[column].FindControl(LISTBOX_PREFIX + column) as ListBox;
		}

		/// <summary>
		/// Takes the items collection of the named list and converts the selected 
		/// objects into their string value. These are then turned into requirements.
		/// </summary>
		/// <param name="filterName">name of the filter group</param>
		/// <param name="items">the listbox items collection</param>
		private void ReplaceRequirements(string filterName, ListItemCollection items)
		{					
			// Get the list of selected items and their values
			ArrayList selectedValues = new ArrayList();
			foreach(ListItem item in items)
			{
				if(item.Selected)
				{
					selectedValues.Add(item.Value);
				}
			}

			// An empty selection adds no requirement, so that group does not restrict the records.
			if(selectedValues.Count != 0)
			{
				// we are adding to requirements for this context
				fm.AddRequirements(filterName, selectedValues, new WebContext(this.Context));
			}

		}

		#region External Event Handlers

		public event FilterUpdatedHandler FilterUpdated;
		public delegate void FilterUpdatedHandler(object sender, System.EventArgs e);
		private void OnFilterUpdated(System.EventArgs e)
		{
			// With no subscriber the event is not raised.
			if(FilterUpdated != null)
				FilterUpdated(this, e);
		}
		#endregion

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			// Selections are cleared first so ReplaceAllRequirements reads empty listboxes and
			// leaves no requirements in place.
			for(int i=0; i < labels.Length; i++)
			{
				// Clear the selected items in every listbox
				FindListBox(i).ClearSelection();
			}	
				
			// Replace requirements and fire FilterUpdated
			ReplaceAllRequirements();
			OnFilterUpdated(EventArgs.Empty);
		}
	}
}
