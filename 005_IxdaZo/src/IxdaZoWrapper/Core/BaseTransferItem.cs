namespace IxdaZo
{
	/// <summary>
	/// These attributes let XmlSerializer read and write each protocol's TransferItem subclass
	/// through a BaseTransferItem reference; a new subclass needs its own attribute here.
	/// </summary>
	[System.Xml.Serialization.XmlInclude(typeof(SftpResult.TransferItem))]
	[System.Xml.Serialization.XmlInclude(typeof(GoogleDriveResult.TransferItem))]
	[System.Xml.Serialization.XmlInclude(typeof(TftpResult.TransferItem))]
	[System.Xml.Serialization.XmlInclude(typeof(WebDavResult.TransferItem))]
	[System.Xml.Serialization.XmlInclude(typeof(ScpResult.TransferItem))]
	[System.Xml.Serialization.XmlInclude(typeof(FtpResult.TransferItem))]
	public class BaseTransferItem
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances.
		/// </summary>
		public BaseTransferItem()
		{

		}

		/// <summary>
		/// Is this item a directory or a file
		/// </summary>
		public bool IsDirectory { get; set; }

		/// <summary>
		/// Name of the item
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Expects one of <see cref="CompletionCode"/>, indicates the result of this single item transfer
		/// </summary>
		public CompletionCode Result { get; set; }

	}
}
