/*
 * Holds the main form's startup state and its constructor. Field initializers read tilde-separated
 * alarm settings from iniFileMX into arrays before the constructor body runs. The constructor
 * picks a splash duration from the application mode and starts splashScreen on its own thread with
 * it. It then stores the instance, creates the find item and builds the designer controls,
 * recording progress in FOR_MXLIB._ernum.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Net.Sockets;
using VideoOS.Platform;
using VideoOS.Platform.Util;
using VideoOS.Platform.Client;
using System.Threading;
using System.ServiceModel;
using System.Messaging;
using MXSHARE;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace MXPBridge
{
    public partial class FormMain : System.Windows.Forms.Form
    {
		private static void splashScreen(Object milSec)
        {
        }
        #region Color of Camera Map
        public System.Drawing.Color _CAMMAP_INI = System.Drawing.Color.Salmon;
        public System.Drawing.Color _CAMMAP_NEW = System.Drawing.Color.Khaki;
        public System.Drawing.Color _CAMMAP_FOUND = System.Drawing.Color.LightGreen;
        #endregion Color of Camera Map

        MXPBridge.ACM.Melravia_AC _About = new MXPBridge.ACM.Melravia_AC("", 0, null, "", "");

        private Collection<EmailTimer> emailTimerCn = new Collection<EmailTimer>();
        private Boolean _needs_moveDownDmpGrpBxLoc = true;

        private System.ComponentModel.ComponentResourceManager _resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));

        /// <summary>
        /// Each array gets one entry per tilde-delimited segment, so an empty setting gives a
        /// one-element array holding an empty string.
        /// </summary>
        string[] aUserAy = iniFileMX._alarmUsers.Split(FOR_ACM._TILDE_CHR);
        string[] aeAy = iniFileMX._alarmEmails.Split(FOR_ACM._TILDE_CHR);
        string[] asAy = iniFileMX._alarmSends.Split(FOR_ACM._TILDE_CHR);
        string[] afAy = iniFileMX._alarmSend1sts.Split(FOR_ACM._TILDE_CHR);
        string[] anAy = iniFileMX._alarmSendNexts.Split(FOR_ACM._TILDE_CHR);

        private Boolean allowStartOnce = true;
        private float _lookItUp = -1234;
        private int _dontChangeIt = -1235;
        private int showDeviceLimitExceeded = 3;
        private int _foundAndSubmitted = 1;

        private List<Image> _imageList = new List<Image>();

        private XmlDocument _doc2 = new XmlDocument();

        private Guid _MXPBButtonOptionsDialog = new Guid("2f4ba800-010b-4af1-b26b-605762aba35a");
        public string sample = "Device 1";
        public string _testDoor = "Main Entrance Reader";

        private object _LockTextBoxLog = new object();
        private object _LockTextBoxLogFile = new object();
        private bool _ServiceChannelNeverStarted = true;
        private bool _showMsg_Test = true;

        #region public void FormMain()

        public FormMain()
        {
            fillComboBoxSendUserIDAsTestDelegate = new FillComboBoxSendUserIDAsTestDelegate(fillComboBoxSendUserIDAsTest);
            // The duration is passed to splashScreen as a boxed int in its milSec argument; modes
            // 1 and 3 give 7000, any other mode keeps 7500.
            int splashms = 7500;                // 7.5 sec
            if (iniFileMX._appMode == 1 || iniFileMX._appMode == 3)    // 1=MultiplexServer, 3=SingleServer
                splashms = 7000;                // 7 sec
            // The thread is started before InitializeComponent, so splashScreen runs while the
            // form's controls are being built.
            splashThread = new Thread(new ParameterizedThreadStart(splashScreen));
            splashThread.Start(splashms);
            
            _this = this;
            _mipFndItm = new MipFindItem();

            // _ernum is set to "10000" before InitializeComponent and to "10005" after it, so if
            // InitializeComponent throws, the value left behind is still "10000".
            FOR_MXLIB._ernum = "10000";
            InitializeComponent();
            // groupBox1 is enabled only after InitializeComponent has run, so this setting takes
            // precedence over any Enabled value set during that call.
            groupBox1.Enabled = true;
            FOR_MXLIB._ernum = "10005";
        }

        #endregion public void FormMain()

    }
}
