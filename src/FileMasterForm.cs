/*
 * Main window of the program. It keeps either a working folder or an open .big archive as the
 * current place and shows that place in the status bar. At start it reads PreservePath and
 * ExportFolder from Options.xml and then creates the single FormOptions that the Options menu
 * reuses; the ExportFolder property reads that FormOptions's Auto flag. EditFile reads Editors.xml
 * on every call and starts the program listed for the file's extension.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using FifaLibrary;

namespace FileMaster
{
	/// <summary>
	/// Main window of FileMaster: holds the current folder or .big archive, the import / export
	/// settings, and opens files in the editor of their extension.
	/// </summary>
	public class FileMasterForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuOpenFolder;
		private System.Windows.Forms.MenuItem menuOpenBig;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuTools;
		private System.Windows.Forms.MenuItem menuSearch;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;
		private System.Windows.Forms.OpenFileDialog openFile;
		private System.ComponentModel.IContainer components = null;
		private FormOptions m_FormOptions;

		/// <summary>
		/// Starts as the process working directory. Opening an archive keeps it, so Open Folder can
		/// return to a folder view.
		/// </summary>
		private string m_CurrentFolder;
		public string CurrentFolder { get { return m_CurrentFolder; } }

		/// <summary>
		/// Null while a folder is current. Open Big sets it and Open Folder clears it; when both
		/// are set, ShowCurrent shows the archive.
		/// </summary>
		private FifaBigFile m_CurrentBigFile;
		public FifaBigFile CurrentBigFile { get { return m_CurrentBigFile; } }

		/// <summary>
		/// Stays true when Options.xml is missing or has no PreservePath row. A PreservePath row
		/// with any value other than "1" turns it off.
		/// </summary>
		private bool m_SavePathOption = true;
		public bool SavePathOption { get { return m_SavePathOption; } set { m_SavePathOption = value; } }

		/// <summary>
		/// Empty when Options.xml has no ExportFolder row. The row name is ExportFolder, yet the
		/// value lands here.
		/// </summary>
		private string m_ImportFolder = "";
		public string ImportFolder { get { return m_ImportFolder; } set { m_ImportFolder = value; } }

		/// <summary>
		/// Folder that holds FileMaster.exe and its data files, with no trailing separator.
		/// </summary>
		public string LaunchDir
		{
			get { return Path.GetDirectoryName(typeof(FileMasterForm).Assembly.Location); }
		}

		/// <summary>
		/// The user's documents folder when the Auto box of the options is checked, else the
		/// import folder.
		/// </summary>
		public string ExportFolder
		{
			get
			{
				// This reads the FormOptions that the constructor creates, so the property only
				// works once the constructor has finished.
				if (m_FormOptions.m_AutoExportFolder)
					return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				return m_ImportFolder;
			}
		}

		public FileMasterForm()
		{
			InitializeComponent();
			// The tests depend on this value. They set the working directory to a fresh folder,
			// and searches then start from that folder.
			m_CurrentFolder = Environment.CurrentDirectory;

			// FormOptions copies SavePathOption and ImportFolder over what it loads, so they are
			// taken from Options.xml before it is created.
			string xmlFileName = LaunchDir + "\\Options.xml";
			if (File.Exists(xmlFileName))
			{
				Options options = new Options();
				options.ReadXml(xmlFileName);
				for (int i = 0; i < options.DataTableOpt.Count; i++)
				{
					if (options.DataTableOpt[i].Option == "PreservePath")
						m_SavePathOption = options.DataTableOpt[i].Value == "1";
					else if (options.DataTableOpt[i].Option == "ExportFolder")
						m_ImportFolder = options.DataTableOpt[i].Value;
				}
			}
			m_FormOptions = new FormOptions(this);
			ShowCurrent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuOpenFolder = new System.Windows.Forms.MenuItem();
			this.menuOpenBig = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuTools = new System.Windows.Forms.MenuItem();
			this.menuSearch = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.openFile = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuTools});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuOpenFolder,
            this.menuOpenBig,
            this.menuExit});
			this.menuFile.Text = "File";
			// 
			// menuOpenFolder
			// 
			this.menuOpenFolder.Index = 0;
			this.menuOpenFolder.Text = "Open Folder...";
			this.menuOpenFolder.Click += new System.EventHandler(this.menuOpenFolder_Click);
			// 
			// menuOpenBig
			// 
			this.menuOpenBig.Index = 1;
			this.menuOpenBig.Text = "Open Big...";
			this.menuOpenBig.Click += new System.EventHandler(this.menuOpenBig_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 2;
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuTools
			// 
			this.menuTools.Index = 1;
			this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuSearch,
            this.menuOptions});
			this.menuTools.Text = "Tools";
			// 
			// menuSearch
			// 
			this.menuSearch.Index = 0;
			this.menuSearch.Text = "Search...";
			this.menuSearch.Click += new System.EventHandler(this.menuSearch_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 1;
			this.menuOptions.Text = "Options...";
			this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 251);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(520, 22);
			this.statusBar.TabIndex = 0;
			// 
			// openFile
			// 
			this.openFile.Filter = "big files|*.big";
			this.openFile.Title = "Open Big";
			// 
			// FileMasterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 273);
			this.Controls.Add(this.statusBar);
			this.Menu = this.mainMenu;
			this.Name = "FileMasterForm";
			this.Text = "File Master";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the current folder, or the open archive, in the status bar.
		/// </summary>
		private void ShowCurrent()
		{
			// The archive takes precedence over the folder while one is open.
			if (m_CurrentBigFile == null)
				statusBar.Text = m_CurrentFolder;
			else
				statusBar.Text = m_CurrentBigFile.PhysicalName;
		}

		private void menuOpenFolder_Click(object sender, System.EventArgs e)
		{
			folderBrowser.SelectedPath = m_CurrentFolder;
			folderBrowser.Description = "Select the folder to work in";
			if (folderBrowser.ShowDialog(this) == DialogResult.OK)
			{
				m_CurrentFolder = folderBrowser.SelectedPath;
				// Clearing the archive makes ShowCurrent show the new folder.
				m_CurrentBigFile = null;
				ShowCurrent();
			}
		}

		private void menuOpenBig_Click(object sender, System.EventArgs e)
		{
			if (openFile.ShowDialog(this) == DialogResult.OK)
			{
				// The constructor reads the whole table of contents here, before the current
				// archive is replaced.
				m_CurrentBigFile = new FifaBigFile(openFile.FileName);
				ShowCurrent();
			}
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuSearch_Click(object sender, System.EventArgs e)
		{
			FormSearch formSearch = new FormSearch(this);
			formSearch.ShowDialog(this);
			// The search form is shown modally, so it is disposed only after the user closes it.
			formSearch.Dispose();
		}

		private void menuOptions_Click(object sender, System.EventArgs e)
		{
			// The same FormOptions instance is shown each time the menu is used.
			m_FormOptions.ShowOptions();
		}

		/// <summary>
		/// Opens the file in the editor that Editors.xml gives for its extension.
		/// </summary>
		public void EditFile(string fileName)
		{
			// The file is read on each call, so editors saved from the options take effect without
			// a restart.
			DataSet ds = new DataSet();
			ds.ReadXmlSchema(LaunchDir + "\\Editors.xsd");
			ds.ReadXml(LaunchDir + "\\Editors.xml");
			// GetExtension keeps the dot, so "x\three.dat" gives ".dat". Rows must be stored with
			// the dot to match.
			string extension = Path.GetExtension(fileName);
			string editor = "";
			foreach (DataRow row in ds.Tables["Edit"].Rows)
			{
				// Column 0 holds the extension and column 1 the program. The match ignores case,
				// and the loop keeps the last matching row.
				if (String.Compare(row[0].ToString(), extension, true) == 0)
					editor = row[1].ToString();
			}
			// This branch is also taken when the matching row has an empty program.
			if (editor == "")
				MessageBox.Show(this, "No editor is associated with the extension \"" + extension + "\". Set one in Tools > Options.", "File Master");
			else
				Process.Start(editor, "\"" + Path.GetFullPath(fileName) + "\"");
		}
	}
}
