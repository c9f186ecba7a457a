/*
 * Receiving side of a file transfer. ReceiveThread reads newline-terminated text commands and
 * answers the handshake. Once the sender's INFO line arrives, it hands the same socket to
 * ReceiveFile on a new thread and exits without closing it. ReceiveFile then reads chunks, each a
 * text header ending in the chunk length followed by that many raw bytes. It appends them to a
 * file in the down folder beside the executable and reports START, ING, END or FAIL through
 * receiveFile.NetworkEvent.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Reflection;



namespace ZaldeNex
{
	public class ReceiveFileNetwork : FileTransferNetwork
	{
		ReceiveFile receiveFile;
		public ReceiveFileNetwork(ReceiveFile file, string ip, int port)
		{
			this.receiveFile = file;
			this.ip = ip;
			this.port = port;
		}

		
		private void ReceiveFile()
		{
			this.receiveFile.NetworkEvent("START", null, null);
			string downDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\down";
			if(!Directory.Exists(downDirectory))
			{
				Directory.CreateDirectory(downDirectory);
			}
			// Only the file-name part of the sender's name is kept, so the file lands directly in
			// the down folder, and FileMode.Create overwrites any existing file with that name.
			string downFilename = downDirectory + "\\" + System.IO.Path.GetFileName(receiveFile.GetFilename());
			FileStream fileStream = null;
			long totalFileSize = receiveFile.GetFileSize();
			long receivedFileSize = 0;
			string headerPacket = null;
			int packetSize = 0;
			byte [] fileBody = null;
			try
			{
				fileStream = new FileStream(downFilename, FileMode.Create);
				byte[] header = new byte[30];
				int headerSize = 0;
				while(true)
				{
					headerSize = 0;
					
					byte [] buf;
					// The header is read one byte at a time so that no body bytes are consumed,
					// stopping at byte 10, the line feed.
					do
					{
						buf = new byte[1];
						socket.Receive(buf);
						header[headerSize++] = buf[0];
					}
					while(buf[0] != 10);

					headerPacket = Encoding.UTF8.GetString(header, 0, headerSize);
					// The fourth space-separated token is the body length: for "FILE 3 DATA
					// 4096\r\n" it is "4096\r\n", which int.Parse reads as 4096 because trailing
					// white space is allowed.
					packetSize = int.Parse(headerPacket.Split(' ')[3]);
					fileBody = new byte[packetSize];
					int bodyReceived = 0;
					// Receive may return fewer bytes than asked for, so it loops until the whole
					// body is in; a return of zero means the peer closed and is raised as a
					// connection reset.
					while(bodyReceived < packetSize)
					{
						int bodyRead = socket.Receive(fileBody, bodyReceived, packetSize - bodyReceived, SocketFlags.None);
						if(bodyRead == 0)
						{
							throw new SocketException((int)SocketError.ConnectionReset);
						}
						bodyReceived += bodyRead;
					}
					
					fileStream.Write(fileBody, 0, packetSize);
					fileStream.Flush();
					receivedFileSize += packetSize;
					if(receivedFileSize == totalFileSize)
					{
						break;
					}
					this.progressSize = receivedFileSize;
					receiveFile.NetworkEvent("ING", null, null);
				}
				receiveFile.NetworkEvent("ING", null, null);
				receiveFile.NetworkEvent("END", null, null);
				Send("FILE 2 END N 0\r\n");

			}
			catch(Exception ex)
			{
				if(!bDisposing)
				{
					receiveFile.SetStatus(FileStatus.RECEIVE_FAIL);
					receiveFile.NetworkEvent("FAIL", null, null);
				}
			}
			finally
			{
				if(fileStream != null)
				{
					fileStream.Close();
				}
				Dispose();
			}
		}

		protected override void ReceiveThread() 
		{
			byte[] buf = new byte[4096];
			Queue<string> queue = new Queue<string>();
			string str = "";
			try
			{
				while(true)
				{
					int recvSize = socket.Receive(buf);
					if(recvSize == 0)
					{
						break;
					}
					str += Encoding.UTF8.GetString(buf, 0, recvSize);
					while(true)
					{
						int index = str.IndexOf('\n');
						if(index == -1)
						{
							break;
						}
						string line = str.Substring(0, index).TrimEnd('\r');
						str = str.Substring(index + 1);
						queue.Enqueue(line);
					}
					while(queue.Count != 0)
					{
						string packet = queue.Dequeue();
						if( packet.StartsWith("FRIN"))
						{
							MainForm.main.network.SendREQCFR(this.receiveFile);
						}
						else if(packet.StartsWith("ATHC"))
						{
							Send("ATHC 0 100 0\r\n");
							StringBuilder sb = new StringBuilder();
							sb.Append("FILE ");
							sb.Append("0 ");
							sb.Append("ACCEPT ");
							sb.Append(receiveFile.GetSSCookie() + " 0");
							sb.Append("\r\n");
							Send(sb.ToString());
						}
						else if (packet.StartsWith("FILE"))
						{
							string [] tokens = packet.Split (' ');
							if(tokens[2] == "INFO")
							{
								Thread receiveFileThread = new Thread(ReceiveFile);
								receiveFileThread.Start();
								// Clearing receiveThread before returning stops the finally block
								// below from closing the socket that the new thread now reads.
								this.receiveThread = null;
								Send("FILE 1 START 0 0\r\n");
								return;
							}
						}
						
					}
				}
			}
			catch(Exception ex)
			{
				if(bDisposing)
				{
					return;
				}
				receiveFile.SetStatus(FileStatus.RECEIVE_FAIL);
				receiveFile.NetworkEvent("FAIL", null, null);
			}
			finally 
			{
				if(this.receiveThread != null && socket != null)
				{
					socket.Close();
				}
			}
		}



	}
}
