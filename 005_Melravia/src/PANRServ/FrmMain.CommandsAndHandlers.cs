/*
 * Connects the main form to a PureAccess facade. It answers remote requests with pipe-delimited
 * reply strings, fetches and caches user images as JPEG files, and sends admit, unlock, lockdown
 * and set-normal commands to doors. The request methods first save the current configuration and
 * then create pureAccessFacade if it is still null, so every call uses the settings currently on
 * screen. Test buttons run the same facade calls from the form and show the outcome in
 * txtPureAccessOutput. The remaining handlers copy control values into fields shared with
 * thBasicInput and TcpClientThreadClass, put test alarm lines on the output port, and fill the
 * timezone map grid from a JSON file or the built-in default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Unity;
using Newtonsoft.Json;
using RestSharp;
using SharedFiles;
using PANRServ.PaBasic;
using PANRServ.PaSrvrConn;

namespace PANRServ
{
	public partial class FrmMain : Form
	{
		/// <summary>
		/// Builds the logon reply for a user and makes sure that user's image file exists in the
		/// image folder. The file is fetched only when it is missing, so an image already on disk
		/// is never requested again. Example for user 42: "&lt;date&gt;&lt;time&gt;&lt;LOGON
		/// ACCEPTED&gt;||&lt;date&gt;&lt;time&gt;&lt;IDFILE
		/// IMAGES&gt;&lt;42&gt;&lt;42.jpg&gt;&lt;&gt;&lt;&gt;&lt;&gt;&lt;&gt;&lt;&gt;&lt;&gt;&lt;&gt;&lt;&gt;|&lt;END
		/// IDFILE&gt;|&lt;ACK&gt;|". A missing folder returns "", and an unexpected failure returns
		/// "&lt;?&gt;|".
		/// </summary>
		public string GetUserAndImages(long userId)
		{
			// Serializes image requests, so two calls for the same user cannot both find the file
			// missing and write it at the same time.
			lock (_LockGetUserImages)
			{
				try
				{
					StringBuilder stringBuilder = new StringBuilder();
					DateTime now = DateTime.Now;
					string astrDate = now.ToShortDateString();
					// "H:m:s" does not zero-pad, so 09:05:03 is written as "9:5:3".
					string astrTime = now.ToString("H:m:s");
					stringBuilder.Append("<" + astrDate + "><" + astrTime + "><LOGON ACCEPTED>||");
					string text = string.Format("{0}.jpg", userId);
					LogUtil.Info(string.Format("Getting user image for user {0}", userId));
					if (!Directory.Exists(thBasicInput._InputImgPath))
					{
						UpdateStatLine(3, "IMAGE PATH DOES NOT EXIST: " + thBasicInput._InputImgPath + ".  doGetUserImages() FAILED.");
						return "";
					}
					string text2 = Path.Combine(thBasicInput._InputImgPath, text);
					LogUtil.Info("User image file name " + text2);
					if (!File.Exists(text2))
					{
						LogUtil.Info("File does not exist, getting and creating file");
						try
						{
							// Saves the on-screen settings before the facade is used, so the
							// lookup uses the current server and credentials.
							SaveCurrentConfiguration(true);
							if (pureAccessFacade == null)
							{
								pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
							}
							User userAndImage = pureAccessFacade.GetUserAndImage(userId);
							LogUtil.Info("Retrieved user successfully " + userAndImage.FirstName + " - Image " + userAndImage.UserImage);
							// With no image data, no file is written, but the reply still names
							// "<id>.jpg".
							if (!string.IsNullOrEmpty(userAndImage.UserImage))
							{
								Image image = Base64ToImage(userAndImage.UserImage);
								image.Save(text2, ImageFormat.Jpeg);
								LogUtil.Info("Saved user image successfully to " + text2);
							}
						}
						catch (Exception ex)
						{
							// A failed fetch or save blanks the file name, so the reply carries an
							// empty image field instead of a name that points to no file.
							text = "";
							LogUtil.Error(ex.Message, ex);
						}
					}
					stringBuilder.Append(string.Format("<{0}><{1}><IDFILE IMAGES><{2}><{3}><><><><><><><><>|", astrDate, astrTime, userId, text));
					stringBuilder.Append("<END IDFILE>|<ACK>|");
					return stringBuilder.ToString();
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "Get Accesspoints failed - " + ex.Message;
				}
			}
			// Reached only after the outer catch; every successful path returns from inside the
			// try.
			return "<?>|";
		}
		/// <summary>
		/// Writes the Base64 image of an already loaded user to "&lt;id&gt;.jpg" in the image
		/// folder. It returns that file name on success, "" if the folder is missing or the decode
		/// or save fails, and "&lt;?&gt;|" on any other failure. Unlike GetUserAndImages it takes
		/// no lock and overwrites an existing file. The caller chooses whether the configuration is
		/// saved first.
		/// </summary>
		public string SaveUserImage(User user, bool saveConfiguration)
		{
			try
			{
				LogUtil.Info("Saving user image");
				string text = string.Format("{0}.jpg", user.Id);
				string path = Path.Combine(thBasicInput._InputImgPath, text);
				LogUtil.Info("Image path " + path);
				if (!Directory.Exists(thBasicInput._InputImgPath))
				{
					UpdateStatLine(3, "IMAGE PATH DOES NOT EXIST: " + thBasicInput._InputImgPath + ".  getUserImage() FAILED.");
					return "";
				}
				try
				{
					// Callers that have just saved the configuration can pass false to skip a
					// second save.
					if (saveConfiguration)
					{
						SaveCurrentConfiguration(true);
					}
					if (!string.IsNullOrEmpty(user.UserImage))
					{
						Image image = Base64ToImage(user.UserImage);
						LogUtil.Info(string.Format("Saving user image for user {0} img {1}", user.Id, user.UserImage));
						image.Save(path, ImageFormat.Jpeg);
					}
				}
				catch (Exception ex)
				{
					text = "";
					LogUtil.Error(ex.Message, ex);
				}
				return text;
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex.Message, ex);
				txtPureAccessOutput.Text = "Get Accesspoints failed - " + ex.Message;
			}

			return "<?>|";
		}

		/// <summary>
		/// Decodes everything after the first comma, so a data-URI prefix such as
		/// "data:image/jpeg;base64," is dropped. With no comma, IndexOf gives -1, the +1 makes it
		/// 0, and the whole string is decoded.
		/// </summary>
		public static Image Base64ToImage(string base64String)
		{
			byte[] array = Convert.FromBase64String(base64String.Substring(base64String.IndexOf(",", StringComparison.Ordinal) + 1));
			MemoryStream stream = new MemoryStream(array, 0, array.Length);
			stream.Write(array, 0, array.Length);
			// The stream is left open because GDI+ needs the source stream for the whole lifetime
			// of an Image loaded with FromStream.
			Image image = Image.FromStream(stream, true);
			return image;
		}

		/// <summary>
		/// Sends an admit to one door and returns "&lt;ACK&gt;|" or "&lt;?&gt;|". Each of the four
		/// door commands has its own lock, so repeats of one command run one at a time while
		/// different commands can overlap.
		/// </summary>
		public string SendAdmitCommand(long doorId)
		{
			lock (_LockAdmit)
			{
				try
				{
					// Saving first means a command always goes to the server and account currently
					// on screen.
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					// A failed REST response makes the DAO throw, so, like any other exception,
					// it turns the reply into "<?>|".
					pureAccessFacade.Admit(doorId);

					return "<ACK>|";
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "Admit failed - " + ex.Message;
				}
			}
			return "<?>|";
		}
		/// <summary>
		/// Same pattern as SendAdmitCommand, but calls Unlock under _LockUnlock; any exception
		/// gives "&lt;?&gt;|" and shows a message in the output box.
		/// </summary>
		public string SendUnlockCommand(long doorId)
		{
			lock (_LockUnlock)
			{
				try
				{
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					pureAccessFacade.Unlock(doorId);

					return "<ACK>|";
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "Unlock failed - " + ex.Message;
				}
			}
			return "<?>|";
		}
		/// <summary>
		/// Same pattern as SendAdmitCommand, but calls LockDown under _LockLockdown.
		/// </summary>
		public string SendLockDownCommand(long doorId)
		{
			lock (_LockLockdown)
			{
				try
				{
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					pureAccessFacade.LockDown(doorId);

					return "<ACK>|";
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "LockDown failed - " + ex.Message;
				}
			}
			return "<?>|";
		}
		/// <summary>
		/// Same pattern as SendAdmitCommand, but calls SetNormal under _LockSetnormal.
		/// </summary>
		public string SendSetNormalCommand(long doorId)
		{
			lock (_LockSetnormal)
			{
				try
				{
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					pureAccessFacade.SetNormal(doorId);

					return "<ACK>|";
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "SetNormal failed - " + ex.Message;
				}
			}
			return "<?>|";
		}
		/// <summary>
		/// Returns the tenant id as a string, or "-1" when the facade returns null or any step
		/// throws.
		/// </summary>
		private string GetCurrentTenant()
		{
			long num = -1L;
			Tenant tenant;
			try
			{
				try
				{
					// The configuration is saved only on the first successful pass; after that the
					// flag stays false and later calls skip the save.
					if (_needToSaveConfigOnce)
					{
						SaveCurrentConfiguration(true);
						_needToSaveConfigOnce = false;
					}
				}
				catch (Exception exception_needToSaveConfig)
				{
					LogUtil.Error(exception_needToSaveConfig.Message, exception_needToSaveConfig);
				}

				if (pureAccessFacade == null)
				{
					pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
				}
				tenant = pureAccessFacade.GetTenant();
				if (tenant != null)
				{
					num = tenant.Id;
				}
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex.Message, ex);
				UpdateStatLine(2, "Get Tenant failed - " + ex.Message);
			}
			return num.ToString();
		}
		/// <summary>
		/// Test button: asks for a door id and sends Admit. Unlike SendAdmitCommand, it checks the
		/// returned REST response itself. The last entry is kept in _StringPromptedFor and offered
		/// again by the next prompt, and input that does not parse as a long is ignored without a
		/// message.
		/// </summary>
		private void buttonTestAdmit_Click(object sender, EventArgs e)
		{
			txtPureAccessOutput.Text = string.Empty;
			_StringPromptedFor = PromptForString.ShowDialog("Door id", "id", _StringPromptedFor);
			long num;
			if (long.TryParse(_StringPromptedFor, out num))
			{
				try
				{
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					IRestResponse restResponse = pureAccessFacade.Admit(num);
					// IsResponseSuccess also updates _pureAccessDao_OK through the ref argument,
					// so this test also changes the shared connection-state flag.
					if (PureAccessDao.IsResponseSuccess(restResponse, ref _pureAccessDao_OK, "buttonTestAdmit_Click"))
					{
						txtPureAccessOutput.Text = "Successful 'Admit' of " + _StringPromptedFor;
					}
					else
					{
						txtPureAccessOutput.Text = string.Format("Error durring Admit{0} : {1}", restResponse.Content, restResponse.ErrorException);
					}
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "'Admit' failed - " + ex.Message;
				}
			}
		}
		/// <summary>
		/// Test button for Unlock; it follows the same prompt, parse and response-check steps as
		/// the Admit test.
		/// </summary>
		private void buttonTestUnlock_Click(object sender, EventArgs e)
		{
			txtPureAccessOutput.Text = string.Empty;
			_StringPromptedFor = PromptForString.ShowDialog("Door id", "id", _StringPromptedFor);
			long num;
			if (long.TryParse(_StringPromptedFor, out num))
			{
				try
				{
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					IRestResponse restResponse = pureAccessFacade.Unlock(num);
					if (PureAccessDao.IsResponseSuccess(restResponse, ref _pureAccessDao_OK, "buttonTestUnlock_Click"))
					{
						txtPureAccessOutput.Text = "Successful 'Unlock' of " + _StringPromptedFor;
					}
					else
					{
						txtPureAccessOutput.Text = string.Format("Error durring Unlock{0} : {1}", restResponse.Content, restResponse.ErrorException);
					}
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "'Unlock' failed - " + ex.Message;
				}
			}
		}
		/// <summary>
		/// Test button for LockDown; it follows the same steps as the Admit test.
		/// </summary>
		private void buttonTestLockdown_Click(object sender, EventArgs e)
		{
			txtPureAccessOutput.Text = string.Empty;
			_StringPromptedFor = PromptForString.ShowDialog("Door id", "id", _StringPromptedFor);
			long num;
			if (long.TryParse(_StringPromptedFor, out num))
			{
				try
				{
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					IRestResponse restResponse = pureAccessFacade.LockDown(num);
					if (PureAccessDao.IsResponseSuccess(restResponse, ref _pureAccessDao_OK, "buttonTestLockdown_Click"))
					{
						txtPureAccessOutput.Text = "Successful 'LockDown' of " + _StringPromptedFor;
					}
					else
					{
						txtPureAccessOutput.Text = string.Format("Error during LockDown{0} : {1}", restResponse.Content, restResponse.ErrorException);
					}
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "'LockDown' failed - " + ex.Message;
				}
			}
		}
		/// <summary>
		/// Test button for SetNormal; it follows the same steps as the Admit test.
		/// </summary>
		private void buttonTestSetNormal_Click(object sender, EventArgs e)
		{
			txtPureAccessOutput.Text = string.Empty;
			_StringPromptedFor = PromptForString.ShowDialog("Door id", "id", _StringPromptedFor);
			long num;
			if (long.TryParse(_StringPromptedFor, out num))
			{
				try
				{
					SaveCurrentConfiguration(true);
					if (pureAccessFacade == null)
					{
						pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
					}
					IRestResponse restResponse = pureAccessFacade.SetNormal(num);
					if (PureAccessDao.IsResponseSuccess(restResponse, ref _pureAccessDao_OK, "buttonTestSetnormal_Click"))
					{
						txtPureAccessOutput.Text = "Successful 'SetNormal' of " + _StringPromptedFor;
					}
					else
					{
						txtPureAccessOutput.Text = string.Format("Error durring SetNormal{0} : {1}", restResponse.Content, restResponse.ErrorException);
					}
				}
				catch (Exception ex)
				{
					LogUtil.Error(ex.Message, ex);
					txtPureAccessOutput.Text = "'SetNormal' failed - " + ex.Message;
				}
			}
		}
		private void buttonStartServerConnectionOutput_Click(object sender, EventArgs e)
		{
			StartTcpClient();
		}
		/// <summary>
		/// Copies the typed user name into thBasicInput on every keystroke, so the input side
		/// always sees the current text.
		/// </summary>
		private void textBoxInputUser_TextChanged(object sender, EventArgs e)
		{
			thBasicInput._InputUser = textBoxInputUser_Text;
		}
		private void textBoxInputPass_TextChanged(object sender, EventArgs e)
		{
			thBasicInput._InputPass = textBoxInputPass_Text;
		}
		private void checkBoxShowPADetail_CheckedChanged(object sender, EventArgs e)
		{
			_checkBoxShowPADetail_Checked = checkBoxShowPADetail.Checked;
		}
		/// <summary>
		/// The dialog opens on the path in the text box, which is also copied into thBasicInput
		/// first. The choice is written back to both only when the user clicks OK.
		/// </summary>
		private void buttonSetImgPath_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = "Select holding directory for User Images. (NOTE: New images will not be requested from Pure Access for user images that already exist in this directory.)";
			folderBrowserDialog.ShowNewFolderButton = true;
			folderBrowserDialog.SelectedPath = (thBasicInput._InputImgPath = textBoxInputImgPath_Text);
			if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
			{
				textBoxInputImgPath_Text = (thBasicInput._InputImgPath = folderBrowserDialog.SelectedPath);
			}
		}
		/// <summary>
		/// Removes the oldest part of the on-screen log in proportion to the track bar. Example:
		/// value 25 of maximum 100 gives 0.25; with 1000 characters, Round(250) characters are cut
		/// from the front and the newest 750 remain.
		/// </summary>
		private void buttonPurgeLog_Click(object sender, EventArgs e)
		{
			object @lock;
			Monitor.Enter(@lock = new object());
			try
			{
				float percentGarbage = (float)trackBarPurgeLog.Value / (float)trackBarPurgeLog.Maximum;
				int length = (int)Math.Round(textBoxLog_Text.Length * percentGarbage, 0);
				textBoxLog_Text = textBoxLog_Text.Substring(length);
			}
			finally
			{
				Monitor.Exit(@lock);
			}
			// Lets the shortened text be painted before the caret moves to the end, so the newest
			// lines stay in view.
			Application.DoEvents();
			Monitor.Enter(@lock);
			try
			{
				textBoxLog.Select(textBoxLog_Text.Length, 0);
				textBoxLog.ScrollToCaret();
				textBoxLog.Refresh();
			}
			finally
			{
				Monitor.Exit(@lock);
			}
		}
		private void checkBoxLogToFile_CheckedChanged(object sender, EventArgs e)
		{
			checkBoxLogToFile_Checked = checkBoxLogToFile.Checked;
		}
		/// <summary>
		/// Opens today's log file in a text editor. The name comes from Program._logFileNameOnly
		/// with a timestamp added, and the folder falls back to the program folder when no log
		/// folder is set.
		/// </summary>
		private void buttonViewLog_Click(object sender, EventArgs e)
		{
			lock (_LockTextBoxLogFile)
			{
				string logFileDirGrab_Path = myTools._LogFileDir ?? Program._thisBaseDir;
				// Adds a trailing backslash so the folder and file name can be joined by plain
				// concatenation.
				if (logFileDirGrab_Path.Substring(logFileDirGrab_Path.Length - 1) != "\\")
				{
					logFileDirGrab_Path = logFileDirGrab_Path + "\\";
				}
				string logFileName = MXPBridgeSrvc.RemoveOldLogFiles.addtimeStampToFileName(Program._logFileNameOnly);
				if (logFileDirGrab_Path != null && logFileName != null)
				{
					if (File.Exists(logFileDirGrab_Path + logFileName))
					{
						myTools.notepad(logFileDirGrab_Path + logFileName); // Show the filemod.
					}
					else
					{
						MessageBox.Show("Error: Logfilename '" + logFileDirGrab_Path + logFileName + "' Does NOT Exist.");
					}
				}
				else
				{
					MessageBox.Show("Error: Logfilename is null.");
				}
			}
		}
		/// <summary>
		/// Creates the image folder if needed, then opens it. Passing a folder path to
		/// Process.Start opens it in the Windows file browser.
		/// </summary>
		private void textBoxInputImgPath_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				if (!Directory.Exists(textBoxInputImgPath.Text.Trim()))
				{
					Directory.CreateDirectory(textBoxInputImgPath.Text.Trim());
				}
				System.Diagnostics.Process.Start(textBoxInputImgPath.Text);
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex.Message, ex);
				MessageBox.Show(ex.Message, "Exception Displaying Directory");
			}
		}
		private void buttonPureAccessUrl_InBrowser_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(pureAccessUrlText.Text);
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex.Message, ex);
				try
				{
					System.Diagnostics.Process.Start("https://" + pureAccessUrlText.Text);
				}
				catch (Exception ex_NoHttp)
				{
					LogUtil.Error(ex_NoHttp.Message, ex_NoHttp);
					MessageBox.Show("Launch browser exception: " + ex.Message, "Error Openning Portal", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Joins combo-box items, which must all be strings, with the separator. Example:
		/// "a","b","c" with ',' gives "a,b,c", and an empty collection gives "". While the result
		/// is still "", the next item gets no separator, so "", "b" gives "b".
		/// </summary>
		private static string JoinWithSeparator(ComboBox.ObjectCollection comboBoxItems, char seperator)
		{
			string retStr = "";
			foreach (var item in comboBoxItems)
			{
				string itemStr = (string)item;
				if (retStr == "")
					retStr = itemStr;
				else
					retStr += seperator + itemStr;
			}
			return retStr;
		}
		/// <summary>
		/// After the form has loaded, any edit sets the changed flag. The websocket URL is not
		/// rebuilt here; that happens when the box loses focus.
		/// </summary>
		private void pureAccessUrlText_TextChanged(object sender, EventArgs e)
		{
			if (!_CB_txtPAUrl_TextChanged && _formLoadComplete)
				_CB_txtPAUrl_TextChanged = true;

			if (!_formLoadComplete)
				pureAccessUrlText_Leave(null, null);
		}

		/// <summary>
		/// Occurs when you leave the pureAccessUrl box  AND
		/// After loading, have to detect change,
		/// then leave pureAccessUrlText for changes to be made.
		/// </summary>
		private void pureAccessUrlText_Leave(object sender, EventArgs e)
		{
			// Rebuilds the websocket URL only if the text changed since the last rebuild, and
			// clears the flag so leaving the box again does nothing. If the box is blank, the
			// previous websocket URL is kept.
			if (_CB_txtPAUrl_TextChanged && _formLoadComplete)
			{
				_CB_txtPAUrl_TextChanged = false;
				if (pureAccessUrlText.Text.Trim().Length > 0) // websocket url is derrived from PureAccess URL
				{
					TcpClientThreadClass._websocketsUrl = GetWebSocketsUrl(pureAccessUrlText.Text, "/websocket/secure",
						_checkBoxPureAccessUrlStripPort);
				}
				_CB_txtPAUrl_TextChanged = false;
			}
		}
		private void comboBoxDisregardMsg_SelectedIndexChanged(object sender, EventArgs e)
		{
			_cbDisregardMsg_SelectedIdx = comboBoxDisregardMsg.SelectedIndex;
		}
		/// <summary>
		/// Clamps the delay after a REX before "NORMAL RESET" is sent. Negative values become 0 and
		/// 0 stays 0, which turns the reset off; 1 becomes 2; values above 120 become 120. The
		/// cleaned value is written back to the box. Text that does not parse is only logged, and
		/// the old delay and text stay.
		/// </summary>
		private void textBoxLockXSecondsAfterAdmit_Leave(object sender, EventArgs e)
		{
			try
			{
				int intLockDelay = int.Parse(textBoxLockXSecondsAfterAdmit.Text);
				if (intLockDelay < 0)
				{
					TbLockXSecondsAfterAdmit = 0;
				}
				else if (intLockDelay < 1)
				{
					TbLockXSecondsAfterAdmit = intLockDelay;
				}
				else if (intLockDelay < 2)
				{
					TbLockXSecondsAfterAdmit = 2;
				}
				else if (intLockDelay > 120)
				{
					TbLockXSecondsAfterAdmit = 120;
				}
				else
				{
					TbLockXSecondsAfterAdmit = intLockDelay;
				}
				textBoxLockXSecondsAfterAdmit.Text = TbLockXSecondsAfterAdmit.ToString();
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex.Message, ex);
			}
		}
		private void buttonTestAlarmsFillComboBox_Click(object sender, EventArgs e)
		{
			FillTestAlarmsAccessPoints();
		}
		/// <summary>
		/// Loads the access point names from the server into the test-door combo box and selects
		/// the first. An empty result leaves the previous items as they were.
		/// </summary>
		private void FillTestAlarmsAccessPoints()
		{
			try
			{
				SaveCurrentConfiguration(true);
				if (pureAccessFacade == null)
				{
					pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
				}
				List<AccessPoint> accessPoints = pureAccessFacade.GetAccessPoints();
				if (accessPoints.Count > 0)
				{
					comboBoxTestAlarmsDoors.Items.Clear();
					foreach (AccessPoint accessPoint in accessPoints)
					{
						comboBoxTestAlarmsDoors.Items.Add(accessPoint.Name);
					}
					comboBoxTestAlarmsDoors.SelectedIndex = 0;
				}
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex.Message, ex);
				UpdateStatLine(2, "fillTestAlarmsAccess points() failed - " + ex.Message);
			}
		}
		/// <summary>
		/// Builds a test alarm line for the chosen door. It is picked up through
		/// TcpClientThreadClass._messageForOutputPort. Names without spaces are mapped to the
		/// spaced keywords, for example "CredentialRejected" to "CREDENTIAL REJECTED"; names not
		/// listed pass through in upper case.
		/// </summary>
		private void buttonTestAlarmsSendMsg_Click(object sender, EventArgs e)
		{
			string text = comboBoxTestAlarmsAlarms.Text.ToUpper();
			switch (text)
			{
				case "TAMPER":
					text = "TAMPER";
					break;
				case "AUXALARM":
					text = "AUXALARM";
					break;
				case "REXALARM":
					{
						text = "REXALARM";
						// For REX-type alarms with a delay above 0, a "NORMAL RESET" line for the
						// same door and user is queued for that many seconds later. Example: a
						// delay of 10 at 12:00:00 queues the reset for 12:00:10.
						if (TbLockXSecondsAfterAdmit > 0)
						{
							DateTime dateTimeA = DateTime.Now.AddSeconds((double)TbLockXSecondsAfterAdmit);
							string mataMessage = TcpClientThreadClass.DateAndTime(dateTimeA) + "<" + "NORMAL RESET".ToUpper() + "><" + comboBoxTestAlarmsDoors.Text + "><" + TcpClientThreadClass._userId + ">|";
							TcpClientThreadClass.MessageToSendAtList.Add(new MessageToSendAt(dateTimeA, mataMessage));
						}
						break;
					}
				case "AUX":
					text = "AUX";
					break;
				case "REX":
					{
						text = "REX";
						if (TbLockXSecondsAfterAdmit > 0)
						{
							DateTime dateTimeA = DateTime.Now.AddSeconds((double)TbLockXSecondsAfterAdmit);
							string mataMessage = TcpClientThreadClass.DateAndTime(dateTimeA) + "<" + "NORMAL RESET".ToUpper() + "><" + comboBoxTestAlarmsDoors.Text + "><" + TcpClientThreadClass._userId + ">|";
							TcpClientThreadClass.MessageToSendAtList.Add(new MessageToSendAt(dateTimeA, mataMessage));
						}
						break;
					}
				case "CREDENTIALREJECTED":
					text = "CREDENTIAL REJECTED";
					break;
				case "CREDENTIALEXPIRED":
					text = "CREDENTIAL EXPIRED";
					break;
				case "CREDENTIALOVERLIMIT":
					text = "CREDENTIAL OVERLIMIT";
					break;
				case "EXTENDEDOPEN":
					text = "EXTENDED OPEN";
					break;
				case "UNAUTHORIZEDOPEN":
					text = "UNAUTHORIZED OPEN";
					break;
			}
			// Only one pending line is held, so a second click before the output side reads it
			// replaces the first.
			TcpClientThreadClass._messageForOutputPort = TcpClientThreadClass.DateAndTime(DateTime.Now) + "<" +
				text.ToUpper() + "><" + comboBoxTestAlarmsDoors.Text + ">|";
		}
		private void checkBoxPureAccessUrlStripPort_CheckedChanged(object sender, EventArgs e)
		{
			_checkBoxPureAccessUrlStripPort = checkBoxPureAccessUrlStripPort.Checked;
		}
		private void checkBoxOutputSysDate_CheckedChanged(object sender, EventArgs e)
		{
			_checkBoxOutputSysDate = checkBoxOutputSysDate.Checked;
		}

		private void checkBoxShowReqBaseURL_CheckedChanged(object sender, EventArgs e)
		{
			_checkBoxShowReqBaseURL = checkBoxShowReqBaseURL.Checked;
		}
		/// <summary>
		/// The button caption holds the state. Start launches the TCP client and allows the
		/// websocket to run. Stop only clears _allowWebsocketToRun, leaving the shutdown to code
		/// that checks that flag.
		/// </summary>
		private void buttonWsStartStop_Click(object sender, EventArgs e)
		{
			if (buttonWsStartStop.Text.ToUpper() == "START")
			{
				StartTcpClient();
				TcpClientThreadClass._allowWebsocketToRun = true;
				buttonWsStartStop.Text = "STOP";
			}
			else
			{
				TcpClientThreadClass._allowWebsocketToRun = false;
				buttonWsStartStop.Text = "START";
			}
		}
		/// <summary>
		/// Warns that changed credentials need a save and a restart. The warning repeats on every
		/// leave while the stored answer is OK; once the user picks Cancel, later changes no longer
		/// prompt.
		/// </summary>
		private void txtPureAccessUsername_Leave(object sender, EventArgs e)
		{
			if (txtPureAccessUsername_Text != _txtPureAccessUsername_Text_WAS)
			{
				if (_changedCredentialsDialogResult == DialogResult.OK)
				{
					_changedCredentialsDialogResult = MessageBox.Show("You changed the login credentials..." + Environment.NewLine +
						"(1) Click 'Save Settings' button, then" + Environment.NewLine +
						"(2) Please restart this application" + Environment.NewLine +
						"'" + txtPureAccessUsername_Text + "' != '" + _txtPureAccessUsername_Text_WAS + "'", "Changed Credentials", MessageBoxButtons.OKCancel);
				}
			}
		}
		/// <summary>
		/// Same check as the user name box, applied to the password; the two boxes share one stored
		/// answer, so Cancel on either silences both.
		/// </summary>
		private void txtPureAccessPassword_Leave(object sender, EventArgs e)
		{
			if (txtPureAccessPassword_Text != _txtPureAccessPassword_Text_WAS)
			{
				if (_changedCredentialsDialogResult == DialogResult.OK)
				{
					_changedCredentialsDialogResult = MessageBox.Show("You changed the login credentials..." + Environment.NewLine +
						"(1) Click 'Save Settings' button, then" + Environment.NewLine +
						"(2) Please restart this application" + Environment.NewLine +
						"'" + txtPureAccessPassword_Text + "' != '" + _txtPureAccessPassword_Text_WAS + "'", "Changed Credentials", MessageBoxButtons.OKCancel);
				}
			}
		}
		/// <summary>
		/// Queues a test LOCKDOWN line for the chosen door, or "DOOR ONE" if none is chosen.
		/// </summary>
		private void buttonSendLockDn_Click(object sender, EventArgs e)
		{
			string doorStr = comboBoxTestAlarmsDoors.Text.Trim();
			if (doorStr.Length < 1)
				doorStr = "DOOR ONE";

			// _userId must parse as a long. The number is written back without formatting, so
			// "007" is sent as "7".
			TcpClientThreadClass._messageForOutputPort = String.Format("{0}<{1}><{2}><{3}>|",
				TcpClientThreadClass.DateAndTime(DateTime.Now),
				"LOCKDOWN".ToUpper(), doorStr, long.Parse(TcpClientThreadClass._userId));
		}
		private void checkBoxBasicInFaster_CheckedChanged(object sender, EventArgs e)
		{
			_checkBoxBasicInFasterBool = checkBoxBasicInFaster.Checked;
		}
		/// <summary>
		/// Fills the timezone map grid from a JSON file in the program folder, or from the built-in
		/// default when the file is missing and the caller allows it. Each parsed entry is also
		/// kept in TcpClientThreadClass._timeZoneCACHE. With promptBeforeClear false the grid is
		/// cleared without asking; otherwise the user must confirm the clear and then confirm
		/// loading.
		/// </summary>
		private void FillGridTimezoneMapFromJsonFile(string timezoneJsonFilename, bool ifTZJsonNotExist_useDefault, bool promptBeforeClear)
		{
			string defaultJsonStr = Properties.Resources.TimezoneJsonDefault;
			bool isUsingDefaultJscon = false;
			try
			{
				if (promptBeforeClear == false)
				{
					dataGridViewTimezoneMap.Rows.Clear();
				}
				else
				{
					if (dataGridViewTimezoneMap.Rows.Count > 0)
					{
						if (MessageBox.Show("CAUTION!" + Environment.NewLine + "Delete all rows and start fresh?", "TimezoneMap Contains Rows", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) ==
							DialogResult.OK)
						{
							dataGridViewTimezoneMap.Rows.Clear();
						}
						else
						{
							return;
						}
					}
					// Lets the cleared grid be painted before the second question, whose title
					// asks the user to look at it.
					Application.DoEvents();
					if (MessageBox.Show("Continue filling grid from " + timezoneJsonFilename.Trim() + "? ",
						"(See that grid is now empty)",
						MessageBoxButtons.YesNo) ==
							DialogResult.No)
					{
						return;
					}
				}

				string jsonFullName = Program._thisBaseDir;
				if (jsonFullName.EndsWith("\\") == false)
					jsonFullName += "\\";
				jsonFullName += timezoneJsonFilename.Trim();

				string fileContentStr = "";
				if (System.IO.File.Exists(jsonFullName))
				{
					fileContentStr = System.IO.File.ReadAllText(jsonFullName);
				}
				else
				{
					if (ifTZJsonNotExist_useDefault)
					{
						fileContentStr = defaultJsonStr;
						isUsingDefaultJscon = true;
					}
					else
					{
						// With no file and no default allowed, the method returns without loading
						// rows or changing the cache, so a grid cleared above stays empty.
						labelTZGrid_status.Text = timezoneJsonFilename + " does not exist: Default timezone config will be used.";
						UpdateStatLine(2, timezoneJsonFilename + " does not exist: Default timezone config will be used.");
						return;
					}
				}

				// The cache is replaced before any rows are added. If a later step throws, the
				// cache holds the new data while the grid holds only part of it.
				TcpClientThreadClass._timeZoneCACHE = JsonConvert.DeserializeObject<Timezone>(fileContentStr);
				foreach (Timezone.Timezone_line timezone_line in TcpClientThreadClass._timeZoneCACHE.Result)
				{
					string Timezone_id = (timezone_line.id ?? "");
					string Timezone_label = (timezone_line.label ?? "");
					string Timezone_greenwichHourDiff = (timezone_line.greenwichHourDiff ?? "");
					// Seven columns per row: the id, label and Greenwich offset come from the
					// JSON, the three override columns start blank, and the last column is always
					// filled with the fixed "48".
					Object[] fileRow = new Object[]{
						Timezone_id, // "Timezone Id" column.
						Timezone_label, // "Timezone Label" column.
						"", // "Tzone Desc in P.A."
                        "", // "Use instead of Timzone Id"
                        "", // "Use instead of Timzone Label"
                        Timezone_greenwichHourDiff, // "Use instead of Greenwich Hour Difference"
						"48" // "Use instead of Half Hour Diff"
					};
					dataGridViewTimezoneMap.Rows.Add(fileRow);
				}
				string labelTZGrid_statusStr = isUsingDefaultJscon ? timezoneJsonFilename + "(Not Found), Defaults used instead." : timezoneJsonFilename;
				labelTZGrid_status.Text = labelTZGrid_statusStr + " config load: SUCCESSFUL";
				UpdateStatLine(2, labelTZGrid_statusStr + " config load: SUCCESSFUL");
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex.Message, ex);
				labelTZGrid_status.Text = "Read " + timezoneJsonFilename + " Exception: " + ex.Message;
				UpdateStatLine(2, "Read " + timezoneJsonFilename + " Exception: " + ex.Message);
			}
		}
		/// <summary>
		/// Keeps the DaylightSavings property and the check box in step, so settings loaded from
		/// code show on the form.
		/// </summary>
		public void set_checkBoxTZGrid_DaylightSavings(bool isTzGridDaylightSavings)
		{
			DaylightSavings = isTzGridDaylightSavings;
			checkBoxTZGrid_DaylightSavings.Checked = isTzGridDaylightSavings;
		}
		private void checkBoxWsExtraLog_CheckedChanged(object sender, EventArgs e)
		{
			ExtraLogChecked = checkBoxWsExtraLog.Checked;
		}
	}
}
