/*
 * Bridges TCP traffic from access-control and door systems into the relay's event and alarm calls,
 * and answers requests from a plugin connection. IPv6Main picks the path: in the outbound
 * DMP2MILST case it connects out and runs ParserFunction on one thread; in ACM mode it blocks in
 * listenerForAcmPlugin88_AND_Melravia; otherwise it accepts sockets and hands each one to
 * ACM_ParserFunction on a slot in the static thread array. ACM_ParserFunction threads only queue
 * msgCommForMilest entries under msgCommunication._msgCommLock, and the IPv6Main loop drains that
 * queue through sendEventOrAlarm. In ACM mode, plugin lines go through handleReqsFromPlugin and
 * door-system lines go through ifMultipleReqQueThen and handleReqsFromMelravia, and replies go out
 * on _myTcpCli89. The static door cache, the _waitB4Query* schedule, the request queue and
 * _lastTimeACtrlPhonedHome are shared by these threads and loops.
 */
namespace MXPBridge {

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using VideoOS.Platform;

using MXSHARE;

	/// <summary>
	/// One instance holds the form, the relay and the listener sockets, while the connection,
	/// door-cache and queue state is static, so any instance and every parser thread see the same
	/// values.
	/// </summary>
	public class localSrvrTCP {
		/// <summary>
		/// The slp_ constants are sleep lengths in milliseconds for Thread.Sleep; slp_1000 is also
		/// used as a count: the log interval in the socket loop, the 1000-character cap in
		/// ParserFunction and the step added to Program._readToEndCounter.
		/// </summary>
		const int  slp_80 = 80;
		const int  slp_100 = 100;
		const int  slp_180 = 180;
		const int  slp_200 = 200;
		 const int  slp_250  = 250;
		   const int  slp_250_0MaybeOk  = 0;
		const int  slp_300 = 300;
		const int  slp_400 = 400;
		const int  slp_1000 = 1000;
		private const int _testByTurnOffSrvcChannelEverySeconds = 2592000 * 10;
		DateTime _testByTurnOffSrvcChannel = DateTime.Now.AddSeconds(_testByTurnOffSrvcChannelEverySeconds);
		/// <summary>
		/// Throttles the "." and "n" progress marks in ParserFunction to one every 5 seconds,
		/// because each mark pushes this time 5 seconds ahead.
		/// </summary>
		DateTime _nextTestDotTime = DateTime.Now;
		/// <summary>
		/// Sizes both static slot arrays below; findAvailable_listening_threadAy returns -1 once
		/// all 1024 slots hold busy threads.
		/// </summary>
		const int _listening_threadsPOSSIBLE = 1024;
		/// <summary>
		/// The INT_ and STR_ constants are keys passed to _xRelay.thread_getInt and thread_getStr,
		/// not the values themselves. INT_LOCALRCV_WHEN is read by both parser functions and, plus
		/// one, picks the read method. Some keys are also used as plain numbers:
		/// INT_STARTRETRYSRVCTIMER (12) is passed on directly, INT_TXTBXLISTPORTDSys (10) is the
		/// modulus for drop logging, and STR_txtBxExpectedAddrACM (21) bounds the early logging in
		/// IPv6Main.
		/// </summary>
		public const int INT_LOCALRCV_WHEN = 1;		//int ammount to sleep before grabbing rcv buffer (if don't sleep then try to trap null values
		public const int INT_REMOTEMETHOD = 2;		//int (1:String.ReadLine, 2:String.ReadToEnd, 3:byte[].Length, 4:Read().intToChar) remote buf rcv method
		public const int STR_ALARMKEYS = 3;		//string list delimited by ',' of keywords to scan for
		public const int STR_ZKADDR = 4;		//text (L8990:Zk ports on localhost to 8990/L:port/IP:port forward)
		public const int STR_ZKPOLLFREQ = 5;		//int (hz/sec) how often to run an interrogative poll
		public const int INT_APPMODE = 6;		//int 1: DMP2MILST, 2: CurrentView, 3: Cherry Feed, 4: WordMatch
		public const int INT_CHKBOX_ALWAYSEVNT = 7;		//Checked to always send milestone an event for every occurence, not just those that are alarms
		public const int STR_DMPCOMBOBX = 8;		//text of one of the tags in the list on the combo box for DMP Events
		public const int STR_TXTBXLISTIPDSys = 9;		//text: the IP, or name to look up.  To where we forward DMP data.
		public const int INT_TXTBXLISTPORTDSys = 10;		//int: the Port where we forward DMP data
		public const int STR_TXTBXLISTAcctDSys = 11;		//Account: four digit DMP keypad on RR-232 adapter, Encrypted in shared memory
		public const int INT_STARTRETRYSRVCTIMER = 12;		//int seconds to initially sleep
		public const int STR_TXTBXLISTIPBrdg = 13;		//text: the IP, or name to look up
		public const int STR_TXTBXLISTPORTBrdg = 14;		//text: port for DMP & Pliant
		public const int STR_MODE = 15;		//string we are using for status messages in a case statement
		public const int INT_ACKBAKWRD = 16;		//int number of milliseconds to sleep after receiving message from Milestone Alarm Manager to allow it to execute our end acknowledgement drop in protocol null or 6.  0=forever, 3=once, 4=twice ...
		public const int STR_PCLOG_BCDEFGHN = 17;		// "BCDEFGHN" which values will be shown in the PC-Log
		public const int INT_ListenerPortMELRAVIA_ACM = 18;        		//listener port for MELRAVIA->ACM
		public const int INT_ConnectStatus = 19;        		//connection to Milestone status: 0 not connected
		public const int INT_STOPSRVR = 20;        		//Service tells us to stop by Setting thread value to true
		public const int STR_txtBxExpectedAddrACM = 21;        		//Text IP address expected to connect from ACM.
		public const int STR_TESTCMD2MELRAVIA = 22;        		//Test Command to write to MELRAVIA port 10000.
		public const int STR_OVERRIDE_READ88 = 23;        		//Command override read from port 88 will copy what is here.
		public const int STR_IMAGE_PATH = 24;        		//Path to users picture directory
		public const int STR_portA2MX = 25;
		public const int STR_portMX2A = 26;
		public const int STR_portSRVCS = 27;
		public const int INT_WCF_SRVC_STOP = 29;        		//Tell other service (SC&BC) that this is shutting down  
		public const int INT_ABORTUSERSBTN_ENABLE = 30;        		//reset/enable abortUsers
		public const int INT_ABORTUSERSBTN_DISABLE = 31;        		//disable abortUsers
		public const int INT_BUTTONSTOP_CLICK = 32;        		//Has receiver perform buttonStop.PerformClick()
		public const int INT_WCF_SRVC_START = 33;        		//Tell other service (SC&BC) ! to update the given.
		public const int STR_DEEPLINK = 34;        		//deepLink users back to DMP.
		public const int INT_TEST1CHKBOX_CHECKOFF = 35;   
		public const int INT_TEST1CHKBOX_CHECKON = 36;  
		public const int INT_TEST1CHKBOX_CHECKTEST = 37;  
		public const int INT_TEST1BUTTON_ENABLE = 38;  
		public const int INT_TEST1BUTTON_DISABLE = 39;  
		public const  int _TRUE = 1;
		public const  int _FALSE = 0;
		public const bool _TEST_lastTimeACtrlPhonedHome = true;
		/// <summary>
		/// Defaults for an alarm keyword in braces: parameter 0 scans the whole message, 3 is what
		/// a "PD" setting selects, the scan starts at character 1, and length 0 means the rest of
		/// the text; readAlarmKeyValues can override each of them.
		/// </summary>
		const int _akwP_EntireBuf = 0;
		const int _akwP_OriginalParam = 3;
		const int _akwS_Char1 = 1;
		const int _akwL_RestOfBuf = 0;
		private FormMain _form1;
		/// <summary>
		/// Countdown that controls the connect prompt to the plugin. It is set to 5 when the loop
		/// starts and when the plugin has been missing past the 55-second window. While it is
		/// positive and the outbound client is connected, a sendAcmOn89_CONNECT_L thread is
		/// started. It is zeroed once the prompt goes out or when Connect89WithRetries returns 0.
		/// </summary>
		private int _if88DisCon_on89TellPluginToConnect = 5;
		/// <summary>
		/// Earliest time the missing-plugin state may re-arm the prompt counter; each re-arm pushes
		/// it 55 seconds ahead.
		/// </summary>
		private DateTime _whenToConnectToAcmSrv88IfNeeded = DateTime.Now;
		/// <summary>
		/// Lets the outbound DMP2MILST branch of IPv6Main run only once per instance.
		/// </summary>
		private bool _threadStarted_ParserFunc = false;
		/// <summary>
		/// Set by ACM_ParserFunction in the is_APPMODE_BOSCH2MILE mode: the last raw command, and
		/// the grid item name that matched its camera field (empty when no row matched).
		/// </summary>
		public static string _BoschFullCommand = "";
		public static string _BoschItemName = "";
		public static BoschStruct _Bosch = new BoschStruct();
		private dmpTools _dmp;
		private XRelay _xRelay;
		private ACM.Melravia_AC _isac;
		/// <summary>
		/// Listener bound in IPv6Main to the port it is given; in ACM mode it is the plugin
		/// listener that listenerForAcmPlugin88_AND_Melravia accepts from.
		/// </summary>
		private TcpListener _listener;
		/// <summary>
		/// Bound only in ACM mode, to the port read with INT_ListenerPortMELRAVIA_ACM; door-system
		/// clients are accepted from it by listenerForAC_MELRAVIA.
		/// </summary>
		private TcpListener _AcmMode_DoorSysListener;
		/// <summary>
		/// Outbound client created when the ACM loop starts; it carries user batches in mode 1,
		/// door records, events and the connect prompt.
		/// </summary>
		private ACM.MyTcpClient _myTcpCli89;
		//multi-threading listening active for multiple clients, plus what he voted to do.
		public static Thread[] _listening_threadAy = new Thread[_listening_threadsPOSSIBLE];
		/// <summary>
		/// Set true again in the outer finally of ACM_ParserFunction when a parser thread ends.
		/// </summary>
		private bool listening_thread_NotStarted = true;
		/// <summary>
		/// A slot is free when it was never used or when this flag is true; the flag is set false
		/// just before a thread starts in that slot and back to true in that thread's finally.
		/// </summary>
		public static bool[] _listening_threadAvaiableAy = new bool[_listening_threadsPOSSIBLE];
		/// <summary>
		/// Number of running parser threads; it drives the 902 status text and, at zero, the A_OFF
		/// status.
		/// </summary>
		public static int _listening_threadAvaiableAy_Count = 0;
		/// <summary>
		/// Returns the first index whose slot never held a thread or was released. Example: slots 0
		/// and 1 busy and slot 2 null gives 2; with all 1024 busy it gives -1.
		/// </summary>
		private int findAvailable_listening_threadAy() {
			for (int i = 0; i < _listening_threadAy.Length ; i++) {
				if (_listening_threadAy[i] == null || _listening_threadAvaiableAy[i]) {
					return i; //found
				}
			}
			return -1; //not found
		}
		/// <summary>
		/// Labels and prefixes for status lines, set per app mode in IPv6Main; modes other than
		/// those two keep "Listener"/"Recipient" and empty direction prefixes.
		/// </summary>
		private string _hostLbl = "Listener";
		private string _clntLbl = "Listener";
		private string _relayLbl = "Recipient";		
		public string _FromListn = "";
		public string _ToListn = "";
		public string _ToRecipient = "";
		public string _FromRecipient = "";		
		/// <summary>
		/// First argument to _xRelay.thread_SendToEventSrvr, choosing whether an event or an alarm
		/// is sent.
		/// </summary>
		private readonly int SEND_EVENT = 1;
		private readonly int SEND_ALARM = 2;
		/// <summary>
		/// Sockets accepted by the IPv6Main loop that wait to become readable; each leaves the list
		/// when it errors or is handed to a parser thread.
		/// </summary>
		List<Socket> _listenerSocketList = new List<Socket>();
		/// <summary>
		/// Stores the form and relay and creates the DMP helper; no socket is opened until IPv6Main
		/// runs.
		/// </summary>
		public localSrvrTCP(FormMain form1, XRelay xRelay) {
			_form1 = form1;
			_xRelay = xRelay;
			_dmp = new dmpTools();
		}

		private static int pluginConnectCount = 0;
		/// <summary>
		/// Limits some repeated log lines to once per second; it starts one second in the past so
		/// the first check logs at once.
		/// </summary>
		DateTime _msg20161221 = DateTime.Now.AddMilliseconds(-1000);
		/// <summary>
		/// Limits the event-log entry written while the outbound client is disconnected to one
		/// every 50 seconds.
		/// </summary>
		DateTime _viewMsg2015_10_6 = DateTime.Now;
		/// <summary>
		/// Initialised true, which sends ACM_ParserFunction down the branch that queues messages
		/// for the IPv6Main loop instead of sending them from the parser thread.
		/// </summary>
		bool DEBUG_usePortToList = true;
		/// <summary>
		/// Blocks for the life of the service. It returns early on the outbound DMP path or when a
		/// listener fails to start; otherwise it loops until serverIsLive is false or the ACM loop
		/// returns, and then ends in the cleanup block.
		/// </summary>
		public void IPv6Main(int listenerPort, bool isListenerIPv6) {
			Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "Starting IPv6Main();");
			// A port below 1 falls back to 1225.
			if (listenerPort < 1) { listenerPort = 1225; }
			Socket connectSocket;
			// Outbound case: when the app is not ACM, is DMP2MILST and has not started yet, the
			// door list and PC log are set up, a socket is connected to the configured DMP address
			// and port, and ParserFunction reads it on its own thread. No listener is bound on
			// this path.
			if (!FOR_MXLIB.isACM(20100) && FOR_MXLIB.isDMP2MILST() && !_threadStarted_ParserFunc) {
				_threadStarted_ParserFunc = true;
				new scToDmp(_form1, _xRelay);
				int numDoorsFound = 0;
				_dmp.initPCLogAndDoorList(_xRelay, ref numDoorsFound, new dmpTools.dmpParameters { TXTBXLISTIPDSys = _xRelay.thread_getStr(STR_TXTBXLISTIPDSys), TXTBXLISTPORTDSys = _xRelay.thread_getInt(INT_TXTBXLISTPORTDSys),
					TXTBXLISTAcctDSys = _xRelay.thread_getStr(STR_TXTBXLISTAcctDSys), TXTBXLISTIPBrdg = _xRelay.thread_getStr(STR_TXTBXLISTIPBrdg), TXTBXLISTPORTBrdg = _xRelay.thread_getStr(STR_TXTBXLISTPORTBrdg),
					DMPCOMBOBX = _xRelay.thread_getStr(STR_DMPCOMBOBX), PCLOG_BCDEFGHN = _xRelay.thread_getStr(STR_PCLOG_BCDEFGHN), INT_STARTRETRYSRVCTIMER = INT_STARTRETRYSRVCTIMER });
				connectSocket = scToDmp.ConnectSocket(_xRelay.thread_getStr(STR_TXTBXLISTIPDSys),_xRelay.thread_getInt(INT_TXTBXLISTPORTDSys));
				_xRelay.UpdateStatus(4, "Processing socket on new thread" + System.Environment.NewLine);
				// The socket goes in as the thread's object argument; ParserFunction casts it back
				// to Socket.
				Thread ptTemp = new Thread(new ParameterizedThreadStart(ParserFunction));
				ptTemp.Start(connectSocket);
				return;
			}
			//(2) open local object that gets bound to address and port
			_xRelay.UpdateStatus(5, "Trying: new IPEndPoint for incomming data server" + System.Environment.NewLine);
			_xRelay.UpdateStatLine(FormMain._db,"Attempting Listen on port [" + listenerPort.ToString() + "]");
			IPEndPoint listenerEndPoint;
			if (isListenerIPv6) {
			    listenerEndPoint = new IPEndPoint(IPAddress.IPv6Any, listenerPort);
			}
			else {
			    listenerEndPoint = new IPEndPoint(IPAddress.Any, listenerPort);
			}
			_xRelay.UpdateStatus(5, "Successful: new IPEndPoint for incomming data server" + System.Environment.NewLine);
			//(3) open local object that listens for client requests for above
			_listener = new TcpListener(listenerEndPoint);
			_xRelay.UpdateStatus(3, "Successful: new TcpListener for incomming data server" + System.Environment.NewLine);
			try {
				if (FOR_MXLIB.isACM(20001)) {
					_xRelay.UpdateStatus(2, "Start Listening for ACM..." + System.Environment.NewLine);
					_xRelay.UpdateStatus(3, "Start Listening for ACM plugin..." + System.Environment.NewLine);
				}
				_listener.Start();
			} catch (Exception ex) {
				_xRelay.UpdateStatus(2, "ACM not listening for connecticon on " + listenerPort + ". " + ex.Message + System.Environment.NewLine);	
				_xRelay.UpdateStatus(3, "Error(lineCode:"+FOR_MXLIB._ernum+"): ACM not listening for connecticon on " + listenerPort + ". " + ex.Message + System.Environment.NewLine);	
				_xRelay.UpdateStatus(1, ">>> START ACM Event Service AND RESTART MELRAVIA_IM-ACX." + System.Environment.NewLine);	
				_xRelay.thread_getInt(INT_STOPSRVR);
				return;
			}
			
			//melravia
			int listenerPortMELRAVIA_ACM;
			IPEndPoint listenerEndPoint_MELRAVIA_ACM;
			string currentProcessName;
			// In ACM mode a second listener is bound for the door system. Its port comes from
			// settings, not from the argument, and it uses the same IPv4 or IPv6 choice as the
			// first.
			if (FOR_MXLIB.isACM(20002)) {
				//(5) open local object that gets bound to address and port
				listenerPortMELRAVIA_ACM = _xRelay.thread_getInt(INT_ListenerPortMELRAVIA_ACM);
				if (isListenerIPv6) {
				    listenerEndPoint_MELRAVIA_ACM = new IPEndPoint(IPAddress.IPv6Any, listenerPortMELRAVIA_ACM);
				}
				else {
				    listenerEndPoint_MELRAVIA_ACM = new IPEndPoint(IPAddress.Any, listenerPortMELRAVIA_ACM);
				}
				_xRelay.UpdateStatus(5, "Successful: new doorSysListenerEndPoint for incomming data server" + System.Environment.NewLine);
				//(6) open local object that listens for client requests for above
				_xRelay.UpdateStatus(5, "Trying: new TcpListener for incomming data server" + System.Environment.NewLine);
				_AcmMode_DoorSysListener = new TcpListener(listenerEndPoint_MELRAVIA_ACM);
				_xRelay.UpdateStatus(5, "Successful: new TcpListener for incomming data server" + System.Environment.NewLine);
				try {
					_xRelay.UpdateStatus(1, "Start Listening for MELRAVIA..." + System.Environment.NewLine);
					_AcmMode_DoorSysListener.Start();
				} catch (Exception exInner) {
					currentProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
					_xRelay.UpdateStatLine(0, "Error(lineCode:"+FOR_MXLIB._ernum+"): Couldn't bind to ACListenerPort for incomming [MELRAVIA] data server " + listenerPortMELRAVIA_ACM + " -> " + exInner.Message);
					_xRelay.UpdateStatLine(3, "... It is likely that a stray instance of this program[" + currentProcessName + "] is in memory and has our port[" + listenerPortMELRAVIA_ACM + "]  in use.");
					_xRelay.UpdateStatLine(3, "... Or INI Port settings are incorrect.");
					// The return leaves _listener already started; the cleanup block at the end is
					// not reached on this path.
					_xRelay.thread_getInt(INT_BUTTONSTOP_CLICK); //this will force the program to wind down and STOP listening so we don't insist on running if there is an error
					return;
				}
			}
			
			//END MELRAVIA		
			if (iniFileMX._appMode == 0) {
		        Program.EventLog_WriteEntry(1, "IPv6Main()", "(iniFileMX._appMode == iniFileMX._APPMODE_SC2ISON)");
				_hostLbl = "Listener";
				_clntLbl = "Listener";
				_relayLbl = "Recipient";		
				_FromListn = "frS";
				_ToListn = "toS";
				_ToRecipient = "toA";
				_FromRecipient = "frA";	
				_xRelay.UpdateStatus(0, "Waiting for connection from Smart-Client ..." + System.Environment.NewLine);
			}
			else if (iniFileMX._appMode == 1 || iniFileMX.is_APPMODE_BOSCH2MILE) {
		        Program.EventLog_WriteEntry(1, "IPv6Main()", "(iniFileMX._appMode == iniFileMX._APPMODE_ISON2MILE)");
				_hostLbl = "Host";
				_clntLbl = "Client";
				_relayLbl = "Relay";		
				_FromListn = "frA";
				_ToListn = "toA";
				_ToRecipient = "toM";
				_FromRecipient = "frM";
				_xRelay.UpdateStatus(0, "Waiting for connection from " + (iniFileMX.is_APPMODE_BOSCH2MILE ? "BOSCH" : "Analytics") + " ..." + System.Environment.NewLine);
		    }			

			Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "_xRelay.serverIsLive(" + _xRelay.serverIsLive().ToString() + ")");
			if (_xRelay.serverIsLive()) {
				_xRelay.UpdateStatLine(3, "Going into IPv6: while (_xRelay.serverIsLive())");
			} else {
				_xRelay.UpdateStatLine(3, "Warning, IPv6: not looping: while (_xRelay.serverIsLive())");
			}
			Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "FOR_MXLIB.isACM(" + FOR_MXLIB.isACM(20003).ToString() + ");");
			// ACM mode: the connection object for the door system is built from the recipient
			// host, port and credentials on the form, and the call below does not return until the
			// form or server stops or it throws.
			if (FOR_MXLIB.isACM(20005)) { //MELRAVIA plugin data must come in on port 88 first.
				Program.EventLog_WriteEntry(4, "MELRAVIA_IM-ACXService", "Before listenerForAcmPlugin88_AND_Melravia();");
				string shareAutLog_host = _form1.txtBxRecipientHost_Text;
				int shareAutLog_port = SharedFiles.myTools.strToInt(_form1.txtBxRecipientPort_Text, 89);
				_isac = new ACM.Melravia_AC(shareAutLog_host, shareAutLog_port,_xRelay, _form1.txtBxRecipientUser_Text, _form1.txtBxRecipientPass_Text);
				_xRelay.UpdateStatLine(1, "**!** listenerForAcmPlugin88_AND_Melravia, before...");
				listenerForAcmPlugin88_AND_Melravia(_listener, _AcmMode_DoorSysListener);
				_xRelay.UpdateStatLine(1, "**!** listenerForAcmPlugin88_AND_Melravia, after...");
				XRelay._IPv6MainStarted_ParserFunc = false;
			} else {
				// Non-ACM mode: the phone-home display is reset, and one acknowledgement right
				// away makes the timeout count from now and not from construction.
				int looper = 0;
				iniFileMX._phHomeReadingLoop = false;
				string groupBoxPhHome = build_PendingAlarmMsg(_lastTimeACtrlPhonedHome, false);
				FormMain._this.groupBoxPhHome_Text(groupBoxPhHome);
				FormMain.UpdateStat_outputMilestoneEvCtrls();
                // The local is set true just above, so the acknowledgement runs every time this
                // branch is entered.
                bool chkBoxReqUsersQuick_Checked = true;
                if(chkBoxReqUsersQuick_Checked){
				    PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now);
				}
				
                // Active schedules are refreshed once each time the clock passes a half-hour
                // boundary returned by nextHalfHour.
                DateTime nextHalfHour = SharedFiles.myTools.nextHalfHour(DateTime.Now);
				while (_xRelay.serverIsLive()) {
				    if(DateTime.Now >= nextHalfHour){
				        FormMain._this._mxpbListGridDevMap.updateActiveSchedule(-1);
				        nextHalfHour = SharedFiles.myTools.nextHalfHour(DateTime.Now);
				    }
					// Drains queued messages while holding the lock, so parser threads that want
					// to add entries wait until every send in the batch is done. Example: a limit
					// of 3 with 5 entries sends indexes 0 to 2, then removes indexes 2, 1, 0 in
					// that order so no removal shifts an index still to be removed, and 2 entries
					// stay for the next pass. A limit of 0 or less sends everything and clears the
					// list.
					lock (msgCommunication._msgCommLock) {
						int msgLimit = iniFileMX._analyMaxEventsAtATime;
						int count = msgLimit > 0 ? Math.Min(msgLimit, msgCommunication._msgCommForMilestList.Count) : msgCommunication._msgCommForMilestList.Count;
						for (int i = 0; i < count; i++) {
							msgCommForMilest msgForCam = msgCommunication._msgCommForMilestList[i];
							int mipType = msgForCam.mipType;
							string keywordWTrailingNum = msgForCam.keywordWTrailingNum;
							string tag = msgForCam.tag;
							string msg = msgForCam.msg;
							string evntName = msgForCam.evntName;
							sendEventOrAlarm(mipType, keywordWTrailingNum, tag, msg, evntName, msgForCam.reverseDevMapLookup, msgForCam.timestamp);
						}
						if (msgLimit > 0) {
							for (int i = count; i > 0;i--) {
								msgCommunication._msgCommForMilestList.RemoveAt(i - 1);
							}
						} else {
							msgCommunication._msgCommForMilestList.Clear();
						}
					}
					// Marks the reading loop as running; the phone-home check below may raise a
					// timeout alarm on any pass.
					iniFileMX._phHomeReadingLoop = true;
					IfPhoneHomeIsLate_MsgMilestone();
					
					//listener
					if (++looper % 50 == 0 || looper == 1 || (looper < STR_txtBxExpectedAddrACM && looper % 5 == 0)) {
						_xRelay.UpdateStatLine(FormMain._db, "LOOKING("+looper.ToString()+"): while (serverIsLive(T)) if (this._listener.Pending())");
					}
					// Pending is checked first, so AcceptSocket returns at once and never blocks
					// this loop.
					if (_listener.Pending()) {
						_xRelay.UpdateStatLine(4, "Doing: listener.AcceptSocket() for incomming data server");
						_listenerSocketList.Add(_listener.AcceptSocket());
					}
					int count2 = 0, looper2_showEvery = slp_1000;
					// At most one socket is removed per pass, and the break after each Remove is
					// required because changing a List during foreach makes the enumerator throw
					// InvalidOperationException on its next step.
					foreach (Socket cs in _listenerSocketList) {
						if (++count2 % looper2_showEvery == 1) {
							_xRelay.UpdateStatus(5, "Has a incomming data socket" + System.Environment.NewLine);
						}
						// A socket with an error state is dropped; a readable socket, meaning it
						// has data or the peer closed it, is handed to a parser thread.
						if (cs.Poll(0, SelectMode.SelectError)) {
							_xRelay.UpdateStatus(4, "Removing socket" + System.Environment.NewLine);
							_listenerSocketList.Remove(cs);
							break;
						} else if (cs.Poll(0, SelectMode.SelectRead)) {
							DateTime maxAllowedTimeToWait = DateTime.Now.AddSeconds(20);
							_xRelay.UpdateStatus(900, "A_ON");
							_xRelay.UpdateStatLine(FormMain._db, "Processing socket on new thread");
							// This branch reuses a slot: a thread object still in the slot is
							// aborted and waited for, in 200 ms steps for up to 20 seconds, while
							// it reports Running, and then a new parser thread object is stored
							// there.
							if (FOR_MXLIB.isACM(20004)) {
								int threadArrayIndex = findAvailable_listening_threadAy();
								if (threadArrayIndex > -1 && _listening_threadAy[threadArrayIndex] != null) {
									_listening_threadAy[threadArrayIndex].Abort();
									DateTime maxWaitAbort = DateTime.Now.AddSeconds(20);
									while((_listening_threadAy[threadArrayIndex].ThreadState == ThreadState.Running) && DateTime.Now < maxWaitAbort) {
										System.Threading.Thread.Sleep(slp_200);
									}
								}
								_listening_threadAy[threadArrayIndex] = new Thread(new ParameterizedThreadStart(ACM_ParserFunction));
							} else {
								// Searches for a free slot until a 20-second deadline. When one is
								// found, the socket and slot index are packed into a struct, the
								// count goes up and the slot is marked busy before Start, so the
								// thread's finally can undo both, and then this loop pauses 900
								// ms.
								while (DateTime.Now <= maxAllowedTimeToWait) {
									int threadArrayIndex2 = findAvailable_listening_threadAy();
									if (threadArrayIndex2 >= 0) {
										_listening_threadAy[threadArrayIndex2] = new Thread(new ParameterizedThreadStart(ACM_ParserFunction));

										ACM_ParserFunctionStruct acm_ParserFunctionStruct = new ACM_ParserFunctionStruct();
										acm_ParserFunctionStruct.ACM_ParserFunctionSocket = cs;
										acm_ParserFunctionStruct.threadArrayIndex = threadArrayIndex2;
										_xRelay.UpdateStatLine(1, "LAUNCHING: new Thread(___ParserFunction)");
										_listening_threadAvaiableAy_Count++;
										_listening_threadAvaiableAy[threadArrayIndex2] = false;
										_listening_threadAy[threadArrayIndex2].Start((object)(acm_ParserFunctionStruct));
										System.Threading.Thread.Sleep(900);
										break; //found it
									}
								} //while
							}
							// The socket leaves the waiting list in both branches; if no slot
							// freed up within 20 seconds, it is removed without a thread reading
							// it.
							_listenerSocketList.Remove(cs);					
							break;
						}
					}
					// An 80 ms pause per pass sets how often the queue, phone-home check and
					// listener are polled.
					System.Threading.Thread.Sleep(slp_80);
				}				
			}
			{ //finally more local variables
				// Runs after either branch: resets the phone-home text, clears the reading-loop
				// flag, stops the main listener and clears the static started flag.
				string groupBoxPhHome = build_PendingAlarmMsg(_lastTimeACtrlPhonedHome, false);
				FormMain._this.groupBoxPhHome_Text(groupBoxPhHome);
				iniFileMX._phHomeReadingLoop = false;
				_listener.Stop();
				XRelay._IPv6MainStarted_ParserFunc = false;
				listenerEndPoint = null;
			}
		}

		/// <summary>
		/// True only when the client, stream, reader and writer all exist and the client reports
		/// Connected; TcpClient.Connected reflects the state at the last I/O operation, so a
		/// silently dropped peer can still show as connected.
		/// </summary>
		public static bool _AcmPluginIsConnected88() {
			bool ret = (_AcmPluginClient88 != null && _AcmPluginClient88.Connected
			        && _AcmPluginStream88 != null && _AcmPluginStreamReader88 != null && _AcmPluginStreamWriter88 != null);
			return ret;
		}

		/// <summary>
		/// The plugin connection is held in statics, so the main loop, handleReqsFromPlugin and the
		/// DISCONNECT89 countdown all share it; each accept replaces all five.
		/// </summary>
		private static TcpClient _AcmPluginClient88 = null;
		private static NetworkStream _AcmPluginStream88 = null;
		private static StreamReader _AcmPluginStreamReader88 = null;
		/// <summary>
		/// Reset to false on each accept and set true after the first ReadLine, so
		/// lineOrDataAvailable asks the reader for buffered lines only once it has read.
		/// </summary>
		private static bool _AcmPluginReaderHasRead88 = false;
		private static StreamWriter _AcmPluginStreamWriter88 = null;

		/// <summary>
		/// Set by the DISCONNECT89 handler when door polling was active; after the next outbound
		/// connect succeeds, and when no user fetch is in progress, it schedules a full door query
		/// 2 seconds later and clears itself.
		/// </summary>
		private static bool _doInitialGetDoors = false;
		/// <summary>
		/// Earliest time for the next outbound connect attempt; Connect89WithRetries receives it by
		/// ref and can move it.
		/// </summary>
		public static DateTime _whenToConnectToAcmListener89 = DateTime.Now;

		// DataAvailable sees only the socket, not lines the reader already took in; a reader that has not
		// read yet is not asked, as its Peek would wait for the socket.
		private static bool lineOrDataAvailable(NetworkStream stream, StreamReader reader, bool readerHasRead) {
			return stream.DataAvailable || (readerHasRead && reader.Peek() >= 0);
		}

		/// <summary>
		/// Called only after _AcmPluginIsConnected88 returned true, because the writer, reader and
		/// client are used here without null checks; once nulled, the connected check stays false
		/// until the next accept.
		/// </summary>
		void _AcmPluginDisconnect88() {
			//set them null to catch br exceptions
			_AcmPluginStreamWriter88.Close();
			_AcmPluginStreamReader88.Close();
			_AcmPluginClient88.Close();
			_AcmPluginStreamWriter88 = null;
			_AcmPluginStreamReader88 = null;
			_AcmPluginClient88 = null;
		}

		/// <summary>
		/// Limits the C88/C89 connection status updates to one per second.
		/// </summary>
		public static DateTime _showLoopingMsgAt = DateTime.Now;
		public static Thread _melravia_thread = null;
		public static bool _melravia_thread_ON = false;
		/// <summary>
		/// Connection accepted from the door-system listener, owned by this instance and replaced
		/// when a new client arrives.
		/// </summary>
		private TcpClient _AcMelraviaClient_forListnr = null;
		private NetworkStream _AcMelraviaStream_forListnr = null;
		private StreamReader _AcMelraviaStreamReader_forListnr = null;
		private StreamWriter _AcMelraviaStreamWriter_forListnr = null;
		/// <summary>
		/// While this time is in the future, plugin reads wait in 300 ms steps; a user fetch pushes
		/// it 120 seconds ahead and resets it to now when done.
		/// </summary>
		public static DateTime _gettingUsersFromMelravia = DateTime.Now;
		/// <summary>
		/// Each pass runs these steps in order: the connection diagnostic, servicing the door
		/// system when both links are up, the status lights, accepting a new plugin client,
		/// re-arming the prompt, reconnecting the outbound client, prompting the plugin, reading
		/// one plugin line, handling the override command, scheduled door queries and the test
		/// command. The loop ends when the form or server stops or an exception escapes, and the
		/// finally tears down both sides.
		/// </summary>
		public void listenerForAcmPlugin88_AND_Melravia(TcpListener listenForPlugin88, TcpListener listenForMELRAVIA) {
			_xRelay.UpdateStatLine(3, "TOP OF: listenerForAcmPlugin88_AND_Melravia()");
			// shortWaitMsec is a progress marker, not a wait: each step overwrites it with its own
			// number so the message box on exit shows the last step reached, and -1 marks an exit
			// through a catch.
			int shortWaitMsec = slp_1000;
			bool showConnectedMsg_plugin = false;
			int connectCountAcm = 0;
			int connectCountAcmShow = 0;
			DateTime lastSrcCheck = DateTime.Now.AddSeconds(-1);
			shortWaitMsec = 1002;
			_myTcpCli89 = new ACM.MyTcpClient(_xRelay);
			Program.EventLog_WriteEntry(2, "MX:listenAcm_AND_Ison", "After new MyTcpClient(_xRelay);");
			bool showConnectedMsg_MELRAVIA = false;
			int connectCount_MELRAVIA = 0;
			int connectCountShow_MELRAVIA = 0;			
			shortWaitMsec = 1004;
			try {
				_if88DisCon_on89TellPluginToConnect = 5;
				if (DateTime.Now >= _msg20161221) {
				    Program.EventLog_WriteEntry(4, "MX:listenAcm_AND_Ison", "Before while (_xRelay.serverIsLive() && _xRelay.formIsLive()) {}");
					_msg20161221 = DateTime.Now.AddMilliseconds(1000);
				}
				int quickLooper = 40;
				int quickLooper2 = 0;
				while (FormMain.formMain_serverIsLive() && FormMain.formMain_formIsLive()) {
				    
					shortWaitMsec = 1010;
					if (quickLooper > 0) {
						string a88isnotNull = _AcmPluginClient88 != null ? "1" : "0";
						string a88KehConnd = _AcmPluginClient88 == null ? "?" : (_AcmPluginClient88.Connected ? "1" : "0");
						string s88notNull = _AcmPluginStream88 != null ? "1" : "0";
						string r88notNull = _AcmPluginStreamReader88 != null ? "1" : "0";
						string w88notNull = _AcmPluginStreamWriter88 != null ? "1" : "0";
						// The flags are, in order: client not null, client Connected ("?" when the
						// client is null), stream, reader, writer; a fully missing client reads
						// "0?000".
						string combinedStatus = a88isnotNull + a88KehConnd + s88notNull + r88notNull + w88notNull;
						if (combinedStatus.Equals("11111")) {
							_xRelay.UpdateStatLine(3, "IsConnected To Plugin-Listener: [" + combinedStatus + "]");
							quickLooper = 0;
						} else { 
						    // Logs on the 1st and 2nd failed check and then on every 7th (8th,
						    // 15th, 22nd ...) so a long outage does not flood the status.
						    if(++quickLooper2 <= 2 || quickLooper2 % 7 == 1) {
						        _xRelay.UpdateStatLine(3, "NotConnected To Plugin-Listener: [" + combinedStatus + "]"); 
						    }
						    quickLooper--;
						    System.Threading.Thread.Sleep(slp_300);						
						}
						
					}
					// The door-system side is serviced only while both the plugin link and the
					// outbound link are up.
					if (_AcmPluginIsConnected88() && _myTcpCli89.isConnected()) {
						listenerForAC_MELRAVIA(listenForMELRAVIA, ref showConnectedMsg_MELRAVIA, ref connectCount_MELRAVIA, ref connectCountShow_MELRAVIA, ref lastSrcCheck);
					}				
                    if (_xRelay.thread_getInt(INT_ConnectStatus) == 1 && _showLoopingMsgAt < DateTime.Now) {
                        shortWaitMsec = 1030;
                        if (_AcmPluginIsConnected88()) {
                    		_xRelay.UpdateStatus(900, "C88_ON");
                        } else {
                    		_xRelay.UpdateStatus(900, "C88_OFF");
                        }
                        if (_myTcpCli89.isConnected()) {
                    		_xRelay.UpdateStatus(900, "C89_ON");
                        } else {
                    		_xRelay.UpdateStatus(900, "C89_OFF");
                        }
                        _showLoopingMsgAt = DateTime.Now.AddSeconds(1);
                        shortWaitMsec = 1040;
                    }

					// If the throttle time sits more than 2 seconds ahead, it is pulled back to 1
					// second ahead so the status lights resume soon.
					if (_showLoopingMsgAt > DateTime.Now.AddSeconds(2)) {
					    _showLoopingMsgAt = DateTime.Now.AddSeconds(1);
					}
					// A new plugin client replaces the current one. The counter is decremented
					// before the old one is dropped and incremented after the accept, so a
					// replacement keeps the count, and setting the show-count equal re-enables the
					// single "not connected" message.
					if (listenForPlugin88.Pending()) {
						shortWaitMsec = 1060;
						_xRelay.UpdateStatLine(3, "MX:listenAcm_AND_Ison: listenForPlugin88.Pending() == Yes");
						if (_AcmPluginIsConnected88()) {
							 connectCountAcm--;
							_AcmPluginDisconnect88();
						}

						// Pending was true, so AcceptTcpClient returns without blocking.
						_AcmPluginClient88 = listenForPlugin88.AcceptTcpClient();
						_AcmPluginStream88 = _AcmPluginClient88.GetStream();
						_AcmPluginStreamReader88 = new StreamReader(_AcmPluginStream88, EncodingUtil._reader_streamEncoding);
						_AcmPluginReaderHasRead88 = false;
						_AcmPluginStreamWriter88 = new StreamWriter(_AcmPluginStream88, EncodingUtil._writer_streamEncoding);
						connectCountAcmShow = connectCountAcm = connectCountAcm + 1;
						_xRelay.UpdateStatLine(3, "Socket(" + _AcmPluginClient88.Client.Handle.ToString() + "): Tcp"
						                       + _xRelay.thread_getStr(STR_portA2MX) + " has just Connected! ("
						                       + connectCountAcm.ToString() + ")");
						showConnectedMsg_plugin = true;
					}
					shortWaitMsec = 1070;

					// After the 55-second window, a still-missing plugin re-arms the prompt
					// counter to 5 and the diagnostic to 40 passes.
					if (!_AcmPluginIsConnected88() && _whenToConnectToAcmSrv88IfNeeded < DateTime.Now) {
						_if88DisCon_on89TellPluginToConnect = 5;
						quickLooper = 40;
						_whenToConnectToAcmSrv88IfNeeded = DateTime.Now.AddSeconds(55);
					}
					
					// With no plugin and the prompt counter used up, the pass logs once per
					// disconnection (the show-count moves past the count), pauses 300 ms and skips
					// every later step, including the outbound reconnect.
					if (!_AcmPluginIsConnected88() && _if88DisCon_on89TellPluginToConnect < 1) {
						shortWaitMsec = 1080;
						if (connectCountAcm == connectCountAcmShow) {
							_xRelay.UpdateStatLine(4, "AcmPlugin" + _xRelay.thread_getStr(STR_portA2MX) + ": Tcp_[NOT]_isConnected()");
							connectCountAcmShow = connectCountAcmShow + 1;
						}
						System.Threading.Thread.Sleep(slp_300);
						continue;
					} else {
						// Outbound reconnect: when ThinksWhereConnected reports true, the next
						// attempt is pushed 60 seconds out; once the time is due, the client is
						// disconnected and reconnected with the plugin socket if one is connected.
						// The retry count is 3, or 2 while the prompt counter is positive. A
						// result of 2 is logged as success and may schedule the initial door
						// query; a result of 0 zeroes the prompt counter.
						if (!_myTcpCli89.isConnected()) {
						    if(_viewMsg2015_10_6.Ticks < DateTime.Now.Ticks){
						        Program.EventLog_WriteEntry(3, "MX:listenAcm_AND_Ison", "Inside else if (!_myTcpCli89.isConnected()) {}");
						        _viewMsg2015_10_6 = DateTime.Now.AddSeconds(50);
						    }
						    if(ACM.MyTcpClient.ThinksWhereConnected(_whenToConnectToAcmListener89)){
				                _whenToConnectToAcmListener89 = DateTime.Now.AddSeconds(60);
						    }
				            if (_whenToConnectToAcmListener89 <= DateTime.Now) {
				                if(ACM.MyTcpClient.ThinksWhereConnected(_whenToConnectToAcmListener89)){
						            _xRelay.UpdateStatLine(1, "*** Attempting unexpected necessary ConnectToAcmListener.");
				                }

								shortWaitMsec = 1090;
								Socket _AcmPluginClient88Socket = null;
								if (_AcmPluginIsConnected88()) {
									_AcmPluginClient88Socket = _AcmPluginClient88.Client;
								}
								int connectToAcmRetries = 3;
								if (_if88DisCon_on89TellPluginToConnect > 0) {
									 connectToAcmRetries--;
								}
								_myTcpCli89.Disconnect();
								int result = _myTcpCli89.Connect89WithRetries(_AcmPluginClient88Socket, connectToAcmRetries, ref _whenToConnectToAcmListener89);
								if (result == 2) {
									if (_doInitialGetDoors) {
										if (_gettingUsersFromMelravia < DateTime.Now) {
	                                        _waitB4QuerydoorRdrId = null;
	                                        _waitB4QueryPhysStates = DateTime.Now.AddSeconds(2);
	                                        _waitB4Q_isPollReq = false;
	                                        _doInitialGetDoors = false;
										}
									}
									_xRelay.UpdateStatus(2, "ConnectToACM[Successful]" + System.Environment.NewLine);
									_xRelay.UpdateStatus(3, "ConnectToACM."+_xRelay.thread_getStr(STR_portMX2A) + "[Successful]" + System.Environment.NewLine);
									shortWaitMsec = 1100;
								} else if (result == 0) {
									shortWaitMsec = 1110;
									_if88DisCon_on89TellPluginToConnect = 0;
								}
								shortWaitMsec = 1120;
							}
							shortWaitMsec = 1130;
						}
					}
					// The prompt runs on its own thread with a wait of 0 seconds, so this loop
					// does not block on the send; the counter is zeroed while the outbound link
					// stays up, so the prompt goes out once per arming.
					if (_myTcpCli89.isConnected() && _if88DisCon_on89TellPluginToConnect > 0) {
						shortWaitMsec = 1140;
						System.Threading.Thread newThreadToPrompt_If88Connect = new System.Threading.Thread(new ParameterizedThreadStart(sendAcmOn89_CONNECT_L));
						newThreadToPrompt_If88Connect.Start(0);
						if (_myTcpCli89.isConnected()) {
							_if88DisCon_on89TellPluginToConnect = 0;
						} else {
							_if88DisCon_on89TellPluginToConnect--;
						}
					}
					shortWaitMsec = 1150;
					if (_AcmPluginIsConnected88()) {
						shortWaitMsec = 1160;
						if (showConnectedMsg_plugin) {
							_xRelay.UpdateStatLine(5, "MyTcpListener: Tcp is Connected! (" + connectCountAcm.ToString() + ")");
							showConnectedMsg_plugin = false;
						}

						// One plugin line is handled per pass, but only after any user fetch has
						// finished; with nothing to read the pass pauses 250 ms.
						if (lineOrDataAvailable(_AcmPluginStream88, _AcmPluginStreamReader88, _AcmPluginReaderHasRead88)) {
							shortWaitMsec = 1170;
							while (_gettingUsersFromMelravia > DateTime.Now) {
								System.Threading.Thread.Sleep(slp_300);
							}
							_xRelay.UpdateStatLine(4, "MyTcpListener: (_AcmPluginStream88.DataAvailable)");
							handleReqsFromPlugin(2, null, "Acm" + _xRelay.thread_getStr(STR_portA2MX));
						} else {
							System.Threading.Thread.Sleep(slp_250);
						}

						// The override string is tested by substring in this order, so a value
						// that contains "SET_SLEEPMSEC" and also "reqDoors" runs only the first
						// branch it matches.
						string xpMsg = _xRelay.thread_getStr(STR_OVERRIDE_READ88);
						if (xpMsg != null) {
							shortWaitMsec = 1180;
							if (xpMsg.Contains("SET_SLEEPMSEC")) {
								// The setting travels as a one-tag message, "<message" + tilde +
								// value + ">".
								string tildeMsg = "<message" + FOR_ACM._TILDE_STR + iniFileMX._pluginSleep.ToString() + ">";
								_xRelay.UpdateStatLine(3, "Sent to pluging: Sleep for " + iniFileMX._pluginSleep.ToString() + " after creating an event.");
								_myTcpCli89.sendAcmOn89("SET_SLEEPMSEC", tildeMsg, 4);
								_gettingUsersFromMelravia = DateTime.Now;
							} else if (xpMsg.Contains("SET_CONNECTMODE")) {
								string tildeMsg = "<message" + FOR_ACM._TILDE_STR + iniFileMX._pluginConnectMode.ToString() + ">";
								_xRelay.UpdateStatLine(3, "Sent to pluging: Use '" + (FOR_ACM.isNew_PLUGINCONNECTMODE(iniFileMX._pluginConnectMode) ? "NEW" : "ORIGINAL") + "' ConnectMode.");
								_myTcpCli89.sendAcmOn89("SET_CONNECTMODE", tildeMsg, 4);
								_gettingUsersFromMelravia = DateTime.Now;
							} else if (xpMsg.Contains("reqUsers")) {
								if (iniFileMX._ignoreReqUsers) {
									_xRelay.UpdateStatLine(3, "Ignoring reqUsers: ACM will process each users lookup individually when needed.");
								} else {
									// A user fetch blocks plugin reads for up to 120 seconds, asks
									// the other side on the outbound link with MXREQ_USERS, then
									// runs the worker in mode 1 so the batches go out on the
									// outbound writer; the time is reset to now afterwards.
									_xRelay.thread_getInt(INT_ABORTUSERSBTN_ENABLE);
									_gettingUsersFromMelravia = DateTime.Now.AddSeconds(120);
									_myTcpCli89.sendAcmOn89("MXREQ_USERS", "", 4);
									handleReqsFromPlugin(1, xpMsg, "Button");
									_gettingUsersFromMelravia = DateTime.Now;
								}
							} else if (xpMsg.Contains("reqDoors")) {
							    //caution: waitB4QueryAtDateTime_pollRequest causes listen88 to run once a second or so
								_waitB4QueryPhysStates = DateTime.Now; //force imidiate query
								_waitB4Q_isPollReq = false;
								_waitB4QuerydoorRdrId = null;
							} else if (xpMsg.Contains("TellPluginToggleTest1")) {
								string strForTestString = _myTcpCli89.sendAcmOn89("TellPluginToggleTest1", "", 4, true);
								_xRelay.UpdateStatus(901,strForTestString);
							}

						}

						shortWaitMsec = 1190;						
						// Single-door re-query: when due, the timer is parked a year ahead, the
						// door is fetched, the cache is updated with valid states only, and a
						// reqDoor1 record is sent. If the lock state differs from the series'
						// starting state, the repeat count is zeroed; otherwise a repeat is
						// scheduled _waitB4QuerySeconds later (2.25 gives 2250 ms) while repeats
						// remain, and the reader id is cleared when none remain. Example: 3
						// repeats with an unchanged state give up to three more queries 2.25
						// seconds apart.
						if (_waitB4QueryPhysState <= DateTime.Now && _waitB4QuerydoorRdrId != null) {
							shortWaitMsec = 1200;
							_waitB4QueryPhysState = DateTime.Now.AddDays(365);
							ACM.doorSrc door = _isac.ACGetDoor(_waitB4QuerydoorRdrId, true);
							_doorCacheUpdateOrInsertFromDoorSrc(door, true);
							xpMsg = ("<xPro.start.reqDoor1>" + buildDoorTag(door) + "<xPro.stop>|");
							_myTcpCli89._streamWriter.WriteLine(xpMsg); // String to send to melravia
							_myTcpCli89._streamWriter.Flush();
							bool isLocked = door.doorMode.StartsWith("LOCK", StringComparison.Ordinal);
							if (_waitB4QueryStartLocked != isLocked) {
								_waitB4QuerysMore = 0;
							} else {
								if (_waitB4QuerysMore > 0) {
									_waitB4QueryPhysState = DateTime.Now.AddMilliseconds((long)(_waitB4QuerySeconds * 1000d));
									_waitB4QuerysMore--;
								} else {
									_waitB4QuerydoorRdrId = null;
								}								
							}
						} else if (_waitB4QueryPhysStates <= DateTime.Now && (!_waitB4Q_isPollReq || _waitB4Q_pollingIsOn())) {
							shortWaitMsec = 1210;
							_waitB4QueryPhysStates = DateTime.Now.AddSeconds(FormMain._UpdtDoorsFreqSeconds);
							shortWaitMsec = 12102;
							_waitB4Q_isPollReq = true;
							List<ACM.doorSrc> doors = _isac.ACGetDoors(true);
							_doorCacheFromDoorSrcList(true, doors);
							shortWaitMsec = 12104;
							xpMsg = "<xPro.start.reqDoors>" + buildDoorTags(doors) + "<xPro.stop>|";
							_waitB4QuerydoorRdrId = null;
							shortWaitMsec = 12106;
							_myTcpCli89._streamWriter.WriteLine(xpMsg); // String to send to melravia
							shortWaitMsec = 12108;
							_myTcpCli89._streamWriter.Flush();
							shortWaitMsec = 12109;
						}
						// A test command from the relay, if any, is forwarded unchanged to the
						// door system.
						string sendCommand = _xRelay.thread_getStr(STR_TESTCMD2MELRAVIA);
						shortWaitMsec = 1220;
						if (sendCommand != null) {
							shortWaitMsec = 1230;
							_isac.ACSendCommand(sendCommand, false);
						}
						shortWaitMsec = 1240;
					}
				} //while
			} catch (SocketException e) {
				// Each catch shows the last marker and sets it to -1, so the finally does not show
				// a second box.
				MessageBoxCP.Show("listenerForAcmPlugin88_AND_Melravia() ending line_at = " + shortWaitMsec.ToString(),"Debug Data: " + e.Message);
				shortWaitMsec = -1;
				_xRelay.UpdateStatLine(2, "AcmPlugin Listener SocketException1: " + e.Message);
			} catch (Exception e) {
				MessageBoxCP.Show("listenerForAcmPlugin88_AND_Melravia() ending line_at = " + shortWaitMsec.ToString(),"Debug Data: " + e.Message);
				shortWaitMsec = -1;
				_xRelay.UpdateStatLine(2, "AcmPlugin Listener Exception1: " + e.Message);
			} finally {
				// On a normal loop exit the marker is still positive and a box shows it. The
				// service is then told to stop, both links are dropped, the status lights are
				// refreshed and the door-system objects and listener are closed; _listener itself
				// is stopped by IPv6Main's cleanup block after this returns.
				if (shortWaitMsec > -1) {
					MessageBoxCP.Show("listenerForAcmPlugin88_AND_Melravia() ending line_at = " + shortWaitMsec.ToString(),"Ask Development Team to Remove this Message");
				}
				_xRelay.UpdateStatLine(3, "Exiting: listenerForAcmPlugin88_AND_Melravia()");
				_xRelay.thread_getInt(INT_WCF_SRVC_STOP); //tell service to stop

				if (_AcmPluginIsConnected88()) {
					_AcmPluginDisconnect88();
				}
				if (_myTcpCli89.isConnected()) {
					_myTcpCli89.Disconnect();
				}
				if (_AcmPluginIsConnected88()) {
            		_xRelay.UpdateStatus(900, "C88_ON");
				} else {
            		_xRelay.UpdateStatus(900, "C88_OFF");
				}
				if (_myTcpCli89.isConnected()) {
            		_xRelay.UpdateStatus(900, "C89_ON");
				} else {
            		_xRelay.UpdateStatus(900, "C89_OFF");
				}
				if (_AcMelraviaStreamReader_forListnr != null) {
					_AcMelraviaStreamReader_forListnr.Close();
					_AcMelraviaStreamReader_forListnr = null;
				}
				if (_AcMelraviaStreamWriter_forListnr != null) {
					_AcMelraviaStreamWriter_forListnr.Close();
					_AcMelraviaStreamWriter_forListnr = null;
				}
				if (_AcMelraviaStream_forListnr != null) {
					_AcMelraviaStream_forListnr.Close();
					_AcMelraviaStream_forListnr = null;
				}
				if (_AcMelraviaClient_forListnr != null) {
					_AcMelraviaClient_forListnr.Close();
					_AcMelraviaClient_forListnr = null;
				}
				if (listenForMELRAVIA != null) {
					listenForMELRAVIA.Stop();
				}
			}
		}
 
		/// <summary>
		/// Runs on its own thread. It waits the given seconds in 200 ms steps unless the
		/// application is closing, sends CONNECT_A2MX on the outbound client even when closing, and
		/// then pushes the plugin sleep and connect-mode settings through the form.
		/// </summary>
		private void sendAcmOn89_CONNECT_L(object secondsToWaitObj) {
			// The argument must be a boxed int; the caller passes 0.
			int secondsToWait = (int)secondsToWaitObj;
			_xRelay.UpdateStatLine(3, "Wait " + secondsToWait.ToString() + " seconds to: sendAcmOn"+_myTcpCli89._connectedOnPort.ToString()+"(CONNECT_A2MX)");
			DateTime finishUpEventsRestAppC = DateTime.Now.AddSeconds(secondsToWait);
			while (DateTime.Now < finishUpEventsRestAppC && !Program._ApplicationClosing) {
				System.Threading.Thread.Sleep(slp_200);
			}
			if (Program._ApplicationClosing) {
				_xRelay.UpdateStatLine(1,"Application Closing");
			} else {
				_xRelay.UpdateStatLine(3, "Ready to: sendAcmOn"+_myTcpCli89._connectedOnPort.ToString()+"(CONNECT_A2MX)");
			}
			_myTcpCli89.sendAcmOn89("CONNECT_A2MX", "", 4);
			//after connecting plugin messages should always get thru.
			FormMain._this.set_pluginMillisecondsSleep(iniFileMX._pluginSleep);
			FormMain._this.set_pluginConnectMode(iniFileMX._pluginConnectMode);
		}

		/// <summary>
		/// Like _AcmPluginDisconnect88, it is called only after _AcMelraviaIsConnected_forListnr
		/// returned true, because the fields are used without null checks.
		/// </summary>
		void _AcMelraviaDisconnect_forListnr() {
			//set them null to catch br exceptions
			_AcMelraviaStreamWriter_forListnr.Close();
			_AcMelraviaStreamReader_forListnr.Close();
			_AcMelraviaClient_forListnr.Close();
			_AcMelraviaStreamWriter_forListnr = null;
			_AcMelraviaStreamReader_forListnr = null;
			_AcMelraviaClient_forListnr = null;
		}

		/// <summary>
		/// True only when all four door-system objects exist and the client reports Connected as of
		/// its last I/O.
		/// </summary>
		bool _AcMelraviaIsConnected_forListnr() {
			return (_AcMelraviaClient_forListnr != null && _AcMelraviaClient_forListnr.Connected && _AcMelraviaStream_forListnr != null
					&& _AcMelraviaStreamReader_forListnr != null && _AcMelraviaStreamWriter_forListnr != null);
		} 
		/// <summary>
		/// One service step per call from the ACM loop, so the ref arguments carry the caller's
		/// counters and throttle between calls. It accepts a replacement client if one is waiting,
		/// logs once and pauses 400 ms when there is no client, and otherwise handles one request
		/// from the socket or the queue. Exceptions are logged here and not rethrown, so the main
		/// loop keeps running.
		/// </summary>
		public void listenerForAC_MELRAVIA(TcpListener listenForAC_MELRAVIA, ref bool showConnectedMsg, ref int connectCount,
                                         ref int connectCountShow, ref DateTime showLoopingMsgAt) {
			try {
				if (!_xRelay.serverIsLive() || !_xRelay.formIsLive()) {
					return;
				}
				if (ACM.MyTcpClient._DBUGMSG2016SEP30) {
					_xRelay.UpdateStatLine(1, "[DBMSEP30].TOP.OF: listenerForAC_MELRAVIA( ...)");
				}
			// The CAL/CAR lights are posted at most once per second, using the caller's throttle
			// time.
			if (_xRelay.thread_getInt(INT_ConnectStatus) == 1 && showLoopingMsgAt < DateTime.Now) {
                if (_AcMelraviaIsConnected_forListnr()) {
            		_xRelay.UpdateStatus(900, "CAL_ON");
                } else {
            		_xRelay.UpdateStatus(900, "CAL_OFF");
                }
                if (_isac._tcpMelraviaCli.isConnected()) {
            		_xRelay.UpdateStatus(900, "CAR_ON");
                } else {
            		_xRelay.UpdateStatus(900, "CAR_OFF");
                }
                showLoopingMsgAt = DateTime.Now.AddSeconds(1);
            }

				// A new door-system client replaces the current one; the counter is decremented
				// first and incremented after, the same pattern as the plugin side.
				if (listenForAC_MELRAVIA.Pending()) {
					if (_AcMelraviaIsConnected_forListnr()) {
						connectCount--;
						_AcMelraviaDisconnect_forListnr();
					}
					_AcMelraviaClient_forListnr = listenForAC_MELRAVIA.AcceptTcpClient();
					_AcMelraviaStream_forListnr = _AcMelraviaClient_forListnr.GetStream();
					_AcMelraviaStreamReader_forListnr = new StreamReader(_AcMelraviaStream_forListnr, EncodingUtil._reader_streamEncoding);
					_AcMelraviaStreamWriter_forListnr = new StreamWriter(_AcMelraviaStream_forListnr, EncodingUtil._writer_streamEncoding);
					connectCountShow = connectCount = connectCount + 1;
					showConnectedMsg = true;
				}
				if (!_AcMelraviaIsConnected_forListnr()) {
					if (connectCount == connectCountShow) {
						_xRelay.UpdateStatLine(3, "Melravia Listener: Tcp_[NOT]_isConnected()");
						connectCountShow = connectCountShow + 1;
					}
					System.Threading.Thread.Sleep(slp_400);
					return;
				}
				if (showConnectedMsg) {
					_xRelay.UpdateStatLine(5, "MyTcpListener: Tcp is Connected! (" + connectCount.ToString() + ")");
					showConnectedMsg = false;
				}

				string msgToMilest = "";
				// Queued requests from an earlier batch count as work even when the socket has
				// nothing new.
				if (_AcMelraviaStream_forListnr.DataAvailable || _AcMelraviaStream_forListnr_DataOnQue()) {
					rcvReqFromMelraviaAndReply_forListnr(ref msgToMilest);
				}
				if (ACM.MyTcpClient._DBUGMSG2016SEP30) {
					_xRelay.UpdateStatLine(1, "[DBMSEP30].AFTER: if (_AcMelraviaStream_forListnr.DataAvailable ...)");
				}
			} catch (SocketException e) {
				_xRelay.UpdateStatLine(2, "Melravia Listener SocketException1: " + e.Message);
			} catch (Exception e) {
				_xRelay.UpdateStatLine(2, "Melravia Listener Exception1: " + e.Message);
			}
		}
		/// <summary>
		/// Progress marker included in the exception text so a failure can be placed within
		/// handleReqsFromPlugin or the worker.
		/// </summary>
		private static string _hrfpAt = "0000";
		/// <summary>
		/// Mode 2 reads one line from the plugin connection and answers on the plugin writer; mode
		/// 1 handles a message already held and answers on the outbound client's writer. Any
		/// exception closes and nulls the plugin objects, which makes the connected check false
		/// until a new accept. The result is false on every path.
		/// </summary>
		public bool handleReqsFromPlugin(int mode, string messageAlreadyHave, string receivedFromWho) {
			string serverMessage = null;
			bool successval = false;
			if (!_AcmPluginIsConnected88() && mode == 2) {
				return false;
			}
			try {
				_hrfpAt = "1000";
				if (mode == 2) {
					_hrfpAt = "1636";
					if (lineOrDataAvailable(_AcmPluginStream88, _AcmPluginStreamReader88, _AcmPluginReaderHasRead88)) {
						_hrfpAt = "1639";
						// ReadLine blocks until a whole line arrives and returns null at end of
						// stream; null and empty lines are not passed on.
						serverMessage = _AcmPluginStreamReader88.ReadLine();
						_AcmPluginReaderHasRead88 = true;
						// A second wait, after the read, holds the line until any user fetch
						// started meanwhile has finished.
						while (_gettingUsersFromMelravia > DateTime.Now) {
							System.Threading.Thread.Sleep(slp_300);
						}

						if (serverMessage != null && serverMessage.Length > 0) {
							_hrfpAt = "1646";
							handleReqsFromPluginWorker(serverMessage, 
							                           _AcmPluginStreamWriter88, _AcmPluginClient88, 
							                           receivedFromWho);
						}
					}
				} else if (messageAlreadyHave.Length > 0 && mode == 1) {
					_hrfpAt = "1656";
					handleReqsFromPluginWorker(messageAlreadyHave, 
					                           _myTcpCli89._streamWriter, _myTcpCli89._client, 
					                           receivedFromWho);
				}
			} catch (Exception ex) {
				_xRelay.UpdateStatLine(2, "_AcmPluginStreamWriter"+_xRelay.thread_getStr(STR_portA2MX)+" Exception("+_hrfpAt+"): " + ex.Message);
				_xRelay.UpdateStatLine(3, "_AcmPluginStreamWriter"+_xRelay.thread_getStr(STR_portA2MX)+" Exception("+_hrfpAt+"): " + ex.Message);
				if (_AcmPluginStreamWriter88 != null) {
					_AcmPluginStreamWriter88.Close();
				}
				if (_AcmPluginStreamReader88 != null) {
					_AcmPluginStreamReader88.Close();
				}
				if (_AcmPluginClient88 != null) {
					_AcmPluginClient88.Close();
				}
				_AcmPluginStreamWriter88 = null;
				_AcmPluginStreamReader88 = null;
				_AcmPluginClient88 = null;
			}
			return successval;
		}

		/// <summary>
		/// Two queue forms. While _melravia_reqAy is null, requests sit in _melravia_reqList and
		/// _melravia_reqNextIdx is the next one to hand out (-1 means none). Otherwise
		/// _melravia_reqAy is a ring where AvailableIdx is the next slot to write and ReadyIdx the
		/// next to read, and equal indexes mean empty.
		/// </summary>
		public static List<string> _melravia_reqList = new List<string>();
		public static int _melravia_reqNextIdx = -1;
		public static string [] _melravia_reqAy = null;
		public static int _melravia_reqAyAvailableIdx = -1;
		public static int _melravia_reqAyReadyIdx = -1;
		/// <summary>
		/// List form: returns the entry at the index and then advances it, with no bounds check, so
		/// callers test _AcMelraviaStream_forListnr_DataOnQue first. Ring form: returns the ready
		/// slot, blanks it and advances with wrap, so with length 4 and ready index 3 it returns
		/// slot 3 and the index becomes 0; an empty ring gives "".
		/// </summary>
		public static string _melravia_reqGetNextAndIncr() {
			if (_melravia_reqAy == null) {
				return _melravia_reqList[_melravia_reqNextIdx++];
			}
			if (_melravia_reqAyAvailableIdx != _melravia_reqAyReadyIdx) {
				string ret = _melravia_reqAy[_melravia_reqAyReadyIdx];
				_melravia_reqAy[_melravia_reqAyReadyIdx] = "";
				if (_melravia_reqAyReadyIdx < _melravia_reqAy.Length - 1) {
					_melravia_reqAyReadyIdx++;
				} else {
					_melravia_reqAyReadyIdx = 0;
				}
				return ret;
			}
			return "";
		}
		private static long _melravia_reqAyIsFullCountTotal = 0;
		private static int _melravia_reqAyIsFullCount = 0;
		/// <summary>
		/// Full when the write index is just behind the read index, including the wrap case where
		/// the writer is at the last slot and the reader at 0, so a ring of length N holds at most
		/// N-1 entries. Example: length 4, ready 0, available 3 is full with 3 entries. dropCount
		/// counts consecutive full checks and resets to 0 on the first check that finds room.
		/// </summary>
		public static bool _melravia_reqAyIsFull(out int dropCount) {

			if ((_melravia_reqAyAvailableIdx == (_melravia_reqAyReadyIdx - 1)) || 
				(((_melravia_reqAyAvailableIdx + 1) >= _melravia_reqAy.Length) && (_melravia_reqAyReadyIdx == 0))) {
				dropCount = _melravia_reqAyIsFullCount = _melravia_reqAyIsFullCount + 1;
				_melravia_reqAyIsFullCountTotal++;
				return true;
			}
			dropCount = _melravia_reqAyIsFullCount = 0;
			return false;
		}
		/// <summary>
		/// The list form always appends. The ring form drops the request when full and logs only on
		/// drops 1, 11, 21 ... of a run.
		/// </summary>
		public void _melravia_reqAdd(string requestString) {
			if (_melravia_reqAy == null) {
				_melravia_reqList.Add(requestString);
				return;
			}
			int dropCount = 0;
			if (_melravia_reqAyIsFull(out dropCount)) {
				if (dropCount % INT_TXTBXLISTPORTDSys == 1) {
					_xRelay.UpdateStatLine(1,"MultiReqQue is FULL. DropCount(recent:"+dropCount.ToString()+", total:"+_melravia_reqAyIsFullCountTotal.ToString()+")");
				}
				return; //drop it / can't add, no room.
			} else {
				_melravia_reqAy[_melravia_reqAyAvailableIdx] = requestString;
				if (_melravia_reqAyAvailableIdx < _melravia_reqAy.Length - 1) {
					_melravia_reqAyAvailableIdx++;
				} else {
					_melravia_reqAyAvailableIdx = 0;
				}
			}
		}

		/// <summary>
		/// The list form returns the full Count, including entries already handed out. The ring
		/// form returns available minus ready when available is ahead, and otherwise (Length - 1) -
		/// ready + (available + 1). Example: length 8, ready 6, available 2 gives 1 + 3 = 4, for
		/// slots 6, 7, 0 and 1.
		/// </summary>
		public static int _melravia_reqCount {
			get {
				if (_melravia_reqAy == null) {
					return _melravia_reqList.Count;
				}
				if (_melravia_reqAyAvailableIdx == _melravia_reqAyReadyIdx) {
					return 0;
				}
				if (_melravia_reqAyAvailableIdx > _melravia_reqAyReadyIdx) {
					return (_melravia_reqAyAvailableIdx) - _melravia_reqAyReadyIdx;
				}
				if (_melravia_reqAyAvailableIdx < _melravia_reqAy.Length && _melravia_reqAyReadyIdx < _melravia_reqAy.Length) {
					return (_melravia_reqAy.Length - 1) - _melravia_reqAyReadyIdx + ((_melravia_reqAyAvailableIdx + 1));
				}
				return 0;
			}
		}
		/// <summary>
		/// For the list form, work is pending while the next index lies inside the list; for the
		/// ring form, while the count is above zero.
		/// </summary>
		private bool _AcMelraviaStream_forListnr_DataOnQue() {
			if (_melravia_reqAy == null) {
				return (_melravia_reqNextIdx >= 0 && _melravia_reqNextIdx < _melravia_reqCount);
			}
			return ( _melravia_reqCount > 0);
		}
        /// <summary>
        /// Last time the access-control side was heard from. It is set at start, on each new parser
        /// connection, on LCM, PREPOS or SYSTEM_ messages, and when a timeout alarm is raised.
        /// </summary>
        public static DateTime _lastTimeACtrlPhonedHome = DateTime.Now;

		/// <summary>
		/// Socket data takes precedence over queued entries. A socket read that holds a batch is
		/// split into the queue and only its first request is handled now; later calls take the
		/// rest from the queue. typeReceived is set to null, and the result is false on every path.
		/// </summary>
		public bool rcvReqFromMelraviaAndReply_forListnr(ref string typeReceived) {
			typeReceived = null;
			string serverMessage = null;
			bool successval = false;
			// When the door-system connection is gone, the method goes on only while the list-form
			// index still points inside the list.
			if (!_AcMelraviaIsConnected_forListnr()) {
				if (_melravia_reqNextIdx < 0 || _melravia_reqNextIdx >= _melravia_reqCount) {
					return false;
				}
			}
			string atTmp = "010.DatOnQ:" + (_AcMelraviaStream_forListnr != null ? "ok" : "null");
			try {
				if (_AcMelraviaStream_forListnr == null) {
					_xRelay.UpdateStatLine(1, "rcvReqFromMelraviaAndReply_forListnr() OBJ REF IS NULL: (_AcMelraviaStream_forListnr == null)");
				} else {
					if (_AcMelraviaStream_forListnr.DataAvailable) {
						atTmp = "020.read1";
						int cbufLen = 0;
						serverMessage = ACM.MyTcpClient.readByteByByte( _AcMelraviaStream_forListnr, _AcMelraviaStreamReader_forListnr,
						                                               20000, 
						                                               2000,
							                                           ref cbufLen);
						atTmp = "021.read2:" + (serverMessage != null ? "ok" : "null");
						_xRelay.UpdateStatSplit(3,"Received from MELRAVIA", serverMessage, '|');
						// A difference between the reader's count and the string length is only
						// logged.
						if (cbufLen != serverMessage.Length) {
							_xRelay.UpdateStatLine(3,"FROM MELRAVIA: cbufLen(" + cbufLen.ToString() + ") != clientMessage.Len(" + serverMessage.Length.ToString() + ")");
						}
						atTmp = "022.ifMReq";
						serverMessage = ifMultipleReqQueThen(serverMessage);
					} else if (_AcMelraviaStream_forListnr_DataOnQue()) {
						atTmp = "020.reqL";
						serverMessage = _melravia_reqGetNextAndIncr();
					}
					atTmp = "030.if";
					if (serverMessage != null && serverMessage.Length > 0) {
						// Set true just above, so every non-empty message reaches
						// handleReqsFromMelravia.
						bool clientMessagelEntryBlockedFromDMP = true;
						atTmp = "031.if";
						// Test switch: 1 and 2 rewrite UNLOCKED events into other event names
						// here, and 3 makes handleReqsFromMelravia skip its admit handling.
						if (_Test_ForcedOpen == 1 && serverMessage.Contains("UNLOCKED")) {
							atTmp = "032.Replace";
							serverMessage = serverMessage.Replace("UNLOCKED", "UNAUTHORIZED OPEN");
							_xRelay.UpdateStatLine(3, ">>>> TESTING >>>>: clientMessage.Replace(\"UNLOCKED\", \"UNAUTHORIZED OPEN\");");
						} else if (_Test_ForcedOpen == 2 && serverMessage.Contains("UNLOCKED")) {
							atTmp = "033.Replace";
							serverMessage = serverMessage.Replace("UNLOCKED", "EXTENDED OPEN");
							_xRelay.UpdateStatLine(3, ">>>> TESTING >>>>: clientMessage.Replace(\"UNLOCKED\", \"EXTENDED OPEN\");");
						}

						atTmp = "034.if";
						if (clientMessagelEntryBlockedFromDMP) {
							atTmp = "035.handl";
                        handleReqsFromMelravia(serverMessage);
						}
					}
					if (ACM.MyTcpClient._DBUGMSG2016SEP30) {
						_xRelay.UpdateStatLine(1, "[DBMSEP30].AFTER: if (clientMessage != null && clientMessage.Length > 0)");
					}
                atTmp = "040.endif";
				}
			} catch (Exception ex) {
				_xRelay.UpdateStatLine(3, "MELRAVIA Listener(At:"+atTmp+") Exception: " + ex.Message);
			}
			return successval;
		}
        /// <summary>
        /// Stores the time in the ref target and refreshes the group box with the next deadline
        /// computed from it.
        /// </summary>
        public static void PhoneHomeAcknowledgement(ref DateTime lastTimeACtrlPhonedHome, DateTime gotPhoneHomeAt) {
            lastTimeACtrlPhonedHome = gotPhoneHomeAt;
            string groupBoxPhHome = build_PendingAlarmMsg(lastTimeACtrlPhonedHome, true);
            FormMain._this.groupBoxPhHome_Text(groupBoxPhHome);
        }

        /// <summary>
        /// When a time is passed in and the interval is at least 60 seconds, it shows last contact
        /// plus the interval. Example: last contact 10:00:00 with an interval of 300 gives
        /// "Non-Connect Alarm at 10:05:00", because splitting on spaces drops any AM/PM suffix the
        /// culture adds. Otherwise it shows "[off]".
        /// </summary>
        public static string build_PendingAlarmMsg(DateTime lastTimeACtrlPhonedHome, bool mightBeOn) {
            string xpStr;
            if (mightBeOn && iniFileMX._acCtrlCallEverySeconds >= 60) {
	            xpStr = lastTimeACtrlPhonedHome.AddSeconds(iniFileMX._acCtrlCallEverySeconds).ToLongTimeString();
	            string [] xpSplit = xpStr.Split(' ');
				xpStr = "at " + xpSplit[0];
            } else {
                xpStr = "[off]";
            }
            return "Non-Connect Alarm " + xpStr;
        }
        /// <summary>
        /// Intervals below 60 turn the check off. Past that guard secCompare is the configured
        /// interval, so with 300 it is late after more than 300 seconds without contact.
        /// </summary>
        public bool PhoneHomeIsLate() {
            if (iniFileMX._acCtrlCallEverySeconds < 60) {
                return false;
            }
            int secCompare = iniFileMX._acCtrlCallEverySeconds >= 60 ? iniFileMX._acCtrlCallEverySeconds :
                    ZENVETIA.FOR_LORDADOR._AccessCtrlCallMaxNoCallSeconds;
            return (_lastTimeACtrlPhonedHome < DateTime.Now.AddSeconds(-1 * secCompare));
        }
        /// <summary>
        /// The timestamp is reset before the alarm is sent, so while the other side stays silent
        /// the alarm repeats at most once per interval; the fallback-item flag is set only around
        /// this send.
        /// </summary>
        public bool IfPhoneHomeIsLate_MsgMilestone() {
            if (iniFileMX._acCtrlCallEverySeconds >= 60) {
                if (PhoneHomeIsLate()) {
                    PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now);
	                FormMain._itemIfItemNotFndUSEIT = true;
	                sendAlarmOrEventForPhoneHome("itemNameHERE", "Communication timeout from Access Ctrl system", DateTime.Now);
	                FormMain._itemIfItemNotFndUSEIT = false;
	                int secCompare = iniFileMX._acCtrlCallEverySeconds > 0 ? iniFileMX._acCtrlCallEverySeconds : 
	                    ZENVETIA.FOR_LORDADOR._AccessCtrlCallMaxNoCallSeconds;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A null status is reported as a failure, a non-empty status as the relay's own message,
        /// and an empty status as success.
        /// </summary>
        public void sendAlarmOrEventForPhoneHome(string itemName, string message, DateTime timestamp) {
            string mipStatus = _xRelay.thread_SendToEventSrvr(SEND_ALARM, itemName, "AlarmType", message, "AlarmName", 
											                        	timestamp);
            if (mipStatus == null) {
                _xRelay.UpdateStatus(0, "**!!!!** Alarm: failed(null)" + System.Environment.NewLine);
            } else if (mipStatus.Length > 0) {
                _xRelay.UpdateStatus(0, "***** Alarm: " + mipStatus + System.Environment.NewLine);
            } else {
                _xRelay.UpdateStatus(0, "***** Alarm: successful(" + (itemName != null ? itemName : "itemNameIsNull") + "): " + message + System.Environment.NewLine);
		  }
        }
        
        //MELRAVIA auto support for Just a List that "Doesn't Support SPECIAL CHARACTER"
        //The idea here is to hijack items off the que causing the next item to come to port 88, call a different routine and instead of supporting the list
        //    to just make it simple and what we'll do is build/store our own ayString array.
        private string ifMultipleReqQueThen(string clientRequests) {
            // A single request ends with '|', so it splits into two parts with a blank second part
            // and is returned unchanged. Example: "<a><b>|<c><d>|" gives three parts, is logged as
            // a batch of 2, and queues "<a><b>" and "<c><d>".
            char parseAt = '|';
            string[] multiReqs = clientRequests.Split(parseAt);
            if (multiReqs.Length > 2) {
                int len = multiReqs.Length;
                if (multiReqs.Length > 1 && multiReqs[multiReqs.Length - 1].Trim().Length < 1) {
                    len--;
                }
                _xRelay.UpdateStatLine(3, "Received batch of (" + len + ") requests from MELRAVIA.");
            }
            if (multiReqs.Length < 2  || (multiReqs.Length == 2 && multiReqs[1].Trim().Length < 1)) {
                return clientRequests;
            } else {
                // The list form starts over for each batch, so entries left from an earlier batch
                // are discarded.
                if (_melravia_reqAy == null) {
                    _melravia_reqList.Clear();
                    _melravia_reqNextIdx = -1;
                }
                foreach (string multiReq in multiReqs) {
                    // Each part is kept from its first '<' to its end, so only leading characters
                    // such as line breaks are cut; a part with no '<', or with '<' as its last
                    // character, is skipped.
                    int start = multiReq.IndexOf('<'); //next clean up carriage returns newlines (if any) off front and end of string
                    int end = multiReq.Length - 1;
                    if (start >= 0 && end >= 0 && end > start) {
                        _melravia_reqAdd(multiReq.Substring(start, end + 1 - start));
                    }
                }
                _xRelay.UpdateStatLine(3, "ifMultiReqQueThen(" + _melravia_reqCount + " potential requests)");
                // List form: the first entry is returned for handling now and the next index is
                // set to 1 only when at least two were queued. Ring form: the oldest waiting ring
                // entry is returned, which may be left from an earlier batch.
                if (_melravia_reqAy == null) {
                    if (_melravia_reqCount >= 2) {
			            _melravia_reqNextIdx = 1;
		            }
		            if (_melravia_reqCount >= 1) {
                        return _melravia_reqList[0];
		            }
                    return clientRequests;
                } else {
		            if (_melravia_reqCount >= 1) {
		                return _melravia_reqGetNextAndIncr();
		            }
                    return clientRequests;                    
                }
            }

        }

        /// <summary>
        /// Handles one plugin request by substring, tested in this order: reqUsers, reqUser1,
        /// reqDoorCtrlrs, DISCONNECT89, reqDoors; any other text is passed to the door system as a
        /// command. Each reply is one line ending in '|', written and flushed on the given writer.
        /// It returns false only when a reqUser1 request has fewer than two fields.
        /// </summary>
        public bool handleReqsFromPluginWorker(string clientMessage, StreamWriter streamWriter, TcpClient tcpClient, string recvdFromWho) {
            _hrfpAt = "2122";
            _xRelay.UpdateStatus(3, "Received from " + recvdFromWho + ": '" + clientMessage + "'" + System.Environment.NewLine);
            if (clientMessage.Contains("reqUsers")) {
                _hrfpAt = "2128";
                int moreUsers = 1; //1: more to send, 0: done, -1: send an empty list once
                string reply = "";
                // Users are fetched 50 at a time; the fetch calls advance userIdx and set hasMore
                // through their ref arguments.
                int batchSize = 50;
                int userIdx = 1;
                if (iniFileMX._ignoreReqUsers) {
                    _hrfpAt = "2138";
                    _xRelay.UpdateStatLine(3, "Ignoring reqUsers: ACM will process each users lookup individually when needed.");
                    moreUsers = -1;
                } else {
                    _hrfpAt = "2145";
                    _xRelay.thread_getInt(INT_ABORTUSERSBTN_ENABLE);
                    _xRelay.UpdateStatus(2, "Received 'reqUsers'" + System.Environment.NewLine);
                }
                // Each pass fetches and sends one batch line. A batch with more to come ends
                // "<xPro.stop.more>|" and the last one ends "<xPro.stop>|". In ignore mode a
                // single empty list, "<xPro.start.reqUsers><xPro.stop>|", is sent and the loop
                // ends.
                while (moreUsers != 0) {
                    _hrfpAt = "2152";
                    List<ACM.acmUser> users = null;
                    if (moreUsers != -1) {
                        bool hasMore = moreUsers == 1;
                        if (FormMain._checkBoxReqUsersQuick_Checked) {
                            users = _isac.ACUserCredentialsQuick(_form1.checkBoxRecipientDisconectNotInUse.Checked, batchSize, ref userIdx, ref hasMore);
                        } else {
                            users = _isac.ACUserCredentials(_form1.checkBoxRecipientDisconectNotInUse.Checked, batchSize, ref userIdx, ref hasMore);
                        }
                        moreUsers = hasMore ? 1 : 0;
                    }
                    if (users != null) {
                        // Control.Invoke runs the form's delegate on its UI thread and blocks this
                        // thread until it returns.
                        reply = (string)FormMain._this.Invoke(FormMain._this.fillComboBoxSendUserIDAsTestDelegate, new object[] { users });
                    }
                    _xRelay.UpdateStatus(4, "DID ACGetUserCredentials." + System.Environment.NewLine);
                    _hrfpAt = "2177";
                    reply = "<xPro.start.reqUsers>";
                    for (int i = 0; users != null && i < users.Count; i++) {
                        _hrfpAt = "2181";
                        ACM.acmUser user = users[i];
                        if (i > 0) {
                            // The first user of each batch (index 0) is never added to the test
                            // list; the rest are added while the list has fewer than 12 entries or
                            // when a name contains one of the two fixed substrings.
                            if (FormMain._comboBoxSendUserIDAsTest_StringList.Count < 12 || user.lastName.Contains("Gr") || user.firstName.Contains("Je")) {
                                // Initials come from the first letters of the first and last
                                // names, so "Ann Lee" gives "AL"; when both names are empty,
                                // idInitials is used.
                                string initials = (user.firstName != null && user.firstName.Length > 0 ? user.firstName.Substring(0, 1) : "")
                                                + (user.lastName != null && user.lastName.Length > 0 ? user.lastName.Substring(0, 1) : "");
                                if (initials.Length < 1) {
                                    initials = user.idInitials;
                                }
                                FormMain._comboBoxSendUserIDAsTest_StringList.Add(initials + "~" + user.userIdString + "~" + user.firstName + " " + user.lastName);
                            }
                        }
                        string imagePath = _xRelay.thread_getStr(STR_IMAGE_PATH).Trim();
                        string deepLink = _xRelay.thread_getStr(STR_DEEPLINK).Trim();
                        // A trailing backslash is added if missing, then backslashes become the
                        // platform separator; an empty picture file sends the literal text "null".
                        if (imagePath.Length > 0 && !imagePath.Substring(imagePath.Length - 1).Equals("\\")) {
                            imagePath += "\\";
                        }
                        string picPath = (imagePath + user.picFile).Replace('\\', Path.DirectorySeparatorChar);
                        if (user.picFile.Length < 1) {
                            picPath = "null";
                        }
                        // One user tag holds initials, first name, last name, picture path and
                        // deep link, separated by backticks.
                        reply += "<" + user.idInitials + "`" + user.firstName + "`" + user.lastName + "`" + picPath + "`" + deepLink + ">";
                    }
                    _hrfpAt = "2193";
                    if (moreUsers == 1) {
                        reply += "<xPro.stop.more>|";
                    } else {
                        reply += "<xPro.stop>|";
                        _xRelay.thread_getInt(INT_ABORTUSERSBTN_DISABLE);
                    }
                    if (moreUsers == -1) {
                        moreUsers = 0;
                    }
                    string remoteAddr = "?";
                    int remotePort = 0;
                    // The remote address and port are looked up only for the log line.
                    SharedFiles.myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remoteAddr, ref remotePort);
                    streamWriter.WriteLine(reply);
                    streamWriter.Flush();
                    _xRelay.UpdateStatLine(2, "Returned: " + reply);
                    _xRelay.UpdateStatus(3, "SentTo(" + remoteAddr + ", " + remotePort.ToString() + "):" + reply + System.Environment.NewLine);
                }
            } else if (clientMessage.Contains("reqUser1><")) {
                int fieldCount = 0;
                // fields[1] is the second tag of the request and is used as the user id to look
                // up.
                string[] fields = serverMessage_Split(20, clientMessage, ref fieldCount);
                if (fields.Length < 2) {
                    return false;
                }
                _xRelay.thread_getInt(INT_ABORTUSERSBTN_ENABLE);
                _xRelay.UpdateStatus(2, "Received '" + fields[0] + " for " + fields[1] + "'" + System.Environment.NewLine);
                string reply = "";
                ACM.acmUser user = _isac.ACUserCredential(_form1.checkBoxRecipientDisconectNotInUse.Checked, fields[1]);
                _xRelay.UpdateStatus(4, "DID ACGetUserCredential." + System.Environment.NewLine);
                reply = "<xPro.start.reqUser1>";
                string imagePath = _xRelay.thread_getStr(STR_IMAGE_PATH).Trim();
                string deepLink = _xRelay.thread_getStr(STR_DEEPLINK).Trim();
                if (imagePath.Length > 0 && !imagePath.Substring(imagePath.Length - 1).Equals("\\")) {
                    imagePath += "\\";
                }
                string picPath = (imagePath + user.picFile).Replace('\\', Path.DirectorySeparatorChar);
                if (user.picFile.Length < 1) {
                    picPath = "null";
                }
                reply += "<" + user.idInitials + "`" + user.firstName + "`" + user.lastName + "`" + picPath + "`" + deepLink + ">";
                reply += "<xPro.stop>|";
                _xRelay.thread_getInt(INT_ABORTUSERSBTN_DISABLE);
                string remoteAddr = "?";
                int remotePort = 0;
                SharedFiles.myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remoteAddr, ref remotePort);
                streamWriter.WriteLine(reply);
                streamWriter.Flush();
                _xRelay.UpdateStatLine(2, "Returned: " + reply);
                _xRelay.UpdateStatus(3, "SentTo(" + remoteAddr + ", " + remotePort.ToString() + "):" + reply + System.Environment.NewLine);
            } else if (clientMessage.Contains("reqDoorCtrlrs")) {
                _xRelay.UpdateStatus(2, "Received 'reqDoorCtrlrs'" + System.Environment.NewLine);
                // The reply is a single controller tag with the system name and a fixed label,
                // joined by the tilde separator.
                string reply = "<xPro.start><" + FormMain._textBoxSystemNameSmartCli_Text + FOR_ACM._TILDE_STR + "Crystal Matrix><xPro.stop>|";
                string remoteAddr = "?";
                int remotePort = 0;
                SharedFiles.myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remoteAddr, ref remotePort);
                streamWriter.WriteLine(reply);
                streamWriter.Flush();
                _xRelay.UpdateStatLine(2, "Returned: " + reply);
                _xRelay.UpdateStatus(3, "SentTo(" + remoteAddr + ", " + remotePort.ToString() + "):" + reply + System.Environment.NewLine);
            } else if (clientMessage.Contains("DISCONNECT89")) {
                if (_myTcpCli89 != null) {
                    _myTcpCli89.Disconnect();
                    _xRelay.UpdateStatus(2, "ACM closing Listener");
                    _xRelay.UpdateStatus(3, "ACM closing Listener" + _xRelay.thread_getStr(STR_portMX2A));
                    for (int secondsLeft = 35; secondsLeft > 0; secondsLeft--) {
                        System.Threading.Thread.Sleep(slp_1000);
                        _xRelay.UpdateStatus(2, FOR_ACM._TILDE_STR + "." + secondsLeft.ToString());
                        if (_AcmPluginIsConnected88()) {
                            _xRelay.UpdateStatus(900, "C88_ON");
                        } else {
                            _xRelay.UpdateStatus(900, "C88_OFF");
                        }
                        if (_myTcpCli89.isConnected()) {
                            _xRelay.UpdateStatus(900, "C89_ON");
                        } else {
                            _xRelay.UpdateStatus(900, "C89_OFF");
                        }
                    }
                    if (_waitB4Q_isPollReq) {
                        _doInitialGetDoors = true;
                    }
                }
            } else if (clientMessage.Contains("reqDoors")) {
                _xRelay.UpdateStatus(2, "Received 'reqDoors'" + System.Environment.NewLine);
                string remoteAddr = "?";
                int remotePort = 0;
                SharedFiles.myTools.getRemoteIPEndPt_Addr(tcpClient.Client, ref remoteAddr, ref remotePort);
                _xRelay.UpdateStatus(5, "ACGetDoors: (u:" + _form1.txtBxRecipientUser_Text + " -- p:***)" + System.Environment.NewLine);
                // Clearing the poll flag means the next scheduled full query runs once, whether or
                // not polling is on.
                _doInitialGetDoors = false;
                _waitB4Q_isPollReq = false;
                List<ACM.doorSrc> doors = _isac.ACGetDoors(_form1.checkBoxRecipientDisconectNotInUse.Checked);
                _doorCacheFromDoorSrcList(true, doors);
                _xRelay.UpdateStatLine(4, "ACGetDoors: (DID ACGetDoors.)");
                string reply = "<xPro.start>";
                _xRelay.UpdateStatLine(3, "[start] ********** SendTo(" + remoteAddr + ", " + remotePort.ToString() + ") ...");
                _xRelay.UpdateStatLine(3, reply);
                reply += buildDoorTags(doors);
                reply += "<xPro.stop>|";
                _xRelay.UpdateStatLine(3, "<xPro.stop>|");
                _xRelay.UpdateStatLine(3, "... [end] ********** SendTo(" + remoteAddr + ", " + remotePort.ToString() + ")");
                streamWriter.WriteLine(reply);
                streamWriter.Flush();
                _xRelay.UpdateStatLine(2, "Returned: " + reply);
                _xRelay.UpdateStatLine(4, "SentTo(" + remoteAddr + ", " + remotePort.ToString() + "):" + reply);
            } else {
                // Any other request is forwarded as a door-system command.
                _isac.ACSendCommand(clientMessage, _form1.checkBoxRecipientDisconectNotInUse.Checked);
            }
            return true;
        }

        /// <summary>
        /// Walks the bytes from last to first, so the output is reversed, and writes bytes outside
        /// 32..126 as "[n]"; the bytes 'A', 10 give "[10]A".
        /// </summary>
        private string changeNontextBAyToCode(byte[] bAy) {
            string s = "";
            for (int i = bAy.Length - 1 ; i >= 0 ; i--) {
                if (bAy[i] < 32 || bAy[i] > 126) {
                    s += "[" + bAy[i].ToString() + "]";
                } else {
                    s += ((char)bAy[i]).ToString();
                }
            }
            return s;
        }

        /// <summary>
        /// Walks backward so that replacing a character with its longer "[n]" form does not move
        /// the indexes still to visit; "A", line feed, "B" gives "A[10]B".
        /// </summary>
        private string changeNontextToCode(string strWithNonText) {
            string s = strWithNonText;
            byte[] bAy = SharedFiles.myTools.strToByteAy(strWithNonText);
            for (int i = bAy.Length - 1 ; i >= 0 ; i--) {
                if (bAy[i] < 32 || bAy[i] > 126) {
                    if (i == bAy.Length - 1) {
                        s = s.Substring(0, i) + "[" + bAy[i].ToString() + "]";
                    } else if (i == 0) {
                        s = "[" + bAy[i].ToString() + "]" + s.Substring(i + 1);
                    } else {
                        s = s.Substring(0, i) + "[" + bAy[i].ToString() + "]" + s.Substring(i + 1);
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Null or whitespace counts as empty. A string whose first byte is 0 returns the caller's
        /// flag, and any other string returns false.
        /// </summary>
        public bool strIsEmpty(string s, bool returnIfNullFirstByt) {
            if (s == null || s.Trim().Length <= 0) {
                return true;
            }
            bool retval = SharedFiles.myTools.strToByteAy(s)[0] == 0;
            if (retval) {
                return returnIfNullFirstByt;
            }
            return false;
        }

        /// <summary>
        /// Takes the first occurrence of the prefix plus up to the given number of digits after it;
        /// "xx Door_12a" with "Door_" and 7 gives "Door_12". A missing prefix gives "", and the
        /// prefix with no digits gives the prefix alone.
        /// </summary>
        private string lookForPrefixWithTrailingNumber(string strToScanIn, string prefixStr, int maxNumberOfNumericDigits) {
            string ret = "";
            int starta = strToScanIn.IndexOf(prefixStr);
            if (starta >= 0) {
                int pos1 = prefixStr.Length;
                int i = 0;
                int end = pos1;
                // end is a length counted from the prefix start; it stops at the first non-digit
                // or the digit limit, whichever comes first.
                for (i = 0; i < maxNumberOfNumericDigits && (starta + pos1 + i) < strToScanIn.Length; i++) {
                    string chr = strToScanIn.Substring(starta + pos1 + i, 1);
                    if (String.Compare(chr, "0") < 0 || String.Compare(chr, "9") > 0) {
                        end = pos1 + i;
                        break;
                    }
                    end = pos1 + i + 1;
                }
                ret = strToScanIn.Substring(starta, end);
            }
            return ret;
        }

        /// <summary>
        /// Returns an array of exactly ayLen strings holding the contents of successive &lt;...&gt;
        /// tags; text outside tags is ignored and the last slot joins all remaining tags with
        /// spaces. The pass that finds no further '&lt;' still fills its slot, so
        /// "&lt;a&gt;&lt;b&gt;" gives "a", "b", "" with countFilled 3. An unclosed final tag such
        /// as "&lt;a&gt;&lt;c" gives "a", "c" with countFilled 2.
        /// </summary>
        public string[] serverMessage_Split(int ayLen, string serverMessage, ref int countFilled) {
            countFilled = 0;
            string[] ret = new string[ayLen];
            int relativeTmp = -2;
            int oneBiggerThanPrev = -1;
            int relativePt = 0;
            // The loop stops once a pass finds no '<' or no closing '>', and slots after
            // countFilled are set to "" below.
            for (int closePt = 0, i = 0; i < ret.Length && (relativePt > -1 && closePt > -1); i++) {
                string subStr = "";
                string retStr = "";
                do { //readline loop
                    relativePt = serverMessage.Substring(oneBiggerThanPrev + 1).IndexOf("<");
                    closePt = -1;
                    if (relativePt >= 0) {
                        relativeTmp = relativePt + oneBiggerThanPrev + 1;
                        closePt = serverMessage.Substring(relativeTmp + 1).IndexOf(">");
                        if (closePt >= 0) {
                            oneBiggerThanPrev = closePt + relativeTmp + 1;
                            subStr = serverMessage.Substring(relativeTmp + 1, -1 + oneBiggerThanPrev - relativeTmp);
                        } else {
                            subStr = serverMessage.Substring(relativeTmp + 1);
                        }
                        if (subStr.Length > 0) {
                            if (retStr.Length > 0) {
                                retStr = retStr + " " + subStr;
                            } else {
                                retStr = retStr + subStr;
                            }
                        }
                    }
                    //the last field collects all remaining tags
                } while (i == (ret.Length - 1) && (relativePt > -1 && closePt > -1));
                ret[i] = retStr;
                countFilled = i + 1;
            }
            for (int i = countFilled ; i < ret.Length ; i++) {
                ret[i] = ""; //clear
            }
            return ret;
        }

        /// <summary>
        /// Time of the next single-door re-query; a time a year ahead means none is pending.
        /// </summary>
        public static DateTime _waitB4QueryPhysState = DateTime.Now.AddDays(365);
        /// <summary>
        /// Time of the next full door query; handleReqsFromMelravia, the reqDoors override and the
        /// initial-door logic move it.
        /// </summary>
        public static DateTime _waitB4QueryPhysStates = DateTime.Now.AddDays(365);
        /// <summary>
        /// Set after a full query so later ones repeat only while polling is on; clearing it forces
        /// exactly one more query.
        /// </summary>
        public static bool _waitB4Q_isPollReq = false;
        /// <summary>
        /// Reader name of the door to re-query; null means no single-door query.
        /// </summary>
        public static string _waitB4QuerydoorRdrId = null;
        /// <summary>
        /// Remaining repeats of the single-door re-query; each event or query that finds the lock
        /// state unchanged spends one.
        /// </summary>
        public static int _waitB4QuerysMore = 0;
        /// <summary>
        /// Lock state captured when a re-query series starts; a later query that differs from it
        /// ends the series.
        /// </summary>
        public static bool _waitB4QueryStartLocked = true;
        public static float _waitB4QuerySeconds = 2.25f;
        /// <summary>
        /// Rolling index that buildDoorTag cycles through 0, 1, 2 when the combo index is out of
        /// range.
        /// </summary>
        private static int _rollThru_comboBoxAllLockDnTemp_SelecteIdx = 0;
        public static int _Test_ForcedOpen = 0;
        /// <summary>
        /// Polling is on whenever the door refresh frequency is positive.
        /// </summary>
        public static bool _waitB4Q_pollingIsOn() {
            return (FormMain._UpdtDoorsFreqSeconds > 0);
        }

        /// <summary>
        /// Reads from the outbound DMP socket until the server stops or the application closes.
        /// With remote method 3 each message goes to the remote host and its reply goes back to the
        /// client; otherwise it is translated and sent as an alarm (remote method 0) or an event.
        /// The finally closes the reader, writer, stream, socket and host.
        /// </summary>
        private void ParserFunction(object xclientSocket) {
            Socket clientSocket = (Socket)xclientSocket;
            remoteHost host = new remoteHost(_form1, _xRelay);
            try {
                _xRelay.UpdateStatus(0, "Server started." + System.Environment.NewLine);
                NetworkStream netStream = null;
                try {
                    _xRelay.UpdateStatus(0, "ACCEPTED connection from: " + clientSocket.RemoteEndPoint.ToString() + System.Environment.NewLine);
                    StreamReader reader = null;
                    StreamWriter writer = null;
                    try {
                        netStream = new NetworkStream(clientSocket);
                        reader = new StreamReader(netStream, EncodingUtil._reader_streamEncoding);
                        writer = new StreamWriter(netStream, EncodingUtil._writer_streamEncoding);
                        bool readerHasRead = false;
                        while (_xRelay.serverIsLive() && !Program._ApplicationClosing) {
                            string clientMessage = null;
                            // Method 1 is ReadLine. Method 2 is ReadToEnd, which on a network
                            // stream returns only when the peer closes its side. Method 3 reads
                            // characters into a fixed buffer.
                            int readMethod = _xRelay.thread_getInt(INT_LOCALRCV_WHEN) + 1;
                            while (!lineOrDataAvailable(netStream, reader, readerHasRead) && !Program._ApplicationClosing) {
                                if (_nextTestDotTime < DateTime.Now) {
                                    _xRelay.UpdateStatus(3, ".");
                                    _nextTestDotTime = DateTime.Now.AddSeconds(5);
                                }
                                System.Threading.Thread.Sleep(slp_200);
                            }
                            if (readMethod == 1) {
                                clientMessage = reader.ReadLine();
                                readerHasRead = true;
                            } else if (readMethod == 2) {
                                clientMessage = reader.ReadToEnd();
                                // Only the first line of the data is kept: the text is cut at the
                                // first CR, or at the first LF when there is no CR.
                                int eolAt = clientMessage.IndexOf("\r");
                                if (eolAt < 0) {
                                    eolAt = clientMessage.IndexOf("\n");
                                }
                                if (eolAt >= 0) {
                                    clientMessage = clientMessage.Remove(eolAt);
                                }
                            } else if (readMethod == 3) {
                                char[] charBuf = new char[1001];
                                DateTime firstCharAt = DateTime.Now;
                                int waitAfterFirstMsec = slp_100;
                                int charCount = 0;
                                int readCount = 0;
                                bool gotFirstChar = false;
                                while (!Program._ApplicationClosing
                                       && (!gotFirstChar || readCount == 0 && firstCharAt.AddMilliseconds(waitAfterFirstMsec) >= DateTime.Now)
                                       && charCount < slp_1000 && _xRelay.formIsLive() && _xRelay.serverIsLive()) {
                                    readCount = reader.ReadBlock(charBuf, charCount, 1);
                                    if (readCount > 0) {
                                        if (++charCount == 1) {
                                            firstCharAt = DateTime.Now;
                                            gotFirstChar = true;
                                        }
                                    } else {
                                        System.Threading.Thread.Sleep(22);
                                    }
                                }
                                // The whole 1001-character buffer becomes the string, and the cut
                                // below removes everything from the first CR or LF.
                                clientMessage = new string(charBuf);
                                int eolAt = clientMessage.IndexOf("\r");
                                if (eolAt < 0) {
                                    eolAt = clientMessage.IndexOf("\n");
                                }
                                if (eolAt >= 0) {
                                    clientMessage = clientMessage.Remove(eolAt);
                                }
                            }
                            // Checked after the read, because a read can block for a long time
                            // while the server stops.
                            if (!_xRelay.serverIsLive()) {
                                _xRelay.UpdateStatus(3, "Server Is Not Live" + System.Environment.NewLine);
                                break;
                            }
                            if (clientMessage == null || clientMessage.Length < 1) {
                                if (_nextTestDotTime < DateTime.Now) {
                                    _xRelay.UpdateStatus(3, "n");
                                    _nextTestDotTime = DateTime.Now.AddSeconds(5);
                                }
                            } else {
                                _xRelay.UpdateStatus(0, "Client to Relay: " + clientMessage + System.Environment.NewLine);
                                string relayMessage = clientMessage;
                                if (_xRelay.thread_getInt(INT_REMOTEMETHOD) == 3) {
                                    host.writer.WriteLine(relayMessage);
                                    host.writer.Flush();
                                    _xRelay.UpdateStatus(0, "Relay to Host: " + relayMessage + System.Environment.NewLine);
                                    clientMessage = host.reader.ReadLine();
                                    _xRelay.UpdateStatus(0, "Host to Relay: " + clientMessage + System.Environment.NewLine);
                                    relayMessage = clientMessage;
                                } else if (!FOR_MXLIB.isDMP() || _dmp.translateDMP2MILST(clientMessage, ref relayMessage) != clientMessage) {
                                    _xRelay.UpdateStatus(0, "via MIP: " + relayMessage + System.Environment.NewLine);
                                    string itemName = "";
                                    string eventText = "";
                                    // The item name is "Door_" plus up to two more characters, 7
                                    // at most, from wherever it occurs.
                                    int doorAt = relayMessage.IndexOf("Door_");
                                    if (doorAt >= 0) {
                                        itemName = relayMessage.Substring(doorAt, Math.Min(7, relayMessage.Length - doorAt));
                                    }
                                    // The event text starts after the second '>'. Example:
                                    // "<x><y>Door_05 forced<z>" gives "Door_05 forced<z>", which
                                    // the replacements below turn into "Door_05 forced z"; with
                                    // only one '>' it starts after that one.
                                    int tagEnd = relayMessage.IndexOf(">");
                                    if (tagEnd >= 0 && relayMessage.Length > tagEnd + 1) {
                                        tagEnd += 1 + relayMessage.Substring(tagEnd + 1).IndexOf(">");
                                    }
                                    if (tagEnd >= 0 && relayMessage.Length > tagEnd + 1) {
                                        eventText = relayMessage.Substring(tagEnd + 1);
                                    }
                                    eventText = eventText.Replace("<>", "");
                                    eventText = eventText.Replace("<", " ");
                                    eventText = eventText.Replace(">", "");
                                    if (_xRelay.thread_getInt(INT_REMOTEMETHOD) == 0) {
                                        // The fallback item is filled in only if none is set, and
                                        // it is cleared right after the send.
                                        if (FormMain._itemIfItemNotFound2 == null) {
                                            FormMain._itemIfItemNotFound2 = FormMain._itemIfItemNotFound;
                                        }
                                        string mipStatus = _xRelay.thread_SendToEventSrvr(SEND_ALARM, itemName, "AlarmType", eventText, "AlarmName", DateTime.MinValue.AddSeconds(1));
                                        FormMain._itemIfItemNotFound2 = null;
                                        if (mipStatus == null) {
                                            _xRelay.UpdateStatus(0, "Alarm: failed(null)" + System.Environment.NewLine);
                                        } else if (mipStatus.Length > 0) {
                                            _xRelay.UpdateStatus(0, "Alarm: " + mipStatus + System.Environment.NewLine);
                                        } else {
                                            _xRelay.UpdateStatus(0, "Alarm: successful" + System.Environment.NewLine);
                                        }
                                    } else {
                                        string mipStatus = _xRelay.thread_SendToEventSrvr(SEND_EVENT, itemName, "EventType", eventText, "EventName", DateTime.MinValue.AddSeconds(1));
                                        if (mipStatus == null) {
                                            _xRelay.UpdateStatus(0, "Event: failed(null)" + System.Environment.NewLine);
                                        } else if (mipStatus.Length > 0) {
                                            _xRelay.UpdateStatus(0, "Event: " + mipStatus + System.Environment.NewLine);
                                        } else {
                                            _xRelay.UpdateStatus(0, "Event: successful" + System.Environment.NewLine);
                                        }
                                    }
                                }
                                // With remote method 3, the host's reply is relayed back to the
                                // client.
                                if (_xRelay.thread_getInt(INT_REMOTEMETHOD) == 3) {
                                    writer.WriteLine(relayMessage);
                                    writer.Flush();
                                    _xRelay.UpdateStatus(0, "Relay to Client: " + relayMessage + System.Environment.NewLine);
                                }
                            }
                        }
                    } catch (SocketException ex) {
                        _xRelay.UpdateStatus(0, "Message exchange failed: " + ex.Message + System.Environment.NewLine);
                    } finally {
                        if (reader != null) {
                            reader.Close();
                        }
                        if (writer != null) {
                            writer.Close();
                        }
                        if (netStream != null) {
                            netStream.Close();
                        }
                        if (clientSocket != null) {
                            clientSocket.Close();
                            clientSocket.Dispose();
                        }
                        host.close();
                    }
                } catch (SocketException ex) {
                    _xRelay.UpdateStatus(0, "Server could not accept connection: " + ex.Message + System.Environment.NewLine);
                }
            } catch (SocketException ex) {
                _xRelay.UpdateStatus(0, "Failed to start server(" + ex.ErrorCode + "): " + ex.Message + System.Environment.NewLine);
            } catch (Exception ex) {
                _xRelay.UpdateStatus(0, "Exception: " + ex.Message + System.Environment.NewLine);
            }
        }

        //settings: P<n>|PD|PE|PW parameter to scan, S<n> first char, L<n> length
        private static void readAlarmKeyValues(string alarmKeywordAy1, ref int akwParamNo, ref int akwStart, ref int akwLen) {
            alarmKeywordAy1 = alarmKeywordAy1.ToUpper();
            string[] settings = alarmKeywordAy1.Split(' ');
            int value;
            foreach (string setting in settings) {
                if (setting.Length >= 2) {
                    if (setting.StartsWith("P")) {
                        if (setting.Substring(1).StartsWith("D")) {
                            akwParamNo = _akwP_OriginalParam;
                        } else if (setting.Substring(1).StartsWith("E") || setting.Substring(1).StartsWith("W")) {
                            akwParamNo = _akwP_EntireBuf;
                        } else if (int.TryParse(setting.Substring(1), out value) && value >= 0) {
                            akwParamNo = value;
                        }
                    } else if (setting.StartsWith("S")) {
                        if (int.TryParse(setting.Substring(1), out value) && value >= 1) {
                            akwStart = value;
                        }
                    } else if (setting.StartsWith("L") && int.TryParse(setting.Substring(1), out value) && value >= 0) {
                        akwLen = value;
                    }
                }
            }
        }

        /// <summary>
        /// Per-connection thread started from the IPv6Main loop. Each message may acknowledge
        /// phone-home, is translated, is split into item, time, event name, tag and text, may be
        /// promoted to an alarm by keyword, is checked against the device schedule, and is queued
        /// for the main loop; with remote method 3 it is also relayed. _ernum records the step
        /// reached for the error text, and the inner finally releases the thread slot and closes
        /// the connection.
        /// </summary>
        private void ACM_ParserFunction(object acm_ParserFunctionStruct) {
            bool userOrPassBlank = false;
            ACM_ParserFunctionStruct parserArgs = (ACM_ParserFunctionStruct)acm_ParserFunctionStruct;
            Socket clientSocket = parserArgs.ACM_ParserFunctionSocket;
            thCount thc = new thCount("(C", ") ");
            _xRelay.UpdateStatus(902, _listening_threadAvaiableAy_Count.ToString());
            remoteHost host = new remoteHost(_form1, _xRelay);
            string clientMessage = "";
            try {
                try {
                    FOR_MXLIB._ernum = "30000";
                    _xRelay.UpdateStatus(3, thc.str() + "Server started." + System.Environment.NewLine);
                    NetworkStream netStream = null;
                    FOR_MXLIB._ernum = "30002";
                    try {
                        FOR_MXLIB._ernum = "32000";
                        _xRelay.UpdateStatus(1, thc.str() + "ACCEPTED connection from: " + clientSocket.RemoteEndPoint.ToString() + System.Environment.NewLine);
                        StreamReader reader = null;
                        StreamWriter writer = null;
                        try {
                            FOR_MXLIB._ernum = "33000";
                            netStream = new NetworkStream(clientSocket);
                            reader = new StreamReader(netStream, EncodingUtil._reader_streamEncoding);
                            writer = new StreamWriter(netStream, EncodingUtil._writer_streamEncoding);
                            FOR_MXLIB._ernum = "33005";
                            // A new connection counts as contact, so the phone-home timer
                            // restarts.
                            PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now);
                            string boschCommand = "";
                            string boschCamera = "";
                            string boschTarget = "";
                            bool readerHasRead = false;
                            // The loop ends when the server stops or socketIsConnected sees that
                            // the peer has closed.
                            while (_xRelay.serverIsLive() && (reader != null && socketIsConnected(clientSocket))) {
                                if (DateTime.Now >= _msg20161221) {
                                    _xRelay.UpdateStatus(4, thc.str() + "Doing: while (_xRelay.serverIsLive() && (!FOR_MXLIB.isDMP() || listenReader != null))" + System.Environment.NewLine);
                                    _msg20161221 = DateTime.Now.AddMilliseconds(1000);
                                }
                                // With no data, it pauses 400 ms and checks again without reading.
                                if (!lineOrDataAvailable(netStream, reader, readerHasRead)) {
                                    System.Threading.Thread.Sleep(slp_400);
                                    continue;
                                }
                                FOR_MXLIB._ernum = "33100";
                                string rawMessage = null;
                                int readMethod = _xRelay.thread_getInt(INT_LOCALRCV_WHEN) + 1;
                                if (readMethod == 1) {
                                    FOR_MXLIB._ernum = "33101";
                                    rawMessage = reader.ReadLine();
                                    readerHasRead = true;
                                    FOR_MXLIB._ernum = "33102";
                                } else if (readMethod == 2) {
                                    FOR_MXLIB._ernum = "33103";
                                    Program._readToEndCounter++;
                                    rawMessage = reader.ReadToEnd();
                                    // Only the MELRAVIA case cuts the ReadToEnd result at its
                                    // first line end.
                                    if (FOR_MXLIB.isMELRAVIA()) {
                                        int eolAt = rawMessage.IndexOf("\r");
                                        if (eolAt < 0) {
                                            eolAt = rawMessage.IndexOf("\n");
                                        }
                                        if (eolAt >= 0) {
                                            rawMessage = rawMessage.Remove(eolAt);
                                        }
                                    }
                                    FOR_MXLIB._ernum = "33104";
                                } else if (readMethod == 3) {
                                    int cbufLen = 0;
                                    rawMessage = ACM.MyTcpClient.readByteByByte(netStream, reader, 20000, 2000, ref cbufLen);
                                    if (cbufLen != rawMessage.Length) {
                                        _xRelay.UpdateStatLine(3, thc.str() + "FROM MELRAVIA: cbufLen(" + cbufLen.ToString() + ") != clientMessage.Len(" + rawMessage.Length.ToString() + ")");
                                    }
                                }
                                if (!_xRelay.serverIsLive()) {
                                    _xRelay.UpdateStatus(3, thc.str() + "Server Is Not Live.1" + System.Environment.NewLine);
                                    break;
                                }
                                int nullAt = -1;
                                if (rawMessage != null) {
                                    nullAt = rawMessage.IndexOf('\0');
                                }
                                // A message containing '\0' is cut there, and nullAt stays set,
                                // which later selects the six-character item-name path and stops
                                // the translated line from being logged.
                                if (rawMessage != null && nullAt > -1) {
                                    _xRelay.UpdateStatLine(3, "Received null-Terminated: " + rawMessage.Substring(0, nullAt) + "^");
                                    rawMessage = rawMessage.Substring(0, nullAt);
                                }
                                if (rawMessage != null && rawMessage.Length > 0) {
                                    _xRelay.UpdateStatLine(FormMain._db, thc.str() + _FromListn + "(" + (readMethod - 1).ToString() + "): " + rawMessage);
                                }
                                bool isSystemOn = rawMessage.ToUpper().Contains("SYSTEM_".ToUpper());
                                // Messages containing LCM, PREPOS or SYSTEM_ in any case count as
                                // contact from the access-control side.
                                if (rawMessage.ToUpper().Contains("LCM") || rawMessage.ToUpper().Contains("PREPOS") || isSystemOn) {
                                    if (isSystemOn) {
                                        _xRelay.UpdateStatLine(1, thc.str() + "Received \"System On\" from Access Control.");
                                    }
                                    PhoneHomeAcknowledgement(ref _lastTimeACtrlPhonedHome, DateTime.Now);
                                }
                                clientMessage = rawMessage;
                                string translated = rawMessage;
                                FOR_MXLIB._ernum = "35000";
                                string msgText = "";
                                if (_xRelay.thread_getInt(INT_REMOTEMETHOD) != 3) {
                                    // In app mode 3 only messages starting with LCM or PREPOS are
                                    // processed; other modes process every message.
                                    if (iniFileMX._appMode != 3 || clientMessage.ToUpper().StartsWith("LCM") || clientMessage.ToUpper().StartsWith("PREPOS")) {
                                        FOR_MXLIB._ernum = "35200";
                                        // Empty messages and a lone '\0' are skipped after a 100
                                        // ms pause.
                                        if (clientMessage != null && clientMessage.Length > 0 && !clientMessage.Equals("\0")) {
                                            // The translator's return value replaces the message,
                                            // and the ref argument receives the translated text
                                            // that is logged and used as a fallback tag.
                                            clientMessage = _dmp.translateDMP2MILST(clientMessage, ref translated);
                                            if (nullAt <= -1) {
                                                _xRelay.UpdateStatLine(0, thc.str() + _ToRecipient + ": " + translated);
                                            }
                                        } else {
                                            System.Threading.Thread.Sleep(slp_100);
                                            continue;
                                        }
                                        string itemName = "none";
                                        // In device-find mode the item name is "Door_" plus up to
                                        // 7 digits taken from the message.
                                        if (FormMain._deviceFindMode) {
                                            FOR_MXLIB._ernum = "35201";
                                            itemName = lookForPrefixWithTrailingNumber(clientMessage, "Door_", 7);
                                        }
                                        FOR_MXLIB._ernum = "35202";
                                        string evntName = "n/a";
                                        DateTime eventTime = DateTime.MinValue.AddSeconds(1);
                                        string tag = "n/a";
                                        FOR_MXLIB._ernum = "35203";
                                        if (clientMessage != null) {
                                            string[] fields = null;
                                            int fieldCount = 0;
                                            int evntNameIdx = -1;
                                            // Space-separated commands are split into command,
                                            // camera and target: "LCM 12 3" gives the item "12"
                                            // and the text "LCM 3". The first grid row whose
                                            // device column (cell 2) equals the camera field
                                            // supplies the item name from cell 1 and the row's Tag
                                            // as the fallback Item.
                                            if (iniFileMX.is_APPMODE_BOSCH2MILE) {
                                                itemName = _BoschItemName = "";
                                                FormMain._itemIfItemNotFound2 = null;
                                                msgText = "";
                                                _BoschFullCommand = clientMessage;
                                                string[] boschParts = clientMessage.Split(' ');
                                                boschCommand = "";
                                                boschCamera = "";
                                                boschTarget = "";
                                                if (boschParts.Length > 2) {
                                                    boschTarget = boschParts[2].Trim();
                                                }
                                                if (boschParts.Length > 1) {
                                                    boschCamera = boschParts[1].Trim();
                                                }
                                                if (boschParts.Length > 0) {
                                                    boschCommand = boschParts[0].Trim();
                                                }
                                                itemName = boschCamera;
                                                msgText = boschCommand + " " + boschTarget;
                                                evntName = "Allegiant";
                                                tag = "";
                                                for (int row = 0; row < _form1._mxpbListGridDevMap.RowCount; row++) {
                                                    DataGridViewRow gridRow = _form1._mxpbListGridDevMap.dataGridViewNames.Rows[row];
                                                    string gridItemName = gridRow.Cells[1].Value.ToString();
                                                    string gridDevice = gridRow.Cells[2].Value.ToString();
                                                    if (boschCamera.Equals(gridDevice)) {
                                                        _BoschItemName = gridItemName;
                                                        itemName = gridItemName;
                                                        evntName = "Allegiant";
                                                        FormMain._itemIfItemNotFound2 = (Item)gridRow.Tag;
                                                        FormMain._itemIfItemNotFound2Src = "gridItem";
                                                        break;
                                                    }
                                                }
                                                if (boschCommand.ToUpper().Equals("LCM")) {
                                                    _xRelay.UpdateStatLine(3, thc.str() + "Camera: " + itemName + ":" + _BoschItemName + "   Monitor: " + boschTarget);
                                                } else if (boschCommand.ToUpper().Equals("PREPOS")) {
                                                    _xRelay.UpdateStatLine(3, thc.str() + "Camera: " + itemName + ":" + _BoschItemName + "   Pre-position: " + boschTarget);
                                                }
                                            } else if (!clientMessage.Contains(">")) {
                                                if (nullAt > -1) {
                                                    eventTime = DateTime.Now;
                                                    itemName = clientMessage.Substring(0, 6);
                                                    msgText = "Optex";
                                                } else {
                                                    FOR_MXLIB._ernum = "35204";
                                                    msgText = clientMessage;
                                                }
                                            } else {
                                                // Tagged messages: fields 0 and 1 are parsed
                                                // together as a local date and time (the current
                                                // time if that fails), field 2 is the event name,
                                                // field 3 the item and first text part, field 5 the
                                                // tag, and fields 4, 6 and 7 add to the text. With
                                                // seven tags countFilled is 8 and fields[7] is "",
                                                // which the length check skips.
                                                FOR_MXLIB._ernum = "35210";
                                                fields = serverMessage_Split(20, clientMessage, ref fieldCount);
                                                if (fieldCount > 1) {
                                                    if (!DateTime.TryParse(fields[0] + " " + fields[1], out eventTime)) {
                                                        eventTime = DateTime.Now;
                                                    } else {
                                                        eventTime = new DateTime(eventTime.Ticks, DateTimeKind.Local);
                                                    }
                                                }
                                                if (fieldCount > 2) {
                                                    evntNameIdx = 2;
                                                    evntName = fields[evntNameIdx];
                                                }
                                                if (fieldCount > 5) {
                                                    tag = fields[5];
                                                }
                                                if (fieldCount > 3) {
                                                    msgText = fields[3];
                                                    if (!FormMain._deviceFindMode) {
                                                        itemName = msgText;
                                                    }
                                                }
                                                if (fieldCount > 4) {
                                                    msgText = msgText + " " + fields[4];
                                                }
                                                if (fieldCount > 6) {
                                                    msgText = msgText + " " + fields[6];
                                                }
                                                if (fieldCount > 7 && fields[7].Length > 0) {
                                                    msgText = msgText + " " + fields[7];
                                                }
                                            }
                                            FOR_MXLIB._ernum = "35220";
                                            // Remote method 2 scans for keywords: the message
                                            // starts as an event (1) and becomes an alarm (0) on
                                            // any match. Method 0 is an alarm from the start.
                                            int mipType = _xRelay.thread_getInt(INT_REMOTEMETHOD);
                                            if (mipType == 2) {
                                                FOR_MXLIB._ernum = "35222";
                                                mipType = 1;
                                                string alarmKeys = _xRelay.thread_getStr(STR_ALARMKEYS);
                                                FOR_MXLIB._ernum = "35224";
                                                // Keys are comma-separated. A key in braces scans a
                                                // chosen parameter or the whole message; a plain key
                                                // is matched against the event name (or the raw
                                                // message when the name is "n/a") and against the
                                                // command field.
                                                string[] alarmKeyAy = alarmKeys.Split(',');
                                                string matchedEvntNames = null;
                                                for (int k = 0; k < alarmKeyAy.Length; k++) {
                                                    FOR_MXLIB._ernum = "35225";
                                                    string alarmKey = alarmKeyAy[k];
                                                    alarmKey = alarmKey.Trim();
                                                    FOR_MXLIB._ernum = "35225.929";
                                                    if (alarmKey.Length >= 1) {
                                                        string[] keyParts = null;
                                                        if (alarmKey.StartsWith("{") && alarmKey.EndsWith("}")) {
                                                            int paramNo = _akwP_EntireBuf;
                                                            int startChar = _akwS_Char1;
                                                            int scanLen = _akwL_RestOfBuf;
                                                            // Example: "{FORCED:P3 S1 L6:Forced Door}" scans
                                                            // fields[2] (parameter 3), cuts characters 1 to 6
                                                            // when the field is longer than that, and matches
                                                            // FORCED in any case. A match gives the event name
                                                            // "Forced Door". Several matches are joined with ":
                                                            // ".
                                                            keyParts = alarmKey.Substring(1, alarmKey.Length - 2).Split(':');
                                                            string keyword = keyParts[0];
                                                            string keyEvntName = "";
                                                            if (keyParts.Length >= 3) {
                                                                readAlarmKeyValues(keyParts[1], ref paramNo, ref startChar, ref scanLen);
                                                                keyEvntName = keyParts[2];
                                                            } else if (keyParts.Length == 1 || keyParts.Length == 2) {
                                                                paramNo = _akwP_EntireBuf;
                                                                startChar = _akwS_Char1;
                                                                scanLen = _akwL_RestOfBuf;
                                                                // "{key:name}" uses the second part as the event
                                                                // name, while "{key}" uses the keyword itself; both
                                                                // scan the whole message from character 1.
                                                                keyEvntName = keyParts[keyParts.Length == 2 ? 1 : 0];
                                                            }
                                                            string scanIn;
                                                            if (paramNo == 0) {
                                                                scanIn = clientMessage;
                                                            } else {
                                                                // A parameter outside the 20-slot array, or any
                                                                // parameter when the message had no tags, skips this
                                                                // key.
                                                                if (fields == null || paramNo >= fields.Length) {
                                                                    continue;
                                                                }
                                                                scanIn = fields[paramNo - 1];
                                                            }
                                                            // Text shorter than the start offset plus the
                                                            // keyword is skipped. When the cut below is not
                                                            // applied, the start offset is ignored and the whole
                                                            // text is scanned.
                                                            if (scanIn.Length < startChar - 1 + keyword.Length) {
                                                                continue;
                                                            }
                                                            if (scanLen > 0 && scanIn.Length > startChar - 1 + scanLen) {
                                                                scanIn = scanIn.Substring(startChar - 1, scanLen);
                                                            }
                                                            if (scanIn.ToUpper().Contains(keyword.ToUpper())) {
                                                                FOR_MXLIB._ernum = "35225.4024";
                                                                mipType = 0;
                                                                if (matchedEvntNames == null) {
                                                                    matchedEvntNames = keyEvntName;
                                                                } else {
                                                                    matchedEvntNames = matchedEvntNames + ": " + keyEvntName;
                                                                }
                                                            }
                                                        } else if ((evntName != "n/a" ? evntName : rawMessage).ToUpper().Contains(alarmKey.ToUpper()) || boschCommand.ToUpper().Contains(alarmKey.ToUpper())) {
                                                            mipType = 0;
                                                            msgText = fields != null && evntNameIdx >= 0 && fields.Length > evntNameIdx ? fields[evntNameIdx] : alarmKey;
                                                            tag = clientMessage;
                                                        }
                                                        FOR_MXLIB._ernum = "35229";
                                                    }
                                                }
                                                // Matched names from braced keys override the event
                                                // name, text and tag together.
                                                if (matchedEvntNames != null) {
                                                    evntName = matchedEvntNames;
                                                    msgText = matchedEvntNames;
                                                    tag = clientMessage;
                                                    _xRelay.UpdateStatLine(3, "evntName: '" + evntName + "'");
                                                }
                                            }
                                            FOR_MXLIB._ernum = "35230";
                                            if (DEBUG_usePortToList) {
                                                string mapName = "";
                                                string mapInfo = "";
                                                bool mapFlag = true;
                                                int scheduleRow = -1;
                                                string deviceName = itemName;
                                                // The message is queued when the device has no
                                                // mapping or its schedule row is active; otherwise
                                                // it is only logged as suppressed by the schedule.
                                                if (FormMain._this.deviceFindByMapping(deviceName, ref mapName, ref mapInfo, ref mapFlag, ref scheduleRow) == null || FormMain._this._mxpbListGridDevMap.isScheduleRowOn(scheduleRow)) {
                                                    lock (msgCommunication._msgCommLock) {
                                                        if (mipType == 0) {
                                                            msgCommunication._msgCommForMilestList.Add(new msgCommForMilest(mipType, itemName, tag, msgText, evntName, eventTime, true));
                                                        } else {
                                                            // An event falls back to the translated text as its
                                                            // tag and "MXPBridge" as its name when those are
                                                            // still "n/a".
                                                            msgCommunication._msgCommForMilestList.Add(new msgCommForMilest(mipType, itemName, tag != "n/a" ? tag : translated, msgText, evntName != "n/a" ? evntName : "MXPBridge", eventTime, true));
                                                        }
                                                    }
                                                } else {
                                                    FormMain._this._xRelay.UpdateStatLine(3, thc.str() + "Per Schedule: Alarm-Not-Generated(port): device=" + deviceName + ";");
                                                }
                                            } else {
                                                // Direct-send path, reached only when
                                                // DEBUG_usePortToList is false; it sends like
                                                // sendEventOrAlarm but from this thread and always
                                                // with the fixed timestamp.
                                                _xRelay.UpdateStatLine(1, thc.str() + "**** Please Contact App-Techs **** Entering obsolete code block: (not if (DEBUG_usePortToList))");
                                                string mipStatus = null;
                                                bool sendEventAlso = false;
                                                if (mipType == 0) {
                                                    sendEventAlso = _xRelay.thread_getInt(INT_CHKBOX_ALWAYSEVNT) == 1;
                                                    if (FormMain._itemIfItemNotFound2 == null) {
                                                        FormMain._itemIfItemNotFound2 = FormMain._itemIfItemNotFound;
                                                    }
                                                    mipStatus = _xRelay.thread_SendToEventSrvr(SEND_ALARM, itemName, tag, msgText, evntName, DateTime.MinValue.AddSeconds(1));
                                                    FormMain._itemIfItemNotFound2 = null;
                                                    if (mipStatus == null) {
                                                        _xRelay.UpdateStatus(0, thc.str() + "Alarm via MIP: failed(null)" + System.Environment.NewLine);
                                                    } else if (mipStatus.Length > 0) {
                                                        _xRelay.UpdateStatus(0, thc.str() + "Alarm via MIP: " + mipStatus + System.Environment.NewLine);
                                                    } else {
                                                        _xRelay.UpdateStatus(0, thc.str() + "Alarm via MIP: successful" + System.Environment.NewLine);
                                                    }
                                                }
                                                if (mipType != 0 || sendEventAlso) {
                                                    mipStatus = _xRelay.thread_SendToEventSrvr(SEND_EVENT, itemName, tag, msgText, evntName, DateTime.MinValue.AddSeconds(1));
                                                    if (mipStatus == null) {
                                                        _xRelay.UpdateStatus(0, thc.str() + "Event via MIP: failed(null)" + System.Environment.NewLine);
                                                    } else if (mipStatus.Length > 0) {
                                                        _xRelay.UpdateStatus(0, thc.str() + "Event via MIP: " + mipStatus + System.Environment.NewLine);
                                                    } else {
                                                        _xRelay.UpdateStatus(0, thc.str() + "Event via MIP: successful" + System.Environment.NewLine);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                FOR_MXLIB._ernum = "35300";
                                if (_xRelay.thread_getInt(INT_REMOTEMETHOD) == 3) {
                                    FOR_MXLIB._ernum = "35405";
                                    if (FOR_MXLIB.isDMP()) {
                                        // A panel takes only its own commands: each command of the message is translated and sent, then its reply read.
                                        string msgLogMessage = "";
                                        char[] buffer = new char[500];
                                        // After each translated command is written, the thread
                                        // waits up to 800 ms (80 times 10 ms) for reply bytes,
                                        // then reads at most 500 characters; blank parts and
                                        // commands that translate to null are skipped.
                                        for (string dmpMsg = _dmp.clientMessageInit(clientMessage, '|', true); dmpMsg != null; dmpMsg = _dmp.clientMessageNext()) {
                                            string dmpCmd = strIsEmpty(dmpMsg, false) ? null : _dmp.translateSrvMsg(dmpMsg, _xRelay.thread_getStr(STR_DMPCOMBOBX), _form1.txtBxRecipientUser_Text, ref msgLogMessage, ref userOrPassBlank, true);
                                            if (dmpCmd == null) {
                                                continue;
                                            }
                                            _xRelay.UpdateStatLine(0, thc.str() + _ToRecipient + ": " + msgLogMessage);
                                            host.writer.WriteLine(dmpCmd);
                                            host.writer.Flush();
                                            for (int kk = 0; kk < 80 && host.tcpSocket.Available == 0; kk++) {
                                                System.Threading.Thread.Sleep(10);
                                            }
                                            // Null characters in the reply become spaces; when the
                                            // helper is waiting for door results, the reply fills
                                            // its door array.
                                            clientMessage = new string(buffer, 0, host.reader.Read(buffer, 0, buffer.Length)).Replace('\0', ' ');
                                            if (_dmp._doWithReply == dmpTools._DWR_DOORAY_PROCESS_RESULTS) {
                                                _dmp.fillDoorArray(clientMessage, ref _dmp._doorArray);
                                                _dmp._doWithReply = dmpTools._DWR_DOORAY_READY;
                                            }
                                        }
                                    } else {
                                        host.writer.WriteLine(clientMessage);
                                        host.writer.Flush();
                                        clientMessage = host.reader.ReadLine().Replace('\0', ' ');
                                    }
                                    // For DMP the panel replies are not sent back to the client;
                                    // for other systems a non-empty reply is.
                                    if (!strIsEmpty(clientMessage, false) && !FOR_MXLIB.isDMP()) {
                                        FOR_MXLIB._ernum = "35410";
                                        writer.WriteLine(clientMessage);
                                        FOR_MXLIB._ernum = "35411";
                                        writer.Flush();
                                    }
                                    FOR_MXLIB._ernum = "35412";
                                    _xRelay.UpdateStatus(4, thc.str() + _relayLbl + " to " + _clntLbl + ": " + clientMessage + System.Environment.NewLine);
                                    FOR_MXLIB._ernum = "35413";
                                }
                                FOR_MXLIB._ernum = "35500";
                            }
                            FOR_MXLIB._ernum = "35600";
                        } catch (SocketException ex) {
                            _xRelay.UpdateStatus(0, thc.str() + "Error(lineCode:" + FOR_MXLIB._ernum + "): Message exchange failed: " + ex.Message + System.Environment.NewLine);
                        } catch (OutOfMemoryException ex) {
                            _xRelay.UpdateStatus(0, mode() + thc.str() + "-Error(lineCode:" + FOR_MXLIB._ernum + "): " + ex.Message + " OutOfMemoryException LST02" + System.Environment.NewLine);
                        } catch (IOException ex) {
                            _xRelay.UpdateStatus(0, mode() + thc.str() + "-Error(lineCode:" + FOR_MXLIB._ernum + "[" + Program._readToEndCounter.ToString()
                                                 + "]len(" + clientMessage.Length.ToString() + ":" + SharedFiles.myTools.asciiCodes(clientMessage) + ")): "
                                                 + ex.Message + " IOException LST02" + System.Environment.NewLine);
                        } catch (Exception ex) {
                            _xRelay.UpdateStatus(0, mode() + thc.str() + "-Error(lineCode:" + FOR_MXLIB._ernum + "): " + ex.Message + " Exception LST02" + System.Environment.NewLine);
                        } finally {
                            // The slot is freed only when the index is in range, but the running
                            // count always drops, and the A_OFF status is posted when it reaches
                            // zero.
                            if (parserArgs.threadArrayIndex >= 0 && parserArgs.threadArrayIndex < _listening_threadsPOSSIBLE) {
                                _listening_threadAvaiableAy[parserArgs.threadArrayIndex] = true;
                            }
                            _listening_threadAvaiableAy_Count--;
                            _xRelay.UpdateStatus(902, _listening_threadAvaiableAy_Count > 0 ? _listening_threadAvaiableAy_Count.ToString() : "");
                            if (_listening_threadAvaiableAy_Count < 1) {
                                _xRelay.UpdateStatus(900, "A_OFF");
                            }
                            _xRelay.UpdateStatus(1, thc.str() + "EXITING connection from: " + clientSocket.RemoteEndPoint.ToString() + System.Environment.NewLine);
                            if (reader != null) {
                                reader.Close();
                                reader.Dispose();
                            }
                            if (writer != null) {
                                writer.Close();
                                writer.Dispose();
                            }
                            if (netStream != null) {
                                netStream.Close();
                                netStream.Dispose();
                                netStream = null;
                            }
                            if (clientSocket != null) {
                                clientSocket.Close();
                                clientSocket.Dispose();
                                clientSocket = null;
                            }
                            // The counter is stepped by 1000 per finished connection, so the value
                            // shown in IOException text also tells connections apart.
                            Program._readToEndCounter += slp_1000;
                            host.close();
                        }
                    } catch (SocketException ex) {
                        _xRelay.UpdateStatus(0, thc.str() + "SocketException Error(lineCode:" + FOR_MXLIB._ernum + "): Server could not accept connection: " + ex.Message + System.Environment.NewLine);
                    } catch (Exception ex) {
                        _xRelay.UpdateStatus(0, thc.str() + mode() + "-Error(lineCode:" + FOR_MXLIB._ernum + "): " + ex.Message + " Exception LST03" + System.Environment.NewLine);
                    }
                } catch (SocketException ex) {
                    _xRelay.UpdateStatus(0, thc.str() + "Error(lineCode:" + FOR_MXLIB._ernum + "): Failed to start server(" + ex.ErrorCode + "): " + ex.Message + System.Environment.NewLine);
                } catch (Exception ex) {
                    // Errors raised with the step marker "35203" are not reported; a transport
                    // read failure adds a hint about blank or needed credentials.
                    if (!FOR_MXLIB._ernum.Equals("35203")) {
                        if (ex.Message.StartsWith("Unable to read data from the transport connection")) {
                            if (userOrPassBlank) {
                                _xRelay.UpdateStatus(0, thc.str() + "Error(lineCode:" + FOR_MXLIB._ernum + "): " + iniFileMX._doorSys + " User or Password are blank, and May Be Required." + System.Environment.NewLine);
                            } else {
                                _xRelay.UpdateStatus(0, thc.str() + "Error(lineCode:" + FOR_MXLIB._ernum + "): " + iniFileMX._doorSys + " User / Password May Be Required." + System.Environment.NewLine);
                            }
                        }
                        _xRelay.UpdateStatus(0, thc.str() + "Error(lineCode:" + FOR_MXLIB._ernum + "): " + ex.Message + System.Environment.NewLine);
                    }
                }
            } finally {
                listening_thread_NotStarted = true;
            }
        }

        /// <summary>
        /// mipType 0 sends an alarm, plus an event when the always-event setting reads 1; any other
        /// type sends an event. The fallback item is set, with source "dumbItem", only if none is
        /// set and is cleared after the alarm. The return is the status of the last send, so an
        /// alarm followed by an event returns the event's status.
        /// </summary>
        public string sendEventOrAlarm(int mipType, string keywordWTrailingNum, string tag, string msg, string evntName, bool reverseDevMapLookup, DateTime timestamp) {
			string mipStatus = null;
			bool sendEventAlso = false;
			if (mipType == 0) { //alarms = 0;events = 1;eventAndAlarm = 1002;
				sendEventAlso = _xRelay.thread_getInt(INT_CHKBOX_ALWAYSEVNT) == 1;
				if (FormMain._itemIfItemNotFound2 == null) {
					FormMain._itemIfItemNotFound2 = FormMain._itemIfItemNotFound;
					FormMain._itemIfItemNotFound2Src = "dumbItem";
				}
				mipStatus = _xRelay.thread_SendToEventSrvr(SEND_ALARM, keywordWTrailingNum, tag, msg, evntName, timestamp);
				FormMain._itemIfItemNotFound2 = null;
				FormMain._itemIfItemNotFound2Src = "?";
				if (mipStatus == null) {
					_xRelay.UpdateStatus(0, "Alarm via MIP: failed(null)" + System.Environment.NewLine);
				} else if (mipStatus.Length > 0) {
					_xRelay.UpdateStatus(0, "Alarm via MIP: " + mipStatus + System.Environment.NewLine);
				} else {
					_xRelay.UpdateStatus(0, "Alarm via MIP: successful" + System.Environment.NewLine);
				}
			} //alarms =0 : events = 1
			if (mipType != 0 || sendEventAlso) {
				mipStatus = _xRelay.thread_SendToEventSrvr(SEND_EVENT, keywordWTrailingNum, tag, msg, evntName, timestamp);
				if (mipStatus == null) {
					_xRelay.UpdateStatus(0, "Event via MIP: failed(null)" + System.Environment.NewLine);
				} else if (mipStatus.Length > 0) {
					_xRelay.UpdateStatus(0, ("Event via MIP: " + mipStatus + System.Environment.NewLine));
				} else {
					_xRelay.UpdateStatus(0, ("Event via MIP: successful" + System.Environment.NewLine));
				}
			}
			return mipStatus;
		}

		/// <summary>
		/// Socket.Poll with SelectRead is true when data is waiting or the peer has closed, so
		/// readable with 0 bytes available means closed. The timeout is 1 microsecond, and a
		/// SocketException counts as disconnected.
		/// </summary>
		public bool socketIsConnected(Socket listenerSocket) {
			try {
				return !(listenerSocket.Poll(1, SelectMode.SelectRead) && listenerSocket.Available == 0);
			} catch (SocketException) {
				return false;
			}
		}

		/// <summary>
		/// Acts only on messages containing "&lt;LOGON&gt;&lt;u&gt;&lt;p&gt;": the placeholders are
		/// replaced with the credentials, msgLogMessage gets a copy for logging with a mask or a
		/// blank marker, and the flag is set, never cleared, when either value is blank.
		/// </summary>
		public static bool handleACLogin(string user, string pass, ref string serverMessage, ref string msgLogMessage, ref bool UserOrPassBlank) {
		       bool serverMessageIsLogin = serverMessage.Contains("<LOGON><u><p>");
		       if (serverMessageIsLogin) {
		           if (user.Trim().Length < 1) {
		               msgLogMessage = serverMessage.Replace("<u>", "<MELRAVIA_User_Blank>");
		               UserOrPassBlank = true;
		           } else {
		               msgLogMessage = serverMessage.Replace("<u>", "<***>");
		           }
		           serverMessage = serverMessage.Replace("<u>", "<" + user + ">");
		           if (pass.Trim().Length < 1) {
		               msgLogMessage = serverMessage.Replace("<p>", "<MELRAVIA_Pass_Blank>");
		               UserOrPassBlank = true;
		           } else {
		               msgLogMessage = serverMessage.Replace("<p>", "<***>");
		           }
		           serverMessage = serverMessage.Replace("<p>", "<" + pass + ">");
		       }
		       return serverMessageIsLogin;
		}

		private string mode() {
			return _xRelay.thread_getStr(STR_MODE);
		}
		/// <summary>
		/// With clearing, the cache restarts at index 0; without it, entries are appended after the
		/// current count. Entries beyond 10000 are ignored. A readName already in the dictionary
		/// makes SortedDictionary.Add throw ArgumentException after its array slot has been
		/// written.
		/// </summary>
		public static void _doorCacheFromDoorSrcList(bool clear_doorCache, List<ACM.doorSrc> doors) {
			if(clear_doorCache) {
				_doorCacheDictionary.Clear();
				_doorCacheCount = 0;
			}
			foreach (ACM.doorSrc door in doors) {
				if (_doorCacheCount >= _doorCacheAy.Length) {
					break;
				}
				_doorCacheAy[_doorCacheCount] = new doorCacheCell(door.readName, door.doorState, door.doorMode);
				_doorCacheDictionary.Add(door.readName, _doorCacheCount++);
			}
		}
		/// <summary>
		/// An existing door has its cell replaced, or, in valid-only mode, keeps its old values
		/// unless the new state starts OPEN or CLOS and the mode starts LOCK, UNLO or NORM. In that
		/// mode the cache stores those 4-character codes. A new door is appended only while there
		/// is room.
		/// </summary>
		public static void _doorCacheUpdateOrInsertFromDoorSrc(ACM.doorSrc door, bool modifyOnlyValidStatesAndModes) {
			if (_doorCacheDictionary.ContainsKey(door.readName)) {
				int indexInAy = _doorCacheDictionary[door.readName];
				if (modifyOnlyValidStatesAndModes) {
					string state4 = door.doorState != null && door.doorState.Length >= 4 ? door.doorState.ToUpper().Substring(0, 4) : "";
					if (state4 == "OPEN" || state4 == "CLOS") {
						_doorCacheAy[indexInAy].doorState = state4;
					}
					string mode4 = door.doorMode != null && door.doorMode.Length >= 4 ? door.doorMode.ToUpper().Substring(0, 4) : "";
					if (mode4 == "LOCKDOWN".Substring(0, 4) || 
						mode4 == "UNLOCKED".Substring(0, 4) || mode4 == "NORMAL RESET".Substring(0, 4)) {
						_doorCacheAy[indexInAy].doorMode = mode4;
					}
				} else {
					_doorCacheAy[indexInAy] = new doorCacheCell(door.readName, door.doorState, door.doorMode);
				}
			} else {
				if (_doorCacheCount < _doorCacheAy.Length) {
					_doorCacheAy[_doorCacheCount] = new doorCacheCell(door.readName, door.doorState, door.doorMode);
					_doorCacheDictionary.Add(door.readName, _doorCacheCount++);
				}
			}
		}

		public static int _doorCacheCount = 0;
		/// <summary>
		/// Maps a reader name to its index in _doorCacheAy; both are filled together and
		/// _doorCacheCount is the next free index.
		/// </summary>
		public static SortedDictionary<string, int> _doorCacheDictionary = new SortedDictionary<string, int>(); //key=readName, value=correspondingDoorAyFld
		public static doorCacheCell[] _doorCacheAy = new doorCacheCell[10000];

		/// <summary>
		/// Builds one tag of eight tilde-separated fields: controller id and name, door id and
		/// name, reader id and name, state and mode. With the lockdown-test checkbox on, the mode
		/// is LOCKDOWN and the state comes from the combo index (0 OPENED, 1 CLOSED, 2 UNKNOWN). An
		/// index outside 0..2 cycles through 1, 2, 0 ... on successive calls.
		/// </summary>
		private string buildDoorTag(ACM.doorSrc door) {
			string strInService = "";
			int deviceInService = FormMain._comboBoxAllLockDnTemp_SelecteIdx;
			if (deviceInService < 0 || deviceInService > 2) {
				if(++_rollThru_comboBoxAllLockDnTemp_SelecteIdx > 2) {
					_rollThru_comboBoxAllLockDnTemp_SelecteIdx = 0;
				}
				deviceInService = _rollThru_comboBoxAllLockDnTemp_SelecteIdx;
			}
			switch (deviceInService) {
				case 0: strInService = "OPENED"; break;
				case 1: strInService = "CLOSED"; break;
				case 2: strInService = "UNKNOWN"; break;
				default: strInService = "FAULT"; break;
			}
			return "<" + door.ctrlId + FOR_ACM._TILDE_STR + door.ctrlName + FOR_ACM._TILDE_STR + door.doorId + FOR_ACM._TILDE_STR + 
					door.doorName + FOR_ACM._TILDE_STR + door.readId + FOR_ACM._TILDE_STR + door.readName + 
					FOR_ACM._TILDE_STR + (FormMain._checkBoxAllLockDnTemp_Checked ? strInService : door.doorState) + 
					FOR_ACM._TILDE_STR + (FormMain._checkBoxAllLockDnTemp_Checked ? "LOCKDOWN" : door.doorMode) + ">";
		}

		/// <summary>
		/// State: containing OPEN gives "T", starting CLOS gives "F", anything else "?". Mode:
		/// starting LOCK (including LOCKDOWN) gives "T", starting UNLO gives "F", and anything
		/// else, including NORMAL, gives "?".
		/// </summary>
		private void extractDoorSrcStateAndMode(ACM.doorSrc door, ref ACM.AcmEvent ae) {
			//State
			if (door.doorState.Contains("OPEN")) {
				ae.isOpen = "T";
			} else if (door.doorState.Substring(0, 4).Equals("CLOS")) {
				ae.isOpen = "F";
			} else {
				ae.isOpen = "?";
			}
			//Mode
			if (door.doorMode.Length < 4) {
				ae.isLocked = "?";
			} else if (door.doorMode.Substring(0, 4).Equals("LOCK")) {
				ae.isLocked = "T";
			} else if (door.doorMode.Substring(0, 4).Equals("UNLOCKED".Substring(0, 4))) {
				ae.isLocked = "F";
			} else {
				ae.isLocked = "?";
			}
		}


		/// <summary>
		/// Concatenates one tag per door with no separator and logs each tag.
		/// </summary>
		private string buildDoorTags(List<ACM.doorSrc> doors) {
			string allTags = "";
			for (int i = 0 ; i < doors.Count ; i++) {
				ACM.doorSrc dr = doors[i];
				string oneTag = buildDoorTag(dr);
				allTags += oneTag;
				_xRelay.UpdateStatLine(3, oneTag);			
			}
			return allTags;
		}

		/// <summary>
		/// Turns one door-system message into an xPro record for the plugin side. The time comes
		/// from fields 0 and 1, the event name from field 2, and a match in errEventAy can rename
		/// it. Lock and open state are inferred from the cache or a fresh door query, and
		/// single-door re-queries may be scheduled. Sending needs the outbound link. Exceptions are
		/// logged with the last marker, and true is returned on every path.
		/// </summary>
		public bool handleReqsFromMelravia(string serverMessage) {
			string atTmpLoc = "2333.000";
			try {
				ACM.AcmEvent ae = new ACM.AcmEvent();
				string inFTMsg = null; //event whose reported lock state is kept after the door refresh

				if (serverMessage.Contains("|") && serverMessage.Length > 8) {
					_xRelay.UpdateStatSplit(5,"Received from MELRAVIA.b",serverMessage,'|');
				} else {
					_xRelay.UpdateStatLine(5,"Received from MELRAVIA.b: " + serverMessage);
				}
				ae.eventName = "n/a";
				ae.eventType = "n/a";
				int serverMessageAyLen = 0;
				int serverMessageAySize = 20;
				string xpTagSuffix = ".EVENT"; // default extract event info
				atTmpLoc = "2353.000";
				string[] serverMessageAy = serverMessage_Split(serverMessageAySize, serverMessage, ref serverMessageAyLen);
				if (serverMessageAy.Length >= 2) {
					DateTime parsedDT;
					if (!DateTime.TryParse(serverMessageAy[0] + " " + serverMessageAy[1], out parsedDT)) {
						parsedDT = DateTime.Now;
					}
					// Parseable date and time fields are tagged "~AccessCtrl"; otherwise the
					// current time is used with the same tag.
					ae.xpTime = parsedDT.ToString() + "~AccessCtrl";
				} else {
					ae.xpTime = DateTime.Now.ToString() + "~IM-ACX";
				}
				FOR_MXLIB._ernum = "hndlMelravia35210";
				//ServerMessage Structure
				//<MM-dd-yyyy><HH:mm:ss><Event Name><Unit Name>(<Reader-Entry or Exit>~)<User>
				FOR_MXLIB._ernum = "hndlMelravia35211";
				atTmpLoc = "2398.000";
				atTmpLoc = "2490.000";
				if (serverMessageAyLen > 2) {
					ae.eventName = serverMessageAy[2];
					// UNLOCKED and both reset names mark the door unlocked; the reset names are
					// renamed to NORMAL in the record and in the array.
					switch (ae.eventName.ToUpper()) {
						case "UNLOCKED":
							ae.eventName = serverMessageAy[2] = "UNLOCKED";
							ae.isLocked = "F";
							xpTagSuffix = ".EVENT";
							break;
						case "LOCAL RESET":
						case "NORMAL RESET":
							ae.eventName = serverMessageAy[2] = "NORMAL";
							ae.isLocked = "F";
							xpTagSuffix = ".EVENT";
							break;
						case "CLEAR ALARM":
							// With the non-access door-status checkbox on, a full door query is
							// scheduled 2 seconds later and field 3 becomes the pending
							// single-door reader.
							if (_form1.chkBxUpdtDoorStatNonPureAccess_Checked) {
								_waitB4QuerydoorRdrId = serverMessageAy[3];
								_waitB4QueryPhysStates = DateTime.Now.AddSeconds(2);
							}
							break;
						default:
							xpTagSuffix = ".EVENT";
							break;
					}
					atTmpLoc = "2531.000";
					// For an admit, the test-user combo overrides field 4 as the user id; the door
					// is marked unlocked, and inFTMsg keeps that lock state through the door
					// refresh further down.
					if (ae.eventName.Contains("ADMIT")) {
						if (FormMain._comboBoxSendUserIDAsTest_Text != null && FormMain._comboBoxSendUserIDAsTest_Text.Trim().Length > 0) {
							ae.userId = FormMain._comboBoxSendUserIDAsTest_Text.Trim();
						} else if (serverMessageAyLen > 4) {
							ae.userId = serverMessageAy[4];
						}
						ae.isLocked = "F";
						inFTMsg = "ADMIT";
					} else if (ae.eventName.Contains("REJECT") && FormMain._comboBoxSendUserIDAsTest_Text != null && FormMain._comboBoxSendUserIDAsTest_Text.Trim().Length > 0) {
						ae.userId = FormMain._comboBoxSendUserIDAsTest_Text.Trim();
					}
				}
				float doorStatusSeconds = -1f;
				atTmpLoc = "2545.000";
				if (serverMessageAyLen > 3) {
					// The first error entry whose input name equals field 2, ignoring case and
					// spaces, renames the event, sets the reader and the status delay;
					// DoorForcedOpen also switches the record to STATUS and marks the door open
					// and locked.
					foreach (ACM.Melravia_AC.errEvent errEv in ACM.Melravia_AC.errEventAy) {
						if (errEv.doorEventIn.ToUpper().Trim().Equals(serverMessageAy[2].ToUpper().Trim())) {
							ae.eventName = errEv.doorErrorOut;
							ae.doorRdrId = serverMessageAy[3];
							ae.eventType = errEv.doorErrorOut;
							doorStatusSeconds = errEv.doorStatusSeconds;
							if (ae.eventName == "DoorForcedOpen") {
								xpTagSuffix = ".STATUS";
								_xRelay.UpdateStatLine(3, ">>> (" + ae.eventName + "): Setting(Locked,Open," + xpTagSuffix + ")");
								ae.isLocked = "T";
								inFTMsg = "DoorForcedOpen";
								ae.message = "Door Forced Open";
								ae.isOpen = "T";
							}
							break;
						}
					}
				}
				// Door errors only schedule a re-query after the entry's delay, with 3 repeats
				// 2.25 seconds apart, and skip the field handling in the else branch.
				if (ae.eventType.Equals("DOORERR")) {
					if (doorStatusSeconds >= 0 && _form1.chkBxUpdtDoorStatNonPureAccess_Checked) {
						_waitB4QuerydoorRdrId = ae.doorRdrId;
						_waitB4QueryPhysState = DateTime.Now.AddMilliseconds((long)(doorStatusSeconds * 1000d));
						_waitB4QuerySeconds = 2.25f;
						_waitB4QuerysMore = 3;
					}
				} else {
					FOR_MXLIB._ernum = "hndlMelravia35212";
					if (serverMessageAyLen > 5) {
						ae.eventType = serverMessageAy[5];
					}
					FOR_MXLIB._ernum = "hndlMelravia35213";
					atTmpLoc = "2594.000";
					if (serverMessageAyLen > 3) {
						ae.message = serverMessageAy[3];
						ae.doorRdrId = serverMessageAy[3];

						FOR_MXLIB._ernum = "hndlMelravia35214";
						bool deviceFindMode = FormMain._deviceFindMode;
						FOR_MXLIB._ernum = "hndlMelravia35215";
						// An admit either schedules a re-query 200 ms later with 3 repeats or,
						// without the checkbox, just marks the door unlocked; test value 3 skips
						// both.
						if (ae.eventName.ToUpper().Contains("ADMIT") && (_Test_ForcedOpen != 3)) {
							if (_form1.chkBxUpdtDoorStatAfterAdmit_Checked) {
								_waitB4QuerydoorRdrId = ae.doorRdrId;
								_waitB4QueryPhysState = DateTime.Now.AddMilliseconds(200);
								_waitB4QuerySeconds = 2.25f;
								_waitB4QuerysMore = 3;
							} else {
								ae.isLocked = "F";
							}
						} else if (ae.eventName.ToUpper().Contains("onConnectedStatus".ToUpper())) {
							// A connection status whose field 4 contains FALSE makes both states
							// unknown.
							if (serverMessageAy.Length > 4 && serverMessageAy[4].ToUpper().Contains("FALSE")) {
								ae.isLocked = "?";
								ae.isOpen = "?";
							}
						} else {
							// Lock, unlock, open and close events with the checkbox on trigger an
							// immediate single re-query with no repeats. Otherwise, for a cached
							// door, the fields the event does not set come from the cache: mode
							// NORM gives "T", LOCK gives "L", UNLO gives "F", and the state is
							// mapped as in extractDoorSrcStateAndMode.
							if ((ae.eventName.ToUpper().Substring(0, 4).Equals("LOCK") || ae.eventName.ToUpper().Substring(0, 4).Equals("UNLOCKED".Substring(0, 4)) ||
								ae.eventName.ToUpper().Substring(0, 4).Contains("OPEN") || ae.eventName.ToUpper().Substring(0, 4).Equals("CLOS"))
								&& _form1.chkBxUpdtDoorStatNonPureAccess_Checked) {
								_waitB4QuerydoorRdrId = ae.doorRdrId;
								_waitB4QueryPhysState = DateTime.Now;
								_waitB4QuerysMore = 0;
							} else if (_doorCacheDictionary.ContainsKey(ae.doorRdrId)) {
								int indexInAy = _doorCacheDictionary[ae.doorRdrId];
								if (!ae.eventName.ToUpper().Substring(0, 4).Equals("LOCK") && !ae.eventName.ToUpper().Substring(0, 4).Equals("UNLOCKED".Substring(0, 4))) {
									string cacheMode = _doorCacheAy[indexInAy].doorMode.ToUpper();
									if (cacheMode.Length < 4) {
										ae.isLocked = "?";
									} else if (cacheMode.Substring(0, 4).Equals("NORMAL".Substring(0, 4))) {
										ae.isLocked = "T";
									} else if (cacheMode.Substring(0, 4).Equals("LOCKDOWN".Substring(0, 4))) {
										ae.isLocked = "L";
									} else if (cacheMode.Substring(0, 4).Equals("UNLOCKED".Substring(0, 4))) {
										ae.isLocked = "F";
									} else {
										ae.isLocked = "?";
									}
									//Above Open,Closed are determined by DS input and cannot be determined by the 
									//   digital output to strike... it might be locked open or closed.
								}
								if (!ae.eventName.ToUpper().Substring(0, 4).Contains("OPEN") && !ae.eventName.ToUpper().Substring(0, 4).Equals("CLOS")) {
									string cacheState = _doorCacheAy[indexInAy].doorState.ToUpper();
									if (cacheState.Contains("OPEN")) {
										ae.isOpen = "T";
									} else if (cacheState.Substring(0, 4).Equals("CLOS")) {
										ae.isOpen = "F";
									} else {
										ae.isOpen = "?";
									}
								}
							} 
						}
					}
					atTmpLoc = "2650.000";
					// Field 4 is the badge, field 6 the user, and a non-empty field 7 is appended
					// to the message.
					if (serverMessageAyLen > 4) {
						ae.message = ae.message + " " + serverMessageAy[4];
						ae.badge = serverMessageAy[4];
					}
					if (serverMessageAyLen > 6) {
						ae.message = ae.message + " " + serverMessageAy[6]; //userFull
						ae.userId = serverMessageAy[6];
					}
					if (serverMessageAyLen > 7 && serverMessageAy[7].Length > 0) {
						ae.message = ae.message + " " + serverMessageAy[7]; //userFull
					}
				}
				atTmpLoc = "2693.000:" + ae.eventName;
				// Rejects always, and admits when the checkbox is on, re-read the door right away,
				// update the cache and take the state and mode from it. An admit or forced-open
				// event keeps the lock state it had before the refresh, and when repeats are
				// pending the series' starting lock state is recorded.
				if (ae.eventName.Length >= 4) {
					if (ae.eventName.Substring(0, 4).Equals("REJE") || ae.eventName.Contains("ADMI")) {
						bool isRejectEv = ae.eventName.Substring(0, 4).Equals("REJE");
						if (isRejectEv || _form1.chkBxUpdtDoorStatAfterAdmit_Checked) {
							atTmpLoc = "2693.010:" + ae.eventName;
							string previouslyRcvdLockSts = ae.isLocked;
							ACM.doorSrc receiveDoorSt = _isac.ACGetDoor(ae.doorRdrId, _form1.checkBoxRecipientDisconectNotInUse.Checked);
							_doorCacheUpdateOrInsertFromDoorSrc(receiveDoorSt, true);
							atTmpLoc = "2693.020:" + ae.eventName;
							extractDoorSrcStateAndMode(receiveDoorSt, ref ae);
							atTmpLoc = "2693.030:" + ae.eventName;
							if (inFTMsg != null) {
								atTmpLoc = "2693.040:" + ae.eventName;
								_xRelay.UpdateStatLine(3, inFTMsg + " (isLocked set to: " + previouslyRcvdLockSts + ");");
								ae.isLocked = previouslyRcvdLockSts;
								atTmpLoc = "2693.050:" + ae.eventName;
							}
							if (_waitB4QuerysMore > 0) {
								atTmpLoc = "2693.060:" + ae.eventName;
								_waitB4QueryStartLocked = ae.isLocked.ToUpper().StartsWith("T");
							}
							atTmpLoc = "2693.070:" + ae.eventName;
						}
					}
				}
				atTmpLoc = "2719.000";

				// Example shape:
				// "<xPro.start.EVENT><xpTime~...><doorId~????><doorRdrId~...>...<badge~...><xPro.stop>|".
				// The user falls back to the badge, and a missing open state is sent as "T".
				string buildWebData = "<xPro.start" + xpTagSuffix + ">";
				    buildWebData += ("<xpTime" + FOR_ACM._TILDE_STR + ae.xpTime +">");
				    buildWebData += ("<doorId"+FOR_ACM._TILDE_STR+"????>");
				    buildWebData += ("<doorRdrId"+FOR_ACM._TILDE_STR+ae.doorRdrId+">");
				    buildWebData += ("<userId" + FOR_ACM._TILDE_STR + 
						(ae.userId != null && ae.userId.Trim().Length > 0 ? ae.userId : 
						ae.badge != null ? ae.badge : "") + ">");
				    buildWebData += ("<eventName" + FOR_ACM._TILDE_STR+ae.eventName+">");
				    buildWebData += ("<eventType" + FOR_ACM._TILDE_STR + ae.eventType + ">");
				    buildWebData += ("<message" + FOR_ACM._TILDE_STR+ae.message+">");
				    buildWebData += ("<isOpen" + FOR_ACM._TILDE_STR + (ae.isOpen != null ? ae.isOpen : "T") + ">");
				    buildWebData += ("<isLocked" + FOR_ACM._TILDE_STR + ae.isLocked + ">");
				    buildWebData += ("<badge" + FOR_ACM._TILDE_STR + ae.badge + ">");
				buildWebData += ("<xPro.stop>|");

				bool actuallySend88 = true;
				// With the REX option, an admit whose field 5 contains "~REX" returns before
				// anything is sent and before any repeat is scheduled.
				if (iniFileMX._ignoreREX && serverMessageAy.Length > 5 && serverMessageAy[5].Contains("~REX") &&
						ae.eventName.Contains("ADMIT")) {
					_xRelay.UpdateStatLine(3, "Ignoring REX-User: userId");
					return actuallySend88;
				}

				atTmpLoc = "2737.000";
				_xRelay.UpdateStatLine(3, "Sending to ACM [" + xpTagSuffix.Substring(1) + "]: \"" + buildWebData + "\"");

				int _trySendSuccessflIssNot88 = 0;
				// The record goes out only while the outbound link is up, with 4 tries and the
				// INT_STARTRETRYSRVCTIMER value (12) as the last argument.
				if (_myTcpCli89.isConnected()) {
					_trySendSuccessflIssNot88 = 1;
				}
				string returnMessage = "";
				int sendStrigGeyResponseLong2String89Try = 4;
				if (_trySendSuccessflIssNot88 != 0) {
					_myTcpCli89.sendStrGetReply(-1, buildWebData, ref returnMessage, 
					"Acm" + _xRelay.thread_getStr(localSrvrTCP.STR_portMX2A),
					sendStrigGeyResponseLong2String89Try, localSrvrTCP.INT_STARTRETRYSRVCTIMER);
					if (ACM.MyTcpClient._DBUGMSG2016SEP30) {
						_xRelay.UpdateStatLine(1,"[DBMSEP30].after: sendStrGetReply(1)");
					}
				}
				// After each sent event, a pending re-query series advances one step, scheduled
				// _waitB4QuerySeconds later for this event's reader.
				if (_waitB4QuerysMore > 0 && _form1.chkBxUpdtDoorStatNonPureAccess_Checked) {
					if (ACM.MyTcpClient._DBUGMSG2016SEP30) {
						_xRelay.UpdateStatLine(1,"[DBMSEP30].IN: if (_waitB4QuerysMore > 0)");
					}
					_waitB4QueryPhysState = DateTime.Now.AddMilliseconds((long)(_waitB4QuerySeconds * 1000d));
					_waitB4QuerydoorRdrId = ae.doorRdrId;
					_waitB4QuerysMore--;
				}

				atTmpLoc = "2771.000";
				FOR_MXLIB._ernum = "hndlMelravia35220";
				FOR_MXLIB._ernum = "hndlMelravia35230";
			} catch (Exception me) {
				_xRelay.UpdateStatLine(3, "handleReqsFromMelravia() Excpetion at(" + atTmpLoc + "): " + me.Message);
			}
			return true;
		}

		/// <summary>
		/// One cached door. The cache builders fill doorName with the reader name, and in
		/// valid-only updates the state and mode may be 4-character codes.
		/// </summary>
		public struct doorCacheCell {
			public string doorName;
			public string doorState;
			public string doorMode;
			public doorCacheCell(string doorName, string doorState, string doorMode) {
				this.doorName = doorName;
				this.doorState = doorState;
				this.doorMode = doorMode;
			}
		}

        /// <summary>
        /// Passed to the thread as a boxed copy: the accepted socket and the slot index that the
        /// thread's finally releases.
        /// </summary>
        private struct ACM_ParserFunctionStruct {
            public Socket ACM_ParserFunctionSocket;
            public int threadArrayIndex;
        }

		/// <summary>
		/// Four text fields for a command, camera number, monitor or position, and camera name; the
		/// shown code only creates the static default instance.
		/// </summary>
		public struct BoschStruct {
			public string Command;
			public string CameraNum;
			public string MonitorOrPosition;
			public string CameraName;
		}
	}
}
