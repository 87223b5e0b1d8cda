/*
 * Runs the main form's server start and stop buttons, the log purge, the switch of server source
 * mode, server login and device lookup, and the alarm viewer with its per-alarm email timers.
 * Start and stop share the _keepInServer flag, and the source-mode handler chains a stop, a wait
 * on _serverStillOn, the mode change and a restart. AlarmViewer_Init must run before
 * AlarmViewer_Fill and getCountAlreadyEmailed, because it creates the _alarmClientManager they use
 * and the grid columns whose order the filled rows follow. The fill reads the newest alarms and
 * their histories, adds assigned users to the users grid, and creates email timers whose delays
 * come from counts parsed out of history text. Each timer lives both in emailTimerCn and as a text
 * entry in comboBoxEmailTimers, and the add, check, update and remove helpers keep the two in step
 * by alarm GUID.
 */
namespace MXPBridge {
    public partial class FormMain : System.Windows.Forms.Form {
        /// <summary>
        /// Signals the server to stop and puts the controls back in their stopped state: the
        /// encoder can be chosen again, and the pause button is disabled because _keepInServer is
        /// already false when setZKPauseButton runs.
        /// </summary>
        private void buttonStop_Click(object sender, System.EventArgs e) {
            Program._dmpToMXPBrigeNeedsStarted  = MXSHARE.FOR_MXLIB.isDMP2MILST();
            // Signal server thread to end
            _keepInServer = false;
            // With allowStartOnce the start button is not re-enabled here but later through
            // timerEnableStartButton. Otherwise a restart message is shown, but only when sender
            // is non-null, so a call passing null stops without a dialog.
            if (allowStartOnce) {
                timerEnableStartButton.Enabled = true;
            } else {
                if (sender != null)
                    System.Windows.Forms.MessageBox.Show("Please restart MELRAVIA_IM-ACX.", "Temporary Message");
            }
            buttonStop.Enabled = false;
            comboBoxEncoder.Enabled = true;
            // set if forced setting
            setZKPauseButton(true, checkBoxZKSource_Checked, _keepInServer, !_zkServerPaused);
            // The log is written only once _apReady is set. The three scroll modes are the same in
            // all three handlers that write the log. Mode 0 puts the caret after the last
            // character and scrolls to it. Modes 1 and 2 set AutoScrollOffset below the box's top
            // by the box height or by the text length. Any other value leaves scrolling alone.
            if (_apReady) {
                textBoxLog_Text += "Service Stopped." + System.Environment.NewLine;
                switch (_textbxScrollMode) {
                    case 0:
                        textBoxLog.Select(textBoxLog_Text.Length, 0);
                        textBoxLog.ScrollToCaret();
                    break;
                    case 1:
                        textBoxLog.AutoScrollOffset = new System.Drawing.Point(textBoxLog.Location.X, textBoxLog.Location.Y+(textBoxLog.Height));
                    break;
                    case 2:
                        textBoxLog.AutoScrollOffset = new System.Drawing.Point(textBoxLog.Location.X, textBoxLog.Location.Y+(textBoxLog_Text.Length));
                    break;
                }
                textBoxLog.Refresh();
            }
        }
        /// <summary>
        /// Starts the server only when iniFileMX._appMode is not 5; in mode 5 the handler only sets
        /// bit 2 of _mxIsReady. A start before _okToStartServerAfterThisTime shows both times and
        /// returns before anything changes, _mxIsReady included.
        /// </summary>
        private void buttonStart_Click(object sender, System.EventArgs e) {
            if (iniFileMX._appMode != 5) {
                if (_okToStartServerAfterThisTime > System.DateTime.Now) {
                    System.Windows.Forms.MessageBox.Show("Please try again after: " + _okToStartServerAfterThisTime.ToLongTimeString() + "(current time is: " + System.DateTime.Now.ToLongTimeString() + ")", "Please Wait");
                    return;
                }
                textBoxLog_Text += "Service Started." + System.Environment.NewLine;
                switch (_textbxScrollMode) {
                    case 0:
                        textBoxLog.Select(textBoxLog_Text.Length, 0);
                        textBoxLog.ScrollToCaret();
                        break;
                    case 1:
                        textBoxLog.AutoScrollOffset = new System.Drawing.Point(textBoxLog.Location.X, textBoxLog.Location.Y + (textBoxLog.Height));
                        break;
                    case 2:
                        textBoxLog.AutoScrollOffset = new System.Drawing.Point(textBoxLog.Location.X, textBoxLog.Location.Y + (textBoxLog_Text.Length));
                        break;
                }
                textBoxLog.Refresh();
                // This is the flag checkBoxZKSource_CheckedChanged polls after calling this
                // handler during a mode switch, and the one buttonStop_Click clears.
                _keepInServer = true;
                Program.EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", "In buttonStart_Click(_keepInServer==" + _keepInServer.ToString() + ")");

                // Start socket-listening & alarm handler threads
                buttonStart.Enabled = false;
                comboBoxEncoder.Enabled = false;
                buttonStop.Enabled = true;
                // Starting always clears the pause state, so the pause button shows its pause text
                // and is enabled.
                _zkServerPaused = false;
                // force setting
                setZKPauseButton(true, checkBoxZKSource_Checked, _keepInServer, !_zkServerPaused);

                if (MXSHARE.FOR_MXLIB.isACM(40021)) {
                    set_pluginMillisecondsSleep(iniFileMX._pluginSleep);                                        // initialized in restart server so .ini changes may be detected
                    Program.EventLog_WriteEntry(3, "MELRAVIA_IM-ACXService", "Before startWcfSrvcChannel(null, null);");
                    startWcfSrvcChannel();                                                                      // _mxpbWCFSrvcChnl may not be ready until after complete restart
                }
            }
            // Reached in both app modes, but not after the early return for a start that comes too
            // soon; the OR leaves the other bits of _mxIsReady as they are.
            iniFileMX._mxIsReady     |= 2;
        }

        /// <summary>
        /// Drops the oldest part of the log in proportion to the position of trackBarPurgeLog, then
        /// scrolls as the other handlers do. Example: Value 25 of Maximum 100 on a 1000-character
        /// log gives f 0.25 and start 250, so the last 750 characters are kept; at Maximum the log
        /// is emptied.
        /// </summary>
        private void buttonPurgeLog_Click(object sender, System.EventArgs e) {
            // 20180529b
            // Lock the text fields during syncronous update
            object                  lock_gridViewFields = new object();
            lock (lock_gridViewFields) {
                float                   f = (float)trackBarPurgeLog.Value/(float)trackBarPurgeLog.Maximum;
                int                     start = (int)System.Math.Round(textBoxLog_Text.Length * f, 0);
                textBoxLog_Text               = textBoxLog_Text.Substring(start);
            }
            System.Windows.Forms.Application.DoEvents();    // allow delete from gui to remove lock

            // Lock the text fields during syncronous update
            lock (lock_gridViewFields) {
                switch (_textbxScrollMode) {
                    case 0:
                        textBoxLog.Select(textBoxLog_Text.Length, 0);
                        textBoxLog.ScrollToCaret();
                        break;
                    case 1:
                        textBoxLog.AutoScrollOffset = new System.Drawing.Point(textBoxLog.Location.X, textBoxLog.Location.Y+(textBoxLog.Height));
                        break;
                    case 2:
                        textBoxLog.AutoScrollOffset = new System.Drawing.Point(textBoxLog.Location.X, textBoxLog.Location.Y+(textBoxLog_Text.Length));
                        break;
                }
                textBoxLog.Refresh();
            }
        }
        /// <summary>
        /// Sets iniFileMX._zkOn from the checkbox, stopping the server before the change and
        /// restarting it afterwards when it was running, then updates the UI for the selected
        /// source. Nothing happens until _apReady is set.
        /// </summary>
        private void checkBoxZKSource_CheckedChanged(object sender, System.EventArgs e) {
            const int slp100                = slp_100;

            if (!_apReady)
                return;
            // One-shot skip: it is set below when the user declines, so the next call of this
            // handler, such as one raised by reverting the checkbox, only clears the flag and
            // returns.
            if (skipACallTo_checkBoxZKSource_CheckedChanged) {
                skipACallTo_checkBoxZKSource_CheckedChanged      = false;
                return;
            }

            // Confirm change if server is running.
            if (_keepInServer && (System.Windows.Forms.MessageBox.Show("Change server type and restart server?", "Server Mode", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)) {
                // Declining flips checkBoxZKSource_Checked back to its previous value and leaves
                // both the server and the mode as they were.
                checkBoxZKSource_Checked         = !checkBoxZKSource_Checked;
                skipACallTo_checkBoxZKSource_CheckedChanged      = true;
                return;
            }

            // Shutdown server if it's running, wait for termination
            bool wasRunning = false;
            // Stops the server, then polls _serverStillOn every slp100 milliseconds for at most 15
            // seconds, pumping window messages with DoEvents so the form stays responsive
            // meanwhile. After the timeout the mode is switched anyway. The numeric strings
            // appended to the log show which step was reached.
            if (_keepInServer) {
                textBoxLog_Text += "01000" + System.Environment.NewLine;
                System.DateTime d = System.DateTime.Now;
                buttonStop_Click(sender, e);
                textBoxLog_Text += "01010" + System.Environment.NewLine;
                for (;_serverStillOn && System.DateTime.Now < d.AddSeconds(15);) {
                    System.Threading.Thread.Sleep(slp100);
                    System.Windows.Forms.Application.DoEvents();
                }
                textBoxLog_Text += "01020" + System.Environment.NewLine;
                wasRunning = true;
            }

            // Switch server mode
            textBoxLog_Text += "02000" + System.Environment.NewLine;
            iniFileMX._zkOn           = checkBoxZKSource_Checked;

            // Restart server if it was running
            if (wasRunning) {
                // Restarts through buttonStart_Click and waits up to 15 seconds for _keepInServer.
                // That handler sets the flag itself unless it returns early in app mode 5 or for a
                // start that comes too soon, so only those cases make the loop run its full time.
                textBoxLog_Text += "03000" + System.Environment.NewLine;
                System.DateTime d = System.DateTime.Now;
                buttonStart_Click(sender, e);
                textBoxLog_Text += "03010" + System.Environment.NewLine;
                for (; !_keepInServer && System.DateTime.Now < d.AddSeconds(15);) {
                    System.Threading.Thread.Sleep(slp100);
                    System.Windows.Forms.Application.DoEvents();
                }
            }

            // Adjust UI for new mode
            textBoxLog_Text += "04000" + System.Environment.NewLine;
            showSelectedSource();
            textBoxLog_Text += "04010" + System.Environment.NewLine;
        }
        /// <summary>
        /// The button gets the inverse of the pause flag as its running state, so it shows the
        /// pause text while running and the continue text while paused.
        /// </summary>
        private void buttonZKPause_Click(object sender, System.EventArgs e) {
            _zkServerPaused             = !_zkServerPaused;                                         // 20150110 set, dmp_onKeyDown checks this flag
            setZKPauseButton(true, checkBoxZKSource_Checked, _keepInServer, !_zkServerPaused);      // forced setting
        }
        /// <summary>
        /// Visibility follows inZKMode and enablement follows serverOn. Each is written when it
        /// differs or when forceSet is true, while the text is rewritten on every call from
        /// running.
        /// </summary>
        private void setZKPauseButton(bool forceSet, bool inZKMode, bool serverOn, bool running) {
            if (buttonZKPause.Visible != inZKMode || forceSet)
                buttonZKPause.Visible       = inZKMode;
            if (buttonZKPause.Enabled != serverOn || forceSet)
                buttonZKPause.Enabled       = serverOn;
            if (running)
                buttonZKPause.Text          = ZK_SRVR_PAUSE_TXT;
            else
                buttonZKPause.Text          = ZK_SRVR_CONTINUE_TXT;
        }

        // 20140725 implement relay state
        public bool mipsdk_login(string remoteHost, string user, string pass, bool basicAuthentication, string recipientPort) {
            // quick exit if not needed
            MXSHARE.FOR_MXLIB._ernum        = "14000";
            // With both USE_MIP_MOST and USE_MIP_VIEWER off it returns false without touching
            // _serverUri or the relay status.
            if (!USE_MIP_MOST && !USE_MIP_VIEWER)
                return false;

            // The server URI always uses http with the given host and port, and it stays in
            // _serverUri even when login fails. basicAuthentication picks Basic or Negotiate for
            // the credential cache registered with the server.
            _serverUri = new System.Uri("http://" + remoteHost + ":" + recipientPort);
            bool presetOnReturn             = true;
            string authMode = basicAuthentication ? "Basic" : "Negotiate";
            VideoOS.Platform.SDK.Environment.AddServer(_serverUri, VideoOS.Platform.Login.Util.BuildCredentialCache(_serverUri, user, pass, authMode), false);
            try {
                // (false) allows manual login triggered by login=false for (server, user name, password)
                VideoOS.Platform.SDK.Environment.Login(_serverUri, false);
            } catch (VideoOS.Platform.SDK.Platform.ServerNotFoundMIPException) {
                // Every failure, whatever its exception type, only clears presetOnReturn, and the
                // outcome is handled below.
                presetOnReturn              = false;
            } catch (VideoOS.Platform.SDK.Platform.InvalidCredentialsMIPException) {
                presetOnReturn              = false;
            } catch (System.Exception) {
                presetOnReturn              = false;
            }
            // Relay status item 900 gets M_ON or M_OFF to match the result, and LoadConfiguration
            // runs only after a successful login.
            if (presetOnReturn) {
                _xRelay.UpdateStatus(900, "M_ON");
                VideoOS.Platform.SDK.Environment.LoadConfiguration(_serverUri);
                return true;
            } else {
                _xRelay.UpdateStatus(900, "M_OFF");
                return false;
            }
        }
        /// <summary>
        /// Walks the device-mapping grid through GetRow until it returns false. A row whose
        /// fullNameAsKeyword equals substr returns its item at once. A row whose enteredKeyword
        /// equals substr is remembered and the walk goes on, so a later full-name match beats it
        /// and a later keyword match replaces it. Rows whose status color equals _CAMMAP_INI never
        /// match, comparisons are case-sensitive, and null comes back when nothing matches.
        /// Example: keyword matches in rows 1 and 3, with no full-name match, return row 3's item.
        /// </summary>
        public VideoOS.Platform.Item findCamByXmlDeviceCamGuidOrFullName(string substr, bool findBySubstr, int matchGuidOrFullName, ref int devicesNotTested) {
            VideoOS.Platform.Item                   foundItm            = null;

            string                                  strDeviceName       = "";
            string                                  strCameraGuid       = "";
            string                                  fullNameAsKeyword   = "";
            string                                  enteredKeyword      = "";
            System.Drawing.Color                    statXColor          = System.Drawing.Color.Black;
            object                                  refTestItem         = null;

            int                                     rowIndex            = 0;
            _xRelay.UpdateStatLine(4, "findCamBy-DeviceMapping. Searching (" + _mxpbListGridDevMap.dataGridViewNames.Rows.Count.ToString() + ") rows.");

            // Spin through _mxpbListGridDevMap
            string                                  useMillSecs         = "";
            string                                  currEventKeyword    = "";
            bool                                    colorOK             = true;
            for (;_mxpbListGridDevMap.GetRow(rowIndex, ref strDeviceName, ref statXColor, ref enteredKeyword, ref fullNameAsKeyword, ref strCameraGuid, ref useMillSecs, ref currEventKeyword, ref colorOK, ref refTestItem);rowIndex++) {
                _xRelay.UpdateStatLine(4, "SEARCHING: " + substr + ".Equals(" + fullNameAsKeyword + ") && !statXColor.Equals(_CAMMAP_INI)[" + (!statXColor.Equals(_CAMMAP_INI)).ToString() + "]");
                if (substr.Equals(fullNameAsKeyword) && !statXColor.Equals(_CAMMAP_INI)) {
                    foundItm = (VideoOS.Platform.Item)refTestItem;
                    return foundItm;
                } else if (substr.Equals(enteredKeyword) && !statXColor.Equals(_CAMMAP_INI)) {
                    foundItm = (VideoOS.Platform.Item)refTestItem;
                }
            }

            return foundItm;
        }
        /// <summary>
        /// Same search as findCamByXmlDeviceCamGuidOrFullName, but the caller's dbMSec, dbEvnt and
        /// colBool6 go straight into GetRow, so on return they hold what GetRow last wrote to them,
        /// and scheduleRow is set to each index visited. Only an early full-name match leaves them
        /// at the matched row; after a keyword match or no match they reflect the last row read.
        /// With no rows, scheduleRow keeps the caller's value.
        /// </summary>
        public VideoOS.Platform.Item deviceFindByMapping(string substr, ref string dbMSec, ref string dbEvnt, ref bool colBool6, ref int scheduleRow) {
            VideoOS.Platform.Item foundItm = null;

            string strDeviceName = "";
            string strCameraGuid = "";
            string fullNameAsKeyword = "";
            string enteredKeyword = "";
            System.Drawing.Color statXColor = System.Drawing.Color.Black;
            object refTestItem = null;

            int rowIndex = 0;
            _xRelay.UpdateStatLine(4, "findCamBy-DeviceMapping. Searching (" + _mxpbListGridDevMap.dataGridViewNames.Rows.Count.ToString() + ") rows.");

            // Spin through _mxpbListGridDevMap
            for (; _mxpbListGridDevMap.GetRow(rowIndex, ref strDeviceName, ref statXColor, ref enteredKeyword, ref fullNameAsKeyword, ref strCameraGuid, ref dbMSec, ref dbEvnt, ref colBool6, ref refTestItem); rowIndex++) {
                scheduleRow = rowIndex;
            _xRelay.UpdateStatLine(4, "SEARCHING: " + substr + ".Equals(" + fullNameAsKeyword + ") && !statXColor.Equals(_CAMMAP_INI)[" + (!statXColor.Equals(_CAMMAP_INI)).ToString() + "]");

                if (substr.Equals(fullNameAsKeyword) && !statXColor.Equals(_CAMMAP_INI))
                {
                    foundItm = (VideoOS.Platform.Item)refTestItem;
                    return foundItm;
                } else if (substr.Equals(enteredKeyword) && !statXColor.Equals(_CAMMAP_INI)) {
                    foundItm = (VideoOS.Platform.Item)refTestItem;
                }
            }

            return foundItm;
        }

        /// <summary>
        /// Tests only the fourth level of the configuration item tree, the children of children of
        /// children of each top item, in depth-first order. It returns the first item whose Name
        /// passes keyWordFound_NoExtraDigits against substr, so items on the upper levels are never
        /// tested. Returns null when nothing matches or USE_MIP_MOST is off.
        /// </summary>
        public VideoOS.Platform.Item findItem_byKeyWord_NoExtraDigits(string substr) {
            if (!USE_MIP_MOST)                                              // usefull for verbose only builds
                return null;

            System.Collections.Generic.List<VideoOS.Platform.Item> lstPlatformItems = VideoOS.Platform.Configuration.Instance.GetItems();
            foreach (VideoOS.Platform.Item pItem in lstPlatformItems) {
                System.Collections.Generic.List<VideoOS.Platform.Item> lstMMMItem = pItem.GetChildren();
                foreach (VideoOS.Platform.Item mItem in lstMMMItem) {
                    System.Collections.Generic.List<VideoOS.Platform.Item> lstMMCItem = mItem.GetChildren();
                    foreach (VideoOS.Platform.Item cItem in lstMMCItem) {
                        System.Collections.Generic.List<VideoOS.Platform.Item> lstHardwareDevice = cItem.GetChildren();
                        foreach (VideoOS.Platform.Item hItem in lstHardwareDevice) {
                            if (_mipFndItm.keyWordFound_NoExtraDigits(hItem.Name, substr))
                                return hItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starts messaging for the master site and registers NewAlarmMessageHandler and
        /// ChangedEventMessageHandler for new and changed alarm indications. It also creates
        /// _alarmClientManager and builds the alarm, history and users grid columns. _ernum is
        /// advanced as it goes, so the error box names the last step reached.
        /// </summary>
        private void AlarmViewer_Init() {
            if (!USE_MIP_VIEWER)                                                            // usefull for verbose only builds
                return;
            try {
                MXSHARE.FOR_MXLIB._ernum = "AVInit000000";
                // Listen for alarm messages
                VideoOS.Platform.Messaging.MessageCommunicationManager.Start(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);
                _messageCommunication = VideoOS.Platform.Messaging.MessageCommunicationManager.Get(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);

                _objCFilter_NewAlarm = _messageCommunication.RegisterCommunicationFilter(new VideoOS.Platform.MessageReceiver(NewAlarmMessageHandler), new VideoOS.Platform.Messaging.CommunicationIdFilter("Server.NewAlarmIndication"));
                _objCFilter_ChangedEvent = _messageCommunication.RegisterCommunicationFilter(new VideoOS.Platform.MessageReceiver(ChangedEventMessageHandler), new VideoOS.Platform.Messaging.CommunicationIdFilter("Server.ChangedAlarmIndication"));

                // Create and use an instance of the AlarmClientManager class
                MXSHARE.FOR_MXLIB._ernum = "AVInit000010";
                _alarmClientManager = new VideoOS.Platform.Proxy.AlarmClient.AlarmClientManager();
                // The alarm column order, Source, Time, Location, Message, Type, Priority, State,
                // Alarm Definition and Alarm Guid, must match the order of values AlarmViewer_Fill
                // passes to CreateCells.
                System.Windows.Forms.DataGridViewTextBoxColumn tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Source";
                tmpCol.Name = "Source";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(0, tmpCol);

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Time";
                tmpCol.Name = "Time";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(1, tmpCol);

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Location";
                tmpCol.Name = "Location";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(2, tmpCol);

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Message";
                tmpCol.Name = "Message";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(3, tmpCol);

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Type";
                tmpCol.Name = "Type";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(4, tmpCol);

                // _ALRM_PRIORITY, _ALRM_STATE and _ALRM_GUID record these columns' positions for
                // code that reads cells by index; moving a column means changing its index here
                // too.
                _ALRM_PRIORITY = 5;
                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Priority";
                tmpCol.Name = "Priority";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(_ALRM_PRIORITY, tmpCol);           // 5

                _ALRM_STATE = 6;
                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "State";
                tmpCol.Name = "State";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(_ALRM_STATE, tmpCol);              // 6

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Alarm Definition";
                tmpCol.Name = "Alarm Definition";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(7, tmpCol);                        // 7

                _ALRM_GUID = 8;
                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Alarm Guid";
                tmpCol.Name = "Alarm Guid";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewAlarm.Columns.Insert(_ALRM_GUID, tmpCol);               // 8

                MXSHARE.FOR_MXLIB._ernum = "AVInit000050";


                // History columns get header text but no Name, so they can be reached by position,
                // not by name.
                dataGridViewHistory.Columns.AddRange(new System.Windows.Forms.DataGridViewTextBoxColumn() {
                    HeaderText = "AssignedTo",
                    Resizable = System.Windows.Forms.DataGridViewTriState.True
                }, new System.Windows.Forms.DataGridViewTextBoxColumn() {
                    HeaderText = "Author",
                    Resizable = System.Windows.Forms.DataGridViewTriState.True
                }, new System.Windows.Forms.DataGridViewTextBoxColumn() {
                    HeaderText = "Priority",
                    Resizable = System.Windows.Forms.DataGridViewTriState.True
                }, new System.Windows.Forms.DataGridViewTextBoxColumn() {
                    HeaderText = "State",
                    Resizable = System.Windows.Forms.DataGridViewTriState.True
                }, new System.Windows.Forms.DataGridViewTextBoxColumn() {
                    HeaderText = "Text",
                    Resizable = System.Windows.Forms.DataGridViewTriState.True
                }, new System.Windows.Forms.DataGridViewTextBoxColumn() {
                    HeaderText = "Time",
                    Resizable = System.Windows.Forms.DataGridViewTriState.True
                });
                MXSHARE.FOR_MXLIB._ernum = "AVInit000060";

                // The users columns match the five cells AlarmViewer_Fill writes per user:
                // assignee, email address, Send checkbox, hours before the first email and hours
                // between later emails. Only the assignee column is read-only.
                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "AssignedTo";
                tmpCol.Name = "AssignedTo";
                tmpCol.ReadOnly = true;
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewUsers.Columns.Insert(0, tmpCol);

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Email Address";
                tmpCol.Name = "Email Address";
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewUsers.Columns.Insert(1, tmpCol);

                System.Windows.Forms.DataGridViewCheckBoxColumn tmpCb = new System.Windows.Forms.DataGridViewCheckBoxColumn();
                tmpCb.HeaderText = "Send";
                tmpCb.Name = "Send";
                tmpCb.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
                dataGridViewUsers.Columns.Insert(2, tmpCb);

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "1st Email";
                tmpCol.Name = "1st Email";
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewUsers.Columns.Insert(3, tmpCol);
                MXSHARE.FOR_MXLIB._ernum = "AVInit000090";

                tmpCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
                tmpCol.HeaderText = "Next Email";
                tmpCol.Name = "Next Email";
                tmpCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
                dataGridViewUsers.Columns.Insert(4, tmpCol);
                MXSHARE.FOR_MXLIB._ernum = "AVInit000100";

                // fill user table first then users.xml
                fill_GridViewUsers_fromIni();                                       // Get noise control values from .ini before getting messages from server
                fill_GridViewUsers_fromUsersXml();
            } catch (System.Exception e) {
                System.Windows.Forms.MessageBox.Show("Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): AlarmViewer_Init() failed: " + e.Message + System.Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Processes only history entries newer than every entry processed before them, so with
        /// time-ordered history every entry counts, while an entry older than an earlier one is
        /// skipped. The count comes from the last processed entry whose text holds a parsable
        /// {c:n}, and lastEmailedAt gets that entry's time. Returns 0 and leaves the ref values
        /// unchanged when there is no history.
        /// </summary>
        public int getCountAlreadyEmailed(System.Guid alarm_EventHeader_ID, ref string latestAssignedTo, ref bool latestAssignedToIsLastEmailSent, ref System.DateTime lastEmailedAt) {
            int returnValue = 0;
            VideoOS.Platform.Proxy.AlarmClient.IAlarmClient alarmClient = _alarmClientManager.GetAlarmClient(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);
            VideoOS.Platform.Proxy.Alarm.AlarmHistory[] alarmHistory = alarmClient.GetAlarmHistory(alarm_EventHeader_ID);
            if (alarmHistory != null && alarmHistory.Length > 0) {
                System.DateTime latestTime = System.DateTime.MinValue;
                foreach (VideoOS.Platform.Proxy.Alarm.AlarmHistory history in alarmHistory) {
                    if (latestTime.CompareTo(history.Time) < 0) {
                        if (updateCountAlreadyEmailed(ref returnValue, noNull(history.Text)))
                            lastEmailedAt = history.Time;
                        latestTime = history.Time;
                        // latestAssignedTo keeps the last non-blank assignee seen, while
                        // latestAssignedToIsLastEmailSent reflects only the newest processed
                        // entry: true when that entry has an assignee.
                        if (history.AssignedTo != null && history.AssignedTo.Trim().Length > 0) {
                            latestAssignedTo = history.AssignedTo;
                            latestAssignedToIsLastEmailSent = true;
                        } else
                            latestAssignedToIsLastEmailSent  = false;
                    }
                }
            }
            return returnValue;
        }

        // Alarm.Text format is any chars, {c:default 0}, {any chars, but must not internain '}' chars} any chars
        public bool updateCountAlreadyEmailed(ref int alreadyEmailedCount, string historyText) {
            // Splits on '{', then each piece on ':'. A piece whose first part is C or c gives a
            // count from the text before any '}'. Example: "sent {c: 3} ok" gives the pieces "sent
            // " and "c: 3} ok"; the second splits into "c" and " 3} ok", is cut to " 3", trimmed
            // and parsed as 3. Later groups overwrite earlier ones. A non-number leaves the count
            // unchanged, and false is returned when no group parses.
            bool successful                 = false;
            if (historyText != null) {
                foreach (string group in historyText.Split('{')) {
                    string[] resultsSplit   = group.Split(':');
                    if (resultsSplit.Length >= 2 && resultsSplit[0].ToUpper().Equals("C")) {
                        int closeBracketIdx = resultsSplit[1].IndexOf('}');
                        if (closeBracketIdx >= 0)
                            resultsSplit[1] = resultsSplit[1].Substring(0, closeBracketIdx);
                        resultsSplit[1]     = resultsSplit[1].Trim();
                        int c;
                        if (int.TryParse(resultsSplit[1], out c)) {
                            alreadyEmailedCount = c;
                            successful = true;
                        }
                    }
                }
            }
            return successful;
        }
        public string noNull(string str) {
            if (str == null)
                return "";
            return str;
        }

        /// <summary>
        /// Overload that always refreshes the users grid as well.
        /// </summary>
        private void AlarmViewer_Fill(int maxRowCount) {
            bool updateGridViewUsers = true;
            AlarmViewer_Fill(maxRowCount, updateGridViewUsers);
        }
        /// <summary>
        /// Refills the alarm grid with at most maxRowCount alarms, newest timestamp first, fetching
        /// full details for each and keeping them in the row's Tag. The Alarm Definition cell holds
        /// the first rule's name, or is empty when there is no rule list.
        /// </summary>
        private void AlarmViewer_Fill(int maxRowCount, bool updateGridViewUsers) {
            if (!USE_MIP_VIEWER)                                                            // usefull for verbose only builds
                return;
            try {
                //Remove rows
                dataGridViewAlarm.Rows.Clear();

                // Use a dedicated AlarmClient instance that will (at least) allocate alarm and event resources on the VMS Server solely for this purpose.
                VideoOS.Platform.Proxy.AlarmClient.IAlarmClient alarmClient = _alarmClientManager.GetAlarmClient(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);
                VideoOS.Platform.Proxy.Alarm.AlarmFilter alarmFilter = new VideoOS.Platform.Proxy.Alarm.AlarmFilter();
                alarmFilter.Orders              = new VideoOS.Platform.Proxy.Alarm.OrderBy[1];
                alarmFilter.Orders[0]           = new VideoOS.Platform.Proxy.Alarm.OrderBy();
                alarmFilter.Orders[0].Order     = VideoOS.Platform.Proxy.Alarm.Order.Descending;
                alarmFilter.Orders[0].Target    = VideoOS.Platform.Proxy.Alarm.Target.Timestamp;
                VideoOS.Platform.Proxy.Alarm.AlarmLine[] alarmList = alarmClient.GetAlarmLines(0, maxRowCount, alarmFilter);
                foreach (VideoOS.Platform.Proxy.Alarm.AlarmLine alarmLine in alarmList) {
                    // Each alarm line costs a further Get call for details, plus a history call
                    // below.
                    VideoOS.Platform.Data.Alarm alarmDetails = alarmClient.Get(alarmLine.Id);

                    System.Windows.Forms.DataGridViewRow row     = new System.Windows.Forms.DataGridViewRow();
                    row.Tag         = alarmDetails;
                    string Name     = ((null != alarmDetails.RuleList) && ((System.Collections.Generic.List<VideoOS.Platform.Data.Rule>)alarmDetails.RuleList).Count > 0) ?((System.Collections.Generic.List<VideoOS.Platform.Data.Rule>)alarmDetails.RuleList)[0].Name:"";
                    row.CreateCells(dataGridViewAlarm, new object[]{alarmDetails.EventHeader.Source.Name, alarmDetails.EventHeader.Timestamp.ToLocalTime(), alarmDetails.Location, alarmDetails.EventHeader.Message, alarmDetails.EventHeader.Type, alarmDetails.EventHeader.Priority, alarmDetails.State, Name, alarmLine.Id.ToString()});
                    dataGridViewAlarm.Rows.Add(row);

                    // Store assigned users
                    if (alarmDetails != null) {
                        System.Guid alrmGuid = alarmDetails.EventHeader.ID;
                        VideoOS.Platform.Proxy.Alarm.AlarmHistory[] alarmHistory = alarmClient.GetAlarmHistory(alrmGuid);
                        if (alarmHistory != null && alarmHistory.Length > 0) {
                            foreach (VideoOS.Platform.Proxy.Alarm.AlarmHistory alHistory in alarmHistory) {
                                // Only the first history entry with a non-empty AssignedTo is used
                                // per alarm; the break below ends the scan after it.
                                if (alHistory.AssignedTo != null && alHistory.AssignedTo.Length > 0) {
                                    bool sendToEmailAlerts  = false;
                                    // These defaults of half an hour and 12 hours stand unless
                                    // getAlarmEmailFROM_INI replaces them through its ref
                                    // parameters.
                                    float                   firstEmailSendAfter               = 0.5f;           // hours
                                    float                   sendSubsequentEmailsEveryXhours   = 12F;            // hours
                                    string email            = getAlarmEmailFROM_INI(alHistory.AssignedTo, ref sendToEmailAlerts, ref firstEmailSendAfter, ref sendSubsequentEmailsEveryXhours);
                                    // A user row is added only when updateGridViewUsers is true
                                    // and the assignee is not listed yet, so repeated fills do not
                                    // duplicate users.
                                    if (updateGridViewUsers && !foundInUsersTable(alHistory.AssignedTo)) {
                                        System.Windows.Forms.DataGridViewRow refU = new System.Windows.Forms.DataGridViewRow();
                                        refU.Tag    = alHistory;
                                        refU.CreateCells(dataGridViewUsers, new object[]{alHistory.AssignedTo, email, sendToEmailAlerts, firstEmailSendAfter, sendSubsequentEmailsEveryXhours});
                                        dataGridViewUsers.Rows.Add(refU);
                                    }
                                    // A timer is created only for history state 1, with email
                                    // alerts on for the assignee, and when emailTimerExists
                                    // returns 0, meaning neither emailTimerCn nor the combo box
                                    // has an entry for this alarm; an entry in either one blocks a
                                    // second timer.
                                    int existsTrendNo = 0;                                                                          // emailTimerExists() == 0/newTimer_1/updateTimerCollection_2/updateBoth_3

                                    // only occassionally grab data and update calc'ed
                                    if (alHistory.State == 1 && sendToEmailAlerts && (emailTimerExists(alrmGuid) == existsTrendNo)) {
                                        addCorrectEmailTimerComboBoxAndCollectionCell(alrmGuid, alHistory.AssignedTo, firstEmailSendAfter, sendSubsequentEmailsEveryXhours);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            } catch (System.Exception e) {
                // A failure stops the fill where it is, keeps the rows added so far, and is shown
                // in the SDK exception dialog with the current _ernum.
                VideoOS.Platform.EnvironmentManager.Instance.ExceptionDialog("Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): AlarmViewer_Fill", e);
            }
        }

        // once for each timer
        public void addCorrectEmailTimerComboBoxAndCollectionCell(System.Guid alarm_EventHeader_ID, string assignedTo, float send1st, float sendNext) {
            // recover defaults of recorded if lookItUp or none specified
            bool                    isEmailAlert                = false;
            // When send1st or sendNext equals the _lookItUp sentinel, the assignee's values are
            // read from the users grid. Only sentinel arguments are replaced, and these half-hour
            // and 12-hour values apply when the grid supplies none.
            float                   firstEmailSendAfter         = 0.5f;         // hours
            float                   sendSubsequentEmailsEveryXhours = 12F;      // hours
            if (send1st == _lookItUp || sendNext == _lookItUp)
                getAlarmEmailFROM_GRID(assignedTo, ref isEmailAlert, ref firstEmailSendAfter, ref sendSubsequentEmailsEveryXhours);
            if (send1st == _lookItUp)
                send1st = firstEmailSendAfter;
            if (sendNext == _lookItUp)
                sendNext = sendSubsequentEmailsEveryXhours;                     // hours

            // first see if what happened in the past allows changes in defaults
            string latestAssignedTo             = "";
            bool latestAssignedToIsLastEmailSent = false;
            System.DateTime lastEmailedAt       = System.DateTime.MinValue;  // Just for @alreadyEmailedCount recovery.
            int alreadyEmailedCount             = getCountAlreadyEmailed(alarm_EventHeader_ID, ref latestAssignedTo, ref latestAssignedToIsLastEmailSent, ref lastEmailedAt);

            // With no recorded count, the first email is due send1st hours from now and the count
            // starts at 0.
            if (alreadyEmailedCount < 1) {
                // 1st email after @send1st hours.
                addEmailTimerComboBoxAndCollectionCell(alarm_EventHeader_ID, assignedTo, send1st, 0);
            } else {
                // Otherwise the next delay is sendNext minus the hours since the last email,
                // floored at 0.01 hours, with the elapsed time cut to whole seconds first.
                // Example: sendNext 12 and a last email 3 hours ago give 9 hours; a last email 14
                // hours ago gives 0.01. When lastEmailedAt is unset or not in the past, the full
                // sendNext is used.
                float       sendAfterBasedOnAlreadyEmailedData  = 0f;
                // Hours elapsed since the last email, used to shorten the next interval.
                if (lastEmailedAt.CompareTo(System.DateTime.MinValue) > 0 && lastEmailedAt.CompareTo(System.DateTime.Now) < 0) {
                    long                            ticksSinceEmailedLastTime               = (System.DateTime.Now.Ticks - lastEmailedAt.Ticks) / _TICKS_PER_SECOND;                    // seconds since last email
                    sendAfterBasedOnAlreadyEmailedData      = ticksSinceEmailedLastTime / 3600F;                                                                        // in hours
                }
                float       sendAfter                   = sendNext - sendAfterBasedOnAlreadyEmailedData > 0F ? sendNext - sendAfterBasedOnAlreadyEmailedData : 0.01F;
                addEmailTimerComboBoxAndCollectionCell(alarm_EventHeader_ID, assignedTo, sendAfter             /* hours */, alreadyEmailedCount);
            }
        }
        /// <summary>
        /// Adds a timer and its combo entry only when hours is at least 0.001, so zero, negative
        /// and shorter delays add nothing. The new entry becomes the selected combo item.
        /// </summary>
        public void addEmailTimerComboBoxAndCollectionCell(System.Guid alarmGuid, string assignedTo, float hours, int alreadyEmailedCount) {
            if (hours >= 0.001) {
                EmailTimer emailTimer = new EmailTimer(alarmGuid, assignedTo, hours, alreadyEmailedCount);
                emailTimerCn.Add(emailTimer);
                comboBoxEmailTimers.SelectedIndex = comboBoxEmailTimers.Items.Add(emailTimer.ToString());
                comboBoxEmailTimers.ValueMember = alarmGuid.ToString();
            }
        }
        /// <summary>
        /// Only the first match in each list counts. Combo entries are matched by the GUID text
        /// that ToAlarmGuidFromToString pulls from each item, compared after trimming.
        /// </summary>
        public int emailTimerExists(System.Guid alarmGuid) {
            // Collection found adds 1, combobox found adds 2; 0 when no timer is set yet
            int IndexFound = 0;

            // CHECK EmailTimerCn
            for (int i = 0; i < emailTimerCn.Count; i++) {
                if (emailTimerCn[i]._alarmGuid == alarmGuid) {
                    IndexFound++;
                    break;
                }
            }

            // CHECK comboBoxEmailTimers
            for (int s = 0; s < comboBoxEmailTimers.Items.Count; s++) {
                if (EmailTimer.ToAlarmGuidFromToString(comboBoxEmailTimers.Items[s].ToString()).Trim().Equals(alarmGuid.ToString().Trim())) {
                    IndexFound += 2;
                    break;
                }
            }
            return IndexFound;
        }
        /// <summary>
        /// Reschedules the first timer for the GUID to be due hours from now, with the new assignee
        /// and count. The timer runs only when hours reaches
        /// EmailTimer._SHORTEST_RESEND_MINUTES_ALLOWED in hours; otherwise it is disabled, though
        /// _time is still updated. Example: 0.5 hours gives an interval of 1,800,000 ms. The
        /// matching combo entry is removed, and the updated timer's text is added at the end and
        /// selected. Returns the same 0 to 3 code as emailTimerExists.
        /// </summary>
        public int updateEmailTimerComboBoxAndCollectionCell(System.Guid alarmGuid, string assignedTo, float hours, int alreadyEmailedCount) {
            int found = 0;
            EmailTimer findNrm = null;
            for (int i = 0; i < emailTimerCn.Count; i++) {
                if (emailTimerCn[i]._alarmGuid == alarmGuid) {
                    emailTimerCn[i]._assignedTo = assignedTo;
                    emailTimerCn[i]._time = System.DateTime.Now.AddHours(hours);
                    if (hours >= EmailTimer._SHORTEST_RESEND_MINUTES_ALLOWED / 60F) {
                        emailTimerCn[i]._timer.Interval = (int)(hours * 60F * 60F * 1000);  // hours == 3600s
                        emailTimerCn[i]._timer.Enabled = true;
                    } else {
                        emailTimerCn[i]._timer.Enabled = false;
                    }
                    emailTimerCn[i]._alreadyEmailedCount = alreadyEmailedCount;
                    findNrm = emailTimerCn[i];
                    found++;
                    break;
                }
            }
            for (int s = 0; s < comboBoxEmailTimers.Items.Count; s++) {
                if (EmailTimer.ToAlarmGuidFromToString(comboBoxEmailTimers.Items[s].ToString()).Trim().Equals(alarmGuid.ToString().Trim())) {
                    comboBoxEmailTimers.Items.RemoveAt(s);
                    comboBoxEmailTimers.SelectedIndex = comboBoxEmailTimers.Items.Add(findNrm.ToString());
                    found += 2;
                    break;
                }
            }
            return found;
        }
        /// <summary>
        /// Disables the timer before dropping it so it no longer fires, then removes the first
        /// matching collection entry and the first matching combo entry. A GUID missing from either
        /// list is passed over there.
        /// </summary>
        public void removeEmailTimerComboBoxAndCollectionCell(System.Guid alarmGuid) {
            for (int i = 0; i < emailTimerCn.Count; i++) {
                if (emailTimerCn[i]._alarmGuid == alarmGuid) {
                    emailTimerCn[i]._timer.Enabled = false;
                    emailTimerCn[i]._timer = null;
                    emailTimerCn.RemoveAt(i);
                    break;
                }
            }
            for (int s = 0; s < comboBoxEmailTimers.Items.Count; s++) {
                if (EmailTimer.ToAlarmGuidFromToString(comboBoxEmailTimers.Items[s].ToString()).Trim().Equals(alarmGuid.ToString().Trim())) {
                    comboBoxEmailTimers.Items.RemoveAt(s);
                    break;
                }
            }
        }
    }                           // public partial class FormMain : System.Windows.Forms.Form
}                               // namespace MXPBridge {
