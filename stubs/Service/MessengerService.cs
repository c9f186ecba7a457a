// Stand-in for the messenger service that the client talks to: the login server, the dispatch
// server, the chat server, the file relay and the SMS web pages (reached through http_proxy),
// written from the client's own protocol code. It listens on 127.0.0.1 only; every answer is
// built from stubs/accounts.txt and the live state of the connected users.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace MessengerStandIn
{
	/// <summary>One connection: line and byte reads, and writes that never interleave.</summary>
	class Peer
	{
		public Socket socket;
		public Stream input;
		public object writeLock = new object();
		public Account account;
		public volatile bool loggedIn;
		public char status = 'X';
		public string chatId, chatNick, chatName;
		public Peer partner;
		public ManualResetEvent paired = new ManualResetEvent(false);

		public Peer(Socket socket)
		{
			this.socket = socket;
			input = new BufferedStream(new NetworkStream(socket));
		}

		/// <summary>One line without CR/LF, or null at the end of the connection.</summary>
		public string ReadLine()
		{
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = input.ReadByte()) != '\n')
			{
				if (b == -1)
					return null;
				if (b != '\r')
					line.WriteByte((byte)b);
			}
			return Encoding.UTF8.GetString(line.ToArray());
		}

		public byte[] ReadBytes(int count)
		{
			byte[] data = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = input.Read(data, read, count - read);
				if (n == 0)
					throw new IOException("closed");
				read += n;
			}
			return data;
		}

		public void Write(string text)
		{
			Write(Encoding.UTF8.GetBytes(text));
		}

		public void Write(byte[] data)
		{
			lock (writeLock)
			{
				try
				{
					socket.Send(data);
				}
				catch
				{
				}
			}
		}

		public void Close()
		{
			try
			{
				socket.Close();
			}
			catch
			{
			}
		}
	}

	public class MessengerService
	{
		/// <summary>The login port of the client's shipped ZaldeNex.properties.</summary>
		public const int DEFAULT_LOGIN_PORT = 5004;
		static readonly IPAddress HOST = IPAddress.Loopback;

		public int LoginPort, DispatchPort, ChatPort, RelayPort, WebPort;
		/// <summary>Where each SMS sent through the web pages is recorded.</summary>
		public TextWriter Output = Console.Out;

		Dictionary<string, Account> accounts;
		Dictionary<string, Peer> online = new Dictionary<string, Peer>();
		Dictionary<string, List<byte[]>> held = new Dictionary<string, List<byte[]>>();
		Dictionary<string, List<Peer>> sessions = new Dictionary<string, List<Peer>>();
		HashSet<string> relayCookies = new HashSet<string>();
		Dictionary<string, Peer> relayWaiting = new Dictionary<string, Peer>();
		Dictionary<string, string> smsKeys = new Dictionary<string, string>();
		List<TcpListener> listeners = new List<TcpListener>();
		List<Peer> peers = new List<Peer>();
		object sync = new object();
		Random random = new Random();
		int smsResult;

		public MessengerService(string accountsFile)
		{
			accounts = Account.Load(accountsFile);
		}

		static void Main(string[] args)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			int port = (args.Length > 0) ? int.Parse(args[0]) : DEFAULT_LOGIN_PORT;
			MessengerService service = new MessengerService((args.Length > 1) ? args[1] : Path.Combine(dir, "accounts.txt"));
			service.Start(port);
			string proxy = "http://" + HOST + ":" + service.WebPort;
			File.WriteAllText(Path.Combine(dir, "http_proxy.txt"), proxy);
			Console.WriteLine("login server " + HOST + ":" + service.LoginPort);
			Console.WriteLine("http_proxy=" + proxy);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>Starts every server; a login port of 0 takes a free one.</summary>
		public void Start(int loginPort)
		{
			LoginPort = Listen(loginPort, ServeLogin);
			DispatchPort = Listen(0, ServeDispatch);
			ChatPort = Listen(0, ServeChat);
			RelayPort = Listen(0, ServeRelay);
			WebPort = Listen(0, ServeWeb);
		}

		public void Stop()
		{
			lock (sync)
			{
				foreach (TcpListener listener in listeners)
					listener.Stop();
				foreach (Peer peer in peers)
					peer.Close();
			}
		}

		int Listen(int port, Action<Peer> serve)
		{
			TcpListener listener = new TcpListener(HOST, port);
			listener.Start();
			listeners.Add(listener);
			Thread accept = new Thread(delegate()
			{
				try
				{
					while (true)
					{
						Peer peer = new Peer(listener.AcceptSocket());
						lock (sync)
							peers.Add(peer);
						Thread thread = new Thread(delegate()
						{
							try
							{
								serve(peer);
							}
							catch (Exception)
							{
							}
							finally
							{
								peer.Close();
								lock (sync)
									peers.Remove(peer);
							}
						});
						thread.IsBackground = true;
						thread.Start();
					}
				}
				catch (Exception)
				{
				}
			});
			accept.IsBackground = true;
			accept.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		string NewCookie()
		{
			lock (random)
				return random.Next(100000000, int.MaxValue).ToString();
		}

		static string Md5(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)))
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		static string Or00(string value)
		{
			return (value == "") ? "%00" : value;
		}

		#region login server
		void ServeLogin(Peer p)
		{
			string line;
			while ((line = p.ReadLine()) != null)
			{
				string[] t = line.Split(' ');
				if (t[0] == "PVER")
					p.Write("PVER " + t[1] + " 3.871 3.0\r\n");
				else if (t[0] == "AUTH")
					p.Write("AUTH " + t[1] + " DES\r\n");
				else if (t[0] == "REQS")
					p.Write("REQS " + t[1] + " DES " + HOST + " " + DispatchPort + "\r\n");
			}
		}
		#endregion

		#region dispatch server
		void ServeDispatch(Peer p)
		{
			try
			{
				string line;
				while ((line = p.ReadLine()) != null)
				{
					string[] t = line.Split(' ');
					if (t[0] == "CTOC")
					{
						byte[] payload = p.ReadBytes(int.Parse(t[4]));
						if (p.account != null)
							Ctoc(p.account, t[2], payload);
					}
					else if (t[0] == "LSIN")
						Login(p, t);
					else if (p.account == null)
						continue;
					else if (t[0] == "CONF")
					{
						string conf = "CHAT=" + HOST + ":" + ChatPort + "\r\nSMS=" + HOST + ":" + WebPort + "\r\n";
						p.Write("CONF " + t[1] + " " + Encoding.UTF8.GetByteCount(conf) + "\r\n" + conf);
					}
					else if (t[0] == "LIST")
						List(p, t[1]);
					else if (t[0] == "GLST")
						GroupList(p, t[1]);
					else if (t[0] == "ONST")
						ChangeStatus(p, t);
					else if (t[0] == "CNIK")
					{
						p.account.nick = t[2];
						p.Write("CNIK " + t[1] + " " + t[2] + "\r\n");
						Notify(p.account, "NNIK 0 " + p.account.id + " " + t[2] + "\r\n");
					}
					else if (t[0] == "RESS")
					{
						string cookie = NewCookie();
						lock (sync)
							sessions[cookie] = new List<Peer>();
						p.Write("RESS " + t[1] + " " + HOST + " " + ChatPort + " " + cookie + "\r\n");
					}
					else if (t[0] == "REFR")
					{
						string cookie = NewCookie();
						lock (sync)
							relayCookies.Add(cookie);
						p.Write("REFR " + t[1] + " " + HOST + " " + RelayPort + " " + cookie + "\r\n");
					}
					else if (t[0] == "WHSP")
					{
						string whsp = "WHSP 0 " + p.account.id + " " + string.Join(" ", t, 3, t.Length - 3) + "\r\n";
						foreach (Peer member in ChatPeers())
						{
							if (member.chatId == t[2])
								member.Write(whsp);
						}
					}
				}
			}
			finally
			{
				Logout(p);
			}
		}

		void Login(Peer p, string[] t)
		{
			Account a;
			accounts.TryGetValue(t[2], out a);
			if (a == null || t[3] != Md5(a.password.ToLower() + a.id))
			{
				p.Write("301 " + t[1] + "\r\n");
				return;
			}
			Peer old;
			lock (sync)
			{
				online.TryGetValue(a.id, out old);
				online[a.id] = p;
				p.account = a;
				a.ticket = NewCookie();
			}
			if (old != null)
			{
				old.Write("KILL 0\r\n");
				old.Close();
			}
			p.Write("LSIN " + t[1] + " " + a.uid + " " + a.name + " " + Or00(a.nick) + " " + Or00(a.phone) + " 0 " + a.ticket + " " + Or00(a.homepage) + " 0 0 0 N 0 " + a.id + "\r\n");
		}

		/// <summary>The friends, then INFY for each one online, in one write.</summary>
		void List(Peer p, string trid)
		{
			List<string> ids = p.account.FriendIds();
			StringBuilder sb = new StringBuilder();
			StringBuilder infy = new StringBuilder();
			for (int i = 0; i < ids.Count; i++)
			{
				Account f = accounts[ids[i]];
				bool isBlocked = !p.account.Lists(f.id);
				sb.Append("LIST " + trid + " " + i + " " + ids.Count + " " + (isBlocked ? "0010" : "0000") + " " + f.id + " " + f.uid + " " + f.name + " " + Or00(f.nick) + " " + Or00(f.phone) + " " + Or00(f.email) + " " + Or00(f.birthday) + " " + Or00(f.homepage) + " " + f.lunar + "\r\n");
				char status = StatusOf(f.id);
				if (!isBlocked && status != 'F')
					infy.Append("INFY 0 " + f.id + " " + status + "\r\n");
			}
			p.Write(sb.ToString() + infy.ToString());
		}

		/// <summary>The status friends see: F when not logged in or shown offline.</summary>
		char StatusOf(string id)
		{
			Peer peer;
			lock (sync)
				online.TryGetValue(id, out peer);
			if (peer == null || !peer.loggedIn || peer.status == 'X')
				return 'F';
			return peer.status;
		}

		void GroupList(Peer p, string trid)
		{
			List<string> lines = new List<string>();
			foreach (string[] group in p.account.groups)
				lines.Add("Y " + group[0] + " " + group[1]);
			foreach (string[] group in p.account.groups)
			{
				for (int i = 2; i < group.Length; i++)
					lines.Add("N " + accounts[group[i]].uid + " " + group[0]);
			}
			StringBuilder sb = new StringBuilder("GLST " + trid + " " + lines.Count + "\r\n");
			for (int i = 0; i < lines.Count; i++)
				sb.Append("GLST " + trid + " " + i + " " + lines.Count + " " + lines[i] + "\r\n");
			p.Write(sb.ToString());
		}

		/// <summary>
		/// The echo comes first; the first ONST ends the login, and the CTOCs held for the user
		/// follow it.
		/// </summary>
		void ChangeStatus(Peer p, string[] t)
		{
			bool first;
			lock (p.writeLock)
			{
				p.Write("ONST " + t[1] + " " + t[2] + " 0\r\n");
				p.status = t[2][0];
				first = !p.loggedIn;
				p.loggedIn = true;
			}
			Notify(p.account, "NTFY 0 " + p.account.id + " " + StatusOf(p.account.id) + "\r\n");
			if (!first)
				return;
			List<byte[]> messages;
			lock (sync)
			{
				if (held.TryGetValue(p.account.id, out messages))
					held.Remove(p.account.id);
			}
			if (messages != null)
			{
				foreach (byte[] message in messages)
					p.Write(message);
			}
		}

		/// <summary>Sends the line to every logged-in user whose groups list this account.</summary>
		void Notify(Account a, string line)
		{
			List<Peer> targets = new List<Peer>();
			lock (sync)
			{
				foreach (Peer peer in online.Values)
				{
					if (peer.loggedIn && peer.account.Lists(a.id))
						targets.Add(peer);
				}
			}
			foreach (Peer peer in targets)
				peer.Write(line);
		}

		/// <summary>Passes the payload on, or holds it until the target's next login.</summary>
		void Ctoc(Account from, string to, byte[] payload)
		{
			byte[] header = Encoding.UTF8.GetBytes("CTOC 0 " + from.id + " N " + payload.Length + "\r\n");
			byte[] message = new byte[header.Length + payload.Length];
			header.CopyTo(message, 0);
			payload.CopyTo(message, header.Length);
			lock (sync)
			{
				Peer target;
				if (online.TryGetValue(to, out target) && target.loggedIn)
				{
					target.Write(message);
					return;
				}
				if (!held.ContainsKey(to))
					held[to] = new List<byte[]>();
				held[to].Add(message);
			}
		}

		void Logout(Peer p)
		{
			lock (sync)
			{
				Peer current;
				if (p.account == null || !online.TryGetValue(p.account.id, out current) || current != p)
					return;
				online.Remove(p.account.id);
			}
			if (p.loggedIn && p.status != 'X')
				Notify(p.account, "NTFY 0 " + p.account.id + " F\r\n");
		}
		#endregion

		#region chat server
		List<Peer> ChatPeers()
		{
			List<Peer> members = new List<Peer>();
			lock (sync)
			{
				foreach (List<Peer> session in sessions.Values)
					members.AddRange(session);
			}
			return members;
		}

		void SendOthers(List<Peer> session, Peer p, string line)
		{
			Peer[] members;
			lock (sync)
				members = session.ToArray();
			foreach (Peer member in members)
			{
				if (member != p)
					member.Write(line);
			}
		}

		void ServeChat(Peer p)
		{
			List<Peer> session = null;
			string cookie = null;
			try
			{
				string line;
				while ((line = p.ReadLine()) != null)
				{
					string[] t = line.Split(' ');
					if (t[0] == "ENTR" && session == null)
					{
						Peer[] inside = null;
						lock (sync)
						{
							if (sessions.TryGetValue(t[5], out session))
							{
								inside = session.ToArray();
								session.Add(p);
								cookie = t[5];
							}
						}
						if (session == null)
						{
							p.Write("270 " + t[1] + "\r\n");
							continue;
						}
						p.chatId = t[2];
						p.chatNick = t[3];
						p.chatName = t[4];
						StringBuilder sb = new StringBuilder("ENTR " + t[1] + "\r\n");
						for (int i = 0; i < inside.Length; i++)
							sb.Append("USER " + t[1] + " " + i + " " + inside.Length + " " + inside[i].chatId + " " + inside[i].chatNick + " " + inside[i].chatName + "\r\n");
						p.Write(sb.ToString());
					}
					else if (session == null)
						continue;
					else if (t[0] == "JOIN")
						SendOthers(session, p, line + "\r\n");
					else if (t[0] == "MESG")
						SendOthers(session, p, "MESG " + t[1] + " " + p.chatId + " " + string.Join(" ", t, 2, t.Length - 2) + "\r\n");
					else if (t[0] == "WHSP")
					{
						Peer[] members;
						lock (sync)
							members = session.ToArray();
						foreach (Peer member in members)
						{
							if (member.chatId == t[2])
								member.Write("WHSP " + t[1] + " " + p.chatId + " " + string.Join(" ", t, 3, t.Length - 3) + "\r\n");
						}
					}
				}
			}
			finally
			{
				if (session != null)
				{
					lock (sync)
					{
						session.Remove(p);
						if (session.Count == 0)
							sessions.Remove(cookie);
					}
					SendOthers(session, p, "QUIT 0 " + p.chatId + "\r\n");
				}
			}
		}
		#endregion

		#region file relay
		/// <summary>
		/// Pairs the two connections of a relay cookie; each side's thread then passes its own
		/// bytes to the other until one side closes.
		/// </summary>
		void ServeRelay(Peer p)
		{
			string line = p.ReadLine();
			if (line == null)
				return;
			string cookie = line.Split(' ')[3];
			Peer partner = null;
			lock (sync)
			{
				if (!relayCookies.Contains(cookie))
					return;
				p.Write("FRIN 0 " + cookie + "\r\n");
				if (relayWaiting.TryGetValue(cookie, out partner))
				{
					relayWaiting.Remove(cookie);
					relayCookies.Remove(cookie);
				}
				else
					relayWaiting[cookie] = p;
			}
			if (partner == null)
			{
				if (!p.paired.WaitOne(60000))
					return;
				partner = p.partner;
			}
			else
			{
				partner.partner = p;
				partner.Write("ATHC 0 " + cookie + "\r\n");
				p.Write("ATHC 0 " + cookie + "\r\n");
				partner.paired.Set();
			}
			try
			{
				byte[] buf = new byte[8192];
				int read;
				while ((read = p.input.Read(buf, 0, buf.Length)) > 0)
				{
					lock (partner.writeLock)
						partner.socket.Send(buf, read, SocketFlags.None);
				}
			}
			finally
			{
				partner.Close();
			}
		}
		#endregion

		#region SMS web pages
		/// <summary>
		/// One HTTP request as a proxy gets it; routed by its parameters, not by host or path.
		/// </summary>
		void ServeWeb(Peer p)
		{
			string requestLine = p.ReadLine();
			if (requestLine == null)
				return;
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string line;
			while ((line = p.ReadLine()) != null && line != "")
			{
				int idx = line.IndexOf(':');
				if (idx > 0)
					headers[line.Substring(0, idx).Trim()] = line.Substring(idx + 1).Trim();
			}
			string value;
			if (headers.TryGetValue("Expect", out value) && value.ToLower() == "100-continue")
				p.Write("HTTP/1.1 100 Continue\r\n\r\n");
			string body = "";
			// Only a Content-Length body is read here; a body sent with Transfer-Encoding: chunked
			// and no Content-Length is left unread and taken as empty, where an HTTP/1.1 server
			// decodes the chunks into the body.
			if (headers.TryGetValue("Content-Length", out value))
				body = Encoding.UTF8.GetString(p.ReadBytes(int.Parse(value)));
			string[] request = requestLine.Split(' ');
			string target = request[1];
			Dictionary<string, string> query = Fields((target.IndexOf('?') != -1) ? target.Substring(target.IndexOf('?') + 1) : "");
			Account user = null;
			if (headers.TryGetValue("Cookie", out value))
				user = CookieUser(value);
			List<string> setCookies = new List<string>();
			string page = Page(request[0], query, body, user, setCookies);
			StringBuilder response = new StringBuilder("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\n");
			foreach (string cookie in setCookies)
				response.Append("Set-Cookie: " + cookie + "\r\n");
			byte[] content = Encoding.UTF8.GetBytes(page);
			// The pages are gzipped for a client that accepts it, as a web server does.
			if (headers.TryGetValue("Accept-Encoding", out value) && value.Contains("gzip"))
			{
				MemoryStream zipped = new MemoryStream();
				using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress))
					gzip.Write(content, 0, content.Length);
				content = zipped.ToArray();
				response.Append("Content-Encoding: gzip\r\n");
			}
			// A proxied client reads Proxy-Connection, not Connection, to know that this one closes.
			response.Append("Content-Length: " + content.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n");
			p.Write(Encoding.UTF8.GetBytes(response.ToString()));
			p.Write(content);
		}

		/// <summary>The name=value pairs of a query or a form body.</summary>
		static Dictionary<string, string> Fields(string text)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in text.Split('&'))
			{
				int idx = pair.IndexOf('=');
				if (idx > 0)
					fields[pair.Substring(0, idx)] = pair.Substring(idx + 1);
			}
			return fields;
		}

		Account CookieUser(string cookieHeader)
		{
			Dictionary<string, string> cookies = new Dictionary<string, string>();
			foreach (string part in cookieHeader.Split(';'))
			{
				int idx = part.IndexOf('=');
				if (idx > 0)
					cookies[part.Substring(0, idx).Trim()] = part.Substring(idx + 1).Trim();
			}
			string id, key, keyId;
			if (!cookies.TryGetValue("SMSID", out id) || !cookies.TryGetValue("SMSKEY", out key))
				return null;
			lock (sync)
			{
				if (!smsKeys.TryGetValue(key, out keyId) || keyId != id)
					return null;
			}
			return accounts[id];
		}

		string Page(string method, Dictionary<string, string> query, string body, Account user, List<string> setCookies)
		{
			string ticket, id;
			if (query.TryGetValue("TICKET", out ticket) && query.TryGetValue("ID", out id))
			{
				Account a;
				if (accounts.TryGetValue(id, out a) && a.ticket != null && a.ticket == ticket)
				{
					string key = NewCookie();
					lock (sync)
						smsKeys[key] = id;
					setCookies.Add("SMSID=" + id + "; path=/");
					setCookies.Add("SMSKEY=" + key + "; path=/");
				}
				return "<html></html>";
			}
			if (user == null)
				return "";
			string formTicket;
			if (method == "POST" && body.StartsWith("mobile=") && Fields(body).TryGetValue("ticket", out formTicket) && formTicket == user.ticket)
				return "<script>var freeAmount = \"" + user.freeSms + "\";</script>";
			string to;
			if (method == "POST" && query.TryGetValue("receivenum", out to))
			{
				lock (sync)
				{
					if (user.freeSms == 0)
						return "<script>alert('free SMS used up');</script>";
					user.freeSms--;
					smsResult++;
				}
				string from;
				query.TryGetValue("sendnum", out from);
				Output.WriteLine("SMS to " + to + " from " + from + " (" + user.id + "): " + Decode(query["v_message"]));
				Output.Flush();
				return "<script>window.open('/nateon2007/result.jsp?RESULT=" + smsResult + "','result');</script>";
			}
			if (query.ContainsKey("RESULT"))
				return "<span class=\"PopOrn\">" + user.freeSms + "</span>";
			return "";
		}

		/// <summary>%XX bytes of UTF-8 text.</summary>
		static string Decode(string text)
		{
			MemoryStream bytes = new MemoryStream();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '%' && i + 2 < text.Length)
				{
					bytes.WriteByte(Convert.ToByte(text.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
					bytes.WriteByte((byte)text[i]);
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
		#endregion
	}
}
