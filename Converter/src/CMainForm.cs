/*
 * A Windows Forms main window that asks for a bridge XML file, a template file and an output path,
 * then runs the conversion and shows its rows in a three-column details list. The Convert menu
 * handler collects the three paths in that order and passes them to ConvertFiles. ConvertFiles
 * builds the template library, hands it to a converter that shares this window's list view, and
 * writes the command file only when the converter accepts the library. ConvertFiles is public, so
 * it can also run without the menu, and the rows still go to the same list.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Converter
{
	public class CMainForm : System.Windows.Forms.Form
	{
        private MainMenu m_menuMain;
        private MenuItem m_menuFile;
        private MenuItem m_menuConvert;
        private MenuItem m_menuExit;
        private MenuItem m_menuHelp;
        private MenuItem m_menuAbout;
        private ListView m_listOutput;
        private ColumnHeader m_colCommand;
        private ColumnHeader m_colDescription;
        private ColumnHeader m_colValue;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CMainForm()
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
            this.m_menuMain = new System.Windows.Forms.MainMenu();
            this.m_menuFile = new System.Windows.Forms.MenuItem();
            this.m_menuConvert = new System.Windows.Forms.MenuItem();
            this.m_menuExit = new System.Windows.Forms.MenuItem();
            this.m_menuHelp = new System.Windows.Forms.MenuItem();
            this.m_menuAbout = new System.Windows.Forms.MenuItem();
            this.m_listOutput = new System.Windows.Forms.ListView();
            this.m_colCommand = new System.Windows.Forms.ColumnHeader();
            this.m_colDescription = new System.Windows.Forms.ColumnHeader();
            this.m_colValue = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_menuMain
            // 
            this.m_menuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_menuFile,
            this.m_menuHelp});
            // 
            // m_menuFile
            // 
            this.m_menuFile.Index = 0;
            this.m_menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_menuConvert,
            this.m_menuExit});
            this.m_menuFile.Text = "&File";
            // 
            // m_menuConvert
            // 
            this.m_menuConvert.Index = 0;
            this.m_menuConvert.Text = "&Convert...";
            this.m_menuConvert.Click += new System.EventHandler(this.m_menuConvert_Click);
            // 
            // m_menuExit
            // 
            this.m_menuExit.Index = 1;
            this.m_menuExit.Text = "E&xit";
            this.m_menuExit.Click += new System.EventHandler(this.m_menuExit_Click);
            // 
            // m_menuHelp
            // 
            this.m_menuHelp.Index = 1;
            this.m_menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_menuAbout});
            this.m_menuHelp.Text = "&Help";
            // 
            // m_menuAbout
            // 
            this.m_menuAbout.Index = 0;
            this.m_menuAbout.Text = "&About...";
            this.m_menuAbout.Click += new System.EventHandler(this.m_menuAbout_Click);
            // 
            // m_listOutput
            // 
            this.m_listOutput.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_colCommand,
            this.m_colDescription,
            this.m_colValue});
            this.m_listOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_listOutput.FullRowSelect = true;
            this.m_listOutput.GridLines = true;
            this.m_listOutput.Name = "m_listOutput";
            this.m_listOutput.TabIndex = 0;
            this.m_listOutput.View = System.Windows.Forms.View.Details;
            // 
            // m_colCommand
            // 
            this.m_colCommand.Text = "Command";
            this.m_colCommand.Width = 80;
            // 
            // m_colDescription
            // 
            this.m_colDescription.Text = "Description";
            this.m_colDescription.Width = 320;
            // 
            // m_colValue
            // 
            this.m_colValue.Text = "Value";
            this.m_colValue.Width = 160;
            // 
            // CMainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.m_listOutput);
            this.Menu = this.m_menuMain;
            this.Name = "MainForm";
            this.Text = "TransXML Converter";
            this.ResumeLayout(false);

		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Application.Run keeps the message loop going until this form closes, so the Exit
			// menu item's Close ends the program.
			Application.Run(new CMainForm());
		}

        /// <summary>
        /// Reads the template, converts the XML file row by row into the list, and writes the
        /// command file only when the conversion was not aborted.
        /// </summary>
        public bool ConvertFiles(string sXMLFileName, string sTemplateFileName, string sOutputFileName)
        {
            CGenTemplateLib templateLib;
            using (FileStream streamTemplate = new FileStream(sTemplateFileName, FileMode.Open, FileAccess.Read))
            {
                // The template stream is closed when this using block ends, before GetTemplateLib
                // is called, so anything the library needs from the file has to be taken in by its
                // constructor.
                templateLib = new CGenTemplateLib(streamTemplate);
            }
            CTransXMLConverter converter = new CTransXMLConverter(sXMLFileName, m_listOutput);
            // On a false result nothing is written to the output path, and the menu handler shows
            // no message.
            if (!converter.SetTemplateLib(templateLib.GetTemplateLib()))
                return false;

            new CGenOutput(sOutputFileName).SetOutputarray(converter.GetOutputarray());
            return true;
        }

        private void m_menuConvert_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlgXML = new OpenFileDialog();
            dlgXML.Title = "Open Bridge XML File";
            dlgXML.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            // Cancelling any of the three dialogs returns at once and leaves the list and all
            // files as they were.
            if (dlgXML.ShowDialog(this) != DialogResult.OK)
                return;

            OpenFileDialog dlgTemplate = new OpenFileDialog();
            dlgTemplate.Title = "Open Template File";
            dlgTemplate.Filter = "Template files (*.txt)|*.txt|All files (*.*)|*.*";
            if (dlgTemplate.ShowDialog(this) != DialogResult.OK)
                return;

            SaveFileDialog dlgOutput = new SaveFileDialog();
            dlgOutput.Title = "Save Command File";
            dlgOutput.Filter = "Command files (*.dat)|*.dat|All files (*.*)|*.*";
            if (dlgOutput.ShowDialog(this) != DialogResult.OK)
                return;

            // The converter gets this same list view, so the list is cleared first to keep rows
            // from an earlier run apart from the new ones.
            m_listOutput.Items.Clear();
            if (ConvertFiles(dlgXML.FileName, dlgTemplate.FileName, dlgOutput.FileName))
                MessageBox.Show(this, "Output written to " + dlgOutput.FileName, "TransXML Converter",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void m_menuExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void m_menuAbout_Click(object sender, EventArgs e)
        {
            // ShowDialog(this) keeps the main window disabled until the box closes, and the using
            // block disposes the box afterwards.
            using (CAboutBox dlgAbout = new CAboutBox())
                dlgAbout.ShowDialog(this);
        }
	}
}
