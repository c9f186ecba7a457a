namespace ZaldeNex
{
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
			return this.GetREQCCommand("NEW", trid);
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
