/*
 * Drives the whole program in this process through its real entry point, with the licence server
 * program listening on a background thread. The tests check what the licence window shows, which
 * requests reach the server, which message boxes appear and which login file is left behind. Each
 * test gets new temporary folders for the program's local and roaming data and captures console
 * output, where the server writes one line per request. Run resets the form's static fields,
 * starts Program.Main, and uses a UI-thread timer to run the test's action once and to read and
 * close message boxes. Tests run one at a time because they share Globals, the console and the one
 * server thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PTSLicense.Tests
{
	public class PTSLicenseFormTests : IDisposable
	{
		#region Set-up

		/// <summary>
		/// Kept so Dispose can undo a test that points the servers at a port where nothing listens.
		/// </summary>
		private static readonly string firstServer = Globals.WSBURL;
		private static readonly string secondServer = Globals.WSBURLNEW;
		/// <summary>
		/// xUnit builds one instance per test, so each test gets its own random folder.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly StringWriter requests = new StringWriter();

		/// <summary>
		/// Runs once for the class; the listener loops forever, so a background thread keeps it
		/// from holding the process open.
		/// </summary>
		static PTSLicenseFormTests()
		{
			//the licence-server stand-in, in this process
			new Thread(LicenseServer.Program.Main) { IsBackground = true }.Start();
		}

		public PTSLicenseFormTests()
		{
			//the program's folders in a new temporary folder; the stand-in's lines kept
			Globals.appDataFolder = Path.Combine(folder, "local");
			Globals.roamingAppDataFolder = Path.Combine(folder, "roaming");
			// Console.SetOut is process-wide, so the server thread's WriteLine calls land in this
			// test's writer.
			Console.SetOut(requests);
		}

		public void Dispose()
		{
			// Globals outlives each test, so the addresses are put back here.
			Globals.WSBURL = firstServer;
			Globals.WSBURLNEW = secondServer;
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Starts the program as Main does and runs Act on the licence window once its message loop is up;
		/// returns the texts of the message boxes shown (Mono's MessageBoxForm keeps it in msgbox_text), each closed as it opens. Act must end the program.
		/// </summary>
		private List<string> Run(Action<PTSLicenseForm> Act)
		{
			//the form's saved state as in a new process
			foreach (FieldInfo field in typeof(PTSLicenseForm).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(Field => !Field.IsLiteral))
			{
				// Each non-constant private static field is taken to be a string, a bool or a
				// DateTime, and gets "", false or DateTime.MinValue.
				field.SetValue(null, field.FieldType == typeof(string) ? "" : field.FieldType == typeof(bool) ? (object)false : DateTime.MinValue);
			}
			List<string> boxes = new List<string>();
			Exception error = null;
			int ticks = 0;
			// This timer ticks on the UI thread's message loop, so its handler can touch forms
			// directly; at 100 ms, 300 ticks give the program about 30 seconds to end.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (Sender, Args) =>
			{
				// Message boxes are found by class name among the open forms.
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(Form => Form.GetType().Name == "MessageBoxForm");
				if (box != null)
				{
					boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
					// Closing it lets the program's waiting MessageBox.Show return.
					box.Close();
				}
				else if (ticks++ == 0)
				{
					// ticks counts only ticks with no box open; on the first one the loop is up,
					// and exactly one licence window must exist.
					PTSLicenseForm form = Application.OpenForms.OfType<PTSLicenseForm>().Single();
					// BeginInvoke runs Act after this handler returns; an exception is kept and
					// the loop stopped so Run can rethrow it.
					form.BeginInvoke((Action)(() => { try { Act(form); } catch (Exception Ex) { error = Ex; Application.Exit(); } }));
				}
				else if (ticks == 300)
				{
					error = new TimeoutException("the program did not end");
					Application.Exit();
				}
			};
			timer.Start();
			// Returns only when Application.Exit ends the loop, from the program's own closing or
			// from this timer.
			Program.Main();
			timer.Dispose();
			// Rethrown on the test thread so xUnit reports it.
			if (error != null) { throw error; }
			return boxes;
		}

		private static void Submit(PTSLicenseForm Form, string Username, string AccountNumber)
		{
			// The first text box in Controls is filled as the login and the last as the account
			// number.
			Form.Controls.OfType<TextBox>().First().Text = Username;
			Form.Controls.OfType<TextBox>().Last().Text = AccountNumber;
			// Clicks the accept button, as pressing Enter would.
			Form.AcceptButton.PerformClick();
		}

		private static string[] Fields(PTSLicenseForm Form)
		{
			return Form.Controls.OfType<TextBox>().Select(TextBox => TextBox.Text).ToArray();
		}

		private static void SaveLogin(string Folder, string Username, string AccountNumber)
		{
			Directory.CreateDirectory(Folder);
			// Two lines, login then account number.
			File.WriteAllLines(Path.Combine(Folder, "subscription.txt"), new[] { Username, AccountNumber });
		}

		private static string Refusal(string Server, string Username, string AccountNumber)
		{
			// The same text the server program writes to the console and into its reply.
			return "The " + Server + " server refuses " + Username + ", account " + AccountNumber + ".";
		}

		#endregion

		#region Start

		[Fact]
		public void StartShowsTheLicenceWindowAndKeepsTheMainWindowClosed()
		{
			// Both start opposite to the expected values, so a test whose Act never ran cannot
			// pass.
			bool shown = false, mainShown = true;
			string[] labels = null, fields = null;
			List<string> boxes = Run(Form =>
			{
				shown = Form.Visible;
				mainShown = MainWindow.Instance.Visible;
				labels = Form.Controls.OfType<Label>().Select(Label => Label.Text).ToArray();
				fields = Fields(Form);
				Form.CancelButton.PerformClick();
			});
			Assert.True(shown);
			Assert.False(mainShown);
			Assert.Contains("Login:", labels);
			Assert.Contains("Account Number:", labels);
			Assert.Equal(new[] { "", "" }, fields);
			Assert.Empty(boxes);
			// With no saved login, nothing is sent before Cancel.
			Assert.Equal("", requests.ToString());
		}

		[Fact]
		public void StartWithASavedLoginFillsItInAndShowsTheRefusalInRed()
		{
			SaveLogin(Globals.roamingAppDataFolder, "alice", "12345");
			string[] fields = null;
			string status = null;
			Run(Form =>
			{
				fields = Fields(Form);
				status = Form.Controls.OfType<Label>().Single(Label => Label.ForeColor == Color.Red).Text;
				Form.CancelButton.PerformClick();
			});
			// The saved login comes back upper-cased, and the refusal shown is the second
			// server's.
			Assert.Equal(new[] { "ALICE", "12345" }, fields);
			Assert.Equal(Refusal("second", "ALICE", "12345"), status);
		}

		#endregion

		#region Submit

		[Fact]
		public void SubmittingANewLoginAsksTheFirstThenTheSecondServerAndEndsTheProgram()
		{
			List<string> boxes = Run(Form => Submit(Form, "bob", "678"));
			// One console line per request, in order: the first server is asked before the second.
			Assert.Equal(new[] { Refusal("first", "BOB", "678"), Refusal("second", "BOB", "678") }, requests.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
			Assert.Single(boxes);
			Assert.StartsWith(" - Invalid login credentials: " + Refusal("second", "BOB", "678") + " Please verify", boxes[0]);
			Assert.False(MainWindow.Instance.Visible);
		}

		[Fact]
		public void SubmittingWithAnEmptyFieldSendsNoRequest()
		{
			List<string> boxes = Run(Form => Submit(Form, "bob", ""));
			// An empty account number stops the check before any server is asked, so the box has
			// nothing between the two spaces.
			Assert.Equal("", requests.ToString());
			Assert.Single(boxes);
			Assert.StartsWith(" - Invalid login credentials:  Please verify", boxes[0]);
		}

		[Fact]
		public void SubmittedLoginIsSavedEvenWhenRefusedAndFilledInAtTheNextStart()
		{
			// This run's refused login is written to the file the second run reads.
			Run(Form => Submit(Form, "bob", "678"));
			string[] fields = null;
			Run(Form =>
			{
				fields = Fields(Form);
				Form.CancelButton.PerformClick();
			});
			Assert.Equal(new[] { "BOB", "678" }, fields);
		}

		[Fact]
		public void StartCarriesTheOldLoginFileIntoTheNewOne()
		{
			// Only the local folder holds a login; the run must copy it, upper-cased, into the
			// roaming folder.
			SaveLogin(Globals.appDataFolder, "carol", "999");
			string[] fields = null;
			Run(Form =>
			{
				fields = Fields(Form);
				Form.CancelButton.PerformClick();
			});
			Assert.Equal(new[] { "CAROL", "999" }, fields);
			Assert.Equal(new[] { "CAROL", "999" }, File.ReadAllLines(Path.Combine(Globals.roamingAppDataFolder, "subscription.txt")));
		}

		#endregion

		#region Servers and debug mode

		[Fact]
		public void DebugModeShowsEachAddressAskedAndItsReply()
		{
			Directory.CreateDirectory(Globals.appDataFolder);
			// An empty file named debug in the local folder turns on debug mode.
			File.WriteAllText(Path.Combine(Globals.appDataFolder, "debug"), "");
			SaveLogin(Globals.roamingAppDataFolder, "alice", "12345");
			List<string> boxes = Run(Form => Form.CancelButton.PerformClick());
			Assert.Equal(2, boxes.Count);
			// The first box holds the address asked, ending with the account number, followed by
			// the raw reply split at its CRLFs.
			string[] first = boxes[0].Split(new[] { "\r\n" }, StringSplitOptions.None);
			Assert.Contains("ALICE", first[0]);
			Assert.EndsWith("12345", first[0]);
			Assert.Equal(new[] { "REFUSED", "", Refusal("first", "ALICE", "12345"), "" }, first.Skip(1));
			Assert.Contains(Refusal("second", "ALICE", "12345"), boxes[1]);
		}

		[Fact]
		public void WithNoServerAnsweringTheErrorIsShownInDebugModeAndSubmitEndsInTheMessageBox()
		{
			// Nothing listens on port 1, so both requests fail.
			Globals.WSBURL = Globals.WSBURL.Replace("47613", "1");
			Globals.WSBURLNEW = Globals.WSBURLNEW.Replace("47613", "1");
			Directory.CreateDirectory(Globals.appDataFolder);
			File.WriteAllText(Path.Combine(Globals.appDataFolder, "debug"), "");
			SaveLogin(Globals.roamingAppDataFolder, "alice", "12345");
			bool shown = false;
			List<string> boxes = Run(Form =>
			{
				shown = Form.Visible;
				Submit(Form, "bob", "678");
			});
			Assert.True(shown);
			Assert.Equal(5, boxes.Count);
			// None of the first four boxes carries a CRLF, so none holds a server reply; the fifth
			// is the submit's message with an empty reply.
			Assert.All(boxes.Take(4), Box => Assert.DoesNotContain(Globals.EOL, Box));
			Assert.StartsWith(" - Invalid login credentials:  Please verify", boxes[4]);
		}

		#endregion

		#region Licensing link

		[Fact]
		public void LicensingLinkAsksToOpenTheLicensingPage()
		{
			//Mono first runs the address as a program path below the working directory (its xdg-open fallback fails: mono/mono#19836),
			//so an executable of this test's at that path keeps the address it was run as
			string address = "http://www.licensing-portal.example/?page_id=2424";
			string opened = Path.Combine(folder, "opened");
			// Path.Combine keeps the address's slashes, so the script's nested directories are
			// made under the folder.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, address)));
			// A shell script that writes the path it was run as into the opened file.
			File.WriteAllText(Path.Combine(folder, address), "#!/bin/sh\necho \"$0\" > '" + opened + "'\n");
			Process.Start("chmod", "+x '" + Path.Combine(folder, address) + "'").WaitForExit();
			string directory = Environment.CurrentDirectory, text = null;
			// The lookup is relative to the working directory, so it is switched to the folder for
			// the run and restored after.
			Environment.CurrentDirectory = folder;
			Run(Form =>
			{
				LinkLabel link = Form.Controls.OfType<LinkLabel>().Single();
				text = link.Text;
				// The link must span the whole label text.
				Assert.Equal(new[] { 0, text.Length }, new[] { link.Links[0].Start, link.Links[0].Length });
				// Invoked by reflection to raise LinkClicked as a click would.
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
				Form.CancelButton.PerformClick();
			});
			Environment.CurrentDirectory = directory;
			// The script runs in another process, so its output is polled for up to 50 × 100 ms =
			// 5 seconds.
			for (int i = 0; i < 50 && !File.Exists(opened); i++) { Thread.Sleep(100); }
			Assert.NotEqual("", text);
			Assert.Equal(Path.Combine(folder, address), File.ReadAllText(opened).Trim());
		}

		#endregion
	}
}
