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
	}
}
