/*
 * Shows status messages in the form's log box, a rolling on-screen buffer with an optional
 * log-file copy and message boxes. It exposes form controls as properties other code reads and
 * writes, starts the TCP client thread, and runs PureAccess queries. Status text flows from
 * UpdateStatLine to UpdateCurrentStatus, which moves to the GUI thread, drains queued entries and
 * filters by level, and then to AddToTextBoxLog. Each query saves the current settings first,
 * creates the shared pureAccessFacade on first use, and the server-facing ones hold a lock for
 * their kind of query and return angle-bracket, pipe-separated replies.
 */
using MXSHARE;
using MXPBridgeSrvc;
using PANRServ.PaBasic;
using PANRServ.Properties;
using System.Data;
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using PANRServ.PaSrvrConn;
using System.Collections.Generic;
using System.Security.Cryptography;
using static PANRServ.PaBasic.thBasicInput;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Melravia.PureAccess.ADPod.Entity;
using Common = Melravia.PureAccess.ADPod.Common;

namespace PANRServ
{
    public partial class FrmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Adds a newline and hands the text to UpdateCurrentStatus, and does nothing once
        /// _appClosing is set. If anything throws, the error goes to LogUtil. Two entries, the
        /// exception and the original message, go to the Windows event log under the "PANRService"
        /// source.
        /// </summary>
        public void UpdateStatLine(int debug, string msg)
        {
            try 
            {
                if (_appClosing)
                {
                    return;
                }

                UpdateCurrentStatus(debug, msg + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                EventLog.WriteEntry("PANRService", "UpdateStatLine Exception: " + ex.Message);
                EventLog.WriteEntry("PANRService", "UpdateStatLine: " + msg);
            }
        }

        // Call into this method directly only if you don't want the message added to the "_updateLogMessages" message buffer.
        public void UpdateCurrentStatus(int debug, string msg)
        {
            try
            {
                if (_appClosing)
                {
                    return;
                }

                // The inner try only logs through LogUtil. A failure outside it, which can only be
                // in the _appClosing check, also writes the exception and the message to the event
                // log.
                try
                {
                    // Invoke blocks until the GUI thread has run the recursive call, which then
                    // sees InvokeRequired false and does the real work. The return keeps the
                    // calling worker thread from touching any control itself.
                    if (this.InvokeRequired)
                    {
                        // we need to marshal stuff over to the GUI thread...
                        this.Invoke((System.Windows.Forms.MethodInvoker)(() =>
                        {
                            UpdateCurrentStatus(debug, msg);
                        }));
                        return;
                    }

                    // Entries waiting in _UpdtStatLineAy are shown before the current message, one
                    // index from GetIndexCell at a time, until it returns a negative index. The
                    // lock keeps other threads from changing the array during the drain.
                    lock (_UpdtStatLineAy_lock)
                    {
                        for (int index = GetIndexCell(); index >= 0; index = GetIndexCell())
                        {
                            int logLevel = _UpdtStatLineAy[index].logLevel;
                            DateTime dateTime = _UpdtStatLineAy[index].dateTime;
                            string str = _UpdtStatLineAy[index].message;

                            // A queued entry at the _UpdateStatMESSAGEBOX level opens a modal
                            // "Attention" box without any level check and is not written to the
                            // log box.
                            if (logLevel == _UpdateStatMESSAGEBOX)
                            {
                                MessageBox.Show(str, "Attention");
                            }
                            else if ((comboBxLogCtrl_SelectedIndex < 0) || (logLevel <= comboBxLogCtrl_SelectedIndex))
                            {
                                // Level filter: with nothing selected in comboBxLogCtrl (index
                                // -1), every level shows. Otherwise levels up to the selected
                                // index show, so index 2 lets levels 0, 1 and 2 through and drops
                                // 3. A queued entry keeps the time stored with it rather than the
                                // current time.
                                lock (_LockTextBoxLog)
                                {
                                    AddToTextBoxLog(dateTime, str + System.Environment.NewLine);
                                }
                            }
                        }
                    } // lock

                    // Unlike queued entries, the current message must pass the level filter before
                    // the message-box test. It is stamped with the current time by the
                    // one-argument AddToTextBoxLog.
                    if ((comboBxLogCtrl_SelectedIndex < 0) || (debug <= comboBxLogCtrl_SelectedIndex))
                    {
                        if (debug == _UpdateStatMESSAGEBOX)
                        {
                            MessageBox.Show(msg, "Attention");
                        }
                        else
                        {
                            // _LockTextBoxLog serializes the trimming and appending done on the
                            // log box text.
                            lock (_LockTextBoxLog)
                            {
                                AddToTextBoxLog(msg);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                EventLog.WriteEntry("PANRService", "UpdateStatus Exception: " + ex.Message);
                EventLog.WriteEntry("PANRService", "UpdateStatus: " + msg);
            }
        }

        /// <summary>
        /// Stamps the message with the local time at the moment of the call.
        /// </summary>
        public void AddToTextBoxLog(string message)
        {
            DateTime dateTime = DateTime.Now;
            AddToTextBoxLog(dateTime, message);
        }

        /// <summary>
        /// Builds a prefix from the timestamp choice and trims the box from the front if the new
        /// text would come within 50 characters of comboBoxLogMaxBytes_Int. It then appends,
        /// optionally copies the line to the log file, and scrolls to the end. A message starting
        /// with FOR_ACM._TILDE_STR loses that first character and gets no stamp. An empty message
        /// makes Substring(0, 1) throw, and the exception goes to the caller.
        /// </summary>
        public void AddToTextBoxLog(DateTime dateTime, string message)
        {
            string stamp;

            int selectedIndex = comboBoxLogTStamp_SelectedIndex;

            // if the message string is "~", we want NO timestamp ..
            if (message.Substring(0, 1) == FOR_ACM._TILDE_STR)
            {
                selectedIndex = 0;
                message = message.Substring(1);
            }

            // Index 0 gives no stamp, 1 gives date and time, and 3 gives date only. Index 2, -1
            // (nothing selected) and any other value give time only, for example "14:05:09: ". The
            // date uses MM/dd/yy and the time a 24-hour clock.
            switch (selectedIndex)
            {
                case 1:
                    stamp = string.Format("{0:MM/dd/yy} {1:HH:mm:ss}: ", dateTime, dateTime);
                    break;            // date and hh:mm:ss
                case 0:
                    stamp = "";
                    break;            // No timestamp
                case 3:
                    stamp = string.Format("{0:MM/dd/yy}: ", dateTime);
                    break;            // date only
                case 2:
                default:
                    stamp = string.Format("{0:HH:mm:ss}: ", dateTime);
                    break;            // hh:mm:ss
            } // switch (selectedIndex)

            // Lengths here are character counts of the box text, compared against
            // comboBoxLogMaxBytes_Int.
            int curBufsize = textBoxLog.Text.Length;

            // Example with a limit of 10000: a box of 9960 characters, a 10-character stamp and a
            // 40-character message total 10010, which is over 9950. So 2500 + 10 + 40 + 5 = 2555
            // characters go from the front, leaving 7405 before the append brings it to 7455.
            // Math.Min caps the cut at the whole text.
            if (curBufsize + stamp.Length + message.Length > comboBoxLogMaxBytes_Int - 50)
            {
                // we want the buffer to NEVER exceed comboBoxLogMaxBytes_Int .. so, count to remove
                int counttoremove = (int)(comboBoxLogMaxBytes_Int * 0.25) + stamp.Length + message.Length + 5;
                counttoremove = Math.Min(counttoremove, curBufsize);
                textBoxLog.Text = textBoxLog.Text.Substring(counttoremove);
            }

            // Appends through the textBoxLog_Text property, which writes the same control whose
            // text was trimmed above, so each append reassigns the whole text of the box.
            textBoxLog_Text += stamp + message;

            // add to log.txt file?
            if (checkBoxLogToFile_Checked)
            {
                // Since many threads can call here at the same time, we need a lock on the logfilewrite ..

                lock (_LockTextBoxLogFile)
                {
                    // The file is written under its own lock, separate from the text box lock, so
                    // concurrent callers cannot interleave writes to the log file.
                    // Old log files are kept for the Service Log Days setting (30, as its Leave
                    // handler gives, when the box does not hold a number).
                    RemoveOldLogFiles.AppTechLOGFILE(false, null, (stamp + message), "PANRServ", Program._srvrLogDaysReady, Program._thisBaseDir, Program._logFileNameOnly,
                        int.TryParse(textBoxSrvcLogDays_Text, out int srvcLogDays) ? srvcLogDays : 30);
                }
            }

            // auto-scroll down => position caret at end of text box ..
            textBoxLog.Select(textBoxLog_Text.Length, 0);
            // ScrollToCaret brings the caret placed by Select into view. Refresh then repaints at
            // once rather than waiting for the next paint message.
            textBoxLog.ScrollToCaret();

            textBoxLog.Refresh();
        }

        // if output is more than one line, splits it out to multiple update entries.
        // returns the count of split entries.
        public int UpdateStatSplit(int outputLevel, string label, string outStr, char splitChar)
        {
            try
            {

                // Example splitting on ';': "a;b;" gives three pieces "a", "b" and "". It is
                // framed with [start] and [end] lines, "a" and "b" get a line each, the trailing
                // empty piece is skipped, and 3 is returned. "a;b" gives only two pieces and is
                // written as the single line "label: a;b".
                string[] outsplit = outStr.Split(splitChar);
                int splitcnt = outsplit.Length;

                // only do it if more than two entries exist.
                if (splitcnt > 2)
                {
                    UpdateStatLine(outputLevel, "[start] ********** " + label + " ...");

                    for (int ii = 0; ii < outsplit.Length; ii++)
                    {
                        string instr = outsplit[ii];

                        // don't display trailing empty lines
                        // curr entry is not last one ... or curr entry is not emtpy
                        if ((ii < outsplit.Length - 1) || (instr.Length > 0))
                        {
                            // When _UpdateStatSplitShowSplitChar is set, the separator is put back
                            // on the end of each piece that is shown.
                            UpdateStatLine(outputLevel, instr + (_UpdateStatSplitShowSplitChar ? splitChar.ToString() : ""));
                        }
                    }

                    UpdateStatLine(outputLevel, "... [end] ********** " + label);
                }
                else
                {
                    UpdateStatLine(outputLevel, label + ": " + outStr);
                }

                // The count includes a trailing empty piece even though it was not displayed.
                return splitcnt;

            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                EventLog.WriteEntry("PANRService", "UpdateStatSplit Exception: " + ex.Message);
                EventLog.WriteEntry("PANRService", "UpdateStatSplit: (" + label + ") " + outStr);
            }

            // 0 is returned only when an exception was caught, for example when outStr is null and
            // Split throws.
            return 0;
        }


        /// <summary>
        /// Parses the output port, then runs TcpClientThreadFunction on a new thread, with the
        /// output address and port stored in _tcpClientThreadParameters before Start is called. A
        /// port that does not parse as an integer clears _PANRServSTARTED, writes a level-2 note
        /// and returns false with no thread started. The address text is passed as entered. True
        /// means only that the thread was started, not that a connection was made.
        /// </summary>
        public bool StartTcpClient()
        {
            try
            {
                int port;

                if (!int.TryParse(textBoxOutputPort_Text, out port))
                {
                    UpdateStatLine(2, "NOTE: Invalid OutputPort. App not started.");
                    _PANRServSTARTED = false;
                    return false;
                }

                _WSock_tcpClientThread = new Thread(TcpClientThreadFunction);

                _tcpClientThreadParameters = new TcpClientThreadParameters
                {
                    ipAddress = textBoxOutputIPAddr_Text,
                    port = port,
                };

                _WSock_tcpClientThread.Start();
                return true;
            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                EventLog.WriteEntry("PANRService", "StartTcpClient Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// These properties read and write the named controls directly, with no Invoke. The few
        /// that also keep a field copy are noted where they appear.
        /// </summary>
        public bool checkBoxAutoLogin_Checked
        {
            set
            {
                checkBoxAutoLogin.Checked = value;
            }
            get
            {
                return checkBoxAutoLogin.Checked;
            }
        }

        /// <summary>
        /// The getter also refreshes _comboBxLogCtrl_SelectedIndex from the control, and the setter
        /// writes the value to both. -1 means nothing is selected, which UpdateCurrentStatus treats
        /// as show every level.
        /// </summary>
        public int comboBxLogCtrl_SelectedIndex
        {
            set
            {
                comboBxLogCtrl.SelectedIndex = _comboBxLogCtrl_SelectedIndex = value;
            }
            get
            {
                _comboBxLogCtrl_SelectedIndex = comboBxLogCtrl.SelectedIndex;
                return comboBxLogCtrl.SelectedIndex;
            }
        }

        /// <summary>
        /// Chooses the timestamp format AddToTextBoxLog puts in front of each message.
        /// </summary>
        public int comboBoxLogTStamp_SelectedIndex
        {
            set
            {
                comboBoxLogTStamp.SelectedIndex = value;
            }
            get
            {
                return comboBoxLogTStamp.SelectedIndex;
            }
        }

        public string textBoxOutputIPAddr_Text
        {
            set
            {
                textBoxOutputIPAddr.Text = value;
            }
            get
            {
                return textBoxOutputIPAddr.Text;
            }
        }

        public string textBoxOutputPort_Text
        {
            set
            {
                textBoxOutputPort.Text = value;
            }
            get
            {
                return textBoxOutputPort.Text;
            }
        }

        public string textBoxTZGrid_ExportJsonFilename_Text
        {
            set
            {
                textBoxTZGrid_ExportJsonFilename.Text = value;
            }
            get
            {
                return textBoxTZGrid_ExportJsonFilename.Text;
            }
        }

        public string textBoxSrvcLogDays_Text
        {
            set
            {
                textBoxSrvcLogDays.Text = value;
            }
            get
            {
                return textBoxSrvcLogDays.Text;
            }
        }

        public bool checkBoxLogToFile_Checked
        {
            set
            {
                checkBoxLogToFile.Checked = value;
            }
            get
            {
                return checkBoxLogToFile.Checked;
            }
        }

        public string textBoxInputPort_Text
        {
            set
            {
                textBoxInputPort.Text = value;
            }
            get
            {
                return textBoxInputPort.Text;
            }
        }

        public string textBoxInputUser_Text
        {
            set
            {
                textBoxInputUser.Text = value;
            }
            get
            {
                return textBoxInputUser.Text;
            }
        }

        public string textBoxInputPass_Text
        {
            set
            {
                textBoxInputPass.Text = value;
            }
            get
            {
                return textBoxInputPass.Text;
            }
        }

        public string textBoxLog_Text
        {
            set
            {
                textBoxLog.Text = value;
            }
            get
            {
                return textBoxLog.Text;
            }
        }

        public string textBoxInputImgPath_Text
        {
            set
            {
                textBoxInputImgPath.Text = value;
            }
            get
            {
                return textBoxInputImgPath.Text;
            }
        }

        /// <summary>
        /// Only the setter updates _txtPureAccessUsername_Text; the getter always reads the
        /// control.
        /// </summary>
        public string txtPureAccessUsername_Text
        {
            set
            {
                txtPureAccessUsername.Text = value;
                _txtPureAccessUsername_Text = value;
            }
            get
            {
                return txtPureAccessUsername.Text;
            }
        }

        public string comboBoxLogMaxBytes_Text
        {
            set
            {
                comboBoxLogMaxBytes.Text = value;
            }
            get
            {
                return comboBoxLogMaxBytes.Text;
            }
        }

        /// <summary>
        /// Only the setter updates _txtPureAccessPassword_Text; the getter always reads the
        /// control.
        /// </summary>
        public string txtPureAccessPassword_Text
        {
            set
            {
                txtPureAccessPassword.Text = value;
                _txtPureAccessPassword_Text = value;
            }
            get
            {
                return txtPureAccessPassword.Text;
            }
        }

        public string textBoxLockXSecondsAfterAdmit_Text
        {
            set
            {
                textBoxLockXSecondsAfterAdmit.Text = value;
            }
            get
            {
                return textBoxLockXSecondsAfterAdmit.Text;
            }
        }

        /// <summary>
        /// Toggles masking from the box's current PasswordChar, not from the checkbox state. '*'
        /// hides the text and '\0' shows it.
        /// </summary>
        private void checkBoxShowPAPass_CheckedChanged(object sender, EventArgs e)
        {
            if (txtPureAccessPassword.PasswordChar == '*')
                txtPureAccessPassword.PasswordChar = '\0';
            else
                txtPureAccessPassword.PasswordChar = '*';
        }

        /// <summary>
        /// Same toggle as above, applied to the textBoxInputPass box.
        /// </summary>
        private void checkBoxShowBasicPass_CheckedChanged(object sender, EventArgs e)
        {
            if (textBoxInputPass.PasswordChar == '*')
                textBoxInputPass.PasswordChar = '\0';
            else
                textBoxInputPass.PasswordChar = '*';
        }

        //PureAccess Api calls

        private void btnGetTenant_Click(object sender, EventArgs e)
        {
            txtPureAccessOutput.Text = string.Empty;
            try
            {
                // SaveCurrentConfiguration(true) runs before the facade is used. Once created, the
                // facade is kept in pureAccessFacade and reused by every query in this class.
                SaveCurrentConfiguration(true);

                if (pureAccessFacade == null)
                {
                    pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                }

                var tenant = pureAccessFacade.GetTenant();

                var stringBuilder = new StringBuilder();
                // A null tenant is shown as a not-found line rather than as an error. Any
                // exception replaces the output with its message.
                if (tenant == null)
                {
                    stringBuilder.AppendLine("Tenant was not found");
                }
                else
                {
                    stringBuilder.AppendLine(string.Format("Tenant Id: {0}", tenant.Id));
                    stringBuilder.AppendLine("Tenant Name: " + tenant.Name);
                }

                txtPureAccessOutput.Text = stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                txtPureAccessOutput.Text = "Get Tenant failed - " + ex.Message;
            }
        }

        private void buttonPATestGetUser_Click(object sender, EventArgs e)
        {
            txtPureAccessOutput.Text = string.Empty;
            // The prompt starts empty, and its answer is kept in _StringPromptedFor, which the
            // access point prompt offers as its default. An answer that is not a long returns at
            // once, without saving settings or querying.
            _StringPromptedFor = PromptForString.ShowDialog("User id", "id", null);

            if (!long.TryParse(_StringPromptedFor, out long result)) return;

            try
            {
                SaveCurrentConfiguration(true);

                if (pureAccessFacade == null)
                {
                    pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                }

                var user = pureAccessFacade.GetUser(result);

                var stringBuilder = new StringBuilder();
                // A null user is shown as a not-found line; only an exception produces the failure
                // text.
                if (user == null)
                {
                    stringBuilder.AppendLine("User was not found");
                }
                else
                {
                    stringBuilder.AppendLine(string.Format("Id...........: {0}", user.Id));
                    stringBuilder.AppendLine("FirstName....: " + user.FirstName);
                    stringBuilder.AppendLine("LastName.....: " + user.LastName);
                    stringBuilder.AppendLine("MiddleInitial: " + user.MiddleInitial);
                }

                txtPureAccessOutput.Text = stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                txtPureAccessOutput.Text = "Get User failed - " + ex.Message;
            }
        }

        private void buttonPATestGetUsers_Click(object sender, EventArgs e)
        {
            string userIdSearchThisString = "";
            txtPureAccessOutput.Text = string.Empty;
            // This notice, like the clearing before it, is replaced by the listing or the error
            // text once GetUsers returns.
            txtPureAccessOutput.Text = "Retrieving Users, if this tenant has over a couple thousands users, this could take a few moments..";

            try
            {
                SaveCurrentConfiguration(true);

                if (pureAccessFacade == null)
                {
                    pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                }

                var users = pureAccessFacade.GetUsers();
                var stringBuilder = new StringBuilder();

                // The count line is followed by a blank line because the format adds a newline
                // before AppendLine's own.
                stringBuilder.AppendLine(string.Format("Users = {0}{1}", users.Count, Environment.NewLine));

                for (int ii = 0; ii < users.Count; ii++)
                {
                    // Only the first user's Id is remembered, for the fallback below. With no
                    // users it stays an empty string.
                    if (ii == 0)
                    {
                        userIdSearchThisString = users[ii].Id.ToString();
                    }

                    stringBuilder.AppendLine(string.Format("=== Id ======: {0}", users[ii].Id));
                    stringBuilder.AppendLine("FirstName....: " + users[ii].FirstName);
                    stringBuilder.AppendLine("LastName.....: " + users[ii].LastName);
                    stringBuilder.AppendLine("MiddleInitial: " + users[ii].MiddleInitial);
                }

                txtPureAccessOutput.Text = stringBuilder.ToString();

                // When ComboBoxWsUserNeeded is set and TcpClientThreadClass._userId is null or
                // blank, that static is filled from the first user's Id through
                // StringToInt32TrimAtCharIfFound with ','. A non-blank _userId is left as it is.
                if (ComboBoxWsUserNeeded)
                {
                    if ((PaSrvrConn.TcpClientThreadClass._userId == null) ||
                        (PaSrvrConn.TcpClientThreadClass._userId.Trim().Length < 1))
                    {
                        if (userIdSearchThisString != null)
                        {
                            PaSrvrConn.TcpClientThreadClass._userId = StringToInt32TrimAtCharIfFound(userIdSearchThisString, ',').ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                txtPureAccessOutput.Text = "Get Users failed - " + ex.Message;
            }
        }

        private void buttonTestGetAccessPoint_Click(object sender, EventArgs e)
        {
            txtPureAccessOutput.Text = string.Empty;
            // The prompt opens with the last string entered in either prompt. An answer that is
            // not an int makes the method return quietly with the output box left empty.
            _StringPromptedFor = PromptForString.ShowDialog("Access point id", "id", _StringPromptedFor);

            if (int.TryParse(_StringPromptedFor, out int result))
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    var accessPoint = pureAccessFacade.GetAccessPoint(result);

                    var stringBuilder = new StringBuilder();
                    if (accessPoint == null)
                    {
                        stringBuilder.AppendLine("Access points was not found");
                    }
                    else
                    {
                        stringBuilder.AppendLine(string.Format("Id.........: {0}", accessPoint.Id));
                        stringBuilder.AppendLine("Name.......: " + accessPoint.Name);
                        stringBuilder.AppendLine("OpenStatus.: " + accessPoint.OpenStatus);
                        stringBuilder.AppendLine("LockStatus.: " + accessPoint.LockStatus);
                        stringBuilder.AppendLine(string.Format("DeviceType.: {0}", accessPoint.DeviceType));
                        stringBuilder.AppendLine("MacAddress.: " + accessPoint.MacAddress);
                        stringBuilder.AppendLine(string.Format("IsConnected: {0}", accessPoint.IsConnected));
                    }

                    txtPureAccessOutput.Text = stringBuilder.ToString();
                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    txtPureAccessOutput.Text = "Get Access point failed - " + ex.Message;
                }
            }
        }

        private void buttonTestGetAccessPoints_Click(object sender, EventArgs e)
        {
            txtPureAccessOutput.Text = string.Empty;
            txtPureAccessOutput.Text = "Retrieving Access Points, if this tenant has over a couple thousands access points, this could take a few moments..";

            try
            {
                SaveCurrentConfiguration(true);

                if (pureAccessFacade == null)
                {
                    pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                }

                // GetAccessPoints is fetched fresh on each click here, unlike
                // GetAccessPointByName, which reuses its cached list.
                var accessPoints = pureAccessFacade.GetAccessPoints();
                var stringBuilder = new StringBuilder();

                stringBuilder.AppendLine(string.Format("Access Points = {0}{1}", accessPoints.Count, Environment.NewLine));
                foreach (var accessPoint in accessPoints)
                {
                    stringBuilder.AppendLine(string.Format("=== Id ====: {0}", accessPoint.Id));
                    stringBuilder.AppendLine("Name.......: " + accessPoint.Name);
                    stringBuilder.AppendLine("OpenStatus.: " + accessPoint.OpenStatus);
                    stringBuilder.AppendLine("LockStatus.: " + accessPoint.LockStatus);
                    stringBuilder.AppendLine(string.Format("DeviceType.: {0}", accessPoint.DeviceType));
                    stringBuilder.AppendLine("MacAddress.: " + accessPoint.MacAddress);
                    stringBuilder.AppendLine(string.Format("IsConnected: {0}", accessPoint.IsConnected));
                }

                txtPureAccessOutput.Text = stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                Common.LogUtil.Error(ex.Message, ex);
                txtPureAccessOutput.Text = "Get Access points failed - " + ex.Message;
            }
        }

        /// <summary>
        /// Finds an access point Id by exact, case-sensitive name and returns the first match. It
        /// returns 0 when none matches or any step throws, including a null Name reached before a
        /// match. Holds _LockGetAccessPts, the same lock GetAllAccessPoints uses.
        /// </summary>
        public long GetAccessPointByName(string accessPointName)
        {
            lock (_LockGetAccessPts)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    // The list is fetched once and kept in _getAccesspoints. These methods never
                    // refresh it, so access points added later are not found while the cache is
                    // set.
                    if (_getAccesspoints == null)
                    {
                        _getAccesspoints = pureAccessFacade.GetAccessPoints(); // Caching Access Points
                    }

                    foreach (var accessPoint in _getAccesspoints)
                    {
                        if (accessPoint.Name.Equals(accessPointName))
                        {
                            return accessPoint.Id;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    UpdateStatLine(2, "Get Access points failed - " + ex.Message);
                }
            }
            return 0;
        }

        public void SetStatus(int labelId, string stringToAppendToLabel)
        {
            // labelId 1 sets toolStripStatusLabelReqThCount and 2 sets
            // toolStripStatusLabelWSNotificationsState, each to its stored prefix, a space and the
            // given text. Any other id puts an error text into the first label.
            switch (labelId)
            {
                case 1: // toolStripStatusLabelReqThCount 
                    toolStripStatusLabelReqThCount.Text = _toolStripStatusLabelReqThCount_Label + " " + stringToAppendToLabel;
                    break;
                case 2:       // toolStripStatusLabelWSNotificationsState
                    toolStripStatusLabelWSNotificationsState.Text = _toolStripStatusLabelWSNotificationsState_Label + " " + stringToAppendToLabel;
                    break;
                default:
                    toolStripStatusLabelReqThCount.Text = "ERROR when calling setStatusLabel()";
                    break;
            }
        }

        /// <summary>
        /// Builds the door status reply for all access points and, from the same fetch, rebuilds
        /// AccessPtList. The reply opens with LOGON and LOGON ACCEPTED records and closes with END
        /// DOORSTATUS and ACK. On any error it is just "&lt;?&gt;|" and the message goes to the
        /// output box. The date is the current culture's short date and the time is unpadded, so
        /// 09:05:03 becomes 9:5:3.
        /// </summary>
        public string GetAllAccessPoints()
        {
            lock (_LockGetAccessPts)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    var accessPoints = pureAccessFacade.GetAccessPoints();
                    var stringBuilder = new StringBuilder();
                    DateTime dateTime = DateTime.Now;
                    string dttodaydate = dateTime.ToShortDateString();
                    string dttodaytime = dateTime.ToString("H:m:s");

                    stringBuilder.Append("<" + dttodaydate + "><" + dttodaytime + "><LOGON>|");
                    stringBuilder.Append("<" + dttodaydate + "><" + dttodaytime + "><LOGON ACCEPTED>||");

                    // _AccessPtListLock is taken inside _LockGetAccessPts, so readers holding the
                    // same lock wait while the list is cleared and refilled. An exception partway
                    // through leaves the list partly filled.
                    lock (_AccessPtListLock)
                    {
                        AccessPtList.Clear();
                        foreach (var accessPoint in accessPoints)
                        {
                            // Null MacAddress, OpenStatus, LockStatus and Name are stored as
                            // "null", and the last argument is an empty string. In the reply a
                            // null Name becomes an empty field, because string concatenation
                            // treats null as empty.
                            AccessPtList.Add(new AccessPt(accessPoint.DeviceType.ToString(), accessPoint.MacAddress ?? "null", accessPoint.OpenStatus ?? "null",
                                accessPoint.LockStatus ?? "null", accessPoint.IsConnected, accessPoint.Name ?? "null", accessPoint.Id, ""));

                            // A null OpenStatus or LockStatus is written as "null", as in
                            // AccessPtList.
                            stringBuilder.Append("<" + dttodaydate + "><" + dttodaytime + "><DOORSTATUS><" +
                                accessPoint.Name + "><" + (accessPoint.OpenStatus ?? "null").ToUpper() + "><" +
                                LockedToNormal((accessPoint.LockStatus ?? "null").ToUpper()) + "><AREA><COMMON>|");
                        }
                    } // lock (_AccessPtListLock)

                    stringBuilder.Append("<END DOORSTATUS>|<ACK>|");
                    return stringBuilder.ToString();
                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    txtPureAccessOutput.Text = "Get Accesspoints failed - " + ex.Message;
                }
            } // lock (_LockGetAccessPts)
            return ("<?>|");
        }

        /// <summary>
        /// Returns the facade's access point for the id, or null if the facade gives null or
        /// anything throws; errors go to the status log at level 3. Settings are saved through
        /// PanrServForm.Invoke with PanrServForm.SaveConfiguration and true, not by a direct call.
        /// Shares _LockGetDoor with GetAccessPointById.
        /// </summary>
        public AccessPoint GetAccessPoint(long accessPointId)
        {
            AccessPoint accessPoint = null;

            lock (_LockGetDoor)
            {
                try
                {
                    PanrServForm.Invoke(PanrServForm.SaveConfiguration, true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    accessPoint = pureAccessFacade.GetAccessPoint(accessPointId);
                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    UpdateStatLine(3, "doGetDoorGetAccesspoint(" + accessPointId + ") " + ex.Message);
                }
            } // lock (_LockGetDoor)

            return (accessPoint);
        }

        /// <summary>
        /// Builds the reply for one door: LOGON ACCEPTED, one DOORSTATUS record, then END IDFILE,
        /// ACK and one more ACK. Each record starts with the stamp from
        /// TcpClientThreadClass.DateAndTime rather than the separate date and time fields used by
        /// the other replies. The result is "&lt;?&gt;|" if anything throws.
        /// </summary>
        public string GetAccessPointById(long doorId)
        {
            lock (_LockGetDoor)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    var accessPoint = pureAccessFacade.GetAccessPoint(doorId);
                    var stringBuilder = new StringBuilder();

                    string sendDttm = PaSrvrConn.TcpClientThreadClass.DateAndTime(DateTime.Now);

                    stringBuilder.Append(sendDttm + "<LOGON ACCEPTED>||");

                    if (accessPoint != null)
                    {
                        stringBuilder.Append(sendDttm + "<DOORSTATUS><" +
                            accessPoint.Name + "><" + (accessPoint.OpenStatus ?? "null").ToUpper() + "><" +
                            LockedToNormal((accessPoint.LockStatus ?? "null").ToUpper()) + "><AREA><COMMON>|");
                    }
                    else
                    {           // access point = NULL ..
                        // LockedToNormal("null") returns "null", so every status field of this
                        // record reads null.
                        stringBuilder.Append(sendDttm + "<DOORSTATUS><null><null><" + LockedToNormal("null") + "><AREA><COMMON>|");
                    }

                    stringBuilder.Append("<END IDFILE>|<ACK>|");
                    stringBuilder.Append("<ACK>|");
                    return stringBuilder.ToString();
                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    txtPureAccessOutput.Text = "Get Accesspoints failed - " + ex.Message;
                }
            } // lock (_LockGetDoor)
            return ("<?>|");
        }

        // Parsed data format:
        // <MM/dd/yy><HH:mm:ss><DOORSTATUS><Name of Access Point><Open status><Lock status><AREA><COMMON>
        // If you have two access points e.g. MaIn and garage , the value parsed would be following:
        // <MM/dd/yy><HH:mm:ss><DOORSTATUS><MaIn><OPEN><NORMAL><AREA><COMMON>|<MM/dd/yy><HH:mm:ss><DOORSTATUS><Garage><OPEN><NORMAL><AREA><COMMON>|<END DOORSTATUS>|<ACK>|
        // A lock status of LOCKED is reported as NORMAL.
        public static string LockedToNormal(string couldBeLocked)
        {
            // The input is upper-cased only for the test, so "Locked" also maps to NORMAL. Any
            // other value, such as UNLOCKED or OPEN, comes back unchanged, case included. A null
            // input throws.
            if (couldBeLocked.ToUpper().Equals("LOCKED"))
            {
                return ("NORMAL");
            }
            return (couldBeLocked);
        }

        // <DATE><TIME><ALL IDFILE><USER ID>
        // Example for 4/4/2016 05:02 with two users 86 and 87
        // <4/4/2016><5:2:0><LOGON ACCEPTED>||
        // <4/4/2016><5:2:0><ALL IDFILE><86>|
        // <4/4/2016><5:2:0><ALL IDFILE><87>|
        // <END IDFILE>|<ACK>|
        public string GetAllUsers()
        {
            // Holds _LockGetUsers while fetching every user. The reply lists only Ids, one ALL
            // IDFILE record each, and is "<?>|" if anything throws, with the message shown in the
            // output box.
            lock (_LockGetUsers)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    var users = pureAccessFacade.GetUsers();
                    var stringBuilder = new StringBuilder();
                    DateTime dateTime = DateTime.Now;
                    string dttodaydate = dateTime.ToShortDateString();
                    string dttodaytime = dateTime.ToString("H:m:s");

                    stringBuilder.Append("<" + dttodaydate + "><" + dttodaytime + "><LOGON ACCEPTED>||");

                    foreach (var user in users)
                    {
                        stringBuilder.Append(string.Format("<{0}><{1}><ALL IDFILE><{2}>|", dttodaydate, dttodaytime, user.Id));
                    }

                    stringBuilder.Append("<END IDFILE>|<ACK>|");
                    return stringBuilder.ToString();

                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    txtPureAccessOutput.Text = "Get Accesspoints failed - " + ex.Message;
                }
            } // lock (_LockGetUsers)
            return ("<?>|");
        }

        /// <summary>
        /// Returns names and picture paths only for users whose image is not yet cached as
        /// &lt;Id&gt;.jpg under thBasicInput._InputImgPath. Only those users are fetched with
        /// images, so users already cached are left out of the reply. Each record holds date, time,
        /// the _quickReqUsersTag tag, trimmed last and first names, an empty field, the Id and the
        /// path from SaveUserImage.
        /// </summary>
        public string GetUsersAndImages()
        {
            lock (_LockGetUsersWithImages)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    UpdateStatLine(3, string.Format(">>> STARTING.doGetUsersWithImgs(): DoQuickUsersLogin = {0}", checkBoxQuickUsersLogin.Checked));
                    // Application.DoEvents processes pending window messages before and after the
                    // long GetUsers call.
                    Application.DoEvents();

                    var users = pureAccessFacade.GetUsers();
                    List<User> userWithoutImage = new List<User>();

                    Application.DoEvents();

                    var stringBuilder = new StringBuilder();
                    DateTime dateTime = DateTime.Now;
                    string dttodaydate = dateTime.ToShortDateString();
                    string dttodaytime = dateTime.ToString("H:m:s");

                    stringBuilder.Append("<" + dttodaydate + "><" + dttodaytime + "><LOGON ACCEPTED>||");
                    foreach (var user in users)
                    {
                        // check if the image is cached in local folder?
                        var imageFilename = string.Format("{0}.jpg", user.Id);
                        var path = Path.Combine(thBasicInput._InputImgPath, imageFilename);
                        if (!File.Exists(path))
                        {
                            userWithoutImage.Add(user);
                        }
                    }

                    // Example: of users 86, 87 and 88, if 86.jpg already exists only 87 and 88 are
                    // requested and listed. An empty id list still goes to the facade.
                    var usersAndimages = pureAccessFacade.GetUsersAndImages(userWithoutImage.Select(user => user.Id).ToList());
                    foreach (var user in usersAndimages)
                    {
                        // SaveUserImage gets the checkBoxQuickUsersLogin state, and the path it
                        // returns becomes the last field of the record.
                        var userPicPath = SaveUserImage(user, checkBoxQuickUsersLogin.Checked);

                        // A null LastName or FirstName makes Trim throw, which turns the whole
                        // reply into "<?>|".
                        stringBuilder.Append(string.Format("<{0}><{1}><{2}><{3}><{4}><><{5}><{6}>|", dttodaydate, dttodaytime, 
                            PASHARE.FOR_PANRServ._quickReqUsersTag, user.LastName.Trim(), user.FirstName.Trim(), user.Id, userPicPath));
                    }

                    stringBuilder.Append("<END " + PASHARE.FOR_PANRServ._quickReqUsersTag + ">|<ACK>|");
                    return stringBuilder.ToString();

                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    txtPureAccessOutput.Text = "Get Accesspoints failed - " + ex.Message;
                }
            } // lock (_LockGetUsersWithImages)
            return ("<?>|");
        }

       

        /// <summary>
        /// Returns the IDFILE reply for one user, or "&lt;?&gt;|" when the facade returns null or
        /// anything throws. Null names are replaced on the returned user object before formatting:
        /// last name "User", first name "Internal", middle initial "X".
        /// </summary>
        public string GetUserByUserId(long userId, bool xNoLoginNeeded)
        {
            lock (_LockGetUser)
            {
                try
                {
                    SaveCurrentConfiguration(true);

                    if (pureAccessFacade == null)
                    {
                        pureAccessFacade = objectCreator.Create<IPureAccessFacade>();
                    }

                    var user = pureAccessFacade.GetUser(userId);

                    if (user == null)
                    {
                        return ("<?>|");
                    }

                    if (user.LastName == null)
                        user.LastName = "User";

                    if (user.FirstName == null)
                        user.FirstName = "Internal";

                    if (user.MiddleInitial == null)
                        user.MiddleInitial = "X";

                    // Example: user 86 with all three names null gives a record with
                    // <IDFILE><User><Internal><X><86><?> followed by the empty fields. Names are
                    // trimmed before they are written.
                    var stringBuilder = new StringBuilder();
                    DateTime dateTime = DateTime.Now;
                    string dttodaydate = dateTime.ToShortDateString();
                    string dttodaytime = dateTime.ToString("H:m:s");

                    stringBuilder.Append("<" + dttodaydate + "><" + dttodaytime + "><LOGON ACCEPTED>||");

                    //<MM/dd/yy><HH:mm:ss><IDFILE><Last name><First name><Initial><User id>
                    //<?><First Name><Last Name><First Name of manager> <Last Name of Manager><E-mail><Phone Number>
                    //<IP Address of phone><Credential 1 data><Credential 2 data><Credential 3 data><Credential 1 customer data>
                    //<Credential 2 customer data><Credential 3 customer data><Credential 1 site code><Credential 2 site code><Credential 3 site code>
                    //<Credential 1 format><Credential 2 format><Credential 3 format><Credential 1 encryption><Credential 2 encryption>
                    //<Credential 3 encryption><Credential 1 expiration><Credential 2 expiration><Credential 3 expiration>

                    stringBuilder.Append(string.Format("<{0}><{1}><IDFILE><{2}><{3}><{4}><{5}><?><><><><><><><><><><><><><><><><><><><><><>|",
                        dttodaydate, dttodaytime, user.LastName.Trim(), user.FirstName.Trim(), user.MiddleInitial != null ? user.MiddleInitial.Trim() : "", user.Id));
                    stringBuilder.Append("<END IDFILE>|<ACK>|");
                    return stringBuilder.ToString();
                }
                catch (Exception ex)
                {
                    Common.LogUtil.Error(ex.Message, ex);
                    txtPureAccessOutput.Text = "Get Accesspoints failed - " + ex.Message;
                }
            } // lock (_LockGetUser)
            return ("<?>|");
        }

    } // public partial class FrmMain : System.Windows.Forms.Form
} // namespace PANRServ
