// Stand-in for the device's on-screen keyboard panel (Microsoft.WindowsCE.Forms.InputPanel):
// there is no keyboard panel here; it keeps the Enabled state and reports the desktop less a keyboard strip.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		const int KEYBOARD_HEIGHT = 80;
		bool enabled;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled == value)
					return;
				enabled = value;
				if (EnabledChanged != null)
					EnabledChanged(this, EventArgs.Empty);
			}
		}

		public Rectangle VisibleDesktop
		{
			get
			{
				Rectangle area = Screen.PrimaryScreen.WorkingArea;
				if (enabled)
					area.Height -= KEYBOARD_HEIGHT;
				return area;
			}
		}
	}
}
