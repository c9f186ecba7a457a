/*
 * Sending side of a file transfer. ReceiveThread splits incoming text into lines and acts only on
 * FILE commands, chosen by their third token. ACCEPT is answered with an INFO line that carries
 * the file size, START launches SendFile on a new thread, and END marks success and disposes the
 * connection. SendFile streams the file in the chunked format that ReceiveFileNetwork parses,
 * while progressSize grows and ING events report it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Text;



namespace ZaldeNex
{
	public class SendFileNetwork : FileTransferNetwork
	{
		SendFile sendFile;
		public SendFileNetwork(SendFile file, string ip, int port)
		{
			this.sendFile = file;
			this.ip = ip;
			this.port = port;
		}
		private void SendFile()
		{
			FileStream stream = null;
			try
			{
				byte[] buf = new byte[4096];
				stream = new FileStream(sendFile.GetFilename(), FileMode.Open);
				int index = 0;
				int read = 0;
				// Each chunk is sent as one buffer: a header "FILE index DATA length\r\n" followed
				// by up to 4096 file bytes. For example, a 10000-byte file goes out as chunks 0, 1
				// and 2 of 4096, 4096 and 1808 bytes.
				while( ( read = stream.Read(buf, 0, buf.Length)) != 0)
				{
					StringBuilder packetHeader = new StringBuilder();
					packetHeader.Append("FILE ");
					packetHeader.Append((index++) + " ");
					packetHeader.Append("DATA ");
					packetHeader.Append(read);
					packetHeader.Append("\r\n");
					byte [] packetHeaderBytes = Encoding.UTF8.GetBytes(packetHeader.ToString());
					byte [] totalPacket = new byte [packetHeaderBytes.Length+read];
					Array.Copy(packetHeaderBytes, 0, totalPacket, 0, packetHeaderBytes.Length);
					Array.Copy(buf, 0, totalPacket, packetHeaderBytes.Length, read);
					socket.Send(totalPacket);
					progressSize += read;
					sendFile.NetworkEvent("ING", null, null);                    
				}
				stream.Close();
				sendFile.NetworkEvent("ING", null, null);
			}
			catch (Exception ex)
			{
				// Only socket and I/O errors are reported as SEND_FAIL; other exceptions end the
				// thread without an event.
				if (ex is SocketException || ex is IOException)
				{
					sendFile.SetStatus(FileStatus.SEND_FAIL);
					sendFile.NetworkEvent("FAIL", null, null);
				}
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}
		
		 protected override void ReceiveThread() 
		 {
                byte[] buf = new byte[4096];
                Queue<string> queue = new Queue<string>();
                string str = "";
				try
				{
                    while (true)
                    {
                        int recvSize = socket.Receive(buf);
                        if (recvSize == 0)
                        {
                            break;
                        }
						// Text is collected across reads, so a command split over two Receive
						// calls is queued only when its line feed arrives, and its trailing
						// carriage return is trimmed.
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
						while (queue.Count != 0)
						{
							string packet = queue.Dequeue();
							if (!packet.StartsWith("ATHC") && packet.StartsWith("FILE"))
							{
								string [] tokens = packet.Split(' ');
								if (tokens[2] == "ACCEPT")
								{
									StringBuilder fileInfoPacket = new StringBuilder();
									fileInfoPacket.Append("FILE 0 INFO FILENAME ");
									fileInfoPacket.Append(sendFile.GetFileSize() + " ");
									fileInfoPacket.Append("CHAT 0");
									fileInfoPacket.Append("\r\n");
									Send(fileInfoPacket.ToString());
								}
								else if (tokens[2] == "START")
								{
									sendFile.SetStatus(FileStatus.SEND_SENDING);
									sendFile.NetworkEvent("START", null, null);
									Thread sendFileThread = new Thread(SendFile);
									sendFileThread.Start();
								}
								else if (tokens[2] == "END")
								{
                                    sendFile.SetStatus(FileStatus.SEND_SUCCESS);
									sendFile.NetworkEvent("END", null, null);
									// Dispose sets bDisposing first, so when the socket is closed
									// the exception path here returns without reporting FAIL.
									Dispose();
								}
							}   // if (!packet.StartsWith("ATHC") && packet.StartsWith("FILE"))
						}
					} // while(true)

                } 
				catch (Exception ex)
				{
					if (bDisposing)
					{
						return;
					}
					sendFile.status = FileStatus.SEND_FAIL;
					sendFile.NetworkEvent("FAIL", null, null);
				}
				finally
				{
					if (socket != null)
					{
						socket.Close();
					}
				}
		 }
    }  // public class SendFileNetwork : FileTransferNetwork
}
