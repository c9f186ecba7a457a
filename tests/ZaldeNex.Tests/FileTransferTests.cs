/*
 * Tests file transfer end to end, with alice in the UI and bob as a raw protocol user on his
 * dispatch and chat connections. The test also opens a relay connection to the address the client
 * names. Receive tests run StartChat and then ReceiveUntilStart, which walks through the offer,
 * the accept, the REQC exchange and the FRIN/INFO handshake until the client sends START. SendData
 * then streams framed blocks over the relay. Progress and outcome are read from the first row of
 * the transfer list or the first TransferFile, so a test indexes further only when it starts two
 * transfers. Dispose closes the relay before the base teardown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZaldeNex.Tests
{
	public class FileTransferTests : ClientTest
	{
		RawUser bob;
		Conn relay;
		/// <summary>
		/// 300000 bytes of the pattern i*7 truncated to a byte, so a block sent out of order or
		/// twice fails the byte-for-byte comparison.
		/// </summary>
		byte[] data = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();

		void StartChat()
		{
			// bob logs in before alice, so he is already online when her friend list arrives.
			bob = Raw("bob");
			Login("alice", "alice123");
			Select("bob");
			Ui.Run(() => Ui.Click(main, "chatMenu"));
			// The invitation arrives as bob's CTOC payload; split on spaces, elements 2, 3 and 4
			// are the chat server address, port and cookie that EnterChat needs.
			string[] invt = bob.dispatch.Expect("CTOC 0 alice@example.com", "INVT").Text.Split(' ');
			bob.EnterChat(invt[2], invt[3], invt[4]);
			// The chat's member list reaching one means bob has joined, so WHSP lines from him
			// reach this chat.
			Ui.WaitUntil(() => Friend.GetFriendByID("bob@example.com").chatForm.chattingList.Count == 1);
		}

		TransferFile Only()
		{
			// Polls until the manager lists a transfer and returns the first one.
			return Ui.WaitFor(() => main.fileTransferManager.fileList.FirstOrDefault());
		}

		string StatusText()
		{
			ListView list = Ui.F<ListView>(main.fileTransferForm, "fileListView");
			// The third column of the first row holds the status text; it returns an empty string
			// while no row exists.
			return Ui.Run(() => (list.Items.Count == 0) ? "" : list.Items[0].SubItems[2].Text);
		}

		/// <summary>bob offers a file; alice accepts; bob answers on the relay up to START.</summary>
		void ReceiveUntilStart()
		{
			StartChat();
			// The offer is a WHSP whose escaped fields carry name, size and cookie 777 separated
			// by '|'; the relay later has to see that cookie in FILE 0 ACCEPT.
			bob.chat.Send("WHSP 7 alice@example.com FILE REQUEST%091%09my%20photo.bin|" + data.Length + "|777\r\n");
			Ui.OpenForm("FileTransferForm");
			Ui.WaitUntil(() => StatusText() == "받기 / 거절을 선택하세요");
			Ui.Run(() => Ui.Click(main.fileTransferForm, "acceptMenu"));
			Assert.StartsWith("REQC NEW ", bob.dispatch.Expect("CTOC 0 alice@example.com", "REQC NEW").Text);
			bob.Ctoc("alice@example.com", "REQC RES 127.0.0.1:1234 555\r\n");
			// Splitting "REQC FR ip:port 555 key" on space and colon gives the relay IP at 2, the
			// port at 3 and the key at 5; Trim drops the payload's line end first.
			string[] fr = bob.dispatch.Expect("CTOC 0 alice@example.com", "REQC FR").Text.Trim().Split(' ', ':');
			relay = new Conn(fr[2], int.Parse(fr[3]));
			relay.Send("FRIN 0 bob@example.com " + fr[5] + "\r\n");
			relay.Expect("FILE 0 ACCEPT 777");
			// A line in two reads, the first with no line end.
			relay.Send("FILE 0 INFO FILE");
			// The pause lets the client read the first half alone, so it must join both reads into
			// one INFO line before it answers START.
			Thread.Sleep(100);
			relay.Send("NAME " + data.Length + " CHAT 0\r\n");
			relay.Expect("FILE 1 START");
		}

		void SendData(int count)
		{
			// Blocks are 4096 bytes with a running index; 300000 bytes make 73 full blocks and a
			// last one of 992 bytes (300000 - 73*4096).
			for (int i = 0, index = 0; i < count; i += 4096, index++)
			{
				int n = Math.Min(4096, count - i);
				// Header and payload go out in one send, with the byte count in the header ahead
				// of the bytes it describes.
				relay.socket.Send(Encoding.UTF8.GetBytes("FILE " + index + " DATA " + n + "\r\n").Concat(data.Skip(i).Take(n)).ToArray());
			}
		}

		[Fact]
		public void ReceivedFileLandsWholeInDown()
		{
			string path = Path.Combine(Dir, "down", "my photo.bin");
			// A file left from an earlier run could otherwise pass the content check without this
			// transfer.
			File.Delete(path);
			ReceiveUntilStart();
			SendData(data.Length);
			// END comes from the client once all bytes are in; the status and the file on disk are
			// checked only after that.
			relay.Expect("FILE 2 END");
			Ui.WaitUntil(() => StatusText() == "받기 완료");
			Assert.Equal(data, File.ReadAllBytes(path));
			Assert.Contains("trans_comp.wav", Sounds());
		}

		[Fact]
		public void SentFileArrivesWholeThroughTheRelay()
		{
			StartChat();
			string path = Path.Combine(Dir, "send test.bin");
			File.WriteAllBytes(path, data);
			// SendFILE runs on the UI thread because it works through the chat form.
			Ui.Run(() => Friend.GetFriendByID("bob@example.com").chatForm.network.SendFILE(path));
			// The third '|' field of the REQUEST is the cookie the relay must echo in ACCEPT.
			string cookie = bob.chat.Expect("WHSP", "FILE REQUEST%091%09send%20test.bin|300000|").Line.Split('|')[2];
			bob.Ctoc("alice@example.com", "REQC NEW 127.0.0.1:1234 555\r\n");
			Assert.Contains(" 555", bob.dispatch.Expect("CTOC 0 alice@example.com", "REQC RES").Text);
			bob.dispatch.Send("REFR 8 alice@example.com\r\n");
			// bob's REFR reply names the relay IP, port and key at positions 2 to 4.
			string[] refr = bob.dispatch.Expect("REFR").Line.Split(' ');
			relay = new Conn(refr[2], int.Parse(refr[3]));
			relay.Send("FRIN 0 bob@example.com " + refr[4] + "\r\n");
			relay.Expect("FRIN");
			// REQC FR with the same relay and key makes the client connect and send ATHC.
			bob.Ctoc("alice@example.com", "REQC FR " + refr[2] + ":" + refr[3] + " 555 " + refr[4] + "\r\n");
			relay.Expect("ATHC");
			// The ATHC reply and the first half of ACCEPT share one send, and the rest follows
			// after a pause, so the client must split one read and rejoin another.
			relay.Send("ATHC 0 100 0\r\nFILE 0 ACC");
			Thread.Sleep(100);
			relay.Send("EPT " + cookie + " 0\r\n");
			relay.Expect("FILE 0 INFO FILENAME 300000");
			relay.Send("FILE 1 START 0 0\r\n");
			byte[] received = new byte[0];
			// Blocks are appended in arrival order until the byte count reaches the file's length.
			while (received.Length < data.Length)
				received = received.Concat(relay.Expect("FILE", "DATA").Data).ToArray();
			Assert.Equal(data, received);
			relay.Send("FILE 2 END N 0\r\n");
			Ui.WaitUntil(() => Only().status == FileStatus.SEND_SUCCESS);
		}

		[Fact]
		public void ConnectionLostMidBlockFailsTheReceive()
		{
			string path = Path.Combine(Dir, "down", "my photo.bin");
			ReceiveUntilStart();
			SendData(4096);
			// The second block's header promises 4096 bytes, but only five arrive before the
			// socket closes, so the receive must end as failed.
			relay.Send("FILE 1 DATA 4096\r\nshort");
			Thread.Sleep(100);
			relay.Dispose();
			Ui.WaitUntil(() => StatusText() == "받기 실패");
			// Only the complete first block is on disk; the partial one is not written.
			Assert.Equal(4096, new FileInfo(path).Length);
		}

		[Fact]
		public void RejectReachesTheOtherSide()
		{
			StartChat();
			bob.chat.Send("WHSP 7 alice@example.com FILE REQUEST%091%09a.txt|10|888\r\n");
			Ui.WaitUntil(() => StatusText() == "받기 / 거절을 선택하세요");
			Ui.Run(() => Ui.Click(main.fileTransferForm, "rejectMenu"));
			bob.chat.Expect("WHSP", "alice@example.com FILE NACK%091%09a.txt|10|888");
			Assert.Equal("받기를 거절하였습니다", StatusText());

			string path = Path.Combine(Dir, "b.txt");
			File.WriteAllText(path, "0123456789");
			Ui.Run(() => Friend.GetFriendByID("bob@example.com").chatForm.network.SendFILE(path));
			string cookie = bob.chat.Expect("WHSP", "REQUEST").Line.Split('|')[2];
			bob.chat.Send("WHSP 8 alice@example.com FILE NACK%091%09b.txt|10|" + cookie + "\r\n");
			// The rejected receive stays at index 0, so the sent file is the second entry.
			Ui.WaitUntil(() => main.fileTransferManager.fileList[1].status == FileStatus.SEND_FRIEND_REJECT);
		}

		[Fact]
		public void CancelReachesTheOtherSideEitherWay()
		{
			ReceiveUntilStart();
			SendData(8192);
			// Waiting for two blocks of progress makes the cancel arrive in the middle of the
			// transfer.
			Ui.WaitUntil(() => Only().GetProgressSize() == 8192);
			bob.dispatch.Send("WHSP 0 alice@example.com FILE CANCEL%091%09777\r\n");
			Ui.WaitUntil(() => StatusText() == "상대방이 취소하였습니다");

			Ui.Run(delegate()
			{
				// Status is set back to receiving so the cancel menu acts as on a running
				// transfer; its CANCEL with cookie 777 must reach bob's chat connection.
				Only().status = FileStatus.RECEIVE_RECEIVING;
				Ui.Click(main.fileTransferForm, "cancelMenu");
			});
			bob.chat.Expect("WHSP", "alice@example.com FILE CANCEL%091%09777");
			Assert.Equal("받기를 취소하였습니다", StatusText());
		}

		[Fact]
		public void BlocksMovedWhileARefreshWaitsQueueNoOther()
		{
			Login("alice", "alice123");
			// A receive entry with no chat behind it, used only to take progress events.
			TransferFile file = Ui.Run<TransferFile>(() => new ReceiveFile("a.bin", Friend.GetFriendByID("bob@example.com")));
			ListView list = Ui.F<ListView>(main.fileTransferForm, "fileListView");
			int refreshes = 0;
			Ui.Run(() => list.ItemSelectionChanged += (sender, e) => refreshes += e.IsSelected ? 1 : 0);
			ManualResetEvent busy = new ManualResetEvent(false);
			// Blocks the UI thread so all thousand ING events queue behind it; once it is released
			// they must cause one selection refresh, not one per event.
			Ui.Post(() => busy.WaitOne(10000));
			for (int i = 0; i < 1000; i++)
				file.NetworkEvent("ING", null, null);
			busy.Set();
			// Run queues behind the posted work, so the count is read after the refreshes have
			// run.
			Ui.Run(() => Assert.Equal(1, refreshes));
		}

		[Fact]
		public void EveryStatusHasItsOwnText()
		{
			string[] texts = Enum.GetValues(typeof(FileStatus)).Cast<FileStatus>().Select(FileTransferForm.GetStatusString).ToArray();
			// The first eight statuses and the rest are checked separately, so a text may repeat
			// between the two groups but not within one.
			Assert.Equal(8, texts.Take(8).Distinct().Count());
			Assert.Equal(8, texts.Skip(8).Distinct().Count());
		}

		public override void Dispose()
		{
			if (relay != null)
				relay.Dispose();
			base.Dispose();
		}
	}
}
