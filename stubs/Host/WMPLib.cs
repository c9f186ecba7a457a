// Stand-in for the media player (WMPLib): nothing is opened or played;
// play() writes "play <URL>" to standard error so a run shows which sound would sound.
using System;

namespace WMPLib
{
	public interface WindowsMediaPlayer
	{
		string URL { get; set; }
		Settings settings { get; }
		Controls controls { get; }
	}

	public class Settings
	{
		public int volume;
	}

	public class Controls
	{
		WindowsMediaPlayer player;

		public Controls(WindowsMediaPlayer player)
		{
			this.player = player;
		}

		public void play()
		{
			Console.Error.WriteLine("play " + player.URL);
		}
	}

	public class WindowsMediaPlayerClass : WindowsMediaPlayer
	{
		Settings playerSettings = new Settings();
		Controls playerControls;

		public WindowsMediaPlayerClass()
		{
			playerControls = new Controls(this);
		}

		public string URL { get; set; }
		public Settings settings { get { return playerSettings; } }
		public Controls controls { get { return playerControls; } }
	}
}
