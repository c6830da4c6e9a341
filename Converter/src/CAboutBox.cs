using System;
using System.Drawing;
using System.Windows.Forms;

namespace Converter
{
	public class CAboutBox : System.Windows.Forms.Form
	{
        private Button IDOK;
       
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CAboutBox()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
            this.IDOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // IDOK
            // 
            this.IDOK.Location = new System.Drawing.Point(152, 256);
            this.IDOK.Name = "IDOK";
            this.IDOK.Size = new System.Drawing.Size(72, 24);
            this.IDOK.TabIndex = 0;
            this.IDOK.Text = "&Close";
            this.IDOK.Click += new System.EventHandler(this.IDOK_Click);
            // 
            // CAboutBox
            // 
            this.AcceptButton = this.IDOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(400, 286);
            this.Controls.Add(this.IDOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About TransXML Converter";
            this.TopMost = true;
            this.ResumeLayout(false);

		}
        /// <summary>
        /// Closing ends the dialog and gives the owner back; the caller disposes it. Because this
        /// button is also the AcceptButton, pressing Enter does the same.
        /// </summary>
        private void IDOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
	}
}
