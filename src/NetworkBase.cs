namespace ZaldeNex
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net.Sockets;
	using System.Security.Cryptography;
	using System.Text;
	using System.Threading;

	public abstract class NetworkBase
	{
		public const string LOGIN_SERVER = "LOGIN_SERVER";
		public const string ERROR = "ERROR";
		public const string PVER = "PVER";
		public const string AUTH = "AUTH";
		public const string REQS = "REQS";
		public const string LSIN = "LSIN";
		public const string CONF = "CONF";
		public const string LIST = "LIST";
		public const string INFY = "INFY";
		public const string GLST = "GLST";
		public const string ONST = "ONST";
		public const string NTFY = "NTFY";

		/// <summary>
		/// The login server's address; PropertyHandle reads it from the settings file.
		/// </summary>
		public static string LOGIN_IP;
		public static int LOGIN_PORT;

		protected NetworkListener listener;
		protected Socket socket;
		protected Queue<string> queue;
		protected NetworkSyncEvents syncEvents;
		protected Thread receiveThread;
		protected Thread processThread;
		protected bool bExitThread;
		/// <summary>
		/// The payload of the last CTOC line: its bytes, its text and the text's first line.
		/// </summary>
		protected string receivedString;
		protected string remainData;
		protected byte[] receivedData;

		protected abstract void ProcessReceiveData(string str);

		public void Send(Socket socket, string str)
		{
			this.SendWithoutLine(socket, str + "\r\n");
		}

		public void SendWithoutLine(Socket socket, string str)
		{
			socket.Send(Encoding.UTF8.GetBytes(str));
		}

		/// <summary>
		/// Reads one byte at a time, so nothing after the line's '\n' is taken from the socket.
		/// </summary>
		public string ReceiveLine(Socket socket)
		{
			MemoryStream line = new MemoryStream();
			byte[] buf = new byte[1];
			while (true)
			{
				if (socket.Receive(buf) == 0)
				{
					throw new SocketException((int)SocketError.ConnectionReset);
				}
				if (buf[0] == '\n')
				{
					break;
				}
				if (buf[0] != '\r')
				{
					line.WriteByte(buf[0]);
				}
			}
			return Encoding.UTF8.GetString(line.ToArray());
		}

		public string ReceiveTotal(Socket socket)
		{
			return this.ReceiveLine(socket);
		}

		public string ReceiveDataCount(Socket socket, int count)
		{
			byte[] data = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = socket.Receive(data, read, count - read, SocketFlags.None);
				if (n == 0)
				{
					throw new SocketException((int)SocketError.ConnectionReset);
				}
				read += n;
			}
			return Encoding.UTF8.GetString(data);
		}

		public string MD5HashCrypt(string str)
		{
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
			StringBuilder stringBuilder = new StringBuilder();
			foreach (byte b in hash)
			{
				stringBuilder.Append(b.ToString("x2"));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Cuts the dispatch stream into lines for the process thread. A CTOC line carries a
		/// payload of the length it ends with; the thread waits until that CTOC is handled, since
		/// the handler reads the payload fields and clears the queue. The end of the connection is
		/// queued as null, so the lines before it are handled first.
		/// </summary>
		protected void ReceiveThreadRun()
		{
			byte[] buf = new byte[4096];
			List<byte> pending = new List<byte>();
			try
			{
				while (true)
				{
					int read = this.socket.Receive(buf);
					if (read == 0)
					{
						break;
					}
					pending.AddRange(new ArraySegment<byte>(buf, 0, read));
					int pos;
					while ((pos = pending.IndexOf((byte)'\n')) != -1)
					{
						string line = Encoding.UTF8.GetString(pending.ToArray(), 0, pos).TrimEnd('\r');
						pending.RemoveRange(0, pos + 1);
						if (!line.StartsWith("CTOC"))
						{
							this.Enqueue(line);
							continue;
						}
						int length = int.Parse(line.Substring(line.LastIndexOf(' ') + 1));
						while (pending.Count < length)
						{
							read = this.socket.Receive(buf);
							if (read == 0)
							{
								throw new SocketException((int)SocketError.ConnectionReset);
							}
							pending.AddRange(new ArraySegment<byte>(buf, 0, read));
						}
						this.receivedData = pending.GetRange(0, length).ToArray();
						pending.RemoveRange(0, length);
						this.receivedString = Encoding.UTF8.GetString(this.receivedData);
						this.remainData = this.receivedString.Split('\n')[0].TrimEnd('\r');
						this.Enqueue(line);
						this.syncEvents.invokeProcessProtocolEvent.Set();
						this.syncEvents.invokeWaitProtocolEvent.WaitOne();
						if (this.bExitThread)
						{
							return;
						}
					}
					this.syncEvents.invokeProcessProtocolEvent.Set();
				}
			}
			catch (ThreadAbortException)
			{
				return;
			}
			catch
			{
			}
			if (!this.bExitThread)
			{
				this.Enqueue(null);
				this.syncEvents.invokeProcessProtocolEvent.Set();
			}
		}

		private void Enqueue(string line)
		{
			Queue<string> queue = this.queue;
			if (queue == null)
			{
				return;
			}
			lock (queue)
			{
				queue.Enqueue(line);
			}
		}

		protected void ProcessThreadRun()
		{
			try
			{
				while (!this.bExitThread)
				{
					this.syncEvents.invokeProcessProtocolEvent.WaitOne();
					while (!this.bExitThread)
					{
						Queue<string> queue = this.queue;
						string line;
						lock (queue)
						{
							if (queue.Count == 0)
							{
								break;
							}
							line = queue.Dequeue();
						}
						if (line == null)
						{
							this.listener.NetworkEvent(ERROR, "NETWORK", true);
							return;
						}
						this.ProcessReceiveData(line);
						if (line.StartsWith("CTOC"))
						{
							this.syncEvents.invokeWaitProtocolEvent.Set();
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (NullReferenceException)
			{
			}
		}
	}
}
