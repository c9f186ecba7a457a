namespace ZaldeNex
{
	using System.Net;

	public class ReceiveFile : TransferFile
	{
		/// <summary>
		/// The accepted file whose REQC and REFR answers arrive next on the dispatch connection.
		/// </summary>
		public static ReceiveFile CURRENT_FILE;

		public ReceiveFile(string filename, Friend friend) : base(MainForm.main.GetLocalString(filename), friend)
		{
		}

		public string GetNEWCommand(int trid)
		{
			this.dpCookie = this.GetRandomCookie();
			string text = "REQC NEW " + IPAddress.Loopback + ":" + MainForm.main.REQC_NUMBER + " " + this.dpCookie + "\r\n";
			return "CTOC " + trid + " " + this.friend.id + " N " + text.Length + "\r\n" + text;
		}

		public void StartReceiveFR()
		{
			string[] ipInfo = this.frIPInfo.Split(':');
			this.receiveFileNetwork = new ReceiveFileNetwork(this, ipInfo[0], int.Parse(ipInfo[1]));
			this.receiveFileNetwork.Start();
			this.receiveFileNetwork.Send("FRIN 0 " + User.LoginUser.id + " " + this.frCookie + "\r\n");
		}
	}
}
