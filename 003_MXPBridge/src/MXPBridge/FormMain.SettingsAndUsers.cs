/*
 * Drives the settings and users side of the main form. It retitles and shifts group boxes for the
 * chosen application mode and creates the ini wrapper. It copies edited control values into both
 * the _ini store and the static iniFileMX fields, and restores or defaults those controls. Each
 * save runs through _ini setters whose return value is assigned back to the matching iniFileMX
 * field, so openIniFile must have created _ini first. The alarm users grid is filled from
 * tilde-separated ini lists and from a users XML file, skipping names already present. Per-user
 * alarm email settings can be looked up from either the grid or the ini lists, both falling back
 * to false, 0.5 and 12.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Configuration;
using System.Net.Sockets;
using System.Security.Principal;
using MXSHARE;

using SharedFiles;

namespace MXPBridge
{
    public partial class FormMain : Form
    {

        /// <summary>
        /// Rebuilds the app-mode combo list for the FOR_MXLIB.isDMP() flavor and reselects the mode
        /// kept in _appMode_iniBackup, then retitles the main tab and group boxes for apMode. Mode
        /// 0 hides the events group and pulls the save group up by that group's height plus 2
        /// pixels, so calling it again in mode 0 moves the save group up again. Modes 1 and 3 share
        /// one branch, mode 5 only retitles the tab, and any other value leaves the labels
        /// unchanged.
        /// </summary>
        private void setAppModeLabels(int apMode)
        {
            // Both flags are set before branching, so only mode 0 in the isDMP() flavor turns the
            // recipient password off. The second flag lets isAnalyticsToMilestone read the tab
            // text from now on.
            txtBxRecipientPass_Enabled = true;
            _readyToTest_tabPageAppCtrlMELRAVIA_Text = true;
            if (MXSHARE.FOR_MXLIB.isDMP())
            {
                // Clearing first keeps repeated calls from appending a second set of entries; the
                // stored mode index refers to positions in this list.
                comboBxAppMode.Items.Clear();
                comboBxAppMode.Items.AddRange(new object[] { "Smart-Client to DMP", "DMP to Milestone", "DMP to Milestone ACM [not available]", "BOSCH Allegiant to Milestone" });
                comboBxAppMode_SelectedIndex = iniFileMX._appMode_iniBackup;
            }
            else
            {
                comboBxAppMode.Items.Clear();
                comboBxAppMode.Items.AddRange(new object[] { "Smart-Client to MELRAVIA", "Analytics to Milestone", "MELRAVIA to Milestone ACM", "BOSCH Allegiant to Milestone" });
                comboBxAppMode_SelectedIndex = iniFileMX._appMode_iniBackup;
            }

            if (apMode == 0) // is Smart-Client To MELRAVIA -or- Smart-Client to DMP
            {
                if (MXSHARE.FOR_MXLIB.isDMP())
                {
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].Text = "Smart-Client to DMP";
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].ToolTipText = "Digital Monitoring Products, Inc.";
                    groupBoxRecipient.Text = "DMP (Recipient)";
                    txtBxRecipientPass_Enabled = false;
                }
                else
                {
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].Text = "Smart-Client to MELRAVIA";
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].ToolTipText = "This refers to the INRServe Basic Tab";
                    groupBoxRecipient.Text = "MELRAVIA (To INRServ \"Basic Configuration\")";
                }
                groupBoxLocalListen.Text = "Smart-Client Localhost (Buttons)";
                labelRecipRemoteHost.Text = "IP Address:";
                labelRecipRemotePort.Text = "Port:";
                groupBoxMilesEvents.Visible = false;
                checkBoxBasicAuthentication.Visible = false;

                // Example: with an events group 120 pixels high, the save group moves up 122
                // pixels into the space the hidden group leaves.
                int dn = groupBoxMilesEvents.Size.Height + 2 ;
                Point pt = groupBoxSaveButton.Location;
                pt.Y -= dn;
                groupBoxSaveButton.Location = pt;
            }
            else if ((apMode == 1) || (apMode == 3)) // is Analytics To Milestone -or- DMP To Milestone -or- ACM-useless
            {
                if (MXSHARE.FOR_MXLIB.isDMP())
                {
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].Text = "DMP to Milestone";
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].ToolTipText = "Digital Monitoring Products, Inc.";
                    groupBoxLocalListen.Text = "DMP Host (Reporter)";
                }
                else if (comboBxAppMode.SelectedIndex == 3)
                {
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].Text = "BOSCH Allegiant to Milestone";
                    groupBoxLocalListen.Text = "Listener for Incomming Events from Server or Application";
                }
                else
                {
                    tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].Text = "Analytics to Milestone";
                    groupBoxLocalListen.Text = "Listener for Events from Analytics Server";
                }
                groupBoxRecipient.Text = "Milestone Server (Recipient)";
                labelRecipRemoteHost.Text = "IP Address:";
                labelRecipRemotePort.Text = "Port:";

                // The alarm keyword box is editable only while the event-generation radio choice
                // behind radioButtonGenSmart_Checked is on.
                textBoxAlarmKeywords.Enabled = radioButtonGenSmart_Checked;
            }
            else if ((apMode == 5)) // is Setup For Service
            {
                tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].Text = "Milestone Parameters";
            }
        }


        /// <summary>
        /// Returns a tri-state int rather than a bool. It gives 1 when the main tab carries the
        /// analytics title and 0 for any other title. It gives -1 before setAppModeLabels has set
        /// the ready flag or when the tab is missing, and -2 after showing an exception in a
        /// message box. The answer depends on the exact tab text written in setAppModeLabels, so
        /// changing that title string changes the result.
        /// </summary>
        private int isAnalyticsToMilestone()
        {
            try
            {
                if (_readyToTest_tabPageAppCtrlMELRAVIA_Text && tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"] != null)
                {
                    return (tabControlMain.TabPages["tabPageAppCtrlMELRAVIA"].Text == "Analytics to Milestone") ? 1 : 0;
                }
                else
                    return -1;
            }
            catch(Exception Ex)
            {
                MessageBox.Show(Ex.Message, "isAnalyticsToMilestone()");
                return -2;
            }
        }


        /// <summary>
        /// Shifts the layout only while _needs_moveDownDmpGrpBxLoc is set. In the isDMP() flavor
        /// with mode 1 or 3, it first grows the recipient group and shows the log checkboxes. It
        /// then swaps which listener panel is visible and moves every group below by the panels'
        /// height difference.
        /// </summary>
        public void moveDownDmpGrpBxLocations(int apMode)
        {
            if (!_needs_moveDownDmpGrpBxLoc)
                return;

            bool dmpAnal = MXSHARE.FOR_MXLIB.isDMP() && ((apMode == 1) || (apMode == 3));
            int dn = 0;

            // Example: a recipient group 200 pixels high becomes 225, and the events, save and
            // shared groups each move down 25 so they stay clear of it.
            if ((MXSHARE.FOR_MXLIB.isDMP()) && ((apMode == 1) || (apMode == 3)))
            {
                dmpAnal = true;

                Size sz = groupBoxRecipient.Size;
                dn = 25;
                sz.Height += dn;
                groupBoxRecipient.Size = sz;
                labelPCLogs.Visible = true;
                checkBoxPCLogB.Visible = true;
                checkBoxPCLogC.Visible = true;
                checkBoxPCLogE.Visible = true;
                checkBoxPCLogN.Visible = true;

                Point pt = groupBoxMilesEvents.Location;
                pt.Y += dn;
                groupBoxMilesEvents.Location = pt;
                pt = groupBoxSaveButton.Location;
                pt.Y += dn;
                groupBoxSaveButton.Location = pt;
                pt = mxShareAnalyt.Location;
                pt.Y += dn;
                mxShareAnalyt.Location = pt;
            }
            else
            {
                dmpAnal = false;
            }
            // dn is the height difference between the two listener panels, and its sign is flipped
            // outside this mode. Example: panels 90 and 60 high give dn 30, so with dmpAnal the
            // listen group grows 30 and the groups below move down 30. Otherwise dn is -30, the
            // smaller panel is shown, and everything moves up 30. Equal heights change nothing.
            dn = panelListenForDrSys.Height - panelListenForSC.Height;
            if (!dmpAnal)
                dn *= -1;
            if (dn != 0)
            {
                bool adjustP = false;
                if (dmpAnal)
                {
                    // Swaps only while the other panel is still showing, so a call after the swap
                    // finds adjustP false and moves nothing.
                    if ((dn > 0) && panelListenForSC.Visible)
                    {
                        panelListenForDrSys.Visible = true;
                        panelListenForSC.Visible = false;
                        adjustP = true;
                    }
                }
                else   // (!dmpAnal)
                {
                    if ((dn < 0) && panelListenForDrSys.Visible)
                    {
                        panelListenForDrSys.Visible = false;
                        panelListenForSC.Visible = true;
                        adjustP = true;
                    }
                }
                if (adjustP)
                {
                    // Cleared only when a swap actually happened, so the early return at the top
                    // blocks further shifts only from then on.
                    _needs_moveDownDmpGrpBxLoc = false;

                    groupBoxLocalListen.Height += dn;

                    Point pt = groupBoxRecipient.Location;
                    pt.Y += dn;
                    groupBoxRecipient.Location = pt;
                    pt = groupBoxMilesEvents.Location;
                    pt.Y += dn;
                    groupBoxMilesEvents.Location = pt;
                    pt = groupBoxSaveButton.Location;
                    pt.Y += dn;
                    groupBoxSaveButton.Location = pt;
                    pt = mxShareAnalyt.Location;
                    pt.Y += dn;
                    mxShareAnalyt.Location = pt;
                }
            }
        }
        
        /// <summary>
        /// Creates the _ini wrapper that every save and lookup here writes through. The form title
        /// is passed by ref so the iniFileMX constructor can change it, and the result replaces
        /// this.Text. The call is logged first through Program.EventLog_WriteEntry with the file
        /// name and sender flag.
        /// </summary>
        public void openIniFile(string inIniFileName, bool emailSenderMode)
        {
            Program.EventLog_WriteEntry(2, "MX", "Doing openIniFile(" + inIniFileName + ", " + emailSenderMode.ToString() + ")");

            FOR_MXLIB._ernum = "12000";
            string info = this.Text;
            _ini = new iniFileMX(inIniFileName, emailSenderMode, ref info);
            this.Text = info;
        }

        /// <summary>
        /// Enables either the listener controls or the textBoxZK controls, depending on
        /// checkBoxZKSource_Checked, so only the active source's inputs are editable; it does
        /// nothing in mode 5.
        /// </summary>
        private void showSelectedSource()
        {
            if (iniFileMX._appMode != 5)
            {
                if (checkBoxZKSource_Checked)
                {
                    chkBxListenIPv6.Enabled = false;
                    txtBxListenerPort_Enabled = false;
                    comboBoxLocalReader.Enabled = false;

                    textBoxZKAddr.Enabled = true;
                    textBoxZKCommand_Enabled = true;
                    textBoxZKUser.Enabled = true;
                    textBoxZKPass.Enabled = true;
                    textBoxZKPollFreq.Enabled = true;
                }
                else
                {
                    chkBxListenIPv6.Enabled = true;
                    txtBxListenerPort_Enabled = true;
                    comboBoxLocalReader.Enabled = true;

                    textBoxZKAddr.Enabled = false;
                    textBoxZKCommand_Enabled = false;
                    textBoxZKUser.Enabled = false;
                    textBoxZKPass.Enabled = false;
                    textBoxZKPollFreq.Enabled = false;
                }
                // Refreshed after either branch so the pause button reflects the source checkbox,
                // _keepInServer and _zkServerPaused even right after a switch.
                setZKPauseButton(true, checkBoxZKSource_Checked, _keepInServer, !_zkServerPaused);
            }
        }

        /// <summary>
        /// Snapshots the window's current location and size into _X, _Y, _W and _H; nothing here
        /// writes them to the ini.
        /// </summary>
        public void getAppSizeAndPosition()
        {
            Point pt = Location;
            _X = pt.X;
            _Y = Location.Y;
            Size sz = Size;
            _W = sz.Width;
            _H = Size.Height;
        }

        /// <summary>
        /// Stores window geometry under one set of keys for mode 0 and another for every other
        /// mode, so each layout reopens at its own size. Mode 5 also keeps the two alarm splitter
        /// positions. The whole method is skipped when Program._appExitEarly is set.
        /// </summary>
        public void saveAppSizeAndPosition()
        {
            if (Program._appExitEarly)
                return;

            if (iniFileMX._appMode == 0)  // is Smart-Client To MELRAVIA -or- Smart-Client to DMP
            {
                _ini.setLong("s2iSWidth", Size.Width);
                _ini.setLong("s2iSHeight", Size.Height);
                _ini.setLong("s2iLX", Location.X);
                _ini.setLong("s2iLY", Location.Y);
            }
            else
            {
                _ini.setLong("i2mSWidth", Size.Width);
                _ini.setLong("i2mSHeight", Size.Height);
                _ini.setLong("i2mLX", Location.X);
                _ini.setLong("i2mLY", Location.Y);
                if (iniFileMX._appMode == 5)  // is Setup For Service
                {
                    _ini.setLong("splitAR1Dist", splitContainerAlarmRem1.SplitterDistance);
                    _ini.setLong("splitAR2Dist", splitContainerAlarmRem2.SplitterDistance);
                }
            }
        }

        /// <summary>
        /// Second save button that runs the same handler.
        /// </summary>
        private void buttonSettingsSave2_Click(object sender, EventArgs e)
        {
            buttonSettingsSave_Click(sender, e);
        }

        /// <summary>
        /// Copies the device mapping selections first, then stops if buttonSettingsSaveAcm is
        /// disabled. Otherwise it validates and stores either the textBoxZK source fields or the
        /// listener fields, then the fields common to both, and finally calls writeAllVariables.
        /// Each setter's return value is assigned back to the iniFileMX static, so in-memory
        /// settings track what was written.
        /// </summary>
        private void buttonSettingsSave_Click(object sender, EventArgs e)
        {
            // Runs even when the save is then abandoned by the disabled-button check below.
            selections_deviceMappping(false, Tool.COPY);
            if (!buttonSettingsSaveAcm.Enabled)
            {
                return;
            }
            if (checkBoxZKSource_Checked)
            {
                // Poll-frequency text that does not parse, or is below 1, falls back to 1000. The
                // text box is not rewritten here, so it keeps what was typed.
                if (!(int.TryParse(textBoxZKPollFreq_Text, out iniFileMX._zkPollFrq)))
                {
                    iniFileMX._zkPollFrq = 1000;
                }
                if (iniFileMX._zkPollFrq < 1)
                {
                    iniFileMX._zkPollFrq = 1000;
                }
                iniFileMX._zkAddr = _ini.setStr("zkAddr", textBoxZKAddr_Text);
                _ini.setLong("zkPollFrq", iniFileMX._zkPollFrq);
                iniFileMX._zkCommand = _ini.setStr("zkCommand", textBoxZKCommand_Text);
                iniFileMX._zkLUser = _ini.setStr("zkLUser", textBoxZKUser_Text);
                iniFileMX._zkLPass = _ini.setStr("zkLPass", textBoxZKPass_Text);
            }
            else
            {
                iniFileMX._lstn_IPBrdg = _ini.setStr("lstn_IPBrdg", textBoxListenerIPBrdg_Text);

                // Each port uses TryParse and then a lower bound. Text such as abc or 0 becomes
                // 85, and the box is rewritten to show the value actually stored.
                if (!(int.TryParse(txtBxListenerPort_Text, out iniFileMX._localPort)))
                {
                    iniFileMX._localPort = 85;
                    txtBxListenerPort_Text = iniFileMX._localPort.ToString();
                }
                if (iniFileMX._localPort < 1)
                {
                    iniFileMX._localPort = 85;
                    txtBxListenerPort_Text = iniFileMX._localPort.ToString();
                }
                _ini.setLong("localPort", iniFileMX._localPort);

                if (!(int.TryParse(textBoxListenerPortMELRAVIA_ACM_Text, out iniFileMX._acListenPort)))
                {
                    iniFileMX._acListenPort = 1225;
                    textBoxListenerPortMELRAVIA_ACM_Text = iniFileMX._acListenPort.ToString();
                }
                if (iniFileMX._acListenPort < 1)
                {
                    iniFileMX._acListenPort = 1225;
                    textBoxListenerPortMELRAVIA_ACM_Text = iniFileMX._acListenPort.ToString();
                }
                _ini.setLong("acListenPort", iniFileMX._acListenPort);

                // The system name comes from a cached string field rather than a control, and only
                // the ini receives it; no iniFileMX field is updated.
                string info = _textBoxSystemNameSmartCli_Text;
                _ini.setStr("systemName", info);

                iniFileMX._lstn_AcctDSys = _ini.setStr("lstn_AcctDSys", textBoxListenerAcctDrSys_Text);
                iniFileMX._lstn_IPdSys = _ini.setStr("lstn_IPdSys", textBoxListenerIPDrSys_Text);
                if (!(int.TryParse(textBoxListenerPortDrSys_Text, out iniFileMX._lstn_PortDSys)))
                {
                    iniFileMX._lstn_PortDSys = 2001;
                    textBoxListenerPortDrSys_Text = iniFileMX._lstn_PortDSys.ToString();
                }
                if (iniFileMX._lstn_PortDSys < 1)
                {
                    iniFileMX._lstn_PortDSys = 2001;
                    textBoxListenerPortDrSys_Text = iniFileMX._lstn_PortDSys.ToString();
                }
                _ini.setLong("lstn_PortDSys", iniFileMX._lstn_PortDSys);

                iniFileMX._localIPv6 = _ini.setBool("ipv6On", chkBxListenIPv6_Checked);
                // myTools.strToInt takes a fallback, so unparsable text stores 30 for the log days
                // and 8 for the start delay.
                iniFileMX._srvcLogDays = (int)_ini.setLong("srvcLogDays", myTools.strToInt(txtBxSrvcLogDays.Text, 30));
                iniFileMX._srvcDelay = (int)_ini.setLong("srvcDelay", myTools.strToInt(txtBxSrvcStartDelay.Text, 8));
                iniFileMX._srvcInUse = _ini.setBool("srvcInUse", chckBxRunAsAService.Checked);

                iniFileMX._localRcvWhen = (int)_ini.setLong("localRcvWhen", comboBoxLocalReader.SelectedIndex);
                iniFileMX._logTimeStamp = (int)_ini.setLong("logTimeStamp", comboBxLogTStamp.SelectedIndex);
                iniFileMX._mUser = _ini.setStr("mUser", txtBxRecipientUser_Text);
                iniFileMX._mPass = _ini.setStr("mPass", txtBxRecipientPass_Text);
                // tildaUsers is written from its own current value, so this persists whatever was
                // set elsewhere and mirrors it into the form's _tildaUsers.
                iniFileMX._tildaUsers = _ini.setStr("tildaUsers", iniFileMX._tildaUsers);
                _tildaUsers = iniFileMX._tildaUsers;
                iniFileMX._matrixAlarm = _ini.setBool("matrixAlarm", checkBoxMatrixOnAlarm_Checked);
                // The event, user-control and keyword settings are written only in modes 1 and 3;
                // in other modes the ini keeps their earlier values.
                if ((iniFileMX._appMode == 1) || (iniFileMX._appMode == 3))  // is Analytics To Milestone -or- DMP To Milestone -or- ACM-useless
                {
                    iniFileMX._matrixAlarm = _ini.setBool("matrixAlarm", checkBoxMatrixOnAlarm_Checked);

                    iniFileMX._matrixEvent = _ini.setBool("matrixEvent", checkBoxMatrixOnEvent_Checked);
                    iniFileMX._userCtlAlarm = _ini.setBool("userCtlAlarm", checkBoxUserCtrlOnAlarm_Checked);
                    iniFileMX._userCtlEvent = _ini.setBool("userCtlEvent", checkBoxUserCtrlOnEvent_Checked);
                    iniFileMX._alarmKeys = _ini.setStr("alarmKeys", textBoxAlarmKeywords_Text);
                    iniFileMX._alwaysEvent = _ini.setBool("alwaysEvent", checkBoxAlwaysEvent_Checked);
                }
            }
            // From here on the values are stored for both sources.
            iniFileMX._zkOn = _ini.setBool("zkOn", checkBoxZKSource_Checked);

            if (!(int.TryParse(txtBxRecipientPort_Text, out iniFileMX._remotePort)))
            {
                iniFileMX._remotePort = 7101;
                txtBxRecipientPort_Text = iniFileMX._remotePort.ToString();
            }
            if (iniFileMX._remotePort < 1)
            {
                iniFileMX._remotePort = 7101;
                txtBxRecipientPort_Text = iniFileMX._remotePort.ToString();
            }
            _ini.setLong("remotePort", iniFileMX._remotePort);

            // getRadioEventGenMode(1) turns the checked event-generation radio button into the
            // stored method number; Undo feeds that number back through setRadioEventGenMode.
            iniFileMX._remoteMethod = getRadioEventGenMode(1);
            _ini.setLong("remoteMethod", iniFileMX._remoteMethod);

            iniFileMX._logCtrl = (int)_ini.setLong("logCtrl", comboBxLogCtrl_SelectedIndex);
            iniFileMX._ConnectStat = _ini.setBool("ConnectStat", checkBoxShowConnectStatus.Checked);
            iniFileMX._LogToFile = _ini.setBool("LogToFile", checkBoxLogToFile.Checked);
            iniFileMX._autoDevMap = _ini.setBool("autoDevMap", chkBxDMRefreshOnStart_Checked);

            // checkBoxPCLogsYN is stored as text through setStr.
            iniFileMX._dmp_BCDEFGHN = _ini.setStr("dmp_BCDEFGHN", checkBoxPCLogsYN);

            iniFileMX._acCtrlCallEverySeconds = (int)_ini.setLong("acCtrlCallEverySeconds", myTools.strToInt(textBoxPhHomeSecondsTillAlarm.Text, 2100));
            // These values come from the iniFileMX fields, not from controls, so they are written
            // back unchanged. analyMode is set again near the end from comboBxListenAnalyMode.
            _ini.setLong("analyMaxEventsAtATime", iniFileMX._analyMaxEventsAtATime);
            _ini.setLong("acmIsonArrayLen", iniFileMX._acmIsonArrayLen);

            _ini.setLong("analyMode", iniFileMX._analyMode);
            _ini.setLong("pluginSleep", iniFileMX._pluginSleep);
            _ini.setLong("pluginConnectMode", iniFileMX._pluginConnectMode);

            iniFileMX._remoteHost = _ini.setStr("remoteHost", txtBxRecipientHost_Text);
            iniFileMX._autoStart = _ini.setBool("autoStart", chkBxAutoStart.Checked);
            iniFileMX._hideMinimized = _ini.setBool("hideMinimized", chkBxHideMinimized.Checked);
            iniFileMX._RecipDisconIfNotInUse = _ini.setBool("MelraviaDiscon", checkBoxRecipientDisconectNotInUse.Checked);
            iniFileMX._reqUsersQuick = _ini.setBool("reqUsersQuick", checkBoxReqUsersQuick_Checked);
            iniFileMX._basicAuth = _ini.setBool("basicAuth", checkBoxBasicAuthentication_Checked);
            iniFileMX._ignoreReqUsers = _ini.setBool("ignoreReqUsers", checkBoxACMIgnoreReqUsers.Checked);
            iniFileMX._ignoreREX = _ini.setBool("ignoreREX", checkBoxIgnoreREX.Checked);

            // Clamps the log size to 500 through 17000, using 17000 for unparsable text. Example:
            // 200 stores 500 and 40000 stores 17000.
            int lgMaxBytes = myTools.strToInt(textBoxLogMaxBytes_Text, 17000);
            if (lgMaxBytes < 500)
            {
                lgMaxBytes = 500;
            }
            else if (lgMaxBytes > 17000)
            {
                lgMaxBytes = 17000;
            }
            iniFileMX._log_MaxBytes = (int)_ini.setLong("log_MaxMAX32767", lgMaxBytes);

            iniFileMX._plugin_IP = _ini.setStr("plugin_IP", textBoxExpectedAddr_ACM_Text);
            iniFileMX._Freq_ReqDoors = _ini.setStr("Freq_ReqDoors", textBoxUpdtDoorsFreq_Text);
            iniFileMX._UpdtDoor_OnAdmit = _ini.setBool("UpdtDoorOnAdmit", chkBxUpdtDoorStatAfterAdmit_Checked);
            iniFileMX._UpdtDoor_OnNonPA = _ini.setBool("UpdtDoorOnNonPA", chkBxUpdtDoorStatNonPureAccess_Checked);

            // Trims the image path and adds one trailing backslash so a file name can be appended:
            // img becomes img\, and an empty path stays empty.
            textBoxImagePathACM_Text = textBoxImagePathACM_Text.Trim();
            if ((textBoxImagePathACM_Text.Length > 0) && !textBoxImagePathACM_Text.Substring(textBoxImagePathACM_Text.Length - 1).Equals("\\"))
            {
                textBoxImagePathACM_Text += "\\";
            }
            iniFileMX._ImgPath = _ini.setStr("ImgPath", textBoxImagePathACM_Text);

            iniFileMX._DeepLink = _ini.setStr("DeepLink", textBoxUserDeepLink_Text);

            // Mode 5 saves restore _appMode from _appMode_iniBackup instead of writing the combo.
            // The alarm user columns and email server are stored only when is_APPMODE_ISON2MILE
            // holds. The email port, sender, credentials, subject and SSL flag are stored on every
            // mode 5 save.
            if (iniFileMX._appMode == 5)
            {
                iniFileMX._appMode = iniFileMX._appMode_iniBackup;
                if (iniFileMX.is_APPMODE_ISON2MILE)
                {
                    iniFileMX._alarmUsers = _ini.setStr("alarmUsers", getAlarmCells(0));
                    iniFileMX._alarmEmails = _ini.setStr("alarmEmails", getAlarmCells(1));
                    iniFileMX._alarmSends = _ini.setStr("alarmSends", getAlarmCells(2));
                    iniFileMX._alarmSend1sts = _ini.setStr("alarmSend1sts", getAlarmCells(3));
                    iniFileMX._alarmSendNexts = _ini.setStr("alarmSendNexts", getAlarmCells(4));

                    iniFileMX._emailSrvr = _ini.setStr("emailSrvr", textBoxEmailSrvr_Text);
                }
                int m;
                // An unparsable email port falls back to 25; a zero or negative number is stored
                // as typed.
                if (!(int.TryParse(textBoxEmailPort_Text, out m)))
                {
                    m = 25;
                }
                iniFileMX._emailPort = (int)_ini.setLong("emailPort", m);
                iniFileMX._emailFrom = _ini.setStr("emailFrom", textBoxEmailFrom_Text);
                iniFileMX._emailUser = _ini.setStr("emailUser", textBoxEmailUser_Text);
                iniFileMX._emailPass = _ini.setStr("emailPass", textBoxEmailPass_Text);
                iniFileMX._emailSubject = _ini.setStr("emailSubject", textBoxEmailSubject_Text);
                iniFileMX._emailSsl = _ini.setBool("emailSsl", checkBoxEmailSSL.Checked);
            }
            else
            {
                // Outside mode 5, the combo selection becomes the stored app mode and doorSys is
                // written back unchanged.
                iniFileMX._appMode = (int)_ini.setLong("appMode", comboBxAppMode_SelectedIndex);
                _ini.setStr("doorSys", iniFileMX._doorSys);
            }

            iniFileMX._analyMode = (int)_ini.setLong("analyMode", comboBxListenAnalyMode_SelectedIdx);

            // Called once after all setters; the disabled-button return at the top skips it along
            // with everything above.
            _ini.writeAllVariables();
        }

        /// <summary>
        /// Splits the five tilde-separated alarm lists and pads every list shorter than the users
        /// list, so callers can index all five by the same k. Padding copies the existing entries
        /// into a fresh split of the users list, which already has the right length. The rest is
        /// filled with the placeholder address, False, 0.5 or 12. Example: users a~b~c with emails
        /// x gives x plus two placeholders. Longer lists stay longer, and an empty users string
        /// still yields one empty user.
        /// </summary>
        private void fillFromIni_ensureAyLens(ref string[] aUserAy, ref string[] aEmailAy, ref string[] aSendAy, ref string[] aSend1stAy, ref string[] aSendNextAy)
        {
            aUserAy = iniFileMX._alarmUsers.Split(MXSHARE.FOR_ACM._TILDE_CHR);
            aEmailAy = iniFileMX._alarmEmails.Split(MXSHARE.FOR_ACM._TILDE_CHR);
            aSendAy = iniFileMX._alarmSends.Split(MXSHARE.FOR_ACM._TILDE_CHR);
            aSend1stAy = iniFileMX._alarmSend1sts.Split(MXSHARE.FOR_ACM._TILDE_CHR);
            aSendNextAy = iniFileMX._alarmSendNexts.Split(MXSHARE.FOR_ACM._TILDE_CHR);

            int k = 0;
            string[] gg;
            if (aEmailAy.Length < aUserAy.Length)
            {
                gg = iniFileMX._alarmUsers.Split(MXSHARE.FOR_ACM._TILDE_CHR);
                k = 0;
                while (k < aEmailAy.Length)
                {
                    gg[k] = aEmailAy[k];
                    ++k;
                }
                while (k < aUserAy.Length)
                {
                    gg[k++] = "youremail@xyz.com";
                }
                aEmailAy = gg;
            }
            if (aSendAy.Length < aUserAy.Length)
            {
                gg = iniFileMX._alarmUsers.Split(MXSHARE.FOR_ACM._TILDE_CHR);
                k = 0;
                while (k < aSendAy.Length)
                {
                    gg[k] = aSendAy[k];
                    ++k;
                }
                while (k < aUserAy.Length)
                {
                    gg[k++] = false.ToString();
                }
                aSendAy = gg;
            }
            if (aSend1stAy.Length < aUserAy.Length)
            {
                gg = iniFileMX._alarmUsers.Split(MXSHARE.FOR_ACM._TILDE_CHR);
                k = 0;
                while (k < aSend1stAy.Length)
                {
                    gg[k] = aSend1stAy[k];
                    ++k;
                }
                while (k < aUserAy.Length)
                {
                    // 0.5f.ToString() here and float.TryParse in the readers both use the current
                    // culture, so the padded text parses back on the same machine.
                    gg[k++] = 0.5f.ToString();
                }
                aSend1stAy = gg;
            }
            if (aSendNextAy.Length < aUserAy.Length)
            {
                gg = iniFileMX._alarmUsers.Split(MXSHARE.FOR_ACM._TILDE_CHR);
                k = 0;
                while (k < aSendNextAy.Length)
                {
                    gg[k] = aSendNextAy[k];
                    ++k;
                }
                while (k < aUserAy.Length)
                {
                    gg[k++] = 12f.ToString();
                }
                aSendNextAy = gg;
            }
        }
        /// <summary>
        /// Adds one grid row for each ini alarm user not already in the table. The columns are
        /// user, email, send flag, send-first value and send-next value. An unparsable flag or
        /// number becomes false, 0.5 or 12, the same fallbacks the lookups below use.
        /// </summary>
        public void fill_GridViewUsers_fromIni()
        {
            string[] aUserAy = null;
            string[] aEmailAy = null;
            string[] aSendAy = null;
            string[] aSend1stAy = null;
            string[] aSendNextAy = null;
            fillFromIni_ensureAyLens(ref aUserAy, ref aEmailAy, ref aSendAy, ref aSend1stAy, ref aSendNextAy);
            float f0, f1;
            for (int k = 0; k < aUserAy.Length; ++k)
            {
                // Names that foundInUsersTable already finds are skipped, so this can run after
                // the XML fill without adding the same user twice.
                if (!foundInUsersTable(aUserAy[k]))
                {
                    DataGridViewRow newRow = new DataGridViewRow();
                    bool b0;
                    if (!bool.TryParse(aSendAy[k], out b0))
                    {
                        b0 = false;
                    }
                    if (!float.TryParse(aSend1stAy[k], out f0))
                    {
                        f0 = 0.5f;
                    }
                    if (!float.TryParse(aSendNextAy[k], out f1))
                    {
                        f1 = 12f;
                    }
                    newRow.CreateCells(dataGridViewUsers, new object[]
                    {
                            aUserAy[k], aEmailAy[k], b0, f0, f1
                    });
                    dataGridViewUsers.Rows.Add(newRow);
                }
            }
        }
        /// <summary>
        /// Loads MXPBUsers.xml from the current working directory, not the executable folder, and
        /// walks it from the root element. XmlResolver is set to null so external references in the
        /// file are not fetched. File.Open throws when the file is missing, and nothing here
        /// catches it.
        /// </summary>
        private void fill_GridViewUsers_fromUsersXml()
        {
            XmlNode userDoc = null;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            string usersFilePath = Directory.GetCurrentDirectory() + "\\MXPBUsers.xml";
            using (FileStream fs = File.Open(usersFilePath, FileMode.Open))
            {
                xmlDoc.Load(fs);
                userDoc = xmlDoc.DocumentElement;
            }
            traverseForNewUsers_addToUserGrid(userDoc);
        }
        /// <summary>
        /// Recursively searches the tree for elements named USERITEM. For each one, every child
        /// with a non-empty DomainAccountName attribute adds a row with the placeholder email,
        /// sending off, 0.5 and 12. Other nodes recurse into their first child. Both branches then
        /// recurse into the next sibling, so stack depth grows with sibling count as well as
        /// nesting.
        /// </summary>
        public void traverseForNewUsers_addToUserGrid(XmlNode possibleUserNode)
        {
            // ToUpper makes the name test ignore case, so UserItem and useritem both match.
            if (possibleUserNode.Name.ToUpper().Equals("USERITEM"))
            {
                XmlNode lku = possibleUserNode.FirstChild;
                while (lku != null)
                {
                    string attribValue = null;
                    if (isPropertyWithAttribute(lku, "DomainAccountName", ref attribValue))
                    {
                        if (!foundInUsersTable(attribValue))
                        {
                            DataGridViewRow newRow = new DataGridViewRow();
                            newRow.Tag = null;
                            newRow.CreateCells(dataGridViewUsers, new object[]
                            {
                                    attribValue, "youremail@xyz.com", false, 0.5f, 12f
                            });
                            dataGridViewUsers.Rows.Add(newRow);
                        }
                    }
                    lku = lku.NextSibling;
                }
                possibleUserNode = possibleUserNode.NextSibling;
                if (possibleUserNode != null)
                {
                    traverseForNewUsers_addToUserGrid(possibleUserNode);
                }
            }
            else
            {
                XmlNode lku = possibleUserNode.FirstChild;
                if (lku != null)
                {
                    traverseForNewUsers_addToUserGrid(lku);
                }
                possibleUserNode = possibleUserNode.NextSibling;
                // Each call handles its node and, through the recursion, the following siblings,
                // so the first child and the next sibling are each visited once. Duplicate rows
                // are prevented by the foundInUsersTable check.
                if (possibleUserNode != null)
                {
                    traverseForNewUsers_addToUserGrid(possibleUserNode);
                }
            }
        }
        /// <summary>
        /// Returns true and sets attribValue only when the node exists, has attributes and holds a
        /// non-empty value for the named attribute; otherwise attribValue keeps the caller's value.
        /// Non-element nodes have null Attributes and so return false.
        /// </summary>
        public bool isPropertyWithAttribute(XmlNode possiblePropertyNode, string testAtrNameFor, ref string attribValue)
        {
            string lclValue = null;
            if ((possiblePropertyNode != null) && (possiblePropertyNode.Attributes != null) && (possiblePropertyNode.Attributes.GetNamedItem(testAtrNameFor) != null))
            {
                lclValue = possiblePropertyNode.Attributes.GetNamedItem(testAtrNameFor).Value;
            }
            if ((lclValue != null) && (lclValue.Length > 0))
            {
                attribValue = lclValue;
                return true;
            }
            else return false;
        }



        /// <summary>
        /// Scans the grid for the row whose first cell matches assignedTo ignoring case,
        /// remembering the first DEFAULT USER row as a fallback until a match is found. Example:
        /// for rows DEFAULT USER, bob and alice, Alice picks the alice row and carol picks the
        /// DEFAULT USER row. With neither row present, it returns the placeholder address, false,
        /// 0.5 and 12. A null assignedTo returns an empty string and leaves the refs untouched.
        /// </summary>
        public string getAlarmEmailFROM_GRID(string assignedTo, ref bool sendBool, ref float send1st, ref float sendNext)
        {
            if (assignedTo == null)
            {
                return "";
            }
            int defaultUserIx = -1;
            int k;
            for (k = 0; k < dataGridViewUsers.Rows.Count; ++k)
            {
                string user = dataGridViewUsers.Rows[k].Cells[0].Value.ToString().ToUpper();
                if ((defaultUserIx < 0) && "DEFAULT USER".ToUpper().Equals(user))
                {
                    defaultUserIx = k;
                }
                else if (assignedTo.ToUpper().Equals(user))
                {
                    defaultUserIx = k;
                    break;
                }
            }
            string aty;
            if (defaultUserIx >= 0)
            {
                k = defaultUserIx;
                aty = dataGridViewUsers.Rows[k].Cells[1].Value.ToString();
                // Cells are turned back into text and reparsed, so a stored bool or float
                // round-trips. Any parse failure uses the same defaults as the no-row case.
                if (!bool.TryParse(dataGridViewUsers.Rows[k].Cells[2].Value.ToString(), out sendBool))
                {
                    sendBool = false;
                }
                if (!float.TryParse(dataGridViewUsers.Rows[k].Cells[3].Value.ToString(), out send1st))
                {
                    send1st = 0.5f;
                }
                if (!float.TryParse(dataGridViewUsers.Rows[k].Cells[4].Value.ToString(), out sendNext))
                {
                    sendNext = 12f;
                }
            }
            else
            {
                aty = "youremail@xyz.com";
                sendBool = false;
                send1st = 0.5f;
                sendNext = 12f;
            }
            if (Program._dbug(Program._DBUG_EMLF_GRID))
            {
                MessageBox.Show("getAlarmEmailFROM_GRID(" + assignedTo + ") ix(" + k.ToString() + ") emailAddr(" + aty.ToString() + ")", "_dbug");
            }
            return aty;
        }
        /// <summary>
        /// Convenience overload that discards the send flag and send values.
        /// </summary>
        public string getAlarmEmailFROM_GRID(string assignedTo)
        {
            bool junk = false;
            float send1st = 0.5f;
            float sendNext = 12f;
            return getAlarmEmailFROM_GRID(assignedTo, ref junk, ref send1st, ref sendNext);
        }
        /// <summary>
        /// Convenience overload over the ini lists that discards the send flag and send values.
        /// </summary>
        public string getAlarmEmailFROM_INI(string assignedTo)
        {
            bool junk = false;
            float send1st = 0.5f;
            float sendNext = 12f;
            return getAlarmEmailFROM_INI(assignedTo, ref junk, ref send1st, ref sendNext);
        }
        /// <summary>
        /// Does the same lookup over the padded ini lists instead of the grid, but the match is
        /// case-sensitive and there is no default-user fallback. The first exact match returns its
        /// email and fills the refs. With no match it returns the placeholder address and leaves
        /// the refs at the caller's values.
        /// </summary>
        public string getAlarmEmailFROM_INI(string assignedTo, ref bool sendBool, ref float send1st, ref float sendNext)
        {
            string[] aUserAy = null;
            string[] aEmailAy = null;
            string[] aSendAy = null;
            string[] aSend1stAy = null;
            string[] aSendNextAy = null;
            fillFromIni_ensureAyLens(ref aUserAy, ref aEmailAy, ref aSendAy, ref aSend1stAy, ref aSendNextAy);
            for (int k = 0; k < aUserAy.Length; ++k)
            {
                string user = aUserAy[k];
                if (user.Equals(assignedTo))
                {
                    if (!bool.TryParse(aSendAy[k], out sendBool))
                    {
                        sendBool = false;
                    }
                    if (!float.TryParse(aSend1stAy[k], out send1st))
                    {
                        send1st = 0.5f;
                    }
                    if (!float.TryParse(aSendNextAy[k], out sendNext))
                    {
                        sendNext = 12f;
                    }
                    return aEmailAy[k];
                }
            }
            return "youremail@xyz.com";
        }

        /// <summary>
        /// Fills the visible controls with defaults for the active source without touching the ini;
        /// nothing is stored until Save. The recipient user and password are defaulted only in
        /// modes 1 and 3. The recipient host, port 7101, event mode 2 and FAIL,REJECT keywords are
        /// set in every case.
        /// </summary>
        private void buttonSettingsDefaults_Click(object sender, EventArgs e)
        {
            if (checkBoxZKSource_Checked)
            {
                textBoxZKAddr_Text = "10.11.11.175:81";
                textBoxZKPollFreq_Text = 1000.ToString();
                textBoxZKCommand_Text = "/iaccess/ProcessAccData/?type=all&logid=0&step=100";
            }
            else
            {
                comboBoxLocalReader.SelectedIndex = 1;
                txtBxListenerPort_Text = 85.ToString();
                textBoxListenerPortMELRAVIA_ACM_Text = 1225.ToString();
                chkBxListenIPv6_Checked = false;
                if ((iniFileMX._appMode == 1) || (iniFileMX._appMode == 3))  // is Analytics To Milestone -or- DMP To Milestone -or- ACM-useless
                {
                    txtBxRecipientUser_Text = "admin";
                    txtBxRecipientPass_Text = "apassword";
                }
            }
            txtBxRecipientHost_Text = "127.0.0.1";
            txtBxRecipientPort_Text = 7101.ToString();
            setRadioEventGenMode(2);
            textBoxAlarmKeywords_Text = "FAIL,REJECT";
        }

        /// <summary>
        /// Reloads the controls from the current iniFileMX fields, that is from the last load or
        /// save, discarding unsaved edits. It follows the same source split and mode 1 and 3
        /// credential rule as the defaults handler. On the listener side it also restores the
        /// service, log timestamp and listener address settings.
        /// </summary>
        private void buttonSettingsUndo_Click(object sender, EventArgs e)
        {
            if (checkBoxZKSource_Checked)
            {
                textBoxZKAddr_Text = iniFileMX._zkAddr;
                textBoxZKPollFreq_Text = iniFileMX._zkPollFrq.ToString();
                textBoxZKCommand_Text = iniFileMX._zkCommand;
                textBoxZKUser_Text = iniFileMX._zkLUser;
                textBoxZKPass_Text = iniFileMX._zkLPass;
            }
            else
            {
                txtBxSrvcLogDays.Text = iniFileMX._srvcLogDays.ToString();
                txtBxSrvcStartDelay.Text = iniFileMX._srvcDelay.ToString();
                chckBxRunAsAService.Checked = iniFileMX._srvcInUse;
                comboBoxLocalReader.SelectedIndex = iniFileMX._localRcvWhen;
                comboBxLogTStamp.SelectedIndex = iniFileMX._logTimeStamp;
                textBoxListenerIPBrdg_Text = iniFileMX._lstn_IPBrdg;
                txtBxListenerPort_Text = iniFileMX._localPort.ToString();
                textBoxListenerPortMELRAVIA_ACM_Text = iniFileMX._acListenPort.ToString();
                textBoxListenerAcctDrSys_Text = iniFileMX._lstn_AcctDSys;
                textBoxListenerIPDrSys_Text = iniFileMX._lstn_IPdSys;
                textBoxListenerPortDrSys_Text = iniFileMX._lstn_PortDSys.ToString();
                chkBxListenIPv6_Checked = iniFileMX._localIPv6;
                if ((iniFileMX._appMode == 1) || (iniFileMX._appMode == 3))  // is Analytics To Milestone -or- DMP To Milestone -or- ACM-useless
                {
                    txtBxRecipientUser_Text = iniFileMX._mUser;
                    txtBxRecipientPass_Text = iniFileMX._mPass;
                }
            }
            txtBxRecipientHost_Text = iniFileMX._remoteHost;
            txtBxRecipientPort_Text = iniFileMX._remotePort.ToString();
            setRadioEventGenMode(iniFileMX._remoteMethod);
            textBoxAlarmKeywords_Text = iniFileMX._alarmKeys;
        }

    }
}
