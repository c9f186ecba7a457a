namespace ZaldeNex
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;

	public class NetworkHandle : NetworkBase
	{
		private const string VER = "3.871";
		private const int RESS_TIMEOUT = 10000;
		private static readonly Random uuidRandom = new Random();

		private int trid;
		private object chatRequestObject;
		private static EventHandler killEventHandler;

		public NetworkHandle(NetworkListener listener)
		{
			this.listener = listener;
			this.initialize();
		}

		public void initialize()
		{
			this.trid = 1;
			if (this.socket != null)
			{
				this.socket.Close();
			}
			this.socket = null;
			if (this.queue != null)
			{
				this.queue.Clear();
			}
			else
			{
				this.queue = new Queue<string>(100);
			}
			if (this.syncEvents != null)
			{
				if (this.receiveThread != null)
				{
					this.receiveThread.Abort();
				}
				if (this.processThread != null)
				{
					this.processThread.Abort();
				}
			}
			else
			{
				this.syncEvents = new NetworkSyncEvents();
			}
		}

		public void Dispose()
		{
			this.bExitThread = true;
			try
			{
				if (this.receiveThread != null)
				{
					this.receiveThread.Abort();
				}
				if (this.processThread != null)
				{
					this.processThread.Abort();
				}
				if (this.socket != null)
				{
					this.socket.Close();
				}
				this.socket = null;
			}
			catch
			{
			}
			finally
			{
				this.syncEvents.invokeProcessProtocolEvent.Set();
				this.syncEvents.invokeWaitProtocolEvent.Set();
			}
			this.listener = null;
			if (this.queue != null)
			{
				this.queue.Clear();
			}
			this.queue = null;
		}

		public bool ConnectNetwork()
		{
			try
			{
				string text = "GET";
				HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(((MainForm)this.listener).defaultURL);
				httpWebRequest.Method = text;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				httpWebResponse.Close();
			}
			catch
			{
				return false;
			}
			return true;
		}

		public bool Login(string id, string pw, bool bShadowLogin)
		{
			this.initialize();
			Socket socket = null;
			if (pw != null)
			{
				pw = pw.ToLower();
			}
			try
			{
				try
				{
					IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(LOGIN_IP), LOGIN_PORT);
					socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					socket.Connect(remoteEP);
					this.listener.NetworkEvent(LOGIN_SERVER, null, null);
					if (!this.ProcessPVER(socket))
					{
						return false;
					}
					if (!this.ProcessAUTH(socket))
					{
						return false;
					}
					this.socket = this.ProcessREQS(socket, id);
					if (this.socket == null)
					{
						return false;
					}
					socket.Close();
					this.ProcessLSIN(id, pw, bShadowLogin);
					this.ProcessCONF();
					this.ProcessLIST();
					this.ProcessGLST();
					while (this.queue.Count != 0)
					{
						this.ProcessReceiveData(this.queue.Dequeue());
					}
					this.ProcessONST(bShadowLogin);
					this.receiveThread = new Thread(new ThreadStart(this.ReceiveThreadRun));
					this.processThread = new Thread(new ThreadStart(this.ProcessThreadRun));
					this.receiveThread.Start();
					this.processThread.Start();

					// Return true if all operations are successful
					return true;
				}
				catch (Exception ex)
				{
					this.listener.NetworkEvent(ERROR, "LOGIN\n" + ex.Message, null);
				}
			}
			finally
			{
				if (socket != null)
				{
					socket.Close();
				}
			}

			// Return false if an exception occurs
			return false;
		}




		public object OfflineResearch()
		{
			Socket socket = this.socket;
			int num;
			this.trid = (num = this.trid) + 1;
			this.Send(socket, "RESS " + num);
			if (!this.syncEvents.invokeSyncProtocolEvent.WaitOne(RESS_TIMEOUT))
			{
				return null;
			}
			return this.chatRequestObject;
		}

		public bool ChatRequest(Friend friend)
		{
			try
			{
				Socket socket = this.socket;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "RESS " + num);
				if (!this.syncEvents.invokeSyncProtocolEvent.WaitOne(RESS_TIMEOUT))
				{
					throw new TimeoutException();
				}
				string[] array = (string[])this.chatRequestObject;
				this.ConnectChat(friend, array[0], array[1], array[2], true);
				this.SendINVT(friend, array[0], array[1], array[2]);
			}
			catch (Exception ex)
			{
				this.listener.NetworkEvent(ERROR, "CHAT\n" + ex.Message, null);
				return false;
			}
			return true;
		}

		public void SendINVT(Friend friend, string ip, string port, string ress)
		{
			string tmp_command = "INVT " + User.LoginUser.id + ' ' + ip + ' ' + port + ' ' + ress;
			string command;
			this.SendWithoutLine(this.socket,command =string.Concat(new object[]
			{
				"CTOC ",
				this.trid++,
				" ",
				friend.id,
				" N ",
				tmp_command.Length,
				"\r\n",
				tmp_command
			}));
		}

		private void ConnectChat(Friend friend, string ip, string port, string ress, bool bRequest)
		{
			try
			{
				if (friend.chatForm == null)
				{
					friend.chatForm = new ChatForm((MainForm)this.listener, friend);
					friend.StartChatForm();
					((MainForm)this.listener).chatFriendList.Add(friend);
				}
				friend.chatForm.StartNetwork(ip, port, ress, bRequest);
			}
			catch (Exception ex)
			{
				this.listener.NetworkEvent(ERROR, friend.name + "님과의 대화서버에 접속하지 못하였습니다.\r\n" + ex.Message, null);
			}
		}

		private string GetDate(int i)
		{
			if (i < 10)
			{
                return "0" + i;
			}
			return "" + i;
		}

		public string GetDate()
		{
			DateTime dateTime = new DateTime(DateTime.Now.Ticks);
			string str = "" + dateTime.Year;
			str += this.GetDate(dateTime.Month);
			str += this.GetDate(dateTime.Day);
			str += this.GetDate(dateTime.Hour);
			str += this.GetDate(dateTime.Minute);
			return str + this.GetDate(dateTime.Second);
		}

		public bool SendMemo(Memo memo)
		{
			string date = this.GetDate();
			memo.content = memo.content.Replace("\r", "");
			byte[] bytes = Encoding.UTF8.GetBytes(memo.content);
			string str = "";
			int num = memo.content.IndexOf("\n");
			if (num == -1)
			{
				str = memo.content;
			}
			else
			{
				str = memo.content.Substring(0, num);
			}
			string str2 = "";
			str2 += "IMSG\r\n";
			str2 += "contenttype:text\r\n";
			str2 = str2 + "date:" + date + "\r\n";
			str2 += "font-name:굴림\r\n";
			str2 += "font-style:\r\n";
			str2 += "font-size:9\r\n";
			str2 += "font-color:#050505\r\n";
			str2 = str2 + "from:" + User.LoginUser.id + "\r\n";
			str2 = str2 + "length:" + (bytes.Length + 1) + "\r\n";
			str2 = str2 + "ref:" + memo.friend.id + "\r\n";
			str2 += "session_id:658810\r\n";
			str2 = str2 + "title:" + str + "\r\n";
			str2 = str2 + "uuid:" + this.CreateUUID() + "\r\n";
			str2 += "\r\n";
			str2 = str2 + memo.content + " ";
			string str3 = "CTOC " + 11 + " " + memo.friend.id + " N " + Encoding.UTF8.GetByteCount(str2) + "\r\n";
			this.SendWithoutLine(this.socket, str3 + str2);
			return true;
		}

		public void SendReceiveFileCommand(ReceiveFile receiveFile)
		{
			Socket socket = this.socket;
			string nEWCommand = receiveFile.GetNEWCommand(this.trid++);
			this.SendWithoutLine(socket, nEWCommand);
		}

		public void SendREQCFR(ReceiveFile file)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("REQC FR ");
			stringBuilder.Append(file.GetFRIPInfo() + " ");
			stringBuilder.Append(file.GetDPCookie() + " ");
			stringBuilder.Append(file.GetFRCookie() + "\r\n");
			string text = stringBuilder.ToString();
			stringBuilder = new StringBuilder();
			stringBuilder.Append("CTOC ");
			StringBuilder stringBuilder2 = stringBuilder;
			int trid;
			this.trid = (trid = this.trid) + 1;
			stringBuilder2.Append(trid + " ");
			stringBuilder.Append(file.friend.id + " ");
			stringBuilder.Append("N ");
			stringBuilder.Append(Encoding.UTF8.GetBytes(text).Length);
			stringBuilder.Append("\r\n");
			stringBuilder.Append(text);
			this.SendWithoutLine(this.socket, stringBuilder.ToString());
		}

		public void SendFileTransferCancel(TransferFile file)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("WHSP 0 ");
			stringBuilder.Append(file.friend.id + " ");
			stringBuilder.Append("FILE CANCEL%091%09");
			stringBuilder.Append(file.GetSSCookie());
			stringBuilder.Append("\r\n");
			this.SendWithoutLine(this.socket, stringBuilder.ToString());
		}

		private string CreateUUID()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(this.CreateHexString(8) + "-");
			stringBuilder.Append(this.CreateHexString(4) + "-");
			stringBuilder.Append(this.CreateHexString(4) + "-");
			stringBuilder.Append(this.CreateHexString(4) + "-");
			stringBuilder.Append(this.CreateHexString(12));
			return stringBuilder.ToString();
		}

		private string CreateHexString(int i)
		{
			StringBuilder stringBuilder = new StringBuilder(i);
			Random random = NetworkHandle.uuidRandom;
			for (int j = 0; j < i; j++)
			{
				int i2 = random.Next();
				int num = i2 % 16;
				if (num < 0)
				{
					num *= -1;
				}
				if (num < 10)
				{
					stringBuilder.Append(num);
				}
				else if (num == 10)
				{
					stringBuilder.Append("a");
				}
				else if (num == 11)
				{
					stringBuilder.Append("b");
				}
				else if (num == 12)
				{
					stringBuilder.Append("c");
				}
				else if (num == 13)
				{
					stringBuilder.Append("d");
				}
				else if (num == 14)
				{
					stringBuilder.Append("e");
				}
				else if (num == 15)
				{
					stringBuilder.Append("f");
				}
			}
			return stringBuilder.ToString();
		}

		protected override void ProcessReceiveData(string str)
		{
			try
			{
				if (str.Length < 4)
				{
					return;
				}
				string text = str.Substring(0, 4);
				
				if (text.StartsWith("PING"))
					Send(socket, "PING 0");
				else if (text.StartsWith(ONST))
				{
					string[] array = str.Split(new char[]
					{
						' '
					});
					this.listener.NetworkEvent(ONST, array[2][0], null);
				}
				else if (text.StartsWith(NTFY) || text.StartsWith(INFY))
				{
					string[] array2 = str.Split(new char[]
					{
						' '
					});
					Friend friendByID = Friend.GetFriendByID(array2[2]);
					if (friendByID == null)
					{
						throw new Exception(NTFY);
					}
					char status = friendByID.status;
					friendByID.status = ((array2[3][0] == 'F') ? 'X' : array2[3][0]);
					if (text.StartsWith(NTFY))
					{
						this.listener.NetworkEvent(NTFY, friendByID, (status == 'X' && friendByID.status != 'X'));
					}
				}
				else if (text.StartsWith("RESS"))
				{
					string[] array3 = str.Split(new char[]
					{
						' '
					});
					this.chatRequestObject = new string[]
					{
						array3[2],
						array3[3],
						array3[4]
					};
					this.syncEvents.invokeSyncProtocolEvent.Set();
				}
				else if (!text.StartsWith("PACK"))
				{
					if (text.StartsWith("CTOC"))
					{
						EventHandler eventHandler = null;
						string[] array4 = str.Split(new char[]
						{
							' '
						});
						Friend friendByID = Friend.GetFriendByID(array4[2]);
						if (this.receivedString.IndexOf("INVT") != -1)
						{
							if (friendByID == null)
							{
								throw new Exception("INVT");
							}
							array4 = this.remainData.Split(new char[]
							{
								' '
							});
							if (eventHandler == null)
							{
								eventHandler = delegate (object sender, EventArgs e)
								{
									this.ConnectChat(friendByID, array4[2], array4[3], array4[4], false);
								};
							}
							((MainForm)this.listener).BeginInvoke(eventHandler);
							MainForm.main.soundHandle.SoundPlayRecvChat();
						}
						else if (this.receivedString.IndexOf("IMSG") != -1)
						{
							Memo memo = new Memo();
							memo.friend = friendByID;
							using (MemoryStream memoryStream = new MemoryStream(this.receivedData))
							{
								using (StreamReader streamReader = new StreamReader(memoryStream, Encoding.UTF8))
								{
									try
									{
										string text2 = "";
										while ((text2 = streamReader.ReadLine()) != null)
										{
											if (text2.StartsWith("date"))
											{
												memo.date = text2.Substring(text2.IndexOf(":") + 1);
											}
											else if (text2.StartsWith("from"))
											{
												memo.friend = Friend.GetFriendByID(text2.Substring(text2.IndexOf(":") + 1));
											}
											else if (text2.StartsWith("length"))
											{
												memo.length = int.Parse(text2.Substring(text2.IndexOf(":") + 1));
											}
											else if (text2 == "")
											{
												break;
											}
										}
										string str2 = streamReader.ReadToEnd();
										byte[] bytes = Encoding.UTF8.GetBytes(str2);
										MainForm.main.soundHandle.SoundPlayRecvMemo();
										memo.content = Encoding.UTF8.GetString(bytes, 0, memo.length);
										memo.content = memo.content.Replace("\n", "\r\n");
										this.listener.NetworkEvent("IMSG", memo, null);
									}
									finally
									{
										streamReader.Close();
										memoryStream.Close();
									}
								}
							}
						}
						else if (this.receivedString.IndexOf("REQC NEW") != -1)
						{
							string[] array5 = this.remainData.Split(new char[]
							{
								' '
							});
							SendFile.CURRENT_FILE.SetIPInfo(array5[2]);
							SendFile.CURRENT_FILE.SetDPCookie(array5[3]);
							this.SendWithoutLine(this.socket, SendFile.CURRENT_FILE.GetRESCommand(this.trid++));
						}
						else if (this.receivedString.IndexOf("REQC RES") != -1)
						{
							string[] array6 = this.remainData.Split(new char[]
							{
								' '
							});
							ReceiveFile currentFile = ReceiveFile.CURRENT_FILE;
							currentFile.SetIPInfo(array6[2]);
							currentFile.SetDPCookie(array6[3]);
							Socket socket = this.socket;
							int num;
							this.trid = (num = this.trid) + 1;
							this.Send(socket, "REFR " + num + " " + currentFile.friend.id);
						}
						else if (this.receivedString.IndexOf("REQC FR") != -1)
						{
							string[] array7 = this.remainData.Split(new char[]
							{
								' '
							});
							SendFile.CURRENT_FILE.SetFRIPInfo(array7[2]);
							SendFile.CURRENT_FILE.SetFRCookie(array7[4]);
							SendFile.CURRENT_FILE.StartSendFR();
						}
						this.remainData = "";
						this.queue.Clear();
					}
					else if (text.StartsWith("INVT"))
					{
						this.Send(this.socket, "PING 0");
					}
					else if (text.StartsWith("NNIK"))
					{
						string[] array8 = str.Split(new char[0]);
						this.listener.NetworkEvent("NNIK", array8[2], array8[3]);
					}
					else if (text.StartsWith("KILL"))
					{
						EventHandler killHandler;
						if ((killHandler = NetworkHandle.killEventHandler) == null)
						{
							killHandler = (NetworkHandle.killEventHandler = delegate (object sender, EventArgs e)
							{
								MainForm.main.Kill();
							});
						}
						((MainForm)this.listener).BeginInvoke(killHandler);
					}
					else if (!text.StartsWith("PNAK"))
					{
						if (text.StartsWith("REFR"))
						{
							string[] array9 = str.Split(new char[]
							{
								' '
							});
							ReceiveFile.CURRENT_FILE.SetFRIPInfo(array9[2] + ":" + array9[3]);
							ReceiveFile.CURRENT_FILE.SetFRCookie(array9[4]);
							ReceiveFile.CURRENT_FILE.StartReceiveFR();
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.listener.NetworkEvent(ERROR, "PARSE\n" + ex.Message, true);
			}
		}

		public void ChangeUserNick()
		{
			string sValue = MainForm.main.GetProtocolString(User.LoginUser.nick);
			Socket socket = this.socket;
			int num;
			this.trid = (num = this.trid) + 1;
			this.Send(socket, "CNIK " + num + " " + sValue);
		}

		public void SendONST(char s)
		{
			Socket socket = this.socket;
			int num;
			this.trid = (num = this.trid) + 1;
			this.Send(socket, "ONST " + num + " " + s + " 0");
		}

		private bool ProcessPVER(Socket client)
		{
			try
			{
				Socket socket = client;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "PVER " + num + " " + VER + " 3.0");
				string text = this.ReceiveTotal(client);
				if (text.StartsWith(PVER))
				{
					this.listener.NetworkEvent(PVER, null, null);
					return true;
				}
			}
			catch
			{
				throw new Exception(PVER);
			}
			return false;
		}

		private bool ProcessAUTH(Socket client)
		{
			try
			{
				Socket socket = client;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "AUTH " + num + " DES");
				string text = this.ReceiveTotal(client);
				if (text.StartsWith(AUTH))
				{
					this.listener.NetworkEvent(AUTH, null, null);
					return true;
				}
			}
			catch
			{
				throw new Exception(AUTH);
			}
			return false;
		}

		private Socket ProcessREQS(Socket client, string id)
		{
			Socket socket;
			try
			{
				Socket socket2 = client;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket2, "REQS " + num + " DES " + id);
				string text = this.ReceiveTotal(client);
				if (!text.StartsWith(REQS))
				{
					socket = null;
				}
				else
				{
					string[] array = text.Split(new char[]
					{
						' '
					});
					string ipString = array[3];
					int port = int.Parse(array[4]);
					IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(ipString), port);
					Socket socket3 = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					socket3.Connect(remoteEP);
					if (!socket3.Connected)
					{
						socket = null;
					}
					else
					{
						this.listener.NetworkEvent(REQS, null, null);
						socket = socket3;
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception("REQS\n" + ex.Message);
			}
			return socket;
		}

		private void ProcessLSIN(string id, string pw, bool isOffline)
		{
			try
			{
				string[] array = id.Split(new char[]
				{
					'@'
				});
				string arg;
				if (array[1] == "nate.com")
				{
					arg = pw + array[0];
				}
				else
				{
					arg = pw + id;
				}
				string text = base.MD5HashCrypt(arg).ToLower();
				Socket socket = this.socket;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "LSIN " + num + " " + id + " " + text + " MD5 3.871 UTF8");
				text = this.ReceiveTotal(this.socket);
				array = text.Split(new char[]
				{
					' '
				});
				User sender = new User(array, isOffline);
				this.listener.NetworkEvent(LSIN, sender, null);
			}
			catch
			{
				throw new Exception("로그인 실패");
			}
		}

		private void ProcessCONF()
		{
			try
			{
				Socket socket = this.socket;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "CONF " + num + " 276 0");
				string text = this.ReceiveLine(this.socket);
				int count = int.Parse(text.Substring(text.LastIndexOf(' ')).Trim());
				text = this.ReceiveDataCount(this.socket, count);
				this.listener.NetworkEvent(CONF, null, null);
			}
			catch
			{
				throw new Exception(CONF);
			}
		}

		private void ProcessLIST()
		{
			try
			{
				Friend.FriendList.Clear();
				Socket socket = this.socket;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "LIST " + num);
				string text = "";
				string[] array;
				do
				{
					text = this.ReceiveLine(this.socket);
					array = text.Split(new char[]
					{
						' '
					});
					new Friend(array);
				}
				while (int.Parse(array[2]) != int.Parse(array[3]) - 1);
				while (this.socket.Available != 0)
				{
					text = this.ReceiveLine(this.socket);
					if (text.StartsWith(INFY))
					{
						string[] array2 = text.Split(new char[]
						{
							' '
						});
						Friend friendByID = Friend.GetFriendByID(array2[2]);
						if (friendByID == null)
						{
							throw new Exception();
						}
						friendByID.status = array2[3][0];
					}
					else
					{
						Queue<string> queue;
						Monitor.Enter(queue = this.queue);
						try
						{
							this.queue.Enqueue(text);
							break;
						}
						finally
						{
							Monitor.Exit(queue);
						}
					}
				}
				this.listener.NetworkEvent(LIST, Friend.FriendList, null);
			}
			catch
			{
				throw new Exception(LIST);
			}
		}

		private void ProcessGLST()
		{
			try
			{
				Group.GroupList.Clear();
				Socket socket = this.socket;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "GLST " + num);
				string text;
				while (true)
				{
					text = this.ReceiveLine(this.socket);
					if (text.StartsWith(GLST))
					{
						break;
					}
					Queue<string> queue;
					Monitor.Enter(queue = this.queue);
					try
					{
						this.queue.Enqueue(text);
					}
					finally
					{
						Monitor.Exit(queue);
					}
				}
				string[] array;
				do
				{
					text = this.ReceiveLine(this.socket);
					array = text.Split(new char[]
					{
						' '
					});
					if (array[4] == "Y")
					{
						new Group(array);
					}
					else
					{
						Group.AddFriend(array[6].Trim(), array[5]);
					}
				}
				while (int.Parse(array[2]) != int.Parse(array[3]) - 1);
				this.listener.NetworkEvent(GLST, null, null);
			}
			catch
			{
				throw new Exception(GLST);
			}
		}

		private void ProcessINFY()
		{
			Socket socket = this.socket;
			int num;
			this.trid = (num = this.trid) + 1;
			this.Send(socket, "INFY " + num);
		}

		private void ProcessONST(bool bShadowLogin)
		{
			try
			{
				char c = (!bShadowLogin) ? 'O' : 'X';
				Socket socket = this.socket;
				int num;
				this.trid = (num = this.trid) + 1;
				this.Send(socket, "ONST " + num + " " + c + " 0");
				this.ReceiveLine(this.socket);
				this.listener.NetworkEvent(ONST, null, null);
			}
			catch
			{
				throw new Exception(ONST);
			}
		}
	}
}
