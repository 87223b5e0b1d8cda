/*
 * Links the form's settings and log UI to the bridge's runtime state. FOR_MXLIB.isACM and
 * FOR_MXLIB.isDMP2MILST decide at each access whether a property uses the ACM-page control or the
 * control shared with the analytics page (mxShareAnalyt), so the same property can return
 * different controls as the mode changes. The device-mapping grid is saved to the ini and a
 * schedule file, or loaded back from them. Log lines are timestamped, trimmed to fit the textbox
 * and optionally written to a file. Radio buttons are converted to and from an event-generation
 * mode number, and a Milestone item is picked to attach to alarms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Live;
using MXSHARE;
using SharedFiles;

namespace MXPBridge
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Picks a Milestone item by searching in this order: input events whose name matches
        /// EventNameToTryToFind without regard to case, then servers with a matching name, then the
        /// first server, then the first camera, and finally null. The ref name is replaced with the
        /// item's real name only on a name match. For example, with no item named "Door1" and two
        /// servers configured, the first server comes back and the name stays "AcsCtl".
        /// </summary>
        private Item getAnItemToAssocWithNoPhoneHomeAlarms(string EventNameToTryToFind, ref string itemNameToPlaceInAlarm)
        {
            // This default stays in place whenever the result comes from a fallback rather than
            // from a name match.
            itemNameToPlaceInAlarm = "AcsCtl";
            // Always true here, so the first matching item is returned at once.
            bool exactNameOnly = true;
            List<Item> itemList = Configuration.Instance.GetItemsByKind(Kind.InputEvent);
            for (int x = 0; x < itemList.Count; x++)
            {
                // Both sides are upper-cased, so "door1" matches an input event named "DOOR1".
                if (itemList[x].Name.ToUpper().Equals(EventNameToTryToFind.ToUpper()))
                {
                    if (exactNameOnly)
                    {
                        itemNameToPlaceInAlarm = itemList[x].Name;
                        return itemList[x];
                    }
                }
            }

            // itemList is reused for servers, so the first-server fallback below reads this server
            // list.
            itemList = Configuration.Instance.GetItemsByKind(Kind.Server);
            for (int x = 0; x < itemList.Count; x++)
            {
                if (itemList[x].Name.ToUpper().Equals(EventNameToTryToFind.ToUpper()))
                {
                    if (exactNameOnly)
                    {
                        itemNameToPlaceInAlarm = itemList[x].Name;
                        return itemList[x];
                    }
                }
            }
            {
                // This is reached only when no input event and no server name matched. Any
                // configured server then wins over cameras.
                if (itemList.Count > 0)
                {
                    return itemList[0];   // return first server
                }
            }
            // Cameras are consulted only when no server is configured at all.
            itemList = Configuration.Instance.GetItemsByKind(Kind.Camera);
            {
                if (itemList.Count > 0)
                {
                    return itemList[0];   // return first camera
                }
            }
            // Null means the configuration has no server and no camera. Callers must handle a null
            // item.
            return null;
        }

        /// <summary>
        /// Sets the text of one status-strip item. Color.DodgerBlue works as a "leave unchanged"
        /// marker for either color, so this method can never apply DodgerBlue itself. idx must be a
        /// valid index into statusStripAnalytics.Items.
        /// </summary>
        public void setNonAcmLabel(int idx, string val, Color bColor, Color fColor)
        {
            statusStripAnalytics.Items[idx].Text = val;
            if (bColor != Color.DodgerBlue)
            {
                statusStripAnalytics.Items[idx].BackColor = bColor;
            }

            if (fColor != Color.DodgerBlue)
            {
                statusStripAnalytics.Items[idx].ForeColor = fColor;
            }
        }

        /// <summary>
        /// Handles the device-mapping grid. clear empties its rows first. Tool.COPY saves five grid
        /// columns to the ini as '~'-joined strings and writes the schedule column to the default
        /// schedule file. Tool.INITIALIZE hooks up the update button and refills the grid from
        /// those same ini keys. Nothing happens in ACM mode, or when the analytics-to-Milestone
        /// setting is not positive and app mode is not 3.
        /// </summary>
        private void selections_deviceMappping(bool clear,Tool t)
        {
            // brdg is false here, so both early-exit checks always run, and its use in the
            // INITIALIZE condition never changes the result.
            bool brdg = false;
            if (!brdg)
            {
                if (FOR_MXLIB.isACM(14000))
                {
                    return; // no devices to map in ACM mode
                }
                if (isAnalyticsToMilestone() <= 0 && comboBxAppMode_SelectedIndex != 3)
                {
                    return; // since this is really a MX2ACM then not visible all other modes no selections
                }
            }
            // Records the last stage reached, so the error box shows where an exception was
            // thrown.
            string dbgWhere = "top";
            try
            {
                if (clear)
                {
                    dbgWhere = "in-clear";
                    // Clearing runs before either tool branch, so calling with clear and Tool.COPY
                    // together saves an empty grid.
                    _mxpbListGridDevMap.dataGridViewNames.Rows.Clear();
                }
                if(t== Tool.COPY)
                {
                    dbgWhere = "in-copy";
                    // Columns 1 to 5 go to the keys that INITIALIZE reads back in the same order,
                    // all using the '~' separator that fillListBox is given below.
                    _ini.setStr("devMapCol1", _mxpbListGridDevMap.getListString('~', 1));   // cam guid
                    _ini.setStr("devMapCol2", _mxpbListGridDevMap.getListString('~', 2));   // analy name
                    _ini.setStr("devMapColGuid", _mxpbListGridDevMap.getListString('~', 3));
                    _ini.setStr("devMapColDBMSec", _mxpbListGridDevMap.getListString('~', 4));
                    _ini.setStr("devMapColDBEvent", _mxpbListGridDevMap.getListString('~', 5));
                    // Writes grid column 8 with column 3 (the GUID) to the default schedule file,
                    // joined by _guidSeparator. The file is overwritten.
                    saveColumnToFile(8, 3, _this._ini.INI_SCHEDULE_DEFAULT_NAME);
                }
                else if(t== Tool.INITIALIZE)
                {
                    dbgWhere = "in-initialize-a";
                    if (isAnalyticsToMilestone() > 0 || comboBxAppMode_SelectedIndex == 3)
                    {
                        // Each INITIALIZE call adds this handler again, and C# events keep
                        // duplicate subscriptions, so a second call makes one click run the
                        // handler twice.
                        _mxpbListGridDevMap.buttonDevUpdt.Click += mxpbListGridDevMap_buttonDeviceUpdt_Click;
                    }
                    dbgWhere = "in-initialize-b";
                    if (isAnalyticsToMilestone() > 0 || brdg || comboBxAppMode_SelectedIndex == 3)
                    {
                        // Each column header is followed by the ini string saved by COPY for it.
                        // The debounce and event-number columns also get the default values "0.0"
                        // and "0".
                        _mxpbListGridDevMap.fillListBox("Status", _CAMMAP_INI_STR, _CAMMAP_INI, "Milestone Camera", _ini.getStr("devMapCol1"), "Analytics Device Name", _ini.getStr("devMapCol2"), "Milestone GUID", _ini.getStr("devMapColGuid"), "Incoming Debounce Period (Seconds)", _ini.getStr("devMapColDBMSec"), "0.0", "Triggering Event Number", _ini.getStr("devMapColDBEvent"), "0", '~', "110100");
                    }
                    _mxpbListGridDevMap.updateActiveSchedule(-1);    // to get the Delete_schedule enum in colect
                }
            }
            catch (Exception ex)
            {
                // Errors are reported, not rethrown, so the caller continues after a failed load
                // or save.
                MessageBox.Show("sDevMap(" + dbgWhere + "): " + ex.Message, "Error");
            }
        }

        /// <summary>
        /// Writes numDefualtRowsToAdd identical lines to outFilename, overwriting the file. Each
        /// line is seven blocks of 48 'Y' characters, separated by '~', followed by _guidSeparator
        /// and _defualtGuid. A count of zero produces an empty file. A negative count makes the
        /// array allocation throw.
        /// </summary>
        public void saveDefualtScheduleFile(int numDefualtRowsToAdd, string outFilename)
        {
            string[] dayRows = new string[numDefualtRowsToAdd];
            for (int i = 0; i < numDefualtRowsToAdd; i++)
            {
                dayRows[i] = "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~" +
                             "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~" +
                             "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~" +
                             "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~" +
                             "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~" +
                             "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY~" +
                             "YYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYYY" +
                             _guidSeparator + _defualtGuid;
            }

            File.WriteAllLines(outFilename, dayRows);
        }

        /// <summary>
        /// Takes one column string per grid row from the device-map grid and writes them out one
        /// per line, replacing any existing file.
        /// </summary>
        public void saveColumnToFile(int colNum,int guidColNum, string outFilename)
        {
            string[] ay = _mxpbListGridDevMap.getListStringAy(colNum, guidColNum, _guidSeparator.ToString());

            File.WriteAllLines(outFilename, ay);
        }

        /// <summary>
        /// An ini app mode of 5 overrides the combo box. Any other ini value defers to the current
        /// combo selection, which is -1 when nothing is selected.
        /// </summary>
        public int getTrueAppMode()
        {
            if (iniFileMX._appMode == 5)
            {
                return 5;
            }
            return comboBxAppMode_SelectedIndex;
        }

        /// <summary>
        /// Converts the effective app mode into a short code. Modes 0 and 1 also split on
        /// FOR_MXLIB.isDMP. Mode 2, an unselected combo (-1) and any other value give "UNKNWN".
        /// </summary>
        public string mode()
        {
            switch (getTrueAppMode())
            {
                case 5:
                    return "ALARMREM";
                case 0:
                    if (FOR_MXLIB.isDMP()) return "SC2D"; else return "SC2I";
                case 1:
                    if (FOR_MXLIB.isDMP()) return "D2M"; else return "I2M";
                case 3:
                    return "B2M";
                case 4:
                    return "ZK";
                default:
                    return "UNKNWN";
            }
        }

        /// <summary>
        /// The DMP-to-Milestone test runs before the ACM test, so it wins when both are true. The
        /// SC checkbox is the default.
        /// </summary>
        public CheckBox chkBxListenIPv6
        {
            get
            {
                if(FOR_MXLIB.isDMP2MILST()) return checkBoxListenIPv6DrSys;
                if(FOR_MXLIB.isACM(40003))return checkBoxListenIPv6ACM;
                return checkBoxListenIPv6SC;
            }
        }
        /// <summary>
        /// In ACM mode this getter has side effects. It parses the ACM box, passing 85 to strToInt,
        /// and sets three static ports to consecutive numbers. A box that parses to 9000 gives
        /// _portA2MX "9000", _portMX2A "9001" and _portSRVCS "9002". The parsed value is then
        /// written back into the box.
        /// </summary>
        public TextBox txtBxListenerPort
        {
            get
            {
                if (FOR_MXLIB.isDMP2MILST()) return textBoxListenerPortBrdg;
                if (FOR_MXLIB.isACM(40004))
                {
                    // make sure portA2MX is set in memory textBoxListenerPortSC_ACM
                    int pACM = SharedFiles.myTools.strToInt(textBoxListenerPortSC_ACM.Text, 85);
                    FormMain._portA2MX = pACM.ToString();
                    int pMX = pACM + 1;
                    FormMain._portMX2A = pMX.ToString();
                    FormMain._portSRVCS = (pACM + 2).ToString();
                    // Puts the parsed number back as the box text, so the box and _portA2MX hold
                    // the same string.
                    textBoxListenerPortSC_ACM.Text = FormMain._portA2MX;
                    return textBoxListenerPortSC_ACM;
                }
                return textBoxListenerPortSC;
            }
        }
        public string txtBxListenerPort_Text
        {
            get
            {
                return txtBxListenerPort.Text;
            }
            set
            {
                txtBxListenerPort.Text = value;
            }
        }
        // side effect - sets FormMain._portA2MX, _portMX2A, _portSRVCS, returns A2MX port
        private static string set_portL_portR_portS_ReturnPortL(string txtBxListenerPortText)
        {
            int p = SharedFiles.myTools.strToInt(txtBxListenerPortText, 85);
            FormMain._portA2MX = p.ToString();
            int p2 = p + 1;
            FormMain._portMX2A = p2.ToString();
            FormMain._portSRVCS = (p + 2).ToString();
            return FormMain._portA2MX;
        }
        public bool txtBxListenerPort_Enabled
        {
            get
            {
                return txtBxListenerPort.Enabled;
            }
            set
            {
                txtBxListenerPort.Enabled = value;
            }
        }
        /// <summary>
        /// Assigning the text to itself runs the txtBxListenerPort getter, so in ACM mode the
        /// static ports are recomputed from the box before _portA2MX is returned. Outside ACM mode
        /// the assignment leaves the statics as they were.
        /// </summary>
        public string portL
        {
            get
            {
                txtBxListenerPort_Text = txtBxListenerPort_Text;
                return _portA2MX;
            }
        }
        /// <summary>
        /// Refreshes the statics the same way as portL, then returns the second of the three
        /// consecutive ports.
        /// </summary>
        public string portR
        {
            get
            {
                txtBxListenerPort_Text = txtBxListenerPort_Text;
                return _portMX2A;
            }
        }
        /// <summary>
        /// Returns the third consecutive port after the same refresh. When no value has been set
        /// yet, it falls back to "87".
        /// </summary>
        public string portS
        {
            get
            {
                txtBxListenerPort_Text = txtBxListenerPort_Text;
                if (_portSRVCS == null || _portSRVCS.Length < 1)
                {
                    _portSRVCS = "87";
                }
                return _portSRVCS;
            }
        }

        /// <summary>
        /// The recipient host, port, user and password each choose the ACM box when isACM is true
        /// and the general box otherwise. That choice is made again on every access.
        /// </summary>
        public TextBox txtBxRecipientHost
        {
            get
            {
                if (FOR_MXLIB.isACM(40005))
                {
                    return textBoxRecipientHostACM;
                }
                return textBoxRecipientHost;
            }
        }
        public string txtBxRecipientHost_Text
        {
            get
            {
                return txtBxRecipientHost.Text;
            }
            set
            {
                txtBxRecipientHost.Text = value;
            }
        }
        public TextBox txtBxRecipientPort
        {
            get
            {
                if (FOR_MXLIB.isACM(40006))
                {
                    return textBoxRecipientPortACM;
                }
                return textBoxRecipientPort;
            }
        }
        public string txtBxRecipientPort_Text
        {
            get
            {
                return txtBxRecipientPort.Text;
            }
            set
            {
                txtBxRecipientPort.Text = value;
            }
        }
        public TextBox txtBxRecipientUser
        {
            get
            {
                if (FOR_MXLIB.isACM(40007))
                {
                    return textBoxRecipientUserACM;
                }
                return textBoxRecipientUser;
            }
        }
        public string txtBxRecipientUser_Text
        {
            get
            {
                return txtBxRecipientUser.Text;
            }
            set
            {
                txtBxRecipientUser.Text = value;
            }
        }
        public TextBox txtBxRecipientPass
        {
            get
            {
                if (FOR_MXLIB.isACM(40008))
                {
                    return textBoxRecipientPassACM;
                }
                return textBoxRecipientPass;
            }
        }
        /// <summary>
        /// This getter, the log-days getter and the run-as-service getter all use the same isACM
        /// check as the password box. Outside ACM they return controls owned by mxShareAnalyt.
        /// </summary>
        public TextBox txtBxSrvcStartDelay    // these two point to same box as AnalytBroker see Constructor
        {
            get
            {
                if (FOR_MXLIB.isACM(40008))
                {
                    return textBoxSrvcStartDelay;
                }
                return mxShareAnalyt.textBoxSrvcStartDelay;
            }
        }
        public TextBox txtBxSrvcLogDays   // these two point to same box as AnalytBroker
        {
            get
            {
                if (FOR_MXLIB.isACM(40008))
                {
                    return textBoxSrvcLogDays;
                }
                return mxShareAnalyt.textBoxSrvcLogDays;
            }
        }
        public CheckBox chckBxRunAsAService
        {
            get
            {
                if (FOR_MXLIB.isACM(40008))
                {
                    return checkBoxRunAsAService;
                }
                return mxShareAnalyt.checkBoxRunAsAService;
            }
        }
        public string txtBxRecipientPass_Text
        {
            get
            {
                return txtBxRecipientPass.Text;
            }
            set
            {
                txtBxRecipientPass.Text = value;
            }
        }
        public bool txtBxRecipientPass_Enabled
        {
            get
            {
                return txtBxRecipientPass.Enabled;
            }
            set
            {
                txtBxRecipientPass.Enabled = value;
            }
        }

        public string comboBoxDMP_commands_Text
        {
            get
            {
                return comboBoxDMP_commands.Text;
            }
            set
            {
                comboBoxDMP_commands.Text = value;
            }
        }
        public string textBoxListenerIPDrSys_Text
        {
            get
            {
                return textBoxListenerIPDrSys.Text;
            }
            set
            {
                textBoxListenerIPDrSys.Text = value;
            }
        }
        public string textBoxListenerPortDrSys_Text
        {
            get
            {
                return textBoxListenerPortDrSys.Text;
            }
            set
            {
                textBoxListenerPortDrSys.Text = value;
            }
        }

        public string textBoxListenerIPBrdg_Text
        {
            get
            {
                return textBoxListenerIPBrdg.Text;
            }
            set
            {
                textBoxListenerIPBrdg.Text = value;
            }
        }


        public string textBoxListenerAcctDrSys_Text
        {
            get
            {
                return textBoxListenerAcctDrSys.Text;
            }
            set
            {
                textBoxListenerAcctDrSys.Text = value;
            }
        }
        public string textBoxAlarmKeywords_Text
        {
            get
            {
                return textBoxAlarmKeywords.Text;
            }
            set
            {
                textBoxAlarmKeywords.Text = value;
            }
        }
        public string textBoxEmailUser_Text
        {
            get
            {
                return textBoxEmailUser.Text;
            }
            set
            {
                textBoxEmailUser.Text = value;
            }
        }
        public string textBoxEmailSubject_Text
        {
            get
            {
                return textBoxEmailSubject.Text;
            }
            set
            {
                textBoxEmailSubject.Text = value;
            }
        }
        public string textBoxEmailPass_Text
        {
            get
            {
                return textBoxEmailPass.Text;
            }
            set
            {
                textBoxEmailPass.Text = value;
            }
        }
        public string textBoxEmailFrom_Text
        {
            get
            {
                return textBoxEmailFrom.Text;
            }
            set
            {
                textBoxEmailFrom.Text = value;
            }
        }
        public string textBoxEmailPort_Text
        {
            get
            {
                return textBoxEmailPort.Text;
            }
            set
            {
                textBoxEmailPort.Text = value;
            }
        }
        public string textBoxEmailSrvr_Text
        {
            get
            {
                return textBoxEmailSrvr.Text;
            }
            set
            {
                textBoxEmailSrvr.Text = value;
            }
        }

        /// <summary>
        /// The getter and setter each check isACM separately, so a value written while one mode is
        /// active is stored in that mode's box.
        /// </summary>
        public string textBoxLogMaxBytes_Text         // points to one intance of text box
        {
            get
            {
                if (FOR_MXLIB.isACM(40013))
                {
                    return textBoxLogMaxBytes.Text;
                }
                return mxShareAnalyt.textBoxLogMaxBytes.Text;
            }
            set
            {
                if (FOR_MXLIB.isACM(40013))
                {
                    textBoxLogMaxBytes.Text = value;
                }
                else
                {
                    mxShareAnalyt.textBoxLogMaxBytes.Text = value;
                }
            }
        }

        public string textBoxACM_specs_Text
        {
            get
            {
                return textBoxACM_specs.Text;
            }
            set
            {
                textBoxACM_specs.Text = value;
            }
        }

        public string textBoxSystemNameSmartCli_Text
        {
            get
            {
                return textBoxSystemNameSmartCli.Text;
            }
            set
            {
                textBoxSystemNameSmartCli.Text = value;
            }
        }

        public string textBoxListenerPortMELRAVIA_ACM_Text
        {
            get
            {
                return textBoxListenerPortMELRAVIA_ACM.Text;
            }
            set
            {
                textBoxListenerPortMELRAVIA_ACM.Text = value;
            }
        }

        public string textBoxExpectedAddr_ACM_Text
        {
            get
            {
                return textBoxExpectedAddr_ACM.Text;
            }
            set
            {
                textBoxExpectedAddr_ACM.Text = value;
            }
        }

        public string textBoxUserDeepLink_Text
        {
            get
            {
                return textBoxUserDeepLink.Text;
            }
            set
            {
                textBoxUserDeepLink.Text = value;
            }
        }

        public string textBoxImagePathACM_Text
        {
            get
            {
                return textBoxImagePathACM.Text;
            }
            set
            {
                textBoxImagePathACM.Text = value;
            }
        }
        public string textBoxUpdtDoorsFreq_Text
        {
            get
            {
                return textBoxUpdtDoorsFreq.Text;
            }
            set
            {
                textBoxUpdtDoorsFreq.Text = value;
            }
        }
        public bool chkBxUpdtDoorStatAfterAdmit_Checked
        {
            get
            {
                return checkBoxUpdtDoorStatAfterAdmit.Checked;
            }
            set
            {
                checkBoxUpdtDoorStatAfterAdmit.Checked = value;
            }
        }
        public bool chkBxUpdtDoorStatNonPureAccess_Checked
        {
            get
            {
                return checkBoxUpdtDoorStatNonPureAccess.Checked;
            }
            set
            {
                checkBoxUpdtDoorStatNonPureAccess.Checked = value;
            }
        }

        public string textBoxDeviceToAdd_Text
        {
            get
            {
                return textBoxDeviceToAdd.Text;
            }
            set
            {
                textBoxDeviceToAdd.Text = value;
            }
        }

        public string textBoxMXPBHost_Text
        {
            get
            {
                return textBoxMXPBHost.Text;
            }
            set
            {
                textBoxMXPBHost.Text = value;
            }
        }
        public string textBoxMXPBPort_Text
        {
            get
            {
                return textBoxMXPBPort.Text;
            }
            set
            {
                textBoxMXPBPort.Text = value;
            }
        }

        public string _textBoxEventName_Text
        {
            get
            {
                return _textBoxEventName.Text;
            }
            set
            {
                _textBoxEventName.Text = value;
            }
        }
        public string _textBoxEventType_Text
        {
            get
            {
                return _textBoxEventType.Text;
            }
            set
            {
                _textBoxEventType.Text = value;
            }
        }
        public string _textBoxMessage_Text
        {
            get
            {
                return _textBoxMessage.Text;
            }
            set
            {
                _textBoxMessage.Text = value;
            }
        }

        public string textBoxZKPass_Text
        {
            get
            {
                return textBoxZKPass.Text;
            }
            set
            {
                textBoxZKPass.Text = value;
            }
        }
        public string textBoxZKUser_Text
        {
            get
            {
                return textBoxZKUser.Text;
            }
            set
            {
                textBoxZKUser.Text = value;
            }
        }
        public string textBoxZKAddr_Text
        {
            get
            {
                return textBoxZKAddr.Text;
            }
            set
            {
                textBoxZKAddr.Text = value;
            }
        }
        public string textBoxZKPollFreq_Text
        {
            get
            {
                return textBoxZKPollFreq.Text;
            }
            set
            {
                textBoxZKPollFreq.Text = value;
            }
        }
        public string textBoxZKCommand_Text
        {
            get
            {
                return textBoxZKCommand.Text;
            }
            set
            {
                textBoxZKCommand.Text = value;
            }
        }
        public bool textBoxZKCommand_Enabled
        {
            get
            {
                return textBoxZKCommand.Enabled;
            }
            set
            {
                textBoxZKCommand.Enabled = value;
            }
        }
        public bool chkBxDebug_Checked
        {
            get
            {
                return chkBxDebug.Checked;
            }
            set
            {
                chkBxDebug.Checked = value;
            }
        }
        public string textBoxLog_Text
        {
            get
            {
                return textBoxLog.Text;
            }
            set
            {
                textBoxLog.Text = value;
            }
        }
        public bool checkBoxPCLogB_Checked
        {
            get
            {
                return checkBoxPCLogB.Checked;
            }
            set
            {
                checkBoxPCLogB.Checked = value;
            }
        }
        public bool checkBoxPCLogC_Checked
        {
            get
            {
                return checkBoxPCLogC.Checked;
            }
            set
            {
                checkBoxPCLogC.Checked = value;
            }
        }
        public bool checkBoxPCLogE_Checked
        {
            get
            {
                return checkBoxPCLogE.Checked;
            }
            set
            {
                checkBoxPCLogE.Checked = value;
            }
        }
        public bool checkBoxPCLogN_Checked
        {
            get
            {
                return checkBoxPCLogN.Checked;
            }
            set
            {
                checkBoxPCLogN.Checked = value;
            }
        }
        public bool radioButtonGenAlarm_Checked
        {
            get
            {
                return radioButtonGenAlarm.Checked;
            }
            set
            {
                radioButtonGenAlarm.Checked = value;
            }
        }
        public bool radioButtonGenEvent_Checked
        {
            get
            {
                return radioButtonGenEvent.Checked;
            }
            set
            {
                radioButtonGenEvent.Checked = value;
            }
        }

        public bool radioButtonGenSmart_Checked
        {
            get
            {
                return radioButtonGenSmart.Checked;
            }
            set
            {
                radioButtonGenSmart.Checked = value;
            }
        }

        public bool checkBoxMatrixOnAlarm_Checked
        {
            get
            {
                return checkBoxMatrixOnAlarm.Checked;
            }
            set
            {
                checkBoxMatrixOnAlarm.Checked = value;
            }
        }
        /// <summary>
        /// Reading this property also copies the state into _checkBoxReqUsersQuick_Checked. The
        /// setter does not update that field, so the copy is refreshed only by a read.
        /// </summary>
        public bool checkBoxReqUsersQuick_Checked
        {
            get
            {
                _checkBoxReqUsersQuick_Checked = checkBoxReqUsersQuick.Checked;  // definitively shared with analytics
                return checkBoxReqUsersQuick.Checked;
            }
            set
            {
                checkBoxReqUsersQuick.Checked = value;
            }
        }
        public bool checkBoxUserCtrlOnAlarm_Checked
        {
            get
            {
                return checkBoxUserCtrlOnAlarm.Checked;
            }
            set
            {
                checkBoxUserCtrlOnAlarm.Checked = value;
            }
        }
        public bool checkBoxUserCtrlOnEvent_Checked
        {
            get
            {
                return checkBoxUserCtrlOnEvent.Checked;
            }
            set
            {
                checkBoxUserCtrlOnEvent.Checked = value;
            }
        }
        public bool checkBoxMatrixOnEvent_Checked
        {
            get
            {
                return checkBoxMatrixOnEvent.Checked;
            }
            set
            {
                checkBoxMatrixOnEvent.Checked = value;
            }
        }
        public bool checkBoxBasicAuthentication_Checked
        {
            get
            {
                return checkBoxBasicAuthentication.Checked;
            }
            set
            {
                checkBoxBasicAuthentication.Checked = value;
            }
        }
        public bool checkBoxAlwaysEvent_Checked
        {
            get
            {
                return checkBoxAlwaysEvent.Checked;
            }
            set
            {
                checkBoxAlwaysEvent.Checked = value;
            }
        }
        public bool checkBoxZKSource_Checked
        {
            get
            {
                return checkBoxZKSource.Checked;
            }
            set
            {
                checkBoxZKSource.Checked = value;
            }
        }
        public bool chkBxDMRefreshOnStart_Checked
        {
            get
            {
                return checkBoxDMRefreshOnStart.Checked;
            }
            set
            {
                checkBoxDMRefreshOnStart.Checked = value;
            }
        }
        public bool chkBxMatchByCamGuid_Checked
        {
            get
            {
                return checkBoxMatchByCamGuid.Checked;
            }
            set
            {
                checkBoxMatchByCamGuid.Checked = value;
            }
        }
        public bool chkBxClearCustomDevNames_Checked
        {
            get
            {
                return checkBoxClearCustomDevNames.Checked;
            }
            set
            {
                checkBoxClearCustomDevNames.Checked = value;
            }
        }
        public int comboBxListenAnalyMode_SelectedIdx
        {
            get
            {
                return comboBoxListenAnalyMode.SelectedIndex;
            }
            set
            {
                comboBoxListenAnalyMode.SelectedIndex = value;
            }
        }
        /// <summary>
        /// Goes through chkBxListenIPv6, so it reads or writes whichever of the three IPv6
        /// checkboxes the current mode selects.
        /// </summary>
        public bool chkBxListenIPv6_Checked
        {
            get
            {
                return chkBxListenIPv6.Checked;
            }
            set
            {
                chkBxListenIPv6.Checked = value;
            }
        }
        /// <summary>
        /// Reads through comboBxAppMode, so the index comes from the ACM combo or the shared
        /// analytics combo, depending on isACM at the moment of the call.
        /// </summary>
        public int comboBxAppMode_SelectedIndex
        {
            get
            {
                return comboBxAppMode.SelectedIndex;
            }
            set
            {
                comboBxAppMode.SelectedIndex = value;
            }
        }

        public int comboBxLogCtrl_SelectedIndex
        {
            get
            {
                return comboBxLogCtrl.SelectedIndex;
            }
            set
            {
                comboBxLogCtrl.SelectedIndex = value;
            }
        }

        public Button buttnSettingsDefaults
        {
            get
            {
                if(FOR_MXLIB.isACM(40009))
                {
                    return buttonSettingsDefaultsAcm;
                }
                return buttonSettingsDefaults;
            }
        }
        public Button buttnSettingsSave
        {
            get
            {
                if(FOR_MXLIB.isACM(40010))
                {
                    return buttonSettingsSaveAcm;
                }
                return buttonSettingsSave;
            }
        }
        public Button buttnSettingsUndo
        {
            get
            {
                if(FOR_MXLIB.isACM(40011))
                {
                    return buttonSettingsUndoAcm;
                }
                return buttonSettingsUndo;
            }
        }
        /// <summary>
        /// The ACM combo is used in ACM mode. Otherwise the combo on the shared analytics panel is
        /// used, which getTrueAppMode and mode depend on.
        /// </summary>
        public ComboBox comboBxAppMode
        {
            get
            {
                if(FOR_MXLIB.isACM(40012))
                {
                    return comboBoxAppModeAcm;
                }
                return mxShareAnalyt.comboBoxAppMode;
            }
        }

        /// <summary>
        /// The auto-start, timestamp, log-control, hide-minimized and debug properties each choose
        /// the ACM control or the shared or general one by the same per-call isACM test.
        /// </summary>
        public CheckBox chkBxAutoStart
        {
            get
            {
                if(FOR_MXLIB.isACM(40013))
                {
                    return checkBoxAutoStartAcm;
                }
                return mxShareAnalyt.checkBoxAutoStart;
            }
        }
        public ComboBox comboBxLogTStamp
        {
            get
            {
                if (FOR_MXLIB.isACM(40014))
                {
                    return comboBoxLogTStampAcm;
                }
                return mxShareAnalyt.comboBoxLogTStamp;
            }
        } 
        public ComboBox comboBxLogCtrl
        {
            get
            {
                if (FOR_MXLIB.isACM(40015))
                {
                    return comboBoxLogCtrlAcm;
                }
                return mxShareAnalyt.comboBoxLogCtrl;
            }
        }   // created from Analytics Main app parts
        public CheckBox chkBxHideMinimized
        {
            get
            {
                if (FOR_MXLIB.isACM(40016))
                {
                    return checkBoxHideMinimizedAcm;
                }
                return mxShareAnalyt.checkBoxHideMinimized;
            }
        }
        public CheckBox chkBxDebug
        {
            get
            {
                if (FOR_MXLIB.isACM(40017))
                {
                    return checkBoxDebugAcm;
                }
                return checkBoxDebug;
            }
        }
        /// <summary>
        /// Packs the four log checkboxes into an 8-character Y/N string at positions 0, 1, 3 and 7
        /// (B, C, E and N). Positions 2, 4, 5 and 6 are always written as 'N' and ignored on set.
        /// With only B and E checked, the result is "YNNYNNNN". The setter needs at least 8
        /// characters, or Substring throws.
        /// </summary>
        public string checkBoxPCLogsYN
        {
            get
            {
                return (checkBoxPCLogB_Checked ? "Y" : "N") + (checkBoxPCLogC_Checked ? "Y" : "N") + "N" +
                    (checkBoxPCLogE_Checked ? "Y" : "N") + "NNN" + (checkBoxPCLogN_Checked ? "Y" : "N");
            }
            set
            {
                string val = value;
                checkBoxPCLogB_Checked = val.Substring(0,1).Equals("Y");
                checkBoxPCLogC_Checked = val.Substring(1, 1).Equals("Y");
                checkBoxPCLogE_Checked = val.Substring(3, 1).Equals("Y");
                checkBoxPCLogN_Checked = val.Substring(7, 1).Equals("Y");
            }
        }

        /// <summary>
        /// Builds a new list of command-line usage lines on every call, so callers may change it
        /// without affecting later calls.
        /// </summary>
        public static ArrayList fillHelpAy()
        {
            return new ArrayList
            {
                "MELRAVIA_IM-ACX.exe /OPTIONS LocalServerPort MilestoneHostIPAddress MilestoneHostPort",
                "/A Alarm Reminders mode.",
                "/M3 shows all messages. /M0 shows least messages.",
                "/i:optionalIniName - if no path then current directory.",
                "/L:optionalLicenseFile - do not specify path.",
                "LocalServerPort = the local server's listening port",
                "MilestoneHostIPAddress = recipientIP_Name",
                "MilestoneHostPort = recipientIP_Port"
            };
        }

        /// <summary>
        /// Appends one line to the log textbox. A leading tilde is removed and forces no timestamp.
        /// Otherwise the timestamp combo chooses the prefix: 0 gives none, 1 gives date and time, 3
        /// gives the date only, and any other value, including -1, gives the time only. If the text
        /// would come within 50 characters of MaxLength, the oldest 20% of the text (when MaxLength
        /// is over 14000) or 40% is dropped first. The line may also go to the log file, and then
        /// the box scrolls according to _textbxScrollMode.
        /// </summary>
        public void addToTextBoxLog(string message)
        {
            DateTime theDate = System.DateTime.Now;
            const int addlCharsForMaxLengthThatWillNotBeTruncated = 50;
            string outsidestr;
            // This is a local copy, so the tilde override changes only this message and not the
            // combo selection.
            int lclSelIdx = comboBxLogTStamp.SelectedIndex;
            // The length check guards Substring, so an empty message is logged with the normal
            // prefix.
            if (message.Length > 0 && message.Substring(0,1) == MXSHARE.FOR_ACM._TILDE_STR)
            {
                lclSelIdx = 0;
                message = message.Substring(1);
            }
            switch (lclSelIdx)
            {
                case 1:
                    outsidestr = theDate.ToString("MM/dd/yy") + " " + theDate.ToString("HH:mm:ss") + ": ";
                    break;
                case 0:
                    outsidestr = "";
                    break;
                case 3:
                    outsidestr = theDate.ToString("MM/dd/yy") + ": ";
                    break;
                default:
                    outsidestr = theDate.ToString("HH:mm:ss") + ": ";
                    break;
            }
            // took some time to get it right have it truncate always before hitting max len or it thinks the memory is gone
            int upToMaxLenHitsAt4000ForSolidSetting = (textBoxLog_Text.Length + message.Length + addlCharsForMaxLengthThatWillNotBeTruncated);
            // Larger boxes lose a smaller share of their text. For example, with MaxLength 32767,
            // 32000 characters already shown and an 800-character message, 32850 is over the
            // limit, so text from index 6400 onward is kept.
            bool textMemoryMinLimit_16384 = textBoxLog.MaxLength > 14000;
            if (upToMaxLenHitsAt4000ForSolidSetting > textBoxLog.MaxLength)
            {
                // A single trim does not promise room for a very long message, because the cut
                // depends on the existing text and not on the message length.
                textBoxLog_Text = textBoxLog_Text.Substring((int)(textBoxLog_Text.Length*(textMemoryMinLimit_16384 ? 0.2F : 0.4F)));
            }
            textBoxLog_Text += outsidestr + message;
            if (checkBoxLogToFile.Checked)
            {
                // The lock makes file appends from concurrent callers run one after another, each
                // line written whole.
                lock (_LockTextBoxLogFile)
                {
                    // The same prefix and message shown in the box go to the file, along with the
                    // log-day settings from iniFileMX.
                    MXPBridgeSrvc.RemoveOldLogFiles.AppTechLOGFILE(false, null, outsidestr + message, "MELRAVIA_IM-ACX", iniFileMX._srvrLogDaysReady, Program._thisBaseDir, Program._logFileNameOnly, iniFileMX._srvcLogDays);
                }
            }
            // Mode 0 moves the caret to the end and scrolls to it. Modes 1 and 2 only set
            // AutoScrollOffset. Any other value leaves the scroll position alone.
            switch (_textbxScrollMode)
            {
                case 0:
                    // this scrolls to the bottom of the textbox
                    textBoxLog.Select(textBoxLog_Text.Length, 0);
                    textBoxLog.ScrollToCaret();
                    break;
                case 1:
                    // this autoscrolls the textbox to the bottom
                    textBoxLog.AutoScrollOffset =
                       new Point(textBoxLog.Location.X, textBoxLog.Location.Y + textBoxLog.Height);
                    break;
                case 2:
                    textBoxLog.AutoScrollOffset =
                       new Point(textBoxLog.Location.X, textBoxLog.Location.Y + textBoxLog_Text.Length);
                    break;
            }
            // Forces an immediate repaint, so the new line appears even while the caller keeps the
            // UI thread busy.
            this.textBoxLog.Refresh();
        }


        /// <summary>
        /// Saves the geometry in _X, _Y, _W and _H before applying it, so the last requested bounds
        /// stay in those fields.
        /// </summary>
        public void sizeAndPositionApp(int width, int height, int x, int y)
        {
            _X = x;
            _Y = y;
            _W = width;
            _H = height;
            Size size = new Size(width, height);
            Point point = new Point(x, y);
            this.Size = size;
            this.Location = point;
        }   // sizeAndPositionApp


        /// <summary>
        /// Uses the ini app mode, not the combo, so an unsaved combo change does not affect the
        /// result.
        /// </summary>
        private int getRadioEventGenMode()
        {
            return getRadioEventGenMode(iniFileMX._appMode);
        }
        /// <summary>
        /// App mode 0 always gives 3, whatever the radios show. Otherwise Alarm gives 0, Event
        /// gives 1, and Smart or no selection gives 2.
        /// </summary>
        private int getRadioEventGenMode(int appMode)
        {
            // event mode not done in this mode for now so we just have to set it as follows
            if (appMode == 0)
            {
                return 3;
            }
            if (radioButtonGenAlarm_Checked)
            {
                return 0;
            }
            if (radioButtonGenEvent_Checked)
            {
                return 1;
            }
            return 2;
        }
        /// <summary>
        /// Maps a number back to the radios and logs the choice before setting it. 0 selects Alarm,
        /// 1 selects Event, and any other value selects Smart. A value of 3 therefore selects
        /// Smart, which getRadioEventGenMode reads back as 2 in any app mode other than 0.
        /// </summary>
        private void setRadioEventGenMode(int remoteMethod)
        {
            if (remoteMethod == 0)
            {
                _xRelay.UpdateStatLine(_db, "Sets radioButtonGenAlarm_Checked = true; setRadioEventGenMode(" + remoteMethod.ToString() + ")");
                this.radioButtonGenAlarm_Checked = true;
            }
            else
            if (remoteMethod == 1)
            {
                _xRelay.UpdateStatLine(_db, "Sets radioButtonGenEvent_Checked = true; setRadioEventGenMode(" + remoteMethod.ToString() + ")");
                this.radioButtonGenEvent_Checked = true;
            }
            else
            {
                _xRelay.UpdateStatLine(_db, "Sets radioButtonGenSmart_Checked = true; setRadioEventGenMode(" + remoteMethod.ToString() + ")");
                this.radioButtonGenSmart_Checked = true;
            }
        }
    }   // FormMain
}   // MXPBridge
