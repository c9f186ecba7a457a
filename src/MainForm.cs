/*
 * Runs the messenger's main window: it builds the helpers and dialogs, switches between the login
 * panel and the friend tree, and keeps the tree, status menu and nick label in step with network
 * traffic. Login performs a blocking network login and builds the tree on success. NetworkEvent
 * receives progress, status, presence, nick, memo and error reports and queues control updates
 * with BeginInvoke. Logout rebuilds the controls and network handle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using Microsoft.WindowsCE.Forms;

using WMPLib;

namespace ZaldeNex
{
	public partial class MainForm : System.Windows.Forms.Form, NetworkListener
	{
		public static MainForm main;
		
		public NetworkHandle network;
		public LoginPanel loginPanel;
		public ImageUtil imageUtil;
		public OptionForm optionForm;
		public SoundHandle soundHandle;
		public System.Collections.Generic.List<Friend> chatFriendList;
		public PropertyHandle property;
		public ChangeNickForm changeNickForm;
		public ProfileViewForm profileViewForm;
		public MemoSendForm memoSendForm;
		public SMSSendForm smsSendForm;
		public FileTransferForm fileTransferForm;
		public FileTransferManager fileTransferManager;
		
		#region properties
		public string defaultURL;
		public bool useDefaultConnect;
		public string id1;
		public string id2;
		public string pw;
		public int howToFriendNameShow;
		public int howToGrouping;
		public bool soundPlay;
		#endregion

		/// <summary>
		/// Set by Kill and cleared by LoginSuccess; while true, NetworkError does nothing.
		/// </summary>
		public bool bKill = false;
		/// <summary>
		/// Set to 1234 at the end of the constructor; the port of the ip:port that REQC NEW and
		/// REQC RES send.
		/// </summary>
		public int REQC_NUMBER;
		public static bool OFFLINE_RESEARCH = false;
		public string Version = "v0.11";
		
		#region Methods
		public MainForm()
		{
			main = this;
			property = new PropertyHandle(this);
			property.LoadProperty();

			network = new NetworkHandle(this);
			loginPanel = new LoginPanel(this); 
			imageUtil = new ImageUtil(this);
			soundHandle = new SoundHandle(this);
			fileTransferManager = new FileTransferManager(this);
			optionForm = new OptionForm(this);
			changeNickForm = new ChangeNickForm(this);
			profileViewForm = new ProfileViewForm(this);
			memoSendForm = new MemoSendForm(this);
			smsSendForm = new SMSSendForm(this);
			fileTransferForm = new FileTransferForm(this);

			// Controls are created only after the helpers. ViewChange(0) needs mainMenu1,
			// loginMenuItem and closeMenuItem from InitializeComponent, and
			// InitializeComponentManually creates the keyboardPanel that MainForm_Activated
			// disables.
			InitializeComponent();
			InitializeComponentManually();
			chatFriendList = new System.Collections.Generic.List<Friend>();
			ViewChange(0);	
			REQC_NUMBER = 1234;
		}

		public void Login()
		{
			main.id1 = loginPanel.GetID1();
			main.id2 = loginPanel.GetID2();
			main.pw = loginPanel.GetPW();
			if(useDefaultConnect)
				network.ConnectNetwork();
			loginPanel.UpdateProgress("로그인",0);
			// Refresh paints the 0% step before the blocking network.Login call; NetworkEvent maps
			// server steps to 10 through 80, and success adds 90 before the final 100.
			this.Refresh();
			bool isLoginSuccess = network.Login(loginPanel.GetID(),loginPanel.GetPW(), loginPanel.GetOfflineLogin());
			if(isLoginSuccess)
			{
				loginPanel.UpdateProgress("친구 목록 생성중",90);
				LoginSuccess();
			}
			loginPanel.UpdateProgress(null,100);
		}
		
		/// <summary>
		/// Maps the clicked status item to its one-letter code and sends it; the checks and icon
		/// change only when StatusChange runs, from LoginSuccess or an ONST event.
		/// </summary>
		void StatusChangeMenu(object sender, EventArgs e) 
		{
			if(sender == statusOmenu)
				network.SendONST('O');
			else if(sender == statusBmenu)
				network.SendONST('B');
			else if(sender == statusAmenu)
				network.SendONST('A');
			else if(sender == statusMmenu)
				network.SendONST('M');
			else if(sender == statusPmenu)
				network.SendONST('P');
			else if(sender == statusXmenu)
				network.SendONST('X');
		}

		void ChatRequest(Friend friend)
		{
			network.ChatRequest(friend);
		}

		void LoginSuccess()
		{
			soundHandle.SoundPlayLogin();
			StatusChange();
			NickChange();
			MakeFriendTree();
			ViewChange(1);
			bKill = false;
			property.SaveProperty();
		}

		/// <summary>
		/// Rebuilds friendListView from Group.GroupList and stores each new node on its Friend, and
		/// outside mode 2 on its Group, for the menu handlers and NTFY updates. howToGrouping 2
		/// uses three fixed status buckets, 0 shows every friend under its group, and 1 shows only
		/// friends not 'X'.
		/// </summary>
		void MakeFriendTree()
		{
			friendListView.ImageList = imageUtil.FriendTreeImageList;
			friendListView.Nodes.Clear();
			friendListView.BeginUpdate();

			int idx_TGROUP = 4;
			if(howToGrouping == 2)
			{
				TreeNode[] bucketNodes = new TreeNode[3];
				bucketNodes[0] = new TreeNode();
				bucketNodes[1] = new TreeNode();
				bucketNodes[2] = new TreeNode();
				foreach(TreeNode bucketNode in bucketNodes) 
				{
					bucketNode.ImageIndex = bucketNode.SelectedImageIndex = idx_TGROUP;
					friendListView.Nodes.Add(bucketNode);
				}
				int[] counts = new int[3];
				for(int i = 0; i < Group.GroupList.Count; i++) 
				{
					foreach(Friend friend in Group.GroupList[i].friendList) 
					{
						// Statuses other than 'O' and 'X' keep idx 0, so away or busy friends
						// count as online. Example: statuses O, A, X with a phone and X without
						// give counts 2, 1 and 1.
						int idx = 0;
						if(friend.status == 'O') 
						{
							idx = 0;
						}
						else if(friend.status == 'X' && friend.phone != "") 
						{
							idx = 1;
						}
						else if(friend.status == 'X' && friend.phone == "") 
						{
							idx = 2;
						}
						counts[idx]++;
						TreeNode friendNode = new TreeNode(friend.GetShowName(howToFriendNameShow));
						friendNode.ImageIndex = friendNode.SelectedImageIndex = imageUtil.GetStatusImageIndex(friend.status);
						friend.node = friendNode;
						bucketNodes[idx].Nodes.Add(friendNode);
					}
				}
				bucketNodes[0].Text = "온라인 (" + counts[0] + ")";
				bucketNodes[1].Text = "휴대폰 (" + counts[1] + ")";
				bucketNodes[2].Text = "오프라인 (" + counts[2] + ")";
			} 
			else 
			{
				// Top-level node i matches GroupList[i] because the nodes were cleared and are
				// added in list order; the header lines below index Nodes[i] on that basis.
				for(int i = 0; i < Group.GroupList.Count; i++) 
				{
					Group group = Group.GroupList[i];
					TreeNode groupNode = new TreeNode();
					groupNode.ImageIndex = groupNode.SelectedImageIndex = idx_TGROUP;
					friendListView.Nodes.Add(groupNode);
					group.node = groupNode;
					int onlineCount = 0;
					foreach(Friend friend in group.friendList) 
					{
						if(friend.status != 'X')
							onlineCount++;
						TreeNode friendNode = new TreeNode(friend.GetShowName(howToFriendNameShow));
						friendNode.ImageIndex = friendNode.SelectedImageIndex = imageUtil.GetStatusImageIndex(friend.status);
						// Every friend gets a node even when mode 1 leaves it out, so an NTFY
						// update can attach it to the group later.
						friend.node = friendNode;
						if(howToGrouping == 0 || (howToGrouping == 1 && friend.status != 'X'))
							friendListView.Nodes[i].Nodes.Add(friendNode);
					}
					// Example: a group of five with two friends not 'X' reads "name (2/5)" in mode
					// 0, and "name (2)" in mode 1, which lists just those two.
					if(howToGrouping == 0)
						friendListView.Nodes[i].Text = group.name + " (" + onlineCount + "/" + group.friendList.Count + ")";
					else
						friendListView.Nodes[i].Text = group.name + " (" + onlineCount + ")";
				}
			}
			friendListView.EndUpdate();
			friendListView.ExpandAll();
			friendListView.SelectedNode = friendListView.Nodes[0];
			return;
		}

		void ViewChange(int idx)
		{
			if(idx == 0) 
			{
				this.Controls.Clear();
				this.Controls.Add(loginPanel);
				this.mainMenu1.MenuItems.Clear();
				this.mainMenu1.MenuItems.Add(loginMenuItem);
				this.mainMenu1.MenuItems.Add(closeMenuItem);
			} 
			else 
			{
				this.Controls.Clear();
				this.Controls.Add(friendPanel);
				this.mainMenu1.MenuItems.Clear();
				this.mainMenu1.MenuItems.Add(menuItem1);
				this.mainMenu1.MenuItems.Add(menuItem2);
				friendListView.Focus();
			}
			this.Refresh();
		}

		void StatusChange()
		{
			statusPictureBox.Image = imageUtil.GetStatusImage(User.LoginUser.status );
			// All six checks are cleared first, so at most one stays checked and a status outside
			// the six leaves none checked.
			this.statusOmenu.Checked = false;
			this.statusAmenu.Checked = false;
			this.statusBmenu.Checked = false;
			this.statusMmenu.Checked = false;
			this.statusPmenu.Checked = false;
			this.statusXmenu.Checked = false;
			if(User.LoginUser.status == 'O')
				this.statusOmenu.Checked = true;
			if(User.LoginUser.status == 'A')
				this.statusAmenu.Checked = true;		
			if(User.LoginUser.status == 'B')
				this.statusBmenu.Checked = true;
			if(User.LoginUser.status == 'M')
				this.statusMmenu.Checked = true;
			if(User.LoginUser.status == 'P')
				this.statusPmenu.Checked = true;
			if(User.LoginUser.status == 'X')
				this.statusXmenu.Checked = true;			
		}

		void NickChange()
		{
			this.nickLabel.Text = User.LoginUser.nick;
		}

		public void Logout()
		{
			// InitializeComponent recreates every designer control and menu, dropping the old tree
			// and its friend nodes. ViewChange(0) then replaces the newly added friendPanel with
			// loginPanel and fills the fresh main menu.
			InitializeComponent();
			network.Dispose();
			network = new NetworkHandle(this);
			smsSendForm.Close();
			smsSendForm = new SMSSendForm(this);
			fileTransferForm = new FileTransferForm(this);
			fileTransferManager = new FileTransferManager(this);
			ViewChange(0);
			// Open chat forms are found through Friend.FriendList, but only when chatFriendList is
			// not empty; chatFriendList is then emptied.
			if(chatFriendList.Count > 0)
			{
				foreach(Friend friend in Friend.FriendList)
				{
					if(friend.chatForm!=null)
						friend.chatForm.Close();
				}
			}
			chatFriendList.Clear();
			GC.Collect();
		}
		public void Kill()
		{
			// bKill is set before Logout, so NetworkError ignores later errors until the next
			// LoginSuccess.
			bKill = true;
			Logout();
			MessageBox.Show("다른 곳에서 로그인 하셨습니다.");
		}
		public void NetworkError()
		{
			if(!bKill)
			{
				Logout();
				MessageBox.Show("네트워크 연결이 해제되었거나 에러가 발생하였습니다.");
			}
		}
		void Exit()
		{
			// Disposes the main network handle, the form and the sound handle, then the network
			// handle of each chat form in chatFriendList, before exiting.
			network.Dispose();
			base.Dispose();
			this.Close();
			soundHandle.Dispose();
			foreach(Friend friend in chatFriendList) {
				friend.chatForm.network.Dispose();
			}
			Application.Exit();
		}
		#endregion

		#region events
		public void NetworkEvent(object obj1, object obj2, object obj3)
		{
			// obj1 names the event, and the meaning of obj2 and obj3 depends on it; a null obj2
			// marks a login progress step. Control updates are queued with BeginInvoke so that
			// they run on the form's UI thread.
			string value = (string)obj1;
			if (obj2 == null)
			{
				if(value=="LOGIN_SERVER")
					loginPanel.UpdateProgress("로그인 서버 접속",10);
				else if(value=="PVER")
					loginPanel.UpdateProgress("버전 정보",20);
				else if(value=="AUTH")
					loginPanel.UpdateProgress("인증",30);
				else if(value=="REQS")
					loginPanel.UpdateProgress("서버 접속",35);
				else if(value=="LSIN")
					loginPanel.UpdateProgress("로그인 성공",40);
				else if(value=="CONF")
					loginPanel.UpdateProgress("서버 목록 수신",50);
				else if(value=="LIST")
					loginPanel.UpdateProgress("친구 목록 수신",60);
				else if(value=="INFY")
					loginPanel.UpdateProgress("온라인 친구 수신",70);
				else if(value=="GLST")
					loginPanel.UpdateProgress("그룹 목록 수신",80);
			}
			else if(value=="ONST")
			{
				char status = (char)obj2;
				User.LoginUser.status = status;
				EventHandler eh = delegate(object sender, EventArgs e) 
				{
					StatusChange();
				};
				this.BeginInvoke(eh);
			}
			else if(value=="NTFY")
			{			
				EventHandler eh = delegate(object sender, EventArgs e) 
				{
					bool isLogin = (bool)obj3;
					if(isLogin)
						soundHandle.SoundPlayBuddyLogin();
					Friend friend = (Friend)obj2;
					friend.node.ImageIndex = friend.node.SelectedImageIndex = imageUtil.GetStatusImageIndex(friend.status);
					if(howToGrouping == 2)
					{
						// In mode 2 the node is removed from all three buckets and re-added by the
						// same rule that MakeFriendTree uses; the bucket headers are then
						// recounted from their child counts.
						foreach(TreeNode node in friendListView.Nodes) {
							node.Nodes.Remove(friend.node);
						}
						if(friend.status != 'X')
							friendListView.Nodes[0].Nodes.Add(friend.node);
						else if(friend.status == 'X' && friend.phone != "")
							friendListView.Nodes[1].Nodes.Add(friend.node);
						else
							friendListView.Nodes[2].Nodes.Add(friend.node);
						friendListView.Nodes[0].Text = "온라인 (" + friendListView.Nodes[0].Nodes.Count + ")";
						friendListView.Nodes[1].Text = "휴대폰 (" + friendListView.Nodes[1].Nodes.Count + ")";
						friendListView.Nodes[2].Text = "오프라인 (" + friendListView.Nodes[2].Nodes.Count + ")";
					}
					else
					{
						int onlineCount = 0;
						foreach(Friend tmpFriend in friend.owner.friendList) 
						{
							if(tmpFriend.status != 'X')
								onlineCount++;
						}
						if(howToGrouping == 0)
							friend.owner.node.Text = friend.owner.name + " (" + onlineCount + "/" + friend.owner.friendList.Count + ")";
						else 
						{
							friend.owner.node.Text = friend.owner.name + " (" + onlineCount + ")";
							// Mode 1 attaches the node when the friend leaves 'X' and detaches it
							// when the status becomes 'X'.
							if(friend.owner.node.Nodes.IndexOf(friend.node) == -1 && friend.status != 'X')
								friend.owner.node.Nodes.Add(friend.node);
							if(friend.owner.node.Nodes.IndexOf(friend.node) != -1 && friend.status == 'X')
								friend.owner.node.Nodes.Remove(friend.node);
						}
						
					}
					if(friend.chatForm != null)
						friend.chatForm.ChangeStatus();
				};
				this.BeginInvoke(eh);
			}
			else if(value.StartsWith("NNIK"))
			{
				EventHandler eh = delegate(object sender, EventArgs e) 
				{
					Friend friend = Friend.GetFriendByID((string)obj2);
					if(friend != null)
					{
						// obj2 is the friend ID and obj3 the nick in protocol escaping; an unknown
						// ID is ignored.
						friend.nick = main.GetLocalString((string)obj3);
						friend.node.Text = friend.GetShowName(main.howToFriendNameShow);
						if(friend.chatForm != null)
							friend.chatForm.ChangeStatus();
					}
				};
				this.BeginInvoke(eh);
			}
			else if(value.StartsWith("IMSG"))
			{
				EventHandler eh = delegate(object sender, EventArgs e) 
				{
					MemoReceiveForm form = new MemoReceiveForm(main, (Memo)obj2);
					form.Show();
				};
				this.BeginInvoke(eh);
			}
			// ERROR is tested separately from the chain above. A bool obj3 with obj2 "NETWORK"
			// runs NetworkError on the UI thread, and a bool obj3 with any other obj2 does
			// nothing. Otherwise obj2 is shown in a message box from the calling thread.
			if(value=="ERROR")
			{
				if(obj3 is bool)
				{
					if("NETWORK"==(string)obj2)
					{
						EventHandler eh = delegate(object sender, EventArgs e) 
						{
							NetworkError();
						};
						this.BeginInvoke(eh);
						return;
					}
				}
				else
					MessageBox.Show((string)obj2,"Error");
			}
		}
		#endregion
	}
}
