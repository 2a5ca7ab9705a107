/*
 * Creates the main window without showing it, makes its closing end the program, opens the licence
 * window, then runs the message loop.
 */
using System;
using System.Windows.Forms;

namespace PTSLicense
{
	public static class Program
	{
		#region Method: Main()

		[STAThread]
		public static void Main()
		{
			MainWindow.Instance = new MainWindow();
			MainWindow.Instance.FormClosed += (Sender, Args) => Application.Exit();
			new PTSLicenseForm();
			Application.Run();
		}

		#endregion
	}
}
