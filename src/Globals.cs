using System;
using System.IO;

namespace PTSLicense
{
	public static class Globals
	{
		#region Folders

		//the program's folders under the user's local and roaming application data
		public static string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PTSLicense");
		public static string roamingAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PTSLicense");

		#endregion

		#region Settings

		//the empty setting, and the two line ends a server reply may use
		public const string blankSetting = "";
		public const string EOL = "\r\n";
		public const string EOL2 = "\n";

		//the licence servers (rot13, as RotConfidential reads them): the first and the second server's address up to the username,
		//and the part between username and password; both point at the stand-in in stubs/LicenseServer on port 47613
		public static string WSBURL = "uggc://127.0.0.1:47613/svefg?hfre=";
		public static string WSBURLNEW = "uggc://127.0.0.1:47613/frpbaq?hfre=";
		public static string WSC = "&nppbhag=";

		//the word that begins a licensed reply
		public const string RMVNO = "LICENSED";

		#endregion
	}
}
