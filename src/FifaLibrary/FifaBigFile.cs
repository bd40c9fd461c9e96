using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace FifaLibrary
{
	/// <summary>
	/// A .big archive: reads its table of contents, finds the archived files by name pattern and
	/// exports them.
	/// </summary>
	public class FifaBigFile
	{
		private string m_PhysicalName;
		public string PhysicalName { get { return m_PhysicalName; } }

		// Name, offset from the start of the archive and size of each archived file, in the
		// order of the table of contents.
		private string[] m_Names;
		private uint[] m_Offsets;
		private uint[] m_Sizes;

		public FifaBigFile(string path)
		{
			m_PhysicalName = path;
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				// "BIGF" or "BIG4" and the archive size are skipped. The entry count and the
				// header size that follow are big-endian.
				reader.ReadBytes(8);
				int nFiles = (int)ReadBigEndian(reader);
				ReadBigEndian(reader);
				m_Names = new string[nFiles];
				m_Offsets = new uint[nFiles];
				m_Sizes = new uint[nFiles];
				for (int i = 0; i < nFiles; i++)
				{
					m_Offsets[i] = ReadBigEndian(reader);
					m_Sizes[i] = ReadBigEndian(reader);
					StringBuilder name = new StringBuilder();
					for (byte c = reader.ReadByte(); c != 0; c = reader.ReadByte())
						name.Append((char)c);
					m_Names[i] = name.ToString();
				}
			}
		}

		private static uint ReadBigEndian(BinaryReader reader)
		{
			byte[] bytes = reader.ReadBytes(4);
			return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
		}

		/// <summary>
		/// Returns the archived files whose name matches the pattern, where * stands for any
		/// characters and ? for one, in any case. With matchPath the whole inner path must match,
		/// otherwise only the name after its last backslash, as a folder search matches names.
		/// </summary>
		public FifaFile[] GetArchivedFiles(string pattern, bool matchPath)
		{
			Regex regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
			ArrayList found = new ArrayList();
			for (int i = 0; i < m_Names.Length; i++)
			{
				string name = matchPath ? m_Names[i] : m_Names[i].Substring(m_Names[i].LastIndexOf('\\') + 1);
				if (regex.IsMatch(name))
					found.Add(new FifaFile(m_PhysicalName, m_Names[i]));
			}
			return (FifaFile[])found.ToArray(typeof(FifaFile));
		}

		/// <summary>
		/// Writes the archived file as it is stored to folder + "\" + name, creating the folders
		/// of its inner path.
		/// </summary>
		public void Export(string name, string folder)
		{
			int i = Array.IndexOf(m_Names, name);
			byte[] data;
			using (BinaryReader reader = new BinaryReader(File.OpenRead(m_PhysicalName)))
			{
				reader.BaseStream.Seek(m_Offsets[i], SeekOrigin.Begin);
				data = reader.ReadBytes((int)m_Sizes[i]);
			}
			string fileName = folder + "\\" + name;
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			File.WriteAllBytes(fileName, data);
		}
	}
}
