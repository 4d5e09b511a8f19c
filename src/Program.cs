/*
 * Runs frmMain, with visual styles, as the application's main window.
 */
using System;
using System.Windows.Forms;

namespace DllRegister
{
	static class Program
	{
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.Run(new frmMain());
		}
	}
}
