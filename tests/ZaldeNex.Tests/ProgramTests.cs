/*
 * Checks the start screen's menu, and that exit closes every form and lets the network's receive
 * thread end.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZaldeNex.Tests
{
	public class ProgramTests : ClientTest
	{
		[Fact]
		public void StartShowsLoginPanelWithLoginAndExitMenu()
		{
			Ui.Run(delegate()
			{
				Assert.Contains(main.loginPanel, main.Controls.Cast<Control>());
				Menu.MenuItemCollection items = main.Menu.MenuItems;
				Assert.Equal(new[] { "로그인", "종료" }, new[] { items[0].Text, items[1].Text });
			});
		}

		[Fact]
		public void ExitMenuClosesEverythingAndEndsTheNetwork()
		{
			Login("alice", "alice123");
			NetworkHandle network = main.network;
			// Posted because exit ends the UI loop, which the harness then starts again.
			Ui.Post(() => Ui.Click(main, "exitMenu"));
			Ui.WaitUntil(() => main.IsDisposed && Application.OpenForms.Count == 0);
			Assert.True(Ui.F<System.Threading.Thread>(network, "receiveThread").Join(10000));
		}
	}
}
