/*
 * Tests friend-list jobs through the UI: option changes that regroup and rename the tree and are
 * kept for the next MainForm, online-only grouping, nickname changes in both directions, the
 * profile view and homepage opening. Dialogs are opened with Ui.Post because they run modal loops,
 * and then found with Ui.OpenForm.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZaldeNex.Tests
{
	public class FriendJobTests : ClientTest
	{
		TreeView Tree
		{
			// Looked up on every access, so it follows a MainForm replaced during the test.
			get { return Ui.F<TreeView>(main, "friendListView"); }
		}

		[Fact]
		public void OptionsRebuildTreeAndAreKeptForTheNextStart()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			Ui.Post(() => Ui.Click(main, "zaldenexOptionMenu"));
			Form options = Ui.OpenForm("OptionForm");
			Ui.Run(delegate()
			{
				// Index 2 in both lists selects grouping by status and a name of real name plus
				// ID, as the asserts below show.
				Ui.F<ComboBox>(options, "nameComboBox").SelectedIndex = 2;
				Ui.F<ComboBox>(options, "groupComboBox").SelectedIndex = 2;
				Ui.F<CheckBox>(options, "soundCheckBox").Checked = false;
				Ui.Click(options, "applyMenu");
			});
			Ui.WaitUntil(() => !options.Visible);
			Ui.Run(delegate()
			{
				Assert.Equal(new[] { "온라인 (1)", "휴대폰 (1)", "오프라인 (1)" }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal("이준호 bob@example.com", Tree.Nodes[0].Nodes[0].Text);
			});
			// bob switching to status A changes his icon to 2, but under this grouping he stays in
			// the first group with the same text.
			bob.dispatch.Send("ONST 4 A 0\r\n");
			Ui.WaitUntil(() => Friend.GetFriendByID("bob@example.com").node.ImageIndex == 2);
			Ui.Run(() => Assert.Equal("이준호 bob@example.com", Tree.Nodes[0].Nodes[0].Text));
			// A new MainForm reads the settings that apply saved, so the login fields and the
			// three options must come back as they were set.
			main = NewMainForm();
			Ui.Run(delegate()
			{
				Assert.Equal("alice", Ui.F<TextBox>(main.loginPanel, "idTextBox").Text);
				Assert.Equal("example.com", Ui.F<TextBox>(main.loginPanel, "domainTextBox").Text);
				Assert.Equal(2, main.howToGrouping);
				Assert.Equal(2, main.howToFriendNameShow);
				Assert.False(main.soundPlay);
			});
		}

		[Fact]
		public void OptionsCancelChangesNothing()
		{
			Login("alice", "alice123");
			Ui.Post(() => Ui.Click(main, "zaldenexOptionMenu"));
			Form options = Ui.OpenForm("OptionForm");
			Ui.Run(delegate()
			{
				Ui.F<ComboBox>(options, "groupComboBox").SelectedIndex = 1;
				Ui.Click(options, "cancelMenu");
			});
			Ui.WaitUntil(() => !options.Visible);
			Ui.Run(() => Assert.Equal(0, main.howToGrouping));
		}

		[Fact]
		public void OnlineOnlyGroupingAddsAFriendWhenItComesOnline()
		{
			Login("alice", "alice123");
			Ui.Run(delegate()
			{
				main.howToGrouping = 1;
				// MakeFriendTree is private, so it is invoked by reflection to rebuild the tree
				// under online-only grouping; with bob offline the group is empty.
				typeof(MainForm).GetMethod("MakeFriendTree", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, null);
				Assert.Empty(Tree.Nodes[0].Nodes);
			});
			// bob logging in must add him to the group without a rebuild.
			Raw("bob");
			Ui.WaitUntil(() => Tree.Nodes[0].Text == "친구 (1)" && Tree.Nodes[0].Nodes.Count == 1);
		}

		[Fact]
		public void NickChangeIsShownAndSentAndFriendsNickArrives()
		{
			RawUser bob = Raw("bob");
			Login("alice", "alice123");
			Ui.Post(() => Ui.Click(main, "changeNickMenu"));
			Form form = Ui.OpenForm("ChangeNickForm");
			Ui.Run(delegate()
			{
				Ui.F<ComboBox>(form, "sampleComboBox").SelectedIndex = 2;
				Ui.Click(form, "changeMenu");
			});
			Ui.WaitUntil(() => Ui.F<Label>(main, "nickLabel").Text == "[민지] PDA로 접속중");
			// The nickname goes out as NNIK with spaces escaped as %20; CNIK from bob arrives
			// escaped and must be stored unescaped.
			bob.dispatch.Expect("NNIK 0 alice@example.com [민지]%20PDA로%20접속중");
			bob.dispatch.Send("CNIK 5 새%20별명\r\n");
			Ui.WaitUntil(() => Friend.GetFriendByID("bob@example.com").nick == "새 별명");
		}

		[Fact]
		public void ProfileShowsSelectedFriendOrAsksForOne()
		{
			Login("alice", "alice123");
			Ui.Post(() => Ui.Click(main, "infoMenu"));
			Assert.Equal("사용자를 선택하세요.", Ui.CloseMessageBox());
			Select("dave");
			Ui.Post(() => Ui.Click(main, "infoMenu"));
			Form form = Ui.OpenForm("ProfileViewForm");
			string text = Ui.Run(() => Ui.F<TextBox>(form, "profileTextBox").Text);
			Assert.Contains("최동훈", text);
			Assert.Contains("01034567890", text);
			Assert.Contains("7654321", text);
			Ui.Run(() => Ui.Click(form, "closeMenu"));
		}

		[Fact]
		public void HomepageOpensBrowserOrSaysThereIsNone()
		{
			// The path climbs from the test output folder to a stubs folder whose browser program
			// writes its arguments to this log.
			string log = System.IO.Path.Combine(Dir, "../../../../../stubs/iexplore.log");
			System.IO.File.Delete(log);
			// The stubs folder is put first on PATH, joined with ':', so the menu starts the
			// logging browser.
			System.Environment.SetEnvironmentVariable("PATH", System.IO.Path.GetFullPath(System.IO.Path.Combine(Dir, "../../../../../stubs")) + ":" + System.Environment.GetEnvironmentVariable("PATH"));
			Login("alice", "alice123");
			Select("bob");
			Ui.Post(() => Ui.Click(main, "cyMenu"));
			// bob has no homepage data, so a message box answers instead of a browser.
			Assert.Equal("싸이월드 정보가 없습니다.", Ui.CloseMessageBox());
			Select("dave");
			Ui.Run(() => Ui.Click(main, "cyMenu"));
			// dave's homepage ID must reach the browser's command line.
			Ui.WaitUntil(() => System.IO.File.Exists(log) && System.IO.File.ReadAllText(log).Contains("hpid=7654321"));
		}
	}
}
