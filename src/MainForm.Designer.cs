using Microsoft.WindowsCE.Forms;

namespace ZaldeNex
{
	partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Only Dispose reads this field, and InitializeComponent leaves it unset.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region components
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel keyboardPanel;
		private System.Windows.Forms.MenuItem loginMenuItem;
		private System.Windows.Forms.MenuItem closeMenuItem;
		private System.Windows.Forms.Panel friendPanel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.PictureBox statusPictureBox;
		private System.Windows.Forms.Label nickLabel;
		private System.Windows.Forms.TreeView friendListView;

		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem exitMenu;
		private System.Windows.Forms.MenuItem logoutMenu;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem changeNickMenu;
		private System.Windows.Forms.MenuItem chatMenu;
		private System.Windows.Forms.MenuItem memoMenu;
		private System.Windows.Forms.MenuItem smsMenu;
		private System.Windows.Forms.MenuItem infoMenu;
		private System.Windows.Forms.MenuItem statusOmenu;
		private System.Windows.Forms.MenuItem statusBmenu;
		private System.Windows.Forms.MenuItem statusPmenu;
		private System.Windows.Forms.MenuItem statusMmenu;
		private System.Windows.Forms.MenuItem statusXmenu;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem zaldenexOptionMenu;
		private System.Windows.Forms.MenuItem menuItem3;
		public System.Windows.Forms.MenuItem selectChatMenu;
		private System.Windows.Forms.MenuItem statusAmenu;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem cyMenu;
		private System.Windows.Forms.MenuItem fileTransMenu;
		#endregion

		/// <summary>
		/// Logout calls InitializeComponent again, so the component fields may be replaced while
		/// the form is alive.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.chatMenu = new System.Windows.Forms.MenuItem();
			this.memoMenu = new System.Windows.Forms.MenuItem();
			this.smsMenu = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.cyMenu = new System.Windows.Forms.MenuItem();
			this.infoMenu = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.fileTransMenu = new System.Windows.Forms.MenuItem();
			this.selectChatMenu = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.statusOmenu = new System.Windows.Forms.MenuItem();
			this.statusAmenu = new System.Windows.Forms.MenuItem();
			this.statusBmenu = new System.Windows.Forms.MenuItem();
			this.statusPmenu = new System.Windows.Forms.MenuItem();
			this.statusMmenu = new System.Windows.Forms.MenuItem();
			this.statusXmenu = new System.Windows.Forms.MenuItem();
			this.changeNickMenu = new System.Windows.Forms.MenuItem();
			this.zaldenexOptionMenu = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.logoutMenu = new System.Windows.Forms.MenuItem();
			this.exitMenu = new System.Windows.Forms.MenuItem();
			this.loginMenuItem = new System.Windows.Forms.MenuItem();
			this.closeMenuItem = new System.Windows.Forms.MenuItem();
			this.friendPanel = new System.Windows.Forms.Panel();
			this.friendListView = new System.Windows.Forms.TreeView();
			this.panel2 = new System.Windows.Forms.Panel();
			this.nickLabel = new System.Windows.Forms.Label();
			this.statusPictureBox = new System.Windows.Forms.PictureBox();
			this.friendPanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.chatMenu);
			this.menuItem1.MenuItems.Add(this.memoMenu);
			this.menuItem1.MenuItems.Add(this.smsMenu);
			this.menuItem1.MenuItems.Add(this.menuItem6);
			this.menuItem1.MenuItems.Add(this.cyMenu);
			this.menuItem1.MenuItems.Add(this.infoMenu);
			this.menuItem1.MenuItems.Add(this.menuItem3);
			this.menuItem1.MenuItems.Add(this.fileTransMenu);
			this.menuItem1.MenuItems.Add(this.selectChatMenu);
			this.menuItem1.Text = "친구";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// chatMenu
			// 
			this.chatMenu.Text = "대화하기";
			this.chatMenu.Click += new System.EventHandler(this.chatMenu_Click);
			// 
			// memoMenu
			// 
			this.memoMenu.Text = "쪽지보내기";
			this.memoMenu.Click += new System.EventHandler(this.memoMenu_Click);
			// 
			// smsMenu
			// 
			this.smsMenu.Text = "문자보내기";
			this.smsMenu.Click += new System.EventHandler(this.smsMenu_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// cyMenu
			// 
			this.cyMenu.Text = "싸이가기";
			this.cyMenu.Click += new System.EventHandler(this.cyMenu_Click);
			// 
			// infoMenu
			// 
			this.infoMenu.Text = "프로필보기";
			this.infoMenu.Click += new System.EventHandler(this.infoMenu_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// fileTransMenu
			// 
			this.fileTransMenu.Text = "파일전송창";
			this.fileTransMenu.Click += new System.EventHandler(this.fileTransMenu_Click);
			// 
			// selectChatMenu
			// 
			this.selectChatMenu.Text = "대화창 선택";
			this.selectChatMenu.Click += new System.EventHandler(this.selectChatMenu_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.MenuItems.Add(this.changeNickMenu);
			this.menuItem2.MenuItems.Add(this.zaldenexOptionMenu);
			this.menuItem2.MenuItems.Add(this.menuItem11);
			this.menuItem2.MenuItems.Add(this.logoutMenu);
			this.menuItem2.MenuItems.Add(this.exitMenu);
			this.menuItem2.Text = "메뉴";
			// 
			// menuItem5
			// 
			this.menuItem5.MenuItems.Add(this.statusOmenu);
			this.menuItem5.MenuItems.Add(this.statusAmenu);
			this.menuItem5.MenuItems.Add(this.statusBmenu);
			this.menuItem5.MenuItems.Add(this.statusPmenu);
			this.menuItem5.MenuItems.Add(this.statusMmenu);
			this.menuItem5.MenuItems.Add(this.statusXmenu);
			this.menuItem5.Text = "상태설정";
			// 
			// statusOmenu
			// 
			this.statusOmenu.Text = "온라인";
			this.statusOmenu.Click += new System.EventHandler(this.StatusChangeMenu);
			// 
			// statusAmenu
			// 
			this.statusAmenu.Text = "자리 비움";
			this.statusAmenu.Click += new System.EventHandler(this.StatusChangeMenu);
			// 
			// statusBmenu
			// 
			this.statusBmenu.Text = "다른 용무중";
			this.statusBmenu.Click += new System.EventHandler(this.StatusChangeMenu);
			// 
			// statusPmenu
			// 
			this.statusPmenu.Text = "통화 중";
			this.statusPmenu.Click += new System.EventHandler(this.StatusChangeMenu);
			// 
			// statusMmenu
			// 
			this.statusMmenu.Text = "회의 중";
			this.statusMmenu.Click += new System.EventHandler(this.StatusChangeMenu);
			// 
			// statusXmenu
			// 
			this.statusXmenu.Text = "오프라인 표시";
			this.statusXmenu.Click += new System.EventHandler(this.StatusChangeMenu);
			// 
			// changeNickMenu
			// 
			this.changeNickMenu.Text = "대화명설정";
			this.changeNickMenu.Click += new System.EventHandler(this.changeNickMenu_Click);
			// 
			// zaldenexOptionMenu
			// 
			this.zaldenexOptionMenu.Text = "MateOn설정";
			this.zaldenexOptionMenu.Click += new System.EventHandler(this.zaldenexOptionMenu_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Text = "-";
			// 
			// logoutMenu
			// 
			this.logoutMenu.Text = "로그아웃";
			this.logoutMenu.Click += new System.EventHandler(this.logoutMenu_Click);
			// 
			// exitMenu
			// 
			this.exitMenu.Text = "종료";
			this.exitMenu.Click += new System.EventHandler(this.exitMenu_Click);
			// 
			// loginMenuItem
			// 
			this.loginMenuItem.Text = "로그인";
			this.loginMenuItem.Click += new System.EventHandler(this.loginMenuItem_Click);
			// 
			// closeMenuItem
			// 
			this.closeMenuItem.Text = "종료";
			this.closeMenuItem.Click += new System.EventHandler(this.closeMenuItem_Click);
			// 
			// friendPanel
			// 
			this.friendPanel.Controls.Add(this.friendListView);
			this.friendPanel.Controls.Add(this.panel2);
			this.friendPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.friendPanel.Location = new System.Drawing.Point(0, 0);
			this.friendPanel.Name = "friendPanel";
			this.friendPanel.Size = new System.Drawing.Size(320, 186);
			// 
			// friendListView
			// 
			this.friendListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.friendListView.Indent = 23;
			this.friendListView.Location = new System.Drawing.Point(0, -142);
			this.friendListView.Name = "friendListView";
			this.friendListView.ShowLines = false;
			this.friendListView.ShowRootLines = false;
			this.friendListView.Size = new System.Drawing.Size(320, 328);
			this.friendListView.TabIndex = 6;
			this.friendListView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.friendListView_KeyPress);
			this.friendListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.friendListView_KeyDown);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.nickLabel);
			this.panel2.Controls.Add(this.statusPictureBox);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(320, 30);
			// 
			// nickLabel
			// 
			this.nickLabel.Dock = System.Windows.Forms.DockStyle.Right;
			this.nickLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.nickLabel.Location = new System.Drawing.Point(39, 0);
			this.nickLabel.Name = "nickLabel";
			this.nickLabel.Size = new System.Drawing.Size(281, 30);
			// 
			// statusPictureBox
			// 
			this.statusPictureBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.statusPictureBox.Location = new System.Drawing.Point(0, 0);
			this.statusPictureBox.Name = "statusPictureBox";
			this.statusPictureBox.Size = new System.Drawing.Size(38, 30);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(320, 186);
			this.Controls.Add(this.friendPanel);
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "ZaldeNex";
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.friendPanel.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region manual Init
		/// <summary>
		/// The input panel is created outside InitializeComponent, so Logout's call to
		/// InitializeComponent does not recreate it.
		/// </summary>
		private void InitializeComponentManually()
		{
			this.keyboardPanel = new Microsoft.WindowsCE.Forms.InputPanel();
		}
		#endregion
	}
}
