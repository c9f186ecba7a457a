/*
 * Turns split protocol lines into friend records. Each new Friend adds itself to one of two static
 * lists, and a flag in its type field decides which. The uid and id lookups search only the normal
 * list, so a blocked friend is never found by them. A friend's display name depends on the main
 * form's name-display setting. A menu entry under the main form's chat menu is created and removed
 * alongside the friend's chat window.
 */
namespace ZaldeNex
{
	using System.Collections.Generic;
	using System.Windows.Forms;

	public class Friend
	{
		/// <summary>
		/// Filled only by the constructor and emptied only by NetworkHandle.ProcessLIST; nothing
		/// here checks for a uid or id that is already present.
		/// </summary>
		public static List<Friend> FriendList = new List<Friend>();
		public static List<Friend> BlockFriendList = new List<Friend>();

		public string type;
		public string id;
		public string uid;
		public string name;
		public string nick;
		public string phone;
		public string email;
		public string birthday;
		public string cyNum;
		public bool bLunar;
		public char status;
		public TreeNode node;
		public Group owner;
		public ChatForm chatForm;
		public MenuItem menu;
		/// <summary>
		/// tokens needs at least 14 entries, since indexes 4 to 13 are read. Building a Friend is
		/// also how it gets registered, so the new object never has to be stored by the caller.
		/// </summary>
		public Friend(string[] tokens)
		{
			this.type = tokens[4];
			this.id = tokens[5];
			this.uid = tokens[6];
			this.name = tokens[7];
			// "%00" marks an empty field: the nick falls back to the name, and the other fields
			// below become "".
			if (tokens[8] == "%00")
			{
				this.nick = this.name;
			}
			else
			{
				this.nick = tokens[8];
				this.nick = this.nick.Replace("%20", " ");
			}
			this.phone = (tokens[9] == "%00") ? "" : tokens[9];
			this.email = (tokens[10] == "%00") ? "" : tokens[10];
			this.birthday = (tokens[11] == "%00") ? "" : tokens[11];
			this.cyNum = (tokens[12] == "%00") ? "" : tokens[12];
			// Any value other than exactly "2" leaves bLunar false.
			if (tokens[13] == "2")
			{
				this.bLunar = true;
			}
			else
			{
				this.bLunar = false;
			}
			// Every friend starts as 'X', the same value NTFY stores for a status starting with
			// 'F', until INFY or NTFY lines set a real status.
			this.status = 'X';
			if (this.isBlock())
			{
				Friend.BlockFriendList.Add(this);
			}
			else
			{
				Friend.FriendList.Add(this);
			}
		}

		private bool isBlock()
		{
			// type must have at least three characters; a '1' in the third position sends the
			// friend to BlockFriendList.
			return this.type[2] == '1';
		}

		/// <summary>
		/// Mode 0 gives the name, 1 the nick, 2 the name and id, 3 the name and nick; any other
		/// value falls back to the name. For example, name "A" and id "b1" in mode 2 give "A b1".
		/// </summary>
		public string GetShowName(int howToNickShow)
		{
			if (howToNickShow == 0)
			{
				return this.name;
			}
			if (howToNickShow == 1)
			{
				return this.nick;
			}
			if (howToNickShow == 2)
			{
				return this.name + " " + this.id + "";
			}
			if (howToNickShow == 3)
			{
				return this.name + " " + this.nick + "";
			}
			return this.name;
		}

		public string GetShowName()
		{
			return this.GetShowName(MainForm.main.howToFriendNameShow);
		}

		public static Friend GetFriendByUID(string uid)
		{
			foreach (Friend friend in Friend.FriendList)
			{
				if (friend.uid == uid)
				{
					return friend;
				}
			}
			return null;
		}

		public static Friend GetFriendByID(string id)
		{
			foreach (Friend friend in Friend.FriendList)
			{
				if (friend.id == id)
				{
					return friend;
				}
			}
			return null;
		}

		/// <summary>
		/// Clicking the item calls chatForm.Activate, so chatForm must already be set;
		/// NetworkHandle.ConnectChat assigns it before calling this.
		/// </summary>
		public void StartChatForm()
		{
			this.menu = new MenuItem();
			this.menu.Text = this.GetShowName();
			MainForm.main.selectChatMenu.MenuItems.Add(this.menu);
			this.menu.Click += new System.EventHandler(this.MenuClick);
		}

		public void MenuClick(object sender, System.EventArgs e)
		{
			this.chatForm.Activate();
		}

		/// <summary>
		/// Removes the same item StartChatForm added, so StartChatForm must have run first.
		/// </summary>
		public void FinishChatForm()
		{
			MainForm.main.selectChatMenu.MenuItems.Remove(this.menu);
		}

		/// <summary>
		/// Returns "" when there is no cyNum; otherwise it appends cyNum to a fixed address.
		/// </summary>
		public string GetCYURL()
		{
			if (this.cyNum == "")
			{
				return "";
			}
			return "http://swing.cyworld.com/home/hmintro.asp?hpid=" + this.cyNum;
		}
	}
}
