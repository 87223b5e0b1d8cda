/*
 * Sets up the main form when it loads. It copies saved settings from iniFileMX into the form's
 * controls and builds the XRelay with delegates that call back into this form. It logs into the
 * MIP SDK when the license and app mode allow it, and fills the About panel. The application exits
 * early when Program._appExitEarly is set or the license check fails, and app mode 5 returns
 * before the relay is started. In every other mode the method starts the relay, starts or stops
 * the server according to the auto-start setting, ends the splash thread and marks the form ready.
 * Progress markers stored in MXSHARE.FOR_MXLIB._ernum record which stage was reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;

namespace MXPBridge
{
  public partial class FormMain : Form
  {
    #region userCtrlAlarm
    /// <summary>
    /// Load handler for the main form; the order of its steps matters, because _xRelay is used for
    /// status lines and handed to other classes right after it is created.
    /// </summary>
    public void Form1_Load(object sender, EventArgs e)
    {
      // Keeps the check box state in a field so it can be read later without touching the control.
      _checkBoxAllLockDnTemp_Checked = checkBoxAllLockDnTemp.Checked;

      // With no selection, the stored index is pushed into the combo box; with a selection, that
      // selection becomes the stored index, so the field and the control always end up holding the
      // same value.
      if (comboBoxAllLockDnTemp.SelectedIndex < 0)
      {
        comboBoxAllLockDnTemp.SelectedIndex = _comboBoxAllLockDnTemp_SelecteIdx;
      }
      else
      {
        _comboBoxAllLockDnTemp_SelecteIdx = comboBoxAllLockDnTemp.SelectedIndex;
      }

      // The lock-down combo box is only usable while its matching check box is ticked.
      comboBoxAllLockDnTemp.Enabled = checkBoxAllLockDnTemp.Checked;

      // Copies the design-time items of the test combo box into a string list; the cast requires
      // every item to be a string.
      foreach (Object testTextObj in comboBoxSendUserIDAsTest.Items)
      {
        string testText = (String)testTextObj;
        _comboBoxSendUserIDAsTest_StringList.Add(testText);
      }


      this.Focus();

      // Marks every listening thread slot as available before any server start can claim one.
      for (int x = 0; x < localSrvrTCP._listening_threadAvaiableAy.Length; x++)
      {
        localSrvrTCP._listening_threadAvaiableAy[x] = true;
      }

      // Builds EncodingUtil._EncodeStruList, which must exist before the encoder combo box is
      // filled below.
      EncodingUtil.initEncodeStruList(1);
      // Keeps the green and red arrow images from the design-time picture boxes in fields.
      _ArrowLeftGreen = pictureBoxStatC89.Image;
      _ArrowRightGreen = pictureBoxStatC88.Image;
      _ArrowLeftRed = pictureBoxMelraviaListener.Image;
      _ArrowRightRed = pictureBoxMelraviaRemote.Image;

      // The tests tab is always removed from the visible tabs.
      tabControlMain.TabPages.Remove(tabPageTests);

      toolTip1.SetToolTip(textBoxPhHomeSecondsTillAlarm, @"Frequency checked. (minimum = " + 60 + ")");

      // Both status indicators start in their off state.
      formMain_UpdateStatus(900, "C88_OFF");
      formMain_UpdateStatus(900, "C89_OFF");

      foreach (EncodeStru t in EncodingUtil._EncodeStruList)
      {
        comboBoxEncoder.Items.Add(t);
      }
      // The combo box items come from the same list in the same order, so the stored index selects
      // the matching encoder.
      comboBoxEncoder.SelectedIndex = EncodingUtil._EncodeStruListSelectedIndex;

      // When a resource set is loaded, its icon and menu text replace the design-time ones.
      if(_resources != null)
      {
        this.Icon = (Icon)_resources.GetObject("nIconMELRAVIA.Icon");
        this.restoreToolStripMenuItem.Text = "Restore IM-ACX";
      }


      tabControlMain.TabPages.Remove(tabPageAppCtrlDMP);

      // Setting the text colour to the background colour keeps the label in place but makes its
      // text invisible.
      labelStatWcf.ForeColor = labelStatWcf.BackColor;

      comboBoxTest_ForcedOpen.SelectedIndex = localSrvrTCP._Test_ForcedOpen;

      Program.EventLog_WriteEntry(3, "Form1_Load", @"Before if (Program._appExitEarly[" + Program._appExitEarly + "])");
      // Leaves before the relay is created, so none of the steps below run in this case.
      if (Program._appExitEarly)
      {
        System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", @"ServiceMain() '_appExitEarly'MELRAVIA_IM-ACX.Program.mxService_Main();");
        Application.Exit();
        return;
      }

      Program.EventLog_WriteEntry(4, "Form1_Load", @"Before _xRelay = new XRelay(....)");
      // The relay gets the form twice plus one delegate per callback, so it can report status, ask
      // for server and form state, read the command and login text, read numeric and string
      // values, and send events and alarms through this form's methods.
      _xRelay = new XRelay(this
                      , this
                      , new XRelay.ProcessStatus(
                            delegate(int dbug, string message)
                            {
                              formMain_UpdateStatus(dbug, message);
                            }
                          )
                      , new XRelay.ProcessIsSrvrOn(
                            delegate(string dummy)
                            {
                              return formMain_serverIsLive();
                            }
                          )
                      , new XRelay.ProcessSetServerStatus(
                            delegate(bool stillOn)
                            {
                              formMain_setServerStatus(stillOn);
                            }
                          )
                      , new XRelay.ProcessDoForm(
                            delegate(string dummy)
                            {
                              return formMain_formIsLive();
                            }
                          )
                      , new XRelay.ProcessZkRqst(
                            delegate(string dummy)
                            {
                              return textBoxZKCommand_Text;
                            }
                          )
                      , new XRelay.ProcessZkPaused(
                            delegate(string dummy)
                            {
                              return _zkServerPaused;
                            }
                          )
                      , new XRelay.ProcessZkLoginUP(
                            delegate(string UorP)
                            {
                              // Only the first character counts, case-insensitively: "U" returns
                              // the user name and anything else returns the password, so callers
                              // must pass a non-empty string.
                              switch (UorP.Substring(0, 1).ToUpper())
                              {
                                case "U":
                                  return iniFileMX._zkLUser;
                                default:
                                  return iniFileMX._zkLPass;
                              }
                            }
                          )
                      , new XRelay.ProcessGetInt(
                            delegate(int intID)
                            {
                              return formMain_getInt(intID);
                            }
                          )
                      
                      , new XRelay.ProcessSendEventMip(
                            delegate(string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp)
                            {
                              return event_SendToEventSrvr(keywordWithTrailingNumber, eventType, message, eventName, timestamp);
                            }
                          )
                      , new XRelay.ProcessSendAlarmMip(
                            delegate(string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp)
                            {
                              return alarm_SendToEventSrvr(keywordWithTrailingNumber, eventType, message, eventName, timestamp);
                            }
                          )

                      , new XRelay.ProcessGetStr(
                            delegate(int strID)
                            {
                              return formMain_getStr(strID);
                            }
                          )
      );
      Program.EventLog_WriteEntry(3, "Form1_Load", @"After _xRelay = new XRelay(....)");

      // MessageBoxCP and the WCF host get the same relay instance; both assignments need the
      // constructor above to have finished.
      MessageBoxCP._XRelay = _xRelay;

      WCFServer.mxWcfSrvrHost._xRelay = _xRelay;

      Program._dmpToMXPBrigeNeedsStarted = MXSHARE.FOR_MXLIB.isDMP2MILST();
      // The box is ticked only when the start location recorded by Program equals 1.
      checkBoxB4.Checked = Program._dmpToMXPBrigeStartedWhere == 1;

      // Measures how many DateTime ticks pass during the sleep and scales the result by ten to
      // estimate ticks per second; if the sleep lasts a tenth of a second, the difference is about
      // 1,000,000 ticks and the result is about 10,000,000.
      DateTime t1 = DateTime.Now;
      Thread.Sleep(slp_100);
      DateTime t2 = DateTime.Now;
      _TICKS_PER_SECOND = (t2.Ticks - t1.Ticks) * 10;

      // In debug mode the shortest allowed resend interval drops to 0.06 minutes, which is 3.6
      // seconds.
      if (chkBxDebug_Checked)
      {
        EmailTimer._SHORTEST_RESEND_MINUTES_ALLOWED = (float).060;
      }



      // Progress marker for the login stage.
      MXSHARE.FOR_MXLIB._ernum = "11000";
      Program.EventLog_WriteEntry(3, "Form1_Load", @"Before mipsdk_login(" + (((Program._licenseKeyGenerated == 0) && (!Program._invalidLicenseKey && (USE_MIP_MOST || USE_MIP_VIEWER))) + ")"));
      // Login is attempted only when no license key was generated, the key is valid, and at least
      // one of the MIP flags is on.
      if ((Program._licenseKeyGenerated == 0) && (!Program._invalidLicenseKey && (USE_MIP_MOST || USE_MIP_VIEWER)))
      {
        Program.EventLog_WriteEntry(3, "Form1_Load", @"Before2 mipsdk_login(" + ((iniFileMX._appMode == 1 || iniFileMX._appMode == 3 || iniFileMX._appMode == 5) && (!Program.USE_MIP_LOGINDIALOG) && (!Program._noMilestone)) + ")");
        // Inside that case, login also requires app mode 1, 3 or 5, no interactive login dialog,
        // and Milestone use not switched off.
        if ((iniFileMX._appMode == 1 || iniFileMX._appMode == 3 || iniFileMX._appMode == 5) && (!Program.USE_MIP_LOGINDIALOG) && (!Program._noMilestone))
        {
          // Connection values default to the ini settings.
          String mLogin_remoteHost = iniFileMX._remoteHost;
          String mLogin_remotePort = iniFileMX._remotePort.ToString();
          String mLogin_user = iniFileMX._mUser;
          String mLogin_pass = iniFileMX._mPass;
          bool mLogin_basicAuth = iniFileMX._basicAuth;

          // When Program holds a usable set of override credentials, every value is taken from
          // there instead; if the override basic-auth text cannot be parsed, TryParse sets
          // mLogin_basicAuth to false instead of keeping the ini value.
          if (Program.x_mLoginValidEnoughToTry)
          {
            mLogin_remoteHost = Program.x_remoteHost;
            mLogin_remotePort = Program.x_remotePort;
            mLogin_user = Program.x_user;
            mLogin_pass = Program.x_pass;
            Boolean.TryParse(Program.x_basicAuth, out mLogin_basicAuth);
          }

          {
            if (!mipsdk_login(mLogin_remoteHost, mLogin_user, mLogin_pass, mLogin_basicAuth, mLogin_remotePort))
            {
              _xRelay.UpdateStatLine(1, @"Milestone login FAILED");
              Program.EventLog_WriteEntry(1, "MELRAVIA_IM-ACXService", "Milestone login FAILED");
            }
            else
            {
              _xRelay.UpdateStatLine(1, @"Milestone login SUCCESSFUL");
              // After a successful login, app mode 1 with an analytics mode other than the port
              // mode also creates the shared msgCommunication instance.
              if (iniFileMX._appMode == 1 && iniFileMX._analyMode != iniFileMX._ANALYMODE_PORT)
              {
                msgCommunication._this = new msgCommunication(chkBxDebug_Checked, true);
              }
            }
          }
        }
        else
        {
          Program.EventLog_WriteEntry(1, @"mipsdk_login()", @"ERROR_Mile2: ((iniFileMX._appMode ==[" + (iniFileMX._appMode == 1 || iniFileMX._appMode == 3) + @"] iniFileMX._APPMODE_ISON2MILE || iniFileMX._appMode ==[" + (iniFileMX._appMode == 5) + @"] iniFileMX._APPMODE_ALARMREM) && (!Program.USE_MIP_LOGINDIALOG)[" + (!Program.USE_MIP_LOGINDIALOG) + @"] && (!Program._noMilestone)[" + (!Program._noMilestone) + @"])");
        }

        // In app mode 5 the alarm viewer is set up and filled whether or not the login succeeded,
        // but only inside the licensed branch.
        if(iniFileMX._appMode == 5)
        {
          AlarmViewer_Init();
          AlarmViewer_Fill(ALARMVIEWER_MAXROWCOUNT);
        }

      }
      else
      {
        Program.EventLog_WriteEntry(1, @"mipsdk_login()", @"ERROR_Mile1: (Program._licenseKeyGenerated == 0[" + (Program._licenseKeyGenerated == 0) + @"] && (!Program._invalidLicenseKey)[" + (!Program._invalidLicenseKey) + @"] && (USE_MIP_MOST[" + USE_MIP_MOST + @"] || USE_MIP_VIEWER[" + USE_MIP_VIEWER + @"]))");
      }
      Program.EventLog_WriteEntry(5, "Form1_Load", @"After mipsdk_login()");

      // The isACM check decides which of the two status strips is shown; exactly one of them ends
      // up visible.
      if (MXSHARE.FOR_MXLIB.isACM(40101))
      {
        flowStatusStripAcm.Visible = true;
        statusStripAnalytics.Visible = false;
      }
      else
      {
        flowStatusStripAcm.Visible = false;
        statusStripAnalytics.Visible = true;
      }


      // Modes 1 and 3, or a true isACM(40001), use the first set of saved window bounds; every
      // other mode uses the second set.
      if (iniFileMX._appMode == 1 || iniFileMX._appMode == 3 || MXSHARE.FOR_MXLIB.isACM(40001))
      {
        sizeAndPositionApp(iniFileMX._i2mSWidth, iniFileMX._i2mSHeight, iniFileMX._i2mLX, iniFileMX._i2mLY);
      }
      else
      {
        sizeAndPositionApp(iniFileMX._s2iSWidth, iniFileMX._s2iSHeight, iniFileMX._s2iLX, iniFileMX._s2iLY);
      }

      // Mode 5 restores the splitter positions and disables the listener, event-generation and
      // auto-start controls, and hides the app mode selector.
      if (iniFileMX._appMode == 5)
      {
        splitContainerAlarmRem1.SplitterDistance = iniFileMX._splitAR1Dist;
        splitContainerAlarmRem2.SplitterDistance = iniFileMX._splitAR2Dist;
        txtBxListenerPort_Enabled = false;
        chkBxListenIPv6.Enabled = false;
        comboBoxLocalReader.Enabled = false;
        radioButtonGenAlarm.Enabled = false;
        radioButtonGenEvent.Enabled = false;
        radioButtonGenSmart.Enabled = false;
        checkBoxAlwaysEvent.Enabled = false;
        checkBoxMatrixOnAlarm.Enabled = false;
        checkBoxMatrixOnEvent.Enabled = false;
        radioButtonGenPassThrw.Enabled = false;
        textBoxAlarmKeywords.Enabled = false;
        chkBxAutoStart.Enabled = false;
        checkBoxRecipientDisconectNotInUse.Enabled = false;
        comboBxAppMode.Visible = false;
      }

      // This value is replaced later by iniFileMX._hideMinimized, so the ini setting wins.
      chkBxHideMinimized.Checked = Properties.Settings.Default.startMinimized;
      nIconMELRAVIA.Visible = false;

      // Licence failure closes the app here; the login branch above was already skipped in this
      // case, since its condition requires a valid, non-generated key.
      if ((Program._licenseKeyGenerated > 0) || Program._invalidLicenseKey)
      {
        Program.EventLog_WriteEntry(1, "Form1_Load", @"line(366) Application.Exit();");
        Application.Exit();
        return;
      }

      // Any log text gathered before the form existed is shown first.
      if (Program._initialLogMessage.Length > 0) textBoxLog_Text += Program._initialLogMessage + Environment.NewLine;

      setLogTextBoxFromSettings();
      // Progress marker for the display setup stage.
      MXSHARE.FOR_MXLIB._ernum = "11010";
      groupBoxConfigDevices.Text += (" : Licensed for " + Program._devicesAllowed + " devices");
      // Starts the MIP item name selector on its second entry.
      comboBoxMipItemName.SelectedIndex = 1;

      // Without the viewer flag, the alarm viewer buttons stay disabled.
      if (!USE_MIP_VIEWER)
      {
        buttonInprogress.Enabled = false;
        buttonCompleted.Enabled = false;
        buttonAVRefresh.Enabled = false;

      }

      MXSHARE.FOR_MXLIB._ernum = "11020";

      // Stays true unless an address text is supplied, in which case the default About text below
      // is not written.
      bool needEmptyAboutMsg = true;
      // A negative top pad leaves the panel at its designer height.
      if (_About.imageLogo1_TopPad() >= 0)
      {
        Size panelAboutLogo1Size = panelAboutLogo1.Size;
        panelAboutLogo1Size.Height = _About.imageLogo1_TopPad();
        panelAboutLogo1.Size = panelAboutLogo1Size;
      }


      #region About
      // A logo file is looked up in the current directory; any load failure is swallowed and
      // leaves img null, which falls through to the built-in image branch.
      if (_About.imageLogo1_FileName() != null)
      {
        Image img = null;
        try
        {
          String imgPath = System.IO.Directory.GetCurrentDirectory() + "\\" + _About.imageLogo1_FileName();
          img = Image.FromFile(imgPath);
        }
        catch (Exception) { }

        if (img != null)
        {
          int width = _About.imageLogo1_Width();
          // A width of -1 or less keeps the image at its own size.
          if (width > -1)
          {
            #region Resize the img
            int imgWidth = img.Width;
            int imgHeight = img.Height;
            // Keeps the aspect ratio: a 400 by 100 image with a configured width of 200 gives a
            // ratio of 0.25 and a new size of 200 by 50.
            float ratio = (float)imgHeight / (float)imgWidth;
            Size imageLogo1_Size = new Size(width, (int)(width * ratio));
            img = new Bitmap(img, imageLogo1_Size);
            #endregion

            pictureBoxAboutLogo1MX.Size = imageLogo1_Size;
          }
          pictureBoxAboutLogo1MX.Image = img;
          pictureBoxAboutLogo1MX.SizeMode = _About.imageTopLogo_SizeMode();
        }
        else
        {
          // Without a file image, the brand check may swap in an image from the resource set, and
          // the picture box is then sized to the physical dimensions of whatever image it now
          // holds, so that box must already have an image.
          if (isMelraviaBrand)
          {
            if (!pictureBoxAboutLogo1Ison.Image.PhysicalDimension.IsEmpty)
            {
              pictureBoxAboutLogo1MX.Image = (System.Drawing.Image)_resources.GetObject("pictureBoxAboutLogo1Ison.Image");
            }

          }
          Size pictureBoxAboutLogo1MX_Size = new Size(pictureBoxAboutLogo1MX.Image.PhysicalDimension.ToSize().Width, pictureBoxAboutLogo1MX.Image.PhysicalDimension.ToSize().Height);
          pictureBoxAboutLogo1MX.Size = pictureBoxAboutLogo1MX_Size;
        }

      }

      #region About MX Title
      {
        // The title text is measured with its configured font so the label is sized to fit the
        // text exactly.
        String XNew_abouttitleText = _About.labelAboutTitle_Text();
      if (XNew_abouttitleText != null)
      {
        System.Drawing.Font aboutTitleFont = _About.labelAboutTitle_Font();
        System.Drawing.Size aboutTitleSize = System.Windows.Forms.TextRenderer.MeasureText(XNew_abouttitleText, aboutTitleFont);      
        labelAboutTitle.Font = aboutTitleFont;
        labelAboutTitle.Size = aboutTitleSize;
          labelAboutTitle.Text = _About.labelAboutTitle_Text();
        }
      }
      #endregion About MX Title

      #region About Address
      // Only this section clears needEmptyAboutMsg; site, email and version texts do not stop the
      // default text.
      if (_About.labelAboutAddress_Text() != null)
      {
        
        labelAboutText.Text = _About.labelAboutAddress_Text();
        labelAboutText.Font = _About.labelAboutAddress_Font();
        needEmptyAboutMsg = false;
      }
      #endregion About Address

      #region About Site
      if (_About.linkLabelAboutSite_Text() != null)
      {
        linkLabelElroTorSite.Text = _About.linkLabelAboutSite_Text();
        // Padding is a struct, so it is copied, changed and assigned back for the new left pad to
        // take effect.
        Padding linkLabelElroTorSitePadding = linkLabelElroTorSite.Padding;
        linkLabelElroTorSitePadding.Left = _About.linkLabelAboutSite_LPad();
        linkLabelElroTorSite.Padding = linkLabelElroTorSitePadding;

      }
      #endregion About Site

      #region About Email
      if (_About.linkLabelAboutEmail_Text() != null)
      {
        linkLabelElroTorEmail.Text = _About.linkLabelAboutEmail_Text();
      }
      #endregion About Email

      #region About Version
      if (_About.labelAboutVersion_Text() != null)
      {
        
        labelAboutAppVersion.Text = _About.labelAboutVersion_Text();
        labelAboutAppVersion.Font = _About.labelAboutVersion_Font();
        
        // The same copy-and-assign step sets the right pad of the version label.
        Padding labelAboutAppVersionPadding = labelAboutAppVersion.Padding;
        labelAboutAppVersionPadding.Right = _About.linkLabelAboutVersion_RightPad();
        labelAboutAppVersion.Padding = labelAboutAppVersionPadding;
      }
      #endregion About Version

      #region About Logo2-3
      // Logos 2 and 3 are shown or hidden purely by the About settings.
      pictureBoxAboutLogo2ApTch.Visible = _About.displayLogo2();
      pictureBoxAboutLogo3Qntm.Visible = _About.displayLogo3();
      #endregion About Logo2-3
      // Fallback About text, written when no address text was configured.
      if (needEmptyAboutMsg)
      {
        labelAboutText.Text = "Copyright (c) ElroTor Corporation, 2014" + Environment.NewLine
          + "All rights reserved." + Environment.NewLine + Environment.NewLine
          + "ElroTor Corporation" + Environment.NewLine
          + "100 Sample Street, Exampletown, State  00000" + Environment.NewLine
          + "555-010-0100";
      }
      #endregion About

      MXSHARE.FOR_MXLIB._ernum = "11030";
      // With the help flag set, every help line is appended to the log.
      if (Program._help)
      {
        ArrayList helpAy = fillHelpAy();
        foreach (String helpLine in helpAy)
        {
          textBoxLog_Text += helpLine + Environment.NewLine;
        }
      }

      MXSHARE.FOR_MXLIB._ernum = "11040";
      chkBxListenIPv6_Checked = iniFileMX._localIPv6;

      // The markers appended here record the app mode index about to be applied, so a failure
      // while setting it leaves that value in the marker.
      MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "a[" + iniFileMX._appMode_iniBackup + "]";
      comboBxAppMode_SelectedIndex = iniFileMX._appMode_iniBackup;
      MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "b[" + iniFileMX._appMode_iniBackup + "]";
      // The current index is recorded right after it is set, and the flag tells later ini saves to
      // use the true app mode index.
      current_comboBxAppMode_Idx = comboBxAppMode_SelectedIndex;
      saveIniWithTrue_AppMode_Idx = true;

      MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "(" + 2.ToString() + ")";
      // Index 2 is set first and then replaced by the ini value a few lines below.
      comboBxLogTStamp.SelectedIndex = 2;

      txtBxSrvcLogDays.Text = iniFileMX._srvcLogDays.ToString();
      txtBxSrvcStartDelay.Text = iniFileMX._srvcDelay.ToString();
      chckBxRunAsAService.Checked = iniFileMX._srvcInUse;
    {
      // An isSC2DMP setup forces the local reader selection to index 1; any other setup uses the
      // saved value.
      if (MXSHARE.FOR_MXLIB.isSC2DMP())
      {
        MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "c{" + ((int)1).ToString() + "}";
        comboBoxLocalReader.SelectedIndex = 1;
      }
      else
      {
        MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "d{" + iniFileMX._localRcvWhen.ToString() + "}";
        comboBoxLocalReader.SelectedIndex = iniFileMX._localRcvWhen;
      }

      // The DMP command list is shown only when isDMP returns true.
      comboBoxDMP_commands.Visible = MXSHARE.FOR_MXLIB.isDMP();
    }

    MXSHARE.FOR_MXLIB._ernum = MXSHARE.FOR_MXLIB._ernum + "[" + iniFileMX._logTimeStamp.ToString() + "]";
    comboBxLogTStamp.SelectedIndex = iniFileMX._logTimeStamp;

    MXSHARE.FOR_MXLIB._ernum = "11040-c";
      textBoxPhHomeSecondsTillAlarm.Text = iniFileMX._acCtrlCallEverySeconds.ToString();

    textBoxListenerIPBrdg_Text = iniFileMX._lstn_IPBrdg;
    txtBxListenerPort_Text = iniFileMX._localPort.ToString();
    textBoxListenerPortMELRAVIA_ACM_Text = iniFileMX._acListenPort.ToString();
    // The system name goes into both the property and its backing field in one chained assignment.
    textBoxSystemNameSmartCli_Text = _textBoxSystemNameSmartCli_Text = iniFileMX._systemName;
    textBoxListenerAcctDrSys_Text = iniFileMX._lstn_AcctDSys;
    textBoxListenerIPDrSys_Text = iniFileMX._lstn_IPdSys;
    textBoxListenerPortDrSys_Text = iniFileMX._lstn_PortDSys.ToString();

    txtBxRecipientHost_Text = iniFileMX._remoteHost;
    txtBxRecipientPort_Text = iniFileMX._remotePort.ToString();
    // The saved remote method picks which event generation radio button is checked.
    setRadioEventGenMode(iniFileMX._remoteMethod);

    MXSHARE.FOR_MXLIB._ernum = "11040-f";
    // A saved log level that is past the end of the combo box list is reset to 3 before it is
    // applied.
    if (iniFileMX._logCtrl >= comboBxLogCtrl.Items.Count)
    {
      iniFileMX._logCtrl = 3;
    }
    comboBxLogCtrl_SelectedIndex = iniFileMX._logCtrl;
    checkBoxShowConnectStatus.Checked = iniFileMX._ConnectStat;
    checkBoxLogToFile.Checked = iniFileMX._LogToFile;
    chkBxDMRefreshOnStart_Checked = iniFileMX._autoDevMap;

    checkBoxPCLogsYN = iniFileMX._dmp_BCDEFGHN;

    textBoxZKAddr_Text = iniFileMX._zkAddr;
    textBoxZKPollFreq_Text = iniFileMX._zkPollFrq.ToString();
    checkBoxZKSource_Checked = iniFileMX._zkOn;
    textBoxZKCommand_Text = iniFileMX._zkCommand;
    textBoxZKUser_Text = iniFileMX._zkLUser;
    textBoxZKPass_Text = iniFileMX._zkLPass;

    chkBxAutoStart.Checked = iniFileMX._autoStart;
    // Overwrites the startup value taken from Properties.Settings above.
    chkBxHideMinimized.Checked = iniFileMX._hideMinimized;
    checkBoxRecipientDisconectNotInUse.Checked = iniFileMX._RecipDisconIfNotInUse;

    checkBoxReqUsersQuick_Checked = iniFileMX._reqUsersQuick;
    // The text searched for is the URL with its first five characters dropped, so any saved deep
    // link containing that remainder is replaced with the default cloud link.
    if (iniFileMX._DeepLink.Contains("http://localhost:8091/".Substring(Math.Min(5, "http://localhost:8091/".Length))))
    {
      iniFileMX._DeepLink = "https://cloud.example/#elrotor/";
    }
    // An old-style saved suffix is replaced with the users path form; [USERID] stays as a
    // placeholder.
    if (iniFileMX._DeepLinkSUFX.Contains("login?requestedAction=modifyPerson[AMP]uniqueId=[USERID]"))
    {
      iniFileMX._DeepLinkSUFX = "users/users/[USERID]";
    }

    checkBoxMatrixOnAlarm_Checked = iniFileMX._matrixAlarm;
    checkBoxMatrixOnEvent_Checked = iniFileMX._matrixEvent;
    checkBoxUserCtrlOnAlarm_Checked = iniFileMX._userCtlAlarm;
    checkBoxUserCtrlOnEvent_Checked = iniFileMX._userCtlEvent;
    checkBoxBasicAuthentication_Checked = iniFileMX._basicAuth;
    checkBoxACMIgnoreReqUsers.Checked = iniFileMX._ignoreReqUsers;
    // The quick-request option can only be changed while required users are not ignored.
    checkBoxReqUsersQuick.Enabled = !iniFileMX._ignoreReqUsers;
    checkBoxIgnoreREX.Checked = iniFileMX._ignoreREX;
    textBoxExpectedAddr_ACM_Text = iniFileMX._plugin_IP ;
    textBoxUpdtDoorsFreq_Text = iniFileMX._Freq_ReqDoors;
    chkBxUpdtDoorStatAfterAdmit_Checked = iniFileMX._UpdtDoor_OnAdmit;
    chkBxUpdtDoorStatNonPureAccess_Checked = iniFileMX._UpdtDoor_OnNonPA;
    textBoxImagePathACM_Text = iniFileMX._ImgPath;
    textBoxUserDeepLink_Text = iniFileMX._DeepLink;

    MXSHARE.FOR_MXLIB._ernum = "11040-i";
      // The log box length limit comes from the ini, and the text box shows the limit as the
      // control reports it back.
      textBoxLog.MaxLength = iniFileMX._log_MaxBytes;
      textBoxLogMaxBytes_Text = textBoxLog.MaxLength.ToString();

      MXSHARE.FOR_MXLIB._ernum = "11040-j";
      // Parses the door refresh frequency text into seconds.
      _UpdtDoorsFreqSeconds = getTxtBxUpdtDoorsFreq();

      checkBoxAlwaysEvent_Checked = iniFileMX._alwaysEvent;
      textBoxAlarmKeywords_Text = iniFileMX._alarmKeys;

      txtBxRecipientUser_Text = iniFileMX._mUser;
      txtBxRecipientPass_Text = iniFileMX._mPass;

      // Labels follow the true app mode, not just the combo box index.
      setAppModeLabels(getTrueAppMode());

      MXSHARE.FOR_MXLIB._ernum = "11040-k";
      // Email settings are loaded only in mode 5; every other mode loses the two alarm tabs.
      if (iniFileMX._appMode == 5)
      {
        textBoxEmailSrvr_Text = iniFileMX._emailSrvr;
        textBoxEmailPort_Text = iniFileMX._emailPort.ToString();
        textBoxEmailFrom_Text = iniFileMX._emailFrom;
        textBoxEmailUser_Text = iniFileMX._emailUser;
        textBoxEmailPass_Text = iniFileMX._emailPass;
        textBoxEmailSubject_Text = iniFileMX._emailSubject;
        checkBoxEmailSSL.Checked = iniFileMX._emailSsl;
      }
      else
      {
        tabControlMain.TabPages.Remove(tabPageAlarmRem);
        tabControlMain.TabPages.Remove(tabPageAlarmCnfg);
      }

      // Sets up the device mapping selections in their initial state.
      selections_deviceMappping(false, Tool.INITIALIZE);

      MXSHARE.FOR_MXLIB._ernum = "11040-l";     

      // A true isACM(40002) removes the serial, app control and device map tabs and hides the
      // backward-ack and DMP command controls; otherwise the ACM tab goes. The serial tab is
      // removed in both cases.
      if (MXSHARE.FOR_MXLIB.isACM(40002))
      {
        tabControlMain.TabPages.Remove(tabPageSerial2Milestone);
        tabControlMain.TabPages.Remove(tabPageAppCtrlMELRAVIA);
        tabControlMain.TabPages.Remove(tabPageDeviceMap);
        checkBoxAckBakwrd.Enabled = false;
        checkBoxAckBakwrd.Visible = false;
        comboBoxDMP_commands.Enabled = false;
        comboBoxDMP_commands.Visible = false;
      }
      else
      {
        tabControlMain.TabPages.Remove(tabPageACM);
        tabControlMain.TabPages.Remove(tabPageSerial2Milestone);
      }

      MXSHARE.FOR_MXLIB._ernum = "11040-m";

      // In modes 1 and 3 the camera list is refreshed at start by calling the button handler with
      // null arguments when auto refresh is on; otherwise the non-editable grid columns are only
      // greyed.
      if (iniFileMX._appMode == 1 || iniFileMX._appMode == 3)
      {
        MXSHARE.FOR_MXLIB._ernum = "11060-g";
        if (chkBxDMRefreshOnStart_Checked)
        {
          buttonRefreshMilestoneCams_Click(null, null);
        }
        else
        {
          _mxpbListGridDevMap.greyNonEditColumns();
        }
        MXSHARE.FOR_MXLIB._ernum = "11060-i";

        MXSHARE.FOR_MXLIB._ernum = "11060-k";
      }

      MXSHARE.FOR_MXLIB._ernum = "11040";
      {
        // The server is kept running only with auto-start on and when the run is not a
        // camera-list-and-exit run.
        _keepInServer = iniFileMX._autoStart && !_getCamListAndExit;
      }

      // The pause flag is cleared before the pause button state is set from it.
      _zkServerPaused = false;
      setZKPauseButton(true, checkBoxZKSource_Checked, _keepInServer, !_zkServerPaused);

      MXSHARE.FOR_MXLIB._ernum = "11050";
      // Mode 5 ends here after one log line, so the relay is never started and _apReady, the
      // splash abort and _formMain_LoadComplete are not reached in that mode.
      if (iniFileMX._appMode == 5)
      {
        // Log writes share _LockTextBoxLog with other writers.
        lock (_LockTextBoxLog)
        {
          addToTextBoxLog("Sending Alarm Reminders ..." + Environment.NewLine);

        }

        return;
      }

      // The relay starts only after all settings above are in place.
      _xRelay.StartProcess();

      // Pauses after starting the relay before the server is started or stopped.
      Thread.Sleep(slp_9000);

      // The server state is always set explicitly: started when it should be kept, stopped
      // otherwise.
      if (_keepInServer)
      {
        Program.EventLog_WriteEntry(2, "MELRAVIA_IM-ACXService", @"Before buttonStart_Click(sender, e);1");
        buttonStart_Click(sender, e);
      }
      else
      {
        buttonStop_Click(sender, e);
      }

      showSelectedSource();
      checkBoxAckBakwrd.Visible = MXSHARE.FOR_MXLIB.isDMP2MILST();

      // Marks the app ready before the splash thread is ended.
      _apReady = true;

      MXSHARE.FOR_MXLIB._ernum = "11060";
      splashThread.Abort();
      MXSHARE.FOR_MXLIB._ernum = "11060-a";
      TopLevel = true;
      // Sets bit value 4 in the readiness mask while leaving other bits set.
      iniFileMX._mxIsReady |= 4;

      // The WCF channel starts only when isACM(40020) returns true.
      if (MXSHARE.FOR_MXLIB.isACM(40020))
      {
        startWcfSrvcChannel();
      }

      MXSHARE.FOR_MXLIB._ernum = "11060-c";
      Refresh();
      Focus();
      MXSHARE.FOR_MXLIB._ernum = "11060-e";
      // An analytics-to-Milestone mode, or else app mode index 3, hides logo 3 and sets a
      // mode-specific About title.
      if (isAnalyticsToMilestone() > 0)
      {
        pictureBoxAboutLogo3Qntm.Visible = false;
        labelAboutTitle.Text = "Bridge for Analytics to Milestone";
      }
      else if (comboBxAppMode_SelectedIndex == 3)
      {
        pictureBoxAboutLogo3Qntm.Visible = false;
        labelAboutTitle.Text = "Bridge for BOSCH to Milestone";
      }

      MXSHARE.FOR_MXLIB._ernum = "11060-l";
      comboBxListenAnalyMode_SelectedIdx = iniFileMX._analyMode;

      // Camera-list run: the list, filtered with filterByPA set to true, is written to the log and
      // to _getCamListToFile using the configured stream encoding. FileMode.Create replaces any
      // file that is already there.
      if (_getCamListAndExit)
      {
        bool filterByPA = true;
        List<string> tempAy = MipFindItem_getCameraItemsList(filterByPA);
        textBoxLog.Text += "=== MILESTON CAMERA LIST" + Environment.NewLine;
        System.IO.FileStream fs = new System.IO.FileStream(_getCamListToFile, System.IO.FileMode.Create);
        System.IO.StreamWriter streamw = new System.IO.StreamWriter(fs, EncodingUtil._writer_streamEncoding);

        foreach (String item in tempAy)
        {
          textBoxLog.Text += item + Environment.NewLine;
          if (streamw != null)
          {
            streamw.WriteLine(item);
          }
        }
        textBoxLog.Text += "=== END OF CAMERA LIST" + Environment.NewLine;

        if (streamw != null)
        {
          textBoxLog.Text += "=== CAMERA LIST also copied to: " + _getCamListToFile + Environment.NewLine + Environment.NewLine;
          streamw.Close();
          fs.Close();
        }

        bool stayOpen = false;
        if (stayOpen)
        {
          DateTime dtStart = DateTime.Now;
          DateTime dtEnd = dtStart.AddSeconds(1);

          this.BackColor = Color.FromName("Lime");
          textBoxLog.BackColor = Color.FromName("Lime");
          while (dtEnd > DateTime.Now)
          {
            Application.DoEvents();
            Thread.Sleep(slp_400);
          }
        }

        // No return follows, so the three steps below still run after Application.Exit is called.
        Application.Exit();

      }

      // Picks an item to link with alarms whose item is not found; its name comes back through the
      // ref field.
      _itemIfItemNotFound = getAnItemToAssocWithNoPhoneHomeAlarms("almostAnything", ref _itemIfItemNotFoundName);
      _milestoneEventControls_Text = milestoneEventControls_TextWorker('~');
      // Set last, so it is true only after every earlier step in this path has run.
      _formMain_LoadComplete = true;

    }
    #endregion userCtrlAlarm
  }
}
