/*
 * Holds one memo's date, friend, text and declared byte length.
 */
namespace ZaldeNex
{
	public class Memo
	{
		public string date;
		public Friend friend;
		public string content;
		public int length;
	}
}
