/************************************************
소켓 통신관련 클래스

소켓을 채팅모드에서 열어 대화진행
*************************************************/

using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Net;

namespace ZaldeNex
{
	/// <summary>
	/// Chat File Transfer 관련 클래스
	/// </summary>
	public class ChatNetworkHandle
	{
        #region 멤버 필드
        /// <summary>
        /// Its chatForm becomes the listener. Its id is compared on QUIT, and it is handed to
        /// invitations and file transfers.
        /// </summary>
        Friend friend;  //  Chat하는 친구
        Socket socket; // 대화 Socket
        /// <summary>
        /// Transaction number for outgoing commands. Each send method uses the current value and
        /// then increments it; received lines never change it.
        /// </summary>
        int trid; // transection ID
        Thread receiveThread;  // 메시지 받는 Thread
        /// <summary>
        /// Receives every parsed event from the receive thread as NetworkEvent(kind, data, extra).
        /// </summary>
        NetworkListener listener; // 대화창 Form
        /// <summary>
        /// Stored by SendENTR. It is reused for the re-invitations sent on a 280 reply and by
        /// SendChat after the chat has quit.
        /// </summary>
        string ress; // 대화창 서버 Res
        string ip;  // 대화창 서버 IP
        string port;  // 대화창 서버 Port
        /// <summary>
        /// Set on a 201 reply, or on a QUIT from the friend or when chattingList is empty. Cleared
        /// on JOIN or USER. While it is set, SendChat also re-invites the friend.
        /// </summary>
        bool bQuit; // 대화 종료 상태 여부

        System.Threading.AutoResetEvent invokeSyncProtocolEvent;	// 프로토콜 동기화
        /// <summary>
        /// Holds the last message sent while quit, so that the next JOIN can send it once more. It
        /// is set back to "" after that resend.
        /// </summary>
        string ReSendChat;
        #endregion

        #region 초기화, SendENTR,QUIT
        /// <summary>
        /// 생성자
        /// 소켓 Connect + 토켓 정보 보내기
        /// </summary>
        public ChatNetworkHandle(Friend friend,string ip, string port)
        {
            // 프로토콜 동기화 이벤트 초기화
            this.invokeSyncProtocolEvent = new System.Threading.AutoResetEvent(false);

            this.friend = friend;
            
            // Transaction numbers start at 1 for each new chat connection.
            trid = 1;
            // friend.chatForm must already exist, because every event and error goes to it.
            this.listener = friend.chatForm;
            this.ip = ip;
            this.port = port;
            
            //소켓 Connect
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ip), int.Parse(port)); 
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // On a failed connect the socket is closed and the exception rethrown, so no
                // receive thread is started.
                socket.Connect(endPoint);
            }
            catch (Exception)
            {
                socket.Close();
                throw;
            }

            // 메시지 수신 Thread 생성
            this.receiveThread = new Thread(new ThreadStart(this.ChatReceiveThread));
            // The thread reads until the peer closes or an exception occurs. Its finally block
            // then closes the socket.
            this.receiveThread.Start();
            
            //소켓 정보 보내기
            Send("");
        }

        /// <summary>
        /// 메시지 보내기
        /// </summary>
        /// <param name="str"></param>
        public void SendChat(string str)
        {
            // Waits 200 ms before sending, as SendENTR and SendJOIN also do.
            System.Threading.Thread.Sleep(200);
            // With trid 5 and str "hi" this builds "MESG 5 MSG hi\r\n" and leaves trid at 6.
            // Unlike the nick and name in ENTR, spaces in str are not replaced.
            string msg = "MESG " + trid++ + " MSG " + str + "\r\n";
            Send(msg);

            // 채팅방 종료 후 다시 보낼때
            if (this.bQuit == true)
            {
                // The message was already written to the socket above. The invitation is sent as
                // well, and the message is kept for resending once the friend JOINs.
                MainForm.main.network.SendINVT(this.friend, ip, port, ress);  // 초대 보내기

                this.ReSendChat = msg;
            }
        }

        /// <summary>
        /// 타이핑 여부
        /// </summary>
        /// <param name="isTyping"></param>
        public void SendTyping(bool isTyping)
        {
            // With trid 7 and isTyping true this builds "MESG 7 TYPING 1\r\n".
            string msg = "MESG " + trid++ + " TYPING " + (isTyping ? "1" : "0") + "\r\n";
            Send(msg);
        }

        /// <summary>
        /// 대화서버 등록
        /// </summary>
        /// <param name="ress"></param>
        public void SendENTR(string ress)
        {
            System.Threading.Thread.Sleep(200);
            this.ress = ress;
            // Fields are separated by spaces, so spaces in the nick and name become "%20". With
            // trid 3, id "u1", nick "a b", name "c" and ress "r" the line is "ENTR 3 u1 a%20b c r
            // UTF8 P\r\n".
            String msg = "ENTR " + trid++ + " " + User.LoginUser.id + " ";
            msg +=  User.LoginUser.nick.Replace(" ", "%20") + " ";
            msg += User.LoginUser.name.Replace(" ", "%20") + " ";
            msg += ress + " UTF8 P\r\n";
            Send(msg);
        }

        /// <summary>
        /// 멤버의 조인을 알림
        /// </summary>
        public void SendJOIN()
        {
            System.Threading.Thread.Sleep(200);
            // Uses the same field layout as ENTR without ress: "JOIN trid id nick name\r\n".
            string msg = "JOIN " + trid++ + " " + User.LoginUser.id + " ";
            msg += User.LoginUser.nick.Replace(" ", "%20") + " ";
            msg += User.LoginUser.name.Replace(" ", "%20") + "\r\n";
            Send(msg);
        }


        /// <summary>
        /// 운영체제 기본인코딩 → utf8
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string Default2UTF(string str)
        {
            byte[] Default = Encoding.Default.GetBytes(str);
            return Encoding.UTF8.GetString(Default, 0, Default.Length);
        }
        #endregion

        #region 기타
        /// <summary>
        /// 문자열을 소켓으로 전송
        /// </summary>
        /// <param name="str"></param>
        public void Send(string str)
        {
            // A null string, or a socket already cleared by Dispose, makes this return without
            // sending or reporting anything.
            if (str == null)
                return;

            try
            {
                if (socket == null)
                    return;
                // Encodes as UTF-8, the same encoding the receive thread decodes and that SendENTR
                // announces.
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                // A send failure is shown in the chat window, unless the chat is being closed.
                socket.Send(bytes);
            }
            catch (Exception e)
            {
                if (!bDisposing)
                    listener.NetworkEvent("ERROR", "CHAT\r\n" + e.Message, null);
            }
        }

        #endregion

        #region 네트워크 통신
        /// <summary>
        /// 파일 보내기시 사용하는 메서드
        /// </summary>
        public void SendFILE(string filename)
        {
            SendFile sendFile = new SendFile(filename, this.friend);
            // The request line takes the next transaction number like every other outgoing
            // command.
            Send(sendFile.GetRequestCommand(trid++));
        }

        /// <summary>
        /// 소켓을 통해 도착하는 메시지를 처리하는 Thread
        /// </summary>
        private void ChatReceiveThread()
        {
            byte[] buf = new byte[4096];
            // The decoder keeps a character split across reads, and str the text after the last '\n'.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            // Sized with GetMaxCharCount for the whole buffer, so one read's characters always
            // fit.
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buf.Length)];
            string str = "";

            Queue<string> queue = new Queue<string>();

            try
            {
                while (true)
                {
                    // Receive blocks until data arrives. A return of 0 means the peer closed the
                    // connection, which ends the loop and reaches the finally block.
                    int nRead = this.socket.Receive(buf);

                    if (nRead == 0)
                        break;

                    // A multi-byte character split across two reads yields no char from the first
                    // read; it appears only after the second read.
                    str += new string(chars, 0, decoder.GetChars(buf, 0, nRead, chars, 0));

                    while (true)
                    {
                        // With str "A\r\nB", "A" is queued and "B" stays in str until its '\n'
                        // arrives.
                        int pos = str.IndexOf('\n');
                        if (pos == -1)
                            break;

                        // Lines end in "\r\n" or "\n"; the '\r' is dropped.
                        string thisStr = str.Substring(0, pos).TrimEnd('\r');
                        str = str.Substring(pos + 1);

                        queue.Enqueue(thisStr);
                    }

                    while (queue.Count != 0)
                    {
                        string line = queue.Dequeue();

                        // Empty lines, such as a bare "\r\n", are skipped.
                        if (line == null || line == "")
                            continue;


                        // ENTR - 잘못된 요청일 때
                        if (line.StartsWith("270"))
                        {
                            
                            listener.NetworkEvent("ERROR", "ENTR\r\n대화서버에 접속하지 못했습니다. 다시 시도하세요", null);
                        }

                        // SESSION_TOO_OLD
                        else if (line.StartsWith("280")) // JOIN 시간이 지나 다시 초대인경우
                        {
                            // Re-invites the same friend with the stored server address and ress.
                            MainForm.main.network.SendINVT(this.friend,ip,port,ress);
                        }

                        // BYE
                        else if (line.StartsWith("201"))
                        {
                            // 채팅방 종료
                            bQuit = true;
                        }

                        // ENTR
                        else if (line.StartsWith("ENTR"))
                        {
                            // The server's ENTR reply needs no action.
                            continue;
                        }

                        // JOIN
                        else if (line.StartsWith("JOIN"))
                        {
                            // Uses space-split positions 2 to 4, the order in which SendJOIN
                            // writes id, nick and name.
                            string[] token = line.Split(' ');
                            string[] nParams = new string[3];
                            nParams[0] = token[2];
                            nParams[1] = token[3];
                            nParams[2] = token[4];

                            listener.NetworkEvent("JOIN", nParams, null);
                            // A join ends the quit state, and any message kept by SendChat is sent
                            // once more.
                            this.bQuit = false;

                            // 채팅창 종료 후 치면 다시 보낸다.
                            if (this.ReSendChat != null && this.ReSendChat != "")
                            {
                                Send(this.ReSendChat);
                                this.ReSendChat = "";
                            }
                        }

                        // USER
                        else if (line.StartsWith("USER"))
                        {
                            string[] token = line.Split(' ');
                            string[] nParams = new string[3];
                            // USER lines carry the three forwarded fields at positions 4 to 6.
                            nParams[0] = token[4];
                            nParams[1] = token[5];
                            nParams[2] = token[6];

                            listener.NetworkEvent("USER", nParams, null);
                            this.bQuit = false;
                        }

                        // MESG
                        else if (line.StartsWith("MESG"))
                        {
                            string[] token = line.Split(' ');

                            // A two-token MESG reaches the listener with null data. Among longer
                            // MESG lines, only the MSG type is forwarded, and other types such as
                            // TYPING are ignored.
                            if (token.Length == 2)
                            {
                                // MESG 119 ERR 501 "Type Not Understood in Current State"
                                // message/wpending 상태가 아니면 message 못보냄..
                                listener.NetworkEvent("MESG", null, null);
                            }
                            else if (token[3] == "MSG")
                            {
                                // token[4] is passed as the message text and token[2] as the third
                                // argument.
                                listener.NetworkEvent("MESG", token[4], token[2]);
                            }
                        }

                        // QUIT
                        else if (line.StartsWith("QUIT"))
                        {
                            listener.NetworkEvent("QUIT", line.Split()[2], null);

                            // The third token is the id of the user who left. The chat counts as
                            // quit when that is the friend, or when the chat form has no one left
                            // in chattingList.
                            if (line.Split()[2] == friend.id || friend.chatForm.chattingList.Count == 0)
                                bQuit = true;
                        }

                        // WHSP - 파일 보내기...
                        else if (line.StartsWith("WHSP"))
                        {
                            string[] token = line.Split(' ');

                            // A two-token WHSP has no type field, so it is skipped.
                            if (token.Length == 2)
                                continue;

                            if (token[3] == "FILE")
                            {
                                if (token[4].StartsWith("REQUEST"))
                                {
                                    // The fields are split on '|'. The id is the text after the
                                    // last "%09" in field 0, field 1 is the size, and field 2 is
                                    // the cookie. For example, "X%09name" gives idIdx 1 and id
                                    // "name".
                                    string[] nparams = token[4].Split('|');

                                    int idIdx = nparams[0].LastIndexOf("%09");  // hex-tab
                                    string id = nparams[0].Substring(idIdx + 3);
                                    int size = int.Parse(nparams[1]);
                                    string sscookie = nparams[2];

                                    ReceiveFile receiveFile = new ReceiveFile(id, this.friend);
                                    receiveFile.SetFileSize(size);
                                    receiveFile.SetSSCookie(sscookie);
                                    receiveFile.NetworkEvent("REQUEST", null, null);
                                }
                                else if (token[4].StartsWith("NACK"))
                                {
                                    string[] nparams = token[4].Split('|');
                                    string sscookie = nparams[2];
                                    // A NACK cookie is looked up as a SendFile; an unknown cookie
                                    // or a receive is passed over.
                                    SendFile sendFile = FileTransferManager.Instance.GetFileBySSCookie(sscookie) as SendFile;
                                    if (sendFile != null)
                                        sendFile.NetworkEvent("NACK", null, null);
                                }
                                else if (token[4].StartsWith("CANCEL"))
                                {
                                    // The text after the last "%09" is used as the cookie for the
                                    // lookup.
                                    int idIdx = token[4].LastIndexOf("%09");  // hex-tab
                                    string id = token[4].Substring(idIdx + 3);
                                    TransferFile file = FileTransferManager.Instance.GetFileBySSCookie(id);

                                    // The cancel id is the cookie. Anything not a SendFile is cast
                                    // to ReceiveFile; an unknown cookie is passed over.
                                    if (file is SendFile)
                                    {
                                        SendFile sendFile = (SendFile)file;
                                        sendFile.NetworkEvent("CANCEL", null, null);
                                    }
                                    else if (file != null)
                                    {
                                        ReceiveFile receiveFile = (ReceiveFile)file;
                                        receiveFile.NetworkEvent("CANCEL", null, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // When Dispose closes the socket, Receive throws here; bDisposing keeps that
                // expected exception from being reported as an error.
                if (!bDisposing)
                {
                    this.listener.NetworkEvent("ERROR", "CHAT\r\n" + e.Message, null);
                }
            }
            finally
            {
                // The socket may already have been closed by Dispose. Dispose also sets the field
                // to null, and this check covers that case.
                if (socket != null)
                {
                    socket.Close();
                }
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Set once by Dispose and never cleared. Both Send and the receive thread read it to
        /// decide whether to report failures.
        /// </summary>
        private bool bDisposing;
        /// <summary>
        /// 대화소켓 초기화
        /// </summary>
        public void Dispose()
        {
            // Must be set before the socket is closed, so the failures that follow are not
            // reported to the chat form.
            bDisposing = true;

            try
            {
                if (this.socket != null)
                {
                    this.socket.Close();
                }
                // Clearing the field makes any later Send return early.
                this.socket = null;

                // 채팅 소켓 Thread 제거
                if (this.receiveThread != null)
                {
                    // The thread is aborted after the socket is closed. Any exception from either
                    // step is swallowed by the empty catch below.
                    this.receiveThread.Abort();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
	}
}
