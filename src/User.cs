/*
 * Parses the LSIN reply tokens into the logged-in user's profile and stores it in the static
 * LoginUser, which NetworkHandle reads for the user's id and nick. When token 12 is "N" the id
 * comes from token 14; otherwise it comes from token 15.
 */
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
		public User(string[] tokens, bool isOffline)
		{
			this.uid = tokens[2];
			this.name = tokens[3];
			if (tokens[4] == "%00")
			{
				this.nick = tokens[3];
			}
			else
			{
				this.nick = tokens[4];
				this.nick = this.nick.Replace("%20", " ");
			}
			this.phone = tokens[5];
			this.ticket = tokens[7];
			this.cyNum = tokens[8];
			if (tokens[12] == "N")
			{
				this.id = tokens[14];
			}
			else
			{
				this.id = tokens[15];
			}
			this.status = (isOffline ? 'X' : 'O');
			LoginUser = this;
		}
	}
}
