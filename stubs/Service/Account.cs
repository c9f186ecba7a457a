// Part of the stand-in for the messenger service (see MessengerService.cs): one account of
// stubs/accounts.txt, with its friend groups and the live state of its SMS count and ticket.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MessengerStandIn
{
	public class Account
	{
		public string id, password, uid, name, nick, phone, email, birthday, lunar, homepage;
		public int freeSms;
		public string ticket;
		/// <summary>Each group is gid, name, then the member ids.</summary>
		public List<string[]> groups = new List<string[]>();
		public List<string> blocked = new List<string>();

		/// <summary>True when the id is a member of one of this account's groups.</summary>
		public bool Lists(string friendId)
		{
			foreach (string[] group in groups)
			{
				if (Array.IndexOf(group, friendId, 2) != -1)
					return true;
			}
			return false;
		}

		/// <summary>The friends in group order, each once, then the blocked ones.</summary>
		public List<string> FriendIds()
		{
			List<string> ids = new List<string>();
			foreach (string[] group in groups)
			{
				for (int i = 2; i < group.Length; i++)
				{
					if (!ids.Contains(group[i]))
						ids.Add(group[i]);
				}
			}
			foreach (string id in blocked)
			{
				if (!ids.Contains(id))
					ids.Add(id);
			}
			return ids;
		}

		public static Dictionary<string, Account> Load(string path)
		{
			Dictionary<string, Account> accounts = new Dictionary<string, Account>();
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] t = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length == 0 || t[0].StartsWith("#"))
					continue;
				for (int i = 0; i < t.Length; i++)
				{
					if (t[i] == "-")
						t[i] = "";
				}
				if (t[0] == "user")
				{
					Account a = new Account();
					a.id = t[1]; a.password = t[2]; a.uid = t[3]; a.name = t[4]; a.nick = t[5];
					a.phone = t[6]; a.email = t[7]; a.birthday = t[8]; a.lunar = t[9]; a.homepage = t[10];
					a.freeSms = int.Parse(t[11]);
					accounts[a.id] = a;
				}
				else if (t[0] == "group")
				{
					string[] group = new string[t.Length - 2];
					Array.Copy(t, 2, group, 0, group.Length);
					accounts[t[1]].groups.Add(group);
				}
				else if (t[0] == "block")
				{
					accounts[t[1]].blocked.Add(t[2]);
				}
			}
			return accounts;
		}
	}
}
