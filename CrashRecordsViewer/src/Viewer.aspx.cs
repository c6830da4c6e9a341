namespace CrashRecordsViewer
{
	using System;
	using System.Web;

	/// <summary>
	/// Page hosting the filter control and the record display. Each filter change reloads the
	/// display.
	/// </summary>
	public class Viewer : System.Web.UI.Page
	{
		private const string ERROR_FORMAT_STRING = "<br>Offending URL: {0}" +
			"<br>Source: {1}<br>Message: {2}<br>Stack trace: {3}";

		protected FindRecord findRecord;
		protected System.Web.UI.WebControls.HyperLink lnkBack;
		protected DisplayRecord displayRecord;
		protected System.Web.UI.WebControls.Button btnReload;

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		private void findRecord_FilterUpdated(object sender, System.EventArgs e)
		{
			displayRecord.LoadNewDisplay();
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The handler is subscribed in OnInit so it is attached before postback events, such
			// as the filter buttons, are raised.
			findRecord.FilterUpdated += new FindRecord.FilterUpdatedHandler(findRecord_FilterUpdated);
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnReload_Click(object sender, System.EventArgs e)
		{
			LoadXmlData();
		}

		// Clears the filter state, loads the data file and refreshes the filter UI.
		public void LoadXmlData()
		{
			// Requirements and saved matches are cleared before loading so filters from the old
			// data are not applied to the new file. Refresh runs last to rebuild the lists.
			XMLManager xmlm = new XMLManager();
			FilterManager fm = new FilterManager();

			// Clear any existing session requirements
			fm.ClearRequirements(new WebContext(this.Context));
			
			// Remove any saved requirement matches
			fm.ClearSavedRequirementMatches(new WebContext(this.Context));

			// Load the data file
			xmlm.LoadDataFile();

			// Refresh the filterUI
			findRecord.Refresh();
		}
		/// <summary>
		/// Same inline error output as Summary.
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
