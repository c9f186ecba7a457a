namespace ZaldeNex
{
	using System;

	public class User
	{
		public static User LoginUser;
		public string uid;
		public string name;
		public string nick;
		public string phone;
		public string ticket;
		public string cyNum;
		public string id;
		public char status;
		public User(string[] tmp, bool isOffline)
		{
			this.uid = tmp[2];
			this.name = tmp[3];
			if (tmp[4] == "%00")
			{
				this.nick = tmp[3];
			}
			else
			{
				this.nick = tmp[4];
				this.nick = this.nick.Replace("%20", " ");
			}
			this.phone = tmp[5];
			this.ticket = tmp[7];
			this.cyNum = tmp[8];
			if (tmp[12] == "N")
			{
				this.id = tmp[14];
			}
			else
			{
				this.id = tmp[15];
			}
			this.status = (isOffline ? 'X' : 'O');
			LoginUser = this;
		}
	}
}
