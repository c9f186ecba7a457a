/*
 * Runs the client's line-based protocol over sockets. Login connects to a login server for PVER,
 * AUTH and REQS, then switches to the server REQS names. On that server it runs LSIN, CONF, LIST,
 * GLST and ONST in order, and only then starts the receive and process threads. After that,
 * incoming lines reach ProcessReceiveData. It updates Friend state, raises listener events, and
 * passes RESS replies to waiting callers through chatRequestObject and invokeSyncProtocolEvent.
 * Every outgoing command carries the transaction counter trid, which is reset to 1 at each login.
 */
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

		/// <summary>
		/// Post-incremented by each command that sends it, so numbers rise through a session; some
		/// messages send a fixed 0 or 11 instead.
		/// </summary>
		private int trid;
		/// <summary>
		/// Written by ProcessReceiveData on a RESS reply as three strings, and read by
		/// OfflineResearch and ChatRequest once the sync event fires.
		/// </summary>
		private object chatRequestObject;

		public NetworkHandle(NetworkListener listener)
		{
			this.listener = listener;
			this.initialize();
		}

		/// <summary>
		/// Called by the constructor and again by every Login. It closes any previous socket and
		/// empties the queue, or creates it the first time. Threads from an earlier session are
		/// aborted only when syncEvents already exists, meaning this is not the first call.
		/// </summary>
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

		/// <summary>
		/// bExitThread is set before the threads are stopped. The finally block sets both wait
		/// events even if closing throws, so a thread blocked on them is released.
		/// </summary>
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

		/// <summary>
		/// Only tests that the listener's defaultURL answers a GET; the body is ignored and any
		/// exception gives false.
		/// </summary>
		public bool ConnectNetwork()
		{
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(((MainForm)this.listener).defaultURL);
				httpWebRequest.Method = "GET";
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
			// The lowercased password is what ProcessLSIN hashes.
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
					// ProcessREQS connects a new socket to the next server; the login socket is
					// closed once that connection exists.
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
					// Lines that ProcessLIST and ProcessGLST read ahead of their replies are
					// handled here, in arrival order, before any thread runs.
					while (this.queue.Count != 0)
					{
						this.ProcessReceiveData(this.queue.Dequeue());
					}
					this.ProcessONST(bShadowLogin);
					// The threads start only after every login step has succeeded, so they never
					// compete with the synchronous reads above.
					this.receiveThread = new Thread(new ThreadStart(this.ReceiveThreadRun));
					this.processThread = new Thread(new ThreadStart(this.ProcessThreadRun));
					this.receiveThread.Start();
					this.processThread.Start();

					// Return true if all operations are successful
					return true;
				}
				catch (Exception ex)
				{
					// Each step rethrows its failure as an Exception named after that step, so the
					// reported message shows where login stopped.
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




		/// <summary>
		/// Waits up to RESS_TIMEOUT (10000 ms) for the RESS reply and returns its three strings, or
		/// null on timeout.
		/// </summary>
		public object OfflineResearch()
		{
			this.Send(this.socket, "RESS " + this.trid++);
			if (!this.syncEvents.invokeSyncProtocolEvent.WaitOne(RESS_TIMEOUT))
			{
				return null;
			}
			return this.chatRequestObject;
		}

		/// <summary>
		/// The RESS reply supplies the ip, port and ress values. The chat window connects as the
		/// requesting side first, and then the friend is invited with the same three values. A
		/// timeout or any other failure becomes a "CHAT" error event and false.
		/// </summary>
		public bool ChatRequest(Friend friend)
		{
			try
			{
				this.Send(this.socket, "RESS " + this.trid++);
				if (!this.syncEvents.invokeSyncProtocolEvent.WaitOne(RESS_TIMEOUT))
				{
					throw new TimeoutException();
				}
				string[] answer = (string[])this.chatRequestObject;
				this.ConnectChat(friend, answer[0], answer[1], answer[2], true);
				this.SendINVT(friend, answer[0], answer[1], answer[2]);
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
			string invite = "INVT " + User.LoginUser.id + ' ' + ip + ' ' + port + ' ' + ress;
			// The CTOC line names the target friend and the payload length, and the payload
			// follows the CRLF with no line end of its own.
			this.SendWithoutLine(this.socket, "CTOC " + this.trid++ + " " + friend.id + " N " + invite.Length + "\r\n" + invite);
		}

		/// <summary>
		/// A chat form is created and registered once per friend, and later calls reuse it.
		/// bRequest is true when this client started the chat and false for an incoming INVT.
		/// Failures are reported as error events and are never thrown.
		/// </summary>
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

		/// <summary>
		/// Pads to two digits: 7 gives "07", 12 gives "12".
		/// </summary>
		private string GetDate(int i)
		{
			if (i < 10)
			{
                return "0" + i;
			}
			return "" + i;
		}

		/// <summary>
		/// Local time as the year followed by two-digit month, day, hour, minute and second, so a
		/// four-digit year gives 14 characters.
		/// </summary>
		public string GetDate()
		{
			DateTime dateTime = DateTime.Now;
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
			// Removing CR leaves LF-only lines, and this changes memo.content in place.
			memo.content = memo.content.Replace("\r", "");
			byte[] bytes = Encoding.UTF8.GetBytes(memo.content);
			string title = "";
			// The title is the text before the first LF, or the whole text if there is none. For
			// "hi\nyo" the title is "hi".
			int lineEnd = memo.content.IndexOf("\n");
			if (lineEnd == -1)
			{
				title = memo.content;
			}
			else
			{
				title = memo.content.Substring(0, lineEnd);
			}
			string message = "";
			message += "IMSG\r\n";
			message += "contenttype:text\r\n";
			message += "date:" + date + "\r\n";
			message += "font-name:굴림\r\n";
			message += "font-style:\r\n";
			message += "font-size:9\r\n";
			message += "font-color:#050505\r\n";
			message += "from:" + User.LoginUser.id + "\r\n";
			// One is added for the single space appended after the body. For "hi\nyo", 5 UTF-8
			// bytes give length:6.
			message += "length:" + (bytes.Length + 1) + "\r\n";
			message += "ref:" + memo.friend.id + "\r\n";
			message += "session_id:658810\r\n";
			message += "title:" + title + "\r\n";
			message += "uuid:" + this.CreateUUID() + "\r\n";
			message += "\r\n";
			message += memo.content + " ";
			// GetByteCount measures the whole message in UTF-8, so non-ASCII text in the header or
			// body is counted in bytes.
			string header = "CTOC " + 11 + " " + memo.friend.id + " N " + Encoding.UTF8.GetByteCount(message) + "\r\n";
			this.SendWithoutLine(this.socket, header + message);
			return true;
		}

		public void SendReceiveFileCommand(ReceiveFile receiveFile)
		{
			this.SendWithoutLine(this.socket, receiveFile.GetNEWCommand(this.trid++));
		}

		/// <summary>
		/// Builds the REQC FR payload first, so its UTF-8 byte length can go into the CTOC header
		/// that wraps it.
		/// </summary>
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
			stringBuilder.Append(this.trid++ + " ");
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
			// Sent as one WHSP line with no length prefix; the literal "%09" separators go out
			// exactly as written.
			stringBuilder.Append("WHSP 0 ");
			stringBuilder.Append(file.friend.id + " ");
			stringBuilder.Append("FILE CANCEL%091%09");
			stringBuilder.Append(file.GetSSCookie());
			stringBuilder.Append("\r\n");
			this.SendWithoutLine(this.socket, stringBuilder.ToString());
		}

		/// <summary>
		/// Joins random hex groups of 8, 4, 4, 4 and 12 digits with hyphens, which gives 36
		/// characters.
		/// </summary>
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

		private string CreateHexString(int length)
		{
			StringBuilder stringBuilder = new StringBuilder(length);
			for (int i = 0; i < length; i++)
			{
				// Each value from 0 to 15 becomes one lowercase hex digit, 0–9 or a–f.
				int digit = NetworkHandle.uuidRandom.Next() % 16;
				if (digit < 0)
				{
					digit *= -1;
				}
				if (digit < 10)
				{
					stringBuilder.Append(digit);
				}
				else if (digit == 10)
				{
					stringBuilder.Append("a");
				}
				else if (digit == 11)
				{
					stringBuilder.Append("b");
				}
				else if (digit == 12)
				{
					stringBuilder.Append("c");
				}
				else if (digit == 13)
				{
					stringBuilder.Append("d");
				}
				else if (digit == 14)
				{
					stringBuilder.Append("e");
				}
				else if (digit == 15)
				{
					stringBuilder.Append("f");
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Dispatches on the first four characters of the line, and lines shorter than that are
		/// ignored. Any exception, including the ones thrown deliberately below, is reported as a
		/// "PARSE" error event with true as its third argument.
		/// </summary>
		protected override void ProcessReceiveData(string str)
		{
			try
			{
				if (str.Length < 4)
				{
					return;
				}
				string command = str.Substring(0, 4);
				
				if (command.StartsWith("PING"))
					Send(socket, "PING 0");
				else if (command.StartsWith(ONST))
				{
					string[] tokens = str.Split(' ');
					// The status sent is the first character of the third token.
					this.listener.NetworkEvent(ONST, tokens[2][0], null);
				}
				else if (command.StartsWith(NTFY) || command.StartsWith(INFY))
				{
					string[] tokens = str.Split(' ');
					Friend friendByID = Friend.GetFriendByID(tokens[2]);
					if (friendByID == null)
					{
						throw new Exception(NTFY);
					}
					char status = friendByID.status;
					// A status starting with 'F' is stored as 'X'. An unknown friend id throws,
					// which ends in the PARSE error.
					friendByID.status = (tokens[3][0] == 'F') ? 'X' : tokens[3][0];
					if (command.StartsWith(NTFY))
					{
						// The flag is true only when the friend goes from 'X' to another status.
						// For example, old 'X' and token "O" give true. INFY lines update the
						// status without raising an event.
						this.listener.NetworkEvent(NTFY, friendByID, (status == 'X' && friendByID.status != 'X'));
					}
				}
				else if (command.StartsWith("RESS"))
				{
					string[] tokens = str.Split(' ');
					// Tokens 2 to 4 are ip, port and ress, in the order ChatRequest passes them
					// on. Setting the event wakes the caller waiting in OfflineResearch or
					// ChatRequest.
					this.chatRequestObject = new string[]
					{
						tokens[2],
						tokens[3],
						tokens[4]
					};
					this.syncEvents.invokeSyncProtocolEvent.Set();
				}
				else if (!command.StartsWith("PACK"))
				{
					// The CTOC kind is found by searching receivedString, and the payload fields
					// come from remainData or receivedData. The INVT check comes before the IMSG
					// and REQC checks, so a payload containing INVT is treated as an invite.
					if (command.StartsWith("CTOC"))
					{
						string[] tokens = str.Split(' ');
						Friend friendByID = Friend.GetFriendByID(tokens[2]);
						if (this.receivedString.IndexOf("INVT") != -1)
						{
							if (friendByID == null)
							{
								throw new Exception("INVT");
							}
							tokens = this.remainData.Split(' ');
							// ConnectChat creates forms, so it runs on the main form's thread
							// through BeginInvoke. Tokens from remainData are captured for that
							// later call.
							EventHandler eventHandler = delegate (object sender, EventArgs e)
							{
								this.ConnectChat(friendByID, tokens[2], tokens[3], tokens[4], false);
							};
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
										string headerLine = "";
										// Header lines are read up to the first blank line. A
										// "from" header replaces the friend taken from the CTOC
										// line.
										while ((headerLine = streamReader.ReadLine()) != null)
										{
											if (headerLine.StartsWith("date"))
											{
												memo.date = headerLine.Substring(headerLine.IndexOf(":") + 1);
											}
											else if (headerLine.StartsWith("from"))
											{
												memo.friend = Friend.GetFriendByID(headerLine.Substring(headerLine.IndexOf(":") + 1));
											}
											else if (headerLine.StartsWith("length"))
											{
												memo.length = int.Parse(headerLine.Substring(headerLine.IndexOf(":") + 1));
											}
											else if (headerLine == "")
											{
												break;
											}
										}
										string body = streamReader.ReadToEnd();
										byte[] bytes = Encoding.UTF8.GetBytes(body);
										MainForm.main.soundHandle.SoundPlayRecvMemo();
										// The body is cut to the declared length in UTF-8 bytes,
										// and a body shorter than that throws. For length:6 and
										// body "hi\nyo " the result is "hi\nyo ", which then gets
										// CRLF line ends.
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
							string[] fields = this.remainData.Split(' ');
							// Fields 2 and 3 of the payload are the ip info and DP cookie for the
							// file being sent. The RES reply carries the next trid.
							SendFile.CURRENT_FILE.SetIPInfo(fields[2]);
							SendFile.CURRENT_FILE.SetDPCookie(fields[3]);
							this.SendWithoutLine(this.socket, SendFile.CURRENT_FILE.GetRESCommand(this.trid++));
						}
						else if (this.receivedString.IndexOf("REQC RES") != -1)
						{
							string[] fields = this.remainData.Split(' ');
							ReceiveFile currentFile = ReceiveFile.CURRENT_FILE;
							// Fills the file being received, then asks the server with REFR for
							// that friend; the server's REFR reply is handled further down.
							currentFile.SetIPInfo(fields[2]);
							currentFile.SetDPCookie(fields[3]);
							this.Send(this.socket, "REFR " + this.trid++ + " " + currentFile.friend.id);
						}
						else if (this.receivedString.IndexOf("REQC FR") != -1)
						{
							string[] fields = this.remainData.Split(' ');
							// Field 3 is skipped; field 4 is the FR cookie, and sending starts
							// right away.
							SendFile.CURRENT_FILE.SetFRIPInfo(fields[2]);
							SendFile.CURRENT_FILE.SetFRCookie(fields[4]);
							SendFile.CURRENT_FILE.StartSendFR();
						}
						// Every CTOC line, whatever its kind, clears remainData and drops queued
						// lines.
						this.remainData = "";
						this.queue.Clear();
					}
					else if (command.StartsWith("INVT"))
					{
						this.Send(this.socket, "PING 0");
					}
					else if (command.StartsWith("NNIK"))
					{
						// Split with no arguments splits on whitespace; tokens 2 and 3 go to the
						// listener as the NNIK pair.
						string[] tokens = str.Split();
						this.listener.NetworkEvent("NNIK", tokens[2], tokens[3]);
					}
					else if (command.StartsWith("KILL"))
					{
						// Kill runs on the main form's thread.
						EventHandler killHandler = delegate (object sender, EventArgs e)
						{
							MainForm.main.Kill();
						};
						((MainForm)this.listener).BeginInvoke(killHandler);
					}
					else if (!command.StartsWith("PNAK"))
					{
						if (command.StartsWith("REFR"))
						{
							string[] tokens = str.Split(' ');
							// The reply's ip and port are joined as "ip:port" and passed with the
							// cookie in token 4 before receiving starts. PACK, PNAK and any
							// unmatched command are ignored.
							ReceiveFile.CURRENT_FILE.SetFRIPInfo(tokens[2] + ":" + tokens[3]);
							ReceiveFile.CURRENT_FILE.SetFRCookie(tokens[4]);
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
			// The nick is converted by GetProtocolString before CNIK is sent.
			string sValue = MainForm.main.GetProtocolString(User.LoginUser.nick);
			this.Send(this.socket, "CNIK " + this.trid++ + " " + sValue);
		}

		public void SendONST(char s)
		{
			this.Send(this.socket, "ONST " + this.trid++ + " " + s + " 0");
		}

		/// <summary>
		/// Succeeds only when the reply starts with PVER. Any other reply gives false, and an
		/// exception is rethrown as a bare "PVER" exception. ProcessAUTH follows the same pattern
		/// with AUTH.
		/// </summary>
		private bool ProcessPVER(Socket client)
		{
			try
			{
				this.Send(client, "PVER " + this.trid++ + " " + VER + " 3.0");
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
				this.Send(client, "AUTH " + this.trid++ + " DES");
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

		/// <summary>
		/// Tokens 3 and 4 of the REQS reply are the ip and port of the next server. The socket
		/// returned to Login is null if the reply is anything else or the connection did not
		/// complete.
		/// </summary>
		private Socket ProcessREQS(Socket client, string id)
		{
			Socket socket;
			try
			{
				this.Send(client, "REQS " + this.trid++ + " DES " + id);
				string text = this.ReceiveTotal(client);
				if (!text.StartsWith(REQS))
				{
					socket = null;
				}
				else
				{
					string[] tokens = text.Split(' ');
					string ipString = tokens[3];
					int port = int.Parse(tokens[4]);
					IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(ipString), port);
					Socket dispatchSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					dispatchSocket.Connect(remoteEP);
					if (!dispatchSocket.Connected)
					{
						socket = null;
					}
					else
					{
						this.listener.NetworkEvent(REQS, null, null);
						socket = dispatchSocket;
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception("REQS\n" + ex.Message);
			}
			return socket;
		}

		/// <summary>
		/// The hash source is the password followed by the part before '@' when the domain equals
		/// one fixed value, and the password followed by the full id otherwise. An id with no '@'
		/// makes tokens[1] throw, which ends in the generic login failure. The reply line becomes
		/// the User, which also sets User.LoginUser.
		/// </summary>
		private void ProcessLSIN(string id, string pw, bool isOffline)
		{
			try
			{
				string[] tokens = id.Split('@');
				string hashSource;
				if (tokens[1] == "nate.com")
				{
					hashSource = pw + tokens[0];
				}
				else
				{
					hashSource = pw + id;
				}
				string text = base.MD5HashCrypt(hashSource).ToLower();
				this.Send(this.socket, "LSIN " + this.trid++ + " " + id + " " + text + " MD5 " + VER + " UTF8");
				text = this.ReceiveTotal(this.socket);
				tokens = text.Split(' ');
				User user = new User(tokens, isOffline);
				this.listener.NetworkEvent(LSIN, user, null);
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
				this.Send(this.socket, "CONF " + this.trid++ + " 276 0");
				string text = this.ReceiveLine(this.socket);
				// The header's last space-separated field is a byte count, and exactly that many
				// bytes are read and then discarded.
				int count = int.Parse(text.Substring(text.LastIndexOf(' ')).Trim());
				text = this.ReceiveDataCount(this.socket, count);
				this.listener.NetworkEvent(CONF, null, null);
			}
			catch
			{
				throw new Exception(CONF);
			}
		}

		/// <summary>
		/// Each reply line becomes a Friend, and the loop stops when token 2 equals token 3 minus
		/// 1. For a count of 3 it reads indexes 0, 1 and 2.
		/// </summary>
		private void ProcessLIST()
		{
			try
			{
				Friend.FriendList.Clear();
				this.Send(this.socket, "LIST " + this.trid++);
				string text = "";
				string[] tokens;
				do
				{
					text = this.ReceiveLine(this.socket);
					tokens = text.Split(' ');
					new Friend(tokens);
				}
				while (int.Parse(tokens[2]) != int.Parse(tokens[3]) - 1);
				// Lines already waiting are read: INFY lines set status directly, with no 'F'
				// mapping. The first other line is queued and ends the loop.
				while (this.socket.Available != 0)
				{
					text = this.ReceiveLine(this.socket);
					if (text.StartsWith(INFY))
					{
						string[] infyTokens = text.Split(' ');
						Friend friendByID = Friend.GetFriendByID(infyTokens[2]);
						if (friendByID == null)
						{
							throw new Exception();
						}
						friendByID.status = infyTokens[3][0];
					}
					else
					{
						lock (this.queue)
						{
							this.queue.Enqueue(text);
							break;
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
				this.Send(this.socket, "GLST " + this.trid++);
				string text;
				// Lines before the first one starting with GLST are queued for Login to replay,
				// and that GLST line itself is not parsed.
				while (true)
				{
					text = this.ReceiveLine(this.socket);
					if (text.StartsWith(GLST))
					{
						break;
					}
					lock (this.queue)
					{
						this.queue.Enqueue(text);
					}
				}
				string[] tokens;
				do
				{
					text = this.ReceiveLine(this.socket);
					tokens = text.Split(' ');
					// A "Y" in token 4 defines a group; any other value adds friend uid token 5 to
					// group token 6. A group must arrive before its members, or AddFriend finds
					// nothing.
					if (tokens[4] == "Y")
					{
						new Group(tokens);
					}
					else
					{
						Group.AddFriend(tokens[6].Trim(), tokens[5]);
					}
				}
				while (int.Parse(tokens[2]) != int.Parse(tokens[3]) - 1);
				this.listener.NetworkEvent(GLST, null, null);
			}
			catch
			{
				throw new Exception(GLST);
			}
		}

		private void ProcessINFY()
		{
			this.Send(this.socket, "INFY " + this.trid++);
		}

		private void ProcessONST(bool bShadowLogin)
		{
			try
			{
				// A shadow login announces 'X' and a normal one announces 'O'; the reply line is
				// read and discarded.
				char status = (!bShadowLogin) ? 'O' : 'X';
				this.Send(this.socket, "ONST " + this.trid++ + " " + status + " 0");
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
