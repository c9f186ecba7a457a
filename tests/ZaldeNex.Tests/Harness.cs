/*
 * Harness shared by all client tests. Ui owns one STA thread with a message loop and marshals
 * every control access onto it with timeouts: Run waits for the result, Post does not, and WaitFor
 * polls. ClientTest starts a new service for each test, writes the settings file the client reads
 * and builds a shown MainForm; teardown then closes dialogs, the network, the forms, the raw users
 * and the service in that order. Conn and RawUser act as the other side of the protocol on plain
 * sockets. Conn parses lines and their length-prefixed payloads on a reader thread, and Expect
 * takes matching messages out of its buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MessengerStandIn;
using Xunit;

namespace ZaldeNex.Tests
{
	/// <summary>One UI thread with a message loop for all tests; 종료's Application.Exit ends a loop and the next one starts.</summary>
	static class Ui
	{
		/// <summary>
		/// Milliseconds the UI thread gets to start, or to finish one call, before a timeout is
		/// thrown.
		/// </summary>
		const int Limit = 30000;
		static Control invoker;
		static Thread thread;
		/// <summary>
		/// Set when the invoker cannot be created or the thread never signals; every later call
		/// rethrows it.
		/// </summary>
		static Exception failure;

		static void Ensure()
		{
			if (thread == null)
			{
				ManualResetEvent ready = new ManualResetEvent(false);
				thread = new Thread(delegate()
				{
					try
					{
						// The handle is forced here so the invoker belongs to this thread, which
						// InvokeRequired and BeginInvoke rely on.
						invoker = new Control();
						invoker.CreateControl();
						IntPtr handle = invoker.Handle;
					}
					catch (Exception e)
					{
						failure = e;
					}
					ready.Set();
					// Application.Run returns when Application.Exit ends the loop, and the loop is
					// started again so later tests still have a UI thread.
					while (failure == null)
						Application.Run();
				});
				// WinForms controls and modal dialogs need a single-threaded apartment.
				thread.SetApartmentState(ApartmentState.STA);
				// A background thread does not keep the test process alive.
				thread.IsBackground = true;
				thread.Start();
				if (!ready.WaitOne(Limit))
					failure = new TimeoutException("The UI thread did not start.");
			}
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		public static T Run<T>(Func<T> f)
		{
			Ensure();
			// On the UI thread itself, as inside a Run or Post delegate, f runs directly, because
			// invoking and waiting there would deadlock.
			if (!invoker.InvokeRequired)
				return f();
			IAsyncResult result = invoker.BeginInvoke(f);
			// If f opens a modal dialog, this wait times out; Post is meant for such calls.
			if (!result.AsyncWaitHandle.WaitOne(Limit))
				throw new TimeoutException("The UI thread is still busy.");
			// EndInvoke rethrows on the test thread an exception raised in f, so an assert inside
			// Run fails the test.
			return (T)invoker.EndInvoke(result);
		}

		public static void Run(Action a)
		{
			Run<object>(delegate()
			{
				a();
				return null;
			});
		}

		/// <summary>Starts an action that may open a modal dialog, without waiting for it.</summary>
		public static void Post(Action a)
		{
			Ensure();
			invoker.BeginInvoke(a);
		}

		public static T WaitFor<T>(Func<T> f) where T : class
		{
			// 200 polls 50 ms apart, about ten seconds plus the time each call takes.
			for (int i = 0; i < 200; i++)
			{
				T value = Run(f);
				if (value != null)
					return value;
				Thread.Sleep(50);
			}
			throw new TimeoutException();
		}

		public static void WaitUntil(Func<bool> condition)
		{
			// Any non-null string counts as the condition holding for WaitFor, and null means not
			// yet.
			WaitFor(() => condition() ? "" : null);
		}

		public static Form OpenForm(string typeName)
		{
			return WaitFor(delegate()
			{
				foreach (Form form in Application.OpenForms)
				{
					// Only visible forms count, so a hidden form is not returned.
					if (form.GetType().Name == typeName && form.Visible)
						return form;
				}
				return null;
			});
		}

		/// <summary>Waits for a message box, closes it and returns its text.</summary>
		public static string CloseMessageBox()
		{
			Form box = OpenForm("MessageBoxForm");
			return Run(delegate()
			{
				// The text is read from a field of the box, not from its controls.
				string text = F<string>(box, "msgbox_text");
				box.Close();
				return text;
			});
		}

		public static T F<T>(object obj, string name)
		{
			// Fields are searched up the class chain, so private fields of a base class are found
			// as well; an unknown name throws MissingFieldException.
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
					return (T)field.GetValue(obj);
			}
			throw new MissingFieldException(name);
		}

		public static void Click(object obj, string menu)
		{
			// PerformClick raises Click at once on the calling thread, so a handler that opens a
			// modal dialog blocks it; such clicks go through Post.
			F<MenuItem>(obj, menu).PerformClick();
		}
	}

	/// <summary>
	/// A service on free ports, the sound lines of the player stand-in, and a MainForm made as
	/// Program makes it, with its settings pointing at the service.
	/// </summary>
	public class ClientTest : IDisposable
	{
		protected MessengerService service;
		protected MainForm main;
		protected StringWriter output = new StringWriter();
		/// <summary>
		/// Static because Console.Error is process-wide; sound lines collect here from the first
		/// test on, so checks look for one entry or compare lengths.
		/// </summary>
		protected static StringWriter sounds = new StringWriter();
		protected List<RawUser> users = new List<RawUser>();

		static ClientTest()
		{
			// Synchronized because sounds may be written from any thread.
			Console.SetError(TextWriter.Synchronized(sounds));
		}

		public ClientTest()
		{
			service = new MessengerService(Path.Combine(Dir, "accounts.txt"));
			service.Output = TextWriter.Synchronized(output);
			// Port 0 lets the service pick free ports, and the login port it chose is written to
			// the settings before MainForm reads them.
			service.Start(0);
			WriteSettings("loginPort=" + service.LoginPort);
			main = NewMainForm();
		}

		public static string Dir
		{
			get { return Path.GetDirectoryName(typeof(MainForm).Assembly.Location); }
		}

		protected static void WriteSettings(params string[] lines)
		{
			// Each call replaces the whole file and always adds the loopback login IP.
			File.WriteAllLines(Path.Combine(Dir, "ZaldeNex.properties"), new List<string>(lines) { "loginIP=" + IPAddress.Loopback }.ToArray());
		}

		protected static MainForm NewMainForm()
		{
			return Ui.Run(delegate()
			{
				MainForm form = new MainForm();
				form.Show();
				return form;
			});
		}

		protected void Login(string id, string pw, bool offline = false)
		{
			Ui.Run(delegate()
			{
				Ui.F<TextBox>(main.loginPanel, "idTextBox").Text = id;
				Ui.F<TextBox>(main.loginPanel, "domainTextBox").Text = "example.com";
				Ui.F<TextBox>(main.loginPanel, "pwTextBox").Text = pw;
				Ui.F<CheckBox>(main.loginPanel, "offlineCheckBox").Checked = offline;
				Ui.Click(main, "loginMenuItem");
			});
		}

		protected RawUser Raw(string id)
		{
			// Each account's password is its ID followed by 123, as all logins in the tests
			// assume.
			RawUser user = RawUser.Login(service, id + "@example.com", id + "123");
			users.Add(user);
			return user;
		}

		protected void Select(string id)
		{
			// The selected tree node is the friend that menu commands such as memo, profile and
			// SMS act on.
			Ui.Run(() => Ui.F<TreeView>(main, "friendListView").SelectedNode = Friend.GetFriendByID(id + "@example.com").node);
		}

		protected string Sounds()
		{
			return sounds.ToString();
		}

		public virtual void Dispose()
		{
			// A dialog left open is closed, innermost first, and its modal loop let end before anything is disposed.
			Ui.WaitUntil(delegate()
			{
				// LastOrDefault takes the modal form opened most recently, so nested dialogs close
				// innermost first, and the loop repeats until none is left.
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
				if (dialog != null)
					dialog.Close();
				return dialog == null;
			});
			Ui.Run(delegate()
			{
				// The network and all open forms are disposed on the UI thread, the network first.
				main.network.Dispose();
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
					form.Dispose();
			});
			foreach (RawUser user in users)
				user.Dispose();
			// The service stops last, after every client and raw-user socket is closed.
			service.Stop();
		}
	}

	/// <summary>A line (and the bytes that follow it, for CTOC, CONF and FILE DATA) received.</summary>
	public class Msg
	{
		public string Line;
		public byte[] Data;
		/// <summary>
		/// Decodes Data as UTF-8, so it is only for lines that carried bytes.
		/// </summary>
		public string Text { get { return Encoding.UTF8.GetString(Data); } }
	}

	/// <summary>A connection that collects what arrives, for the other side of a test.</summary>
	public class Conn : IDisposable
	{
		public Socket socket;
		Stream input;
		/// <summary>
		/// Messages read but not yet taken by Expect, guarded by their own lock and pulsed on each
		/// add.
		/// </summary>
		List<Msg> got = new List<Msg>();

		public Conn(string ip, int port)
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket.Connect(IPAddress.Parse(ip), port);
			// Buffered, so the reader can take one byte at a time without a socket call for each.
			input = new BufferedStream(new NetworkStream(socket));
			new Thread(Read) { IsBackground = true }.Start();
		}

		void Read()
		{
			// A closed socket or an unparsable line ends the reader without a trace, and Expect
			// then times out.
			try
			{
				while (true)
				{
					MemoryStream line = new MemoryStream();
					int b;
					// Bytes up to the newline form the line, with every carriage return dropped;
					// end of stream ends the reader.
					while ((b = input.ReadByte()) != '\n')
					{
						if (b == -1)
							return;
						if (b != '\r')
							line.WriteByte((byte)b);
					}
					Msg msg = new Msg { Line = Encoding.UTF8.GetString(line.ToArray()) };
					string[] t = msg.Line.Split(' ');
					// Picks which lines carry bytes and where their count is: field 4 for CTOC,
					// field 2 for a three-field CONF and field 3 for FILE n DATA; -1 means none.
					// For example, "FILE 3 DATA 4096" reads 4096 bytes after the line.
					int length = (t[0] == "CTOC") ? int.Parse(t[4]) : (t[0] == "CONF" && t.Length == 3) ? int.Parse(t[2]) : (t[0] == "FILE" && t[2] == "DATA") ? int.Parse(t[3]) : -1;
					if (length >= 0)
					{
						msg.Data = new byte[length];
						// Reads until the count is met or the stream ends; in the second case the
						// rest of Data stays zero.
						for (int read = 0, n = 1; read < length && n > 0; read += n)
							n = input.Read(msg.Data, read, length - read);
					}
					lock (got)
					{
						got.Add(msg);
						Monitor.PulseAll(got);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void Send(string text)
		{
			socket.Send(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>Takes the first message whose line starts with the prefix and holds the text.</summary>
		public Msg Expect(string prefix, string contains = "")
		{
			// Ten seconds from the call, checked again after each wait of at most 100 ms.
			DateTime end = DateTime.Now.AddSeconds(10);
			lock (got)
			{
				while (true)
				{
					foreach (Msg msg in got)
					{
						// The match looks at the line and at any payload text, so a CTOC can be
						// found by what its payload says.
						if (msg.Line.StartsWith(prefix) && (msg.Line + (msg.Data == null ? "" : msg.Text)).Contains(contains))
						{
							// Removing the match makes a second Expect of the same kind wait for
							// the next such message.
							got.Remove(msg);
							return msg;
						}
					}
					if (DateTime.Now > end)
						throw new TimeoutException(prefix + " " + contains);
					Monitor.Wait(got, 100);
				}
			}
		}

		public void Dispose()
		{
			socket.Close();
		}
	}

	/// <summary>A second user speaking the protocol on its own sockets.</summary>
	public class RawUser : IDisposable
	{
		public Conn dispatch;
		public Conn chat;
		public string id;

		public static RawUser Login(MessengerService service, string id, string pw)
		{
			Conn login = new Conn(IPAddress.Loopback.ToString(), service.LoginPort);
			// The REQS reply names the dispatch server in fields 3 and 4, and the login connection
			// is closed once it has been read.
			login.Send("REQS 1 DES " + id + "\r\n");
			string[] reqs = login.Expect("REQS").Line.Split(' ');
			login.Dispose();
			RawUser user = new RawUser { id = id, dispatch = new Conn(reqs[3], int.Parse(reqs[4])) };
			StringBuilder md5 = new StringBuilder();
			// The hash is MD5 of the lowercased password followed by the ID, written as lowercase
			// hex.
			foreach (byte b in MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(pw.ToLower() + id)))
				md5.Append(b.ToString("x2"));
			// Login and going online are sent together; waiting for the ONST reply means the user
			// is online when the call returns.
			user.dispatch.Send("LSIN 2 " + id + " " + md5 + " MD5 3.871 UTF8\r\nONST 3 O 0\r\n");
			user.dispatch.Expect("ONST");
			return user;
		}

		public void Ctoc(string to, string payload)
		{
			// The count is in UTF-8 bytes, because Korean text in payloads takes several bytes per
			// character.
			dispatch.Send("CTOC 9 " + to + " N " + Encoding.UTF8.GetByteCount(payload) + "\r\n" + payload);
		}

		/// <summary>Enters a chat session by cookie, as an invited client does.</summary>
		public void EnterChat(string ip, string port, string cookie)
		{
			chat = new Conn(ip, int.Parse(port));
			chat.Send("ENTR 1 " + id + " nick name " + cookie + " UTF8 P\r\n");
			// JOIN goes out only after ENTR has been answered.
			chat.Expect("ENTR");
			chat.Send("JOIN 2 " + id + " nick name\r\n");
		}

		public void Dispose()
		{
			dispatch.Dispose();
			if (chat != null)
				chat.Dispose();
		}
	}
}
