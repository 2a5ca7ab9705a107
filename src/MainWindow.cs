using System.Linq;
using System.Windows.Forms;

namespace PTSLicense
{
	public class MainWindow : System.Windows.Forms.Form
	{
		#region Local Variables

		public static MainWindow Instance;

		private bool isLicensed = false;

		#endregion

		#region Method: DoFormResult()

		/// <summary>
		/// The licence window's result: 1 closes it and opens the main window; 0 ends the program unless it is already licensed.
		/// </summary>
		public void DoFormResult(int Result)
		{
			if (Result == 1)
			{
				isLicensed = true;
				Application.OpenForms.OfType<PTSLicenseForm>().First().Close();
				Show();
			}
			else if (!isLicensed)
			{
				Application.Exit();
			}
		}

		#endregion
	}
}
