/*
 * Modal memo composer. The caller sets the recipient with SetFriend, shows the form, and on an OK
 * result reads memo, which holds the typed text. While the form is active it hides MainForm and
 * turns the soft input panel on; closing the form reverses both.
 */
using System;
using System.Windows.Forms;

namespace ZaldeNex
{
	public partial class MemoSendForm : System.Windows.Forms.Form
	{
		MainForm main;
		private Friend friend;
		public Memo memo;
		
		public MemoSendForm(MainForm main)
		{
			this.main = main;
			InitializeComponent();
			InitializeComponentManually();
		}
		
		public void SetFriend(Friend friend)
		{
			this.friend = friend;
			friendLabel.Text = "수신 : " + friend.GetShowName();
			sendTextBox.Text = "";
		}
		
		void MemoSendForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			inputPanel1.Enabled = false;
			main.Show();
		}
		
		void MemoSendForm_Activated(object sender, EventArgs e)
		{
			main.Hide();
			inputPanel1.Enabled = true;
		}		
		
		void cancelMenu_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		
		void sendMenu_Click(object sender, EventArgs e)
		{
            // Text that is empty or only whitespace is refused and the form stays open, so memo is
            // left unchanged.
            if (sendTextBox.Text.Trim() == "")
            {
                MessageBox.Show("내용이 없습니다.");
                return;
            }

			memo = new Memo();
			memo.friend = friend;
			memo.content = sendTextBox.Text;
			// Setting DialogResult closes the modal form and returns OK with memo filled in.
			DialogResult = DialogResult.OK;			
		}
		
		void inputPanel1_EnabledChanged(object sender, EventArgs e)
		{
            try
            {
                System.Drawing.Rectangle visibleDesktop = inputPanel1.VisibleDesktop;

                if (inputPanel1.Enabled)
                {
                    panel1.Dock = System.Windows.Forms.DockStyle.None;

                    // With the input panel up, the panel is undocked and shrunk to the visible
                    // desktop height. The text box takes the height left under friendLabel, so the
                    // keyboard does not cover it.
                    panel1.Size = new System.Drawing.Size(Width, visibleDesktop.Height);
                    sendTextBox.Size = new System.Drawing.Size(Width, panel1.Height - friendLabel.Height);
                }
                else
                {
                    panel1.Dock = System.Windows.Forms.DockStyle.Fill;

                    panel1.Size = new System.Drawing.Size(Width, Height);
                    sendTextBox.Size = new System.Drawing.Size(Width, panel1.Height - friendLabel.Height);
                }
            }
            catch
            {
            }
		}
		
	}
}
