/*
 * Starts the client by running MainForm on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace ZaldeNex
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
