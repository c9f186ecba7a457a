namespace ZaldeNex
{
	using System.Collections.Generic;

	public class FileTransferManager
	{
		/// <summary>
		/// The newest manager; MainForm makes a new one at each logout.
		/// </summary>
		public static FileTransferManager Instance;
		private MainForm main;
		public List<TransferFile> fileList = new List<TransferFile>();

		public FileTransferManager(MainForm main)
		{
			this.main = main;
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
