/*
 * Builds group records from GLST lines and keeps them in a static list. Friends are attached to a
 * group by group id and uid, and each friend's owner is set to the last group it was added to.
 * AddFriend does nothing when either lookup fails, and that includes blocked friends, because
 * GetFriendByUID searches only FriendList.
 */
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
		public Group(string[] tokens)
		{
			this.friendList = new List<Friend>();
			this.groupID = tokens[5];
			this.name = tokens[6];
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
			Friend friend = Friend.GetFriendByUID(uid);
			Group group = Group.GetGroup(gid);
			if (friend != null && group != null)
			{
				group.friendList.Add(friend);
				friend.owner = group;
			}
		}
	}
}
