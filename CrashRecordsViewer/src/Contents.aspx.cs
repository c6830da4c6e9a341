using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;

namespace CrashRecordsViewer
{
	/// <summary>
	/// Code-behind for the contents page. It has no logic of its own.
	/// </summary>
	public class Contents : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.HyperLink lnkCode;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
						
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Calls InitializeComponent before the base OnInit, so the Load handler is wired
			// before the Load event fires.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
	}
}
