/*
 * Shows one received memo in a read-only style view and lets the user reply to it. The constructor
 * stores the owning main form and the memo, builds the controls, and then fills the label, the
 * title and the text box from the memo's sender and its compact date string. Replying goes through
 * the main form's shared send form and network object, so this form holds no send state of its
 * own.
 */
using System;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;

namespace ZaldeNex
{
    public class MemoReceiveForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;

		private InputPanel inputPanel1;
		
		private System.Windows.Forms.MenuItem replyMenu;
        private System.Windows.Forms.MenuItem closeMenu;
		private System.Windows.Forms.Label friendNickLabel;
		private System.Windows.Forms.TextBox memoTextBox;

		MainForm main;
		
		Memo memo;

		/// <summary>
		/// The fields must be assigned before the two initializers run, because Initialize reads
		/// memo and the controls it fills must already exist.
		/// </summary>
		public MemoReceiveForm(MainForm main, Memo memo)
		{
			this.main = main;
			this.memo = memo;

			InitializeComponent();

			InitializeComponentManually();

			Initialize();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.replyMenu = new System.Windows.Forms.MenuItem();
            this.closeMenu = new System.Windows.Forms.MenuItem();
            this.friendNickLabel = new System.Windows.Forms.Label();
            this.memoTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.replyMenu);
            this.mainMenu1.MenuItems.Add(this.closeMenu);
            // 
            // replyMenu
            // 
            this.replyMenu.Text = "답장";
            this.replyMenu.Click += new System.EventHandler(this.replyMenu_Click);
            // 
            // closeMenu
            // 
            this.closeMenu.Text = "닫기";
            this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
            // 
            // friendNickLabel
            // 
            this.friendNickLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.friendNickLabel.Location = new System.Drawing.Point(0, 0);
            this.friendNickLabel.Name = "friendNickLabel";
            this.friendNickLabel.Size = new System.Drawing.Size(240, 20);
            // 
            // memoTextBox
            // 
            this.memoTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.memoTextBox.Location = new System.Drawing.Point(0, 23);
            this.memoTextBox.Multiline = true;
            this.memoTextBox.Name = "memoTextBox";
            this.memoTextBox.Size = new System.Drawing.Size(240, 245);
            this.memoTextBox.TabIndex = 1;
            // 
            // MemoReceiveForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.memoTextBox);
            this.Controls.Add(this.friendNickLabel);
            this.Menu = this.mainMenu1;
            this.Name = "MemoReceiveForm";
            this.Text = "MemoReceiveForm";
            this.ResumeLayout(false);

        }

		private void InitializeComponentManually()
		{
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.memoTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		}

        #endregion

		private void Initialize()
		{
            this.Text = memo.friend.GetShowName() + "님의 쪽지";
            friendNickLabel.Text = "발신 : " + memo.friend.GetShowName();

			string str = "발신 : " + memo.friend.name + " (" + memo.friend.id + ")\r\n";

			// The date must hold at least 14 characters, read as 4-2-2-2-2-2 digit groups and
			// joined as "AAAA-BB-CC DD:EE:FF"; a shorter string makes Substring throw
			// ArgumentOutOfRangeException.
			string t = memo.date.Substring(0, 4) + "-";
            t += memo.date.Substring(4, 2) + "-";
            t += memo.date.Substring(6, 2)
               + " ";
            t += memo.date.Substring(8, 2) + ":";
            t += memo.date.Substring(10, 2) + ":";
            t += memo.date.Substring(12, 2) + "";

            str += "시간 : " + t + "\r\n";
            str += "내용\r\n";

			str += memo.content;

			memoTextBox.Text = str;

			// Any exception from turning off the input panel is swallowed so that a missing or
			// failing panel does not stop the form from opening.
			try
			{
				this.inputPanel1.Enabled = false;
			}
			catch
			{}
		}

		/// <summary>
		/// Hiding keeps the instance and its controls alive; the form is not disposed.
		/// </summary>
		private void closeMenu_Click(object sender, System.EventArgs e)
		{
            this.Hide();
        }

		/// <summary>
		/// The send form is shared through the main form, so its friend is set before each dialog,
		/// and the memo is sent only when the dialog returns OK.
		/// </summary>
		private void replyMenu_Click(object sender, EventArgs e)
		{
			main.memoSendForm.SetFriend(memo.friend);
			if (DialogResult.OK == main.memoSendForm.ShowDialog())
			{
				main.network.SendMemo(main.memoSendForm.memo);
			}
		}
    }
}
