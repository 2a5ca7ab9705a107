// Stand-in for the two licence servers that the licence window asks (Globals.WSBURL and Globals.WSBURLNEW), which cannot be had here.
// It listens on this machine only, on the port that Globals names, answers both servers' addresses, and always refuses:
// no reply begins with Globals.RMVNO, and nothing makes it grant a licence.
using System;
using System.IO;
using System.Net;

namespace LicenseServer
{
	public static class Program
	{
		#region Method: Main()

		public static void Main()
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:47613/");
			listener.Start();
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string server = context.Request.Url.AbsolutePath.Trim('/');
				string message = "The " + server + " server refuses " + context.Request.QueryString["user"] + ", account " + context.Request.QueryString["account"] + ".";
				Console.WriteLine(message);
				using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
				{
					writer.Write("REFUSED\r\n\r\n" + message + "\r\n");
				}
			}
		}

		#endregion
	}
}
