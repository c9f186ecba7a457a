/*
 * Turns menu clicks into calls on the form: the login, exit and logout items forward to Login,
 * Exit and Logout. The friend items resolve the selected tree node to a Friend by walking
 * Group.GroupList and matching stored nodes by reference. A dialog result of OK triggers the
 * follow-up work, and two helpers escape and unescape text for the network.
 */
using System;
using System.Windows.Forms;

namespace ZaldeNex
{
	/// <summary>
	/// MenuEvent
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		private void loginMenuItem_Click(object sender, System.EventArgs e)
		{
			Login();
		}

		private void closeMenuItem_Click(object sender, System.EventArgs e)
		{
			Exit();
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}
		private void exitMenu_Click(object sender, System.EventArgs e)
		{
			Exit();
		}
		private void logoutMenu_Click(object sender, System.EventArgs e)
		{
			Logout();
		}

		private void friendListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}

		private void zaldenexOptionMenu_Click(object sender, System.EventArgs e)
		{
			// On OK the properties are saved and the tree is rebuilt, so it reflects the current
			// howToGrouping and howToFriendNameShow values read by MakeFriendTree.
			if(DialogResult.OK == optionForm.ShowDialog()) {
				property.SaveProperty();
				MakeFriendTree();
			}
		}
		private void friendListView_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
		}

		private void chatMenu_Click(object sender, System.EventArgs e)
		{
			if(User.LoginUser.status == 'X') 
			{
				MessageBox.Show("현재 오프라인 표시로 로그인중입니다.");
				return;
			}
			// A selected group node ends the search early. A matching friend with an open chat
			// form has that form activated, and one whose status is not 'X' gets a new chat
			// request. An 'X' friend without a form, like no match at all, reaches the closing
			// message.
			TreeNode treenode = friendListView.SelectedNode;
			foreach(Group group in Group.GroupList)
			{
				if(treenode == group.node)
					break;
				foreach(Friend friend in group.friendList)
				{
					if(treenode == friend.node)
					{
						if(friend.chatForm != null) 
						{
							friend.chatForm.Activate();
							return;
						}
						else if(friend.status != 'X') 
						{
							ChatRequest(friend);
							return;
						}
					}
				}
			}
			MessageBox.Show("온라인 사용자에게 신청하세요");
		}

		private void changeNickMenu_Click(object sender, System.EventArgs e)
		{
			if(DialogResult.OK == changeNickForm.ShowDialog()) 
			{
				NickChange();
				network.ChangeUserNick();
			}
		}
        public string GetProtocolString(string str) {
            // '%' is escaped first so the '%' of codes added later is not escaped again; a tab
            // becomes %20 and so decodes as a space. Example: "50% off" becomes "50%25%20off".
            str = str.Replace("%","%25");
            str = str.Replace(" ","%20");
            str = str.Replace("\n","%0A");
            str = str.Replace("\r","%0D");
            str = str.Replace("\t","%20");
            return str;
        }
        public string GetLocalString(string str) {
            // '%25' is decoded last so escaped percent signs are not read as codes: "%2520"
            // contains no "%20", survives the first three steps and then becomes "%20".
            str = str.Replace("%20"," ");
            str = str.Replace("%0A","\n");
            str = str.Replace("%0D","\r");
            str = str.Replace("%25","%");
            return str;
        }

		private void selectChatMenu_Click(object sender, System.EventArgs e)
		{
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			
		}

		private void MainForm_Activated(object sender, System.EventArgs e)
		{
			try{
				keyboardPanel.Enabled = false;
			}catch {}
		}

		private void infoMenu_Click(object sender, System.EventArgs e)
		{
			Friend friend = SelectedNodeFriend();
			if(friend == null)
			{ 
				MessageBox.Show("사용자를 선택하세요.");
				return;
			}
			profileViewForm.SetFriend(friend);
			profileViewForm.ShowDialog();
		}

		/// <summary>
		/// Returns the Friend whose node is the selected tree node, or null when nothing matches or
		/// a group node is reached first.
		/// </summary>
		Friend SelectedNodeFriend()
		{
			TreeNode treenode = friendListView.SelectedNode;
			foreach(Group group in Group.GroupList) 
			{
				if(treenode == group.node) 
					break;

				foreach(Friend friend in group.friendList) 
				{
					if(treenode == friend.node) 
					{
						return friend;
					}
				}
			}
			return null;
		}

		private void cyMenu_Click(object sender, System.EventArgs e)
		{
			Friend friend = SelectedNodeFriend();
			if(friend == null)
			{
				MessageBox.Show("사용자를 선택하세요.");
				return;
			}
			// Only an empty cyNum is refused; otherwise GetCYURL gives the argument passed to
			// iexplore.exe.
			if(friend.cyNum == "") 
			{
				MessageBox.Show("싸이월드 정보가 없습니다.");
				return;
			}
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			p.StartInfo.FileName = "iexplore.exe";
			p.StartInfo.Arguments = friend.GetCYURL();
			p.Start();
		}

		private void memoMenu_Click(object sender, System.EventArgs e)
		{
			Friend friend = SelectedNodeFriend();
			if(friend == null)
			{
				MessageBox.Show("사용자를 선택하세요.");
				return;
			}
			memoSendForm.SetFriend(friend);
			if(DialogResult.OK == memoSendForm.ShowDialog()) 
			{
				network.SendMemo(memoSendForm.memo);
			}
		}

		private void smsMenu_Click(object sender, System.EventArgs e)
		{
			Friend friend = SelectedNodeFriend();
			smsSendForm.SetFriend(friend);
			smsSendForm.ShowDialog();
		}

		private void fileTransMenu_Click(object sender, System.EventArgs e)
		{
			fileTransferForm.Show();
			fileTransferForm.Focus();
		}
	}
}
