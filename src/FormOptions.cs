/*
 * Options dialog that loads settings from Options.xml into the typed DataSet optionsSet, shows
 * them in controls and mirrors them into public fields that the rest of the program reads. Control
 * event handlers keep those fields in step with the controls, and the OK button writes them back
 * to the master form and to Options.xml. It also keeps an extension-to-editor map from Editors.xml
 * in two parallel arrays counted by m_NExtensions. Adds and deletes update the arrays and the rows
 * of m_ds together, and OK copies the arrays into the rows before saving. The constructor must run
 * first, and ShowOptions reloads the options just before showing the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using FifaLibrary;

namespace FileMaster
{
	/// <summary>
	/// Options form for FileMaster
	/// </summary>
	
	public class FormOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TextBox textImportFolder;
		private System.Windows.Forms.Button buttonImportFolder;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;
		private System.Windows.Forms.ComboBox comboExtension;
		private System.Windows.Forms.TextBox textProgram;
		private System.Windows.Forms.Button buttonProgram;
		private System.Windows.Forms.Label labelExt;
		private System.Windows.Forms.Label labelProgram;
		private FileMasterForm m_MasterForm;
		private System.Windows.Forms.Button buttonAddExt;
		private System.Windows.Forms.Button buttonDelExt;
		private DataSet m_ds;
		private string[] m_Extensions;
		private string[] m_Editors;
		/// <summary>
		/// Index into m_Extensions/m_Editors of the extension being edited, or -1 when none is
		/// selected; it starts at 0 before any selection.
		/// </summary>
		private int m_CurrentIndex;
		private System.Windows.Forms.OpenFileDialog openFile;
		private System.Windows.Forms.GroupBox groupEditors;
		private System.Windows.Forms.CheckBox checkSavePath;
		private System.Windows.Forms.GroupBox groupCompression;
		private System.Windows.Forms.RadioButton radioButton10FBMode;
		private System.Windows.Forms.RadioButton radioButtonNone;
		private System.Windows.Forms.RadioButton radioButtonChunkref;
		private System.Windows.Forms.RadioButton radioButtonChunkzip;
		private System.Windows.Forms.GroupBox groupImportFolder;
		/// <summary>
		/// Count of used slots in the extension arrays; slots at or beyond it hold no live entry.
		/// </summary>
		private int m_NExtensions;
		public FifaLibrary.ECompressionMode m_CompressionMode;
		private string m_XmlFileName;
		private System.Windows.Forms.CheckBox checkAutoExportFolder;
		private System.Windows.Forms.RadioButton radioButtonChunkzip2;
		private FifaLibrary.Options optionsSet;
		public bool m_AutoExportFolder = true;
		public bool m_PreservePath = true;
		public string m_ExportFolder = "";

		public FormOptions(FileMasterForm masterForm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

      // Options.xml, Editors.xsd and Editors.xml are all read from the program's launch folder.
      // When Options.xml is absent the options keep their defaults.
      string dir = masterForm.LaunchDir;
      m_XmlFileName = dir + "\\Options.xml";
      if (File.Exists(m_XmlFileName))
        optionsSet.ReadXml(m_XmlFileName);
			// LoadOptions runs before the master form values below, so those assignments win:
			// their TextChanged and CheckedChanged handlers overwrite m_ExportFolder and
			// m_PreservePath with the master form's values.
			LoadOptions();

			m_MasterForm = masterForm;
			checkSavePath.Checked = masterForm.SavePathOption;
			textImportFolder.Text = masterForm.ImportFolder;

			// Load Extensions + editors

			m_ds = new DataSet();

      string folder = m_MasterForm.LaunchDir;
      m_ds.ReadXmlSchema(folder + "\\Editors.xsd");
      m_ds.ReadXml(folder + "\\Editors.xml");
						
			int nrows = m_ds.Tables["Edit"].Rows.Count;			
			m_NExtensions = nrows;
			// The arrays get 20 spare slots, which caps how many extensions can be added while
			// this form exists; deleting an entry frees a slot again.
			m_Extensions = new string[nrows + 20];
			m_Editors = new string[nrows + 20];

      for (int i = 0; i < nrows; i++)
      {
				object[] itemArray = m_ds.Tables[0].Rows[i].ItemArray;
				
				if (itemArray[0] != System.DBNull.Value)
				{
					m_Extensions[i] = itemArray[0].ToString();
					m_Editors[i] = itemArray[1].ToString();
					comboExtension.Items.Add(m_Extensions[i]);
				}
      }
      
      // Selecting the first extension raises comboExtension_SelectedIndexChanged, which fills
      // textProgram with its editor.
      comboExtension.SelectedItem = m_Extensions[0];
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
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOptions));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonAddExt = new System.Windows.Forms.Button();
			this.checkSavePath = new System.Windows.Forms.CheckBox();
			this.checkAutoExportFolder = new System.Windows.Forms.CheckBox();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.textImportFolder = new System.Windows.Forms.TextBox();
			this.buttonImportFolder = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboExtension = new System.Windows.Forms.ComboBox();
			this.textProgram = new System.Windows.Forms.TextBox();
			this.buttonProgram = new System.Windows.Forms.Button();
			this.labelExt = new System.Windows.Forms.Label();
			this.labelProgram = new System.Windows.Forms.Label();
			this.groupEditors = new System.Windows.Forms.GroupBox();
			this.buttonDelExt = new System.Windows.Forms.Button();
			this.openFile = new System.Windows.Forms.OpenFileDialog();
			this.groupCompression = new System.Windows.Forms.GroupBox();
			this.radioButtonChunkref = new System.Windows.Forms.RadioButton();
			this.radioButtonChunkzip = new System.Windows.Forms.RadioButton();
			this.radioButton10FBMode = new System.Windows.Forms.RadioButton();
			this.radioButtonNone = new System.Windows.Forms.RadioButton();
			this.groupImportFolder = new System.Windows.Forms.GroupBox();
			this.optionsSet = new FifaLibrary.Options();
			this.radioButtonChunkzip2 = new System.Windows.Forms.RadioButton();
			this.groupEditors.SuspendLayout();
			this.groupCompression.SuspendLayout();
			this.groupImportFolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.optionsSet)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonAddExt
			// 
			this.buttonAddExt.Location = new System.Drawing.Point(70, 16);
			this.buttonAddExt.Name = "buttonAddExt";
			this.buttonAddExt.Size = new System.Drawing.Size(34, 23);
			this.buttonAddExt.TabIndex = 15;
			this.buttonAddExt.Text = "Add";
			this.toolTip.SetToolTip(this.buttonAddExt, "Type the extension then press Add");
			this.buttonAddExt.Click += new System.EventHandler(this.buttonAddExt_Click);
			// 
			// checkSavePath
			// 
			this.checkSavePath.Location = new System.Drawing.Point(243, 21);
			this.checkSavePath.Name = "checkSavePath";
			this.checkSavePath.Size = new System.Drawing.Size(216, 24);
			this.checkSavePath.TabIndex = 16;
			this.checkSavePath.Text = "Preserve path when importing";
			this.toolTip.SetToolTip(this.checkSavePath, "Import the file using the path relative to the Default Import Folder");
			this.checkSavePath.CheckedChanged += new System.EventHandler(this.checkSavePath_CheckedChanged);
			// 
			// checkAutoExportFolder
			// 
			this.checkAutoExportFolder.AutoSize = true;
			this.checkAutoExportFolder.Checked = true;
			this.checkAutoExportFolder.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkAutoExportFolder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkAutoExportFolder.Location = new System.Drawing.Point(7, 25);
			this.checkAutoExportFolder.Name = "checkAutoExportFolder";
			this.checkAutoExportFolder.Size = new System.Drawing.Size(48, 17);
			this.checkAutoExportFolder.TabIndex = 17;
			this.checkAutoExportFolder.Text = "Auto";
			this.toolTip.SetToolTip(this.checkAutoExportFolder, "When enabled the export\\import folder is set to your standard documents folder. " +
					"When unchecked a specific import\\export folder can be preset by the user.");
			this.checkAutoExportFolder.UseVisualStyleBackColor = true;
			this.checkAutoExportFolder.CheckedChanged += new System.EventHandler(this.checkAutoExportFolder_CheckedChanged);
			// 
			// textImportFolder
			// 
			this.textImportFolder.Location = new System.Drawing.Point(2, 50);
			this.textImportFolder.Name = "textImportFolder";
			this.textImportFolder.Size = new System.Drawing.Size(416, 20);
			this.textImportFolder.TabIndex = 2;
			this.textImportFolder.TextChanged += new System.EventHandler(this.textImportFolder_TextChanged);
			// 
			// buttonImportFolder
			// 
			this.buttonImportFolder.Location = new System.Drawing.Point(421, 48);
			this.buttonImportFolder.Name = "buttonImportFolder";
			this.buttonImportFolder.Size = new System.Drawing.Size(75, 23);
			this.buttonImportFolder.TabIndex = 4;
			this.buttonImportFolder.Text = "Browse";
			this.buttonImportFolder.Click += new System.EventHandler(this.buttonImportFolder_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(164, 237);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 8;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(281, 237);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			// 
			// comboExtension
			// 
			this.comboExtension.Location = new System.Drawing.Point(7, 48);
			this.comboExtension.Name = "comboExtension";
			this.comboExtension.Size = new System.Drawing.Size(137, 21);
			this.comboExtension.TabIndex = 10;
			this.comboExtension.SelectedIndexChanged += new System.EventHandler(this.comboExtension_SelectedIndexChanged);
			// 
			// textProgram
			// 
			this.textProgram.Location = new System.Drawing.Point(152, 48);
			this.textProgram.Name = "textProgram";
			this.textProgram.Size = new System.Drawing.Size(336, 20);
			this.textProgram.TabIndex = 11;
			this.textProgram.TextChanged += new System.EventHandler(this.textProgram_TextChanged);
			// 
			// buttonProgram
			// 
			this.buttonProgram.Location = new System.Drawing.Point(350, 19);
			this.buttonProgram.Name = "buttonProgram";
			this.buttonProgram.Size = new System.Drawing.Size(75, 23);
			this.buttonProgram.TabIndex = 12;
			this.buttonProgram.Text = "Browse";
			this.buttonProgram.Click += new System.EventHandler(this.buttonProgram_Click);
			// 
			// labelExt
			// 
			this.labelExt.Location = new System.Drawing.Point(10, 19);
			this.labelExt.Name = "labelExt";
			this.labelExt.Size = new System.Drawing.Size(56, 16);
			this.labelExt.TabIndex = 13;
			this.labelExt.Text = "Extension";
			this.labelExt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelProgram
			// 
			this.labelProgram.Location = new System.Drawing.Point(248, 24);
			this.labelProgram.Name = "labelProgram";
			this.labelProgram.Size = new System.Drawing.Size(96, 16);
			this.labelProgram.TabIndex = 14;
			this.labelProgram.Text = "Associated Editor";
			this.labelProgram.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// groupEditors
			// 
			this.groupEditors.Controls.Add(this.buttonDelExt);
			this.groupEditors.Controls.Add(this.buttonAddExt);
			this.groupEditors.Controls.Add(this.comboExtension);
			this.groupEditors.Controls.Add(this.labelExt);
			this.groupEditors.Controls.Add(this.textProgram);
			this.groupEditors.Controls.Add(this.labelProgram);
			this.groupEditors.Controls.Add(this.buttonProgram);
			this.groupEditors.Location = new System.Drawing.Point(12, 142);
			this.groupEditors.Name = "groupEditors";
			this.groupEditors.Size = new System.Drawing.Size(496, 80);
			this.groupEditors.TabIndex = 15;
			this.groupEditors.TabStop = false;
			this.groupEditors.Text = "Editors";
			// 
			// buttonDelExt
			// 
			this.buttonDelExt.Location = new System.Drawing.Point(112, 16);
			this.buttonDelExt.Name = "buttonDelExt";
			this.buttonDelExt.Size = new System.Drawing.Size(34, 23);
			this.buttonDelExt.TabIndex = 16;
			this.buttonDelExt.Text = "Del";
			this.buttonDelExt.Click += new System.EventHandler(this.buttonDelExt_Click);
			// 
			// groupCompression
			// 
			this.groupCompression.Controls.Add(this.radioButtonChunkzip2);
			this.groupCompression.Controls.Add(this.radioButtonChunkref);
			this.groupCompression.Controls.Add(this.radioButtonChunkzip);
			this.groupCompression.Controls.Add(this.radioButton10FBMode);
			this.groupCompression.Controls.Add(this.radioButtonNone);
			this.groupCompression.Location = new System.Drawing.Point(12, 2);
			this.groupCompression.Name = "groupCompression";
			this.groupCompression.Size = new System.Drawing.Size(500, 48);
			this.groupCompression.TabIndex = 17;
			this.groupCompression.TabStop = false;
			this.groupCompression.Text = "Compression When Importing New Files";
			// 
			// radioButtonChunkref
			// 
			this.radioButtonChunkref.AutoSize = true;
			this.radioButtonChunkref.Location = new System.Drawing.Point(411, 20);
			this.radioButtonChunkref.Name = "radioButtonChunkref";
			this.radioButtonChunkref.Size = new System.Drawing.Size(68, 17);
			this.radioButtonChunkref.TabIndex = 3;
			this.radioButtonChunkref.Text = "Chunkref";
			this.radioButtonChunkref.UseVisualStyleBackColor = true;
			this.radioButtonChunkref.CheckedChanged += new System.EventHandler(this.radioButtonChunkref_CheckedChanged);
			// 
			// radioButtonChunkzip
			// 
			this.radioButtonChunkzip.AutoSize = true;
			this.radioButtonChunkzip.Location = new System.Drawing.Point(205, 19);
			this.radioButtonChunkzip.Name = "radioButtonChunkzip";
			this.radioButtonChunkzip.Size = new System.Drawing.Size(69, 17);
			this.radioButtonChunkzip.TabIndex = 2;
			this.radioButtonChunkzip.Text = "Chunkzip";
			this.radioButtonChunkzip.UseVisualStyleBackColor = true;
			this.radioButtonChunkzip.CheckedChanged += new System.EventHandler(this.radioButtonChunkzip_CheckedChanged);
			// 
			// radioButton10FBMode
			// 
			this.radioButton10FBMode.AutoSize = true;
			this.radioButton10FBMode.Location = new System.Drawing.Point(99, 20);
			this.radioButton10FBMode.Name = "radioButton10FBMode";
			this.radioButton10FBMode.Size = new System.Drawing.Size(79, 17);
			this.radioButton10FBMode.TabIndex = 1;
			this.radioButton10FBMode.Text = "10FB mode";
			this.radioButton10FBMode.UseVisualStyleBackColor = true;
			this.radioButton10FBMode.CheckedChanged += new System.EventHandler(this.radioButton10FBMode_CheckedChanged);
			// 
			// radioButtonNone
			// 
			this.radioButtonNone.AutoSize = true;
			this.radioButtonNone.Checked = true;
			this.radioButtonNone.Location = new System.Drawing.Point(7, 20);
			this.radioButtonNone.Name = "radioButtonNone";
			this.radioButtonNone.Size = new System.Drawing.Size(51, 17);
			this.radioButtonNone.TabIndex = 0;
			this.radioButtonNone.TabStop = true;
			this.radioButtonNone.Text = "None";
			this.radioButtonNone.UseVisualStyleBackColor = true;
			this.radioButtonNone.CheckedChanged += new System.EventHandler(this.radioButtonNone_CheckedChanged);
			// 
			// groupImportFolder
			// 
			this.groupImportFolder.Controls.Add(this.checkAutoExportFolder);
			this.groupImportFolder.Controls.Add(this.textImportFolder);
			this.groupImportFolder.Controls.Add(this.buttonImportFolder);
			this.groupImportFolder.Controls.Add(this.checkSavePath);
			this.groupImportFolder.Location = new System.Drawing.Point(12, 56);
			this.groupImportFolder.Name = "groupImportFolder";
			this.groupImportFolder.Size = new System.Drawing.Size(500, 80);
			this.groupImportFolder.TabIndex = 18;
			this.groupImportFolder.TabStop = false;
			this.groupImportFolder.Text = "Default Import / Export Folder";
			// 
			// optionsSet
			// 
			this.optionsSet.DataSetName = "Options";
			this.optionsSet.Locale = new System.Globalization.CultureInfo("");
			this.optionsSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
			// 
			// radioButtonChunkzip2
			// 
			this.radioButtonChunkzip2.AutoSize = true;
			this.radioButtonChunkzip2.Location = new System.Drawing.Point(305, 20);
			this.radioButtonChunkzip2.Name = "radioButtonChunkzip2";
			this.radioButtonChunkzip2.Size = new System.Drawing.Size(75, 17);
			this.radioButtonChunkzip2.TabIndex = 4;
			this.radioButtonChunkzip2.Text = "Chunkzip2";
			this.radioButtonChunkzip2.UseVisualStyleBackColor = true;
			this.radioButtonChunkzip2.CheckedChanged += new System.EventHandler(this.radioButtonChunkzip2_CheckedChanged);
			// 
			// FormOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 281);
			this.Controls.Add(this.groupImportFolder);
			this.Controls.Add(this.groupCompression);
			this.Controls.Add(this.groupEditors);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormOptions";
			this.Text = "File Master 12 - Options";
			this.groupEditors.ResumeLayout(false);
			this.groupEditors.PerformLayout();
			this.groupCompression.ResumeLayout(false);
			this.groupCompression.PerformLayout();
			this.groupImportFolder.ResumeLayout(false);
			this.groupImportFolder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.optionsSet)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			m_MasterForm.SavePathOption = checkSavePath.Checked;
			m_MasterForm.ImportFolder = textImportFolder.Text;
			SaveOptions();

			// Update table of editors, save to xml

			string[] arrStr = new string[2];
			// Rows are rewritten by position from the arrays, which relies on add and delete
			// keeping the table's row count equal to m_NExtensions.
			for (int i = 0; i < m_NExtensions; i++)
			{
				arrStr[0] = m_Extensions[i];
				arrStr[1] = m_Editors[i];
				m_ds.Tables[0].Rows[i].ItemArray = arrStr;
			}

			m_ds.WriteXml(m_MasterForm.LaunchDir + "\\Editors.xml");
		}

		private void buttonImportFolder_Click(object sender, System.EventArgs e)
		{
			folderBrowser.SelectedPath = textImportFolder.Text;
			folderBrowser.ShowNewFolderButton = true;
			folderBrowser.Description = "Select the default import / export folder";
			if (folderBrowser.ShowDialog(this) == DialogResult.OK)
			{
				textImportFolder.Text = folderBrowser.SelectedPath;
			}
			folderBrowser.Dispose();		
		}

		private void buttonExportFolder_Click(object sender, System.EventArgs e)
		{
			folderBrowser.ShowNewFolderButton = true;
			folderBrowser.Description = "Select the default export folder";
			folderBrowser.ShowDialog(this);
			folderBrowser.Dispose();		
		}

		/// <summary>
		/// The combo's item order matches the array order, so the selected index is used directly
		/// as the array index.
		/// </summary>
		private void comboExtension_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Removing the selected item leaves no selection: buttonDelExt_Click selects again.
			if (comboExtension.SelectedIndex < 0) return;
			m_CurrentIndex = comboExtension.SelectedIndex;
			textProgram.Text = m_Editors[m_CurrentIndex];
		}

		/// <summary>
		/// Also fires when a selection loads textProgram, which writes the same value back into the
		/// current slot.
		/// </summary>
		private void textProgram_TextChanged(object sender, System.EventArgs e)
		{
			if (m_CurrentIndex < 0) return;
			m_Editors[m_CurrentIndex] = textProgram.Text;
		}

		private void buttonAddExt_Click(object sender, System.EventArgs e)
		{
			// Once all spare slots are used, Add does nothing.
			if (m_NExtensions < m_Extensions.Length)
			{
				// The text must start with "." and differ from the selected extension; for
				// example, typing ".dds" while ".tga" is selected adds ".dds".
				if (comboExtension.Text.StartsWith(".") &&
					(m_CurrentIndex < 0 || comboExtension.Text != m_Extensions[m_CurrentIndex]))
				{
					m_Extensions[m_NExtensions] = comboExtension.Text;
					m_Editors[m_NExtensions] = "";
					// m_CurrentIndex is set before textProgram.Text, so textProgram_TextChanged
					// writes the empty editor into the new slot and not into the old one.
					m_CurrentIndex = m_NExtensions;
					textProgram.Text = m_Editors[m_NExtensions];
					comboExtension.Items.Add(m_Extensions[m_NExtensions]);
					m_NExtensions++;
					comboExtension.SelectedIndex = m_CurrentIndex;

					// Add row to the table
					string[] arrStr = new string[2];
					arrStr[0] = m_Extensions[m_CurrentIndex];
					arrStr[1] = m_Editors[m_CurrentIndex];
					// The new row starts with an empty editor; an editor chosen later reaches the
					// row only when OK copies the arrays into the table.
					m_ds.Tables[0].Rows.Add(arrStr);
				}
			}
		}

		private void buttonDelExt_Click(object sender, System.EventArgs e)
		{
			if (m_CurrentIndex < 0) return;
			// The entry is removed by value, not by index.
			comboExtension.Items.Remove(m_Extensions[m_CurrentIndex]);
				
			// Later entries shift down one slot; for example, deleting index 1 of [.a,.b,.c]
			// leaves [.a,.c] with a count of 2.
			for (int i = m_CurrentIndex; i < m_NExtensions - 1; i++)			
			{
				m_Extensions[i] = m_Extensions[i + 1];
				m_Editors[i] = m_Editors[i + 1];
			}

			m_NExtensions--;
			// When the last entry was deleted, selection moves to the entry before it, or to none
			// (-1) when no entry is left.
			if (m_CurrentIndex == m_NExtensions)
				m_CurrentIndex--;
			// An index of -1 clears the selection, and the change handler then returns early.
			comboExtension.SelectedIndex = m_CurrentIndex;		

			// The last row is dropped instead of the deleted one, because OK rewrites every
			// remaining row from the shifted arrays.
			m_ds.Tables[0].Rows.RemoveAt(m_NExtensions);
		}

		private void buttonProgram_Click(object sender, System.EventArgs e)
		{
			openFile.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			openFile.Filter = "executables |*.exe";
			openFile.FilterIndex = 1;
			openFile.RestoreDirectory = true;
			openFile.Title = "Select Editor";
			if (openFile.ShowDialog(this) == DialogResult.OK)
			{
				textProgram.Text = openFile.FileName;
				// Assigning textProgram.Text already stores the path via textProgram_TextChanged.
				if (m_CurrentIndex >= 0) m_Editors[m_CurrentIndex] = textProgram.Text;
			}
			openFile.Dispose();
		}

        /// <summary>
        /// Applies each row of the option table to the controls and fields; rows with unrecognised
        /// option names are ignored, and options with no row keep their current values.
        /// </summary>
        void LoadOptions()
        {
          for (int i = 0; i < optionsSet.DataTableOpt.Count; i++)
          {
            string option = optionsSet.DataTableOpt[i].Option;
            string valueStr = optionsSet.DataTableOpt[i].Value;

            Int32 valueInt;
            // Non-numeric values, such as a folder path, fall into the catch and become 0.
            try { valueInt = Convert.ToInt32(valueStr); }
            catch { valueInt = 0; }

            bool valueBool = valueInt != 0;

            if (option == "ExportFolderAuto")
            {
              // Setting Checked also raises the control's CheckedChanged handler, which updates
              // the same field.
              checkAutoExportFolder.Checked = valueBool;
              m_AutoExportFolder = valueBool;
              textImportFolder.Enabled = !valueBool;
              buttonImportFolder.Enabled = !valueBool;
            }
            else if (option == "ExportFolder")
            {
              textImportFolder.Text = valueStr;
              m_ExportFolder = valueStr;
            }
            else if (option == "PreservePath")
            {
              checkSavePath.Checked = valueBool;
              m_PreservePath = valueBool;
            }
            else if (option == "CompressionMode")
            {
              // Only 0, 1, 2, 3 and 4 select a radio button. Any other value leaves the buttons
              // unchanged, but it is still stored in m_CompressionMode below.
              switch (valueInt)
              {
                case 0 : radioButtonNone.Checked = true; break;
                case 1 : radioButton10FBMode.Checked = true; break;
                case 2 : radioButtonChunkzip.Checked = true; break;
                case 3 : radioButtonChunkzip2.Checked = true; break;
                case 4 : radioButtonChunkref.Checked = true; break;
              }
              m_CompressionMode = (ECompressionMode)valueInt;
            }
          }
        }

        /// <summary>
        /// Reloading here discards the previous session's unsaved control changes and reapplies the
        /// stored values, which override the master form values set in the constructor.
        /// </summary>
        public DialogResult ShowOptions()
        {
            LoadOptions();
            return ShowDialog();
        }

        /// <summary>
        /// Only options that already have a row in the table are updated, so a missing option is
        /// never written.
        /// </summary>
        public void SaveOptions()
        {
          for (int i = 0; i < optionsSet.DataTableOpt.Count; i++)
          {
            string option = optionsSet.DataTableOpt[i].Option;

            if (option == "ExportFolderAuto")
              optionsSet.DataTableOpt[i].Value = m_AutoExportFolder ? "1" : "0";
            else if (option == "ExportFolder")
              optionsSet.DataTableOpt[i].Value = m_ExportFolder;
            else if (option == "PreservePath")
              optionsSet.DataTableOpt[i].Value = m_PreservePath ? "1" : "0";
            else if (option == "CompressionMode")
              optionsSet.DataTableOpt[i].Value = ((int)m_CompressionMode).ToString();

          }

          // Writes the whole DataSet, creating Options.xml if it did not exist at startup.
          optionsSet.WriteXml(m_XmlFileName);         
        }
        private void checkAutoExportFolder_CheckedChanged(object sender, EventArgs e)
        {
          m_AutoExportFolder = checkAutoExportFolder.Checked;
          // if autoexport is disable, the user can change the export folder
          textImportFolder.Enabled = !checkAutoExportFolder.Checked;
          buttonImportFolder.Enabled = !checkAutoExportFolder.Checked;
        }

        /// <summary>
        /// A CheckedChanged event fires for both the button being cleared and the button being
        /// checked; only the checked button writes the mode.
        /// </summary>
        private void radioButtonNone_CheckedChanged(object sender, EventArgs e)
        {
          if (radioButtonNone.Checked)
            m_CompressionMode = ECompressionMode.None;
        }

        private void radioButton10FBMode_CheckedChanged(object sender, EventArgs e)
        {
          if (radioButton10FBMode.Checked)
            m_CompressionMode = ECompressionMode.Mode10FB;
        }

        private void radioButtonChunkzip_CheckedChanged(object sender, EventArgs e)
        {
          if (radioButtonChunkzip.Checked)
            m_CompressionMode = ECompressionMode.Chunkzip;
        }

        private void radioButtonChunkzip2_CheckedChanged(object sender, EventArgs e)
        {
          if (radioButtonChunkzip2.Checked)
            m_CompressionMode = ECompressionMode.Chunkzip2;
        }

        private void radioButtonChunkref_CheckedChanged(object sender, EventArgs e)
        {
          if (radioButtonChunkref.Checked)
            m_CompressionMode = ECompressionMode.Chunkref;
        }

        private void checkSavePath_CheckedChanged(object sender, EventArgs e)
        {
          m_PreservePath = checkSavePath.Checked;
        }

        private void textImportFolder_TextChanged(object sender, EventArgs e)
        {
          // The same folder text feeds both the master form's ImportFolder on OK and the
          // ExportFolder option saved by SaveOptions.
          m_ExportFolder = textImportFolder.Text;
        }
	}
}
