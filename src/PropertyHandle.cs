/*
 * Keeps MainForm's saved settings and the login server's address as key=value lines in
 * ZaldeNex.properties, in the folder of the running assembly's first module. LoadProperty reads
 * every line into a dictionary, then sets the MainForm fields and NetworkBase.LOGIN_IP and
 * LOGIN_PORT, using a default for each missing key or when there is no file. SaveProperty writes
 * the same ten keys back from those fields, so the next load restores them.
 */
namespace ZaldeNex
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Keeps MainForm's "properties" region and the login server's address in a plain
	/// key=value file beside the program.
	/// </summary>
	public class PropertyHandle
	{
		private const string PROPERTY_FILE = "ZaldeNex.properties";
		private MainForm main;

		public PropertyHandle(MainForm main)
		{
			this.main = main;
		}

		private string GetPath()
		{
			// The folder and file name are joined with a backslash.
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + PROPERTY_FILE;
		}

		public void LoadProperty()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (File.Exists(GetPath()))
			{
				foreach (string line in File.ReadAllLines(GetPath()))
				{
					// Only the first '=' splits a line, so "pw=a=b" gives pw the value "a=b". A
					// line with no '=', or one that starts with '=', is skipped, and a repeated
					// key keeps its last value.
					int idx = line.IndexOf('=');
					if (idx > 0)
						values[line.Substring(0, idx).Trim()] = line.Substring(idx + 1).Trim();
				}
			}
			main.defaultURL = Get(values, "defaultURL", "");
			// Only the exact text "true" sets a flag, so "True" reads as false.
			main.useDefaultConnect = Get(values, "useDefaultConnect", "false") == "true";
			main.id1 = Get(values, "id1", "");
			main.id2 = Get(values, "id2", "");
			main.pw = Get(values, "pw", "");
			// int.Parse throws when a key is present but not a number, such as an empty
			// "howToGrouping=".
			main.howToFriendNameShow = int.Parse(Get(values, "howToFriendNameShow", "0"));
			main.howToGrouping = int.Parse(Get(values, "howToGrouping", "0"));
			main.soundPlay = Get(values, "soundPlay", "true") == "true";
			NetworkBase.LOGIN_IP = Get(values, "loginIP", "");
			NetworkBase.LOGIN_PORT = int.Parse(Get(values, "loginPort", "0"));
		}

		private string Get(Dictionary<string, string> values, string key, string defaultValue)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public void SaveProperty()
		{
			string[] lines = new string[]
			{
				"defaultURL=" + main.defaultURL,
				"useDefaultConnect=" + (main.useDefaultConnect ? "true" : "false"),
				"id1=" + main.id1,
				"id2=" + main.id2,
				"pw=" + main.pw,
				"howToFriendNameShow=" + main.howToFriendNameShow,
				"howToGrouping=" + main.howToGrouping,
				"soundPlay=" + (main.soundPlay ? "true" : "false"),
				"loginIP=" + NetworkBase.LOGIN_IP,
				"loginPort=" + NetworkBase.LOGIN_PORT
			};
			// WriteAllLines replaces the whole file, so any key not in this list is dropped.
			File.WriteAllLines(GetPath(), lines);
		}
	}
}
