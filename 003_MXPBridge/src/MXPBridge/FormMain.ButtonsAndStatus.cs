/*
 * Handles the main form's button, text-box and timer events and routes status messages to its
 * indicators and log. The alarm buttons take the VideoOS Alarm stored in the selected grid row's
 * Tag, look up an alarm client for its source, then update the alarm's state or load its history
 * into the history grid. formMain_UpdateStatus is the central status sink: it first replays queued
 * updates, then branches on the level code to set labels and arrow images or to append to the log
 * text box under a lock. Service channel restarts go through setTimerToStartServiceChannel, the
 * timer tick and startWcfSrvcChannel, and _waitingToStartServiceChannel keeps a second request
 * from rescheduling while one is pending. formMain_getInt and formMain_getStr expose form values
 * and a few actions by numeric ID, and the test and request buttons leave one-shot commands that
 * formMain_getStr returns once and then clears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using SharedFiles;
using MXPBridgeSrvc;
using System.ServiceModel;
using VideoOS.Platform.Data;
using VideoOS.Platform.Client;
using VideoOS.Platform.SDK.Windows.ImageSource;
using VideoOS.Platform;
using system = System;
using myTool = SharedFiles.myTools;
using mxLib = MXSHARE.FOR_MXLIB;
using VideoOS.Platform.SDK;
using VideoOS;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using System.IO;


namespace MXPBridge
{
    public partial class FormMain : Form
    {

        /////* Buttons Tabs */
        private void buttonInprogress_Click(object sender, EventArgs e)
        {
            // Every alarm action needs a selected row; with none selected the click does nothing.
            if (_selectedRow != null)
            {
                // The row's Tag holds the Alarm; a row tagged with anything else gives null and is
                // skipped.
                Alarm theAlarm = _selectedRow.Tag as Alarm;
                if (theAlarm != null)
                {
                    try
                    {
                        // The client is looked up from the alarm's source FQID, so the update is
                        // sent through the client for the source that raised the alarm.
                        IAlarmClient alarmClient = LookupAlarmClient(theAlarm.EventHeader.Source.FQID);
                        // Passes the literal codes 4 and 1 and stamps the change with UTC time.
                        // The Close and Reopen buttons differ here: they keep the alarm's current
                        // priority.
                        alarmClient.UpdateAlarm(theAlarm.EventHeader.ID, "Operator changed to InProgress", 4, 1, DateTime.UtcNow, "");
                    }
                    catch (Exception ex) 
                    {
                        // A failure in either the lookup or the update is shown in the platform's
                        // exception dialog, and the alarm is left unchanged.
                        EnvironmentManager.Instance.ExceptionDialog("MessageHandler", ex); 
                    } 


                }
            }
        }

        private void buttonCompleted_Click_1(object sender, EventArgs e)
        {
            if (_selectedRow != null)
            {
                Alarm theAlarm = _selectedRow.Tag as Alarm;
                if (theAlarm != null)
                {
                    try
                    {
                        IAlarmClient alarmClient = LookupAlarmClient(theAlarm.EventHeader.Source.FQID);
                        // Same call shape as InProgress but with state code 11. It keeps the
                        // alarm's own priority, cast from its enum to int, and passes null instead
                        // of an empty string as the last argument.
                        alarmClient.UpdateAlarm(theAlarm.EventHeader.ID, "Operator Closed Alarm", 11, (int)theAlarm.EventHeader.Priority, DateTime.UtcNow, null);
                    }
                    catch (Exception ex) 
                    { 
                        EnvironmentManager.Instance.ExceptionDialog("MessageHandler", ex); 
                    } 

                }
            }       
            
        }

        private void buttonRenew_Click(object sender, EventArgs e)
        {
            if (_selectedRow != null)
            {
                Alarm theAlarm = _selectedRow.Tag as Alarm;
                if (theAlarm != null)
                {
                    try
                    {
                        IAlarmClient alarmClient = LookupAlarmClient(theAlarm.EventHeader.Source.FQID);
                        // Identical to the Close call except for state code 1 and the comment
                        // text.
                        alarmClient.UpdateAlarm(theAlarm.EventHeader.ID, "Operator Reopend Alarm", 1, (int)theAlarm.EventHeader.Priority, DateTime.UtcNow, null);
                    }
                    catch (Exception ex) 
                    { 
                        EnvironmentManager.Instance.ExceptionDialog("MessageHandler", ex); 
                    } 

                }
            }    
        }

        private void buttonGetAlarmHistory_Click(object sender, EventArgs e)
        {
            if (_selectedRow != null)
            {
                Alarm theAlarm = _selectedRow.Tag as Alarm;
                if (theAlarm != null)
                {
                    try
                    {
                        IAlarmClient alarmClient = LookupAlarmClient(theAlarm.EventHeader.Source.FQID);
                        // History is fetched before the grid is touched, so a failed fetch leaves
                        // the previous history rows on screen.
                        AlarmHistory[] historyList = alarmClient.GetAlarmHistory(theAlarm.EventHeader.ID);
                        dataGridViewHistory.Rows.Clear();
                        foreach (AlarmHistory h in historyList)
                        {
                            DataGridViewRow row = new DataGridViewRow();
                            // Each history row keeps its AlarmHistory entry in Tag.
                            row.Tag = h;
                            // Values are given in the grid's column order. noNull guards the text
                            // column, and the time is converted from the stored value to local
                            // time for display.
                            row.CreateCells(dataGridViewHistory, h.AssignedTo, h.Author, h.Priority.ToString(), h.State.ToString(), noNull(h.Text), h.Time.ToLocalTime());
                            dataGridViewHistory.Rows.Add(row);
                        }
                    }
                    catch (Exception ex) 
                    { 
                        EnvironmentManager.Instance.ExceptionDialog("MessageHandler", ex); 
                    } 

                }
            }            
        }

        /// <summary>
        /// Fetches one alarm by its event header ID through a client looked up with a null FQID. If
        /// the lookup or Get throws, it shows a message box with the ID and error text and returns
        /// null, so callers must handle a null result.
        /// </summary>
        public Alarm getAlarm(Guid alarm_EventHeader_ID)
        {
            Alarm alarm = null;
            try
            {
                IAlarmClient alarmClient = LookupAlarmClient(null);
                alarm = alarmClient.Get(alarm_EventHeader_ID);
            }
            catch (Exception ex) 
            { 
                MessageBox.Show("getAlarm error(ID:" + alarm_EventHeader_ID.ToString() + ")(" + ex.Message + ")"); 
            } 

            return alarm;
        }

        /// <summary>
        /// Any port text that does not parse as an int falls back to 25; for example "" or "abc"
        /// gives 25. Negative numbers parse and are returned unchanged. The setter writes the
        /// number back as text.
        /// </summary>
        public int textBxEmailPort  {   get { int port; if (!int.TryParse(textBoxEmailPort_Text, out port)) { port = 25; } return port; } 
                                        set { textBoxEmailPort_Text = value.ToString(); }   }

        public bool checkBxEmailSSL {   get { return checkBoxEmailSSL.Checked; } 
                                        set { checkBoxEmailSSL.Checked = value; } }

        private void buttonTestEmail_Click(object sender, EventArgs e)
        {
            string EmailSrvr    = textBoxEmailSrvr_Text;
            // Same fallback to 25 as textBxEmailPort, parsed inline from the same text.
            int    EmailPort;  if (!int.TryParse(textBoxEmailPort_Text, out EmailPort)) { EmailPort = 25; }
            string EmailFrom    = textBoxEmailFrom_Text;
            EmailSender theEmailClient = new EmailSender(EmailSrvr, EmailPort, EmailFrom, false);
            // Refreshes _X, _Y, _W and _H so the address prompt below is placed using the form's
            // current bounds.
            getAppSizeAndPosition();
            // The prompt starts with a placeholder address and returns null when cancelled.
            string theEmail = MessageBoxCP.Edit("youremail@xyz.com", "Destination Email Address", _X, _Y, _W, _H);

            // Only null counts as cancelled; any other string, including the unchanged
            // placeholder, is used as the destination, and "Email sent." appears once sendEmail
            // returns.
            if (theEmail != null)
            {
                theEmailClient.sendEmail(theEmail, textBoxEmailSubject_Text, "This is a test from MELRAVIA_IM-ACX.");
                MessageBox.Show("Email sent.", "Test Email");
            }
            else { MessageBox.Show("Email not sent.", "Test Email"); }
        }


        /////* Location & Actions For "Email History" Tab */

        private void FormMain_LocationChanged(object sender, System.EventArgs e)
        {
            // While the application is exiting early, the form bounds are not recorded.
            if (!Program._appExitEarly)
            {
                Point topLeftCorner = ((Form)(sender)).Location;
                // The form's position and size are cached in _X, _Y, _W and _H, which dialogs such
                // as the email address prompt take as placement.
                _X = topLeftCorner.X; _Y = ((Form)(sender)).Location.Y;
                Size formSizeAbsolute = ((Form)(sender)).Size;
                _W = formSizeAbsolute.Width; _H = ((Form)(sender)).Size.Height;
            }
        }

        private void comboBoxEmailTimers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo text is converted to an alarm GUID string, trimmed, and used to find the
            // matching row in the alarm grid; with no match, nothing changes.
            DataGridViewRow currentRow = getRowOfDataGridViewAlarm(EmailTimer.ToAlarmGuidFromToString(comboBoxEmailTimers.Text).Trim());
            if (currentRow != null)
            {
                // The found row becomes _selectedRow, which the alarm buttons act on.
                _selectedRow = currentRow;
                _selectedRow.Selected = true;
                if (checkBoxAutoHistory.Checked)
                {
                    // Reuses the history button handler with null arguments, which it never reads,
                    // so the history grid follows the combo selection.
                    buttonGetAlarmHistory_Click(null, null);
                }
            }
        }

        private void buttonSendSelected_Click(object sender, EventArgs e)
        {
            
        }

        private void checkBoxAutoHistory_CheckedChanged(object sender, EventArgs e)
        {
            // The manual history button is hidden while auto history is on, because choosing an
            // alarm from the combo already loads its history.
            if (checkBoxAutoHistory.Checked) { buttonGetAlarmHistory.Visible = false; }
            else                             { buttonGetAlarmHistory.Visible = true; }
        }

        private void splitContainerAlarmRem1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Splitter moves are saved only in helper mode; in other modes they are not persisted
            // here.
            if (iniFileMX._appMode == _APPMODE_HELPER) { saveAppSizeAndPosition(); }
        }

        private void splitContainerAlarmRem2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (iniFileMX._appMode == _APPMODE_HELPER) { saveAppSizeAndPosition(); }
        }
        
        
        /// <summary>
        /// Thin wrapper that lets other code show a plain message box through the form.
        /// </summary>
        public DialogResult MessageBox_Show(string text)
        {
            return MessageBox.Show(text);
        }

        /// <summary>
        /// Returns OK or Cancel so callers can branch on the user's choice.
        /// </summary>
        public DialogResult MessageBoxOKCancel_Show(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OKCancel);
        }


        private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Group box positions are recomputed on every tab change, using the current result of
            // getTrueAppMode.
            moveDownDmpGrpBxLocations(getTrueAppMode());
        }

        private void checkBoxB4_CheckedChanged(object sender, EventArgs e)
        {
        }

        /////* "Service Channel" tab code */
        
        // "Start" Server Channel:
        private void startWcfSrvcChannel()
        {
            // With TimesToRetry at 1, the loop makes at most one attempt: Ts2r starts at 1,
            // becomes 2 after the first pass, and the test 2 <= 1 ends the loop. The loop is
            // skipped entirely when the state is already 2.
            for (int TimesToRetry = 1, Ts2r = 1; WCFServer.mxWcfSrvrHost._wcfServiceState != 2 && Ts2r <= TimesToRetry; Ts2r++)
            {
                // A short pause is taken before each attempt.
                Thread.Sleep(slp_100);
                // On a true result, the code waits up to one second, polling every slp_100, for as
                // long as the state stays at 1.
                if (WCFServer.mxWcfSrvrHost.runMxWcfSrvrHostThread())
                {   
                    // Deadline for the polling loop: one second from now.
                    DateTime WCFisOnLimit = DateTime.Now.AddMilliseconds(1000); 
                    while (WCFisOnLimit > DateTime.Now  && WCFServer.mxWcfSrvrHost._wcfServiceState == 1)
                        { Thread.Sleep(slp_100); }
                }
                else
                {
                    // On a false result, WCF_OFF is reported at level 900 through the relay, the
                    // state is reset to 0, and the long slp_4000 pause runs before the loop test
                    // is checked again.
                    _xRelay.UpdateStatus(900, "WCF_OFF");  WCFServer.mxWcfSrvrHost._wcfServiceState = 0;
                    Thread.Sleep(slp_4000);
                }
            }
        }

        private void buttonDoorWcfSrvcStop_Click(object sender, EventArgs e)
        {
            // Also reachable by code through formMain_getInt(29), which passes null arguments.
            WCFServer.mxWcfSrvrHost.stopMxWcfSrvrHostThread();
        }

        private void buttonTestUnlock_Click(object sender, EventArgs e)
        {
            // Builds a one-shot command that waits in _testCmd until formMain_getStr(22) returns
            // and clears it; a second click before that read overwrites the first.
            _testCmd = "<LOGON><u><p>|<UNLOCK><" + _testDoor + ">|<" + timeStamp() + ">|";
        }

        private void buttonTestLock_Click(object sender, EventArgs e)
        {
            // Same one-shot path as the unlock test, with RESETNORMAL as the command word.
            _testCmd = "<LOGON><u><p>|<RESETNORMAL><" + _testDoor + ">|<" + timeStamp() + ">|";
        }

        private string timeStamp()
        {
            DateTime TS1 = DateTime.Now;
            // Short date in the current culture, a comma, then 24-hour time; for example, 3:05:09
            // PM gives "15:05:09" after the comma.
            return (TS1.ToShortDateString() + "," + TS1.ToString("HH:mm:ss"));
        }

        private void buttonReqUsers_Click(object sender, EventArgs e)
        {
            // Stored as a one-shot override that formMain_getStr(23) returns once and then sets to
            // null; the door and toggle buttons below use the same field and overwrite any unread
            // value.
            _overRideReadA2MX = "<reqUsers>|";
        }

        private void toolStripSplitButton1_ButtonClick(object sender, EventArgs e)
        {

        }

        private void buttonReqDoors_Click(object sender, EventArgs e)
        {
            _overRideReadA2MX = "<reqDoors>|";
        }

        private void buttonToggleTest1_Click(object sender, EventArgs e)
        {
            _overRideReadA2MX = "<TellPluginToggleTest1>|";
        }

        //Events Setting changes
        public long getTxtBxUpdtDoorsFreq()
        {
            // 15 is passed as the fallback for the door update frequency text.
            int plateThicknessGage = myTool.strToInt(textBoxUpdtDoorsFreq_Text, 15);

            // Clamps the value: zero or negative becomes 0, 1 to 14 becomes 15, and anything above
            // 604800 (seven days in seconds) becomes 604800. For example, "-5" gives 0, "10" gives
            // 15 and "900" gives 900.
            if (plateThicknessGage <= 0) { plateThicknessGage = 0; }
            else if (plateThicknessGage < 15) { plateThicknessGage = 15; }
            else if (plateThicknessGage > 604800) { plateThicknessGage = 604800; }

            string strPlateTkns = plateThicknessGage.ToString();
            // The box is rewritten only when the clamped value differs from the trimmed text. "
            // 900 " is left as typed, while "10" is replaced by "15".
            if (!strPlateTkns.Equals(textBoxUpdtDoorsFreq_Text.Trim()))
            {
                textBoxUpdtDoorsFreq_Text = strPlateTkns;
            }
            return plateThicknessGage;
        }
        private void textBoxUpdtDoorsFreq_Leave(object sender, EventArgs e)
        {
            // Leaving the box is the point where the clamped value is stored in
            // _UpdtDoorsFreqSeconds.
            _UpdtDoorsFreqSeconds = getTxtBxUpdtDoorsFreq();
        }
        private void textBoxUpdtDoorsFreq_DoubleClick(object sender, EventArgs e)
        {
            // A double-click only resets the text to 180; _UpdtDoorsFreqSeconds keeps its old
            // value until the box is left.
            textBoxUpdtDoorsFreq_Text = "180";
        }

        private void textBoxLogMaxBytes_Leave(object sender, EventArgs e)
        {
            // 17000 is passed as the fallback for the log size text.
            int plateThicknessGage = myTool.strToInt(textBoxLogMaxBytes_Text, 17000);
            int plateThicknessGageTemp = plateThicknessGage;
            // Clamps to the range 1000 to Int16.MaxValue (32767). For example, 50000 gives 32767
            // and 500 gives 1000, and the text is rewritten only when clamping changed the value.
            if (plateThicknessGageTemp > Int16.MaxValue) { plateThicknessGageTemp = Int16.MaxValue; }
            if (plateThicknessGageTemp < 1000) { plateThicknessGageTemp = 1000; }
            if (plateThicknessGageTemp != plateThicknessGage) { textBoxLogMaxBytes_Text = plateThicknessGageTemp.ToString(); }
        }
        private void textBoxLogMaxBytes_DoubleClick(object sender, EventArgs e)
        {
            // A double-click restores the 17000 value.
            textBoxLogMaxBytes_Text = 17000.ToString();
        }
        private void timerEnableStartButton_Tick(object sender, EventArgs e)
        {
            comboBoxEncoder.Enabled = true;
            buttonStart.Enabled = true;
            // The timer disables itself, so the start controls are enabled by a single tick each
            // time it is started.
            timerEnableStartButton.Enabled = false;
        }

        public void formMain_UpdateStatus(int dbug, string message)
        {
            // Queued updates are replayed first. The queue list is swapped for a fresh one under
            // _LockTextBoxLogStatic, and each entry is fed back through this method. Because the
            // new list starts empty, those nested calls skip this block unless entries are added
            // in the meantime.
            if (formMain_UpdateStatus_Stack.Count > 0)
            {   lock(_LockTextBoxLogStatic)
                {   formMain_UpdateStatus_Proccessing = formMain_UpdateStatus_Stack;
                    formMain_UpdateStatus_Stack = new List<formMain_UpdateStatus_Stru>();
                    foreach (var update in formMain_UpdateStatus_Proccessing)
                    {   formMain_UpdateStatus(update.logLevel, update.message); }
                    formMain_UpdateStatus_Proccessing.Clear();
            }   }

            // After a log name change, the service log days are re-read from the text box with a
            // fallback of 30. Negative values are ignored, and the flag is cleared, so this runs
            // once per change.
            if (MXPBridgeSrvc.RemoveOldLogFiles._logNameChanged)
            {   int tmpVal = myTools.strToInt(txtBxSrvcLogDays.Text, 30);
                if (tmpVal >= 0) { iniFileMX._srvcLogDays = tmpVal; }
                MXPBridgeSrvc.RemoveOldLogFiles._logNameChanged = false;
            }
            
            // When the change deadline passes, the WCF label turns pink and the next change is
            // pushed 100 hours ahead. The WCF cases below push the deadline 31536000 seconds (365
            // days) ahead instead. The check runs only when this method is called.
            if (_labelStatWcf_ChangeAtTime <= DateTime.Now)
            {   labelStatWcf.ForeColor = _labelStatWcf_ForeColor = Color.Pink; _labelStatWcf_ChangeAtTime = DateTime.Now.AddHours(100); }

            // Levels 901 and 902 are not log levels: they put the message on the toggle test
            // button or the status strip and return without logging.
            if (dbug == 901)
                { buttonToggleTest1.Text = message; return; }
            if (dbug == 902)
                { toolStripStatusLabelMyMsg.Text = message; return; }

            // Level 900 carries indicator keywords and always returns without logging.
            if (dbug == 900)
            {
                // When isACM(40901) is false, only M_ON, M_OFF, A_ON and A_OFF are acted on,
                // through setNonAcmLabel slots 1 and 5; any other keyword is ignored.
                if (!mxLib.isACM(40901))
                { 
                    switch (message)
                    {
                        case "M_ON":  { setNonAcmLabel(1, "ON" , Color.LightGreen, Color.DodgerBlue);
                                        break; }
                        case "M_OFF": { setNonAcmLabel(1, "OFF", Color.Salmon    , Color.DodgerBlue);
                                        break; }
                        case "A_ON":  { setNonAcmLabel(5, "ON" , Color.LightGreen, Color.DodgerBlue);
                                        break; }
                        case "A_OFF": { setNonAcmLabel(5, "OFF", Color.Salmon    , Color.DodgerBlue);
                                        break; }
                        default:
                            break;
                    }

                    return;
                }
                else

                { mxLib._ernum = "11060-m"; 

                // C88, C89, CAL and CAR keywords swap arrow images. WCF_ keywords set the label
                // text and colour, and any other message is shown as-is in navy.
                switch (message)
                {
                    case "C88_ON":
                        {   pictureBoxStatC88.Image = _ArrowRightGreen;
                            break;
                        }
                    case "C88_OFF":
                        {   pictureBoxStatC88.Image = _ArrowRightRed;
                            break;
                        }
                    case "C89_ON":
                        {   pictureBoxStatC89.Image = _ArrowLeftGreen;
                            break;
                        }
                    case "C89_OFF":
                        {   pictureBoxStatC89.Image = _ArrowLeftRed;
                            break;
                        }
                    case "CAL_ON":
                        {   pictureBoxMelraviaListener.Image = _ArrowLeftGreen;
                            break;
                        }
                    case "CAL_OFF":
                        {   pictureBoxMelraviaListener.Image = _ArrowLeftRed;
                            break;
                        }
                    case "CAR_ON":
                        {   pictureBoxMelraviaRemote.Image = _ArrowRightGreen;
                            break;
                        }
                    case "CAR_OFF":
                        {   pictureBoxMelraviaRemote.Image = _ArrowRightRed;
                            // CAR_OFF is the only arrow case that also pushes back the pink
                            // deadline.
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                    case "WCF_OFF":
                        {   labelStatWcf.ForeColor = _labelStatWcf_ForeColor = Color.Red;
                            labelStatWcf.Text = "Off";
                            // A restart is scheduled 10 seconds out only while the Stop button is
                            // enabled and outside helper mode; setTimerToStartServiceChannel
                            // ignores the request if one is already pending.
                            if (buttonStop.Enabled && iniFileMX._appMode != _APPMODE_HELPER)
                            {   setTimerToStartServiceChannel(10000);    }
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                    case "WCF_Stopping":
                        {   labelStatWcf.ForeColor = _labelStatWcf_ForeColor = Color.Yellow;
                            labelStatWcf.Text = "Stopping";
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                    case "WCF_Starting":
                        {   labelStatWcf.Text = "Starting";
                            labelStatWcf.ForeColor = _labelStatWcf_ForeColor = Color.DarkGreen;
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                    case "WCF_Started":
                        {   labelStatWcf.Text = "Started";
                            labelStatWcf.ForeColor = _labelStatWcf_ForeColor = Color.Green;
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                    case "WCF_Ready":
                        {   labelStatWcf.Text = "Ready";
                            labelStatWcf.ForeColor = _labelStatWcf_ForeColor = Color.DarkGoldenrod;
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                    case "WCF_ON":
                        {   labelStatWcf.Text = "Working";
                            labelStatWcf.ForeColor = _labelStatWcf_ForeColor = Color.Green;
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                    default:
                        {   labelStatWcf.Text = message;
                            _labelStatWcf_ForeColor = labelStatWcf.ForeColor = Color.Navy;
                            _labelStatWcf_ChangeAtTime = DateTime.Now.AddSeconds(31536000);
                            break;
                        }
                }

                mxLib._ernum = "11060-n";
                return; }
            }

            // Level 2 is logged only when the log control index is exactly 2. Other levels are
            // logged when they are at or below the index. With index 3, levels 0, 1 and 3 are
            // logged but level 2 is not; with index 2, levels 0, 1 and 2 are logged.
            if (dbug == 2)
            {
                if (comboBxLogCtrl_SelectedIndex == 2)
                    try { Monitor.Enter(_LockTextBoxLog); addToTextBoxLog(message); } finally { Monitor.Exit(_LockTextBoxLog); }
            }
            else if (dbug <= comboBxLogCtrl_SelectedIndex)
                try { Monitor.Enter(_LockTextBoxLog); addToTextBoxLog(message); } finally { Monitor.Exit(_LockTextBoxLog); }

        }

        
        private void setTimerToStartServiceChannel(int millsecBeforeStart)
        {
            // The flag stays set until the tick handler or threadToStartSrvcChannel clears it, so
            // repeated WCF_OFF reports do not restart the countdown.
            if (!_waitingToStartServiceChannel)
            {
                _waitingToStartServiceChannel = true;
                // The interval is in milliseconds; both callers pass 10000.
                timerStartSrvcChannel.Interval = millsecBeforeStart;
                timerStartSrvcChannel.Start();
            }
        }
        private void threadToStartSrvcChannel(object millSecondsToWaitObj)
        {
            // The argument arrives as an object, as a thread start parameter does, and must be a
            // boxed int.
            int millsecBeforeStart = (int)millSecondsToWaitObj;
            DateTime AfterThisTime = DateTime.Now.AddMilliseconds((double)millsecBeforeStart);
            // Waits until the deadline in 250 ms sleeps on the calling thread.
            while (AfterThisTime > DateTime.Now)
            {
                Thread.Sleep(slp_250);
            }
            // Stopping the timer keeps it from running a second restart after this one.
            timerStartSrvcChannel.Stop();
            formMain_UpdateStatus(3, "Service Channel is Restarting..." + System.Environment.NewLine);
            // Unlike the tick handler, this path restarts without checking whether the label reads
            // Ready.
            startWcfSrvcChannel();
            _waitingToStartServiceChannel = false; 
        }

        /// <summary>
        /// Clears the pending-update flag only once form load is done and the flag is set; nothing
        /// else is done here.
        /// </summary>
        public static void retryOnce_outputMilestoneEvCtrls()
        { if (_FormMainloadDONE && MXPBridgeSrvc.RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed) 
            { MXPBridgeSrvc.RemoveOldLogFiles._UpdateStat_outputMilestoneEvCtrls_Needed = false; 
            }
        }

        /// <summary>
        /// The server counts as live only when both _keepInServer and _keepInForm are set.
        /// </summary>
        public static bool formMain_serverIsLive() 
        { return _keepInServer && _keepInForm; }

        public static void formMain_setServerStatus(bool isOn)
        { _serverStillOn = isOn; }

        public static bool formMain_formIsLive() 
        { return _keepInForm; }

        /// <summary>
        /// Dispatches on a numeric ID. Some IDs read form values, and others perform actions: 20
        /// and 32 stop, 29 stops the service channel, 33 schedules a restart, and 30, 31 and 35 to
        /// 39 toggle controls. Unknown IDs return 0.
        /// </summary>
        public int formMain_getInt(int intID)
        {
            switch (intID)
            {
                case 1:
                    // ID 1 appends a marker with the 1-based reader index to _ernum and then
                    // returns the 0-based index; for example, index 2 appends ".LRW(3)" and
                    // returns 2.
                    mxLib._ernum += ".LRW"; mxLib._ernum += "(" + (comboBoxLocalReader.SelectedIndex + 1).ToString() + ")";
                    return this.comboBoxLocalReader.SelectedIndex;

                case 16:
                    // Check boxes are reported as 1 when checked and 0 when not.
                    if (!this.checkBoxAckBakwrd.Checked) { return 0; }
                    return 1;

                case 2:
                    return this.getRadioEventGenMode();

                case 6:
                    {   if (iniFileMX._appMode != _APPMODE_HELPER)
                        { return this.comboBxAppMode_SelectedIndex; }
                        return _APPMODE_HELPER; }    // 5

                case 7:
                    if (!this.checkBoxAlwaysEvent_Checked) { 
                        return 0; } return 1;


                case 10:
                    // Port text is parsed with 2001 as the fallback.
                    return myTool.strToInt(textBoxListenerPortDrSys_Text, 2001);


                case 12:
                    // ID 12 sets the earliest server start time to 30 seconds from now and returns
                    // 0.
                    _okToStartServerAfterThisTime = System.DateTime.Now.AddSeconds(30);
                    return 0;
                case 18:
                    // Port text is parsed with 1225 as the fallback.
                    return myTool.strToInt(textBoxListenerPortMELRAVIA_ACM_Text, 1225);
                case 19:
                    return 1;
                case 20:
                    { buttonStop_Click(null, null);
                        return 0; }
                case 29:
                    {   buttonDoorWcfSrvcStop_Click(null, null);
                        // Returns the state read right after the stop call returns.
                        return WCFServer.mxWcfSrvrHost._wcfServiceState; }
                case 33:
                    setTimerToStartServiceChannel(10000);
                    // Returns the current state. The restart itself comes through the timer at
                    // least 10 seconds later, and only if none is already pending.
                    return WCFServer.mxWcfSrvrHost._wcfServiceState;
                case 36:
                    checkBoxTestMsgToFile.Checked = true; return 1;
                case 35:
                    checkBoxTestMsgToFile.Checked = false; return 0;
                case 37:
                    if (!checkBoxTestMsgToFile.Checked)
                    { return 0; } return 1;
                case 39:
                    buttonTestMsgFromFile.Enabled = false; return 0;
                case 38:
                    buttonTestMsgFromFile.Enabled = true; return 1;

                case 30:
                    buttonReqUsersAbort.Enabled = true;  return 0;
                case 31:
                    buttonReqUsersAbort.Enabled = false;  return 0;

                case 32:
                    buttonStop_Click(null, null);
                    return 0;

                default:
                    return 0;
            }
        }
        /// <summary>
        /// Dispatches on a numeric ID to return form text; unknown IDs return null.
        /// </summary>
        public string formMain_getStr(int strID)
        {
            switch (strID)
            {
                case 3:
                    return this.textBoxAlarmKeywords_Text;
                case 4:
                    return this.textBoxZKAddr_Text;
                case 5:
                    return this.textBoxZKPollFreq_Text;
                case 8:
                    return this.comboBoxDMP_commands_Text;
                case 9:
                    return textBoxListenerIPDrSys_Text;
                case 11:
                    return textBoxListenerAcctDrSys_Text;
                case 13:
                    return textBoxListenerIPBrdg_Text;
                 case 14:
                     return this.txtBxListenerPort_Text;
                case 15:
                    return this.mode();
                case 21:
                    return this.textBoxExpectedAddr_ACM_Text;
                case 24:
                    return this.textBoxImagePathACM_Text;

                case 34:
                    // The deep link is the user text followed by iniFileMX._DeepLinkSUFX.
                    return this.textBoxUserDeepLink_Text + iniFileMX._DeepLinkSUFX;

                case 25:
                    return portL;
                case 26:
                    return portR;
                case 27:
                    return portS;

                case 17:
                    return this.checkBoxPCLogsYN;

                case 22:
                    // IDs 22 and 23 are read-once: the pending command is returned and the field
                    // is set to null, so the next call returns null until a button sets it again.
                    string thisTest = _testCmd; _testCmd = null;
                    return thisTest;
                case 23:
                    string OverRide = _overRideReadA2MX; _overRideReadA2MX = null;
                    return OverRide;

                default:
                    return null;
            }

        }

        private void comboBoxTest_ForcedOpen_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index is copied into localSrvrTCP._Test_ForcedOpen.
            localSrvrTCP._Test_ForcedOpen = comboBoxTest_ForcedOpen.SelectedIndex;
        }
        private void checkBoxLogToFile_CheckedChanged(object sender, EventArgs e)
        {
                // Taking _LockTextBoxLogFile serialises this start marker with the log viewing
                // below; the marker is written only when logging is turned on.
                lock (_LockTextBoxLogFile)
                {
                    if (checkBoxLogToFile.Checked == true)
                    {
                        RemoveOldLogFiles.AppTechLOGFILE(false, null, "******** LogFile Start at " + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString() + " ********", "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady, Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays);
                    }
                }
        }

        private void buttonViewLog_Click(object sender, EventArgs e)
        {
            lock (_LockTextBoxLogFile)
            {
                // When no log directory is set, the base directory is used instead and shown as
                // the button's tooltip.
                string path = myTools._LogFileDir;
                if (path == null) { path = Program._thisBaseDir; toolTip1.SetToolTip(this.buttonViewLog, path); }
                // A trailing backslash is added so the file name can be appended directly.
                if (path.Substring(path.Length - 1) != "\\") { path += "\\"; }
                string fileName = Program._logFileNameOnly;
                // The time-stamped name from addtimeStampToFileName replaces the plain name
                // assigned on the line before.
                fileName = RemoveOldLogFiles.addtimeStampToFileName(Program._logFileNameOnly);

                // A missing file gives an error naming the full path; otherwise the log opens
                // through myTools.notepad.
                if (path == null || fileName == null) { MessageBox.Show("Error: Logfilename is null."); }
                else if (!File.Exists(path + fileName)) { MessageBox.Show("Error: Logfilename '" + path + fileName + "' Does NOT Exist."); }
                else { myTools.notepad(path, fileName); }
            }
        }

        private void buttonReqUsersAbort_Click(object sender, EventArgs e)
        {
            // Only sets _buttonReqUsersAborted.
            _buttonReqUsersAborted = true;
        }

        private void timerStartSrvcChannel_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so each schedule fires once.
            timerStartSrvcChannel.Stop();
            // The restart is skipped when the label reads Ready. The flag is cleared either way,
            // so a later WCF_OFF can schedule again.
            if (!labelStatWcf.Text.Equals("Ready"))
            {
                formMain_UpdateStatus(3, "Service Channel is Restarting..." + System.Environment.NewLine);
                startWcfSrvcChannel();
            }
            _waitingToStartServiceChannel = false;
        }

        /// <summary>
        /// Retrieves a list of the names of all cameras.
        /// </summary>
        private List<string> MipFindItem_getCameraItemsList(bool removeDuplicates)
        {
            // Items that are null or have a null or blank name are skipped; kept names are added
            // untrimmed.
            List<string> nameList = new List<string>();
            List<VideoOS.Platform.Item> itemList = MipFindItem.getCameraItemsList(removeDuplicates);
            for (int i = 0; i < itemList.Count; i++)
            {
                VideoOS.Platform.Item item = itemList[i];
                if (item != null && item.Name != null && item.Name.Trim().Length > 0)
                {
                    nameList.Add(item.Name);
                }
            }
            return nameList;
        }

        private void buttonRefreshMilestoneCams_Click(object sender, EventArgs e)
        {
            // The maximum is the grid row count but never below 5. The value wraps to 1 on
            // reaching the maximum; with 3 rows and 8 cameras, it goes 2, 3, 4, 5, 1, 2, 3, 4.
            progressBarRefreshMCams.Maximum = _mxpbListGridDevMap.RowCount < 5 ? 5 : _mxpbListGridDevMap.RowCount;
            progressBarRefreshMCams.Value = 1;
            bool removeDuplicates = true;
            List<VideoOS.Platform.Item> itemList = MipFindItem.getCameraItemsList(removeDuplicates);
            for (int i = 0; i < itemList.Count; i++)
            {
                if(progressBarRefreshMCams.Value < progressBarRefreshMCams.Maximum)
                { progressBarRefreshMCams.Value += 1; }
                else { progressBarRefreshMCams.Value = 1; }
                VideoOS.Platform.Item item = itemList[i];
                string nameCamMS = item.Name;
                // Both names come from item.Name, so the comparisons below pick the upper-case
                // form of the new-row marker.
                string nameCamUN = item.Name;
                string guidCamMS = item.FQID.ObjectId.ToString();

                string camStatus = "";
                string nameCamServer = "";
                string nameCamOriginal = "";
                string guidCam = "";
                Color textColor = Color.Black;
                Object theObject = null;
                bool found = false;
                int r = 0;
                string inputStr_elemCompiled = "";
                string strRowUpdatedID = "";

                bool result = true;
                // Walks the device map from row 0 for as long as GetRow returns true, reading each
                // row's fields through ref parameters.
                for (result = true; _mxpbListGridDevMap.GetRow(r, ref camStatus, ref textColor, ref nameCamServer, ref nameCamOriginal, ref guidCam, ref inputStr_elemCompiled, ref strRowUpdatedID, ref result, ref theObject);
                        r++)
                {
                    // The status is upper-cased when the row's server name still equals its
                    // original name.
                    string nothingBadFound = (nameCamServer.Equals(nameCamOriginal)) ? _CAMMAP_FOUND_STR.ToUpper() : _CAMMAP_FOUND_STR;
                    // Matches by camera GUID when that box is checked; otherwise it uses an exact,
                    // case-sensitive name comparison.
                    bool isIt = (chkBxMatchByCamGuid_Checked) ? guidCamMS.Equals(guidCam) : (nameCamMS.Equals(nameCamServer));
                    if (isIt)
                    {
                        found = true;
                        _mxpbListGridDevMap.setStatus(r, nothingBadFound, _CAMMAP_FOUND);
                        // Whichever key was not used for matching is refreshed from the camera: a
                        // GUID match updates the name column, and a name match updates the GUID
                        // column.
                        if (chkBxMatchByCamGuid_Checked) { _mxpbListGridDevMap.setColumnValue(r, _CAMMAP_COL_DEV_NAME__IDX_1, nameCamMS); }
                        else { _mxpbListGridDevMap.setColumnValue(r, _CAMMAP_COL_M_CAM_GUID__IDX_3, guidCamMS); }
                        // Custom device names are overwritten with the camera name only when the
                        // clear option is checked.
                        if (chkBxClearCustomDevNames_Checked) { _mxpbListGridDevMap.setColumnValue(r, _CAMMAP_COL_M_NAME__IDX_2, nameCamUN); }
                        _mxpbListGridDevMap.setObjAssociatedWithRow(r, item);
                        // Only the first matching row is updated for each camera.
                        break;
                    }
                }

                // An unmatched camera is logged at level 3 and added as a new row with the
                // camera's GUID, the item, and the fixed values passed below.
                if (!found)
                {
                    _xRelay.UpdateStatLine(3, "DeviceMethod_Add(" + (nameCamMS.Equals(nameCamUN) ? _CAMMAP_NEW_STR.ToUpper() : _CAMMAP_NEW_STR)
                    + ", " + nameCamMS + ", " + nameCamUN + ", guid0, cam)");
                    _mxpbListGridDevMap.DeviceMethod_Add((nameCamMS.Equals(nameCamUN) ? _CAMMAP_NEW_STR.ToUpper() : _CAMMAP_NEW_STR),
                                                            _CAMMAP_NEW, nameCamMS, nameCamUN, guidCamMS, "0.0", "0", item, "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY");
                }

            }
            // Runs once after all cameras are processed, then the progress bar is reset to 0. New
            // rows get their On state from their schedule, as rows read from the ini do.
            _mxpbListGridDevMap.greyNonEditColumns();
            _mxpbListGridDevMap.updateActiveSchedule(-1);
            progressBarRefreshMCams.Value = 0;
        }
    }
}
