/*
 * Tests the client's chat window end to end. The client logs in through the ClientTest helpers,
 * and RawUser connections play the friend by sending and expecting raw protocol lines on their
 * dispatch and chat connections. StartChat opens a chat from the client and returns once the
 * friend appears in the window's chattingList. Say and Lines type into the window and read it
 * back, and each test checks one rule of the chat on both the window and the wire.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZaldeNex.Tests
{
	public class ChatTests : ClientTest
	{
		/// <summary>alice asks bob; bob enters the session the INVT names.</summary>
		ChatForm StartChat(RawUser bob)
		{
			Select("bob");
			Ui.Run(() => Ui.Click(main, "chatMenu"));
			string[] invt = bob.dispatch.Expect("CTOC 0 alice@example.com", "INVT").Text.Split(' ');
			bob.EnterChat(invt[2], invt[3], invt[4]);
			ChatForm chat = (ChatForm)Ui.OpenForm("ChatForm");
			Ui.WaitUntil(() => chat.chattingList.Contains("bob@example.com"));
			return chat;
		}

		static void Say(ChatForm chat, string text)
		{
			// The text and the send click happen in one Ui.Run call, so the send reads the text
			// just set.
			Ui.Run(delegate()
			{
				Ui.F<TextBox>(chat, "inputTextBox").Text = text;
				Ui.Click(chat, "sendMenu");
			});
		}

		static string Lines(ChatForm chat)
		{
			return Ui.Run(() => Ui.F<TextBox>(chat, "chatTextBox").Text);
		}

		[Fact]
		public void ChatMessagesWithSpacesGoBothWays()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			ChatForm chat = StartChat(bob);
			Say(chat, "안녕 하세요 100%");
			bob.chat.Expect("MESG", "alice@example.com MSG 안녕%20하세요%20100%25");
			bob.chat.Send("MESG 3 MSG 반가워요%20밥\r\n");
			Ui.WaitUntil(() => Lines(chat).Contains("이준호 : 반가워요 밥"));
			Ui.Run(() => Assert.Equal("이준호 (온라인)", chat.Text));
			bob.dispatch.Send("ONST 4 B 0\r\n");
			Ui.WaitUntil(() => chat.Text == "이준호 (다른 용무중)");
		}

		[Fact]
		public void FriendLeavingIsShownAndNextMessageReinvites()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			ChatForm chat = StartChat(bob);
			bob.chat.Dispose();
			Ui.WaitUntil(() => Lines(chat).Contains("이준호님이 대화창을 닫았습니다."));
			Say(chat, "돌아와");
			string[] invt = bob.dispatch.Expect("CTOC 0 alice@example.com", "INVT").Text.Split(' ');
			bob.EnterChat(invt[2], invt[3], invt[4]);
			bob.chat.Expect("MESG", "MSG 돌아와");
		}

		[Fact]
		public void InviteOpensChatWindowWithSoundAndJoins()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			bob.dispatch.Send("RESS 5\r\n");
			string[] ress = bob.dispatch.Expect("RESS").Line.Split(' ');
			bob.chat = new Conn(ress[2], int.Parse(ress[3]));
			// The RESS cookie goes in the fifth field of ENTR, which is where the service looks
			// the session up.
			bob.chat.Send("ENTR 1 bob@example.com 준호 이준호 " + ress[4] + " UTF8 P\r\n");
			bob.chat.Expect("ENTR");
			bob.Ctoc("alice@example.com", "INVT bob@example.com " + ress[2] + " " + ress[3] + " " + ress[4]);
			ChatForm chat = (ChatForm)Ui.OpenForm("ChatForm");
			bob.chat.Expect("JOIN", "alice@example.com");
			Assert.Contains("recv_chat.wav", Sounds());
			Ui.WaitUntil(() => chat.chattingList.Contains("bob@example.com"));
		}

		[Fact]
		public void ChatLinesSplitAcrossReadsArriveWhole()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			bob.Ctoc("alice@example.com", "INVT bob@example.com " + IPAddress.Loopback + " " + ((IPEndPoint)server.LocalEndpoint).Port + " x");
			Socket peer = server.AcceptSocket();
			ChatForm chat = (ChatForm)Ui.OpenForm("ChatForm");
			// One line in three reads: cut inside "또" and between CR and LF.
			byte[] line = Encoding.UTF8.GetBytes("MESG 4 bob@example.com MSG 또%20봐요\r\nMESG 5 bob@example.com MSG 끝\r\n");
			int cr = Array.IndexOf(line, (byte)'\r');
			foreach (int[] part in new[] { new[] { 0, 28 }, new[] { 28, cr + 1 }, new[] { cr + 1, line.Length } })
			{
				peer.Send(line, part[0], part[1] - part[0], SocketFlags.None);
				// The pause gives each part a chance to arrive as its own read.
				Thread.Sleep(100);
			}
			Ui.WaitUntil(() => Lines(chat).Contains("이준호 : 또 봐요") && Lines(chat).Contains("이준호 : 끝"));
			peer.Close();
			server.Stop();
		}

		[Fact]
		public void InviteFromSomeoneNotInTheListIsPassedOver()
		{
			RawUser carol = Raw("carol");
			RawUser bob = Raw("bob");
			Login("dave", "dave123");
			int before = Sounds().Length;
			carol.Ctoc("dave@example.com", "INVT carol@example.com 127.0.0.1 1 x");
			bob.Ctoc("dave@example.com", MessageTests.Memo("bob@example.com", "안녕"));
			Ui.OpenForm("MemoReceiveForm");
			Assert.DoesNotContain("recv_chat.wav", Sounds().Substring(before));
			Ui.Run(() => Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is ChatForm));
		}

		[Fact]
		public void ChatNeedsOnlineFriendAndOnlineSelf()
		{
			Login("alice", "alice123");
			Select("carol");
			Ui.Post(() => Ui.Click(main, "chatMenu"));
			Assert.Equal("온라인 사용자에게 신청하세요", Ui.CloseMessageBox());
			Ui.Run(() => Ui.Click(main, "statusXmenu"));
			Ui.WaitUntil(() => User.LoginUser.status == 'X');
			Ui.Post(() => Ui.Click(main, "chatMenu"));
			Assert.Equal("현재 오프라인 표시로 로그인중입니다.", Ui.CloseMessageBox());
		}

		[Fact]
		public void ChatWindowsAreListedForSwitchingUntilClosed()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			ChatForm chat = StartChat(bob);
			MenuItem select = Ui.F<MenuItem>(main, "selectChatMenu");
			Ui.Run(delegate()
			{
				Assert.Equal("이준호", select.MenuItems[0].Text);
				select.MenuItems[0].PerformClick();
				Ui.Click(chat, "closeMenu");
				Assert.Empty(select.MenuItems);
				Assert.Empty(main.chatFriendList);
				Assert.Null(Friend.GetFriendByID("bob@example.com").chatForm);
			});
			bob.chat.Expect("QUIT", "alice@example.com");
		}

		[Fact]
		public void LogoutClosesChatWindows()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			StartChat(bob);
			Ui.Run(() => Ui.Click(main, "logoutMenu"));
			Ui.Run(() => Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is ChatForm));
			bob.chat.Expect("QUIT", "alice@example.com");
		}
	}
}
