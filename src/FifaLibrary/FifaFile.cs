namespace FifaLibrary
{
	/// <summary>
	/// A file held in a .big archive.
	/// </summary>
	public class FifaFile
	{
		private string m_PhysicalName;
		private string m_Name;

		/// <summary>
		/// Path of the .big archive that holds the file.
		/// </summary>
		public string PhysicalName { get { return m_PhysicalName; } }

		/// <summary>
		/// Path of the file inside the archive, with backslashes between folders.
		/// </summary>
		public string Name { get { return m_Name; } }

		public FifaFile(string physicalName, string name)
		{
			m_PhysicalName = physicalName;
			m_Name = name;
		}
	}
}
