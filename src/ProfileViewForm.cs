/*
 * Read-only profile view. SetFriend formats a Friend's fields into one multiline text, one field
 * per paragraph. The form hides MainForm while active and shows it again on closing.
 */
using System;
using System.Windows.Forms;

namespace ZaldeNex
{
	public partial class ProfileViewForm : System.Windows.Forms.Form
	{
		MainForm main;
		public ProfileViewForm(MainForm main)
		{
			this.main = main;
			InitializeComponent();
		}
		
		public void SetFriend(Friend friend)
		{
			string info = "";

			info += "이름   : " + friend.name + "\r\n\r\n";
			info += "ID     : " + friend.id + "\r\n\r\n";
			info += "대화명 : " + friend.nick + "\r\n\r\n";
			// The sign after the birthday is "-" when bLunar is set and "+" otherwise.
			info += "생일   : " + friend.birthday + " (" + ((friend.bLunar) ? "-" : "+") + ")\r\n\r\n";
			info += "핸드폰 : " + friend.phone + "\r\n\r\n";
			info += "e메일  : " + friend.email + "\r\n\r\n";
			info += "싸이   : " + friend.GetCYURL() + "";
			this.profileTextBox.Text = info;
		}
		
		void ProfileViewForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			main.Show();
		}
		
		void ProfileViewForm_Activated(object sender, EventArgs e)
		{
			main.Hide();
		}
		
		void closeMenu_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
}
