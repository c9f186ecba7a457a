/*
 * A chat window for one friend. StartNetwork shows the window, replaces any earlier
 * ChatNetworkHandle and sends ENTR, then JOIN when bRequest is false. The handle's thread reports
 * protocol events through NetworkEvent, which queues the work on the form's thread to update
 * chattingList and the transcript. Typed text goes out in main.GetProtocolString form and is
 * echoed locally as plain text. Closing disposes the handle and detaches the friend from
 * MainForm's chat menu and chat list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZaldeNex
{
	/// <summary>
	/// 대화창
	/// </summary>
	public class ChatForm : System.Windows.Forms.Form, NetworkListener
	{
		#region 멤버필드
		private MainForm main; // 메인폼
		private Friend friend; // 대화 친구
		public ChatNetworkHandle network; // 대화 네트워크
		/// <summary>
		/// Holds each participant's ID at most once: added on JOIN or USER, removed on QUIT.
		/// </summary>
		public List<string> chattingList = new List<string>(); // 대화중인 친구 ID
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem sendMenu;
		private System.Windows.Forms.MenuItem menuMenu;
		private System.Windows.Forms.MenuItem fileSendMenu;
		private System.Windows.Forms.MenuItem closeMenu;
		private System.Windows.Forms.TextBox chatTextBox;
		private System.Windows.Forms.TextBox inputTextBox;
		#endregion

		#region init
		public ChatForm(MainForm main, Friend friend)
		{
			this.main = main;
			this.friend = friend;
			InitializeComponent();
			// Reads friend.status, so friend must be assigned before this call.
			ChangeStatus();
		}

		/// <summary>
		/// 대화서버 접속. The form is shown first so the events of the receive thread can be
		/// invoked on it; an invited form also joins the session.
		/// </summary>
		public void StartNetwork(string ip, string port, string ress, bool bRequest)
		{
			this.Show();
			// Closes an earlier connection before the field is replaced, so calling StartNetwork
			// twice leaves only one handle open.
			if (network != null)
				network.Dispose();
			network = new ChatNetworkHandle(friend, ip, port);
			network.SendENTR(ress);
			if (!bRequest)
				network.SendJOIN();
		}

		/// <summary>
		/// 제목에 친구 이름과 상태 표시
		/// </summary>
		public void ChangeStatus()
		{
			// Any status character not listed keeps "온라인"; for example 'A' gives the title "name
			// (자리 비움)".
			string status = "온라인";
			if (friend.status == 'A')
				status = "자리 비움";
			else if (friend.status == 'B')
				status = "다른 용무중";
			else if (friend.status == 'P')
				status = "통화 중";
			else if (friend.status == 'M')
				status = "회의 중";
			else if (friend.status == 'X')
				status = "오프라인";
			this.Text = friend.GetShowName() + " (" + status + ")";
		}
		#endregion

		#region 네트워크 이벤트
		/// <summary>
		/// Called from the chat network's thread; the work is done on the form's thread.
		/// </summary>
		public void NetworkEvent(object obj1, object obj2, object obj3)
		{
			EventHandler eh = delegate(object sender, EventArgs e)
			{
				// obj1 is the command; JOIN and USER pass a string array of ID then name, QUIT
				// passes the ID, and MESG passes the text and the sender ID, with null text
				// meaning the message was not delivered.
				string value = (string)obj1;
				if (value == "JOIN" || value == "USER")
				{
					string[] user = (string[])obj2;
					if (!chattingList.Contains(user[0]))
						chattingList.Add(user[0]);
					AddLine(main.GetLocalString(user[1]) + "님이 대화에 참여하였습니다.");
				}
				else if (value == "QUIT")
				{
					chattingList.Remove((string)obj2);
					AddLine(GetName((string)obj2) + "님이 대화창을 닫았습니다.");
				}
				else if (value == "MESG")
				{
					if (obj2 == null)
						AddLine("메시지가 전달되지 않았습니다.");
					else
						AddLine(GetName((string)obj3) + " : " + main.GetLocalString((string)obj2));
				}
				else if (value == "ERROR")
				{
					MessageBox.Show((string)obj2, "Error");
				}
			};
			// Events that arrive after the window is disposed are dropped, since BeginInvoke
			// cannot run on a disposed control.
			if (!this.IsDisposed)
				this.BeginInvoke(eh);
		}

		private string GetName(string id)
		{
			Friend sender = Friend.GetFriendByID(id);
			// Unknown senders are shown by their raw ID.
			return (sender == null) ? id : sender.GetShowName();
		}

		private void AddLine(string str)
		{
			chatTextBox.AppendText(str + "\r\n");
		}
		#endregion

		#region 메뉴
		private void sendMenu_Click(object sender, System.EventArgs e)
		{
			string text = inputTextBox.Text;
			// Whitespace-only input is ignored, but non-blank text is sent untrimmed.
			if (text.Trim() == "")
				return;
			network.SendChat(main.GetProtocolString(text));
			AddLine(User.LoginUser.nick + " : " + text);
			inputTextBox.Text = "";
		}

		private void fileSendMenu_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				network.SendFILE(dialog.FileName);
				// Refreshing with true also brings up the transfer window so the new entry is
				// visible.
				main.fileTransferForm.RefreshList(true);
			}
		}

		private void closeMenu_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void ChatForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (network != null)
				network.Dispose();
			// Logout rebuilds the main menu before it closes the chat windows, so the entry may
			// be gone already.
			if (main.selectChatMenu.MenuItems.Contains(friend.menu))
				friend.FinishChatForm();
			// Clearing friend.chatForm last lets the friend open a new window next time.
			main.chatFriendList.Remove(friend);
			friend.chatForm = null;
		}
		#endregion

		#region 폼 디자이너
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.sendMenu = new System.Windows.Forms.MenuItem();
			this.menuMenu = new System.Windows.Forms.MenuItem();
			this.fileSendMenu = new System.Windows.Forms.MenuItem();
			this.closeMenu = new System.Windows.Forms.MenuItem();
			this.chatTextBox = new System.Windows.Forms.TextBox();
			this.inputTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.sendMenu);
			this.mainMenu1.MenuItems.Add(this.menuMenu);
			// 
			// sendMenu
			// 
			this.sendMenu.Text = "보내기";
			this.sendMenu.Click += new System.EventHandler(this.sendMenu_Click);
			// 
			// menuMenu
			// 
			this.menuMenu.MenuItems.Add(this.fileSendMenu);
			this.menuMenu.MenuItems.Add(this.closeMenu);
			this.menuMenu.Text = "메뉴";
			// 
			// fileSendMenu
			// 
			this.fileSendMenu.Text = "파일 보내기";
			this.fileSendMenu.Click += new System.EventHandler(this.fileSendMenu_Click);
			// 
			// closeMenu
			// 
			this.closeMenu.Text = "닫기";
			this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
			// 
			// chatTextBox
			// 
			this.chatTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chatTextBox.Multiline = true;
			this.chatTextBox.Name = "chatTextBox";
			this.chatTextBox.ReadOnly = true;
			this.chatTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.chatTextBox.Size = new System.Drawing.Size(240, 218);
			// 
			// inputTextBox
			// 
			this.inputTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.inputTextBox.Multiline = true;
			this.inputTextBox.Name = "inputTextBox";
			this.inputTextBox.Size = new System.Drawing.Size(240, 50);
			this.inputTextBox.TabIndex = 0;
			// 
			// ChatForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.chatTextBox);
			this.Controls.Add(this.inputTextBox);
			this.Menu = this.mainMenu1;
			this.Name = "ChatForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ChatForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
