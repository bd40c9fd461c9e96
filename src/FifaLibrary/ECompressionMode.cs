namespace FifaLibrary
{
	/// <summary>
	/// Compression applied to files imported into a .big archive. The numbers are the values
	/// stored in the CompressionMode row of Options.xml.
	/// </summary>
	public enum ECompressionMode
	{
		None = 0,
		Mode10FB = 1,
		Chunkzip = 2,
		Chunkzip2 = 3,
		Chunkref = 4
	}
}
