/*
 * Tests login and presence from alice's client: the friend tree and icons after login, offline
 * login, a wrong password, friends coming and going, status changes, logout, a login elsewhere and
 * the service stopping. bob is a raw user, so his status is sent as ONST lines and what alice
 * announces is read back as NTFY on his dispatch connection.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZaldeNex.Tests
{
	public class LoginTests : ClientTest
	{
		TreeView Tree
		{
			get { return Ui.F<TreeView>(main, "friendListView"); }
		}

		[Fact]
		public void LoginShowsFriendTreeWithGroupCountsAndStatusIcons()
		{
			// bob is online before alice logs in, so the first group shows one of two friends
			// online.
			Raw("bob");
			Login("alice", "alice123");
			Ui.Run(delegate()
			{
				Assert.Contains(Ui.F<Panel>(main, "friendPanel"), main.Controls.Cast<Control>());
				Assert.Equal(new[] { "친구 (1/2)", "회사 (0/1)" }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
				// Icon 0 means online and icon 3 offline, as bob and carol show.
				Assert.Equal(0, Friend.GetFriendByID("bob@example.com").node.ImageIndex);
				Assert.Equal(3, Friend.GetFriendByID("carol@example.com").node.ImageIndex);
				Assert.Equal("민지", Ui.F<Label>(main, "nickLabel").Text);
				Assert.False(Ui.F<Panel>(main.loginPanel, "progressPanel").Visible);
			});
			Assert.Contains("login.wav", Sounds());
		}

		[Fact]
		public void OfflineLoginShowsSelfOfflineAndFriendsSeeNothing()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123", true);
			Ui.Run(() => Assert.True(Ui.F<MenuItem>(main, "statusXmenu").Checked));
			// Friends see an offline login as status F.
			bob.dispatch.Expect("NTFY", "alice@example.com F");
		}

		[Fact]
		public void WrongPasswordShowsErrorAndKeepsLoginScreen()
		{
			// Posted because the failed login opens a modal message box that would block Run.
			Ui.Post(() => Login("alice", "wrong"));
			Assert.Contains("로그인 실패", Ui.CloseMessageBox());
			Ui.Run(() => Assert.Contains(main.loginPanel, main.Controls.Cast<Control>()));
		}

		[Fact]
		public void FriendLoginStatusAndLeavingUpdateTheTree()
		{
			Login("alice", "alice123");
			RawUser bob = Raw("bob");
			Ui.WaitUntil(() => Tree.Nodes[0].Text == "친구 (1/2)");
			Assert.Contains("buddy_login.wav", Sounds());
			// Status A is shown with icon 2.
			bob.dispatch.Send("ONST 4 A 0\r\n");
			Ui.WaitUntil(() => Friend.GetFriendByID("bob@example.com").node.ImageIndex == 2);
			// Closing bob's sockets must count him out of the group and show the offline icon.
			bob.Dispose();
			Ui.WaitUntil(() => Tree.Nodes[0].Text == "친구 (0/2)" && Friend.GetFriendByID("bob@example.com").node.ImageIndex == 3);
		}

		[Fact]
		public void StatusMenuSendsStatusAndEchoChecksIt()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			Ui.Run(() => Ui.Click(main, "statusMmenu"));
			Ui.WaitUntil(() => Ui.F<MenuItem>(main, "statusMmenu").Checked && !Ui.F<MenuItem>(main, "statusOmenu").Checked);
			bob.dispatch.Expect("NTFY", "alice@example.com M");
		}

		[Fact]
		public void LogoutShowsLoginScreenAndFriendsSeeOffline()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			Ui.Run(() => Ui.Click(main, "logoutMenu"));
			Ui.Run(() => Assert.Contains(main.loginPanel, main.Controls.Cast<Control>()));
			bob.dispatch.Expect("NTFY", "alice@example.com F");
		}

		[Fact]
		public void LoginElsewhereLogsOutWithMessage()
		{
			Login("alice", "alice123");
			// A second login as alice from another connection logs this client out with a message.
			Raw("alice");
			Assert.Equal("다른 곳에서 로그인 하셨습니다.", Ui.CloseMessageBox());
			Ui.Run(() => Assert.Contains(main.loginPanel, main.Controls.Cast<Control>()));
		}

		[Fact]
		public void ServiceStopLogsOutWithMessageAndEndsThreads()
		{
			Login("alice", "alice123");
			NetworkHandle network = main.network;
			service.Stop();
			Assert.Equal("네트워크 연결이 해제되었거나 에러가 발생하였습니다.", Ui.CloseMessageBox());
			Ui.Run(() => Assert.Contains(main.loginPanel, main.Controls.Cast<Control>()));
			// The network threads get time to end after the logout before they are checked.
			Thread.Sleep(200);
			Assert.False(Ui.F<Thread>(network, "receiveThread").IsAlive);
			Assert.False(Ui.F<Thread>(network, "processThread").IsAlive);
		}
	}
}
