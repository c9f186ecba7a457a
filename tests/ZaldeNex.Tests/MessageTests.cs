/*
 * Tests memos between alice's client and bob as a raw user: sending, including the empty-text
 * check, receiving with a window and a sound, replying, delivery of a memo held while alice is
 * offline, and no sound when sound is off.
 */
using System.Windows.Forms;
using Xunit;

namespace ZaldeNex.Tests
{
	public class MessageTests : ClientTest
	{
		internal static string Memo(string from, string text)
		{
			// Builds a memo in the form the client parses: header lines, a blank line, then the
			// text with one space appended. The length counts the text's UTF-8 bytes plus that
			// space.
			return "IMSG\r\ndate:20261214193000\r\nfrom:" + from + "\r\nlength:" + (System.Text.Encoding.UTF8.GetByteCount(text) + 1) + "\r\n\r\n" + text + " ";
		}

		[Fact]
		public void MemoEmptyIsRefusedAndSentMemoReachesFriend()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			Select("bob");
			Ui.Post(() => Ui.Click(main, "memoMenu"));
			Form form = Ui.OpenForm("MemoSendForm");
			Ui.Post(() => Ui.Click(form, "sendMenu"));
			Assert.Equal("내용이 없습니다.", Ui.CloseMessageBox());
			Ui.Run(delegate()
			{
				Ui.F<TextBox>(form, "sendTextBox").Text = "내일 봐요\r\n둘째 줄";
				Ui.Click(form, "sendMenu");
			});
			Msg memo = bob.dispatch.Expect("CTOC 0 alice@example.com N");
			Assert.Contains("from:alice@example.com", memo.Text);
			// The text box's CRLF is sent as a single LF, and the memo ends with the trailing
			// space.
			Assert.EndsWith("\r\n\r\n내일 봐요\n둘째 줄 ", memo.Text);
		}

		[Fact]
		public void ReceivedMemoOpensWindowWithSoundAndReplyReachesSender()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			bob.Ctoc("alice@example.com", Memo("bob@example.com", "안녕 앨리스"));
			Form form = Ui.OpenForm("MemoReceiveForm");
			Assert.Contains("안녕 앨리스", Ui.Run(() => Ui.F<TextBox>(form, "memoTextBox").Text));
			Assert.Contains("recv_memo.wav", Sounds());
			Ui.Post(() => Ui.Click(form, "replyMenu"));
			Form reply = Ui.OpenForm("MemoSendForm");
			Ui.Run(delegate()
			{
				// The reply form is addressed to the memo's sender, shown by name.
				Assert.Equal("수신 : 이준호", Ui.F<Label>(reply, "friendLabel").Text);
				Ui.F<TextBox>(reply, "sendTextBox").Text = "답장";
				Ui.Click(reply, "sendMenu");
			});
			Assert.EndsWith("답장 ", bob.dispatch.Expect("CTOC 0 alice@example.com N").Text);
		}

		[Fact]
		public void MemoHeldForOfflineUserArrivesAtLogin()
		{
			RawUser bob = Raw("bob");
			// Sent while alice is offline, so the service holds the memo and delivers it at login.
			bob.Ctoc("alice@example.com", Memo("bob@example.com", "나중에 읽어"));
			Login("alice", "alice123");
			Form form = Ui.OpenForm("MemoReceiveForm");
			Assert.Contains("나중에 읽어", Ui.Run(() => Ui.F<TextBox>(form, "memoTextBox").Text));
		}

		[Fact]
		public void SoundOffPlaysNothing()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			Ui.Run(() => main.soundPlay = false);
			// The length of the shared sound log before the memo, which must not grow.
			int before = Sounds().Length;
			bob.Ctoc("alice@example.com", Memo("bob@example.com", "조용히"));
			Ui.OpenForm("MemoReceiveForm");
			Assert.Equal(before, Sounds().Length);
		}
	}
}
