/*
 * Tests that build a small tree of files and .big archives in a fresh temporary folder. They drive
 * the forms through their private handlers and controls, reached by reflection. Each test gets its
 * own folder, which also becomes the working directory, so FileMasterForm starts its searches
 * there. Options.xml and Editors.xml in the launch folder are saved before each test and written
 * back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FifaLibrary;
using Xunit;

// The tests change Options.xml, Editors.xml and the working folder of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileMaster.Tests
{
	/// <summary>
	/// Drives the forms' own handlers, as their controls would, in a folder made for each test.
	/// Options.xml and Editors.xml of the launch folder are put back after each test.
	/// </summary>
	public class FileMasterTests : IDisposable
	{
		private string m_Folder;
		private string m_LaunchDir;
		private byte[] m_OptionsXml;
		private byte[] m_EditorsXml;

		public FileMasterTests()
		{
			// A new GUID in the name gives each test its own folder.
			m_Folder = Path.Combine(Path.GetTempPath(), "FileMasterTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Folder);
			// FileMasterForm takes its first current folder from here.
			Environment.CurrentDirectory = m_Folder;
			m_LaunchDir = Path.GetDirectoryName(typeof(FileMasterForm).Assembly.Location);
			m_OptionsXml = File.ReadAllBytes(Path.Combine(m_LaunchDir, "Options.xml"));
			m_EditorsXml = File.ReadAllBytes(Path.Combine(m_LaunchDir, "Editors.xml"));
		}

		public void Dispose()
		{
			File.WriteAllBytes(Path.Combine(m_LaunchDir, "Options.xml"), m_OptionsXml);
			File.WriteAllBytes(Path.Combine(m_LaunchDir, "Editors.xml"), m_EditorsXml);
			// The process leaves the folder before deleting it, since the folder is still its
			// working directory.
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete(m_Folder, true);
		}

		private static T Get<T>(object form, string field)
		{
			// NonPublic is included because the designer fields such as textFilename and
			// m_FormOptions are private.
			return (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
		}

		private static void Set(object form, string field, object value)
		{
			form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(form, value);
		}

		private static void Click(object form, string handler)
		{
			// The handler is invoked as a control event would call it, with the form as sender and
			// empty event args.
			form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		/// <summary>
		/// Writes a .big archive holding each name with the bytes after it.
		/// </summary>
		private static void WriteBig(string path, params object[] nameThenBytes)
		{
			// The header holds 16 bytes of signature, size, count and header size. Each entry adds
			// 4 bytes of offset, 4 of size and its name with a zero byte, which is 9 plus the
			// name. For MakeTree's names, "x\skip.txt" (10 chars) and "x\three.dat" (11 chars)
			// give 16 + 19 + 20 = 55.
			int headerSize = 16;
			for (int i = 0; i < nameThenBytes.Length; i += 2)
				headerSize += 9 + ((string)nameThenBytes[i]).Length;
			// The four zero bytes hold the place of the archive size, which is filled in once the
			// length is known.
			List<byte> header = new List<byte>(Encoding.ASCII.GetBytes("BIGF\0\0\0\0"));
			List<byte> body = new List<byte>();
			header.AddRange(BigEndian(nameThenBytes.Length / 2));
			header.AddRange(BigEndian(headerSize));
			for (int i = 0; i < nameThenBytes.Length; i += 2)
			{
				byte[] data = (byte[])nameThenBytes[i + 1];
				// Each file's bytes follow the previous ones after the header. In MakeTree,
				// skip.txt sits at offset 55 and three.dat at 56.
				header.AddRange(BigEndian(headerSize + body.Count));
				header.AddRange(BigEndian(data.Length));
				header.AddRange(Encoding.ASCII.GetBytes((string)nameThenBytes[i] + "\0"));
				body.AddRange(data);
			}
			header.AddRange(body);
			byte[] archive = header.ToArray();
			// The size is written in the machine's byte order. FifaBigFile skips these bytes, so
			// the order does not matter to it.
			BitConverter.GetBytes(archive.Length).CopyTo(archive, 4);
			File.WriteAllBytes(path, archive);
		}

		private static byte[] BigEndian(int value)
		{
			return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		private static string[] Search(FormSearch search, string pattern)
		{
			// The text is typed into the box and Start is clicked; the list's item texts are then
			// returned in list order.
			Get<TextBox>(search, "textFilename").Text = pattern;
			Click(search, "buttonStart_Click");
			List<string> found = new List<string>();
			foreach (ListViewItem item in Get<ListView>(search, "listFound").Items)
				found.Add(item.Text);
			return found.ToArray();
		}

		/// <summary>
		/// one.dat in the start folder, sub\two.dat, sub\v1.2\four.dat and sub\data.big holding
		/// x\three.dat.
		/// </summary>
		private string MakeTree()
		{
			File.WriteAllText(Path.Combine(m_Folder, "one.dat"), "1");
			Directory.CreateDirectory(Path.Combine(m_Folder, "sub", "v1.2"));
			File.WriteAllText(Path.Combine(m_Folder, "sub", "v1.2", "four.dat"), "4");
			File.WriteAllText(Path.Combine(m_Folder, "sub", "two.dat"), "2");
			// other.txt and the archived x\skip.txt do not end in .dat, so a "*.dat" search must
			// not list them.
			File.WriteAllText(Path.Combine(m_Folder, "sub", "other.txt"), "");
			string big = Path.Combine(m_Folder, "sub", "data.big");
			WriteBig(big, "x\\skip.txt", new byte[] { 9 }, "x\\three.dat", new byte[] { 0, 3, 255 });
			return big;
		}

		[Fact]
		public void SearchListsFilesOfFoldersAndBigsBySearchInChoice()
		{
			string big = MakeTree();
			string one = Path.Combine(m_Folder, "one.dat");
			string two = Path.Combine(m_Folder, "sub", "two.dat");
			string four = Path.Combine(m_Folder, "sub", "v1.2", "four.dat");
			string three = big + "\\x\\three.dat";
			// Without subfolders only one.dat, in the start folder, is found. Archived files are
			// listed as the archive path plus "\" plus the inner path.
			FormSearch search = new FormSearch(new FileMasterForm());

			Assert.Equal(new[] { one }, Search(search, "*.dat"));
			Get<CheckBox>(search, "checkSubdir").Checked = true;
			Assert.Equal(new[] { one, two, four, three }, Search(search, "*.dat"));
			Get<RadioButton>(search, "radioFileOnly").Checked = true;
			Assert.Equal(new[] { one, two, four }, Search(search, "*.dat"));
			Get<RadioButton>(search, "radioBigOnly").Checked = true;
			Assert.Equal(new[] { three }, Search(search, "*.dat"));
		}

		[Fact]
		public void SearchStartsFromTheOpenArchive()
		{
			string big = MakeTree();
			FileMasterForm master = new FileMasterForm();
			// The archive is set directly, as Open Big would set it. "*.TXT" matching x\skip.txt
			// shows that the archive match ignores case and that other.txt, outside the archive,
			// is left out.
			Set(master, "m_CurrentBigFile", new FifaBigFile(big));

			Assert.Equal(new[] { big + "\\x\\skip.txt" }, Search(new FormSearch(master), "*.TXT"));
		}

		[Fact]
		public void SearchFromAMissingStartLeavesTheList()
		{
			MakeTree();
			FormSearch search = new FormSearch(new FileMasterForm());
			string[] found = Search(search, "*.dat");

			// A start folder or archive that does not exist leaves the list of the previous search
			// unchanged.
			Get<TextBox>(search, "textStart").Text = Path.Combine(m_Folder, "missing");
			Assert.Equal(found, Search(search, "*.txt"));
			Get<TextBox>(search, "textStart").Text = Path.Combine(m_Folder, "missing.big");
			Assert.Equal(found, Search(search, "*.txt"));
		}

		[Fact]
		public void DoubleClickExportsAnArchivedMatchAndOpensItsEditor()
		{
			string big = MakeTree();
			string edited = Path.Combine(m_Folder, "edited");
			string editor = Path.Combine(m_Folder, "editor.sh");
			// The script writes its first argument to a temporary file and moves it into place, so
			// the test never reads a half-written file.
			File.WriteAllText(editor, "#!/bin/sh\necho \"$1\" > " + edited + ".tmp && mv " + edited + ".tmp " + edited + "\n");
			Process.Start("chmod", "+x " + editor).WaitForExit();
			DataSet editors = new DataSet();
			editors.ReadXmlSchema(Path.Combine(m_LaunchDir, "Editors.xsd"));
			editors.Tables["Edit"].Rows.Add(".dat", editor);
			editors.WriteXml(Path.Combine(m_LaunchDir, "Editors.xml"));

			FileMasterForm master = new FileMasterForm();
			// With Auto off, ExportFolder returns ImportFolder, so the export lands under
			// m_Folder\export.
			Get<FormOptions>(master, "m_FormOptions").m_AutoExportFolder = false;
			master.ImportFolder = Path.Combine(m_Folder, "export");
			FormSearch search = new FormSearch(master);
			Get<RadioButton>(search, "radioBigOnly").Checked = true;
			Get<CheckBox>(search, "checkSubdir").Checked = true;
			Search(search, "three.dat");
			search.Show();
			Get<ListView>(search, "listFound").Items[0].Selected = true;
			Click(search, "listFound_DoubleClick");

			// The inner path x\three.dat becomes folders under the export folder. The bytes must
			// equal those written, 0, 3, 255.
			string exported = Path.Combine(m_Folder, "export", "x", "three.dat");
			Assert.Equal(new byte[] { 0, 3, 255 }, File.ReadAllBytes(exported));
			// Process.Start does not wait for the script, so this polls up to 100 times at 100 ms,
			// about 10 s in all.
			for (int i = 0; i < 100 && !File.Exists(edited); i++)
				Thread.Sleep(100);
			// echo adds a newline after the full path that EditFile passed.
			Assert.Equal(exported + "\n", File.ReadAllText(edited));

			// The same from an archive named in upper case, as the start.
			File.Delete(exported);
			string upperBig = Path.Combine(m_Folder, "DATA.BIG");
			File.Move(big, upperBig);
			Get<TextBox>(search, "textStart").Text = upperBig;
			Assert.Equal(new[] { upperBig + "\\x\\three.dat" }, Search(search, "three.dat"));
			Get<ListView>(search, "listFound").Items[0].Selected = true;
			Click(search, "listFound_DoubleClick");
			Assert.True(File.Exists(exported));
		}

		[Fact]
		public void OptionsOkSavesOptionsXmlAndCancelKeepsIt()
		{
			FileMasterForm master = new FileMasterForm();
			FormOptions options = Get<FormOptions>(master, "m_FormOptions");
			Get<RadioButton>(options, "radioButtonChunkref").Checked = true;
			Get<CheckBox>(options, "checkAutoExportFolder").Checked = false;
			Get<CheckBox>(options, "checkSavePath").Checked = false;
			Get<TextBox>(options, "textImportFolder").Text = m_Folder;
			Click(options, "buttonOK_Click");

			Assert.False(master.SavePathOption);
			Assert.Equal(m_Folder, master.ExportFolder);
			Options saved = new Options();
			saved.ReadXml(Path.Combine(m_LaunchDir, "Options.xml"));
			// Chunkref is 4 in ECompressionMode, and row 3 of the saved table holds it as "4".
			Assert.Equal("4", saved.DataTableOpt[3].Value);

			// A new start shows what was saved; a cancelled change is not shown again.
			master = new FileMasterForm();
			options = Get<FormOptions>(master, "m_FormOptions");
			Assert.Equal(m_Folder, master.ImportFolder);
			Assert.False(master.SavePathOption);
			Get<RadioButton>(options, "radioButtonNone").Checked = true;
			bool chunkrefShown = false;
			// When the dialog is shown, the handler records the Chunkref state and cancels. A true
			// result shows that the dialog shows what was saved, not the None selection made
			// before it was opened.
			options.Shown += delegate
			{
				chunkrefShown = Get<RadioButton>(options, "radioButtonChunkref").Checked;
				options.DialogResult = DialogResult.Cancel;
			};
			Assert.Equal(DialogResult.Cancel, options.ShowOptions());
			Assert.True(chunkrefShown);

			Get<RadioButton>(options, "radioButtonChunkzip2").Checked = true;
			Click(options, "buttonOK_Click");
			// A new main window reads Options.xml again, so the Chunkzip2 saved by OK must be
			// checked.
			options = Get<FormOptions>(new FileMasterForm(), "m_FormOptions");
			Assert.True(Get<RadioButton>(options, "radioButtonChunkzip2").Checked);

			// With no Options.xml, OK still saves the editors.
			File.Delete(Path.Combine(m_LaunchDir, "Options.xml"));
			options = Get<FormOptions>(new FileMasterForm(), "m_FormOptions");
			Get<ComboBox>(options, "comboExtension").Text = ".big";
			Click(options, "buttonAddExt_Click");
			Click(options, "buttonOK_Click");
			Assert.Contains(".big", File.ReadAllText(Path.Combine(m_LaunchDir, "Editors.xml")));
		}

		[Fact]
		public void EditorsAddDelAndOkWriteEditorsXml()
		{
			FormOptions options = Get<FormOptions>(new FileMasterForm(), "m_FormOptions");
			ComboBox comboExtension = Get<ComboBox>(options, "comboExtension");
			comboExtension.Text = ".dat";
			Click(options, "buttonAddExt_Click");
			Get<TextBox>(options, "textProgram").Text = "dat-editor";
			comboExtension.Text = "bak";
			Click(options, "buttonAddExt_Click");
			// ".dat" and "bak" give two items. Adding ".bak" and deleting once then leave ".dat"
			// selected.
			Assert.Equal(2, comboExtension.Items.Count);
			comboExtension.Text = ".bak";
			Click(options, "buttonAddExt_Click");
			Click(options, "buttonDelExt_Click");
			Assert.Equal(".dat", comboExtension.SelectedItem);
			Click(options, "buttonOK_Click");

			DataSet editors = new DataSet();
			editors.ReadXmlSchema(Path.Combine(m_LaunchDir, "Editors.xsd"));
			editors.ReadXml(Path.Combine(m_LaunchDir, "Editors.xml"));
			DataRowCollection rows = editors.Tables["Edit"].Rows;
			Assert.Equal(2, rows.Count);
			// The saved second row pairs .dat with the program that was typed after .dat was
			// added.
			Assert.Equal(new object[] { ".dat", "dat-editor" }, rows[1].ItemArray);

			// Del of every extension, and once more, then Add and OK.
			for (int i = 0; i < 3; i++)
				Click(options, "buttonDelExt_Click");
			Get<TextBox>(options, "textProgram").Text = "none";
			comboExtension.Text = ".big";
			Click(options, "buttonAddExt_Click");
			Click(options, "buttonOK_Click");
			// rows belongs to the same table, so it holds the contents read again after Clear.
			editors.Clear();
			editors.ReadXml(Path.Combine(m_LaunchDir, "Editors.xml"));
			Assert.Equal(1, rows.Count);
			// The row's program is empty even though "none" was typed before the Add.
			Assert.Equal(new object[] { ".big", "" }, rows[0].ItemArray);
		}

		[Fact]
		public void BigFileMatchesNamesOrInnerPaths()
		{
			string path = Path.Combine(m_Folder, "rules.big");
			WriteBig(path, "Data\\Sub\\Kit_01.DAT", new byte[0], "data\\kit_2.dat", new byte[0], "kit.txt", new byte[0]);
			FifaBigFile big = new FifaBigFile(path);

			// Name-only matching ignores case. "kit_??" needs two characters, so Kit_01 matches
			// and kit_2 does not.
			Assert.Equal(new[] { "Data\\Sub\\Kit_01.DAT" }, Names(big.GetArchivedFiles("kit_??.dat", false)));
			Assert.Equal(new[] { "Data\\Sub\\Kit_01.DAT", "data\\kit_2.dat", "kit.txt" }, Names(big.GetArchivedFiles("KIT*", false)));
			// With the whole path, "KIT*" must match from the first character, so only the entry
			// with no folder matches.
			Assert.Equal(new[] { "kit.txt" }, Names(big.GetArchivedFiles("KIT*", true)));
			// "Data\Sub\Kit_01.DAT" fails because "data\k" needs a k right after the first
			// backslash.
			Assert.Equal(new[] { "data\\kit_2.dat" }, Names(big.GetArchivedFiles("data\\k*", true)));
		}

		private static string[] Names(FifaFile[] files)
		{
			return Array.ConvertAll(files, file => file.Name);
		}
	}
}
