namespace ZaldeNex
{
	using System;
	using System.Net;

	/// <summary>
	/// One file transfer with a friend: its cookies, the relay's address and its status.
	/// SendFile and ReceiveFile add the two directions.
	/// </summary>
	public class TransferFile : NetworkListener
	{
		protected static readonly Random cookieRandom = new Random();
		private static volatile bool refreshWaiting;

		public Friend friend;
		public FileStatus status;
		public SendFileNetwork sendFileNetwork;
		public ReceiveFileNetwork receiveFileNetwork;
		protected string filename;
		protected long fileSize;
		protected string ssCookie;
		protected string ipInfo;
		protected string dpCookie;
		protected string frIPInfo;
		protected string frCookie;

		public TransferFile(string filename, Friend friend)
		{
			this.filename = filename;
			this.friend = friend;
			FileTransferManager.Instance.fileList.Add(this);
		}

		#region 정보
		public string GetFilename()
		{
			return this.filename;
		}

		public long GetFileSize()
		{
			return this.fileSize;
		}

		public void SetFileSize(long size)
		{
			this.fileSize = size;
		}

		public string GetSSCookie()
		{
			return this.ssCookie;
		}

		public void SetSSCookie(string cookie)
		{
			this.ssCookie = cookie;
		}

		public void SetIPInfo(string ipInfo)
		{
			this.ipInfo = ipInfo;
		}

		public string GetDPCookie()
		{
			return this.dpCookie;
		}

		public void SetDPCookie(string cookie)
		{
			this.dpCookie = cookie;
		}

		public string GetFRIPInfo()
		{
			return this.frIPInfo;
		}

		public void SetFRIPInfo(string ipInfo)
		{
			this.frIPInfo = ipInfo;
		}

		public string GetFRCookie()
		{
			return this.frCookie;
		}

		public void SetFRCookie(string cookie)
		{
			this.frCookie = cookie;
		}

		/// <summary>
		/// A send failure that follows a cancel, caused by the closed connection, keeps the
		/// cancel.
		/// </summary>
		public void SetStatus(FileStatus status)
		{
			if (status == FileStatus.SEND_FAIL && this.status != FileStatus.SEND_SENDING)
				return;
			this.status = status;
		}

		public long GetProgressSize()
		{
			if (this.sendFileNetwork != null)
				return this.sendFileNetwork.progressSize;
			if (this.receiveFileNetwork != null)
				return this.receiveFileNetwork.progressSize;
			return 0;
		}

		/// <summary>
		/// REQC NEW or RES by CTOC: this side's ip:port and the DP cookie.
		/// </summary>
		protected string GetREQCCommand(string type, int trid)
		{
			string text = "REQC " + type + " " + IPAddress.Loopback + ":" + MainForm.main.REQC_NUMBER + " " + this.dpCookie + "\r\n";
			return "CTOC " + trid + " " + this.friend.id + " N " + text.Length + "\r\n" + text;
		}

		protected string GetRandomCookie()
		{
			lock (cookieRandom)
			{
				return cookieRandom.Next(100000000, int.MaxValue).ToString();
			}
		}
		#endregion

		/// <summary>
		/// 파일 전송 연결 종료
		/// </summary>
		public void Dispose()
		{
			if (this.sendFileNetwork != null)
				this.sendFileNetwork.Dispose();
			if (this.receiveFileNetwork != null)
				this.receiveFileNetwork.Dispose();
		}

		/// <summary>
		/// Events of the file and chat networks; the list is refreshed on the main form's thread.
		/// </summary>
		public void NetworkEvent(object obj1, object obj2, object obj3)
		{
			string value = (string)obj1;
			bool isSend = this is SendFile;
			if (value == "REQUEST")
			{
				this.status = FileStatus.RECEIVE_USER_NOT_SELECT;
			}
			else if (value == "START")
			{
				this.status = isSend ? FileStatus.SEND_SENDING : FileStatus.RECEIVE_RECEIVING;
			}
			else if (value == "END")
			{
				this.status = isSend ? FileStatus.SEND_SUCCESS : FileStatus.RECEIVE_SUCCESS;
				MainForm.main.soundHandle.SoundPlayTransComp();
			}
			else if (value == "NACK")
			{
				this.status = FileStatus.SEND_FRIEND_REJECT;
			}
			else if (value == "CANCEL")
			{
				this.status = isSend ? FileStatus.SEND_FRIEND_CANCEL : FileStatus.RECEIVE_FRIEND_CANCEL;
				this.Dispose();
			}
			else if (value == "ING")
			{
				// One waiting refresh shows every block moved until it runs.
				if (refreshWaiting)
					return;
				refreshWaiting = true;
			}
			EventHandler eh = delegate(object sender, EventArgs e)
			{
				refreshWaiting = false;
				MainForm.main.fileTransferForm.RefreshList(value == "REQUEST");
			};
			MainForm.main.BeginInvoke(eh);
		}
	}
}
