/*
 * Shows a login window for a subscription username and account number, checks them against up to
 * two web addresses and reports the outcome to MainWindow.Instance.DoFormResult. The constructor
 * loads saved credentials, moves credentials from an old subscription file to a new location when
 * needed, runs a first check and then builds and shows the form. Submitting re-checks only when
 * the entered values differ from those last used, otherwise it reuses the cached licence state.
 * License state, credentials and the last-verified cache are static, so they are shared by every
 * instance of the form and survive when it is rebuilt. A successful submit writes an activation
 * file, and every new form deletes it first.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.Net;

namespace PTSLicense
{
	/// <summary>
	/// Login form whose static fields hold the licence result between calls of
	/// VerifyWebReportFromUserAndPass and LoginFormText.
	/// </summary>
	public class PTSLicenseForm : System.Windows.Forms.Form
	{
		#region Local Variables

		//license state
		private static bool isLicensed = false;
		/// <summary>
		/// Set only when the second server accepts the login. When it is set, the status label asks
		/// the user to re-check the credentials.
		/// </summary>
		private static bool isLoginValid = false;
		/// <summary>
		/// Fields 3 to 5 of a licensed response, shown in the status label; each is reset to
		/// Globals.blankSetting on every fresh check.
		/// </summary>
		private static string responseLine5 = "";
		private static string responseLine3 = "";
		private static string responseLine4 = "";
		/// <summary>
		/// Third line of a rejected response, shown in red when not licensed.
		/// </summary>
		private static string failureMessage = "";

		//saved login (subscription file)
		private static string savedUsername = "";
		/// <summary>
		/// Credentials as stored in the new-location subscription file, trimmed and upper-cased
		/// when read.
		/// </summary>
		private static string savedPassword = "";

		//current login
		private static string username = "";
		private static string password = "";

		//the license form
		private Form licenseForm;

		//the buttons
		private Button submitButton;
		private Button cancelButton;

		//the labels
		private Label headerLabel;
		private LinkLabel licenseLinkLabel;
		private Label copyrightLabel;
		private Label statusLabel;
		private Label promptLabel;
		private Label loginLabel;
		private Label passwordLabel;

		//the edit boxes
		private TextBox usernameTextBox;
		private TextBox passwordTextBox;

		//last verification
		private static System.DateTime lastVerifiedDate = System.DateTime.MinValue;
		/// <summary>
		/// Cache key: a check is skipped when the username and password match these and
		/// lastVerifiedDate is today.
		/// </summary>
		private static string lastVerifiedUsername = "";
		private static string lastVerifiedPassword = "";

		//in-app activation variables
		private const string PowerTrendSystemFolder = @"C:\Power Trend System";

		private string applicationName = "";
		/// <summary>
		/// Credentials that were current before the last change, compared with the text boxes to
		/// decide whether a submit needs a new check.
		/// </summary>
		private string previousUsername = "";
		private string previousPassword = "";

		private const string PowerEminiAlertsFolder = @"C:\PowerEminiAlerts";

		private const int ReservedSetting = 4;
		#endregion

		#region Required Designer Variables

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox1;

		/// <summary>
		/// Old location, read only by a blank call to VerifyWebReportFromUserAndPass; the new
		/// location in the roaming folder is the one read and written.
		/// </summary>
		public string GetSubscriptionFileOld() { return Globals.appDataFolder + @"\subscription.txt"; }
		public string GetSubscriptionFileNew() { return Globals.roamingAppDataFolder + @"\subscription.txt"; }

		#endregion

		public PTSLicenseForm()
		{
			InitializeComponent();
			// Clears any activation marker from an earlier run, so only a successful submit in
			// this form recreates it.
			DeleteActivationFile();

			// licenseForm is an instance field, so it is always null here and becomes this form.
			if (licenseForm == null)
			{
				licenseForm = this;
			}

			//get the saved user name and password
			GetLoginFromFile();
			// Takes the static username and password as they stand before this constructor
			// verifies anything.
			previousUsername = username;
			previousPassword = password;

			//a blank call loads the old file
			VerifyWebReportFromUserAndPass(Globals.blankSetting, Globals.blankSetting);
			// No new-location file was found, so whatever the blank call read from the old file is
			// copied over and written to the roaming folder.
			if (savedUsername == Globals.blankSetting && savedPassword == Globals.blankSetting)
			{
				savedUsername = username;
				savedPassword = password;

				//save to new location
				WriteLoginToFile();
			}

			// Replaces the current login with the saved one, normalised.
			CleanUpLogin();

			//blank these out so they are clean slate for the new verify call
			lastVerifiedUsername = Globals.blankSetting;
			// Because the blank call already stamped today's date, clearing these is what forces
			// the next call to contact the server again.
			lastVerifiedPassword = Globals.blankSetting;

			//show for the first time
			VerifyWebReportFromUserAndPass(username, password);

			//set up and show the form
			LoginFormText();

		}

		#region Method: DeleteFile()
		private void DeleteFile(string FileName)
		{
			try { File.Delete(FileName); } catch (Exception) { }
		}
		#endregion

		#region Methods for Login-related events

		private void GetLoginSaveItInAndVerify(object Sender, System.EventArgs Args)
		{
			// Trimming and upper-casing matches the stored form, so unchanged input compares equal
			// to previousUsername and previousPassword.
			string UserLib = usernameTextBox.Text.Trim().ToUpper();
			string PassLib = passwordTextBox.Text.Trim().ToUpper();

			//if the account info has changed, overwrite the login file with the new login info
			if ( !previousUsername.Equals(UserLib) || !previousPassword.Equals(PassLib)  )
			{
				//change the login info
				SetLoginInfo(UserLib, PassLib);

				//overwrite with new login info (even if still not verified)
				try
				{
					// Rewrites the new-location file with the entered values whether or not
					// SetLoginInfo already wrote it, ignoring any failure.
					StreamWriter g = new StreamWriter(GetSubscriptionFileNew());
					g.WriteLine(UserLib);
					g.WriteLine(PassLib);
					g.Close();
				} 
				catch (Exception) { }

				//save parent username and password
				previousUsername = username;
				previousPassword = password;

				//clean the login
				username = Globals.blankSetting;
				password = Globals.blankSetting;
				lastVerifiedUsername = Globals.blankSetting;
				lastVerifiedPassword = Globals.blankSetting;

				//(re)verify
				VerifyWebReportFromUserAndPass(UserLib, PassLib);

				if (isLicensed)
				{
					MessageBox.Show(applicationName + @" - Your login credentials were verified.  Please click 'close window' to get started!", applicationName + @" - PowerTrend System License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					// Writes the activation file before reporting success.
					PrepAppForWebAccessAndSetData();
					CloseLoginForm();
					return;
				}

				MessageBox.Show(applicationName + @" - Invalid login credentials: " + failureMessage + @" Please verify that you have entered your username and password correctly, then click 'submit credentials' to try again.", applicationName + @" - PowerTrend System License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				DenyCloseLoginForm();
				return;
			}

			//credentials are the same as before, and did not attempt a server connection
			if (isLicensed)
			{
				PrepAppForWebAccessAndSetData();
				CloseLoginForm();
				return;
			}

			DenyCloseLoginForm();
		}

		/// <summary>
		/// Used by the Cancel button and also by FormClosed, so closing the window reports the same
		/// result as Cancel.
		/// </summary>
		private void CancelExitApp(object Sender, System.EventArgs Args)
		{
			DenyCloseLoginForm();
		}

		#endregion

		#region Method: (private) InitializeComponent()

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PTSLicenseForm));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			//
			// pictureBox1
			// 
			this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(300, 35);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// LicenseForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(499, 262);
			this.Controls.Add(this.pictureBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PowerEDGE";
			this.Text = "";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		#region Method: Dispose()

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Method: (private) PrepAppForWebAccessAndSetData()

		/// <summary>
		/// Writes the current username into activation.txt, creating the app data folder if needed;
		/// failures are silently ignored.
		/// </summary>
		private void PrepAppForWebAccessAndSetData()
		{
			try
			{
				Directory.CreateDirectory(Globals.appDataFolder);
				StreamWriter g = new StreamWriter(Globals.appDataFolder + @"\activation.txt");
				g.WriteLine("" + username);
				g.Close();
			}
			catch (Exception) { }
		}

		private void DeleteActivationFile()
		{
			if (File.Exists(Globals.appDataFolder + @"\activation.txt"))
			{
				try { File.Delete(Globals.appDataFolder + @"\activation.txt"); } catch (Exception) { }
			}
		}
		#endregion

		#region Method: (private) LoginFormText()

		/// <summary>
		/// Builds or updates every control and shows the form. Each control is created only if
		/// null, so the method can run again without replacing controls. The status label reflects
		/// the state left by the last verification.
		/// </summary>
		private void LoginFormText()
		{
			String msg;

			// The form is hidden while its controls are set up and shown again at the end.
			HideLoginForm();

			//the title bar
			licenseForm.Text = applicationName + @" - PowerTrend System License";

			//the form size
			licenseForm.Size = new System.Drawing.Size(480, 440);

			//the form options
			licenseForm.StartPosition = FormStartPosition.CenterScreen;
			licenseForm.TopMost = true;
			licenseForm.FormBorderStyle = FormBorderStyle.FixedSingle;
			licenseForm.MinimizeBox = false;
			licenseForm.MaximizeBox = false;
			licenseForm.ShowIcon = true;

			this.pictureBox1.Location = new System.Drawing.Point(20, 10);

			//"Login" edit box
			if (usernameTextBox == null) { usernameTextBox = new TextBox(); }
			usernameTextBox.Text = username.Trim().ToUpper();
			usernameTextBox.Size = new System.Drawing.Size(130, 30);
			licenseForm.Controls.Add(usernameTextBox);
			usernameTextBox.Location = new System.Drawing.Point(100, 200);
			usernameTextBox.Visible = true;

			//"Password" edit box
			if (passwordTextBox == null) { passwordTextBox = new TextBox(); }
			passwordTextBox.Text = password.Trim().ToUpper();
			passwordTextBox.Size = new System.Drawing.Size(130, 30);
			licenseForm.Controls.Add(passwordTextBox);
			passwordTextBox.Location = new System.Drawing.Point(300, 200);

			//the cancel button
			if (cancelButton == null) { cancelButton = new Button(); }
			cancelButton.Text = "Cancel";
			cancelButton.Size = new System.Drawing.Size(70, 25);
			licenseForm.Controls.Add(cancelButton);
			licenseForm.CancelButton = cancelButton;
			cancelButton.Location = new System.Drawing.Point(280, 360);

			//the submit button
			if (submitButton == null) { submitButton = new Button(); }
			submitButton.Text = "Submit";
			submitButton.Size = new System.Drawing.Size(70, 25);
			licenseForm.Controls.Add(submitButton);
			licenseForm.AcceptButton = submitButton;
			submitButton.Location = new System.Drawing.Point(380, 360);

			//the header label
			if (headerLabel == null) { headerLabel = new Label(); }
			headerLabel.Text = "";
			headerLabel.Size = new System.Drawing.Size(450, 30);
			headerLabel.Font = new Font("Arial", 12, FontStyle.Bold);
			headerLabel.ForeColor = Color.DimGray;
			licenseForm.Controls.Add(headerLabel);
			headerLabel.Location = new System.Drawing.Point(25, 80);

			//the link label
			if (licenseLinkLabel == null) { licenseLinkLabel = new LinkLabel(); }
			licenseLinkLabel.Text = "Licensing information";
			licenseLinkLabel.Size = new System.Drawing.Size(460, 40);
			licenseLinkLabel.Font = new Font("Arial", 8, FontStyle.Regular);
			licenseLinkLabel.LinkClicked += (Sender, ARGS) => { System.Diagnostics.Process.Start(@"http://www.licensing-portal.example/?page_id=2424"); };   //<-- link to licensing pages
			licenseForm.Controls.Add(licenseLinkLabel);
			licenseLinkLabel.Location = new System.Drawing.Point(25, 305);

			//the second label (the 'copywritten' area)
			if (copyrightLabel == null) { copyrightLabel = new Label(); }
			copyrightLabel.Text = "" + Environment.NewLine + "";
			copyrightLabel.Size = new System.Drawing.Size(450, 60);
			copyrightLabel.Font = new Font("Arial", 12, FontStyle.Bold);
			licenseForm.Controls.Add(copyrightLabel);
			copyrightLabel.Location = new System.Drawing.Point(25, 130);

			//the login status label
			if (statusLabel == null) { statusLabel = new Label(); }
			// A licensed result shows the response fields in blue; otherwise failureMessage is
			// shown in red.
			if (isLicensed)
			{
				msg = "Attempted login: Username:" + responseLine3 + "--Password:" + responseLine4 + "--------" + responseLine5 + @"";
				if (isLoginValid) { msg += @" (please verify the accuracy of your login Credentials, re-enter, and click 'Submit'.)"; }
				statusLabel.Text = msg;
				statusLabel.ForeColor = Color.Blue;
			}
			else
			{
				statusLabel.Text = failureMessage;
				statusLabel.ForeColor = Color.Red;
			}
			statusLabel.Size = new System.Drawing.Size(450, 30);
			statusLabel.AutoSize = true;
			licenseForm.Controls.Add(statusLabel);
			statusLabel.Location = new System.Drawing.Point(25, 255);

			//the login prompt label
			if (promptLabel == null) { promptLabel = new Label(); }
			promptLabel.Text = "";
			promptLabel.Size = new System.Drawing.Size(460, 30);
			promptLabel.Font = new Font("Arial", 8, FontStyle.Bold);
			promptLabel.ForeColor = Color.DarkGray;
			licenseForm.Controls.Add(promptLabel);
			promptLabel.Location = new System.Drawing.Point(25, 365);

			//the login label
			if (loginLabel == null) { loginLabel = new Label(); }
			loginLabel.Text = "Login:";
			loginLabel.Size = new System.Drawing.Size(105, 20);
			licenseForm.Controls.Add(loginLabel);
			loginLabel.Location = new System.Drawing.Point(38, 205);
			loginLabel.Visible = true;

			//the password label
			if (passwordLabel == null) { passwordLabel = new Label(); }
			passwordLabel.Text = "Account Number:";
			passwordLabel.Size = new System.Drawing.Size(100, 50);
			licenseForm.Controls.Add(passwordLabel);
			passwordLabel.Location = new System.Drawing.Point(240, 205);

			//the events
			submitButton.Click -= new System.EventHandler(GetLoginSaveItInAndVerify);
			submitButton.Click += new System.EventHandler(GetLoginSaveItInAndVerify);
			cancelButton.Click -= new System.EventHandler(CancelExitApp);
			cancelButton.Click += new System.EventHandler(CancelExitApp);
			licenseForm.FormClosed -= new System.Windows.Forms.FormClosedEventHandler(CancelExitApp);
			licenseForm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(CancelExitApp);

			// Show is modeless, so the constructor returns while the form stays open.
			licenseForm.Show();
			licenseForm.Refresh();
		}

		private void HideLoginForm()
		{
			if (licenseForm != null)
			{
				licenseForm.Hide();
			}
		}
		#endregion

		#region Method: (private) SetLoginInfo()

		/// <summary>
		/// Stores the new credentials and rewrites the subscription file only when either one
		/// differs by ordinal comparison from the stored value.
		/// </summary>
		private void SetLoginInfo(string Username, string Password)
		{
			string oldUsername = savedUsername;
			string oldPassword = savedPassword;

			savedUsername = Username;
			savedPassword = Password;

			//only rewrite the login file if the login info has changed
			if (savedUsername != oldUsername || savedPassword != oldPassword)
			{
				WriteLoginToFile();
			}
		}

		private void CleanUpLogin()
		{
			username = savedUsername.Trim().ToUpper();
			password = savedPassword.Trim().ToUpper();
		}
		#endregion

		#region Method: (private) WriteLoginToFile()

		/// <summary>
		/// Creates the roaming folder if needed and writes the saved username and password as two
		/// lines, replacing the file; errors are ignored.
		/// </summary>
		private void WriteLoginToFile()
		{

			try
			{
				System.IO.Directory.CreateDirectory(Globals.roamingAppDataFolder);
				using (System.IO.StreamWriter g = new System.IO.StreamWriter(GetSubscriptionFileNew()))
				{
					g.WriteLine(savedUsername);
					g.WriteLine(savedPassword);
				}
			} 
			catch (Exception) { }
		}
		#endregion

		#region Method: (private) GetLoginFromFile()

		private void GetLoginFromFile()
		{
			try
			{
				string g = GetSubscriptionFileNew();
				if ( File.Exists(g) )
				{
					int h = 0;
					string LoginInfoLine;
					using( StreamReader LoginInfoFile = new StreamReader(g) )
					{
						while ( (LoginInfoLine=LoginInfoFile.ReadLine()) != null && h < 3)
						{
							h++;
							if (h == 1) { savedUsername = LoginInfoLine.Trim().ToUpper(); }
							if (h == 2) { savedPassword = LoginInfoLine.Trim().ToUpper(); }
						}
					}
				}
			} 
			catch (Exception) { }
		}
		#endregion

		#region Method: RotConfidential(string value)

		/// <summary>
		/// Rot13s a string.
		/// </summary>
		/// <param name="value">The value to rot13.</param>
		/// <returns>The rot13 value of the input param value.</returns>
		private String RotConfidential(String value)
		{
			// Shifts each ASCII letter 13 places within its case and leaves other characters
			// alone. For example, 'A' becomes 'N' and 'n' becomes 'a', so applying it twice
			// returns the input.
			char[] Site = value.ToCharArray();

			for (int SiteNum = 0; SiteNum < Site.Length; SiteNum++) 
			{
				int c = Site[SiteNum] ;

				if ('A' <= c && c <= 'M') 
				{
					c += 13 ;
				} 
				else if ('N' <= c && c <= 'Z') 
				{
					c -= 13 ;
				} 
				else if ('a' <= c && c <= 'm') 
				{
					c += 13 ;
				} 
				else if ('n' <= c && c <= 'z') 
				{
					c -= 13 ;
				}
				Site[SiteNum] = (char)c ;
			}
			return new String(Site);
		}
		#endregion

		#region Method: (private) VerifyWebReportFromUserAndPass()

		/// <summary>
		/// Sets isLicensed, isLoginValid, failureMessage and the response lines, and returns
		/// isLicensed. When both arguments equal Globals.blankSetting, it first loads the first two
		/// lines of the old subscription file into the current login. Otherwise it uses the
		/// arguments, normalised.
		/// </summary>
		private bool VerifyWebReportFromUserAndPass(string Username = "", string Password = "")
		{
			bool FileExists;

			if ( Username != Globals.blankSetting || Password != Globals.blankSetting )
			{
				username = Username.Trim().ToUpper();
				password = Password.Trim().ToUpper();
			}
			else 
			{
				//load the old file if this was a blank call
				try
				{
					string g = GetSubscriptionFileOld();
					if ( File.Exists(g) )
					{
						int h = 0;
						string LoginInfoLine;
						using( StreamReader LoginInfoFile = new StreamReader(g) )
						{
							while ( (LoginInfoLine=LoginInfoFile.ReadLine()) != null && h < 2)
							{
								h++;
								if (h == 1) { username = LoginInfoLine.Trim().ToUpper(); }
								if (h == 2) { password = LoginInfoLine.Trim().ToUpper(); }
							}
						}
					}
				} 
				catch (Exception) { }
			}

			//find out if the debug file exists
			FileExists = File.Exists(Globals.appDataFolder + @"\debug");

			// The network is contacted only when the credentials differ from the cached ones or
			// the date has changed since the last check.
			if ( !username.Equals(lastVerifiedUsername) || !password.Equals(lastVerifiedPassword) || System.DateTime.Today != lastVerifiedDate )
			{
				string results = Globals.blankSetting;
				// Splitting the initial value gives resultsParLevel a non-null array on every
				// path, including when no request is made.
				string[] resultsParLevel = results.Split(new string[] { Globals.EOL, Globals.EOL2 }, StringSplitOptions.None);
				isLicensed = false; 
				isLoginValid = false;
				failureMessage = Globals.blankSetting;

				//do not fire off a web transaction unless the user has entered a login and password
				if (!username.Equals(Globals.blankSetting) && !password.Equals(Globals.blankSetting))
				{
					//form the URL HERE.
					string WebLoginAddrFirstHalf = RotConfidential(Globals.WSBURL);

					string WebLoginAddrMiddle = WebLoginAddrFirstHalf + username;

					string WebLoginAddrSecondHalf = RotConfidential(Globals.WSC);

					// The address is the decoded base, then the username, then the decoded middle
					// part, then the password.
					string WebLoginAddrFull = WebLoginAddrMiddle + WebLoginAddrSecondHalf + password;

					try
					{
						// Any failure, including a WebException for an HTTP error status, is
						// caught below and treated as an empty response.
						using( Stream g = ((HttpWebRequest)WebRequest.Create(WebLoginAddrFull)).GetResponse().GetResponseStream() )
						{
							using( StreamReader sr = new StreamReader(g))
							{
								results = sr.ReadToEnd();
							}
						}

						// When a file named debug exists in the app data folder, the address and
						// response, or the exception message, are shown in a message box.
						if (FileExists)
						MessageBox.Show("" + WebLoginAddrFull + Globals.EOL + results);

					} 
					catch(Exception Ex) 
					{
						if (FileExists)
						MessageBox.Show("" + Ex.Message);
						results = Globals.blankSetting;
					}

					//determine if valid license type
					isLicensed = results.IndexOf(Globals.RMVNO) == 0;
					resultsParLevel = results.Split(new string[] { Globals.EOL, Globals.EOL2 }, StringSplitOptions.None);

					//not licensed on the first server; try the second one
					if (results.IndexOf(Globals.RMVNO) != 0)
					{
						//form the URL HERE.
						string WebLoginAddrFirstHalf1 = RotConfidential(Globals.WSBURLNEW);
						string WebLoginAddrMiddle2 = WebLoginAddrFirstHalf1 + username;
						string WebLoginAddrSecondHalf3 = RotConfidential(Globals.WSC);
						string WebLoginAddrFull4 = WebLoginAddrMiddle2 + WebLoginAddrSecondHalf3 + password; 

						try
						{
							using( Stream g = ((HttpWebRequest)WebRequest.Create(WebLoginAddrFull4)).GetResponse().GetResponseStream() )
							{
								using( StreamReader sr = new StreamReader(g))
								{
									results = sr.ReadToEnd();
								}
							}

							if (FileExists)
							MessageBox.Show("" + WebLoginAddrFull4 + Globals.EOL + results);

						}
						catch (Exception Ex)
						{
							if (FileExists)
							MessageBox.Show("" + Ex.Message);
							results = Globals.blankSetting;
						}

						//determine if valid license type
						isLicensed = results.IndexOf(Globals.RMVNO) == 0;
						resultsParLevel = results.Split(new string[] { Globals.EOL, Globals.EOL2 }, StringSplitOptions.None);

						if (results.IndexOf(Globals.RMVNO) == 0)
						{
							//the username and password check out
							isLoginValid = true;
						}
						else
						{
							//assign a value to the failure message
							failureMessage = isLicensed || resultsParLevel.Length < 3 ? Globals.blankSetting : resultsParLevel[2];
						}
					}
					else
					{
						// Reached only when the first response starts with Globals.RMVNO, so
						// isLicensed is true and failureMessage becomes Globals.blankSetting.
						failureMessage = isLicensed || resultsParLevel.Length < 3 ? Globals.blankSetting : resultsParLevel[2];
					}
				}
				else
				{
					//no login provided; ask for one
					failureMessage = Globals.blankSetting;
				}

				// Taken only when licensed. For a five-part response, responseLine3 and
				// responseLine4 get parts 3 and 4, while responseLine5 stays Globals.blankSetting
				// because the length is below 6.
				responseLine3 = Globals.blankSetting; if ( isLicensed && resultsParLevel.Length >= 4 ) { responseLine3 = resultsParLevel[3]; }
				responseLine4 = Globals.blankSetting; if ( isLicensed && resultsParLevel.Length >= 5 ) { responseLine4 = resultsParLevel[4]; }
				responseLine5 = Globals.blankSetting; if ( isLicensed && resultsParLevel.Length >= 6 ) { responseLine5 = resultsParLevel[5]; }

				// Records what was checked and when, whether it passed or failed, so a repeat call
				// the same day skips the network.
				lastVerifiedUsername = username;
				lastVerifiedPassword = password;
				lastVerifiedDate = System.DateTime.Today;
			}

			//if blank call
			if (username.Equals(Globals.blankSetting) || password.Equals(Globals.blankSetting))
			{
				failureMessage = Globals.blankSetting;
			}

			//return result
			return isLicensed;
		}
		#endregion

		#region Method: (private) CloseLoginForm()

		private void CloseLoginForm()
		{
			// Reports 1 to the main window after a successful verification; DenyCloseLoginForm
			// reports 0.
			MainWindow.Instance.DoFormResult(1);
		}

		private void DenyCloseLoginForm()
		{
			MainWindow.Instance.DoFormResult(0);
		}
		#endregion
	}
}
