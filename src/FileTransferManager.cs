namespace ZaldeNex
{
	using System.Collections.Generic;

	public class FileTransferManager
	{
		/// <summary>
		/// The newest manager; MainForm makes a new one at each logout.
		/// </summary>
		public static FileTransferManager Instance;
		public List<TransferFile> fileList = new List<TransferFile>();

		public FileTransferManager(MainForm main)
		{
			Instance = this;
		}

		public TransferFile GetFileBySSCookie(string cookie)
		{
			foreach (TransferFile file in fileList)
			{
				if (file.GetSSCookie() == cookie)
				{
					return file;
				}
			}
			return null;
		}
	}
}
