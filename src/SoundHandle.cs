/*
 * Plays notification sounds stored as wav files in a "sound" folder next to the running assembly's
 * module. Each public method picks a file and passes it to SoundPlay, which does nothing while the
 * main form's soundPlay flag is off. Otherwise it reuses one Windows Media Player COM object,
 * created on the first play. Dispose releases that object, and a later play creates a new one.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using WMPLib;

namespace ZaldeNex
{
    public class SoundHandle
    {
        const string SOUND_PATH = "sound";
        MainForm main;
        /// <summary>
        /// Null until the first sound plays, and null again after Dispose.
        /// </summary>
        private WindowsMediaPlayer player;

        public SoundHandle(MainForm main)
        {
            this.main = main;
        }

        public void SoundPlayLogin()
        {
            SoundPlay("login.wav");
        }

        public void SoundPlayBuddyLogin()
        {
            SoundPlay("buddy_login.wav");
        }

        public void SoundPlayMiniHompy()
        {
            SoundPlay("minihompy.wav");
        }

        public void SoundPlayRecvChat()
        {
            SoundPlay("recv_chat.wav");
        }

        public void SoundPlayRecvMail()
        {
            SoundPlay("recv_mail.wav");
        }

        public void SoundPlayRecvMemo()
        {
            SoundPlay("recv_memo.wav");
        }

        public void SoundPlayTransComp()
        {
            SoundPlay("trans_comp.wav");
        }
        
        private void SoundPlay(string str)
        {
            // The flag is read on every call, so switching it takes effect on the next sound, and
            // no player is created while sound is off.
            if (!main.soundPlay)
                return;

            if (player == null)
            {
                player = new WindowsMediaPlayerClass();
            }

            // The file is looked up in the "sound" subfolder of the directory that holds the first
            // module of the running assembly. Setting URL on the shared player replaces any sound
            // that is still playing.
            str = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\" + SOUND_PATH + "\\" + str;
            player.URL = str;
            player.settings.volume = 100;
            player.controls.play();
        }

		public void Dispose()
		{
			releaseCOMObjects();
		}	

		/// <summary>
		/// The object is released with FinalReleaseComObject only when it is a COM object, and the
		/// field is nulled either way so the next SoundPlay creates a new player.
		/// </summary>
		private void releaseCOMObjects()
		{
            if (player != null)
            {
                if (Marshal.IsComObject(player))
                    Marshal.FinalReleaseComObject(player);
                player = null;
                GC.Collect();
            }
		}
    }
}
