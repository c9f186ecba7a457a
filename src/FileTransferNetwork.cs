/*
 * Base class for one TCP file-transfer connection. Subclass constructors set ip and port. Start
 * connects on the calling thread and then runs the overridden ReceiveThread on a new thread. Send
 * writes UTF-8 text to the socket, and Dispose shuts down both the thread and the socket.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Text;



namespace ZaldeNex
{
	public class FileTransferNetwork
	{
		protected string ip;
		protected int port;
		protected Socket socket;
		protected Thread receiveThread;
		protected bool bDisposing;
		protected TransferFile transferFile;
		
		public long progressSize;

		public void Start()
		{
			IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
			this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream , ProtocolType.Tcp);
			socket.Connect(serverEndPoint);
			this.receiveThread = new Thread(ReceiveThread);
			receiveThread.Start();
		}


		public void Send(string str)
		{
			if(str==null)
			{
				return;
			}
			try
			{
				if(socket == null)
				{
					return;
				}
				byte [] packet = Encoding.UTF8.GetBytes(str);
				socket.Send(packet);
			}
			catch(Exception ex)
			{
				// Dispose closes the socket under any send that is still running, so an error is
				// swallowed only once disposing has started.
				if(bDisposing)
				{
					return;
				}
				throw;
			}
		}
		
		public void Dispose()
		{
			bDisposing = true;
			try
			{
				if(receiveThread != null)
				{
					receiveThread.Abort();
				}
			}
			catch
			{}
			finally
			{
				if(socket != null)
				{
					socket.Close();
				}
			}
		}

		protected virtual void ReceiveThread()
		{
		}

	}
}
