/*
 * Searches for files whose names match a wildcard pattern, in plain folders, inside .big archives,
 * or both, starting from a folder or a single archive. The Start button reads the pattern and
 * start path and walks a fixed-size queue in index order: each folder entry may queue its
 * subfolders and its .big files, and each archive entry is opened and searched. Matches are shown
 * in listFound, and m_FoundListIsArchived records for each row whether it names a loose file or an
 * archived one. A double-click opens a loose file through the master form, or first exports an
 * archived file to the master form's export folder and then opens the exported copy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using FifaLibrary;

namespace FileMaster
{
	public class FormSearch : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelFileName;
		private System.Windows.Forms.TextBox textFilename;
		private System.Windows.Forms.GroupBox groupSearchIn;
		private System.Windows.Forms.RadioButton radioFileOnly;
		private System.Windows.Forms.RadioButton radioBigOnly;
		private System.Windows.Forms.RadioButton radioFileAndBig;
		private System.Windows.Forms.TextBox textStart;
		private System.Windows.Forms.Label labelStart;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.ListView listFound;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar statusBar;
		private FileMasterForm m_MasterForm;
		private System.Windows.Forms.CheckBox checkSubdir;
		private System.Windows.Forms.ColumnHeader columnFile;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Panel panelBottom;
		
		private string m_Goto;
		public string Goto { get { return m_Goto; } }

		/// <summary>
		/// One flag per result row, indexed like foundList and listFound rows, so the list must be
		/// filled in foundList order for the flags to line up.
		/// </summary>
		private bool [] m_FoundListIsArchived = new bool[10000];

		public FormSearch(FileMasterForm masterForm)
		{
			InitializeComponent();
			m_MasterForm = masterForm;
			// The default start path is the open archive's physical path when one is open,
			// otherwise the current folder.
			if (m_MasterForm.CurrentBigFile == null) //We are in the folder navigation window
				textStart.Text = m_MasterForm.CurrentFolder;
			else //We are in the file navigation window
				textStart.Text = m_MasterForm.CurrentBigFile.PhysicalName;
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSearch));
			this.labelFileName = new System.Windows.Forms.Label();
			this.textFilename = new System.Windows.Forms.TextBox();
			this.groupSearchIn = new System.Windows.Forms.GroupBox();
			this.radioBigOnly = new System.Windows.Forms.RadioButton();
			this.radioFileOnly = new System.Windows.Forms.RadioButton();
			this.radioFileAndBig = new System.Windows.Forms.RadioButton();
			this.textStart = new System.Windows.Forms.TextBox();
			this.labelStart = new System.Windows.Forms.Label();
			this.buttonStart = new System.Windows.Forms.Button();
			this.listFound = new System.Windows.Forms.ListView();
			this.columnFile = new System.Windows.Forms.ColumnHeader();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.checkSubdir = new System.Windows.Forms.CheckBox();
			this.panelTop = new System.Windows.Forms.Panel();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.groupSearchIn.SuspendLayout();
			this.panelTop.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelFileName
			// 
			this.labelFileName.Location = new System.Drawing.Point(4, 45);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.Size = new System.Drawing.Size(64, 16);
			this.labelFileName.TabIndex = 0;
			this.labelFileName.Text = "File name";
			this.labelFileName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// textFilename
			// 
			this.textFilename.Location = new System.Drawing.Point(84, 44);
			this.textFilename.Name = "textFilename";
			this.textFilename.Size = new System.Drawing.Size(312, 20);
			this.textFilename.TabIndex = 1;
			// 
			// groupSearchIn
			// 
			this.groupSearchIn.Controls.Add(this.radioBigOnly);
			this.groupSearchIn.Controls.Add(this.radioFileOnly);
			this.groupSearchIn.Controls.Add(this.radioFileAndBig);
			this.groupSearchIn.Location = new System.Drawing.Point(484, 4);
			this.groupSearchIn.Name = "groupSearchIn";
			this.groupSearchIn.Size = new System.Drawing.Size(123, 79);
			this.groupSearchIn.TabIndex = 5;
			this.groupSearchIn.TabStop = false;
			this.groupSearchIn.Text = "Search in";
			// 
			// radioBigOnly
			// 
			this.radioBigOnly.Location = new System.Drawing.Point(8, 52);
			this.radioBigOnly.Name = "radioBigOnly";
			this.radioBigOnly.Size = new System.Drawing.Size(96, 20);
			this.radioBigOnly.TabIndex = 1;
			this.radioBigOnly.Text = "Big only";
			// 
			// radioFileOnly
			// 
			this.radioFileOnly.Location = new System.Drawing.Point(8, 34);
			this.radioFileOnly.Name = "radioFileOnly";
			this.radioFileOnly.Size = new System.Drawing.Size(90, 16);
			this.radioFileOnly.TabIndex = 0;
			this.radioFileOnly.Text = "Folder only";
			// 
			// radioFileAndBig
			// 
			this.radioFileAndBig.Checked = true;
			this.radioFileAndBig.Location = new System.Drawing.Point(8, 16);
			this.radioFileAndBig.Name = "radioFileAndBig";
			this.radioFileAndBig.Size = new System.Drawing.Size(96, 16);
			this.radioFileAndBig.TabIndex = 2;
			this.radioFileAndBig.TabStop = true;
			this.radioFileAndBig.Text = "Folder and Big";
			// 
			// textStart
			// 
			this.textStart.Location = new System.Drawing.Point(84, 12);
			this.textStart.Name = "textStart";
			this.textStart.Size = new System.Drawing.Size(312, 20);
			this.textStart.TabIndex = 7;
			// 
			// labelStart
			// 
			this.labelStart.Location = new System.Drawing.Point(4, 13);
			this.labelStart.Name = "labelStart";
			this.labelStart.Size = new System.Drawing.Size(112, 16);
			this.labelStart.TabIndex = 6;
			this.labelStart.Text = "Start search";
			this.labelStart.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// buttonStart
			// 
			this.buttonStart.Location = new System.Drawing.Point(402, 42);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(72, 23);
			this.buttonStart.TabIndex = 9;
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// listFound
			// 
			this.listFound.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnFile});
			this.listFound.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listFound.FullRowSelect = true;
			this.listFound.GridLines = true;
			this.listFound.Location = new System.Drawing.Point(0, 91);
			this.listFound.MultiSelect = false;
			this.listFound.Name = "listFound";
			this.listFound.Size = new System.Drawing.Size(619, 271);
			this.listFound.TabIndex = 11;
			this.listFound.UseCompatibleStateImageBehavior = false;
			this.listFound.View = System.Windows.Forms.View.Details;
			this.listFound.DoubleClick += new System.EventHandler(this.listFound_DoubleClick);
			// 
			// columnFile
			// 
			this.columnFile.Text = "File";
			this.columnFile.Width = 598;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(262, 10);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 13;
			this.buttonCancel.Text = "Exit";
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 405);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(619, 22);
			this.statusBar.TabIndex = 14;
			this.statusBar.Text = "Ready";
			// 
			// checkSubdir
			// 
			this.checkSubdir.Location = new System.Drawing.Point(402, 1);
			this.checkSubdir.Name = "checkSubdir";
			this.checkSubdir.Size = new System.Drawing.Size(80, 42);
			this.checkSubdir.TabIndex = 15;
			this.checkSubdir.Text = "search subfolders";
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.labelFileName);
			this.panelTop.Controls.Add(this.checkSubdir);
			this.panelTop.Controls.Add(this.textFilename);
			this.panelTop.Controls.Add(this.textStart);
			this.panelTop.Controls.Add(this.buttonStart);
			this.panelTop.Controls.Add(this.groupSearchIn);
			this.panelTop.Controls.Add(this.labelStart);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(619, 91);
			this.panelTop.TabIndex = 16;
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.buttonCancel);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 362);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(619, 43);
			this.panelBottom.TabIndex = 17;
			// 
			// FormSearch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(619, 427);
			this.Controls.Add(this.listFound);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormSearch";
			this.Text = "File Search";
			this.groupSearchIn.ResumeLayout(false);
			this.panelTop.ResumeLayout(false);
			this.panelTop.PerformLayout();
			this.panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonStart_Click(object sender, System.EventArgs e)
		{
			string pattern = textFilename.Text;
			string path = textStart.Text;
			buttonStart.Cursor = Cursors.WaitCursor;
			SearchInFileAndBig(pattern, path);
			buttonStart.Cursor = Cursors.Default;
		}
		
		/// <summary>
		/// Results go only to listFound; a null pattern or a missing start path returns before the
		/// list is cleared, so earlier results stay.
		/// </summary>
		private string[] SearchInFileAndBig(string pattern, string path)
		{
			if (pattern == null) return null;
			// A start path ending in "big", in any case, must be an existing file; any other path
			// must be an existing folder.
			if (path.EndsWith("big", StringComparison.OrdinalIgnoreCase))
			{
				if (!File.Exists(path)) return null;
			}
			else
			{
				if (!Directory.Exists(path)) return null;
			}
			// The same cap limits both the queue and the result count, and it matches the size of
			// m_FoundListIsArchived.
			const int DIRECTORIES_TO_SEARCH_MAXCOUNT = 10000;
			string [] directoriesToSearch = new string[DIRECTORIES_TO_SEARCH_MAXCOUNT];
			string [] foundList = new string[DIRECTORIES_TO_SEARCH_MAXCOUNT];
			int directoryIndex = 0;
			// directoryIndex is the read position and directoriesToSearchCount the write position,
			// so entries appended during the loop are visited later in the same loop.
			directoriesToSearch[directoryIndex] = path;
			int directoriesToSearchCount = 1;
			int foundListCount = 0;
			
			for (directoryIndex= 0; 
				directoryIndex < directoriesToSearchCount; 
				directoryIndex++)
			{
				statusBar.Text = "Searching " + directoriesToSearch[directoryIndex];
				// Existing folders are read as folders, even with a dot in the name. Every other
				// entry is opened as a .big archive.
				if (Directory.Exists(directoriesToSearch[directoryIndex]))
				{
					DirectoryInfo di = new DirectoryInfo(directoriesToSearch[directoryIndex]);
					// A folder that can't be read is skipped, and the search goes on.
					DirectoryInfo[] subdirs;
					try { subdirs = di.GetDirectories(); }
					catch (UnauthorizedAccessException) { continue; }
					// Subfolders are queued only when this box is checked, but a folder's .big
					// files are queued whenever archives are searched. Example: a start folder
					// with 2 subfolders and 3 archives, with both options on, grows the queue from
					// 1 to 6.
					if (checkSubdir.Checked)
					{
						for (int I = 0; I < subdirs.Length && directoriesToSearchCount < DIRECTORIES_TO_SEARCH_MAXCOUNT; I++)
						{
							directoriesToSearch[directoriesToSearchCount++] = subdirs[I].FullName;
							if (directoriesToSearchCount == DIRECTORIES_TO_SEARCH_MAXCOUNT) break;
						}
					}
					if (radioBigOnly.Checked || radioFileAndBig.Checked)
					{
						FileInfo[] subfiles = di.GetFiles("*.big");
						for (int I = 0; I < subfiles.Length && directoriesToSearchCount < DIRECTORIES_TO_SEARCH_MAXCOUNT; I++)
						{
							directoriesToSearch[directoriesToSearchCount++] = subfiles[I].FullName;
							if (directoriesToSearchCount == DIRECTORIES_TO_SEARCH_MAXCOUNT) break;
						}
					}
					if (radioFileOnly.Checked || radioFileAndBig.Checked)
					{
						// The pattern is matched against this folder's own files only; subfolder
						// files are found when those subfolders are dequeued.
						FileInfo[] subfiles = di.GetFiles(pattern);
						for (int I = 0; I < subfiles.Length && foundListCount < DIRECTORIES_TO_SEARCH_MAXCOUNT; I++)
						{
							foundList[foundListCount] = subfiles[I].FullName;
							m_FoundListIsArchived[foundListCount] = false;
							if (foundListCount++ == DIRECTORIES_TO_SEARCH_MAXCOUNT) break;
						}
					}
				}
				else //a .big archive
				{
					FifaBigFile big = new FifaBigFile(directoriesToSearch[directoryIndex]);
					FifaFile [] foundFiles = big.GetArchivedFiles(pattern, false);
					for (int I = 0; I < foundFiles.Length && foundListCount < DIRECTORIES_TO_SEARCH_MAXCOUNT; I++)
					{
						// Archived matches are stored as "<archive path>\<inner name>".
						// listFound_DoubleClick splits them at the first ".big", in any case, so both
						// places must keep this format.
						foundList[foundListCount] = foundFiles[I].PhysicalName+"\\"+foundFiles[I].Name;
						m_FoundListIsArchived[foundListCount] = true;
						if (foundListCount++ == DIRECTORIES_TO_SEARCH_MAXCOUNT) break;
					}
					big = null;
				}
			}
			listFound.Items.Clear();
			for (int I = 0; I < foundListCount; I++)
				listFound.Items.Add(foundList[I]);
			statusBar.Text = "Ready";
			return null;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if(listFound.SelectedItems.Count > 0)
				m_Goto = listFound.SelectedItems[0].ToString();
			else
				m_Goto = null;
		}

		private void listFound_DoubleClick(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so the first selected index is the double-clicked row.
			int selectedIndex = listFound.SelectedIndices[0];
			if (m_FoundListIsArchived[selectedIndex])
			{
				string fullName = listFound.SelectedItems[0].Text;
				// Example: "C:\g\data.big\fe\a.dds" finds ".big" at index 9, so bigIndex is 13,
				// bigName is "C:\g\data.big", and fileName is "fe\a.dds", skipping the separator.
				int bigIndex = fullName.IndexOf(".big", StringComparison.OrdinalIgnoreCase) + 4;
				string bigName = fullName.Substring(0, bigIndex);
				string fileName = fullName.Substring(bigIndex+1, fullName.Length - bigIndex-1);
				// The editor is given a path inside ExportFolder built from the inner name, so
				// this path must match where Export places the file.
				string fileExport = m_MasterForm.ExportFolder + "\\" + fileName;
				FifaBigFile big = new FifaBigFile(bigName);
				big.Export(fileName, m_MasterForm.ExportFolder);
				m_MasterForm.EditFile(fileExport);
			}
			else
				m_MasterForm.EditFile(listFound.SelectedItems[0].Text);
		}
	}
}
