namespace ZaldeNex
{
	using System.Collections.Generic;
	using System.Windows.Forms;

	public class Group
	{
		public static List<Group> GroupList = new List<Group>();
		public string groupID;
		public string name;
		public List<Friend> friendList;
		public TreeNode node;
		public Group(string[] tmp)
		{
			this.friendList = new List<Friend>();
			this.groupID = tmp[5];
			this.name = tmp[6];
			this.name = this.name.Replace("%20", " ");
			Group.GroupList.Add(this);
		}

		public static Group GetGroup(string gid)
		{
			foreach (Group group in Group.GroupList)
			{
				if (group.groupID == gid)
				{
					return group;
				}
			}
			return null;
		}

		public static void AddFriend(string gid, string uid)
		{
			Friend friendByUID = Friend.GetFriendByUID(uid);
			Group group = Group.GetGroup(gid);
			if (friendByUID != null && group != null)
			{
				group.friendList.Add(friendByUID);
				friendByUID.owner = group;
			}
		}
	}
}
