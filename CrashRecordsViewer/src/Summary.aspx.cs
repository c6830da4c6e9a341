/*
 * Serves a summary report page that pulls a table from HTMLOutputManager on every request, turns
 * underscores in its column names into spaces, sorts the table's default view by the sort
 * expression kept in view state, and binds it to the grid. Because Page_Load binds before the
 * grid's postback events fire, the sort and paging handlers can cast DataSource back to that
 * DataTable and rebind it. The sort handler toggles the stored expression, and header binding
 * reads it to mark the sorted column. Errors are written into the response as encoded text.
 */
namespace CrashRecordsViewer
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Summary report page. Displays a datagrid with click-sortable columns.
	/// </summary>
	public class Summary : System.Web.UI.Page
	{
		private const string SORT_EXPRESSION = "sortexpression";
		private const string ASC_EXTENSION = " asc";
		private const string DESC_EXTENSION = " desc";
		private const string SPACE_PLACEHOLDER = "_";
		private const string ERROR_FORMAT_STRING = "<br>Offending URL: {0}" +
			"<br>Source: {1}<br>Message: {2}<br>Stack trace: {3}";

		protected System.Web.UI.WebControls.DataGrid dgSummary;
		protected System.Web.UI.WebControls.HyperLink lnkBack;
		protected System.Web.UI.WebControls.Label dgSummaryTitle;

		private HTMLOutputManager hom;

		/// <summary>
		/// Holds "column asc" or "column desc", kept in view state so it lasts across postbacks; it
		/// returns null until first set.
		/// </summary>
		private string SortExpression
		{
			get
			{
				if(ViewState[SORT_EXPRESSION] != null)
				{
					return ViewState[SORT_EXPRESSION].ToString();
				}
				else
				{
					return null;
				}				
			}
			set
			{
				ViewState[SORT_EXPRESSION] = value;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Setting this to empty on first load lets the sort and header handlers call
			// StartsWith, EndsWith and Length without a null check.
			if(SortExpression == null)
			{
				SortExpression = string.Empty;
			}
			DataTable dt = hom.GetSummaryDataTable();

			// Replace underscores with spaces
			for(int i=0; i < dt.Columns.Count; i++)
			{
				dt.Columns[i].ColumnName = dt.Columns[i].ColumnName.Replace(SPACE_PLACEHOLDER, " ");
			}

			// An empty expression leaves the default view in its original row order.
			dt.DefaultView.Sort = SortExpression;
			dgSummary.DataSource = dt;
			dgSummary.DataBind();
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			hom = new HTMLOutputManager(new WebContext(this.Context));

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
			this.dgSummary.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgSummary_PageIndexChanged);
			this.dgSummary.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgSummary_SortCommand);
			this.dgSummary.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgSummary_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void dgSummary_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dgSummary.CurrentPageIndex = e.NewPageIndex;
			((DataTable)dgSummary.DataSource).DefaultView.Sort = SortExpression;
			dgSummary.DataBind();
		}

		/// <summary>
		/// Trace: stored "Count asc", click Count gives "Count desc"; click again gives "Count
		/// asc"; click Name gives "Name asc".
		/// </summary>
		private void dgSummary_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// Only sort in one direction on a given column at a time
			if(SortExpression.StartsWith(e.SortExpression))
			{
				if(SortExpression.EndsWith(ASC_EXTENSION))
				{
					SortExpression = e.SortExpression + DESC_EXTENSION;
				}
				else if(SortExpression.EndsWith(DESC_EXTENSION))
				{
					SortExpression = e.SortExpression + ASC_EXTENSION;
				}
			}
			else
			{
				SortExpression = e.SortExpression + ASC_EXTENSION;
			}

			((DataTable)dgSummary.DataSource).DefaultView.Sort = SortExpression;
			dgSummary.DataBind();
		}

		private void dgSummary_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Runs once per bound item, but only the header row gets an arrow, and only after a
			// sort has been chosen.
			if(SortExpression.Length != 0 && e.Item.ItemType == ListItemType.Header)
			{
				// add an up or down arrow next to the sorted column
				Label arrow = new Label();
				arrow.Font.Name = "Webdings";
				arrow.Font.Size = 12;
				arrow.ForeColor = Color.White;
				if(SortExpression.EndsWith(ASC_EXTENSION))
				{
					// Ascending gets "5" and descending gets "6" in this font.
					arrow.Text = "5";
				}
				else
				{
					arrow.Text = "6";
				}

				// Check every column while SortExpression is valid
				for(int i=0; i < ((DataTable)dgSummary.DataSource).Columns.Count; i++)
				{
					// SortExpression == "columname desc || asc"
					if(SortExpression.StartsWith(((DataTable)dgSummary.DataSource).Columns[i].ColumnName))
					{
						e.Item.Cells[i].Controls.Add(arrow);
					}
				}
			}
		}
		/// <summary>
		/// Encodes each value before writing so they show as text, then clears the error so the
		/// default error page is not shown.
		/// </summary>
		protected override void OnError(EventArgs e)
		{
			HttpContext ctx = HttpContext.Current;
			Exception ex = ctx.Server.GetLastError();
			string errorMsg = string.Format(ERROR_FORMAT_STRING,
				HttpUtility.HtmlEncode(ctx.Request.Url.ToString()),
				HttpUtility.HtmlEncode(ex.Source),
				HttpUtility.HtmlEncode(ex.Message),
				HttpUtility.HtmlEncode(ex.StackTrace));
			ctx.Response.Write(errorMsg);		
			ctx.Server.ClearError();
			base.OnError(e);
		}
	}
}
