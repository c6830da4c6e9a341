/*
 * Shows one record at a time with Previous and Next buttons, using an HTMLOutputManager over the
 * current session. The button handlers move the bookmark, store the new HTML in xmlOutput and
 * refresh the label and buttons. LoadNewDisplay starts again at the first record.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace CrashRecordsViewer
{
	public class DisplayRecord : System.Web.UI.UserControl
	{

		protected System.Web.UI.WebControls.Label lblShowRecord;
		protected System.Web.UI.WebControls.Button btnPrevious;
		protected System.Web.UI.WebControls.Button btnNext;

		private const string PAGE_OF_PAGE_FORMAT_STRING = "Record {0} of {1}";	
		
		private HTMLOutputManager hom;
  
		private void Page_Load(object sender, System.EventArgs e)
		{
			SetVisibility();
		}

		protected override void OnInit(EventArgs e)
		{
			// Created before the event wiring, so the Load and click handlers can use it.
			hom = new HTMLOutputManager(new WebContext(this.Context));
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		
		private void btnPrevious_Click(object sender, System.EventArgs e)
		{
			hom.LoadPreviousRecord();

			LoadDisplay();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			hom.LoadNextRecord();

			LoadDisplay();
		}

		public void LoadDisplay()
		{
			xmlOutput = hom.GetCurrentRecordHTML();

			SetVisibility();
		}

		public void LoadNewDisplay()
		{
			xmlOutput = hom.GetFirstRecordHTML();

			SetVisibility();
		}

		/// <summary>
		/// currentPage is bookmark + 1. For example, with 5 records and bookmark 2 the label reads
		/// "Record 3 of 5" and both buttons show. On page 1 of 1 both buttons are hidden, and with
		/// no records the label is hidden too.
		/// </summary>
		private void SetVisibility()
		{
			int currentPage = hom.GetCurrentRecordPage();
			

			int totalPages = hom.GetTotalNumRecords();

			lblShowRecord.Text = String.Format(PAGE_OF_PAGE_FORMAT_STRING, 
				currentPage.ToString(), totalPages.ToString());

			if (currentPage >= totalPages || totalPages == 0)
			{
				btnNext.Visible = false;
			}
			else
			{
				btnNext.Visible = true;
			}
			
			if (currentPage <= 1 || totalPages == 0)
			{
				btnPrevious.Visible = false;
			}
			else
			{
				btnPrevious.Visible = true;
			}

			lblShowRecord.Visible = (totalPages != 0);
		}
		
		protected string xmlOutput = string.Empty;
	}
}
