/*
 * Tests NetworkBase's receive and process threads directly over a loopback socket pair. A Probe
 * subclass records each line handed to ProcessReceiveData, with the CTOC payload fields the base
 * fills in, and each listener event.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ZaldeNex.Tests
{
	public class NetworkBaseTests
	{
		/// <summary>Records the lines the process thread hands on, with each CTOC's payload.</summary>
		class Probe : NetworkBase, NetworkListener
		{
			public List<string> handled = new List<string>();

			public Probe(Socket socket)
			{
				// Probe sets the base's fields itself before starting both threads that read them.
				this.socket = socket;
				queue = new Queue<string>();
				syncEvents = new NetworkSyncEvents();
				listener = this;
				new Thread(ReceiveThreadRun).Start();
				new Thread(ProcessThreadRun).Start();
			}

			protected override void ProcessReceiveData(string str)
			{
				// A slow handler lets lines pile up in the queue, so their order must hold across
				// it.
				Thread.Sleep(50);
				lock (handled)
					handled.Add(str.StartsWith("CTOC") ? str + "|" + receivedString + "|" + remainData : str);
			}

			public void NetworkEvent(object obj1, object obj2, object obj3)
			{
				lock (handled)
					handled.Add(obj1 + " " + obj2);
			}
		}

		[Fact]
		public void CtocPayloadSplitAcrossReadsIsWholeAndLinesAfterItFollowInOrder()
		{
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			client.Connect(IPAddress.Loopback, ((IPEndPoint)server.LocalEndpoint).Port);
			Socket peer = server.AcceptSocket();
			Probe probe = new Probe(client);
			byte[] payload = Encoding.UTF8.GetBytes("INVT 한글\r\nsecond\r\n");
			peer.Send(Encoding.UTF8.GetBytes("NTFY 0 x O\r\nCTOC 0 bob N " + payload.Length + "\r\n"));
			// The payload is cut after six bytes, inside the first three-byte Korean character
			// that follows the five-byte "INVT ", and the pause makes the reader see the two parts
			// apart.
			peer.Send(payload, 0, 6, SocketFlags.None);
			Thread.Sleep(100);
			peer.Send(payload, 6, payload.Length - 6, SocketFlags.None);
			peer.Send(Encoding.UTF8.GetBytes("PING 0\r\n"));
			// Closing the peer must end in an ERROR NETWORK event after the last line.
			peer.Close();
			Ui.WaitUntil(() => probe.handled.Count == 4);
			// receivedString holds the whole 21-byte payload, remainData holds its first line, and
			// PING comes after the CTOC.
			Assert.Equal(new[] { "NTFY 0 x O", "CTOC 0 bob N 21|INVT 한글\r\nsecond\r\n|INVT 한글", "PING 0", "ERROR NETWORK" }, probe.handled);
			server.Stop();
		}
	}
}
