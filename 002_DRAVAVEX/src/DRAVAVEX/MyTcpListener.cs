/*
 * Runs the inbound side of a TCP bridge. A listener accepts one peer connection at a time on the
 * configured inbound port, reads newline-terminated messages, and turns them into door state
 * updates, access control events, alarm updates or outgoing-connection commands, answering with
 * "<ACK>|" lines. listenerMain owns the socket loop and polls until MyTcpClient._listenerOn stops
 * matching _LISTENER_ON; when a line is waiting it calls recvReqAndReply. That method splits the
 * line into parts and either answers a door, user or test request at once or gathers name/value
 * parts into an AcmEvent until a stop part arrives. Door flags come from getValuesOfLockAndOpen
 * and its two string converters, and their results feed DoorItem.Mode and
 * StateManager.ACStateChanged. The client, stream, reader and writer fields are shared by every
 * method and are replaced when a new connection is accepted, so the handlers always work on the
 * current peer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using MXSHARE;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.Data;
using VideoOS.Platform.Util;
using VideoOS.Platform;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ServiceModel;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.Proxy.Alarm;
using DRAVAVEX.Managers;
using DRAVAVEX.Plugin;
using MXPBridge;
using DRAVAVEX;

namespace DRAVAVEX {
    /// <summary>
    /// Each instance owns one TcpListener and the single accepted connection that its handlers read
    /// from and write to. The static members (test toggles, trace flag, stage marker and log
    /// throttle) are shared by all instances.
    /// </summary>
    class MyTcpListener {

        /// <summary>
        /// listenerMain keeps looping only while MyTcpClient._listenerOn equals this value, and
        /// isConnected reports false otherwise. Changing _listenerOn elsewhere therefore stops the
        /// loop and makes the connection look closed.
        /// </summary>
        public const int _LISTENER_ON = 1;
        /// <summary>
        /// Turns on extra trace lines in listenerMain and recvReqAndReply. Any isConnected call
        /// with a non-null callerId sets it back to false.
        /// </summary>
        public static bool _DBUGMSG2016SEP30 = false;
        public const bool ALLOW_DBUGMSG2016SEP30 = false; //TURN OFF 

        /// <summary>
        /// Created and started in listenerMain and stopped in its finally block.
        /// </summary>
        private TcpListener _listener;
        /// <summary>
        /// The currently accepted peer. It is replaced on each new connection and set to null by
        /// DisconnectPortIn.
        /// </summary>
        private TcpClient _client;
        /// <summary>
        /// Stream of the current peer. DisconnectPortIn leaves it assigned, so after a disconnect
        /// it is the null client, reader and writer that make isConnected report false.
        /// </summary>
        private NetworkStream _stream;
        private StreamReader _streamReader;
        /// <summary>
        /// Becomes true after the first ReadLine on the current reader and is reset on each new
        /// connection. lineOrDataAvailable only peeks the reader once this is true.
        /// </summary>
        private bool _readerHasRead = false;
        /// <summary>
        /// Shares the stream and encoding with the reader. Every reply in this class is written
        /// here and flushed at once.
        /// </summary>
        private StreamWriter _streamWriter;
        /// <summary>
        /// Last open and locked flags taken straight from an event's isOpen and isLocked values,
        /// which happens only on the ADMIT or test-deny REJECT path. They stay '?' until then.
        /// </summary>
        private char _isOpen = '?';
        private char _isLocked = '?';
        private string _ipString = "";
        private DRAVAVEX.Plugin.ISystem _system;
        /// <summary>
        /// Port to listen on. A value below 1 is replaced by ConnectionManager.sys_PortIn when
        /// listenerMain starts.
        /// </summary>
        private int _cliPortPlus1;
        /// <summary>
        /// Chooses IPv6Any or IPv4 Any as the bind address.
        /// </summary>
        private bool _isV6;
        /// <summary>
        /// Only stores its arguments; no socket is opened until listenerMain runs. listenerMain
        /// blocks in a polling loop on the calling thread until the listener is switched off.
        /// </summary>
        public MyTcpListener(string ipString, int cliPortPlus1, DRAVAVEX.Plugin.ISystem system, bool isV6) {

            _ipString = ipString;
            _cliPortPlus1 = cliPortPlus1;
            _system = system;
            _isV6 = isV6;
        }

        /// <summary>
        /// Binds, accepts and polls until the global switch is turned off. On each pass, a pending
        /// connection replaces the current one; otherwise an unconnected listener sleeps 400 ms and
        /// retries. Once connected, a waiting line is handed to recvReqAndReply and the loop then
        /// sleeps 125 ms. Any exception ends the loop and the finally block closes everything, so a
        /// socket error ends listening rather than being retried here.
        /// </summary>
        public void listenerMain() {
            // Progress marker logged with any exception to show which step failed.
            int stageDbg = 0;

            try {

                stageDbg = 5;

                // Example: a caller passing 0 listens on sys_PortIn, and the log line below then
                // reports the match.
                if (_cliPortPlus1 < 1) {
                    _cliPortPlus1 = _system.ConnectionManager.sys_PortIn;
                }
                stageDbg = 10;
                // A port other than sys_PortIn is still used, but it is written to the error log
                // so the mismatch is visible.
                if (_cliPortPlus1 == _system.ConnectionManager.sys_PortIn) {
                    LogFile.ACUtil_Log(3, "MXPBTcpListener", "**LIS addr(listen) port(PortIn?ok:" + _cliPortPlus1.ToString() + ") v6(" + _isV6.ToString().Substring(0, 1).ToUpper() + ")");
                } else {
                    LogFile.ACUtil_Err("MXPBTcpListener", "**LIS addr(listen) port(PortIn:" + _system.ConnectionManager.sys_PortIn + "?ERROR:" + _cliPortPlus1.ToString() + ") v6(" + _isV6.ToString().Substring(0, 1).ToUpper() + ")");
                }

                stageDbg = 20;
                IPEndPoint localEndPoint;
                if (_isV6) {
                    localEndPoint = new IPEndPoint(IPAddress.IPv6Any, _cliPortPlus1);
                } else {
                    localEndPoint = new IPEndPoint(IPAddress.Any, _cliPortPlus1);

                }

                stageDbg = 30;
                _listener = new TcpListener(localEndPoint);

                stageDbg = 40;
                // Start throws a SocketException if the port cannot be bound, which the catch
                // below logs with stage 40.
                _listener.Start();


                stageDbg = 50;
                // Counts passes since the last accept. Once it exceeds five, callerId goes null so
                // isConnected stops writing a log line on every pass.
                UInt64 sleepCntr = 0;
                // Set on each accept so that the 'Tcp is Connected' line and the ready flag are
                // emitted once per new connection.
                bool rdyToSendMX = false;
                string callerId = "listnrMain()";
                stageDbg = 60;

                while (MyTcpClient._listenerOn == _LISTENER_ON) {
                    stageDbg = 70;

                    if (_listener.Pending()) {
                        stageDbg = 80;
                        // Only one peer is served: an open connection is closed before the next is
                        // accepted, so a second peer takes over from the first.
                        if (isConnected(null)) {
                            DisconnectPortIn();
                        }
                        LogFile.ACUtil_Log(2, "MXPBTcpListener", "Tcp_[IS]_listener.Pending");
                        //prepare a response
                        _client = _listener.AcceptTcpClient();
                        _stream = _client.GetStream();
                        // The reader and writer are built on the same stream with
                        // EncodingUtil._reader_streamEncoding. _readerHasRead is reset because the
                        // new reader has buffered nothing yet.
                        _streamReader = new StreamReader(_stream, EncodingUtil._reader_streamEncoding);
                        _readerHasRead = false;
                        _streamWriter = new StreamWriter(_stream, EncodingUtil._reader_streamEncoding);

                        stageDbg = 85;


                        rdyToSendMX = true;
                        sleepCntr = 0;
                        callerId = "listnrMain()";
                        // Refreshes the door controllers through ConfigurationManager on every
                        // accept.
                        _system.ConfigurationManager.updtDoorControllers(true);

                    } else { //not listenerPending()
                        // When not connected and nothing is pending, the loop waits 400 ms and
                        // skips reading. This keeps lineOrDataAvailable away from a stream whose
                        // reader was dropped by DisconnectPortIn.
                        if (!isConnected(callerId)) {
                            stageDbg = 90;
                            // The counter is incremented after isConnected has logged. Example:
                            // the sixth pass after an accept still logs, its increment makes
                            // sleepCntr 6, which is above 5, and every later pass passes null.
                            if (++sleepCntr > 5) {
                                callerId = null;
                            }
                            Thread.Sleep(400);
                            continue;
                        }
                        stageDbg = 100;
                        if (++sleepCntr > 5) {
                            callerId = null;
                        }

                    }

                    // Runs once after each accept. The four digits report whether the client,
                    // stream, reader and writer exist; '1111' means all were created.
                    if (rdyToSendMX) {
                        stageDbg = 110;
                        string cc = _client != null ? "1" : "0";
                        string ss = _stream != null ? "1" : "0";
                        string sr = _streamReader != null ? "1" : "0";
                        string sw = _streamWriter != null ? "1" : "0";

                        LogFile.ACUtil_Log(3, "MXPBTcpListener", "Tcp is Connected! [if 4 ones:" + cc + ss + sr + sw + "]");

                        // Tells MXPBridgeConfigurationManager that the inbound side is up; this
                        // class never sets the flag back to false.
                        MXPBridgeConfigurationManager._tcpListenerReady = true;
                        rdyToSendMX = false;
                    }

                    string typeReceived = "";

                    stageDbg = 120;
                    // Only one line is handled per pass. Further lines already buffered by the
                    // reader are picked up on following passes through the reader check in
                    // lineOrDataAvailable.
                    if (lineOrDataAvailable()) {
                        recvReqAndReply(ref typeReceived);

                        if (_DBUGMSG2016SEP30) {
                            LogFile.ACUtil_Log(0, "DBMSEP30", "IN: if (_stream.DataAvailable)");
                        }
                    }
                    else if (_showDataAvailableTime.Ticks < DateTime.Now.Ticks) {

                        if (_DBUGMSG2016SEP30) {
                            LogFile.ACUtil_Log(0, "DBMSEP30", "IN: else if (_showDataAvailableTime.Ticks < DateTime.Now.Ticks)");
                        }
                        // When no data is waiting, the 'DataAvailable[FALSE]' line is logged at
                        // most once every 25 seconds, because the static time is pushed 25 s ahead
                        // each time it fires.
                        _showDataAvailableTime = DateTime.Now.AddSeconds(25);
                        LogFile.ACUtil_Log(4, "MXPBTcpListener", "_stream.DataAvailable[FALSE]. (Could not do: recvReqAndReply())");

                    }

                    if (_DBUGMSG2016SEP30) {
                        LogFile.ACUtil_Log(0, "DBMSEP30", "BeforeSleep1(" + (125).ToString() + ")");
                    }

                    stageDbg = 130;
                    // The 125 ms pause limits the polling rate while connected; idle unconnected
                    // passes use the longer 400 ms pause above.
                    Thread.Sleep(125);
                }

            } catch (SocketException s) {
                LogFile.ACUtil_Err("MXPBTcpListener", "[" + stageDbg.ToString() + "]" + "SocketException: " + s.Message);
            } catch (Exception ex) {
                LogFile.ACUtil_Err("MXPBTcpListener", "[" + stageDbg.ToString() + "]" + "Exception: " + ex.Message);
            } finally {
                // Closes in reverse order of creation: writer (which flushes), reader, client,
                // then listener. Fields already nulled by DisconnectPortIn are skipped.
                if (_streamWriter != null) {
                    _streamWriter.Close();
                }

                if (_streamReader != null) {
                    _streamReader.Close();
                }

                if (_client != null) {
                    _client.Close();
                }

                if (_listener != null) {
                    _listener.Stop();
                }
            }

        }

        /// <summary>
        /// Returns true only while the global switch is on and the client is connected with stream,
        /// reader and writer all present. TcpClient.Connected reflects the last socket operation,
        /// so a peer that went away can still read as connected until a read or write fails. A
        /// non-null callerId logs the result as 'Tr' or 'Fa', the first two letters of the bool,
        /// and also turns the trace flag off.
        /// </summary>
        public bool isConnected(string callerId) {
            bool isConn = MyTcpClient._listenerOn == _LISTENER_ON && _client != null && _client.Connected && _stream != null && _streamReader != null && _streamWriter != null;
            if (callerId != null) {
                LogFile.ACUtil_Log(3, "MXPBTcpListener", "MyTL_" + callerId + "_isConnected[" + isConn.ToString().Substring(0, 2) + "]()");
                _DBUGMSG2016SEP30 = false;
            }


            return isConn;
        }

        /// <summary>
        /// Closes and drops the writer, reader and client so that isConnected turns false. It uses
        /// all three without null checks; listenerMain calls it only after isConnected returned
        /// true. _stream stays assigned until the next accept replaces it.
        /// </summary>
        public void DisconnectPortIn() {

            _streamWriter.Close();
            _streamReader.Close();
            _client.Close();

            _streamWriter = null;
            _streamReader = null;
            _client = null;
        }

        /// <summary>
        /// Writes the '&lt;ACK&gt;|' reply, flushes, and returns true if both succeed. Callers
        /// store the negation in sendACK, so sendACK stays true only when the write failed, and the
        /// check at the end of recvReqAndReply tries once more.
        /// </summary>
        private bool _streamWriter_WriteLine_ACK() {
            bool result = false;
            try {
                _streamWriter.WriteLine("<ACK>|");
                _streamWriter.Flush();
                result = true;
            } catch (Exception) {
                //no point in doing an EB SysLog since this request is typically only done once
            }
            return result;
        }
        /// <summary>
        /// Next time the no-data log line may be written. It is static, so the throttle is shared
        /// across instances.
        /// </summary>
        private static DateTime _showDataAvailableTime = DateTime.Now;

        // DataAvailable sees only the socket, not lines the reader already took in; a reader that has not
        // read yet is not asked, as its Peek would wait for the socket.
        private bool lineOrDataAvailable() {
            return _stream.DataAvailable || (_readerHasRead && _streamReader.Peek() >= 0);
        }


        private struct recvReqOnHold {
            public recvReqOnHold(DateTime timeOutAt, bool wait, string doorRdrId, List<string> reqOnHoldList) {

                this.timeOutAt = timeOutAt;
                this.wait = wait;
                this.doorRdrId = doorRdrId;
                this.reqOnHoldList = reqOnHoldList;
            }

            public DateTime timeOutAt;
            public bool wait;
            public string doorRdrId;
            public List<string> reqOnHoldList;
        }

        /// <summary>
        /// Handles one incoming line and returns true when it produced an access-control event, a
        /// user request or a test toggle. Special requests (reqDoor1, reqDoors, the toggle test,
        /// reqUsers/reqUser1) are recognized anywhere in the line and answered directly. Any other
        /// line is split into parts and processed as a sequence of start, name/value and stop
        /// parts. typeReceived ends up as the suffix after the last start marker seen, or null.
        /// </summary>
        public bool recvReqAndReply(ref string typeReceived) {
            // Set when an ACK is owed and cleared once _streamWriter_WriteLine_ACK succeeds.
            bool sendACK = false;
            typeReceived = null;
            string rawLine = null;
            const string STARTED_DLMTD = "xPro.start";
            bool createdAcEvent = false;
            if (!isConnected("RcvRqRply")) {
                LogFile.ACUtil_Err("MXPBTcpListener", "recvReqAndReply() aborted: (notConnected)");
                return false;
            }
            // Stage marker for this call. It is logged together with the static field of the same
            // name when an exception reaches the outer catch; inside this method the local hides
            // that field.
            string getValuesOfLockAndOpen_at = "249.000";
            try {
                LogFile.ACUtil_Log(3, "MXPBTcpListener", "Starting recvReqAndReply()");
                if (lineOrDataAvailable()) {


                    try {
                        // Reads exactly one line. The reader may buffer more from the socket,
                        // which is why _readerHasRead is set so that the loop also checks the
                        // reader.
                        rawLine = _streamReader.ReadLine();
                        _readerHasRead = true;
                    } catch (Exception e) {
                        LogFile.ACUtil_Log(2, "reqReqAndReply", "Listener Read Exception: " + e.Message);
                    }
                    getValuesOfLockAndOpen_at = "265.000";
                    // Single-door request: the part right after the reqDoor1 marker goes to
                    // changeDoorStateFromMX and the method returns false. Example: for the parts
                    // ['xPro.start.reqDoor1', D, ...], rqIdx becomes 1 at i = 0, so D is processed
                    // at i = 1. If no part follows the marker, the loop ends and the line
                    // continues to the general parsing below.
                    if (rawLine.Contains("xPro.start.reqDoor1")) {

                        LogFile.ACUtil_Log(3, "reqDoor1", "rawLine: " + rawLine);

                        int cntLines = 0;
                        getValuesOfLockAndOpen_at = "270.000";
                        string[] rcvd = MyTcpClient.serverMessage_Split(rawLine, ref cntLines);
                        int rqIdx = -1; //Find idx of xPro.start.reqDoor1
                        getValuesOfLockAndOpen_at = "272.000";
                        for (int i = 0; i < cntLines; ++i) {
                            string rcvdii = rcvd[i];
                            if (rcvdii.Contains("xPro.start.reqDoor1")) {
                                rqIdx = i + 1;
                            } else if (rqIdx == i) {
                                changeDoorStateFromMX(rcvdii);
                                if (sendACK) {//same as (typeReceived != null) b/c sendAck should not be true here
                                    sendACK = !_streamWriter_WriteLine_ACK();
                                }
                                return createdAcEvent;
                            }
                        }
                        getValuesOfLockAndOpen_at = "289.000";
                    } else if (rawLine.Contains("xPro.start.TellPluginToggleTest1")) {
                        // Test toggle: flips both static switches and replies with the new
                        // deny-test state as a plain line rather than an ACK.
                        _alsoTestDeny = !_alsoTestDeny;
                        _doDoorAlarmState = !_doDoorAlarmState;
                        string e = (_alsoTestDeny) ? "DOES_TestDeny" : "DOESNT_TestDeny";
                        _streamWriter.WriteLine(e);
                        LogFile.ACUtil_Log(3, "TellPluginToggleTest1", e);
                        _streamWriter.Flush();
                        return true;

                    } else if (rawLine.Contains("xPro.start.reqDoors")) {
                        // Multi-door request: every part after the reqDoors marker goes to
                        // changeDoorStateFromMX until a part containing xPro.stop ends the
                        // request, and parts before the marker are ignored. sendACK is still false
                        // here, so no ACK is written for door requests.
                        int cntLines = 0;
                        getValuesOfLockAndOpen_at = "306.000";
                        string[] rcvd = MyTcpClient.serverMessage_Split(rawLine, ref cntLines);
                        LogFile.ACUtil_Log(3, "reqDoors", "rawLine[Count==" + cntLines.ToString() + "]: " + rawLine);
                        bool rcvrqFirstPart = false;
                        getValuesOfLockAndOpen_at = "310.000";
                        for (int i = 0; i < cntLines; ++i) {
                            string rcvdii = rcvd[i];
                            if (rcvdii.Contains("xPro.start.reqDoors")) {
                                rcvrqFirstPart = true;
                                continue;
                            }
                            if (rcvrqFirstPart) {
                                if (rcvdii.Contains("xPro.stop")) {//same as (typeReceived != null) b/c sendAck should not be true here
                                    if (sendACK) {
                                        sendACK = !_streamWriter_WriteLine_ACK();
                                    }
                                    return createdAcEvent;
                                }
                                changeDoorStateFromMX(rcvdii);
                            }
                        }
                        getValuesOfLockAndOpen_at = "328.000";
                        if (sendACK) {//same as (typeReceived != null) b/c sendAck should not be true here
                            sendACK = !_streamWriter_WriteLine_ACK();
                        }
                        return createdAcEvent;
                    } else if (rawLine.Contains("xPro.start.reqUsers") || rawLine.Contains("xPro.start.reqUser1")) {
                        // User requests pass the whole raw line to CredentialHolderManager. The
                        // method reports true and writes no ACK itself.
                        LogFile.ACUtil_Log(1, "MXPBCredentialHolderManager", "CredentialHolderStart.PortIn(line1)");
                        _system.CredentialHolderManager.CredentialHolderStart(rawLine);
                        createdAcEvent = true;
                        return createdAcEvent;
                    }
                    getValuesOfLockAndOpen_at = "340.000";

                    // General form: the parts are walked in order. A start part must therefore
                    // come before the name/value parts it governs, and the stop part comes after
                    // them.
                    LogFile.ACUtil_Log(3, "MXPBTcpListener", "Received: " + rawLine);

                    int cntLines2 = 0;
                    string[] rcvd2 = MyTcpClient.serverMessage_Split(rawLine, ref cntLines2);

                    LogFile.ACUtil_Log(3, "MXPBridgeConfigurationManager", "RcvdAy.Length: " + cntLines2.ToString());

                    // Event fields are collected into ac by parse_acmEvent as name/value parts
                    // arrive. Time, time source and reader id start as empty strings so that later
                    // lookups and log strings have a value even when those parts are missing.
                    MXPBridgeEventManager.AcmEvent ac = new MXPBridgeEventManager.AcmEvent();
                    ac.xpTime = "";
                    ac.xpTimeSource = "";
                    ac.doorRdrId = "";
                    // Lets the CONNECT_A2MX handling run at most once per received line, even if
                    // several parts follow that start marker.
                    bool tcpListenerSignalEX = false;
                    for (int i = 0; i < cntLines2; ++i) {
                        string rcvdi = rcvd2[i];
                        // Blank parts are skipped by the continue in the else branch.
                        if (rcvdi.Trim().Length > 0) {
                            LogFile.ACUtil_Log(3, "MXPBridgeConfigurationManager", "Processing: " + rcvdi);
                            // A start part sets the message type from the text after 'xPro.start',
                            // upper-cased and trimmed. Example: 'xPro.start.event' gives '.EVENT';
                            // the leading dot stays, and the type switch below matches on it.
                            int startIdx = rcvdi.IndexOf(STARTED_DLMTD);
                            if (startIdx >= 0) {
                                typeReceived = rcvdi.Substring(startIdx + STARTED_DLMTD.Length).ToUpper().Trim();
                                continue;
                            }
                            // A stop part triggers processing of everything gathered for .EVENT or
                            // .STATUS. The same part then also reaches the type switch below.
                            if (rcvdi.Contains("xPro.stop")) {
                                if (typeReceived == "CONNECT_A2MX" ||
                                    typeReceived == "SET_SLEEPMSEC" ||
                                    typeReceived == "SET_CONNECTMODE") {
                                    break;
                                } else if (typeReceived == ".EVENT" || typeReceived == ".STATUS") {
                                    string remoteIP_addr = "?";
                                    int remoteIP_port = 0;
                                    SharedFiles.myTools.getRemoteIPEndPt_Addr(_client.Client, ref remoteIP_addr, ref remoteIP_port);
                                    getValuesOfLockAndOpen_at = "390.000";
                                    LogFile.ACUtil_Log(2, "CreateEVENT", "(" + remoteIP_addr + ", " + remoteIP_port.ToString() + ") " + "Send: " + "\"<ACK>|\"");
                                    // An ACK is owed from here on; the finally block below writes
                                    // it.
                                    sendACK = true;
                                    char isOpen = 'F';
                                    char isLocked = 'F';
                                    getValuesOfLockAndOpen_at = "396.000";
                                    // Maps the event's reader id to a door id (lookup kind 2) and
                                    // then to a DoorItem. The DoorItem may be null, and door.Mode
                                    // is only set when it is not.
                                    string doorId = _system.ConfigurationManager.lookupReaderDoorOrCtrl(2, ac.doorRdrId);
                                    getValuesOfLockAndOpen_at = "398.000";
                                    DRAVAVEX.Plugin.DoorItem door = _system.ConfigurationManager.LookupItem<DoorItem>(doorId);
                                    getValuesOfLockAndOpen_at = "409.000";

                                    // Names containing ADMIT, such as 'OPERATIONS ADMIT', take the
                                    // message's own isOpen/isLocked values, and so does REJECT
                                    // while the deny test is on. Any other name is run through
                                    // getValuesOfLockAndOpen as both state and mode. Example:
                                    // 'UNLOCKED' matches no four-letter state prefix, so it gives
                                    // isOpen '?', isLocked 'F' and DoorMode.Unlocked.
                                    bool admitInEventName = ac.eventName.Equals("ADMIT");
                                    getValuesOfLockAndOpen_at = "409.010";
                                    admitInEventName = ac.eventName.Contains("ADMIT");
                                    getValuesOfLockAndOpen_at = "409.020";
                                    if (!admitInEventName && (!_alsoTestDeny || !ac.eventName.Equals("REJECT"))) {
                                        getValuesOfLockAndOpen_at = "409.030:" + ac.eventName;
                                        DoorMode doorMode = getValuesOfLockAndOpen(ac.eventName, ac.eventName, ref isOpen, ref isLocked);
                                        if (door != null) {
                                            door.Mode = doorMode;
                                        }
                                    } else {
                                        getValuesOfLockAndOpen_at = "409.040";
                                        // Only the first element of each converted value is kept
                                        // as the flag, and it is also stored in the matching
                                        // instance field.
                                        _isOpen = isOpen = (char)SharedFiles.myTools.strToByteAy(ac.isOpen)[0];
                                        getValuesOfLockAndOpen_at = "409.050";
                                        _isLocked = isLocked = (char)SharedFiles.myTools.strToByteAy(ac.isLocked)[0];
                                    }
                                    getValuesOfLockAndOpen_at = "422.000";
                                    // Door state is pushed to StateManager except for alarm
                                    // clears, rejects, forced-open and open-too-long events and
                                    // events whose type is '(none)'. Those events leave the
                                    // displayed door flags as they were.
                                    if (!ac.eventName.Equals("CLEAR ALARM") &&
                                        (!ac.eventName.Equals("REJECT") &&
                                         !ac.eventName.Equals("DoorForcedOpen") &&
                                          !ac.eventName.Equals("DoorOpenTooLong") &&
                                           !ac.eventType.Equals("(none)"))) {
                                        LogFile.ACUtil_Log(3, "rcvRqRply", "[#1] " + doorId + " Before doorSt(" + ac.eventName + "), doorMod(" + ac.eventName + "), isOpen(" + isOpen + "), isLocked(" + isLocked + ")");
                                        ACState doorAcSt = _system.StateManager.buildDoorACState(doorId, isOpen, isLocked);
                                        _system.StateManager.ACStateChanged(doorAcSt);
                                    }
                                    getValuesOfLockAndOpen_at = "436.000";
                                    LogFile.ACUtil_Log(3, "CreateEVENT", "(" + remoteIP_addr + ", " + remoteIP_port.ToString() + ")");

                                    // Set before event creation, so the method reports an event
                                    // even if CreateACEvent throws.
                                    createdAcEvent = true;
                                    try {
                                        if (ac.eventName.Equals("CLEAR ALARM")) {
                                            LogFile.ACUtil_Log(2, "MX_89_STATUS", "Before: Clearing Alarm for doorRdrId(" + ac.doorRdrId + ")");
                                        } else {
                                            LogFile.ACUtil_Log(2, "MX_89_STATUS", "Before: CreateACEvent() " + ac.eventName + ", doorRdrId(" + ac.doorRdrId + ")");
                                        }

                                        string onScreenEventName = "";

                                        try {
                                            onScreenEventName = ac.eventName;
                                            // With FOR_ACM._CONTAINSADMIT_affectsPLUGIN set, any
                                            // name containing ADMIT is handled as plain ADMIT.
                                            // Without it, only the exact name 'ADMIT' reaches that
                                            // case, and 'OPERATIONS ADMIT' reaches its own case.
                                            if (FOR_ACM._CONTAINSADMIT_affectsPLUGIN && onScreenEventName.Contains("ADMIT")) {
                                                onScreenEventName = "ADMIT";
                                            }

                                            LogFile.ACUtil_Log(2, "rcvRqAndRply", "switch (" + onScreenEventName + ")");
                                            // Maps the incoming event name to the event type
                                            // passed to CreateACEvent, and names without a case
                                            // create no event. AccessPtDisabled is reported as
                                            // DoorOpenTooLong.
                                            switch (onScreenEventName) {
                                                case "DoorForcedOpen":
                                                    LogFile.ACUtil_Log(3, "rcvRqAndRply", "Call CreateACEvent(_EV_DoorForcedOpen, ac[" + ac.ToString() + "]);");
                                                    _system.EventManager.CreateACEvent("DoorForcedOpen", ac);
                                                    break;
                                                case "DoorOpenTooLong":
                                                case "AccessPtDisabled":
                                                    LogFile.ACUtil_Log(3, "rcvRqAndRply", "Call CreateACEvent(_EV_DoorOpenTooLong, ac);");
                                                    _system.EventManager.CreateACEvent("DoorOpenTooLong", ac);
                                                    break;
                                                case "onConnectedStatus":
                                                case "ONCONNECTEDSTATUS":
                                                    LogFile.ACUtil_Log(2, "rcvRqAndRply", "{from.event:" + onScreenEventName + "} Call CreateACEvent(DoorControllerConnected, ac);");
                                                    _system.EventManager.CreateACEvent("DoorControllerConnected", ac);
                                                    sendACK = true;
                                                    break;
                                                case "UNLOCKED":
                                                    // The user id ends up empty for unlock and lock
                                                    // events whatever it was, so the created event
                                                    // carries no user.
                                                    if (ac.userId == "none") {
                                                        ac.userId = "";
                                                    }
                                                    ac.userId = "";
                                                    _system.EventManager.CreateACEvent("DoorUnlock", ac);
                                                    sendACK = true;
                                                    break;
                                                case "NORMAL":
                                                    if (ac.userId == "none") {
                                                        ac.userId = "";
                                                    }
                                                    ac.userId = "";
                                                    _system.EventManager.CreateACEvent("DoorLock", ac);
                                                    sendACK = true;
                                                    break;
                                                case "ADMIT":
                                                    // An ADMIT whose type is '(none)' is reported as a
                                                    // user-not-found denial instead of a grant.
                                                    if (ac.eventType.Equals("(none)")) {
                                                        _system.EventManager.CreateACEvent("AccessDeniedUserNotFound", ac);
                                                    } else {
                                                        _system.EventManager.CreateACEvent("AccessGranted", ac);
                                                    }
                                                    sendACK = true;
                                                    break;
                                                case "OPERATIONS ADMIT":
                                                    LogFile.ACUtil_Log(3, "MX_89_STATUS", "OPERATIONS ADMIT:CreateACEvent(AccessGranted, " + ac + ") ");
                                                    _system.EventManager.CreateACEvent("AccessGrantedNoC", ac);
                                                    sendACK = true;
                                                    break;
                                                case "REJECT":
                                                    // The same '(none)' rule applies to REJECT, which
                                                    // otherwise becomes a plain AccessDenied.
                                                    if (ac.eventType.Equals("(none)")) {
                                                        _system.EventManager.CreateACEvent("AccessDeniedUserNotFound", ac);
                                                    } else {
                                                        _system.EventManager.CreateACEvent("AccessDenied", ac);
                                                    }
                                                    sendACK = true;
                                                    break;
                                                case "CLEAR ALARM":
                                                    // Clearing an alarm updates the matching alarm
                                                    // record instead of creating an event. A null, empty
                                                    // or unparseable xpTime falls back to the current
                                                    // time.
                                                    MXPBridgeCommandManager._AC_didClearAlarm = true;
                                                    if (ac.xpTime == null) {
                                                        ac.xpTime = "";
                                                    }
                                                    if (ac.xpTimeSource == null) {
                                                        ac.xpTimeSource = "";
                                                    }
                                                    DateTime alarmTime = DateTime.Now;
                                                    if (!DateTime.TryParse(ac.xpTime, out alarmTime)) {
                                                        alarmTime = DateTime.Now;
                                                    }
                                                    // Passes the fixed text, state and priority values
                                                    // shown here to changeAlarmRecordinTable, with an
                                                    // empty assignee.
                                                    changeAlarmRecordinTable(ac.doorRdrId, "In Progress (AC)", 4, 1, alarmTime, "");
                                                    break;
                                                default:
                                                    break;
                                            }
                                        } catch (Exception ex) {
                                            // Errors from event creation are only logged, so the
                                            // status update and the ACK below still run.
                                            LogFile.ACUtil_Err("MX_89_STATUS", "DID: CreateACEvent() Exception: " + ex.Message);
                                        }

                                        getValuesOfLockAndOpen_at = "579.000";
                                        LogFile.ACUtil_Log(3, "MX_89_STATUS", "After: CreateACEvent() " + ac.eventName + ", doorRdrId(" + ac.doorRdrId + ")");
                                        LogFile.ACUtil_Log(3, "MX_89_STATUS", "Before: doChangeStatus(" + ac.eventName + ", " + ac.doorRdrId + ")");
                                        // Recomputes the ADMIT test: exact match by default,
                                        // substring match when the FOR_ACM flag is set.
                                        admitInEventName = ac.eventName.Equals("ADMIT");
                                        if (FOR_ACM._CONTAINSADMIT_affectsPLUGIN) {
                                            admitInEventName = ac.eventName.Contains("ADMIT");
                                        }
                                        // doChangeStatus is called without its own ACK, because
                                        // the finally block below sends one.
                                        if (!admitInEventName && !ac.eventName.Equals("REJECT") && !ac.eventType.Equals("(none)") && !onScreenEventName.Equals("CLEAR ALARM")) {
                                            doChangeStatus(ac.eventName, ac.doorRdrId, false);
                                        }
                                    } catch (Exception ex) {
                                        // An exception here is reported to the peer as a
                                        // PluginException line before the ACK.
                                        _streamWriter.WriteLine("PluginException == MX_89_STATUS: doorRdrId(" + ac.doorRdrId.ToString() + ") " + "Exception: " + ex.Message);
                                        _streamWriter.Flush();
                                        LogFile.ACUtil_Err("MX_89_STATUS", "doorRdrId(" + ac.doorRdrId.ToString() + ") " + "Exception: " + ex.Message);
                                    } finally {
                                        // The ACK goes out whether or not processing failed. A
                                        // failed write leaves sendACK true for the final attempt
                                        // at the end of the method.
                                        sendACK = !_streamWriter_WriteLine_ACK();
                                        LogFile.ACUtil_Log(3, "MX_89_STATUS", "Sent '<ACK>|' From finally (after Flush)");
                                    }
                                    getValuesOfLockAndOpen_at = "623.000";
                                }

                                getValuesOfLockAndOpen_at = "626.000";
                            }
                            getValuesOfLockAndOpen_at = "629.000";
                            if (_DBUGMSG2016SEP30) {
                                LogFile.ACUtil_Log(0, "DBMSEP30", "switch (" + typeReceived.ToString() + ")");
                            }
                            getValuesOfLockAndOpen_at = "632.000";
                            // Per-part handling for the current type. For .EVENT and .STATUS each
                            // name/value part is stored into ac, while the other types act on
                            // their own parts.
                            switch (typeReceived) {
                                case ".MXREQ_USERS":
                                    MXPBridgeConfigurationManager._in_FetchConfgMX = true;
                                    break;
                                case ".SET_CONNECTMODE":
                                    // The connect mode is read from the message field of this
                                    // part. A non-integer keeps the current mode and logs an
                                    // error.
                                    parse_acmEvent(ref ac, rcvdi);
                                    int retVal1 = 0;
                                    if (int.TryParse(ac.message, out retVal1)) {
                                        FOR_ACM._CUSTOM_CONNECTMODE = retVal1;
                                        LogFile.ACUtil_Log(2, "MXPBTcpListener", "\"SET_CONNECTMODE\" : (NEW ConnectMode: '" + (FOR_ACM.isNew_PLUGINCONNECTMODE(FOR_ACM._CUSTOM_CONNECTMODE) ? "NEW" : "ORIGINAL") + "')");
                                    } else {
                                        LogFile.ACUtil_Err("MXPBTcpListener", "\"SET_CONNECTMODE\" : (SAME ConnectMode: '" + (FOR_ACM.isNew_PLUGINCONNECTMODE(FOR_ACM._CUSTOM_CONNECTMODE) ? "NEW" : "ORIGINAL") + "')");
                                    }
                                    break;
                                // Re-establishes the outgoing connection. An existing one is
                                // closed and given 260 ms, then a new one is opened to
                                // ConnectionManager.sys_RemoteIP and sys_PortOut. On failure the
                                // host, port and caller id are stored in MyTcpClient's reconnect
                                // fields. A RefreshStatus command is then run with refreshing
                                // allowed.
                                case ".CONNECT_A2MX":
                                    if (!tcpListenerSignalEX) {
                                        LogFile.ACUtil_Log(2, "MXPBTcpListener", "\"CONNECT_A2MX\" : (line1)");
                                        if (MyTcpClient.isConnected("mtc88a")) {
                                            LogFile.ACUtil_Log(2, "MXPBTcpListener", "\"CONNECT_A2MX\" : Disconnect88(true)");
                                            MyTcpClient.Disconnect(true);
                                            Thread.Sleep(260);
                                        }
                                        if (!MyTcpClient.isConnected("mtc88b")) {
                                            string hostName = null;
                                            int port = 0;
                                            MXPBridgeConnectionManager._sys_RemoteIP_methodIn = "recvReqAndReply()";
                                            hostName = _system.ConnectionManager.sys_RemoteIP;
                                            port = _system.ConnectionManager.sys_PortOut;
                                            LogFile.ACUtil_Log(2, "MXPBTcpListener", "\"CONNECT_A2MX\" : attempt connection to " + hostName + ", " + port.ToString());

                                            if (!MyTcpClient.Connect(hostName, port, _system, "reqConnect" + port.ToString())) {
                                                MyTcpClient._reConnect_hostName = hostName;
                                                MyTcpClient._reConnect_port = port;
                                                MyTcpClient._reConnect_callerId = "reReqConnect" + port.ToString();
                                            }
                                        }

                                        tcpListenerSignalEX = true;
                                        MXPBridgeCommandManager._allowRefreshStatus = true;
                                        _system.CommandManager.ExecuteCommand_worker("", "RefreshStatus");
                                    }
                                    break;
                                case ".EVENT":
                                case ".STATUS":
                                    getValuesOfLockAndOpen_at = "715.000";
                                    parse_acmEvent(ref ac, rcvdi);
                                    getValuesOfLockAndOpen_at = "717.000";
                                    break;
                                default:
                                    break;
                            }
                            getValuesOfLockAndOpen_at = "740.000";
                            if (_DBUGMSG2016SEP30) {
                                LogFile.ACUtil_Log(0, "DBMSEP30", "endswitch (" + typeReceived.ToString() + ")");
                            }
                            getValuesOfLockAndOpen_at = "742.000";
                        } else {
                            continue;
                        }
                    }
                    getValuesOfLockAndOpen_at = "744.000";

                }
                getValuesOfLockAndOpen_at = "747.000";
            } catch (Exception e) {
                // Logs both stage markers. The first is this method's local one; the second holds
                // whatever stage the static converters last reached, which may come from an
                // earlier call.
                LogFile.ACUtil_Log(3, "MXPBTcpListener", "recvReqAndReply(" + getValuesOfLockAndOpen_at + "." + MyTcpListener.getValuesOfLockAndOpen_at + ") " + "Exception: " + e.Message);
            }
            if (_DBUGMSG2016SEP30) {
                LogFile.ACUtil_Log(0, "DBMSEP30", "end.recvReqAndReply()");
            }
            if (sendACK) {//same as (typeReceived != null) b/c sendAck should not be true here
                sendACK = !_streamWriter_WriteLine_ACK();
            }
            // False for door requests and for lines without a completed .EVENT or .STATUS stop
            // part.
            return createdAcEvent;
        }

        public delegate int ProcessGetInt(int intID);
        /// <summary>
        /// Returns the text between the first occurrence of paramStartsWith and the next
        /// paramEndsWith after it, or "" if either is missing. Example: ("id=", ";", "x id=42; y")
        /// finds the start at 2 and searches from 5, finding ';' at 7, so the length is 2 and the
        /// result is "42".
        /// </summary>
        private static string grabParam(string paramStartsWith, string paramEndsWith, string receivedStr) {
            int strIdxSig = receivedStr.IndexOf(paramStartsWith);
            if (strIdxSig < 0) {
                return "";
            }
            int strIdxSigEnd = receivedStr.IndexOf(paramEndsWith, strIdxSig + paramStartsWith.Length);
            if (strIdxSigEnd < 0) {
                return "";
            }
            int len = strIdxSigEnd - (strIdxSig + paramStartsWith.Length);
            return receivedStr.Substring(strIdxSig + paramStartsWith.Length, len);
        }

        /// <summary>
        /// Stores one 'name&lt;separator&gt;value' part, split on FOR_ACM._TILDE_CHR, into the
        /// matching AcmEvent field. Parts with fewer than two pieces and unknown names leave
        /// acmEvent unchanged. Pieces after the second are ignored, names match case-sensitively,
        /// and a repeated name overwrites the earlier value.
        /// </summary>
        public void parse_acmEvent(ref MXPBridgeEventManager.AcmEvent acmEvent, string rawLine) {
            string[] piThing2 = rawLine.Split(new char[] { FOR_ACM._TILDE_CHR });
            if (piThing2.Length < 2) {
                return;
            }
            const string argName_xpTime = "xpTime";
            const string argName_doorId = "doorId";
            const string argName_doorRdrId = "doorRdrId";
            const string argName_userId = "userId";
            const string argName_eventName = "eventName";
            const string argName_eventType = "eventType";
            const string argName_message = "message";
            const string argName_isOpen = "isOpen";
            const string argName_isLocked = "isLocked";
            const string argName_badge = "badge";
            string argName = piThing2[0];
            switch (argName) {
                case argName_xpTime:
                    // The xpTime value is split again on '~' into time and source; without a
                    // second piece the source is 'UNKNOWN'.
                    string[] whereTime = piThing2[1].Split(new char[] { '~' });
                    acmEvent.xpTime = (whereTime.Length >= 1) ? whereTime[0] : DateTime.Now.ToString();
                    acmEvent.xpTimeSource = (whereTime.Length >= 2) ? whereTime[1] : "UNKNOWN";
                    break;
                case argName_doorId:
                    acmEvent.doorId = piThing2[1];
                    break;
                case argName_doorRdrId:
                    acmEvent.doorRdrId = piThing2[1];
                    break;
                case argName_userId:
                    acmEvent.userId = piThing2[1];
                    break;
                case argName_eventName:
                    acmEvent.eventName = piThing2[1];
                    break;
                case argName_eventType:
                    acmEvent.eventType = piThing2[1];
                    break;
                case argName_message:
                    acmEvent.message = piThing2[1];
                    break;
                case argName_isOpen:
                    acmEvent.isOpen = piThing2[1];
                    break;
                case argName_isLocked:
                    acmEvent.isLocked = piThing2[1];
                    break;
                case argName_badge:
                    acmEvent.badge = piThing2[1];
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Stage marker written by the static door-state converters and read by recvReqAndReply's
        /// exception log. Being static, it is shared across instances and threads.
        /// </summary>
        static string getValuesOfLockAndOpen_at = "x";
        /// <summary>
        /// Finds the first alarm whose source maps to doorReader and updates its text, state,
        /// priority, time and assignee. If none matches, it only logs.
        /// </summary>
        private void changeAlarmRecordinTable(string doorReader, string text, int state, int priority, DateTime time, string assignedTo) {
            IAlarmClient alarmClient = null;
            // getAlarmAy returns the alarm lines and, through the ref argument, the client used to
            // fetch each full alarm.
            AlarmLine[] alarmAy = _system.CommandManager.getAlarmAy(ref alarmClient);
            VideoOS.Platform.Data.Alarm foundItem = null;
            foreach (AlarmLine alarmAyi in alarmAy) {
                VideoOS.Platform.Data.Alarm alarm_record = null;
                // A failed fetch ends the search, leaving the remaining alarms unchecked.
                try {
                    alarm_record = alarmClient.Get(alarmAyi.Id);
                } catch (Exception e) {
                    LogFile.ACUtil_Log(2, "MXPBCmdMngr", "EXCEPTION1: " + e.Message);
                    break;
                }

                try {
                    string source = alarm_record.EventHeader.Source.Name;
                    // Maps the alarm's source name to a door or access point id (lookup kind 3)
                    // and compares it with doorReader; the first match wins.
                    string doorAccPt = _system.ConfigurationManager.lookupReaderDoorOrCtrl(3, source);
                    LogFile.ACUtil_Log(3, "chngAlarmRec", "doorAccPt(" + doorAccPt + ") from lookupReaderDoorOrCtrl(_cAcPtDoor, '" + source + "')");

                    if (doorAccPt != null && doorAccPt.Equals(doorReader)) {
                        foundItem = alarm_record;
                        break;
                    }

                } catch (Exception e) {
                    LogFile.ACUtil_Log(2, "MXPBCmdMngr", "EXCEPTION2: " + e.Message);
                }
            }

            if (foundItem == null) {
                LogFile.ACUtil_Log(2, "MXPBCmdMngr", "No alarm found for doorReader(" + doorReader + ")");
                return;
            }

            // step_at is logged in the finally block, so the log shows the last step reached.
            // Exceptions are not caught here; they reach the caller, where recvReqAndReply logs
            // them.
            string step_at = "0000";
            Guid alarmId = foundItem.EventHeader.ID;
            try {
                step_at = "0001";
                // The update goes through a separate alarm client obtained for the master site's
                // server.
                IAlarmClient alarmClient1 = _system.CommandManager._alarmClientManager.GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
                step_at = "0002";
                alarmClient1.GetHeader(alarmId);

                step_at = "0003";
                alarmClient1.UpdateAlarm(alarmId, text, state, priority, time, assignedTo);
                step_at = "okay";
            } finally {
                LogFile.ACUtil_Log(2, "MXPBCmdMngr", step_at + ": UpdateAlarm(" + alarmId.ToString() + ", '" + text + "', " + state.ToString() + ", " + priority.ToString() + ", " + time.ToShortDateString() + ", " + ((assignedTo == null) ? "null" : ("'" + assignedTo + "'")) + ")");
            }
        }
        /// <summary>
        /// Applies one door report line to its DoorItem and to StateManager. Example: with field 2
        /// 'D1', field 6 'OPENED' and field 7 'NORMAL', door D1 gets DoorMode.Locked and the pushed
        /// state has isOpen 'T' and isLocked 'T'. Lines with fewer than eight fields and unknown
        /// doors are logged and skipped.
        /// </summary>
        private void changeDoorStateFromMX(string rawLine) {

            // Field 2 is the controller name, used directly as the door item id; field 6 is the
            // door state and field 7 the mode. The other fields are ignored.
            string[] tmp = rawLine.Split(new char[] { FOR_ACM._TILDE_CHR });
            if (tmp.Length >= 8) {
                string phyCtrlName = tmp[2];
                string drstate = tmp[6];
                string drmode = tmp[7];

                DRAVAVEX.Plugin.DoorItem door = _system.ConfigurationManager.LookupItem<DoorItem>(phyCtrlName);
                if (door == null)
                {
                    LogFile.ACUtil_Log(3, "chngDrStFromMX", "[#3] " + phyCtrlName + " not found as a door item.");
                    return;
                }
                char isOpen = 'F';
                char isLocked = 'F';

                door.Mode = getValuesOfLockAndOpen(drstate, drmode, ref isOpen, ref isLocked);

                LogFile.ACUtil_Log(3, "chngDrStFromMX", "[#3] " + phyCtrlName + " Before doorSt(" + drstate + "), doorMod(" + drmode + "), isOpen(" + isOpen + "), isLocked(" + isLocked + ")");
                ACState doorSt = _system.StateManager.buildDoorACState(phyCtrlName, isOpen, isLocked);
                _system.StateManager.ACStateChanged(doorSt);

            } else {
                LogFile.ACUtil_Err("chngDrStFromMX", "[#3] Warning: (crAy.Length[" + tmp.Length + "] < 8)");
            }
        }


        /// <summary>
        /// Updates a door's mode and pushed state from a status name, finding the door through its
        /// reader id. Problems found before the door lookup succeeds are reported to the peer as
        /// '&lt;error: ...&gt;|' lines, while later exceptions are only logged.
        /// </summary>
        private void doChangeStatus(string doorMode, string doorRdrId, bool sendACK) {
            string remoteIP = "?";
            int remoteIP_port = 0;
            if (_client == null || _client.Client == null) {
                LogFile.ACUtil_Err("ReportSTATUS", "doChangeStatus(_client == null)");
                _streamWriter.WriteLine("<error: _client == null>|");
                _streamWriter.Flush();
                return;
            }
            if (_client.Client == null) {
                LogFile.ACUtil_Err("ReportSTATUS", "doChangeStatus(_client.Client == null)");
                _streamWriter.WriteLine("<error: _client.Client == null>|");
                _streamWriter.Flush();
                return;
            }
            SharedFiles.myTools.getRemoteIPEndPt_Addr(_client.Client, ref remoteIP, ref remoteIP_port);
            LogFile.ACUtil_Log(3, "ReportSTATUS", "(" + remoteIP + ", " + remoteIP_port.ToString() + ")");

            LogFile.ACUtil_Log(2, "ReportSTATUS", "Process<" + doorMode + "><" + doorRdrId + ">");
            try {
                if (_system == null) {
                    LogFile.ACUtil_Err("ReportSTATUS", "doChangeStatus(" + doorRdrId + ") _system == null");
                    _streamWriter.WriteLine("<error: _system == null>|");
                    _streamWriter.Flush();
                    return;
                }
                string doorId = _system.ConfigurationManager.lookupReaderDoorOrCtrl(2, doorRdrId);
                DRAVAVEX.Plugin.DoorItem door = _system.ConfigurationManager.LookupItem<DoorItem>(doorId);
                // A reader id with no configured door stops here with an error line to the peer.
                if (door == null) {
                    LogFile.ACUtil_Err("ReportSTATUS", "doChangeStatus(" + doorRdrId + ", " + doorId + ") door == null");
                    _streamWriter.WriteLine("<error: door lookup failed>|");
                    _streamWriter.Flush();
                    return;
                }
                char isOpen = 'F';
                char isLocked = 'F';
                // The check is case-insensitive. Names containing ADMIT, DOORFORCEDOPEN or
                // DOOROPENTOOLONG keep the 'F'/'F' defaults and leave door.Mode unchanged; other
                // names are used as both state and mode. Example: 'NORMAL' gives isOpen '?',
                // isLocked 'T' and DoorMode.Locked.
                if (!doorMode.ToUpper().Contains("ADMIT") &&
                    !doorMode.ToUpper().Contains("DoorForcedOpen".ToUpper()) &&
                    !doorMode.ToUpper().Contains("DoorOpenTooLong".ToUpper())) {


                    door.Mode = getValuesOfLockAndOpen(doorMode.Trim(), doorMode.Trim(), ref isOpen, ref isLocked);
                    LogFile.ACUtil_Log(3, "doChangeStatus", "[#4.2] " + "doorMod(" + doorMode.Trim() + "), isOpen(" + isOpen + "), isLocked(" + isLocked + "), drstateUsed(" + doorMode.Trim() + ")");
                }


                // Forced-open and open-too-long names do not push a state here, while an ADMIT
                // name still pushes the 'F'/'F' defaults.
                if (!doorMode.ToUpper().Contains("DoorForcedOpen".ToUpper()) &&
                    !doorMode.ToUpper().Contains("DoorOpenTooLong".ToUpper())) {
                    LogFile.ACUtil_Log(3, "doChangeStatus", "[#2] " + door.Id + "  Before doorSt(" + doorMode.Trim() + "), doorMod(" + doorMode.Trim() + "), isOpen(" + isOpen + "), isLocked(" + isLocked + ")");
                    ACState doorSt = _system.StateManager.buildDoorACState(door.Id, isOpen, isLocked);
                    _system.StateManager.ACStateChanged(doorSt);
                }

                // The only call in this file passes false, so this ACK is skipped and
                // recvReqAndReply sends its own.
                if (sendACK) {
                    _streamWriter.WriteLine("<ACK>|");
                    _streamWriter.Flush();
                }
            } catch (ObjectDisposedException e) {
                // Errors such as a closed stream are logged and swallowed, so the caller goes on
                // to its own ACK.
                LogFile.ACUtil_Err("ReportSTATUS", "ObjectDisposedException: " + e.Message);
                return;
            } catch (IOException e) {
                LogFile.ACUtil_Err("ReportSTATUS", "IOException: " + e.Message);
                return;
            } catch (Exception e) {
                LogFile.ACUtil_Err("ReportSTATUS", "Exception: " + e.Message);
                return;
            }
            LogFile.ACUtil_Log(3, "ReportSTATUS", "(" + remoteIP + ", " + remoteIP_port.ToString() + ")");
        }

        /// <summary>
        /// When true, REJECT events take their flags from the message as ADMIT events do. It is
        /// flipped by the TellPluginToggleTest1 request.
        /// </summary>
        private static bool _alsoTestDeny = false;
        /// <summary>
        /// Flipped together with _alsoTestDeny by the same test request.
        /// </summary>
        public static bool _doDoorAlarmState = false;
        /// <summary>
        /// Sets isOpen from the door state string and isLocked from the door mode string, then
        /// returns the mode. The physical state and the status id found along the way are dropped.
        /// Flags are 'T', 'F', 'L' for lockdown or '?' when unrecognized. Example: state 'OPENED'
        /// with mode 'LOCKDOWN' gives isOpen 'T', isLocked 'L' and DoorMode.Lockedown.
        /// </summary>
        public static DoorMode getValuesOfLockAndOpen(string doorState, string doorMode, ref char isOpen, ref char isLocked) {
            getValuesOfLockAndOpen_at = "gVOLAO.100";
            string doorStatusId = "";
            getValuesOfLockAndOpen_at = "gVOLAO.300";
            DoorStateFromString(doorState, ref isOpen);
            getValuesOfLockAndOpen_at = "gVOLAO.500";
            return DoorModeFromString(doorMode, ref isLocked, ref doorStatusId);
        }


        /// <summary>
        /// This function converts a string to the corresponding DoorState enum value
        /// If not parseable Unknow is returned
        /// </summary>
        public static DoorPhysicalState DoorStateFromString(string doorState, ref char isOpen) {

            // Only the first four characters are compared, case-sensitively, so 'OPENED' and
            // 'OPENING' both count as open, and 'CLOSED' and 'CLOSING' as closed. A null or
            // shorter string returns Unknown and leaves isOpen as the caller set it, while a
            // longer unrecognized one sets '?'.
            const int lenToSubStr = 4;
            getValuesOfLockAndOpen_at = "gVOLAO.310";
            if (doorState == null || doorState.Length < (4)) {
                return DoorPhysicalState.Unknown;
            }
            string doorStateTrunc = doorState.Substring(0, lenToSubStr);
            getValuesOfLockAndOpen_at = "gVOLAO.330";
            if (doorStateTrunc.Equals("CLOSED".Substring(0, lenToSubStr))) {
                getValuesOfLockAndOpen_at = "gVOLAO.335";
                isOpen = 'F';
                return DoorPhysicalState.Closed;
            } else if (doorStateTrunc.Equals("LOCKDOWN".Substring(0, lenToSubStr))) {
                getValuesOfLockAndOpen_at = "gVOLAO.335B";
                // Lockdown counts as physically closed but is flagged 'L' rather than 'F'.
                isOpen = 'L';
                return DoorPhysicalState.Closed;
            } else if (doorStateTrunc.Equals("CLOSED".Substring(0, lenToSubStr))) {
                getValuesOfLockAndOpen_at = "gVOLAO.335";
                isOpen = 'F';
                return DoorPhysicalState.Closed;
            }
            getValuesOfLockAndOpen_at = "gVOLAO.340";
            if (doorStateTrunc.Equals("OPENED".Substring(0, lenToSubStr))) {
                isOpen = 'T';
                return DoorPhysicalState.Open;
            }
            getValuesOfLockAndOpen_at = "gVOLAO.350";
            // 'FAULT' truncates to 'FAUL', so a value such as 'FAULTY' also matches.
            if (doorStateTrunc.Equals("FAULT".Substring(0, lenToSubStr))) {
                isOpen = '?';
                return DoorPhysicalState.Fault;
            }
            getValuesOfLockAndOpen_at = "gVOLAO.360";
            isOpen = '?';
            return DoorPhysicalState.Unknown;
        }

        /// <summary>
        /// This function converts a string to the corresponding DoorMode enum value
        /// If not parseable Unknow is returned
        /// </summary>
        public static DoorMode DoorModeFromString(string doorMode, ref char isLocked, ref string doorStatusId) {
            // Unlike the state parser, the mode must match exactly and case-sensitively, apart
            // from the ADMIT collapse when FOR_ACM._CONTAINSADMIT_affectsPLUGIN is set. A null
            // mode returns Unknown, fills doorStatusId from DoorItem.GetDoorMode and leaves
            // isLocked unchanged. Other unmatched values set isLocked to '?' and leave
            // doorStatusId as it was.
            DoorMode doorMode2 = DoorMode.Unknown;
            getValuesOfLockAndOpen_at = "gVOLAO.510";
            if (doorMode == null) {
                getValuesOfLockAndOpen_at = "gVOLAO.580";
                doorStatusId = DoorItem.GetDoorMode(doorMode2);
                getValuesOfLockAndOpen_at = "gVOLAO.590";
                return doorMode2;

            }
            getValuesOfLockAndOpen_at = "gVOLAO.530";
            string doorMode3 = doorMode;
            if (FOR_ACM._CONTAINSADMIT_affectsPLUGIN && doorMode3.Contains("ADMIT")) {
                doorMode3 = "ADMIT";
            }
            getValuesOfLockAndOpen_at = "gVOLAO.540";
            switch (doorMode3) {
                case "LOCKDOWN":
                    getValuesOfLockAndOpen_at = "gVOLAO.550A";
                    isLocked = 'L';
                    return DoorMode.Lockedown;
                // An admit maps to the same unlocked mode and 'F' flag as UNLOCKED.
                case "ADMIT":
                case "UNLOCKED":
                    getValuesOfLockAndOpen_at = "gVOLAO.550";
                    isLocked = 'F';
                    return DoorMode.Unlocked;
                case "NORMAL":
                    getValuesOfLockAndOpen_at = "gVOLAO.560";
                    isLocked = 'T';
                    return DoorMode.Locked;
            }
            getValuesOfLockAndOpen_at = "gVOLAO.570";
            isLocked = '?';
            getValuesOfLockAndOpen_at = "gVOLAO.571";
            return DoorMode.Unknown;
        }

    }
}
