/*
 * Runs the TCP side of a bridge between an access-control or camera-switching source and an event
 * server. IPv6Main binds the listeners and then runs one of two loops. In the plain loop it
 * accepts client sockets, hands a readable one to ACM_ParserFunction on a worker thread, and
 * drains the shared msgCommunication queue through sendEventOrAlarm. The worker parses each line
 * into an event or alarm and adds it to that queue. In ACM mode
 * listenerForAcmPlugin88_AND_Melravia keeps a plugin connection, an outgoing _myTcpCli89 client
 * and a Melravia listener alive, answering plugin requests in handleReqsFromPluginWorker and
 * turning Melravia messages into tagged replies in handleReqsFromMelravia. Static request-queue,
 * door-cache and _waitB4Query timer fields are shared between these loops and decide when door
 * states are queried and pushed back out.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using MXSHARE;
using VideoOS.Platform;
using MXPBridge.ACM;
using System.Diagnostics;
using SharedFiles;
using WCFServer;

namespace MXPBridge
{
    /// <summary>
    /// Class to handle a TCP connection
    /// </summary>
    public class localSrvrTCP
    {
		#region Initialize

		#region Class References

		/// <summary>
		/// Supplies recipient host, port, user and password text, check-box states and the
		/// device-map grid that the parsing and door-query code reads while running.
		/// </summary>
		private FormMain _form1 = null;
        /// <summary>
        /// Every status line, settings read and event-server send goes through this relay. The
        /// indicator constants below are the keys passed to its thread_getInt and thread_getStr
        /// calls, and some of those calls trigger actions rather than return settings.
        /// </summary>
        private XRelay  _xRelay = null; 

		#endregion Class References
		#region Local Variables

		#region SleepMessages
		/// <summary>
		/// Millisecond delays handed to Thread.Sleep in the polling loops below; none of these
		/// loops blocks on I/O, so these pauses are what keeps them from spinning.
		/// </summary>
		private const int   slp_80  =  80;
		private const int   slp_100 = 100; 
		private const int   slp_180 = 180; 
		private const int   slp_200 = 200;
		private const int   slp_250 = 250;   private const int slp_250_0MaybeOk  = 0; 
		private const int   slp_300 = 300; 
		private const int   slp_400 = 400;   
		private const int   slp_1000=1000; 
        #endregion SleepMessages

        /// <summary>
        /// Next moment the ACM loop stops the WCF service. It is re-armed
        /// _testByTurnOffSrvcChannelEverySeconds ahead each time; 25,920,000 seconds is 300 days,
        /// so the stop only happens after the process has run that long.
        /// </summary>
        private DateTime    _testByTurnOffSrvcChannel = DateTime.Now.AddSeconds(_testByTurnOffSrvcChannelEverySeconds); 
        private DateTime    _nextTestDotTime = DateTime.Now; 
        private const int   _testByTurnOffSrvcChannelEverySeconds=25920000;
		/// <summary>
		/// Size of the two parallel listening-thread arrays; findAvailable_listening_threadAy
		/// returns -1 once all of these slots are taken.
		/// </summary>
		private const int   _listening_threadsPOSSIBLE=1024;
		#region mxConnectionFormIndicators
		/// <summary>
		/// Keys into the relay's thread_getInt and thread_getStr. INT_REMOTEMETHOD, STR_ALARMKEYS,
		/// STR_IMAGE_PATH and similar keys read settings, while keys such as INT_STOPSRVR,
		/// INT_BUTTONSTOP_CLICK and INT_WCF_SRVC_START ask the relay to act and their return value
		/// is ignored. The values must match what XRelay expects; 28 is not used in this list.
		/// </summary>
		public  const int   INT_LOCALRCV_WHEN=1;
		public  const int   INT_REMOTEMETHOD=2;
		public  const int   STR_ALARMKEYS= 3;
		public  const int   STR_ZKADDR= 4;
		public  const int   STR_ZKPOLLFREQ= 5;
		public  const int   INT_APPMODE= 6;
		public  const int   INT_CHKBOX_ALWAYSEVNT= 7;
		public  const int   STR_DMPCOMBOBX= 8;
		public  const int   STR_TXTBXLISTIPDSys=9;
		public  const int   INT_TXTBXLISTPORTDSys=10;
		public  const int   STR_TXTBXLISTAcctDSys=11; 
		public  const int   INT_STARTRETRYSRVCTIMER=12;   
		public  const int   STR_TXTBXLISTIPBrdg=13;
		public  const int   STR_TXTBXLISTPORTBrdg=14;
		public  const int   STR_MODE=15;
		public  const int   INT_ACKBAKWRD=16;
        public  const int   STR_PCLOG_BCDEFGHN=17;
        public  const int   INT_ListenerPortMELRAVIA_ACM=18;
        public  const int   INT_ConnectStatus=19;
        public  const int   INT_STOPSRVR=20;
        public  const int   STR_txtBxExpectedAddrACM=21;
        public  const int   STR_TESTCMD2MELRAVIA=22; 
        public  const int   STR_OVERRIDE_READ88=23;
        public  const int   STR_IMAGE_PATH=24;
        public  const int   STR_portA2MX=25;
        public  const int   STR_portMX2A=26;
        public  const int   STR_portSRVCS=27;
        public  const int   INT_WCF_SRVC_STOP=29;
        public  const int   INT_ABORTUSERSBTN_ENABLE=30;
        public  const int   INT_ABORTUSERSBTN_DISABLE=31;
        public  const int   INT_BUTTONSTOP_CLICK=32; 
        public  const int   INT_WCF_SRVC_START=33;
        public  const int   STR_DEEPLINK=34;
        public  const int   INT_TEST1CHKBOX_CHECKOFF=35;
        public  const int   INT_TEST1CHKBOX_CHECKON=36;
        public  const int   INT_TEST1CHKBOX_CHECKTEST=37;
        public  const int   INT_TEST1BUTTON_ENABLE=38;
        public  const int   INT_TEST1BUTTON_DISABLE=39;
        #endregion mxConnectionFormIndicators
        public  const int   _TRUE=1;
        public  const int   _FALSE = 0; 
        public const bool _TEST_lastTimeACtrlPhonedHome = true;
		/// <summary>
		/// Parameter selectors written by readAlarmKeyValues. 0 means search the whole received
		/// message. A value n greater than 0 searches srvrMsgAy[n-1], so _akwP_OriginalParam (3)
		/// picks the third bracketed field, the one ACM_ParserFunction treats as the event name.
		/// </summary>
		private const int   _akwP_EntireBuf=0;    private const int _akwP_OriginalParam=3;
        /// <summary>
        /// Defaults that match the initial akwStart = 1 and akwLen = 0 in ACM_ParserFunction: start
        /// at the first character and apply no length limit.
        /// </summary>
        private const int _akwS_Char1 = 1;   
        private const int _akwL_RestOfBuf = 0; 
		#region SenkwordCrossDomain Variables
		private bool _threadStarted_ParserFunc=false; 
        /// <summary>
        /// Written by ACM_ParserFunction in Bosch mode. They hold the last full command and the
        /// camera item name found in the device map, and are shared by all instances and threads.
        /// </summary>
        public static string _BoschFullCommand=""; public static string _BoschItemName=""; public static BoschStruct _Bosch; 
		#endregion SenkwordCrossDomain Variables
		#region ListeningThreadMechanism
		/// <summary>
		/// Parallel arrays indexed together: a slot counts as free when its thread is null or its
		/// availability flag is true.
		/// </summary>
		public static Thread[] _listening_threadAy = new Thread[_listening_threadsPOSSIBLE]; 
        public static bool[] _listening_threadAvaiableAy = new bool[_listening_threadsPOSSIBLE]; 
        public static int _listening_threadAvaiableAy_Count=0;    
        #region ListeningThreadMechanism2
		/// <summary>
		/// Scans from index 0 and returns the first slot that is empty or flagged available. For
		/// example, with slots 0 and 1 holding threads that are not flagged and slot 2 null, it
		/// returns 2. It returns -1 only when all 1024 slots are in use.
		/// </summary>
		private int findAvailable_listening_threadAy() 
        {
			for(int ii=0;ii<_listening_threadAy.Length;ii++)
            {
                if (_listening_threadAy[ii] == null || _listening_threadAvaiableAy[ii])
                {
                    return ii;
                } 
			}
			return -1; 
		}
        /// <summary>
        /// Gate for the plain loop: cleared when a parser thread is launched and set again in
        /// ACM_ParserFunction's finally. While it is false, a readable socket is taken off
        /// _listenerSocketList without being given a thread.
        /// </summary>
        private bool listening_thread_NotStarted = true;
		#endregion ListeningThreadMechanism2
		#endregion ListeningThreadMechanism
		#region While Server Is Alive
		/// <summary>
		/// Labels set per application mode in IPv6Main and used as prefixes in status lines. For
		/// example, _relayLbl and _clntLbl appear in the echo message when the remote method is 3.
		/// </summary>
		string _hostLbl = "Listener";   string _clntLbl = "Listener";   string _relayLbl = "Recipient"; 
        public string
              _FromListn = "" 
			, _ToListn = "" 
			, _ToRecipient = "" 
			, _FromRecipient = ""; 
		#endregion While Server Is Alive
		#region Publicly Visible
		/// <summary>
		/// An integer to indicate the EventServer for the new event received
		/// </summary>
		private readonly int SEND_EVENT = 1;
		/// <summary>
		/// An integer to indicate the EventServer for the new alarm received
		/// </summary>
		private readonly int SEND_ALARM = 2;  
		#endregion Publicly Visible
		#region Listener
        /// <summary>
        /// Created in IPv6Main's ACM branch from the recipient text boxes. It answers every door
        /// query, user lookup and pass-through command in this class.
        /// </summary>
        private MXPBridge.ACM.Melravia_AC _isac;
		/// <summary>
		/// Main listener. In ACM mode it is passed to listenerForAcmPlugin88_AND_Melravia as the
		/// plugin listener, and IPv6Main stops it once the loops return.
		/// </summary>
		private System.Net.Sockets.TcpListener _listener;   
        /// <summary>
        /// Sockets accepted by the plain loop that are still waiting to be polled for an error or
        /// for readable data.
        /// </summary>
        private List<System.Net.Sockets.Socket> _listenerSocketList = new List<System.Net.Sockets.Socket>();
        /// <summary>
        /// Second listener, bound only in ACM mode on the port read through
        /// INT_ListenerPortMELRAVIA_ACM; Melravia connects to it.
        /// </summary>
        private System.Net.Sockets.TcpListener _AcmMode_DoorSysListener; 
        /// <summary>
        /// Outgoing client built at the start of listenerForAcmPlugin88_AND_Melravia. Composed
        /// event messages, door tags and plugin commands are written through it, and it is
        /// reconnected when it drops.
        /// </summary>
        private MXPBridge.ACM.MyTcpClient _myTcpCli89;
        /// <summary>
        /// The plugin connection is held in four statics. _AcmPluginIsConnected88 treats it as live
        /// only when all four are set and the client reports Connected.
        /// </summary>
        private static TcpClient _AcmPluginClient88=null;
        private static NetworkStream _AcmPluginStream88 = null;
        private static StreamReader _AcmPluginStreamReader88=null;
        private static StreamWriter _AcmPluginStreamWriter88 = null;
        /// <summary>
        /// Countdown that controls whether the ACM loop tells the plugin to connect. It is reset to
        /// 5 every 55 seconds while no plugin is attached. While it is above 0 and the 89 client is
        /// connected, a CONNECT_A2MX sender thread is started. Once it is below 1 and no plugin is
        /// attached, the loop only sleeps.
        /// </summary>
        private int _if88DisCon_on89TellPluginToConnect = 5;
        /// <summary>
        /// Time of the next 55-second reset of the countdown above while no plugin is connected.
        /// </summary>
        private DateTime _whenToConnectToAcmSrv88IfNeeded = DateTime.Now;
        /// <summary>
        /// Set by a DISCONNECT89 request when door polling was active. The next successful 89
        /// reconnect then schedules an all-doors query 2 seconds later and clears this flag.
        /// </summary>
        private static bool _doInitialGetDoors = false;
        /// <summary>
        /// Throttles a repeating log line to about once a second. ACM_ParserFunction threads also
        /// read and write it.
        /// </summary>
        private DateTime _msg20161221 = DateTime.Now.AddMilliseconds(-1000.0);
        /// <summary>
        /// Throttles the "89 not connected" event-log entry to one every 50 seconds.
        /// </summary>
        private DateTime _viewMsg2015_10_6 = DateTime.Now;
        /// <summary>
        /// While true, parsed messages are queued for the plain loop to send. The other branch in
        /// ACM_ParserFunction sends them directly from the worker thread.
        /// </summary>
        private bool DEBUG_usePortToList = true;
        /// <summary>
        /// Earliest time the ACM loop may try to reconnect _myTcpCli89. It is pushed 60 seconds
        /// ahead while MyTcpClient still reports a connection, and Connect89WithRetries may also
        /// move it through its ref argument.
        /// </summary>
        public static DateTime _whenToConnectToAcmListener89 = DateTime.Now;
        /// <summary>
        /// Next time the connection indicators are refreshed, at most once a second.
        /// </summary>
        public static DateTime   _showLoopingMsgAt=DateTime.Now;
        public static Thread _melravia_thread = null; 
        public static bool _melravia_thread_ON = false;
        /// <summary>
        /// Current Melravia connection. A newly pending client replaces it, and the finally block
        /// of the ACM loop closes it.
        /// </summary>
        private TcpClient _AcMelraviaClient_forListnr;
        private NetworkStream _AcMelraviaStream_forListnr;
        private StreamReader _AcMelraviaStreamReader_forListnr;
        private StreamWriter _AcMelraviaStreamWriter_forListnr;
        /// <summary>
        /// While this lies in the future, reading plugin requests waits in 300 ms steps. A
        /// button-driven user fetch sets it 120 seconds ahead and sets it back to now when done, so
        /// plugin reads resume at once.
        /// </summary>
        public static DateTime   _gettingUsersFromMelravia=DateTime.Now;
        /// <summary>
        /// Progress marker updated inside handleReqsFromPlugin and its worker and printed in the
        /// exception message, showing how far the request got.
        /// </summary>
        private static string _hrfpAt = "0000"; 
        #region issuesCommandsToMelraviaMultipleCommandsMethods
        /// <summary>
        /// Queue of Melravia requests split from one batch. While _melravia_reqAy is null (its
        /// initial value) the list is used, and _melravia_reqNextIdx points at the next unread
        /// entry, -1 meaning none. Otherwise _melravia_reqAy is a ring buffer: entries are written
        /// at the available index and read at the ready index.
        /// </summary>
        public static List<string> _melravia_reqList = new List<string>(); 
        public static int _melravia_reqNextIdx = -1;
        public static string[] _melravia_reqAy = null; 
        public static int _melravia_reqAyAvailableIdx = -1;
        public static int _melravia_reqAyReadyIdx = -1;
        /// <summary>
        /// Drop counters for a full ring: the total never resets, while the recent count goes back
        /// to 0 on the first add that finds room.
        /// </summary>
        private static long _melravia_reqAyIsFullCountTotal = 0;
        private static int  _melravia_reqAyIsFullCount = 0;
        #endregion issuesCommandsToMelraviaMultipleCommandsMethods

        #endregion Listener
        #region Other
        /// <summary>
        /// Time of the last sign of life from the access-control side. It is set when a parser
        /// thread starts and when a message contains LCM, PREPOS or SYSTEM_, and PhoneHomeIsLate
        /// compares against it.
        /// </summary>
        public static DateTime _lastTimeACtrlPhonedHome = DateTime.Now;
        #region _QueryPhysState
        /// <summary>
        /// When this equals 3, ADMIT events skip scheduling the follow-up door query in
        /// handleReqsFromMelravia.
        /// </summary>
        public static int _Test_ForcedOpen = 0;
        /// <summary>
        /// Rolling index used by buildDoorTag when the lockdown-test combo index is outside 0..2.
        /// Each such call moves it one step through 0, 1, 2 and back to 0.
        /// </summary>
        private static int _rollThru_comboBoxAllLockDnTemp_SelecteIdx = 0;
        /// <summary>
        /// Door-query scheduling shared by handleReqsFromMelravia (which sets it) and the ACM loop
        /// (which acts on it). A single-door query runs when _waitB4QueryPhysState passes and
        /// _waitB4QuerydoorRdrId is set. An all-doors query runs when _waitB4QueryPhysStates
        /// passes. Starting a year ahead keeps both idle until something schedules them.
        /// </summary>
        public static DateTime _waitB4QueryPhysState = DateTime.Now.AddDays(365.0);
        public static DateTime _waitB4QueryPhysStates = DateTime.Now.AddDays(365.0);
        public static bool _waitB4Q_isPollReq = false;
        public static string _waitB4QuerydoorRdrId = null;
        /// <summary>
        /// Remaining follow-up single-door queries, each spaced _waitB4QuerySeconds apart (2.25 s
        /// gives 2250 ms). _waitB4QueryStartLocked records the lock state seen at the start, so the
        /// repeats stop as soon as a query shows it changed.
        /// </summary>
        public static int _waitB4QuerysMore = 0;
        public static bool _waitB4QueryStartLocked = true;
        public static float _waitB4QuerySeconds = 2.25F;
        #endregion _QueryPhysState
        private static int pluginConnectCount = 0;
        #region _doorCache
        /// <summary>
        /// One cached door: reader name, state text and mode text. The ACM handlers fill isOpen and
        /// isLocked from it when an event carries neither.
        /// </summary>
        public struct doorCacheCell 
        {
            public string doorName;
            public string doorState;
            public string doorMode;
            public doorCacheCell(string doorName, string doorState, string doorMode)
            { 
                this.doorName = doorName; 
                this.doorState = doorState;
                this.doorMode = doorMode;
            }
        }
        /// <summary>
        /// Fixed-size cache of up to 10000 doors. _doorCacheDictionary maps reader name to array
        /// index, and _doorCacheCount is the next free slot, so a name appears at most once.
        /// </summary>
        public static doorCacheCell[] _doorCacheAy = new doorCacheCell[10000]; 
        public static int _doorCacheCount = 0;
        public static SortedDictionary<string, int> _doorCacheDictionary = new SortedDictionary<string, int>(); 
        #endregion _doorCache
        #endregion Other
        #region Structures
        private struct ACM_ParserFunctionStruct 
        {
            public Socket ACM_ParserFunctionSocket;
            public int threadArrayIndex;
        }
        public struct BoschStruct 
        {
            public string Command;
            public string CameraNum;
            public string MonitorOrPosition;
            public string CameraName;
        }
        #endregion Structures
        #endregion Local Variables
        #endregion Initialize


        /// <summary>
		/// Constructor for the class
		/// </summary>
		/// <param name="form1">An object of the Smart Connector Window</param>
        /// <param name="xRelay"></param>
        public localSrvrTCP(FormMain form1, XRelay xRelay)
        {
			// Only stores the two references; nothing listens until IPv6Main is called.
			this._form1 = form1;
            this._xRelay = xRelay;
		}

		/// <summary>
		/// The main function of the class to handle a connection
		/// </summary>
        public void IPv6Main(int listenerPort, bool isListenerIPv6)
        { 
            Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "Starting IPv6Main();");
            // A port below 1 falls back to 1225, so a setting of 0 or -5 still produces a bindable
            // endpoint.
            if (listenerPort < 1) listenerPort = 1225;
            _xRelay.UpdateStatus(5, "Trying: new IPEndPoint for incomming data server" + Environment.NewLine);
            _xRelay.UpdateStatLine(FormMain._db, ("Attempting Listen on port [" + listenerPort.ToString() + "]")); 
            IPEndPoint listenerEndPoint;  
            // IPv6Any or Any decides which address family the listener accepts on all local
            // interfaces. The same choice is repeated for the door-system listener further down.
            if (isListenerIPv6)
            {
                listenerEndPoint = new IPEndPoint(IPAddress.IPv6Any, listenerPort);
            }
            else
            {
                listenerEndPoint = new IPEndPoint(IPAddress.Any, listenerPort);
            };
            _xRelay.UpdateStatus(5, "Successful: new IPEndPoint for incomming data server" + Environment.NewLine);
            
            // Constructing the listener does not bind the port; Start below does, which is why
            // only Start sits inside the try.
            _listener = new TcpListener(listenerEndPoint); 
            _xRelay.UpdateStatus(3, "Successful: new TcpListener for incomming data server" + Environment.NewLine);
            
            try 
            {
                if (FOR_MXLIB.isACM(20001)) 
                {
                    _xRelay.UpdateStatus(2, "Start Listening for ACM..." + Environment.NewLine);
                    _xRelay.UpdateStatus(3, "Start Listening for ACM plugin..." + Environment.NewLine);
                }
                // Start throws when the port is already bound. The catch logs the cause, asks the
                // relay to stop the server and returns before any loop runs.
                _listener.Start();
            }
            catch (Exception e) 
            {
                _xRelay.UpdateStatus(2, "ACM not listening for connecticon on " + listenerPort + ". " + e.Message + Environment.NewLine);
                _xRelay.UpdateStatus(3, "Error(lineCode:" + FOR_MXLIB._ernum + "): ACM not listening for connecticon on " + listenerPort + ". " + e.Message + Environment.NewLine);
                _xRelay.UpdateStatus(1, ">>> START ACM Event Service AND RESTART MELRAVIA_IM-ACX." + Environment.NewLine);
                _xRelay.thread_getInt(INT_STOPSRVR); 
                return; 
            }
			
            int acListenerPort=0; IPEndPoint doorSysListenerEndPoint; string processName;
            // Only ACM mode binds a second listener for Melravia. If that bind fails, the relay is
            // asked to act as if Stop was clicked, and the method returns with the first listener
            // still started.
            if (FOR_MXLIB.isACM(20002)) 
            {
                acListenerPort=_xRelay.thread_getInt(INT_ListenerPortMELRAVIA_ACM); 
                if (isListenerIPv6)
                {
                    doorSysListenerEndPoint = new IPEndPoint(IPAddress.IPv6Any, acListenerPort);
                }
                else
                {
                    doorSysListenerEndPoint = new IPEndPoint(IPAddress.Any, acListenerPort); 
                };
                _xRelay.UpdateStatus(5, "Successful: new doorSysListenerEndPoint for incomming data server" + Environment.NewLine);
                _xRelay.UpdateStatus(5, "Trying: new TcpListener for incomming data server" + Environment.NewLine);
                _AcmMode_DoorSysListener = new TcpListener(doorSysListenerEndPoint);
                _xRelay.UpdateStatus(5, "Successful: new TcpListener for incomming data server" + Environment.NewLine);
                try 
                { 
                    _xRelay.UpdateStatus(1, "Start Listening for MELRAVIA..." + Environment.NewLine); 
                    _AcmMode_DoorSysListener.Start(); 
                }
                catch (Exception err3)
                {
                    // The process name is only used to tell the user which program may still hold
                    // the port.
                    processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName; 
                    _xRelay.UpdateStatLine(0,"Error(lineCode:" + FOR_MXLIB._ernum + "): Couldn't bind to ACListenerPort for incomming [MELRAVIA] data server " + acListenerPort + " -> " + err3.Message);
                    _xRelay.UpdateStatLine(3,"... It is likely that a stray instance of this program[" + processName + "] is in memory and has our port[" + acListenerPort + "]  in use.");
                    _xRelay.UpdateStatLine(3,"... Or INI Port settings are incorrect.");
                    _xRelay.thread_getInt(INT_BUTTONSTOP_CLICK); 
                    return;
                }
            }
            #region setupFor_Access_or_DMP 
            // Sets the status-line labels and the direction tags used in log prefixes. In any
            // other application mode the labels keep their initial values and the four direction
            // tags stay empty strings.
            if (iniFileMX._appMode == iniFileMX._APPMODE_SC2ISON)  //  "Event Viewer > Smart-Connector > Access-Control (IM-ACX)"
            { 
                Program.EventLog_WriteEntry(1, "IPv6Main()", "(iniFileMX._appMode == iniFileMX._APPMODE_SC2ISON)");
                _hostLbl="Listener"; _clntLbl="Listener"; _relayLbl="Recipient"; 
                _FromListn="frS"; _ToListn="toS"; _ToRecipient="toA"; _FromRecipient="frA";  
                _xRelay.UpdateStatus(0, "Waiting for connection from Smart-Client ..." + Environment.NewLine); 
            } 
            else
            if (iniFileMX._appMode == iniFileMX._APPMODE_ISON2MILE || iniFileMX.is_APPMODE_BOSCH2MILE)   //  "Event Viewer > Smart-Connector > BOSCH"
            {
                Program.EventLog_WriteEntry(1, "IPv6Main()", "(iniFileMX._appMode == iniFileMX._APPMODE_ISON2MILE)");
                _hostLbl="Host"; _clntLbl="Client"; _relayLbl="Relay"; 
                _FromListn="frA"; _ToListn="toA"; _ToRecipient="toM"; _FromRecipient="frM"; 
                _xRelay.UpdateStatus(0, "Waiting for connection from " + (iniFileMX.is_APPMODE_BOSCH2MILE ? "BOSCH" : "Analytics") + " ..." + Environment.NewLine); 
            }
            
            Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "_xRelay.serverIsLive("+_xRelay.serverIsLive().ToString()+")"); 
            if (_xRelay.serverIsLive())
            {
                _xRelay.UpdateStatLine(3, "Going into IPv6: while (_xRelay.serverIsLive())");
            }
            else 
            {
                _xRelay.UpdateStatLine(3, "Warning, IPv6: not looping: while (_xRelay.serverIsLive())");
            }
            Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "FOR_MXLIB.isACM(" + FOR_MXLIB.isACM(20003).ToString() + ");"); 

            // ACM branch: it builds the access-control client from the form's recipient settings
            // and then blocks inside listenerForAcmPlugin88_AND_Melravia until the form or server
            // stops. The plain loop in the else branch never runs in this case.
            if (FOR_MXLIB.isACM(20005))   
            {
                Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "Before listenerForAcmPlugin88_AND_Melravia();"); 
                string acsTcpHost = _form1.txtBxRecipientHost_Text;
                int acsTcpPort = SharedFiles.myTools.strToInt(_form1.txtBxRecipientPort_Text, 89); 
                _isac = new MXPBridge.ACM.Melravia_AC(acsTcpHost, acsTcpPort, _xRelay, _form1.txtBxRecipientUser_Text, _form1.txtBxRecipientPass_Text);
                _xRelay.UpdateStatLine(1, "**!** listenerForAcmPlugin88_AND_Melravia, before...");
                listenerForAcmPlugin88_AND_Melravia(_listener, _AcmMode_DoorSysListener); 
                _xRelay.UpdateStatLine(1, "**!** listenerForAcmPlugin88_AND_Melravia, after...");
                // Cleared once the ACM loop returns so the relay can see that this entry point has
                // finished.
                XRelay._IPv6MainStarted_ParserFunc = false;
            }
            #endregion setupFor_Access_or_DMP
            else
            {
                int showLiveIndicatorEveryNLoops = 0;
                // Marks that the phone-home check is not yet running. The alarm text built here is
                // not used; only its side-effect-free computation happens.
                iniFileMX._phHomeReadingLoop = false; build_PendingAlarmMsg(_lastTimeACtrlPhonedHome, false);
                // Intervals below 60 seconds switch the missed-contact alarm off, matching the
                // threshold in PhoneHomeIsLate and IfPhoneHomeIsLate_MsgMilestone.
                if (iniFileMX._acCtrlCallEverySeconds >= 60) 
                    _xRelay.UpdateStatLine(1, "Alarm will be sent if no Access Control connection for [" + iniFileMX._acCtrlCallEverySeconds.ToString() + "] seconds.");
                else 
                    _xRelay.UpdateStatLine(1, "Alarm if no Access Control connection for x seconds is [off]."); 
                FormMain.UpdateStat_outputMilestoneEvCtrls(); 
                bool doFirstPhoneHome = true;
                if (doFirstPhoneHome) 
                {
                    // Starts the silence timer at now, so the first missed-contact alarm cannot
                    // fire until a full interval has passed.
                    localSrvrTCP.PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now);
                }

                // Device-map schedules are re-evaluated at each half-hour boundary; the next
                // boundary is recomputed after each refresh.
                DateTime nextHalfHourField = myTools.nextHalfHour(DateTime.Now); 
                while (_xRelay.serverIsLive()) 
                {
                    if(DateTime.Now >= nextHalfHourField)
                    {
                        FormMain._this._mxpbListGridDevMap.updateActiveSchedule(-1); 
                        nextHalfHourField = myTools.nextHalfHour(DateTime.Now);
                    }

                    // send the queued messages on to the event server
                    bool lockTaken = false; object temp_Lock=null;
                    try
                    {
                        // The lock object is captured into temp_Lock so that Exit in the finally
                        // releases exactly the object that was entered. lockTaken keeps Exit from
                        // running if Enter failed.
                        System.Threading.Monitor.Enter(temp_Lock = msgCommunication._msgCommLock, ref lockTaken);
                        int msgLimit = iniFileMX._analyMaxEventsAtATime; // just process a few at a time before allowing threads to work.
                        // A positive _analyMaxEventsAtATime caps each pass. For example, a limit
                        // of 5 with 12 queued sends 5 and leaves 7 for later passes. A limit of 0
                        // or less sends everything.
                        int limit = msgLimit > 0 ? Math.Min(msgLimit, msgCommunication._msgCommForMilestList.Count) : msgCommunication._msgCommForMilestList.Count; 
                        for (int ii = 0; ii < limit; ii++) 
                        {
                            msgCommForMilest comingCmd = (msgCommForMilest) msgCommunication._msgCommForMilestList[ii];
                            int _siFLG = comingCmd.mipType; string _siKeywordWithNum = comingCmd.keywordWTrailingNum;
                            string _siItem = comingCmd.tag; string _siMessage = comingCmd.msg; string _siEventName = comingCmd.evntName; 
                            sendEventOrAlarm(_siFLG, _siKeywordWithNum, _siItem, _siMessage, _siEventName, comingCmd.reverseDevMapLookup, comingCmd.timestamp);
                        }
                        if(msgLimit > 0) 
                        {
                            // just process a few at a time before allowing threads to work.
                            for (int ii = limit; ii > 0; ii--)
                            {
                                msgCommunication._msgCommForMilestList.RemoveAt(ii-1);
                            }
                        }
                        else 
                        {
                            // With no cap, every entry was sent above, so the whole list is
                            // emptied.
                            msgCommunication._msgCommForMilestList.Clear();
                        }
                    }
                    finally
                    {
                        if (lockTaken) 
                            System.Threading.Monitor.Exit(temp_Lock); 
                    }
                   
                    // Marks the loop as running, then checks whether the access-control side has
                    // been silent for too long; a late check raises the alarm and restarts the
                    // timer.
                    iniFileMX._phHomeReadingLoop = true; IfPhoneHomeIsLate_MsgMilestone();
                    // Logs a liveness line on pass 1, on passes 5, 10, 15 and 20, and then on
                    // every 50th pass.
                    if (++showLiveIndicatorEveryNLoops % 50 == 0 || showLiveIndicatorEveryNLoops == 1 || (showLiveIndicatorEveryNLoops < 21 && showLiveIndicatorEveryNLoops % 5 == 0)) 
                    {
                        _xRelay.UpdateStatLine(FormMain._db, "LOOKING(" + showLiveIndicatorEveryNLoops.ToString() + "): while (serverIsLive(T)) if (this._listener.Pending())"); 
                    }  
                    // Pending does not block, so AcceptSocket is only reached when a connection is
                    // already waiting and returns at once.
                    if (_listener.Pending())
                    {
                        _xRelay.UpdateStatLine(4, "Doing: listener.AcceptSocket() for incomming data server"); 

                        _listenerSocketList.Add(_listener.AcceptSocket());   
                    } 
                    int checkCount = 0, checkEvery = 1000; Thread thread = null;      
                    // At most one socket is handled per pass. Each branch that removes from the
                    // list breaks right away, because continuing a foreach after changing the list
                    // would throw.
                    foreach (Socket closSocket in _listenerSocketList)// remove closed/dead sockets
                    {              
                        checkCount++; 
                        if (checkCount % checkEvery == 1) _xRelay.UpdateStatus(5, "Has a incomming data socket" + Environment.NewLine); 
                        // A zero-timeout poll for SelectError spots a failed socket without
                        // waiting; that socket is dropped.
                        if (closSocket.Poll(0, System.Net.Sockets.SelectMode.SelectError)) 
                        {
                            _xRelay.UpdateStatus(4, "Removing socket" + Environment.NewLine);
                            _listenerSocketList.Remove(closSocket);// socket must die
                            break;
                        }
                        else if (closSocket.Poll(0, System.Net.Sockets.SelectMode.SelectRead))
                        {
                            DateTime maxTimeout = DateTime.Now; maxTimeout.AddSeconds( 20 ); 
                            _xRelay.UpdateStatus(900, "A_ON"); 
                            _xRelay.UpdateStatLine(FormMain._db, "Processing socket on new thread");

                            if (FOR_MXLIB.isACM(20004))  
                            {
                                if (thread != null)
                                { 
                                    thread.Abort();
                                    DateTime max10 = DateTime.Now.AddSeconds(20);   
                                    while (thread.ThreadState == System.Threading.ThreadState.Running && DateTime.Now < max10)
                                    {  
                                        System.Threading.Thread.Sleep(slp_200); 
                                    }
                                }
                                // In this branch the thread object is created but Start is not
                                // called here.
                                thread = new Thread(this.ACM_ParserFunction);  
                            }
                            else // first pass will always start the thread.
                            if (this.listening_thread_NotStarted)
                            { 
                                thread = new Thread(ACM_ParserFunction); 
                                _xRelay.UpdateStatLine(1, "LAUNCHING: new Thread(___ParserFunction)"); 
                                thread.Start(closSocket);
                                listening_thread_NotStarted = false; 
                            }
                            // The socket leaves the polling list whether or not a thread took it,
                            // so it is never polled again here.
                            _listenerSocketList.Remove(closSocket);
                            break; 
                        } 
                    } 
                    // A pause of 80 ms per pass; this sets both how quickly connections are
                    // noticed and how often the event queue is drained.
                    Thread.Sleep(slp_80);
                }
            }

            // Once the server stops, the phone-home check is marked off and the main listener is
            // released.
            build_PendingAlarmMsg(_lastTimeACtrlPhonedHome, false); iniFileMX._phHomeReadingLoop=false;
			_listener.Stop(); 
			listenerEndPoint = null;
		}
        public static bool _AcmPluginIsConnected88()
        {
            // TcpClient.Connected reports the state as of the last I/O, so a plugin that has just
            // gone away can still pass this check until a read or write fails.
            bool _AcmPluginIsConnected88 = _AcmPluginClient88 != null && _AcmPluginClient88.Connected 
                && _AcmPluginStream88 != null
                && _AcmPluginStreamReader88 != null && _AcmPluginStreamWriter88 != null;
            return _AcmPluginIsConnected88; 
        }
        /// <summary>
        /// Dereferences the writer, reader and client without null checks, so callers check
        /// _AcmPluginIsConnected88 first. Clearing the client is enough to make later checks report
        /// the plugin as gone.
        /// </summary>
        private void _AcmPluginDisconnect88()
        {
            _AcmPluginStreamWriter88.Close(); _AcmPluginStreamReader88.Close(); _AcmPluginClient88.Close();
            _AcmPluginStreamWriter88 = null; _AcmPluginStreamReader88 = null; _AcmPluginClient88 = null; 
        }
        private bool _AcMelraviaIsConnected_forListnr()
        { return _AcMelraviaClient_forListnr != null && _AcMelraviaClient_forListnr.Connected 
                && _AcMelraviaStream_forListnr != null
                && _AcMelraviaStreamReader_forListnr != null && _AcMelraviaStreamWriter_forListnr != null; }
        /// <summary>
        /// Closes the Melravia writer, reader and client. Like the plugin version, it is only
        /// called after _AcMelraviaIsConnected_forListnr returned true.
        /// </summary>
        private void _AcMelraviaDisconnect_forListnr()
        {
            _AcMelraviaStreamWriter_forListnr.Close(); _AcMelraviaStreamReader_forListnr.Close(); _AcMelraviaClient_forListnr.Close(); 
            _AcMelraviaStreamWriter_forListnr = null; _AcMelraviaStreamReader_forListnr = null;  _AcMelraviaClient_forListnr = null;  
        }
        /// <summary>
        /// Entry point for a background thread; the argument is a boxed int number of seconds. It
        /// waits in 200 ms steps, leaving early if the application starts closing, and then sends
        /// CONNECT_A2MX and pushes the plugin sleep and connect-mode settings in both cases.
        /// </summary>
        private void sendAcmOn89_CONNECT_L(object secondsToWaitObj)
        {
            int secondsToWait = (int)secondsToWaitObj;
            _xRelay.UpdateStatLine(3, "Wait " + secondsToWait.ToString() + " seconds to: sendAcmOn" + _myTcpCli89._connectedOnPort.ToString() + "(CONNECT_A2MX)");
            DateTime maxWaitUntil = DateTime.Now.AddSeconds(secondsToWait);
            while (DateTime.Now < maxWaitUntil  && !Program._ApplicationClosing)
            {
                Thread.Sleep(slp_200); 
            }
            if (Program._ApplicationClosing)
            {
                _xRelay.UpdateStatLine(1, "Application Closing"); 
            }
            else
            {
                _xRelay.UpdateStatLine(3, "Ready to: sendAcmOn" + _myTcpCli89._connectedOnPort.ToString() + "(CONNECT_A2MX)");
            }
            _myTcpCli89.sendAcmOn89("CONNECT_A2MX", "", 4); // plugIn Srvr may have died.
            FormMain._this.set_pluginMillisecondsSleep(iniFileMX._pluginSleep);
            FormMain._this.set_pluginConnectMode(iniFileMX._pluginConnectMode); 
        }
        /// <summary>
        /// Main ACM loop, which runs until the form or server stops. Each pass reports connection
        /// state, runs one Melravia step when both the plugin and the 89 client are up, accepts a
        /// new plugin connection, reconnects the 89 client, serves plugin requests and UI
        /// overrides, and runs any door queries that are due. An exception ends the loop; the
        /// finally block tears down every connection and stops the Melravia listener.
        /// </summary>
        public void listenerForAcmPlugin88_AND_Melravia(TcpListener listenForPlugin88, TcpListener listenForMELRAVIA)
        {
            _xRelay.UpdateStatLine(3, "TOP OF: listenerForAcmPlugin88_AND_Melravia()"); 
            #region VerifyGeniusSrvrConnection2AcmPlugIn_AND_Melravia
            bool showConnectedMsg = false;                 
			int connectCount=0;	
            int connectCountShow=0;
            int pend, pass88;
			DateTime sendKnownUsersTimeStart=DateTime.Now.AddSeconds(-1);  
			_myTcpCli89 = new MXPBridge.ACM.MyTcpClient(_xRelay); 
            Program.EventLog_WriteEntry(2, "MX:listenAcm_AND_Ison", "After new MyTcpClient(_xRelay);"); 
			bool showPluginConnectedMsg = false;  
            int message2AcmConnections = 0, message2AcmConnectionsShownTimes = 0;
            // Pass counter, used only to log the first five passes and then every 2000th.
            ulong  ii = 0;// stall for years if needed.
			try 
            {
                _if88DisCon_on89TellPluginToConnect = 5;
				#region listenForPlugin
                if (DateTime.Now >= _msg20161221)
                {
                    Program.EventLog_WriteEntry(4,
                    "MX:listenAcm_AND_Ison", "Before while (_xRelay.serverIsLive() && _xRelay.formIsLive()) {}");
                    _msg20161221 = DateTime.Now.AddMilliseconds(1000.0);
                }  
                // After a change in activity, up to 40 passes re-check the plugin connection, each
                // failed check sleeping 300 ms. A fully connected result ends the checks early.
                pend = 40; // after any ACX or Plugin activity change, we will allow up to N loop to show activity.
                pass88 = 0;
                while (FormMain.formMain_serverIsLive() && FormMain.formMain_formIsLive())  
                {
                    if (++ii <= 5 || ii % 2000 == 0) 
                    {
                        #region trackIt
                        _xRelay.UpdateStatLine(3, "IN LOOP: listenerForAcmPlugin88_AND_Melravia(" 
                            + ii + ", 85:" + _AcmPluginIsConnected88() +", 86:" + _myTcpCli89.isConnected() 
                            + ")"); 

                        pend = 40;
                        pass88 = 0;  
                        #endregion trackIt
                    }
                    if (pend > 0)
                    {
                        string pass88Str = (_AcmPluginClient88 != null ? "1" : "0");
                        string pass88Conn = (_AcmPluginClient88 != null ? (_AcmPluginClient88.Connected ? "1" : "0") : "?");
                        string pass88_1 = (_AcmPluginStream88 != null ? "1" : "0");
                        string pass88_2 = (_AcmPluginStreamReader88 != null ? "1" : "0");
                        string pass88_3 = (_AcmPluginStreamWriter88 != null ? "1" : "0");
                        // Five flags in order: client set, client connected, stream, reader,
                        // writer. For example, "10111" means the client exists but no longer
                        // reports Connected; only "11111" counts as connected.
                        string pass88Sphere = pass88Str + pass88Conn + pass88_1 + pass88_2 + pass88_3;
                        if (pass88Sphere.Equals("11111"))
                        {
                            _xRelay.UpdateStatLine(3, "IsConnected To Plugin-Listener: [" + pass88Sphere + "]");
                            pend = 0;
                        }
                        else
                        {
                            // Failed checks are logged on the first two passes and then on passes
                            // 8, 15, 22 and so on.
                            if (++pass88 <= 2 || pass88 % 7 == 1)
                            {
                                _xRelay.UpdateStatLine(3, "NotConnected To Plugin-Listener: [" + pass88Sphere + "]");
                            }
                            --pend; Thread.Sleep(slp_300);
                        }
                    }
                    // Melravia traffic is only serviced when both the plugin link and the 89
                    // client are up, because replies to Melravia events are sent out through the
                    // 89 client.
                    if (_AcmPluginIsConnected88() && _myTcpCli89.isConnected()) 
                    {
                        listenerForAC_MELRAVIA(listenForMELRAVIA, ref showConnectedMsg, ref connectCount, ref connectCountShow, ref sendKnownUsersTimeStart);
                    }                        

                    if (_xRelay.thread_getInt(INT_ConnectStatus) == 1)
                    if (_showLoopingMsgAt < DateTime.Now) 
                    {
                        if (_AcmPluginIsConnected88()) _xRelay.UpdateStatus(900, "C88_ON"); else _xRelay.UpdateStatus(900, "C88_OFF");
                        if (_myTcpCli89.isConnected()) _xRelay.UpdateStatus(900, "C89_ON"); else _xRelay.UpdateStatus(900, "C89_OFF");
                        _showLoopingMsgAt = DateTime.Now.AddSeconds(1); 
                    }
                    // If the refresh time lies more than 2 seconds ahead, for example after a
                    // clock change, it is pulled back to 1 second from now.
                    if (_showLoopingMsgAt > DateTime.Now.AddSeconds(2))
                    {
                        _showLoopingMsgAt = DateTime.Now.AddSeconds(1); 
                    }
                    #region accept new Listener socket
                    // A pending plugin connection always replaces the current one. The counter is
                    // decremented on disconnect and incremented on accept, and the shown-times
                    // copy is set equal to it so the "not connected" line is logged once per loss.
                    if (listenForPlugin88.Pending()) 
                    { 
                        _xRelay.UpdateStatLine(3, "MX:listenAcm_AND_Ison: listenForPlugin88.Pending() == Yes");
                        if (_AcmPluginIsConnected88()) 
                        {
                            --message2AcmConnections;
                            _AcmPluginDisconnect88(); 
                        }
                        // AcceptTcpClient does not block here because Pending was already true.
                        _AcmPluginClient88 = listenForPlugin88.AcceptTcpClient(); 
                        _AcmPluginStream88 = _AcmPluginClient88.GetStream();

                        _AcmPluginStreamReader88 = new StreamReader(_AcmPluginStream88, EncodingUtil._reader_streamEncoding);
                        _AcmPluginStreamWriter88 = new StreamWriter(_AcmPluginStream88, EncodingUtil._writer_streamEncoding);

                        message2AcmConnectionsShownTimes = message2AcmConnections = message2AcmConnections + 1;
                        _xRelay.UpdateStatLine(3, "Socket(" + _AcmPluginClient88.Client.Handle.ToString() + "): Tcp" + _xRelay.thread_getStr(STR_portA2MX) + " has just Connected! (" + message2AcmConnections.ToString() + ")");
                        showPluginConnectedMsg = true; 
                    }
                    #endregion accept new Listener socket

                    // if no plugin connection
                    if (!localSrvrTCP._AcmPluginIsConnected88() && _whenToConnectToAcmSrv88IfNeeded < DateTime.Now)
                    {
                        _if88DisCon_on89TellPluginToConnect = 5;
                        pend = 40;
                        _whenToConnectToAcmSrv88IfNeeded = DateTime.Now.AddSeconds(55);                      
                    }
                    // No plugin and a spent countdown: the pass does nothing but sleep 300 ms. The
                    // else branch runs whenever the plugin is connected or the countdown is still
                    // positive.
                    if (!localSrvrTCP._AcmPluginIsConnected88() && _if88DisCon_on89TellPluginToConnect < 1)// nobody with live connected
                    {
                        if (message2AcmConnections == message2AcmConnectionsShownTimes) 
                        {
                            _xRelay.UpdateStatLine(4, "AcmPlugin" + _xRelay.thread_getStr(STR_portA2MX) + ": Tcp_[NOT]_isConnected()");
                            ++message2AcmConnectionsShownTimes; 
                        } 
                        System.Threading.Thread.Sleep(slp_300);
                    }
                    else // plugin available or isAged
                    {
                        #region IsConnectedTo_AcmPlugIn
                        #region _myTcpCli89 
                        if (!_myTcpCli89.isConnected())
                        {
                            if (_viewMsg2015_10_6.Ticks < DateTime.Now.Ticks)
                            {
                                Program.EventLog_WriteEntry(3,
                                "MX:listenAcm_AND_Ison", "Inside else if (!_myTcpCli89.isConnected()) {}"); 
                                _viewMsg2015_10_6 = DateTime.Now.AddSeconds(50);  
                            }
                            // While MyTcpClient still believes a connection exists, the next
                            // reconnect attempt is pushed 60 seconds ahead.
                            if (MXPBridge.ACM.MyTcpClient.ThinksWhereConnected(_whenToConnectToAcmListener89)) 
                            {
                                _whenToConnectToAcmListener89 = DateTime.Now.AddSeconds(60);
                            }
                            if (_whenToConnectToAcmListener89 <= DateTime.Now)
                            {
                                if (MXPBridge.ACM.MyTcpClient.ThinksWhereConnected(_whenToConnectToAcmListener89)) 
                                _xRelay.UpdateStatLine(1, "*** Attempting unexpected necessary ConnectToAcmListener.");
                                Socket plugSocket = null; if(_AcmPluginIsConnected88()) plugSocket = _AcmPluginClient88.Client;
                                // Three connection tries, or two while the plugin still needs to
                                // be told to connect. The old client is disconnected first so
                                // every attempt starts from a closed state.
                                int ConnectToAcmListenerTries = 3;
                                if(_if88DisCon_on89TellPluginToConnect > 0) --ConnectToAcmListenerTries;
                                _myTcpCli89.Disconnect();
                                int okToSend89 = _myTcpCli89.Connect89WithRetries(plugSocket, ConnectToAcmListenerTries, ref _whenToConnectToAcmListener89); 
								// A result of 2 is logged as a successful connection and may
								// trigger the deferred all-doors query. A result of 0 zeroes the
								// countdown so the plugin is no longer prompted. Other results
								// change nothing.
								if (okToSend89 == 2)
								{
                                    if (localSrvrTCP._doInitialGetDoors && _gettingUsersFromMelravia < DateTime.Now)
                                    {
                                        localSrvrTCP._waitB4QuerydoorRdrId = null; 
                                        localSrvrTCP._waitB4QueryPhysStates = DateTime.Now.AddSeconds(2);
                                        localSrvrTCP._waitB4Q_isPollReq = false;
                                        localSrvrTCP._doInitialGetDoors = false; 
                                    }
                                    _xRelay.UpdateStatus(2, "ConnectToACM[Successful]" + Environment.NewLine);
                                    _xRelay.UpdateStatus(3, "ConnectToACM." + _xRelay.thread_getStr(STR_portMX2A) + "[Successful]" + Environment.NewLine);
								}
                                else if(okToSend89 == 0) 
                                {
                                    _if88DisCon_on89TellPluginToConnect = 0;// always bypass this if no 89 connection is maintained.
                                }
							}
                        }
                        #endregion _myTcpCli89
                        #region Run test by stopping/starting wcf for testing purposes.
                        // A WCF service state of 0 asks the relay to start it. Otherwise the
                        // periodic stop runs once its timer has passed and is then re-armed.
                        if (WCFServer.mxWcfSrvrHost._wcfServiceState == 0)
                        {
                            _xRelay.thread_getInt(INT_WCF_SRVC_START);
                        }
                        else
                        {
                            if (_testByTurnOffSrvcChannel.Ticks < DateTime.Now.Ticks)
                            {
                                _xRelay.thread_getInt(INT_WCF_SRVC_STOP); 
                                _testByTurnOffSrvcChannel = DateTime.Now.AddSeconds(_testByTurnOffSrvcChannelEverySeconds); 
                            }  
                        }
                        #endregion Run test by stopping/starting wcf for testing purposes.

                        #region Tell Plugin who and when to connect
                        // Starts one thread that sends CONNECT_A2MX after _srvcDelay seconds. If
                        // the 89 client is still connected right afterwards, the countdown is
                        // zeroed so no second thread is started; otherwise the countdown is
                        // decremented.
                        if (_myTcpCli89.isConnected() && _if88DisCon_on89TellPluginToConnect > 0) // 89 is okay, but maybe not 88.
                        {
                            Thread thread2 = new Thread(sendAcmOn89_CONNECT_L);
                            thread2.Start(iniFileMX._srvcDelay);

                            if (_myTcpCli89.isConnected()) 
                            {
                                _if88DisCon_on89TellPluginToConnect = 0; 
                            }
                            else 
                            {
                                --_if88DisCon_on89TellPluginToConnect;
                            }
                        }
                        #endregion Tell Plugin who and when to connect


                        #region Testing incomming from Plugin_Srvr (same request, just different listeners) eg. "message tcp out"
                        if (localSrvrTCP._AcmPluginIsConnected88())
                        {
                            if (showPluginConnectedMsg)
                            {
                                _xRelay.UpdateStatLine(5, "MyTcpListener: Tcp is Connected! (" + message2AcmConnections.ToString() + ")");
                                showPluginConnectedMsg = false;
                            }
                            // New plugin data is handled only after any user fetch in progress has
                            // finished, and then one line is read and answered over the plugin
                            // connection.
                            if (_AcmPluginStream88.DataAvailable) 
                            {
                                while (_gettingUsersFromMelravia > DateTime.Now) Thread.Sleep(slp_300);
                                _xRelay.UpdateStatLine(4, "MyTcpListener: (_AcmPluginStream88.DataAvailable)"); 
                                handleReqsFromPlugin(2, null, "Acm" + _xRelay.thread_getStr(STR_portA2MX));
                            } 
                            else // Pause to allow testing to happen and slow processing (gets users) 
                            {
                                System.Threading.Thread.Sleep(slp_250); 
                            }

                            // A non-null override string from the UI selects one action by
                            // substring. The tests run in order and the first match wins, so a
                            // string containing both SET_SLEEPMSEC and reqUsers only sets the
                            // sleep time.
                            string composedMsg; string overridesTcpDataAvail = _xRelay.thread_getStr(STR_OVERRIDE_READ88);
                            if (overridesTcpDataAvail != null)
                            {
                                if (overridesTcpDataAvail.Contains("SET_SLEEPMSEC")) 
                                {
                                    // The message is "<message", the shared separator, the value
                                    // and ">" sent through the 89 client. Resetting
                                    // _gettingUsersFromMelravia to now lets plugin reads continue
                                    // at once.
                                    composedMsg = "<message" + MXSHARE.FOR_ACM._TILDE_STR + iniFileMX._pluginSleep.ToString() + ">";
									_xRelay.UpdateStatLine(3, "Sent to pluging: Sleep for " + iniFileMX._pluginSleep + " after creating an event.");
                                    _myTcpCli89.sendAcmOn89("SET_SLEEPMSEC", composedMsg, 4);   
                                            _gettingUsersFromMelravia = DateTime.Now;
                                }  
                                else if (overridesTcpDataAvail.Contains("SET_CONNECTMODE"))
                                {
                                    composedMsg = "<message" + MXSHARE.FOR_ACM._TILDE_STR + iniFileMX._pluginConnectMode.ToString() + ">";
                                    _xRelay.UpdateStatLine(3, "Sent to pluging: Use '"
                                        + (MXSHARE.FOR_ACM.isNew_PLUGINCONNECTMODE(iniFileMX._pluginConnectMode) ? "NEW" : "ORIGINAL") + "' ConnectMode."); 
                                    _myTcpCli89.sendAcmOn89("SET_CONNECTMODE", composedMsg, 4); 
                                            _gettingUsersFromMelravia = DateTime.Now;
                                }
                                else if (overridesTcpDataAvail.Contains("reqUsers"))
                                {
                                    if (iniFileMX._ignoreReqUsers)
                                    {
                                        _xRelay.UpdateStatLine(3, "Ignoring reqUsers: ACM will process each users lookup individually when needed.");
                                    }
                                    else 
                                    {
                                        // Button-driven user fetch: it blocks plugin reads for up
                                        // to 120 seconds, sends MXREQ_USERS over the 89 client,
                                        // builds and writes the user pages itself through the 89
                                        // client's writer, and then lifts the block.
                                        _xRelay.thread_getInt(INT_ABORTUSERSBTN_ENABLE);
                                        _gettingUsersFromMelravia = DateTime.Now.AddSeconds(120); 
                                        _myTcpCli89.sendAcmOn89("MXREQ_USERS","",4);
                                        handleReqsFromPlugin(1, overridesTcpDataAvail, "Button"); 
                                        _gettingUsersFromMelravia = DateTime.Now;
                                    }
                                }
                                else if (overridesTcpDataAvail.Contains("reqDoors")) 
                                {
                                    // Makes the all-doors query due at once. Clearing the poll
                                    // flag lets it run even when periodic polling is off.
                                    _waitB4QueryPhysStates=DateTime.Now;
                                    _waitB4Q_isPollReq = false;
                                    _waitB4QuerydoorRdrId = null;
                                }
                                else if (overridesTcpDataAvail.Contains("TellPluginToggleTest1")) 
                                {
                                    string xmlResp = _myTcpCli89.sendAcmOn89("TellPluginToggleTest1","",4, true); 
                                    _xRelay.UpdateStatus(901, xmlResp);
                                }
                            }

                            // Single-door query. The timer is first pushed a year ahead so this
                            // branch does not run again by itself. The door is read, the cache
                            // updated with recognized values only, and one reqDoor1 tag is written
                            // out through the 89 client.
                            if (_waitB4QueryPhysState <= DateTime.Now && _waitB4QuerydoorRdrId != null)
                            {
                                _waitB4QueryPhysState = DateTime.Now.AddDays(365);
                                doorSrc door = _isac.ACGetDoor(_waitB4QuerydoorRdrId, true);
                                _doorCacheUpdateOrInsertFromDoorSrc(door, true); 
                                overridesTcpDataAvail = "<xPro.start.reqDoor1>" + buildDoorTag(door) +"<xPro.stop>|";
                                _myTcpCli89._streamWriter.WriteLine(overridesTcpDataAvail); _myTcpCli89._streamWriter.Flush();
                                // Repeats stop once the door's mode shows a lock state different
                                // from the one recorded at the start. Otherwise, while repeats
                                // remain, the next query is set _waitB4QuerySeconds ahead (2.25
                                // gives 2250 ms). When none remain, the door id is cleared.
                                bool isStarting_Locked = door.doorMode.StartsWith("LOCK", StringComparison.Ordinal); 
                                if (_waitB4QueryStartLocked != isStarting_Locked)
                                {
                                    _waitB4QuerysMore = 0; // if we saw our item_lock_change, then dont continue to check for other changes.
                                }
                                else if (_waitB4QuerysMore > 0)
                                {
                                    _waitB4QueryPhysState = DateTime.Now.AddMilliseconds((long)(_waitB4QuerySeconds * 1000.0)); 
                                    --_waitB4QuerysMore;
                                }
                                else 
                                {
                                    _waitB4QuerydoorRdrId = null;
                                }
                            }
                            else if (_waitB4QueryPhysStates <= DateTime.Now)
                            {
                                #region multiDoorReqs
                                // Runs when the request was not a periodic poll, or when polling
                                // is on. It re-arms the timer for _UpdtDoorsFreqSeconds later,
                                // marks the next run as a poll, rebuilds the whole door cache and
                                // writes every door tag in one reqDoors message.
                                if (!_waitB4Q_isPollReq || _waitB4Q_pollingIsOn())
                                {
                                    _waitB4QueryPhysStates = DateTime.Now.AddSeconds(FormMain._UpdtDoorsFreqSeconds);
                                    _waitB4Q_isPollReq = true;
                                    List<doorSrc> doorAy = _isac.ACGetDoors(true);
                                    _doorCacheFromDoorSrcList(true, doorAy);
                                    overridesTcpDataAvail = "<xPro.start.reqDoors>" + buildDoorTags(doorAy) +"<xPro.stop>|";
                                    _waitB4QuerydoorRdrId = null; 
                                    _myTcpCli89._streamWriter.WriteLine(overridesTcpDataAvail); _myTcpCli89._streamWriter.Flush();
                                }
                                #endregion multiDoorReqs
                            }
                        }
                        #endregion Testing incomming from Plugin_Srvr
						#endregion IsConnectedTo_AcmPlugIn

                    }
                } // while (FormMain.formMain_serverIsLive() && FormMain.formMain_formIsLive()) 
                #endregion listenForPlugin
            } 
            catch (System.Net.Sockets.SocketException se)
            {
				// Any exception ends the loop; the finally block below then closes every
				// connection and stops the WCF service.
				_xRelay.UpdateStatLine(2, "AcmPlugin Listener SocketException1: " + se.Message); 
            }
            catch (Exception ex) 
            {
				_xRelay.UpdateStatLine(2, "AcmPlugin Listener Exception1: " + ex.Message);
            }
            finally
            {
                _xRelay.UpdateStatLine(3, "Exiting: listenerForAcmPlugin88_AND_Melravia()");
                // Teardown stops WCF, drops the plugin and 89 links, reports both indicators as
                // they now stand, closes the Melravia connection and stops the Melravia listener.
                // The main listener is stopped by IPv6Main after this returns.
                _xRelay.thread_getInt(INT_WCF_SRVC_STOP);
                if (_AcmPluginIsConnected88()) 
                { _AcmPluginDisconnect88(); }
                if (_myTcpCli89.isConnected()) { _myTcpCli89.Disconnect(); }
                _xRelay.UpdateStatus(900, (_AcmPluginIsConnected88() ? "C88_ON" : "C88_OFF")); 
                _xRelay.UpdateStatus(900, (_myTcpCli89.isConnected() ? "C89_ON" : "C89_OFF")); 
                if (_AcMelraviaStreamReader_forListnr != null) { _AcMelraviaStreamReader_forListnr.Close(); _AcMelraviaStreamReader_forListnr = null; } 
                if (_AcMelraviaStreamWriter_forListnr != null) { _AcMelraviaStreamWriter_forListnr.Close(); _AcMelraviaStreamWriter_forListnr = null; }
                if (_AcMelraviaStream_forListnr != null) { _AcMelraviaStream_forListnr.Close(); _AcMelraviaStream_forListnr = null; }
                if (_AcMelraviaClient_forListnr != null) { _AcMelraviaClient_forListnr.Close();  _AcMelraviaClient_forListnr = null; } 
                if (listenForMELRAVIA != null) { listenForMELRAVIA.Stop(); } 
            } 
            #endregion VerifyGeniusSrvrConnection2AcmPlugIn_AND_Melravia
        }
        /// <summary>
        /// Does one non-blocking Melravia step per call from the ACM loop: refresh the indicators,
        /// accept a pending client in place of the old one, then either sleep 400 ms when
        /// disconnected or process one message. The timer passed by reference is the caller's
        /// sendKnownUsersTimeStart, not _showLoopingMsgAt.
        /// </summary>
        public void listenerForAC_MELRAVIA
            (TcpListener listenForAC_MELRAVIA
            , ref bool showConnectedMsg
            , ref int connectCount
            , ref int connectCountShow
            , ref DateTime showLoopingMsgAt
            )
        {
            try   
            {
                if (_xRelay.serverIsLive() && _xRelay.formIsLive())
                {
                    #region DBUGMSG2016SEP30
                    // Trace lines appear only while the MyTcpClient debug switch is on.
                    if (MXPBridge.ACM.MyTcpClient._DBUGMSG2016SEP30)
                    {
                        _xRelay.UpdateStatLine(1, "[DBMSEP30].TOP.OF: listenerForAC_MELRAVIA( ...)");
                    } 
                    #endregion DBUGMSG2016SEP30 

                    #region show listing status
                    if (_xRelay.thread_getInt(INT_ConnectStatus) == 1)
                    if (showLoopingMsgAt < DateTime.Now) 
                    {
                        if (_AcMelraviaIsConnected_forListnr()) _xRelay.UpdateStatus(900, "CAL_ON"); else _xRelay.UpdateStatus(900, "CAL_OFF");
                        if (_isac._tcpMelraviaCli.isConnected()) _xRelay.UpdateStatus(900, "CAR_ON"); else _xRelay.UpdateStatus(900, "CAR_OFF");
                        showLoopingMsgAt = DateTime.Now.AddSeconds(1); 
                    } 
                    #endregion show listing status

                    #region accept new ACMode socket
                    // A new Melravia connection always replaces the old one. connectCount drops by
                    // one for the old link and rises by one for the new one, and connectCountShow
                    // is set equal to it so the "not connected" line is logged once per loss.
                    if (listenForAC_MELRAVIA.Pending())
                    { 
                        if (_AcMelraviaIsConnected_forListnr())
                        {
                            connectCount = connectCount - 1; 
                            _AcMelraviaDisconnect_forListnr();  
                        }
                        _AcMelraviaClient_forListnr = listenForAC_MELRAVIA.AcceptTcpClient();
                        _AcMelraviaStream_forListnr = _AcMelraviaClient_forListnr.GetStream();
                        _AcMelraviaStreamReader_forListnr = new StreamReader(_AcMelraviaStream_forListnr, EncodingUtil._reader_streamEncoding);
                        _AcMelraviaStreamWriter_forListnr = new StreamWriter(_AcMelraviaStream_forListnr, EncodingUtil._writer_streamEncoding);

                        connectCountShow = connectCount = connectCount + 1; 
                        showConnectedMsg = true; 
                    } 
                    #endregion accept new socket
                    if (!_AcMelraviaIsConnected_forListnr())
                    {
                        if (connectCount == connectCountShow)
                        {
                            _xRelay.UpdateStatLine(3, "Melravia Listener: Tcp_[NOT]_isConnected()");
                            connectCountShow = connectCountShow + 1; 
                        }
                        System.Threading.Thread.Sleep(slp_400);  
                    } 
                    else
                    {
                        if (showConnectedMsg) 
                        {
                            _xRelay.UpdateStatLine(5, "MyTcpListener: Tcp is Connected! (" + connectCount.ToString() + ")"); 
                            showConnectedMsg = false; 
                        }
                        string clientMessage="";
                        // Either fresh bytes on the socket or requests left from an earlier batch
                        // trigger one round of processing.
                        if (_AcMelraviaStream_forListnr.DataAvailable
                            || _AcMelraviaStream_forListnr_DataOnQue()) 
                        {
                            rcvReqFromMelraviaAndReply_forListnr(ref clientMessage);
                        }
                        #region DBUGMSG2016SEP30
                        if (MXPBridge.ACM.MyTcpClient._DBUGMSG2016SEP30)
                        {
                            _xRelay.UpdateStatLine(1, "[DBMSEP30].AFTER: if (_AcMelraviaStream_forListnr.DataAvailable ...)");
                        } 
                        #endregion DBUGMSG2016SEP30
                    }  
                } 
            } 
            catch (SocketException se) 
            {
                // Socket and other exceptions are logged and swallowed, so the ACM loop keeps
                // running and retries on the next pass.
                _xRelay.UpdateStatLine(2, "Melravia Listener SocketException1: " + se.Message); 
            }
            catch (Exception ex) 
            {
                _xRelay.UpdateStatLine(2, "Melravia Listener Exception1: " + ex.Message); 
            }
        }
#region handleReqsFromPlugin
        // multiple instances can call this same funct, therefore data must be exchanged from as few path as possible.
        public bool handleReqsFromPlugin(int mode, String messageAlreadyHave, string receivedFromWho)
        {
            // if mode == 2, then readLine from _AcmPluginStreamReader88, otherwise use the message already read
            string streamReadMsg=null; bool replyWasWildcard = false; 
            // In mode 2 the reply goes back over the plugin connection, so without one the call
            // returns false at once.
            if (!_AcmPluginIsConnected88() && mode == 2) return false;
            try 
            {
                _hrfpAt = "1000"; 
                if (mode == 2) 
                {
                    _hrfpAt = "1636"; 
                    if (_AcmPluginStream88.DataAvailable)  
                    {
                        _hrfpAt = "1639"; 
                        // ReadLine waits for a full line even though DataAvailable only shows that
                        // some bytes arrived. The user-fetch wait after it delays handling, not
                        // reading.
                        streamReadMsg = _AcmPluginStreamReader88.ReadLine(); 
                        while (_gettingUsersFromMelravia > DateTime.Now) { Thread.Sleep(slp_300); }
                        if (streamReadMsg != null && streamReadMsg.Length > 0)
                        {
                            _hrfpAt = "1646"; 
                            handleReqsFromPluginWorker(streamReadMsg, _AcmPluginStreamWriter88, _AcmPluginClient88, receivedFromWho);
                        }
                    }
                }    
                else if (messageAlreadyHave.Length > 0 && mode == 1)
                {
                    _hrfpAt = "1656"; 
                    handleReqsFromPluginWorker(messageAlreadyHave, _myTcpCli89._streamWriter, _myTcpCli89._client, receivedFromWho);
                }
            } 
            catch (Exception ex) 
            {
                _xRelay.UpdateStatLine(2, "_AcmPluginStreamWriter" + _xRelay.thread_getStr(STR_portA2MX) + " Exception(" + _hrfpAt + "): " + ex.Message); 
                _xRelay.UpdateStatLine(3, "_AcmPluginStreamWriter" + _xRelay.thread_getStr(STR_portA2MX) + " Exception(" + _hrfpAt + "): " + ex.Message); 
                // Any failure closes and clears the plugin connection, so the ACM loop sees it as
                // gone and waits for the plugin to reconnect.
                if (_AcmPluginStreamWriter88 != null) _AcmPluginStreamWriter88.Close(); if (_AcmPluginStreamReader88 != null) _AcmPluginStreamReader88.Close(); if (_AcmPluginClient88 != null) _AcmPluginClient88.Close(); 
                _AcmPluginStreamWriter88 = null; _AcmPluginStreamReader88 = null; _AcmPluginClient88 = null;  
            } 
            // Returns the local flag, which no branch here sets to true.
            return replyWasWildcard; 
        }

#endregion handleReqsFromPlugin


        #region issuesCommandsToMelraviaMultipleCommandsMethods
        /// <summary>
        /// In list mode it returns the entry at _melravia_reqNextIdx and then advances the index;
        /// callers check it is in range first (as _AcMelraviaStream_forListnr_DataOnQue does),
        /// since an index of -1 or past the end throws. In ring mode it takes the ready slot,
        /// blanks it and advances with wrap-around, or returns "" when the ring is empty.
        /// </summary>
        public static string _melravia_reqGetNextAndIncr() 
        {
            if (_melravia_reqAy == null) return _melravia_reqList[_melravia_reqNextIdx++]; 
            if (_melravia_reqAyAvailableIdx != _melravia_reqAyReadyIdx)
            {   
                string retReq = _melravia_reqAy[_melravia_reqAyReadyIdx];
                _melravia_reqAy[_melravia_reqAyReadyIdx] = "";
                if (_melravia_reqAyReadyIdx < _melravia_reqAy.Length-1) 
                { _melravia_reqAyReadyIdx++;  }
                else // wrap ready DataCell to re-use more
                { _melravia_reqAyReadyIdx = 0;  }
                return retReq;
            }
            return "";
        }
        /// <summary>
        /// The ring counts as full when the available index sits just behind the ready index, or at
        /// the last slot while ready is 0. One slot always stays empty so a full ring can be told
        /// apart from an empty one. For example, with length 4, ready 2 and available 1, three
        /// entries are stored and the ring is full.
        /// </summary>
        public static bool _melravia_reqAyIsFull(out int dropCount)
        {
            if (_melravia_reqAyAvailableIdx == _melravia_reqAyReadyIdx-1
                || (_melravia_reqAyAvailableIdx+1 >= _melravia_reqAy.Length && _melravia_reqAyReadyIdx == 0)) 
            {
                dropCount = ++_melravia_reqAyIsFullCount;
                _melravia_reqAyIsFullCountTotal++; 
                return true;
            }
            dropCount = _melravia_reqAyIsFullCount = 0; 
            return false; 
        }
        /// <summary>
        /// In ring mode a full ring drops the new request and logs on the 1st, 11th, 21st and later
        /// consecutive drops. Otherwise the request is stored at the available index, which then
        /// moves forward and wraps to 0 after the last slot.
        /// </summary>
        public  void _melravia_reqAdd(string requestString)
        {
            if (_melravia_reqAy == null) 
            {
                _melravia_reqList.Add(requestString);
            }
            else 
            {
                int dropCount = 0; 
                if (_melravia_reqAyIsFull(out dropCount)) 
                {
                    if ((dropCount % 10) == 1) 
                    {
                        _xRelay.UpdateStatLine(1, "MultiReqQue is FULL."+" DropCount(recent:"+dropCount+", total:"+_melravia_reqAyIsFullCountTotal+")"); 
                    }
                }
                else 
                {
                    _melravia_reqAy[_melravia_reqAyAvailableIdx] = requestString; 
                    if (_melravia_reqAyAvailableIdx < _melravia_reqAy.Length - 1)
                    {
                        _melravia_reqAyAvailableIdx ++;
                    }
                    else 
                    {
                        _melravia_reqAyAvailableIdx = 0;
                    }
                }
            }
        }
        /// <summary>
        /// In list mode this is the total list length, not the unread remainder;
        /// _melravia_reqNextIdx tells how far reading has got.
        /// </summary>
        public static int _melravia_reqCount
        {
            get
            {
                if (_melravia_reqAy == null) 
                {
                    return _melravia_reqList.Count; 
                }
                // else using _melravia_reqAy as array
                if (_melravia_reqAyAvailableIdx == _melravia_reqAyReadyIdx) return 0;
                // Without wrap-around the count is a plain difference; for example, available 4
                // and ready 1 give 3.
                if (_melravia_reqAyAvailableIdx > _melravia_reqAyReadyIdx) 
                    return _melravia_reqAyAvailableIdx - _melravia_reqAyReadyIdx; // simple linear math 
                if (_melravia_reqAyAvailableIdx < _melravia_reqAy.Length && _melravia_reqAyReadyIdx < _melravia_reqAy.Length)
                {
                    // With wrap-around, the entries from ready to the end are added to those from
                    // 0 up to available. For example, with length 5, ready 3 and available 1:
                    // (5-1-3)+(1+1) = 3 entries, at indexes 3, 4 and 0.
                    return (_melravia_reqAy.Length-1 - _melravia_reqAyReadyIdx) + (_melravia_reqAyAvailableIdx + 1); // wrap around math
                }
                return 0; 
            }
        }
        #endregion issuesCommandsToMelraviaMultipleCommandsMethods


        #region rcvReqFromMelraviaAndReply_forListnr 
        /// <summary>
        /// In list mode an index of -1 means nothing is queued, and an index equal to the count
        /// means the batch is used up.
        /// </summary>
        private bool _AcMelraviaStream_forListnr_DataOnQue() 
        {
            if (_melravia_reqAy == null) 
            return _melravia_reqNextIdx >= 0 && _melravia_reqNextIdx < _melravia_reqCount; 
            return _melravia_reqCount > 0; 
        }
        /// <summary>
        /// Handles one Melravia message per call. Fresh socket data wins over queued requests: it
        /// is read in full, a batch is split and the rest queued, and only the first request is
        /// handled now. Otherwise the next queued request is taken. The method returns false and
        /// sets typeReceived to null on every path.
        /// </summary>
        public bool rcvReqFromMelraviaAndReply_forListnr(ref string typeReceived) 
        {
            typeReceived = null; string clientMessage=null; 
            if (!_AcMelraviaIsConnected_forListnr())
            {
                // When disconnected it returns early unless list-mode requests remain. With a null
                // stream, though, the branch below only logs, so those queued requests wait until
                // a stream exists again.
                if(_melravia_reqNextIdx < 0 || _melravia_reqNextIdx >= _melravia_reqCount) return false;  
            }
            // dbugPoint records the last step reached and is printed if an exception is caught
            // below.
            string dbugPoint = "010.DatOnQ:" + (_AcMelraviaStream_forListnr != null ? "ok" : "null");
            try
            {
                if (_AcMelraviaStream_forListnr == null)
                {
                    _xRelay.UpdateStatLine(1, "rcvReqFromMelraviaAndReply_forListnr() OBJ REF IS NULL: (_AcMelraviaStream_forListnr == null)");
                }
                else 
                {
                    if (_AcMelraviaStream_forListnr.DataAvailable)
                    {
                        dbugPoint = "020.read1";
                        int cbufLen =0; 
                        clientMessage = MXPBridge.ACM.MyTcpClient.readByteByByte(_AcMelraviaStream_forListnr, _AcMelraviaStreamReader_forListnr, 20000, 2000, ref cbufLen);
                        dbugPoint = "021.read2:" + (clientMessage != null ? "ok" : "null");
                        _xRelay.UpdateStatSplit(3, "Received from MELRAVIA", clientMessage, '|');
                        // A mismatch between the reported buffer length and the returned text
                        // length is only logged; processing continues with the text.
                        if (cbufLen != clientMessage.Length)
                        {
                            _xRelay.UpdateStatLine(3, "FROM MELRAVIA: cbufLen(" + cbufLen + ") != clientMessage.Len(" + clientMessage.Length + ")");
                        }
                        dbugPoint = "022.ifMReq";
                        clientMessage = ifMultipleReqQueThen(clientMessage); 
                    }
                    else 
                    if (_AcMelraviaStream_forListnr_DataOnQue()) 
                    {
                        dbugPoint = "020.reqL"; clientMessage = _melravia_reqGetNextAndIncr();
                    }
                    dbugPoint = "030.if";
                    if (clientMessage != null && clientMessage.Length > 0)
                    {
                        bool ackBack = true;
                        dbugPoint = "031.if";
                        dbugPoint = "034.if";
                        if (ackBack)
                        {
                            dbugPoint = "035.handl";
                            handleReqsFromMelravia(clientMessage);
                        }   
                    }
                    #region DBUGMSG2016SEP30
                    if (MXPBridge.ACM.MyTcpClient._DBUGMSG2016SEP30)
                    {
                        _xRelay.UpdateStatLine(1, "[DBMSEP30].AFTER: if (clientMessage != null && clientMessage.Length > 0)");
                    }
                    #endregion DBUGMSG2016SEP30
                    dbugPoint = "040.endif";
                }
            }
            catch (Exception ex)
            {
                _xRelay.UpdateStatLine(3, "MELRAVIA Listener(At:" + dbugPoint + ") Exception: " + ex.Message); 
            }
            return false;
        }
#endregion rcvReqFromMelraviaAndReply_forListnr
        #region setCommunicationStatus_no_LongerCommDevice
        /// <summary>
        /// Stores the time through the ref parameter, so callers decide which timestamp field gets
        /// the acknowledgment.
        /// </summary>
        public static void PhoneHomeAcknowledgement(ref DateTime lastTimeACtrlPhonedHome, DateTime gotPhoneHomeAt)
        { lastTimeACtrlPhonedHome = gotPhoneHomeAt; }
        public static string build_PendingAlarmMsg(DateTime lastTimeACtrlPhonedHome, bool mightBeOn)
        {
            string alarmDetail;
            // Only when the alarm might be on and the interval is at least 60 seconds is a due
            // time shown. ToLongTimeString is culture-formatted, so splitting on the first space
            // drops a trailing AM/PM part. For example, a last contact at 10:00:00 with a
            // 300-second interval gives "Non-Connect Alarm at 10:05:00".
            if (mightBeOn && iniFileMX._acCtrlCallEverySeconds >= 60)
            {
                alarmDetail = lastTimeACtrlPhonedHome.AddSeconds(iniFileMX._acCtrlCallEverySeconds).ToLongTimeString();
                string[] spaceSplit = alarmDetail.Split(' ');
                alarmDetail = "at " + spaceSplit[0];
            }
            else 
            {
                alarmDetail = "[off]"; 
            }
            return "Non-Connect Alarm " + alarmDetail; 
        }
        public bool PhoneHomeIsLate() 
        {
            // Intervals under 60 seconds mean the check is off. Past this line the configured
            // value is at least 60, so it is the one used.
            if (iniFileMX._acCtrlCallEverySeconds < 60) 
                return false; 

            var max4DmpOrAcm = iniFileMX._acCtrlCallEverySeconds >= 60 ? 
                (int)iniFileMX._acCtrlCallEverySeconds : ZENVETIA.FOR_LORDADOR._AccessCtrlCallMaxNoCallSeconds;  
            // Late when the last contact is older than the interval. For example, with 300 seconds
            // and a last contact at 10:00:00, this becomes true at 10:05:01.
            return _lastTimeACtrlPhonedHome < DateTime.Now.AddSeconds(max4DmpOrAcm*-1);
        }
        public bool IfPhoneHomeIsLate_MsgMilestone()
        {
            if (iniFileMX._acCtrlCallEverySeconds >= 60 && PhoneHomeIsLate()) 
            { 
                // The timer is reset before the alarm is sent, so continued silence raises at most
                // one alarm per interval. The _itemIfItemNotFndUSEIT flag is set only for the
                // duration of this one send.
                localSrvrTCP.PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now); 
                FormMain._itemIfItemNotFndUSEIT = true;
                sendAlarmOrEventForPhoneHome("itemNameHERE", "Communication timeout from Access Ctrl system", DateTime.Now);
                FormMain._itemIfItemNotFndUSEIT = false; 
                return true;  
            }
            return false; 
        }
        /// <summary>
        /// Reads the relay's reply the same way the other senders do: null is logged as a failure,
        /// a non-empty string as an error text, and an empty string as success.
        /// </summary>
        public void sendAlarmOrEventForPhoneHome(string itemName, string message, DateTime timestamp)
        {
            string alrmFail = _xRelay.thread_SendToEventSrvr(SEND_ALARM, itemName, "AlarmType", message, "AlarmName", timestamp);  
            if (alrmFail == null) 
            {
                _xRelay.UpdateStatus(0, "**!!!!** Alarm: failed(null)" + Environment.NewLine); 
            }
            else if (alrmFail.Length > 0) 
            {
                _xRelay.UpdateStatus(0, "***** Alarm: " + alrmFail + Environment.NewLine);
            }
            else 
            {
                _xRelay.UpdateStatus(0, "***** Alarm: successful(" + (itemName != null ? itemName : "itemNameIsNull") + "): " + message + Environment.NewLine); 
            }
        }
        #endregion setCommunicationStatus

        /// <summary>
		/// Queues a batch of Access Control requests and returns the first one
		/// </summary>
		private string ifMultipleReqQueThen(string clientRequests)
        {
            // Melravia can send several requests in one read, separated by '|'. A single request
            // followed by one trailing '|' still counts as a single request.
            char OR_token = '|'; 
            string[] orRej_sets = clientRequests.Split(OR_token); 
            if (orRej_sets.Length > 2)
            {
                // The logged batch size leaves out an empty part after the final '|'; for example,
                // "<a>|<b>|<c>|" splits into 4 parts and is logged as 3.
                int count = orRej_sets.Length; 
                if (orRej_sets.Length > 1 && 
                    (orRej_sets[orRej_sets.Length - 1].Trim().Length < 1))
                    --count; 
                _xRelay.UpdateStatLine(3, "Received batch of (" + count + ") requests from MELRAVIA."); 
            }
            // Nothing is queued for a single request. For example, "<a><b>|" splits into "<a><b>"
            // and "", and is returned unchanged.
            if (orRej_sets.Length < 2 || (orRej_sets.Length == 2 && orRej_sets[1].Trim().Length < 1)) return clientRequests; 

            if (localSrvrTCP._melravia_reqAy == null)
            {
                // In list mode a new batch replaces any requests still unread from the previous
                // one.
                _melravia_reqList.Clear(); // clear ones not yet processed, and refill.
                localSrvrTCP._melravia_reqNextIdx = -1; 
            }
            foreach (string orRej_set in orRej_sets)
            {
                // Each part is kept from its first '<' to its end; text before that is dropped,
                // and a part with no '<' is skipped.
                int rpl_start_withStart = orRej_set.IndexOf('<'); 
                int rpl_start_withStop1 = orRej_set.Length-1; 
                int rpl_start_withStop2 = orRej_set.Length-1; 
                if (rpl_start_withStart >= 0 && rpl_start_withStop1 >= 0 && rpl_start_withStop1 > rpl_start_withStart) 
                {
                    _melravia_reqAdd(orRej_set.Substring(rpl_start_withStart, rpl_start_withStop2 + 1 - rpl_start_withStart)); 
                }
            }
            _xRelay.UpdateStatLine(3, "ifMultiReqQueThen("+_melravia_reqCount+" potential requests)"); 
            if (_melravia_reqAy == null)
            {
                // List mode returns entry 0 now and sets the read index to 1 when more entries
                // follow. With a single entry the index stays -1, so nothing is left pending.
                if(_melravia_reqCount >= 2) _melravia_reqNextIdx = 1;
                if (_melravia_reqCount >= 1) return _melravia_reqList[0];
                return clientRequests;
            }
            else
            {
                // Ring mode returns the oldest entry in the ring, which can predate this batch if
                // earlier requests were still waiting.
                if (_melravia_reqCount >= 1) return _melravia_reqGetNextAndIncr();
                return clientRequests;
            }
			
		}

		/// <summary>
		/// Hanldes the current Access Control Request
		/// </summary>
		public bool handleReqsFromPluginWorker(string clientMessage, StreamWriter streamWriter, TcpClient tcpClient, string recvdFromWho) 
        {
            _hrfpAt = "2122"; 
			_xRelay.UpdateStatus(3, "Received from " + recvdFromWho + ": '" + clientMessage + "'" + Environment.NewLine); 
            // Dispatch is by substring, and the first matching branch wins. Any message matching
            // none of them is forwarded to the access-control system as a command.
            if (clientMessage.Contains("reqUsers"))
            {
                #region REQ users
                _hrfpAt = "2128"; int _carryOn = 1; string multipleStop = "";
                // Users are fetched in pages of 50. The fetch call moves mnyMnyStart forward and
                // reports through carryAgain whether another page follows.
                int limit = 50, mnyMnyStart = 1;  
                if (iniFileMX._ignoreReqUsers)
                {
                    _hrfpAt = "2138"; 
                    _xRelay.UpdateStatLine(3, "Ignoring reqUsers: ACM will process each users lookup individually when needed.");
                    _carryOn = -1;  // dont even send a "stop" command as Melravia may be confused.
                }
                else 
                {
                    _hrfpAt = "2145";
                    _xRelay.thread_getInt(INT_ABORTUSERSBTN_ENABLE);
                    _xRelay.UpdateStatus(2, "Received 'reqUsers'" + Environment.NewLine);
                }
                // Each pass writes one reply. Pages with more to come end in "<xPro.stop.more>|"
                // and the last page ends in "<xPro.stop>|". When requests are being ignored
                // (_carryOn of -1), one pass with no users still writes
                // "<xPro.start.reqUsers><xPro.stop>|" before the loop ends.
                while (_carryOn != 0) 
                {
                    _hrfpAt = "2152";
                    List<acmUser> userList = null;
                    if (_carryOn != -1) 
                    {
                        bool carryAgain=_carryOn==1; 
                        if (FormMain._checkBoxReqUsersQuick_Checked) 
                        {
                            userList = _isac.ACUserCredentialsQuick(iniFileMX._RecipDisconIfNotInUse, limit, ref mnyMnyStart, ref carryAgain);
                        }
                        else 
                        {
                            userList = _isac.ACUserCredentials(iniFileMX._RecipDisconIfNotInUse, limit, ref mnyMnyStart, ref carryAgain);
                        }
                        _carryOn = carryAgain ? 1 : 0; 
                    }
                    _xRelay.UpdateStatus(4, "DID ACGetUserCredentials." + Environment.NewLine);
                    _hrfpAt = "2177";
                    multipleStop = "<xPro.start.reqUsers>";
                    for (int indxx = 0; userList != null && indxx < userList.Count; indxx++)
                    {
                        _hrfpAt = "2181";
                        acmUser user = userList[indxx];
                        // Users after the first in each page are offered to the test combo list
                        // while it has fewer than 12 entries, or when their name contains the
                        // fragments checked here. An entry reads initials~id~first last, with the
                        // initials falling back to idInitials when both names are empty.
                        if (indxx > 0) // skip first user
                        { 
                            if (FormMain._comboBoxSendUserIDAsTest_StringList.Count < 12
                                || user.lastName.Contains("Gr") || user.firstName.Contains("Je"))
                            {
                                string sTagIni = (user.firstName != null && user.firstName.Length > 0 ? user.firstName.Substring(0, 1) : "") + 
                                    (user.lastName != null && user.lastName.Length > 0 ? user.lastName.Substring(0, 1) : ""); 
                                if (sTagIni.Length < 1) 
                                {
                                    sTagIni = user.idInitials; 
                                }
                                FormMain._comboBoxSendUserIDAsTest_StringList.Add(sTagIni + "~" + user.userIdString + "~" + user.firstName + " " + user.lastName); 
                            }      
                        }
                        string u_local_image_PthId = _xRelay.thread_getStr(STR_IMAGE_PATH).Trim();  
                        string u_deep_link_id = _xRelay.thread_getStr(STR_DEEPLINK).Trim(); 
                        // The image folder gets a trailing backslash if it lacks one, and an empty
                        // picture file name is sent as the literal "null".
                        if (u_local_image_PthId.Length > 0 && !u_local_image_PthId.Substring(u_local_image_PthId.Length - 1).Equals("\\")) u_local_image_PthId += "\\";
                        string imageURL = u_local_image_PthId + user.picFile;  if (user.picFile.Length < 1) imageURL = "null";
                        // One user is sent as initials, first name, last name, image path and
                        // deep-link id inside one angle-bracket pair, separated by backticks.
                        multipleStop += "<"+ user.idInitials + "`" + user.firstName + "`" + user.lastName + "`" + imageURL + "`" + u_deep_link_id + ">";
                    }
                    _hrfpAt = "2193";
                    if (_carryOn == 1) multipleStop += "<xPro.stop.more>|";   
                    else 
                    { 
                        multipleStop += "<xPro.stop>|"; _xRelay.thread_getInt(INT_ABORTUSERSBTN_DISABLE); 
                    }
                    if (_carryOn == -1) _carryOn = 0;

                    string remEp2="?"; int remPort2=0; 
                    myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remEp2, ref remPort2);

                    streamWriter.WriteLine(multipleStop); streamWriter.Flush(); 
                    _xRelay.UpdateStatLine(2, "Returned: " + multipleStop);
                    _xRelay.UpdateStatus(3, "SentTo(" + remEp2 + ", " + remPort2 + "):" + multipleStop + Environment.NewLine); 
                }
                #endregion REQ users
            }
            else if (clientMessage.Contains("reqUser1><"))
            {
                #region REQ user
                // The request arrives as bracketed fields; the second field is the user id looked
                // up. For example, "<reqUser1><1234>" looks up user 1234.
                int countFilled = 0; string [] srvrMsgAy = serverMessage_Split(20, clientMessage, ref countFilled);
                if (srvrMsgAy.Length < 2) return false;
                _xRelay.thread_getInt(INT_ABORTUSERSBTN_ENABLE);
                _xRelay.UpdateStatus(2, "Received '" + srvrMsgAy[0] + " for " + srvrMsgAy[1] + "'" + Environment.NewLine);
                string multipleStop="";           
                acmUser user = _isac.ACUserCredential(iniFileMX._RecipDisconIfNotInUse, srvrMsgAy[1]); 
                _xRelay.UpdateStatus(4, "DID ACGetUserCredential." + Environment.NewLine);
                multipleStop = "<xPro.start.reqUser1>";
                string u_local_image_PthId1 = _xRelay.thread_getStr(STR_IMAGE_PATH).Trim();  
                string u_deep_link_id1 = _xRelay.thread_getStr(STR_DEEPLINK).Trim(); 
                if (u_local_image_PthId1.Length > 0 && !u_local_image_PthId1.Substring(u_local_image_PthId1.Length - 1).Equals("\\")) u_local_image_PthId1 += "\\";
                string imageURL1 = u_local_image_PthId1 + user.picFile;  if (user.picFile.Length < 1) imageURL1 = "null";
                multipleStop += "<" + user.idInitials + "`" + user.firstName + "`" + user.lastName + "`" + imageURL1 + "`" + u_deep_link_id1 + ">";
                multipleStop += "<xPro.stop>|";
                _xRelay.thread_getInt(INT_ABORTUSERSBTN_DISABLE);
                string  remEp3="?"; int remPort3=0; 
                myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remEp3, ref remPort3);

                streamWriter.WriteLine(multipleStop); streamWriter.Flush(); 
                _xRelay.UpdateStatLine(2, "Returned: " + multipleStop);
                _xRelay.UpdateStatus(3, "SentTo(" + remEp3 + ", " + remPort3 + "):" + multipleStop + Environment.NewLine); 
                #endregion REQ user
            }
            else if (clientMessage.Contains("reqDoorCtrlrs")) 
            {
                #region reqDoorCtrlrs
                _xRelay.UpdateStatus(2, "Received 'reqDoorCtrlrs'" + Environment.NewLine);
                // Always answers with a single controller entry built from the system name in the
                // form.
                string multipleStop = "<xPro.start><" + FormMain._textBoxSystemNameSmartCli_Text + FOR_ACM._TILDE_STR + "Crystal Matrix>" + "<xPro.stop>|"; 
                string  remEp4="?"; int remPort4=0; 
                myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remEp4, ref remPort4);

                streamWriter.WriteLine(multipleStop); streamWriter.Flush(); 
                _xRelay.UpdateStatLine(2, "Returned: " + multipleStop);
                _xRelay.UpdateStatus(3, "SentTo(" + remEp4 + ", " + remPort4 + "):" + multipleStop + Environment.NewLine); 
                #endregion reqDoorCtrlrs
            } // if (clientMessage.Contains("reqDoorCtrlrs"))
            else if (clientMessage.Contains("DISCONNECT89"))  
            {
                #region close port connect 89
                // The 89 client is dropped and this call then blocks for 35 seconds, refreshing
                // both indicators once per second. If door polling was active, the next reconnect
                // triggers a fresh all-doors query.
                if (_myTcpCli89 != null)
                {
                    _myTcpCli89.Disconnect();  
                    _xRelay.UpdateStatus(2, "ACM closing Listener");
                    _xRelay.UpdateStatus(3, "ACM closing Listener" + _xRelay.thread_getStr(STR_portMX2A));
                    for (int ii = 35; ii > 0; --ii)
                    {
                        System.Threading.Thread.Sleep(slp_1000);                        
                        _xRelay.UpdateStatus(2, FOR_ACM._TILDE_STR+"."+ii); 
                        if (_AcmPluginIsConnected88()) _xRelay.UpdateStatus(900, "C88_ON"); else _xRelay.UpdateStatus(900, "C88_OFF");
                        if (_myTcpCli89.isConnected()) _xRelay.UpdateStatus(900, "C89_ON"); else _xRelay.UpdateStatus(900, "C89_OFF");
                    }
                    if (_waitB4Q_isPollReq)
                    {
                        _doInitialGetDoors = true; 
                    }
                }
                #endregion close port connect 89
            } // if closePortConnect89
            else if (clientMessage.Contains("reqDoors"))
            {
                #region reqDoors
                _xRelay.UpdateStatus(2, "Received 'reqDoors'" + Environment.NewLine);
                string  remEp5="?"; int remPort5=0; 
                myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remEp5, ref remPort5);
                _xRelay.UpdateStatus(5, "ACGetDoors: (u:" + _form1.txtBxRecipientUser_Text+ " -- p:***)" + Environment.NewLine);
                // Queries every door and answers with all door tags between "<xPro.start>" and
                // "<xPro.stop>|"; each tag is also written to the status log.
                List<doorSrc> doors = _isac.ACGetDoors(iniFileMX._RecipDisconIfNotInUse); 
                _xRelay.UpdateStatLine(4, "ACGetDoors: (DID ACGetDoors.)");
                string multipleStop = "<xPro.start>";
                _xRelay.UpdateStatLine(3, "[start] ********** SendTo(" + remEp5 + ", " + remPort5 + ") ...");
                _xRelay.UpdateStatLine(3, multipleStop);
                multipleStop += buildDoorTags(doors);
                multipleStop += ("<xPro.stop>|"); 
                _xRelay.UpdateStatLine(3, "<xPro.stop>|");
                _xRelay.UpdateStatLine(3, "... [end] ********** SendTo(" + remEp5 + ", " + remPort5 + ")");
                streamWriter.WriteLine(multipleStop); streamWriter.Flush();
                _xRelay.UpdateStatLine(2, "Returned: " + multipleStop);
                _xRelay.UpdateStatLine(4, "SentTo(" + remEp5 + ", " + remPort5 + "):" + multipleStop);
                #endregion reqDoors
            }
            else
            {
                _isac.ACSendCommand(clientMessage, iniFileMX._RecipDisconIfNotInUse); 
            }
            return true; 
        }

        /// <summary>
        /// Fields are controller id, controller name, door id, door name, reader id, reader name,
        /// state and mode, joined by the shared separator. With the lockdown-test box checked, the
        /// state comes from the combo index (0 OPENED, 1 CLOSED, 2 UNKNOWN) and the mode is always
        /// LOCKDOWN.
        /// </summary>
        private string buildDoorTag(doorSrc door)
        {
            string comboStateStr = ""; 
            int rollThrough_indrct = FormMain._comboBoxAllLockDnTemp_SelecteIdx; 
            // An out-of-range combo index makes each call take the next of 0, 1 and 2 in turn, so
            // consecutive doors cycle through the three states.
            if (rollThrough_indrct > 2 || rollThrough_indrct < 0) 
            {
                if (++_rollThru_comboBoxAllLockDnTemp_SelecteIdx > 2) _rollThru_comboBoxAllLockDnTemp_SelecteIdx = 0; 
                rollThrough_indrct = _rollThru_comboBoxAllLockDnTemp_SelecteIdx; 
            }
            switch (rollThrough_indrct) 
            {
                case 0: comboStateStr = "OPENED"; break;
                case 1: comboStateStr = "CLOSED"; break;
                case 2: comboStateStr = "UNKNOWN"; break;
                default: comboStateStr = "FAULT"; break;
            }
            return "<" + door.ctrlId + MXSHARE.FOR_ACM._TILDE_STR + door.ctrlName + MXSHARE.FOR_ACM._TILDE_STR + door.doorId + MXSHARE.FOR_ACM._TILDE_STR + door.doorName + MXSHARE.FOR_ACM._TILDE_STR + door.readId + MXSHARE.FOR_ACM._TILDE_STR + door.readName + MXSHARE.FOR_ACM._TILDE_STR 
                    + (FormMain._checkBoxAllLockDnTemp_Checked ? comboStateStr : door.doorState) 
                    + MXSHARE.FOR_ACM._TILDE_STR + (FormMain._checkBoxAllLockDnTemp_Checked ? "LOCKDOWN" : door.doorMode) + ">";
        }
        /// <summary>
        /// Maps door text to flags: a state containing OPEN gives "T", one starting with CLOS gives
        /// "F", anything else "?". A mode starting with LOCK, LOCKDOWN included, gives "T", UNLO
        /// gives "F", and a mode shorter than four characters or anything else gives "?".
        /// </summary>
        private void extractDoorSrcStateAndMode(doorSrc door, ref MXPBridge.ACM.AcmEvent ae)
        {
            if (door.doorState.Contains("OPEN")) 
            {
                ae.isOpen = "T"; 
            }
            else if (door.doorState.Substring(0, 4).Equals("CLOS"))
            {
                ae.isOpen = "F"; 
            }
            else 
            {
                ae.isOpen = "?"; 
            }
            if (door.doorMode.Length < 4) { ae.isLocked = "?"; return; }
            if (door.doorMode.Substring(0, 4).Equals("LOCK"))
            {
                ae.isLocked = "T"; 
            }
            else if (door.doorMode.Substring(0, 4).Equals("UNLOCKED".Substring(0,4)))
            {
                ae.isLocked = "F"; 
            }
            else 
            {
                ae.isLocked = "?"; 
            }
        }
        private string buildDoorTags(List<doorSrc> doors) 
        {
            string multiDoorStop = ""; 
            for (int indxx = 0; indxx < doors.Count; indxx++)
            {
                doorSrc door = doors[indxx];
                string doorTag = buildDoorTag(door); multiDoorStop += doorTag;
                _xRelay.UpdateStatLine(3, doorTag);
            }
            return multiDoorStop;
        }
        /// <summary>
		/// Hanldes the current Access Control Request
		/// </summary>
		public bool handleReqsFromMelravia(string serverMessage)
        {
            string dbugPt = "2333.000"; 
            try   
            {
                AcmEvent ae=new AcmEvent(); string onEventName = null; 
                if (serverMessage.Contains("|") && serverMessage.Length > 8) 
                    _xRelay.UpdateStatSplit(5, "Received from MELRAVIA.b", serverMessage, '|'); 
                else 
                    _xRelay.UpdateStatLine(5, "Received from MELRAVIA.b: " + serverMessage);
                ae.eventName = "n/a"; ae.eventType = "n/a";
                int countFilled =0; int serverMessageInArray = 20; 
                string isWhichFlavorOfDbug = ".EVENT";  
                // serverMessage_Split always returns 20 cells. countFilled is one more than the
                // number of bracket pairs: for example, "<d><t><ADMIT><Door1>" gives countFilled 5
                // with an empty cell 4.
                dbugPt = "2353.000"; string[] stopSrvrMsg = serverMessage_Split(serverMessageInArray, serverMessage, ref countFilled);  
                if (stopSrvrMsg.Length >= 2)
                {
                    System.DateTime eventTime_output;
                    // The date and time fields are parsed together. If parsing fails, the current
                    // time is used, but the value is still tagged as coming from the
                    // access-control side.
                    if (!DateTime.TryParse(stopSrvrMsg[0]+" "+stopSrvrMsg[1], out eventTime_output)) 
                    {
                        eventTime_output = DateTime.Now; 
                    }
                    ae.xpTime = eventTime_output.ToString() + "~AccessCtrl";
                }
                else 
                {
                    DateTime toStr = DateTime.Now; 
                    ae.xpTime = toStr.ToString() + "~IM-ACX";
                }
                FOR_MXLIB._ernum = "hndlMelravia35210";
                FOR_MXLIB._ernum = "hndlMelravia35211"; 
                dbugPt = "2398.000"; 
                dbugPt = "2490.000"; if (countFilled > 2) 
                { 
                    ae.eventName = stopSrvrMsg[2];
                    switch (ae.eventName)
                    {
                        case "ADMIT": ae.eventName = "ADMIT"; break;  
                        case "REJECT": ae.eventName = "REJECT"; break; 
                    }
                    // UNLOCKED keeps its name with isLocked "F". LOCAL RESET and NORMAL RESET are
                    // renamed NORMAL with isLocked "F". CLEAR ALARM, when the non-pure-access box
                    // is checked, stores the door id and makes a door refresh due 2 seconds later.
                    switch (ae.eventName.ToUpper())
                    {
                        case "UNLOCKED":
                            ae.eventName = stopSrvrMsg[2]="UNLOCKED";       ae.isLocked = "F"; // maintained until other state is heard, which should happen quickly
                            isWhichFlavorOfDbug=".EVENT"; break;
                        case "LOCAL RESET": 
                        case "NORMAL RESET":
                            ae.eventName = stopSrvrMsg[2]="NORMAL";         ae.isLocked = "F"; // maintained until other state is heard  
                            isWhichFlavorOfDbug=".EVENT"; break;
                        case "CLEAR ALARM":                  if (_form1.chkBxUpdtDoorStatNonPureAccess_Checked)
                                                   { 
                                                       localSrvrTCP._waitB4QuerydoorRdrId = stopSrvrMsg[3];     
                                                       localSrvrTCP._waitB4QueryPhysStates = DateTime.Now.AddSeconds(2); 
                                                   } 
                            break;
                        default:    isWhichFlavorOfDbug=".EVENT"; break; 
                    }
                    dbugPt = "2531.000";
                    // For ADMIT, field 4 is taken as the user id (field 6 replaces it later when
                    // present), the door is assumed unlocked, and onEventName records the event so
                    // a later live query cannot change isLocked.
                    if (ae.eventName.Contains("ADMIT"))
                    {
                        if (countFilled > 4) 
                        {
                            ae.userId = stopSrvrMsg[4];      
                        }
                        ae.isLocked = "F";
                        onEventName = "ADMIT";
                    }
                } // if (countFilled > 2) 
                float alarmSeconds = -1;
                dbugPt = "2545.000";
                // The event name is looked up in the shared error-event table, ignoring case and
                // surrounding spaces. The first match renames the event, sets its type, door id
                // and alarm delay, and DoorForcedOpen also forces a STATUS message that is locked
                // and open.
                if (countFilled > 3) 
                { 
                    foreach (Melravia_AC.errEvent eEvnt in MXPBridge.ACM.Melravia_AC.errEventAy)
                    {
					    if (eEvnt.doorEventIn.ToUpper().Trim().Equals(stopSrvrMsg[2].ToUpper().Trim()))
                        { 
                            ae.eventName = eEvnt.doorErrorOut; ae.doorRdrId = stopSrvrMsg[3];
                            ae.eventType = eEvnt.doorErrorOut; alarmSeconds = eEvnt.doorStatusSeconds;
                            if (ae.eventName == "DoorForcedOpen") 
                            {
                                isWhichFlavorOfDbug = ".STATUS";
                                _xRelay.UpdateStatLine(3, ">>> (" + ae.eventName + "): Setting(Locked,Open," + isWhichFlavorOfDbug + ")"); 
                                ae.isLocked = "T"; 
                                onEventName = "DoorForcedOpen";
                                ae.message = "Door Forced Open";
                                ae.isOpen = "T";
                            }
                            break; 
                        }
                    }
                }
                // For DOORERR, when the box is checked and the table gave a delay, a single-door
                // query is due after that delay (1.5 gives 1500 ms), followed by three repeats
                // 2.25 seconds apart. Fields 4 and above are not read for such events.
                if (ae.eventType.Equals("DOORERR"))
                {
                    if (alarmSeconds >= 0 && _form1.chkBxUpdtDoorStatNonPureAccess_Checked)
                    {
                        _waitB4QuerydoorRdrId = ae.doorRdrId; 
                        _waitB4QueryPhysState = DateTime.Now.AddMilliseconds((long)(alarmSeconds * 1000.0)); 
                        _waitB4QuerySeconds = 2.25F; _waitB4QuerysMore = 3;
                    }
                }
                else
                {
                    FOR_MXLIB._ernum = "hndlMelravia35212";
                    if (countFilled > 5) ae.eventType = stopSrvrMsg[5];
                    FOR_MXLIB._ernum = "hndlMelravia35213";
                    dbugPt = "2594.000"; if (countFilled > 3) 
                    { 
                        // The door id doubles as the start of the message text; badge, user and
                        // extra text are appended further down.
                        ae.message = stopSrvrMsg[3]; ae.doorRdrId = stopSrvrMsg[3];
                        FOR_MXLIB._ernum = "hndlMelravia35214";
                        // An ADMIT, unless _Test_ForcedOpen is 3, either schedules a door query
                        // 200 ms later with three repeats (when the after-admit box is checked) or
                        // simply assumes the door is unlocked.
                        FOR_MXLIB._ernum = "hndlMelravia35215"; if (ae.eventName.ToUpper().Contains("ADMIT") && _Test_ForcedOpen != 3)
                        {   // need to make confirm call that it is in indeed open/locked
                            if (_form1.chkBxUpdtDoorStatAfterAdmit_Checked) 
                            {
                                localSrvrTCP._waitB4QuerydoorRdrId = ae.doorRdrId; 
                                localSrvrTCP._waitB4QueryPhysState = DateTime.Now.AddMilliseconds(200); 
                                _waitB4QuerySeconds = 2.25F; _waitB4QuerysMore = 3;  
                            }
                            else
                            {
                                ae.isLocked = "F";
                            }
                        }
                        else if(ae.eventName.ToUpper().Contains("onConnectedStatus".ToUpper()))
                        {
                            // A connection-status event whose fifth field contains FALSE makes
                            // both door flags unknown.
                            if(stopSrvrMsg.Length > 4 && stopSrvrMsg[4].ToUpper().Contains("FALSE"))
                            {
                                ae.isLocked = "?";
                                ae.isOpen = "?"; 
                            }
                        }
                        else  
                        {
                            // Lock or open status events (names starting LOCK, UNLO or CLOS, or
                            // containing OPEN in the first four characters) trigger an immediate
                            // single-door query with no repeats when the box is checked. Any other
                            // event for a cached door takes its missing flags from the cache.
                            bool isLockOrOpenStatus = ae.eventName.ToUpper().Substring(0, 4).Equals("LOCK") 
                                || ae.eventName.ToUpper().Substring(0,4).Equals("UNLOCKED".Substring(0,4))
                                || ae.eventName.ToUpper().Substring(0,4).Contains("OPEN")   
                                || ae.eventName.ToUpper().Substring(0,4).Equals("CLOS");
                            // with "Push-2-Req-Rel" Lock-Down was sending 2 lock msgs and kind of covering up an unlock cmd.
                            if (isLockOrOpenStatus && _form1.chkBxUpdtDoorStatNonPureAccess_Checked)
                            {
                                _waitB4QuerydoorRdrId = ae.doorRdrId; _waitB4QueryPhysState = DateTime.Now;
                                _waitB4QuerysMore = 0; // avoid two events almost1000 apart
                            }
                            else if (_doorCacheDictionary.ContainsKey(ae.doorRdrId)) 
                            {
                                int doorAyIdx = _doorCacheDictionary[ae.doorRdrId];  
                                // The lock flag comes from the cached mode only for events that
                                // are not lock events themselves: NORM gives "T", LOCK gives "L",
                                // UNLO gives "F", anything else "?". For example, an event "DOOR
                                // HELD" on a door cached with mode UNLOCKED and state CLOSED
                                // yields isLocked "F" and isOpen "F".
                                if (!ae.eventName.ToUpper().Substring(0, 4).Equals("LOCK") 
                                    && !ae.eventName.ToUpper().Substring(0, 4).Equals("UNLOCKED".Substring(0, 4))) 
                                {
                                    string lockStGotBack = _doorCacheAy[doorAyIdx].doorMode.ToUpper(); 
                                    if (lockStGotBack.Length < 4) ae.isLocked = "?"; 
                                    else if (lockStGotBack.Substring(0,4).Equals("NORMAL".Substring(0,4))) ae.isLocked = "T";
                                    else if (lockStGotBack.Substring(0, 4).Equals("LOCKDOWN".Substring(0, 4))) ae.isLocked = "L"; 
                                    else  if (lockStGotBack.Substring(0,4).Equals("UNLOCKED".Substring(0,4))) ae.isLocked = "F";
                                    else ae.isLocked = "?";
                                }
                                if (!ae.eventName.ToUpper().Substring(0,4).Contains("OPEN") 
                                    && !ae.eventName.ToUpper().Substring(0,4).Equals("CLOS")) // not a status; let examine the door cache
                                {
                                    string openStGotBack = _doorCacheAy[doorAyIdx].doorState.ToUpper(); 
                                    if (openStGotBack.Contains("OPEN")) ae.isOpen = "T";
                                    else if (openStGotBack.Substring(0,4).Equals("CLOS")) ae.isOpen = "F";
                                    else ae.isOpen = "?"; 
                                }
                            }
                        }
                    } // if (countFilled > 3) 
                    dbugPt = "2650.000"; 
                    // Badge, user id and non-empty extra text are appended with spaces. Because
                    // countFilled runs one past the last pair, a four-field message still appends
                    // a space and an empty badge here.
                    if (countFilled > 4) // whether badge or message is not consistant.
                    {
                        ae.message += " " + stopSrvrMsg[4]; ae.badge = stopSrvrMsg[4];
                    }
                    if (countFilled > 6)
                    {
                        ae.message += " " + stopSrvrMsg[6]; ae.userId = stopSrvrMsg[6];
                    }
                    if (countFilled > 7 && stopSrvrMsg[7].Length > 0)
                    {
                        ae.message += " " + stopSrvrMsg[7];
                    }
                }
                dbugPt = "2693.000:"+ae.eventName; 
                // Rejects always, and admits only with the after-admit box checked, query the door
                // synchronously and overwrite both flags from it. When onEventName is set, the
                // lock flag from before the query is put back.
                if (ae.eventName.Length >= 4 && (ae.eventName.Substring(0, 4).Equals("REJE") || ae.eventName.Contains("ADMI")))
                {
                    #region Admit or Rejected
                    bool rejected200 = (ae.eventName.Substring(0, 4).Equals("REJE"));
                    if (rejected200 || _form1.chkBxUpdtDoorStatAfterAdmit_Checked) 
                    {
                        dbugPt = "2693.010:"+ae.eventName; 
                        string isLockedEphemeral = ae.isLocked;
                        doorSrc door = _isac.ACGetDoor(ae.doorRdrId, iniFileMX._RecipDisconIfNotInUse); 
                        dbugPt = "2693.020:"+ae.eventName; 
                        extractDoorSrcStateAndMode(door, ref ae);
                        dbugPt = "2693.030:"+ae.eventName; 
                        if (onEventName != null) 
                        {
                            dbugPt = "2693.040:"+ae.eventName; 
                            _xRelay.UpdateStatLine(3, onEventName
                                    + " (isLocked set to: " + isLockedEphemeral + ");"); 
                            // keeps onEvent from memUpdatng further
                            ae.isLocked = isLockedEphemeral;
                            dbugPt = "2693.050:"+ae.eventName; 
                        }
                        if (localSrvrTCP._waitB4QuerysMore > 0) 
                        {
                            dbugPt = "2693.060:"+ae.eventName; 
                            // When repeats are pending, the lock state recorded here is what the
                            // ACM loop compares later query results against.
                            localSrvrTCP._waitB4QueryStartLocked = ae.isLocked.ToUpper().StartsWith("T");
                        }
                        dbugPt = "2693.070:"+ae.eventName; 
                    }
                    #endregion Admit or Rejected
                }
                dbugPt = "2719.000"; 
                // It is an answer here so send it to EventServerMessageSP
                string composedAnswer = "<xPro.start" + isWhichFlavorOfDbug + ">"; 
                {
                    // Fields are written in a fixed order, each as name, separator and value
                    // inside angle brackets. doorId is always the literal "????", userId falls
                    // back to the badge and then to empty, and a null isOpen is sent as "T".
                    composedAnswer += "<xpTime" + FOR_ACM._TILDE_STR + ae.xpTime + ">"; // The backtick '`' is not fully supported
                    composedAnswer += "<doorId" + FOR_ACM._TILDE_STR + "????" + ">"; 
                    composedAnswer += "<doorRdrId" + FOR_ACM._TILDE_STR + ae.doorRdrId + ">"; 
                    composedAnswer += "<userId" + FOR_ACM._TILDE_STR + (((ae.userId != null) && (ae.userId.Trim().Length > 0)) ? ae.userId : ((ae.badge != null) ? ae.badge : "")) + ">";
                    composedAnswer += "<eventName" + FOR_ACM._TILDE_STR + ae.eventName + ">";
                    composedAnswer += "<eventType" + FOR_ACM._TILDE_STR + ae.eventType + ">";
                    composedAnswer += "<message" + FOR_ACM._TILDE_STR + ae.message + ">";
                    composedAnswer += "<isOpen" + FOR_ACM._TILDE_STR + ((ae.isOpen != null) ? ae.isOpen : "T") + ">";
                    composedAnswer += "<isLocked" + FOR_ACM._TILDE_STR + ae.isLocked + ">";
                    composedAnswer += "<badge" + FOR_ACM._TILDE_STR + ae.badge + ">";
                    composedAnswer += "<xPro.stop>|";
                    // With the REX-ignore setting on, an admit whose field 5 contains "~REX" is
                    // dropped after being composed; nothing is sent and true is returned.
                    if (iniFileMX._ignoreREX && stopSrvrMsg.Length > 5 && stopSrvrMsg[5].Contains("~REX") && ae.eventName.Contains("ADMIT")) 
                    {
                        _xRelay.UpdateStatLine(3, "Ignoring REX-User: userId");
                        return true; 
                    }
                    dbugPt = "2737.000"; 
                    _xRelay.UpdateStatLine(3, "Sending to ACM [" + isWhichFlavorOfDbug.Substring(1) + "]: \"" + composedAnswer + "\"");
                    string gottenResponse = ""; int gottenErrorCode = 0; bool useOnACMWhenNeeded=false;  

                    // With useOnACMWhenNeeded false, the message is sent only when _myTcpCli89 is
                    // already connected; otherwise it is not delivered.
                    if (_myTcpCli89.isConnected()) { gottenErrorCode = 1; }
                    else if (useOnACMWhenNeeded)
                    {
                        Socket plugSocket = null; if(_AcmPluginIsConnected88()) plugSocket = _AcmPluginClient88.Client;
                        DateTime ifLowerThenAttemptConnectTime = DateTime.Now;
                        _myTcpCli89.Disconnect();
                        gottenErrorCode = _myTcpCli89.Connect89WithRetries(plugSocket, 2, ref ifLowerThenAttemptConnectTime); 
                    }

                    if (gottenErrorCode != 0) 
                    {
                        _myTcpCli89.sendStrGetReply(-1, composedAnswer, ref gottenResponse, "Acm" + _xRelay.thread_getStr(STR_portMX2A), 4, 12);
                        if (MXPBridge.ACM.MyTcpClient._DBUGMSG2016SEP30) _xRelay.UpdateStatLine(1, "[DBMSEP30].after: sendStrGetReply(1)");
                    }

                    // After sending, a pending repeat moves the next single-door query
                    // _waitB4QuerySeconds ahead for this door and uses up one repeat.
                    if(localSrvrTCP._waitB4QuerysMore > 0 && _form1.chkBxUpdtDoorStatNonPureAccess_Checked)
                    {
                        if (MXPBridge.ACM.MyTcpClient._DBUGMSG2016SEP30) _xRelay.UpdateStatLine(1, "[DBMSEP30].IN: if (_waitB4QuerysMore > 0)"); 
                        localSrvrTCP._waitB4QueryPhysState = DateTime.Now.AddMilliseconds((long)(_waitB4QuerySeconds * 1000.0));  
                        localSrvrTCP._waitB4QuerydoorRdrId = ae.doorRdrId; 
                        localSrvrTCP._waitB4QuerysMore -= 1;  
                    }
                    dbugPt = "2771.000"; 
                    FOR_MXLIB._ernum = "hndlMelravia35220"; 
                    FOR_MXLIB._ernum = "hndlMelravia35230"; 
                }  
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the last reached point, and the method returns true
                // in every case.
                _xRelay.UpdateStatLine(3, "handleReqsFromMelravia() Excpetion at("+dbugPt+"): " + ex.Message); 
            }
            return true; 
        }
        /// <summary>
        /// Periodic door polling counts as on for any positive refresh interval.
        /// </summary>
        public static bool _waitB4Q_pollingIsOn() {  return FormMain._UpdtDoorsFreqSeconds > 0; }
        /// <summary>
        /// Reads space-separated option tokens after uppercasing. P followed by a number sets the
        /// parameter, PD picks the original-parameter slot (3), and PE or PW searches the entire
        /// message. S followed by a number of at least 1 sets the start, and L followed by a number
        /// of at least 0 sets the length. For example, "P4 S2 L5" sets parameter 4, start 2 and
        /// length 5. Tokens shorter than two characters and unparsable numbers leave the values
        /// unchanged.
        /// </summary>
        private static void readAlarmKeyValues(string alarmKeywordAy1, ref int akwParamNo, ref int akwStart, ref int akwLen)
        { alarmKeywordAy1 = alarmKeywordAy1.ToUpper(); 
            string[] alarmDefnAy = alarmKeywordAy1.Split(' '); 
            foreach (string alarmDefnMbr in alarmDefnAy) 
            {
                if (alarmDefnMbr.Length < 2) continue; // at least a 2 char length
                if (alarmDefnMbr.StartsWith("P"))
                {
                    if (alarmDefnMbr.Substring(1).StartsWith("D")) { akwParamNo = _akwP_OriginalParam; continue; }
                    else if (alarmDefnMbr.Substring(1).StartsWith("E") || (alarmDefnMbr.Substring(1).StartsWith("W"))) { akwParamNo = _akwP_EntireBuf; continue; }
                    int count1=0;
                    if (Int32.TryParse(alarmDefnMbr.Substring(1), out count1) && count1 >= 0)
                    {
                        akwParamNo = count1; 
                    } 
                    continue; // yes, continue even if parse fails
                }
                else if (alarmDefnMbr.StartsWith("S"))
                {
                    int count1=0; if (Int32.TryParse(alarmDefnMbr.Substring(1), out count1) && count1 >= 1) {  akwStart = count1; } continue; 
                }
                else if (alarmDefnMbr.StartsWith("L"))
                {
                    int count1=0; if (Int32.TryParse(alarmDefnMbr.Substring(1), out count1) && count1 >= 0) {  akwLen = count1; } continue; 
                }
            }
        }
        /// <summary>
        /// The function to process the current Access Request
        /// </summary>
        private void ACM_ParserFunction(object xListenerSocket)
        {
            bool UserOrPassBlank=false;
            Socket clintSocket = (Socket)xListenerSocket; 
            thCount thDbg = new thCount("(C", ") "); 
            remoteHost remote = new remoteHost(this._form1, this._xRelay); 
            string smsg = ""; 
            try
            {
                try
                {
                    FOR_MXLIB._ernum = "30000"; 
                    _xRelay.UpdateStatus(3, thDbg.str() + "Server started." + Environment.NewLine);
                    NetworkStream      netStream = null;       
                    FOR_MXLIB._ernum = "30002"; 
                    try 
                    {
                        FOR_MXLIB._ernum = "32000"; 
                        _xRelay.UpdateStatus(1, thDbg.str() + "ACCEPTED connection from: " + clintSocket.RemoteEndPoint.ToString() + Environment.NewLine);
                        StreamReader     listenReader = null; 
                        StreamWriter     listenWriter = null; 
                        try
                        {
                            FOR_MXLIB._ernum = "33000"; 
                            netStream = new NetworkStream(clintSocket);
                            listenReader= new StreamReader(netStream, EncodingUtil._reader_streamEncoding); 
                            listenWriter = new StreamWriter(netStream, EncodingUtil._writer_streamEncoding); 
                            FOR_MXLIB._ernum = "33005"; 

                            bool doFirstByteRead = false; 
                            // Accepting a connection counts as contact from the access-control
                            // side, which restarts the missed-contact timer.
                            PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now);
                            string boschCommand = ""; string boschCameraNum = ""; string boschMonOrPos = "";
                            // The loop ends when the server stops or socketIsConnected finds the
                            // peer closed. Between messages it sleeps 400 ms when no data is
                            // waiting.
                            while (_xRelay.serverIsLive() && (listenReader != null && socketIsConnected(clintSocket)))
                            {
                                FormMain.retryOnce_outputMilestoneEvCtrls();
                                if (DateTime.Now >= _msg20161221)
                                {
                                    _xRelay.UpdateStatus(4, thDbg.str() + "Doing: while (_xRelay.serverIsLive() && (!FOR_MXLIB.isDMP() || listenReader != null))" + Environment.NewLine);
                                    _msg20161221 = DateTime.Now.AddMilliseconds(1000.0);
                                }
                                if (!netStream.DataAvailable)
                                { 
                                    System.Threading.Thread.Sleep(slp_400); 
                                } 
                                else if (doFirstByteRead)
                                {
                                    doFirstByteRead = false;
                                    System.Threading.Thread.Sleep(slp_180);
                                    int discardedLen = 0;
                                    MXPBridge.ACM.MyTcpClient.readByteByByte(netStream, listenReader, 20000, 2000, ref discardedLen);
                                }
                                else 
                                {   // receive handshake
                                    FOR_MXLIB._ernum = "33100";
                                    // The setting plus one picks the read style: 1 reads one line,
                                    // 2 reads until the peer closes the stream, and 3 reads raw
                                    // bytes through MyTcpClient.readByteByByte. For MELRAVIA, mode
                                    // 2 cuts the text at the first CR, or if there is none at the
                                    // first LF.
                                    string clientMessage1LINE = null; int trackTheReadLine = _xRelay.thread_getInt(INT_LOCALRCV_WHEN) + 1;
                                    if (trackTheReadLine == 1) 
                                    {
                                        FOR_MXLIB._ernum = "33101"; 
                                        clientMessage1LINE = listenReader.ReadLine();
                                        FOR_MXLIB._ernum = "33102"; 
                                    }
                                    else if (trackTheReadLine == 2) 
                                    {
                                        FOR_MXLIB._ernum = "33103"; 
                                        Program._readToEndCounter++;
                                        clientMessage1LINE = listenReader.ReadToEnd();
                                        if (FOR_MXLIB.isMELRAVIA()) 
                                        { // MELRAVIA may send junk after \r \n char, just ignore the rest.
                                            int nntermCharLoc = clientMessage1LINE.IndexOf("\r"); 
                                            if (nntermCharLoc < 0) nntermCharLoc = clientMessage1LINE.IndexOf("\n");
                                            if (nntermCharLoc >= 0) clientMessage1LINE = clientMessage1LINE.Remove(nntermCharLoc); 
                                        }
                                        FOR_MXLIB._ernum = "33104"; 
                                    }
                                    else 
                                    if (trackTheReadLine == 3) 
                                    {
                                        int cbufLenMinus1 = 0;
                                        clientMessage1LINE = MXPBridge.ACM.MyTcpClient.readByteByByte(netStream, listenReader, 20000, 2000, ref cbufLenMinus1);
                                        if (cbufLenMinus1 != clientMessage1LINE.Length) 
                                        { _xRelay.UpdateStatLine(3, thDbg.str() + "FROM MELRAVIA: cbufLen(" + cbufLenMinus1 + ") != clientMessage.Len(" + clientMessage1LINE.Length + ")"); }
                                    } 
                                    if (!_xRelay.serverIsLive()) 
                                    { 
                                        _xRelay.UpdateStatus(3, thDbg.str() + "Server Is Not Live.1" + Environment.NewLine);
                                        break;
                                    } 
                                    int nntermByte0 = -1;
                                    // Text after the first NUL character is discarded. nntermByte0
                                    // remembers whether a NUL was present, which later selects the
                                    // short-message handling for messages without '>'.
                                    if (clientMessage1LINE != null) nntermByte0 = clientMessage1LINE.IndexOf('\0'); 
                                    if (clientMessage1LINE != null && nntermByte0 > -1) 
                                    {
                                        _xRelay.UpdateStatLine(3, "Received null-Terminated: " + clientMessage1LINE.Substring(0, nntermByte0) + "^");
                                        clientMessage1LINE = clientMessage1LINE.Substring(0, nntermByte0); 
                                    }
                                    if (clientMessage1LINE != null && clientMessage1LINE.Length > 0)
                                    {
                                        _xRelay.UpdateStatLine(FormMain._db, thDbg.str() + this._FromListn + "(" + (trackTheReadLine-1) + "): " + clientMessage1LINE); 
                                    }
                                    bool isShowStatusMsg = clientMessage1LINE.ToUpper().Contains("SYSTEM_".ToUpper());
                                    // Messages containing LCM, PREPOS or SYSTEM_ anywhere,
                                    // ignoring case, count as contact and restart the
                                    // missed-contact timer.
                                    if (clientMessage1LINE.ToUpper().Contains("LCM") 
                                        || clientMessage1LINE.ToUpper().Contains("PREPOS") || isShowStatusMsg) 
                                    {
                                        if(isShowStatusMsg) _xRelay.UpdateStatLine(1, thDbg.str() + "Received \"System On\" from Access Control."); 
                                        PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now);
                                    }
                                    smsg = clientMessage1LINE;
                                    string originalMsg = clientMessage1LINE;
                                    FOR_MXLIB._ernum = "35000";
                                    string itemMessage = "";
                                    if (_xRelay.thread_getInt(INT_REMOTEMETHOD) != 3)
                                    {
                                        // In application mode 3 only messages starting with LCM or
                                        // PREPOS are processed; in other modes every message is.
                                        if (iniFileMX._appMode != 3 || smsg.ToUpper().StartsWith("LCM") || smsg.ToUpper().StartsWith("PREPOS"))
                                        {
                                            FOR_MXLIB._ernum = "35200";
                                            // An empty message or a lone NUL is skipped after a
                                            // 100 ms pause.
                                            if (smsg != null && smsg.Length > 0 && !smsg.Equals("\0"))
                                            {
                                                if (nntermByte0 <= -1) _xRelay.UpdateStatLine(0, thDbg.str() + _ToRecipient + ": " + originalMsg);
                                            }
                                            else
                                            {
                                                System.Threading.Thread.Sleep(slp_100);
                                                continue;
                                            }
                                            string itemName = "none";
                                            // In device-find mode the item name is "Door_" plus up
                                            // to seven following digits found in the message, or
                                            // empty when the prefix is absent.
                                            if (FormMain._deviceFindMode)
                                            {
                                                FOR_MXLIB._ernum = "35201";
                                                itemName = lookForPrefixWithTrailingNumber(smsg, "Door_", 7);
                                            }
                                            FOR_MXLIB._ernum = "35202";
                                            string eventName = "n/a";
                                            // The placeholder time is one second after
                                            // DateTime.MinValue; it is replaced whenever the
                                            // message carries a parsable date and time or takes a
                                            // NUL-terminated form.
                                            DateTime eventTime = DateTime.MinValue.AddSeconds(1);
                                            string tag = "n/a";
                                            FOR_MXLIB._ernum = "35203";
                                            if (smsg != null)
                                            {
                                                string[] srvrMsgAy = null; int countFilled = 0; int eventNameIdx = -1;
                                                // Bosch mode splits on spaces into command, camera
                                                // number and monitor or preset. The camera number is
                                                // matched against the device column of the device
                                                // map, and a match supplies the camera item name and
                                                // the fallback item for sending.
                                                if (iniFileMX.is_APPMODE_BOSCH2MILE)
                                                {
                                                    #region send up to Bosch PS
                                                    itemName = _BoschItemName = ""; itemMessage = "";
                                                    _BoschFullCommand = smsg;
                                                    string[] tokens = smsg.Split(' ');
                                                    boschCommand = ""; boschCameraNum = ""; boschMonOrPos = "";
                                                    if (tokens.Length > 2) boschMonOrPos = tokens[2].Trim();
                                                    if (tokens.Length > 1) boschCameraNum = tokens[1].Trim();
                                                    if (tokens.Length > 0) boschCommand = tokens[0].Trim();
                                                    itemName = boschCameraNum; itemMessage = boschCommand + " " + boschMonOrPos;
                                                    eventName = "Allegiant";
                                                    tag = "";
                                                    bool camErr = false;
                                                    _xRelay.UpdateStatLine(4, thDbg.str() + "MXDeviceMap RowCount[" + _form1._mxpbListGridDevMap.RowCount + "]");
                                                    for (int ii = 0; ii < _form1._mxpbListGridDevMap.RowCount; ii++) 
                                                    {
                                                        mxpbListGrid.mxpbListGridStruct kVGCell2 = _form1._mxpbListGridDevMap.dataGridViewNames[ii]; 
                                                        string camItemName = kVGCell2.cameraStr; string gridCell2 = kVGCell2.deviceStr;                                                       
                                                        if (boschCameraNum.Equals(gridCell2))
                                                        {
                                                            _BoschItemName = camItemName;
                                                            if (camErr) break; 
                                                            itemName = camItemName;
                                                            eventName = "Allegiant";
                                                            FormMain._itemIfItemNotFound2 = (Item)kVGCell2.camItem;
                                                            string camLoc = (object)FormMain._itemIfItemNotFound2 != null ? FormMain._itemIfItemNotFound2.Name : "camItemNameIsNULL"; 
                                                            _xRelay.UpdateStatLine(3, thDbg.str() + "***["+camLoc+"]** (srvrMsgCameraNum.Equals(gridCell2))");
                                                            FormMain._itemIfItemNotFound2Src = "gridItem"; 
                                                            break; 
                                                        }
                                                    }
                                                    if (boschCommand.ToUpper().Equals("LCM")) 
                                                    {
                                                        _xRelay.UpdateStatLine(3, thDbg.str() + "Camera: " + itemName + ":" + _BoschItemName + "   Monitor: " + boschMonOrPos); 
                                                    }
                                                    else if (boschCommand.ToUpper().Equals("PREPOS"))
                                                    {
                                                        _xRelay.UpdateStatLine(3, thDbg.str() + "Camera: " + itemName + ":" + _BoschItemName + "   Pre-position: " + boschMonOrPos); 
                                                    }
                                                    #endregion send up to Bosch PS
                                                }
                                                else if (!smsg.Contains(">"))
                                                {
                                                    // A message without '>' that contained a NUL uses
                                                    // its first six characters as the item name, with
                                                    // the fixed message text Optex. Any other message
                                                    // without '>' is passed on whole as the item
                                                    // message.
                                                    if (nntermByte0 > -1)
                                                    {
                                                        eventTime = DateTime.Now;
                                                        itemName = smsg.Substring(0, 6);
                                                        itemMessage = "Optex";
                                                    }
                                                    else
                                                    {
                                                        FOR_MXLIB._ernum = "35204";
                                                        itemMessage = smsg;
                                                    }
                                                }
                                                else
                                                {
                                                    FOR_MXLIB._ernum = "35210";
                                                    // Bracketed messages use the same field layout as
                                                    // handleReqsFromMelravia. A parsed time is re-tagged
                                                    // as local, the door field becomes the item name
                                                    // unless device-find mode chose one, and fields 4, 6
                                                    // and non-empty 7 are appended to the message.
                                                    srvrMsgAy = serverMessage_Split(20, smsg, ref countFilled);
                                                    if (countFilled > 1)
                                                    {
                                                        if (!DateTime.TryParse(srvrMsgAy[0] + " " + srvrMsgAy[1], out eventTime))
                                                        {
                                                            eventTime = DateTime.Now;
                                                        }
                                                        else
                                                        {
                                                            eventTime = new DateTime(eventTime.Ticks, DateTimeKind.Local);
                                                        }
                                                    }
                                                    if (countFilled > 2)
                                                    {
                                                        eventNameIdx = 2;
                                                        eventName = srvrMsgAy[eventNameIdx];
                                                    }
                                                    if (countFilled > 5) tag = srvrMsgAy[5];
                                                    if (countFilled > 3)
                                                    {
                                                        itemMessage = srvrMsgAy[3];
                                                        if (!FormMain._deviceFindMode) itemName = itemMessage;
                                                    }
                                                    if (countFilled > 4) itemMessage = itemMessage + " " + srvrMsgAy[4];
                                                    if (countFilled > 6) itemMessage = itemMessage + " " + srvrMsgAy[6];
                                                    if (countFilled > 7 && srvrMsgAy[7].Length > 0) itemMessage = itemMessage + " " + srvrMsgAy[7];
                                                }
                                                FOR_MXLIB._ernum = "35220";
                                                int mipType = _xRelay.thread_getInt(INT_REMOTEMETHOD);
                                                // With remote method 2, every message starts as an
                                                // event (mipType 1) and becomes an alarm (mipType 0)
                                                // when any configured keyword matches.
                                                if (mipType == 2)
                                                {
                                                    FOR_MXLIB._ernum = "35222";
                                                    mipType = 1;
                                                    string alarmKeys = _xRelay.thread_getStr(STR_ALARMKEYS);
                                                    FOR_MXLIB._ernum = "35224";
                                                    string[] alarmKeywordAy = alarmKeys.Split(',');
                                                    string alarmEventName = null;
                                                    for (int kk = 0; kk < alarmKeywordAy.Length; kk++)
                                                    {
                                                        FOR_MXLIB._ernum = "35225";
                                                        string alarmKeyword = alarmKeywordAy[kk];
                                                        alarmKeyword = alarmKeyword.Trim();
                                                        FOR_MXLIB._ernum = "35225.929";
                                                        if (alarmKeyword.Length < 1) continue;
                                                        // Braced keywords take the forms {word},
                                                        // {word:eventName} or {word:options:eventName}. For
                                                        // example, "{FORCED:P3:Door Forced}" searches only
                                                        // the third bracketed field, srvrMsgAy[2], and on a
                                                        // match raises an alarm named "Door Forced". A bare
                                                        // {word} uses the word itself as the event name.
                                                        if (alarmKeyword.StartsWith("{") && alarmKeyword.EndsWith("}"))
                                                        {
                                                            int akwParamNo = 0, akwStart = 1, akwLen = 0;
                                                            string[] akwParts = alarmKeyword.Substring(1, alarmKeyword.Length - 2).Split(':');
                                                            string akwWord = akwParts[0];
                                                            string akwEventName = "";
                                                            if (akwParts.Length >= 3)
                                                            {
                                                                readAlarmKeyValues(akwParts[1], ref akwParamNo, ref akwStart, ref akwLen);
                                                                akwEventName = akwParts[2];
                                                            }
                                                            else if (akwParts.Length == 1 || akwParts.Length == 2)
                                                            {
                                                                akwParamNo = 0; akwStart = 1; akwLen = 0;
                                                                akwEventName = akwParts[akwParts.Length == 2 ? 1 : 0];
                                                            }
                                                            string akwSearchIn;
                                                            if (akwParamNo == 0)
                                                            {
                                                                akwSearchIn = smsg;
                                                            }
                                                            else
                                                            {
                                                                // A parameter beyond the split cells skips this
                                                                // keyword instead of searching elsewhere.
                                                                if (srvrMsgAy == null || akwParamNo >= srvrMsgAy.Length) continue;
                                                                akwSearchIn = srvrMsgAy[akwParamNo - 1];
                                                            }
                                                            // Text too short to hold the word at the start
                                                            // position is skipped. A length limit is applied
                                                            // only when the text runs past the start plus that
                                                            // length; for example, S2 L5 on "ABCDEFGH" searches
                                                            // "BCDEF".
                                                            if (akwSearchIn.Length < akwStart - 1 + akwWord.Length) continue;
                                                            if (akwLen > 0 && akwSearchIn.Length > akwStart - 1 + akwLen)
                                                            {
                                                                akwSearchIn = akwSearchIn.Substring(akwStart - 1, akwLen);
                                                            }
                                                            if (akwSearchIn.ToUpper().Contains(akwWord.ToUpper()))
                                                            {
                                                                FOR_MXLIB._ernum = "35225.4024";
                                                                mipType = 0;
                                                                // Several matching braced keywords join their event
                                                                // names with ": ", so two matches produce "First:
                                                                // Second".
                                                                if (alarmEventName == null) alarmEventName = akwEventName;
                                                                else alarmEventName = alarmEventName + ": " + akwEventName;
                                                            }
                                                        }
                                                        else if ((eventName != "n/a" ? eventName : clientMessage1LINE).ToUpper().Contains(alarmKeyword.ToUpper()) || boschCommand.ToUpper().Contains(alarmKeyword.ToUpper()))
                                                        {
                                                            mipType = 0;
                                                            itemMessage = (srvrMsgAy != null && eventNameIdx >= 0 && srvrMsgAy.Length > eventNameIdx) ? srvrMsgAy[eventNameIdx] : alarmKeyword;
                                                            tag = smsg;
                                                        }
                                                        FOR_MXLIB._ernum = "35229";
                                                    }
                                                    if (alarmEventName != null)
                                                    {
                                                        eventName = alarmEventName;
                                                        itemMessage = alarmEventName;
                                                        tag = smsg;
                                                        _xRelay.UpdateStatLine(3, "evntName: '" + eventName + "'");
                                                    }
                                                }
                                                FOR_MXLIB._ernum = "35230";
                                                if (DEBUG_usePortToList)
                                                {
                                                    string devMapFound1 = ""; string devMapFound2 = ""; bool devMapFlag = true; int scheduleRowIdx = -1;
                                                    string deviceName = itemName;
                                                    // The message is queued when the device is not found
                                                    // in the map or its schedule row is on; a mapped
                                                    // device whose schedule is off is only logged.
                                                    // Alarms keep their tag, while events fall back to
                                                    // the original message for the tag and to MXPBridge
                                                    // for the event name.
                                                    if ((object)FormMain._this.deviceFindByMapping(deviceName, ref devMapFound1, ref devMapFound2, ref devMapFlag, ref scheduleRowIdx) == null 
                                                        || FormMain._this._mxpbListGridDevMap.isScheduleRowOn(scheduleRowIdx))
                                                    {
                                                        if (mipType == 0)
                                                        {
                                                            msgCommunication._msgCommForMilestList.Add(new msgCommForMilest(mipType, itemName, tag, itemMessage, eventName, eventTime, true));
                                                        }
                                                        else
                                                        {
                                                            msgCommunication._msgCommForMilestList.Add(new msgCommForMilest(mipType, itemName, tag != "n/a" ? tag : originalMsg, itemMessage, eventName != "n/a" ? eventName : "MXPBridge", eventTime, true));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        FormMain._this._xRelay.UpdateStatLine(3, thDbg.str() + "Per Schedule: Alarm-Not-Generated(port): device=" + deviceName + ";");
                                                    }
                                                }
                                                else
                                                {
                                                    _xRelay.UpdateStatLine(1, thDbg.str() + "**** Please Contact App-Techs **** Entering obsolete code block: (not if (DEBUG_usePortToList))");
                                                    string serverResp = null;
                                                    bool alwaysEvent = false;
                                                    if (mipType == 0)
                                                    {
                                                        alwaysEvent = _xRelay.thread_getInt(INT_CHKBOX_ALWAYSEVNT) == 1;
                                                        if ((object)FormMain._itemIfItemNotFound2 == null) FormMain._itemIfItemNotFound2 = FormMain._itemIfItemNotFound;
                                                        serverResp = _xRelay.thread_SendToEventSrvr(SEND_ALARM, itemName, tag, itemMessage, eventName, DateTime.MinValue.AddSeconds(1));
                                                        FormMain._itemIfItemNotFound2 = null;
                                                        if (serverResp == null) 
                                                            _xRelay.UpdateStatus(0, thDbg.str() + "Alarm via MIP: failed(null)" + Environment.NewLine); 
                                                        else if (serverResp.Length > 0) 
                                                            _xRelay.UpdateStatus(0, thDbg.str() + "Alarm via MIP: " + serverResp + Environment.NewLine);
                                                        else 
                                                            _xRelay.UpdateStatus(0, thDbg.str() + "Alarm via MIP: successful" + Environment.NewLine);
                                                    }
                                                    if (mipType != 0 || alwaysEvent)
                                                    {
                                                        serverResp = _xRelay.thread_SendToEventSrvr(SEND_EVENT, itemName, tag, itemMessage, eventName, DateTime.MinValue.AddSeconds(1));
                                                        if (serverResp == null) 
                                                            _xRelay.UpdateStatus(0, thDbg.str() + "Event via MIP: failed(null)" + Environment.NewLine); 
                                                        else if (serverResp.Length > 0) 
                                                            _xRelay.UpdateStatus(0, thDbg.str() + "Event via MIP: " + serverResp + Environment.NewLine);
                                                        else 
                                                            _xRelay.UpdateStatus(0, thDbg.str() + "Event via MIP: successful" + Environment.NewLine);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    FOR_MXLIB._ernum = "35300";
                                    // Remote method 3 echoes each message back to the client with
                                    // NULs turned into spaces. A blank message is not written, and
                                    // neither is anything when the DMP check is true.
                                    if (_xRelay.thread_getInt(INT_REMOTEMETHOD) == 3)
                                    {
                                        FOR_MXLIB._ernum = "35405";
                                        smsg = smsg.Replace('\0', ' ');
                                        if (!strIsEmpty(smsg, false) && !FOR_MXLIB.isDMP())
                                        {
                                            FOR_MXLIB._ernum = "35410";
                                            listenWriter.WriteLine(smsg);
                                            FOR_MXLIB._ernum = "35411";
                                            listenWriter.Flush();
                                        }
                                        FOR_MXLIB._ernum = "35412";
                                        _xRelay.UpdateStatus(4, thDbg.str() + _relayLbl + " to " + _clntLbl + ": " + smsg + Environment.NewLine);
                                        FOR_MXLIB._ernum = "35413";
                                    }
                                    FOR_MXLIB._ernum = "35500";
                                }
                            } // while readerStillLive
                            FOR_MXLIB._ernum = "35600";
                        }
                        catch (SocketException soe)
                        {
                            _xRelay.UpdateStatus(0, thDbg.str() + "Error(lineCode:" + FOR_MXLIB._ernum + "): Message exchange failed: " + soe.Message + Environment.NewLine);
                        }
                        catch (OutOfMemoryException oome)
                        {
                            _xRelay.UpdateStatus(0, mode() + thDbg.str() + "-Error(lineCode:" + FOR_MXLIB._ernum + "): " + oome.Message + " OutOfMemoryException LST02" + Environment.NewLine);
                        }
                        catch (IOException ioe)
                        {
                            _xRelay.UpdateStatus(0, mode() + thDbg.str() + "-Error(lineCode:" + FOR_MXLIB._ernum + "[" + Program._readToEndCounter.ToString() + "]len(" + smsg.Length.ToString() + ":" + myTools.asciiCodes(smsg) + ")): " + ioe.Message + " IOException LST02" + Environment.NewLine);
                        }
                        catch (Exception ex)
                        {
                            _xRelay.UpdateStatus(0, mode() + thDbg.str() + "-Error(lineCode:" + FOR_MXLIB._ernum + "): " + ex.Message + " Exception LST02" + Environment.NewLine);
                        }
                        finally 
                        {
                            _xRelay.UpdateStatus(900, "A_OFF"); 
                            _xRelay.UpdateStatus(1, thDbg.str() + "Exiting: ___ParserFunction()" + Environment.NewLine); 
                            // Closes and disposes reader, writer, stream and socket in that order.
                            // The readToEnd counter is bumped by 1000 so later log lines can tell
                            // which connection they belong to.
                            if (listenReader != null) 
                            {
                                listenReader.Close(); 
                                listenReader.Dispose();  
                            } 
                            if (listenWriter != null) 
                            {
                                listenWriter.Close();
                                listenWriter.Dispose();  
                            } 
                            if (netStream != null) 
                            {
                                netStream.Close(); 
                                netStream.Dispose(); 
                                netStream = null; 
                            } 
                            if (clintSocket != null) 
                            {
                                clintSocket.Close();
                                clintSocket.Dispose(); 
                                clintSocket = null; 
                            }
                            Program._readToEndCounter += 1000; 

                            remote.close(); 
                        }
                    }
                    catch (SocketException soe) 
                    { 
                        _xRelay.UpdateStatus(0, thDbg.str()
                            + "SocketException Error(lineCode:" + FOR_MXLIB._ernum + "): Server could not accept connection: " + soe.Message + Environment.NewLine); 
                    }
                    catch (Exception ex) 
                    { 
                        _xRelay.UpdateStatus(0, thDbg.str() 
                            + mode()
                            + "-Error(lineCode:" + FOR_MXLIB._ernum + "): " + ex.Message + " Exception LST03" + Environment.NewLine); 
                    }
                }   
                catch (SocketException se) 
                { 
                    _xRelay.UpdateStatus(0, thDbg.str()
                        + "Error(lineCode:" + FOR_MXLIB._ernum + "): Failed to start server(" + se.ErrorCode + "): " + se.Message + Environment.NewLine); 
                }
                catch (Exception ex) 
                { 
                    // Errors raised while _ernum reads 35203 are not reported. A transport read
                    // error additionally gets a hint that credentials may be required.
                    if (!FOR_MXLIB._ernum.Equals("35203")) 
                    { 
                        if (ex.Message.StartsWith("Unable to read data from the transport connection")) 
                        {
                            if (UserOrPassBlank) 
                            {
                                _xRelay.UpdateStatus(0, thDbg.str()
                                    + "Error(lineCode:" + FOR_MXLIB._ernum + "): " + iniFileMX._doorSys + " User or Password are blank, and May Be Required." + Environment.NewLine);
                            }
                            else 
                            {
                                _xRelay.UpdateStatus(0, thDbg.str()
                                    + "Error(lineCode:" + FOR_MXLIB._ernum + "): " + iniFileMX._doorSys + " User / Password May Be Required." + Environment.NewLine);
                            }
                        }
                        _xRelay.UpdateStatus(0, thDbg.str()
                            + "Error(lineCode:" + FOR_MXLIB._ernum + "): " + ex.Message + Environment.NewLine); 
                    } 
                }  
            } 
            finally 
            {
                // Runs whatever ended the thread, so the plain loop can always start a new parser
                // afterwards.
                listening_thread_NotStarted = true;
            }
        }
        /// <summary>
        /// mipType 0 sends an alarm, using the fallback item when no camera item was found and
        /// clearing that fallback afterwards. An event is sent when the message is not an alarm, or
        /// in addition to it when the always-event box is checked. The reply returned is from the
        /// last send made.
        /// </summary>
        public string sendEventOrAlarm(int mipType, String keywordWTrailingNum, string tag, string msg, string evntName, bool reverseDevMapLookup, DateTime timestamp)
        {
            string serverResp = null; 
            bool alwaysEvent = false;
            if (mipType == 0)  // an alarm keyword was found
            {
                alwaysEvent = _xRelay.thread_getInt(INT_CHKBOX_ALWAYSEVNT) == 1;
                if ((object)FormMain._itemIfItemNotFound2 == null) { FormMain._itemIfItemNotFound2 = FormMain._itemIfItemNotFound; FormMain._itemIfItemNotFound2Src="dumbItem"; }                
                serverResp = _xRelay.thread_SendToEventSrvr(SEND_ALARM, keywordWTrailingNum, tag, msg, evntName, timestamp); 
                FormMain._itemIfItemNotFound2 = null; FormMain._itemIfItemNotFound2Src="?"; 
                if (serverResp == null) 
                {
                    _xRelay.UpdateStatus(0, "Alarm via MIP: failed(null)" + Environment.NewLine); 
                }
                else if (serverResp.Length > 0) 
                {
                    _xRelay.UpdateStatus(0, "Alarm via MIP: " + serverResp + Environment.NewLine);
                }
                else 
                {
                    _xRelay.UpdateStatus(0, "Alarm via MIP: successful" + Environment.NewLine);
                }
            } 
            if (mipType != 0 || alwaysEvent)
            { 
                serverResp = _xRelay.thread_SendToEventSrvr(SEND_EVENT, keywordWTrailingNum, tag, msg, evntName, timestamp); 
                if (serverResp == null) 
                {
                    _xRelay.UpdateStatus(0, "Event via MIP: failed(null)" + Environment.NewLine); 
                }
                else if (serverResp.Length > 0) 
                {
                    _xRelay.UpdateStatus(0, "Event via MIP: " + serverResp + Environment.NewLine);
                }
                else 
                {
                    _xRelay.UpdateStatus(0, "Event via MIP: successful" + Environment.NewLine);
                }
            }
            return serverResp; 
        } 
        public bool socketIsConnected(System.Net.Sockets.Socket listenerSocket)
        {
            try
            {
                // A readable socket with no bytes available means the peer closed. For example,
                // Poll true with Available 0 returns false, while Poll true with 12 bytes waiting
                // returns true. A socket error also returns false.
                return !(listenerSocket.Poll(1, System.Net.Sockets.SelectMode.SelectRead) && listenerSocket.Available == 0);
            }
            catch (SocketException) { return false; }  
        }
        /// <summary>
        /// Only a message containing "&lt;LOGON&gt;&lt;u&gt;&lt;p&gt;" is changed: the placeholders
        /// are replaced by the given user and password, msgLogMessage is the log copy with the
        /// password placeholder masked or marked blank, and UserOrPassBlank is set when either
        /// value is blank.
        /// </summary>
        public static bool handleACLogin(string user, string pass, ref string serverMessage, ref string msgLogMessage, ref bool UserOrPassBlank)
        {
            bool isLogon = serverMessage.Contains("<LOGON><u><p>");
            if (isLogon)
            {
                if (user.Trim().Length < 1)
                {
                    msgLogMessage = serverMessage.Replace("<u>", "<MELRAVIA_User_Blank>");
                    UserOrPassBlank = true;
                }
                else
                {
                    msgLogMessage = serverMessage.Replace("<u>", "<***>");
                }
                serverMessage = serverMessage.Replace("<u>", "<" + user + ">");
                if (pass.Trim().Length < 1)
                {
                    msgLogMessage = serverMessage.Replace("<p>", "<MELRAVIA_Pass_Blank>");
                    UserOrPassBlank = true;
                }
                else
                {
                    msgLogMessage = serverMessage.Replace("<p>", "<***>");
                }
                serverMessage = serverMessage.Replace("<p>", "<" + pass + ">");
            }
            return isLogon;
        }

		private string mode() { return _xRelay.thread_getStr(STR_MODE); } 

		/// <summary>
		/// Walks the bytes from last to first, so the result is reversed. Bytes outside printable
		/// ASCII (32 to 126) become their decimal code in brackets; for example, bytes A, 10, B
		/// give "B[10]A".
		/// </summary>
		private string changeNontextBAyToCode(byte[] bAy)
        {
            string trimInside = ""; 
            for (int jj = bAy.Length-1; jj >= 0; jj--)
            {
                if (bAy[jj] < 32 || bAy[jj] > 126)
                {
                    trimInside = trimInside + "[" + bAy[jj] + "]";
                }
                else 
                {
                    trimInside = trimInside + (char)bAy[jj];
                }
            }
            return trimInside; 
        }
		/// <summary>
		/// Replaces each byte outside 32..126 with its decimal code in brackets at the same
		/// position. Working from the last index back keeps the positions to the left valid as each
		/// replacement lengthens the string.
		/// </summary>
		private string changeNontextToCode(string strWithNonText)
        {
            string trimInside = strWithNonText; 
            byte[] bAy = myTools.strToByteAy(strWithNonText);
            for (int jj = bAy.Length-1; jj >= 0; jj--)
            {
                if (bAy[jj] < 32 || bAy[jj] > 126)
                {
                    if (jj == bAy.Length-1) 
                        trimInside = trimInside.Substring(0, jj) + "[" + bAy[jj] + "]";
                    else 
                    if (jj == 0) 
                        trimInside = "[" + bAy[jj] + "]" + trimInside.Substring(jj+1);
                    else 
                        trimInside = trimInside.Substring(0, jj) + "[" + bAy[jj] + "]" + trimInside.Substring(jj+1);
                    
                }
            }
            return trimInside; 
        }

        /// <summary>
		/// Function to check the string length and return true when the string has 0 length or contains only a 0 terminator
		/// </summary>
		/// <param name="s">The string to check</param>
		/// <param name="returnIfNullFirstByt">The value returned when the first byte is a 0 terminator</param>
		/// <returns>True is the string is empty else false</returns>
		public bool strIsEmpty(string s, bool returnIfNullFirstByt)
        {
            // Null, empty or whitespace-only text counts as empty. Text whose first byte is 0
            // returns returnIfNullFirstByt, because Trim does not remove a NUL. For example, a
            // lone NUL with false returns false.
            if (s != null && s.Trim().Length > 0)
            {
                if (myTools.strToByteAy(s)[0] == 0) return (returnIfNullFirstByt); 
                return false; 
            }
            return true; 
        }
        /// <summary>
        /// Function to find a prefix in a string and return it together with the digits that follow it
        /// </summary>
        /// <param name="strToScanIn">The string to scan</param>
        /// <param name="prefixStr">The prefix to look for</param>
        /// <param name="maxNumberOfNumericDigits">The most digits taken after the prefix</param>
        /// <returns>The prefix with its trailing number, or empty when the prefix is not found</returns>
        private string lookForPrefixWithTrailingNumber(string strToScanIn, string prefixStr, int maxNumberOfNumericDigits)
		{
			string turnThis = "";
			// Only the first occurrence of the prefix is used; up to maxNumberOfNumericDigits
			// digits after it are kept. For example, "Alarm Door_0123x" with "Door_" and 7 gives
			// "Door_0123", and "Door_x" gives "Door_".
			int xStart = strToScanIn.IndexOf(prefixStr); 
			if (xStart >= 0)
			{
				int prefixStrLen = prefixStr.Length; 
				int ii=0, nextPos = prefixStrLen; 
				for(;ii < maxNumberOfNumericDigits && xStart+prefixStrLen+ii < strToScanIn.Length; ii++)
				{ 
					string digitOrNotSeq = strToScanIn.Substring(xStart+prefixStrLen+ii, 1); 
					if (digitOrNotSeq.CompareTo("0") < 0 || digitOrNotSeq.CompareTo("9") > 0) { nextPos = prefixStrLen+ii; break; }
					nextPos = prefixStrLen+ii+1; 
				}
				turnThis = strToScanIn.Substring(xStart, nextPos); 
			}
			return turnThis; 
		}
		/// <summary>
		/// Function to seperate the different commands/ outputs in the server message.. format is Cmd, Item name, action etc... returns the commands ayLen and ay will have resp items
		/// </summary>
		/// <param name="ayLen">The sie of the array which may be bigger than what it actually fills</param>
		/// <param name="serverMessage">The Server Comand</param>
		/// <returns>Array of the different words in the server message</returns>
		public string[] serverMessage_Split(int ayLen, string serverMessage, ref int countFilled)
		{
            // Each cell takes the text of the next <...> pair, and the last cell joins all
            // remaining pairs with spaces. An unclosed '<' takes the rest of the text. Once no '<'
            // remains, one further empty cell is counted, so "<a><b>" gives countFilled 3.
            // Unfilled cells are set to "".
            countFilled = 0; 
            string[] ay = new string[ayLen];
            const int n = -1;
			int maskP = -2;
            int maskN = n;
			int nextWord = 0;
			for(int rlLtcIdx_len1 = 0, word = 0; word < ay.Length && (nextWord > n && rlLtcIdx_len1 > n); word++) 
			{ 
				string next = "";  string append = "";
                do
                {
                    // maskN is the index of the last '>' consumed (starting at -1), so each search
                    // begins just after the previous field.
                    nextWord = serverMessage.Substring(maskN+1).IndexOf("<");
                    rlLtcIdx_len1 = n;
                    if (nextWord >= 0) 
                    {
                        maskP = nextWord + maskN + 1; 
                        rlLtcIdx_len1 = serverMessage.Substring(maskP+1).IndexOf(">"); 
                        if (rlLtcIdx_len1 >= 0) 
                        {
                            maskN = rlLtcIdx_len1 + maskP + 1; 
                            next = serverMessage.Substring(maskP+1, maskN-1-maskP); 
                        }
                        else 
                        {
                            next = serverMessage.Substring(maskP+1); 
                        }
                        if (next.Length > 0) 
                        {
                            if (append.Length > 0) 
                            {
                                append = append + " " + next; 
                            }
                            else 
                            {
                                append = append + next; 
                            }
                        }
                    }
                } while (word == ay.Length-1 && (nextWord > n && rlLtcIdx_len1 > n)); // the last cell takes all that remains

                ay[word] = append;
                countFilled = word+1; 
			}
            for (int jj = countFilled; jj < ay.Length; jj++) { ay[jj] = ""; }
			return ay;
		}

        #region _doorCache
        /// <summary>
        /// Rebuilding with clear true resets the dictionary and the count, so later doors overwrite
        /// the old array cells. Doors beyond 10000 are ignored, and a reader name already in the
        /// dictionary makes Add throw ArgumentException.
        /// </summary>
        public static void _doorCacheFromDoorSrcList(bool clear_doorCache, List<doorSrc> doors)
        {
            if (clear_doorCache)
            {
                _doorCacheDictionary.Clear();
                _doorCacheCount = 0;
            }
            foreach (doorSrc door in doors)
            {
                if (_doorCacheCount >= _doorCacheAy.Length) break;
                _doorCacheAy[_doorCacheCount] = new doorCacheCell(door.readName, door.doorState, door.doorMode);
                _doorCacheDictionary.Add(door.readName, _doorCacheCount++);
            }
        }
        /// <summary>
        /// For a known reader with modifyOnlyValidStatesAndModes set, only the first four
        /// uppercased characters are stored, and only when they are OPEN or CLOS for the state and
        /// LOCK, UNLO or NORM for the mode; for example, "Closed" is stored as "CLOS". Otherwise
        /// the whole cell is replaced. An unknown reader is appended while there is room.
        /// </summary>
        public static void _doorCacheUpdateOrInsertFromDoorSrc(doorSrc door, bool modifyOnlyValidStatesAndModes)
        {
            if (_doorCacheDictionary.ContainsKey(door.readName))
            {
                int doorAyIdx = _doorCacheDictionary[door.readName];
                if (modifyOnlyValidStatesAndModes)
                {
                    string state4 = (door.doorState != null && door.doorState.Length >= 4) ? door.doorState.ToUpper().Substring(0, 4) : "";
                    if (state4 == "OPEN" || state4 == "CLOS")
                    {
                        _doorCacheAy[doorAyIdx].doorState = state4;
                    }
                    string mode4 = (door.doorMode != null && door.doorMode.Length >= 4) ? door.doorMode.ToUpper().Substring(0, 4) : "";
                    if (mode4 == "LOCKDOWN".Substring(0, 4))
                    {
                        _doorCacheAy[doorAyIdx].doorMode = mode4;
                    }
                    else if (mode4 == "UNLOCKED".Substring(0, 4) || mode4 == "NORMAL RESET".Substring(0, 4))
                    {
                        _doorCacheAy[doorAyIdx].doorMode = mode4;
                    }
                }
                else
                {
                    _doorCacheAy[doorAyIdx] = new doorCacheCell(door.readName, door.doorState, door.doorMode);
                }
            }
            else if (_doorCacheCount < _doorCacheAy.Length)
            {
                _doorCacheAy[_doorCacheCount] = new doorCacheCell(door.readName, door.doorState, door.doorMode);
                _doorCacheDictionary.Add(door.readName, _doorCacheCount++);
            }
        }
        #endregion _doorCache
    }
}
