/*
 * Tests SMS sending through the form. A default proxy routes web requests to the service's web
 * port, so checking the free count and sending both reach the service. alice has free messages and
 * carol has none.
 */
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace ZaldeNex.Tests
{
	public class SmsTests : ClientTest
	{
		/// <summary>Logs in as id and opens the SMS window for bob, the web pages reached through the stand-in.</summary>
		Form OpenSms(string id)
		{
			// A process-wide setting that stays in place after the test.
			WebRequest.DefaultWebProxy = new WebProxy("http://" + IPAddress.Loopback + ":" + service.WebPort);
			Login(id, id + "123");
			Select("bob");
			Ui.Post(() => Ui.Click(main, "smsMenu"));
			return Ui.OpenForm("SMSSendForm");
		}

		[Fact]
		public void SmsChecksCountNumberAndTextThenSends()
		{
			Form form = OpenSms("alice");
			Ui.Post(() => Ui.Click(form, "sendMenu"));
			Assert.Equal("먼저 무료문자를 확인하세요.", Ui.CloseMessageBox());
			Ui.Run(delegate()
			{
				Ui.F<Button>(form, "freeCntButton").PerformClick();
				Assert.Equal("3 건", Ui.F<Label>(form, "remainLabel").Text);
				Ui.F<TextBox>(form, "toTextBox").Text = "010123";
			});
			Ui.Post(() => Ui.Click(form, "sendMenu"));
			Assert.Equal("수신번호가 잘못되었습니다.", Ui.CloseMessageBox());
			Ui.Run(() => Ui.F<TextBox>(form, "toTextBox").Text = "01023456789");
			Ui.Post(() => Ui.Click(form, "sendMenu"));
			Assert.Equal("내용이 없습니다.", Ui.CloseMessageBox());
			Ui.Run(() => Ui.F<TextBox>(form, "contentTextBox").Text = "안녕 문자 100%");
			Ui.Post(() => Ui.Click(form, "sendMenu"));
			Assert.Equal("SMS를 전송하였습니다.", Ui.CloseMessageBox());
			// The service logs each SMS with both numbers and the sender, and delivery is checked
			// against that output.
			Assert.Contains("SMS to 01023456789 from 01012345678 (alice@example.com): 안녕 문자 100%", output.ToString());
			Ui.Run(() => Assert.Equal("2 건", Ui.F<Label>(form, "remainLabel").Text));
		}

		[Fact]
		public void SmsWithNoFreeCountIsNotSent()
		{
			Form form = OpenSms("carol");
			// Posted because checking a zero count opens a modal message box.
			Ui.Post(delegate()
			{
				Ui.F<Button>(form, "freeCntButton").PerformClick();
				Ui.F<TextBox>(form, "contentTextBox").Text = "안녕";
			});
			Assert.Equal("무료 문자가 없습니다.", Ui.CloseMessageBox());
			Ui.Post(() => Ui.Click(form, "sendMenu"));
			Assert.Equal("무료문자가 없습니다.", Ui.CloseMessageBox());
			// No message box is left open after the refused send.
			Ui.Run(() => Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "MessageBoxForm" && f.Visible));
		}
	}
}
