namespace ZaldeNex
{
	using System.IO;

	public class SendFile : TransferFile
	{
		/// <summary>
		/// The file whose REQC answers arrive next on the dispatch connection.
		/// </summary>
		public static SendFile CURRENT_FILE;

		public SendFile(string filename, Friend friend) : base(filename, friend)
		{
			this.fileSize = new FileInfo(filename).Length;
			this.ssCookie = this.GetRandomCookie();
			this.status = FileStatus.SEND_FRIEND_NOT_SELECT;
			CURRENT_FILE = this;
		}

		/// <summary>
		/// Spaces in the name are escaped, since the chat line is split on spaces.
		/// </summary>
		public string GetRequestCommand(int trid)
		{
			string name = MainForm.main.GetProtocolString(Path.GetFileName(this.filename));
			return "WHSP " + trid + " " + this.friend.id + " FILE REQUEST%091%09" + name + "|" + this.fileSize + "|" + this.ssCookie + "\r\n";
		}

		/// <summary>
		/// The answer to the receiver's REQC NEW, after which it asks for a relay.
		/// </summary>
		public string GetRESCommand(int trid)
		{
			return this.GetREQCCommand("RES", trid);
		}

		public void StartSendFR()
		{
			string[] ipInfo = this.frIPInfo.Split(':');
			this.sendFileNetwork = new SendFileNetwork(this, ipInfo[0], int.Parse(ipInfo[1]));
			this.sendFileNetwork.Start();
			this.sendFileNetwork.Send("FRIN 0 " + User.LoginUser.id + " " + this.frCookie + "\r\n");
		}
	}
}
