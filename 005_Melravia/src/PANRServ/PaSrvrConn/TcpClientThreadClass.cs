/*
 * Bridges a STOMP-over-websocket event feed to a plain TCP output port. RunThread calls
 * StartGettingMessages again and again, and each call is one session. A session opens a websocket,
 * subscribes to four tenant topics once it opens, and sends each received frame to one of four
 * handlers chosen by its destination. The handlers open the TCP client on demand through Connect,
 * build angle-bracketed lines ending in '|', and write them to the TCP stream. Between messages
 * the session loop sends heartbeats, a one-off test message and any delayed messages that are due,
 * with _wsOnMessageLock keeping the handlers and the loop from writing at the same time.
 */
using Melravia.PureAccess.ADPod.Common;
using Melravia.PureAccess.ADPod.Entity.Common;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Melravia.PureAccess.ADPod.Entity.StompProtocol;
using Newtonsoft.Json;
using PANRServ.Subscription;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Windows.Forms;
using WebSocketSharp;


namespace PANRServ.PaSrvrConn {
    /// <summary>
    /// One instance owns one TCP output connection and runs sessions on the thread that calls
    /// RunThread. Settings and cross-session state are static fields read and written by FrmMain.
    /// </summary>
    public class TcpClientThreadClass {

        /// <summary>
        /// Connect sets these four fields together and CloseTcpClient clears them.
        /// IsTcpClientConnected needs all of them before anything is written.
        /// </summary>
        private TcpClient          _client;
        private NetworkStream      _stream;
        private StreamReader       _streamReader;
        private StreamWriter       _streamWriter;

        /// <summary>
        /// When this is non-null, the session loop writes it to the TCP port on its next pass and
        /// then sets it back to null.
        /// </summary>
        public static string _messageForOutputPort = null;


        /// <summary>
        /// Sent as the host header of the STOMP CONNECT frame in OnWsOpen.
        /// </summary>
        public static string _host;
        /// <summary>
        /// Maps each topic string to its type for OnMessage. That lookup takes the destination text
        /// from its first "access" to the end, so only an exact key match is found. A destination
        /// that matches no key makes the indexer throw.
        /// </summary>
        private static readonly Dictionary<string, SubscriptionType> SubscriptionTopics = new Dictionary<string, SubscriptionType>()
        {
            {SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ACTIVITY),    SubscriptionType.ACTIVITY      },
            {SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ALERT),       SubscriptionType.ALERT         },
            {SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.OPEN_STATUS), SubscriptionType.OPEN_STATUS   },
            {SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.CONNECTED),   SubscriptionType.CONNECTED     },
        };

        public static string _websocketsUrl = "";
        /// <summary>
        /// Starts as "1" and is replaced by the GetTenant reply. It goes into the subscription ids,
        /// the destinations and the onConnectedStatus line.
        /// </summary>
        public static string _tenantId = "1";
        public static string _userId = "";
        /// <summary>
        /// Starts as "?", so the first session finds it different from _userId and fetches the
        /// tenant. After a successful fetch it holds a converted form of _userId, and any later
        /// session fetches again while the two strings differ.
        /// </summary>
        public static string _userId_onLastLogin = "?";
        public static string _username = "";
        public static string _password = "";

        /// <summary>
        /// Holds delayed lines that HandleAlertMessage (REX) and HandleActivityMessage (ADMIT) add
        /// while holding _wsOnMessageLock. The session loop drains it under the same lock.
        /// </summary>
        public static List<MessageToSendAt> MessageToSendAtList = new List<MessageToSendAt>();

        /// <summary>
        /// Remembers the last timezone text and the index of the system time zone found for it. The
        /// scan over TimeZoneInfo.GetSystemTimeZones then runs again only when the incoming text
        /// changes.
        /// </summary>
        private static SystemTimeZoneWithIndex _systemTimeZoneWithIndex = new SystemTimeZoneWithIndex("", 0);

        /// <summary>
        /// RunThread and the session loop read this flag. When it is false, the current session
        /// closes the websocket and RunThread stops starting new sessions.
        /// </summary>
        public static bool _allowWebsocketToRun = true;

        public static int     _reopenWebsocketEveryXSeconds = 60;
        /// <summary>
        /// Static initializers run in textual order, so _reopenWebsocketEveryXSeconds is already 60
        /// here. StartGettingMessages moves this time forward after each connect.
        /// </summary>
        public static DateTime _reopenWebsocket = DateTime.Now.AddSeconds(_reopenWebsocketEveryXSeconds);
        /// <summary>
        /// Shared by the websocket's OnMessage handler and the session loop. Both write to
        /// _streamWriter and touch MessageToSendAtList, and only one of them may do so at a time.
        /// </summary>
        private        object _wsOnMessageLock = new object();

        /// <summary>
        /// Looks up the cached timezone table by label, trimmed and case-insensitive, and returns
        /// that row's hour difference as a double. DefaultHours comes back when there is no cache,
        /// no matching label, or a value that will not parse. For example, a row labelled " est "
        /// with difference "-5" returns -5.0 for input "EST". The input must be non-null because
        /// Trim is called on it first.
        /// </summary>
        public static double GetTimezoneTabHours(string timezoneStr_Data, double DefaultHours)
        {
            timezoneStr_Data = timezoneStr_Data.Trim().ToUpper();
            if (_timeZoneCACHE?.Result != null)
            {
                foreach (var timezone_line in _timeZoneCACHE.Result)
                {
                    if (timezone_line.label.Trim().ToUpper().Equals(timezoneStr_Data))
                    {
                        double ret = DefaultHours;
                        // double.TryParse without a culture argument uses the current culture. A
                        // fractional difference therefore parses only with that culture's decimal
                        // separator.
                        if (double.TryParse(timezone_line.greenwichHourDiff, out ret)) return ret;
                        else return DefaultHours;
                    }
                }
            }
            return DefaultHours;
        }


        /// <summary>
        /// ipAddress and port are the TCP output endpoint. They are passed to every session and,
        /// from there, to every Connect.
        /// </summary>
        public void RunThread(string ipAddress, int port)
        {
            // Each StartGettingMessages is one session; it runs again until the user stops the
            // websocket or the app closes. Without a Pure Access Url the websocket url is relative
            // and the WebSocket constructor throws before StartGettingMessages' own try; only this
            // thread ends.
            try { do StartGettingMessages( ipAddress, port); while (_allowWebsocketToRun && !FrmMain._appClosing); }
            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "url='" + (_websocketsUrl ?? "null") + "' Exception: " + e.Message);
            }
        }


        /// <summary>
        /// TcpClient.Connected reflects the last socket operation. A peer that has gone away can
        /// still read as connected until a write fails, and the handlers' catch blocks then close
        /// the client.
        /// </summary>
        private bool IsTcpClientConnected()
        {
            return _client != null && _client.Connected && _stream != null && _streamReader != null && _streamWriter != null;
        }


        /// <summary>
        /// Read only by GetTimezoneTabHours, and nothing in this class assigns it. While it or its
        /// Result is null, every lookup returns the default.
        /// </summary>
        public static Timezone _timeZoneCACHE = null;

        /// <summary>
        /// These two values are passed as the first argument of UpdateStatusLine for the timezone
        /// trace lines in HandleActivityMessage. Elsewhere the class passes literal values 1 to 3.
        /// </summary>
        private static int dbugTz2 = 4;
        private static int dbugTz3 = 5;


        /// <summary>
        /// Returns "&lt;date&gt;&lt;time&gt;", where the date uses the current culture's short
        /// pattern and the time is 24-hour, e.g. 2:05:09 PM becomes "&lt;...&gt;&lt;14:05:09&gt;".
        /// With FrmMain._checkBoxOutputSysDate set, the given time is replaced by the build time. A
        /// delayed line then carries the time it was built, not its later send time.
        /// </summary>
        public static string DateAndTime(DateTime dateTimeNow)
        {
            if (FrmMain._checkBoxOutputSysDate)
            {
                dateTimeNow = DateTime.Now;
            }
            string dateStr = dateTimeNow.ToShortDateString();
            string timeStr = dateTimeNow.ToString("HH:mm:ss");
            return "<" + dateStr + "><" + timeStr + ">";
        }


        /// <summary>
        /// Converts a UTC wall-clock time to local time using the current offset. For example,
        /// input 12:00 when UtcNow is 12:05 and Now is 14:05 gives a difference of -5 minutes and
        /// returns 14:00. The offset in force at that earlier instant is not used.
        /// </summary>
        private static DateTime UTimeToLocalTime(DateTime universalTime)
        {
            TimeSpan diff = universalTime - DateTime.UtcNow;
            return DateTime.Now.AddSeconds(diff.TotalSeconds);
        }


        /// <summary>
        /// Opens a fresh TcpClient, which connects synchronously in its constructor, and wraps its
        /// stream in a reader and a writer. It returns IsTcpClientConnected with an empty
        /// erMessage. Any exception is logged and returned as false, with erMessage prefixed by the
        /// exception kind.
        /// </summary>
        private bool Connect(string ipAddress, int port, out string erMessage)
        {

            try
            {
                this._client = new TcpClient(ipAddress, port);
                this._stream = _client.GetStream();

                this._streamReader = new StreamReader(_stream);
                this._streamWriter = new StreamWriter(_stream);

                erMessage = "";
                return this.IsTcpClientConnected();
            }

            catch (ArgumentNullException e)
            {
                LogUtil.Error(e.Message, e);
                erMessage = "ArgumentNullException: " + e.Message;
                return false;
            }
            catch (SocketException e)
            {
                LogUtil.Error(e.Message, e);
                erMessage = "SocketException: " + e.Message;
                return false;
            }

            catch (Exception e)
            {
                LogUtil.Error(e.Message, e);
                erMessage = "Exception: " + e.Message;
                return false;
            }
        }


        /// <summary>
        /// The handlers' catch blocks call this after a failed write or build. Nulling the reader,
        /// writer and client makes IsTcpClientConnected false, so the next message reconnects
        /// through Connect.
        /// </summary>
        public void CloseTcpClient()
        {
            try
            {
                _streamReader?.Close();
                _streamWriter?.Close();

                _client?.Close();

                _streamReader  = null;
                _streamWriter  = null;

                _client        = null;
            }
            catch (Exception e) {
                LogUtil.Error(e.Message, e);
            }
        }



        /// <summary>
        /// Runs one websocket session. It wires the handlers, fetches the tenant if needed,
        /// connects, and then loops until a heartbeat fails, the socket dies, or the user stops it.
        /// The WebSocket constructor runs outside the try, so its exceptions go to RunThread.
        /// Everything later either returns normally or is reported and returns, and finally closes
        /// the socket.
        /// </summary>
        public void StartGettingMessages(string ipAddress, int port)
        {
            // Sends STOMP CONNECT, waits three seconds so the server can answer before any
            // SUBSCRIBE, then subscribes in the order ACTIVITY, ALERT, CONNECTED, OPEN_STATUS.
            // With tenant "1", the activity id is "tenant-activity-1" and the destination is
            // "/topic/tenant-1-" followed by the activity topic. The sleep blocks whichever thread
            // raised OnOpen.
            void OnWsOpen(object sender, EventArgs e)
            {
                WebSocket openedWs = sender as WebSocket;
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Websocket connection opened");

                var serializer = new StompMessageSerializer();
                var connectMessage = new StompMessage("CONNECT")
                {
                    ["accept-version"] = "1.2",
                    ["host"] = _host
                };

                // The CONNECT frame is built first, but nothing is sent unless the socket is still
                // open.
                if (openedWs == null || !openedWs.IsAlive)
                {
                    return;
                }

                openedWs.Send(serializer.Serialize(connectMessage));
                Thread.Sleep(3000);

                var subscribeActivity = new StompMessage("SUBSCRIBE")
                {
                    ["id"] = "tenant-activity-" + _tenantId,
                    ["destination"] = "/topic/tenant-" + _tenantId + "-" + SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ACTIVITY)
                };
                openedWs.Send(serializer.Serialize(subscribeActivity));

                var subscribeAlert = new StompMessage("SUBSCRIBE")
                {
                    ["id"] = "tenant-alert-" + _tenantId,
                    ["destination"] = "/topic/tenant-" + _tenantId + "-" + SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.ALERT)
                };
                openedWs.Send(serializer.Serialize(subscribeAlert));

                var subscribeConnected = new StompMessage("SUBSCRIBE")
                {
                    ["id"] = "tenant-connected-" + _tenantId,
                    ["destination"] = "/topic/tenant-" + _tenantId + "-" + SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.CONNECTED)
                };
                openedWs.Send(serializer.Serialize(subscribeConnected));

                var subscribeStatus = new StompMessage("SUBSCRIBE")
                {
                    ["id"] = "tenant-status-" + _tenantId,
                    ["destination"] = "/topic/tenant-" + _tenantId + "-" + SubscriptionTopic.GetSubscriptionTopic(SubscriptionType.OPEN_STATUS)
                };
                openedWs.Send(serializer.Serialize(subscribeStatus));
            }

            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "StartGettingMessages(BEGIN)");

            // The first heartbeat is due 10 seconds into the session, and each later one 60
            // seconds after the last.
            DateTime switchDT = DateTime.Now.AddSeconds(10);
            long loop_count = 0;
            // Captured by the OnClose and OnError lambdas, which run on the websocket's threads.
            // The session loop reads them to decide when to restart.
            bool wsOnClose = false;
            bool wsOnError = false;


            using (var ws = new WebSocket(_websocketsUrl))
            {
                // A copy of the url for the catch block's message.
                string Url = "none";
                try
                {
                    // Set to 5 before each dispatch and passed with the literal 5. In every
                    // handler numRetriesAvailable therefore equals NUMBER_OF_RETRIES, and the
                    // outgoing line is rebuilt for each message.
                    int numRetriesAvailable;
                    // Shared by all messages in one session. Each handler gets the previous value
                    // and returns the new one, and a failed reconnect shows the previous value as
                    // "did not send".
                    string messageOutServerConnection = "(this string is set later)";

                    Url = _websocketsUrl;

                    loop_count = (( 0 <= loop_count) && (loop_count < long.MaxValue)) ? (loop_count + 1) : 0;
                    if ((loop_count % 10) == 1)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "**: url='" + (_websocketsUrl ?? "null") + "'");
                    }
                    // Only TLS 1.2 is offered when the url uses wss.
                    ws.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
                    // With the third argument true, the Basic credentials go with the first
                    // handshake request instead of waiting for a challenge.
                    ws.SetCredentials(_username, _password, true);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetStatusLabel, 2, "On");

                    ws.OnOpen += new EventHandler(OnWsOpen);

                    ws.OnClose += (sender, closeEventArgs) =>
                    {
                        if (FrmMain.PanrServForm.IsHandleCreated)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, String.Format(">>> ws.OnClose.Code({0}).REASON: {1}", closeEventArgs.Code, closeEventArgs.Reason));
                        }
                        // The session loop sees this flag on its next pass, closes the socket and
                        // returns to RunThread for a new session.
                        wsOnClose = true;

                        WebSocket w = sender as WebSocket;
                        if (w != null)
                        {
                            // Codes 1001 and 1005 come from this side's own Close, so only
                            // unexpected closes wait. The caller (RunThread) reconnects; a failed
                            // Connect closes on this session's thread, so the 30 s sleep spaces
                            // the attempts.
                            if (closeEventArgs.Code != 1001 && closeEventArgs.Code != 1005)//result of calling "w.Close()"
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "Attempting to reconnect websocket every 30 seconds.");
                                Thread.Sleep(30000);
                            }
                        }
                    };

                    ws.OnError += (sender, eMsg) =>
                    {
                        // The flag is set before the form check, so the loop restarts even when
                        // the form handle no longer exists.
                        wsOnError = true;
                        if (FrmMain.PanrServForm.IsHandleCreated)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, String.Format(">>> ws.OnError !!... {0}{1}{2}{3}", Environment.NewLine, eMsg.Exception, Environment.NewLine, eMsg.Message));
                        }
                    };

                    // Handles one STOMP frame at a time under _wsOnMessageLock. Frames with no
                    // destination header, such as CONNECTED or RECEIPT in STOMP, are dropped.
                    // Other frames are classified by topic and passed to their handler, and the
                    // handler's returned line replaces messageOutServerConnection.
                    ws.OnMessage += (sender, eMsg) =>
                    {
                        lock (_wsOnMessageLock)
                        {

                            var s = new StompMessageSerializer();
                            var stompMessage = s.Deserialize(eMsg.Data);

                            if (FrmMain.ExtraLogChecked)
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, FrmMain._comboBxLogCtrl_SelectedIndex, "RECEIVED: Websocket Stomp Message ...");
                            }

                            SubscriptionType subscriptionType;
                            string destination;

                            if (stompMessage.Headers.ContainsKey("destination"))
                            {
                                destination = stompMessage.Headers["destination"];
                                // If "access" does not occur, IndexOf gives -1 and Substring
                                // throws. If it does occur, the tail must equal a
                                // SubscriptionTopics key or the indexer throws.
                                string subscriptionTopic = destination.Substring(destination.IndexOf("access", StringComparison.Ordinal));
                                subscriptionType = SubscriptionTopics[subscriptionTopic];
                            } else
                            {
                                return;
                            }


                            numRetriesAvailable = 5;
                            if (FrmMain._checkBoxShowPADetail_Checked)
                            {
                                // The frame body is parsed as JSON for display, so a body that is
                                // not JSON throws here when the detail checkbox is on.
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, System.DateTime.Now.ToString("hh:mm:ss tt zz\n\n") + PrettifyJson(stompMessage.Body));
                            }

                            switch (subscriptionType)
                            {
                                case SubscriptionType.ACTIVITY:
                                    messageOutServerConnection = HandleActivityMessage(ipAddress, port, stompMessage, messageOutServerConnection, numRetriesAvailable, 5);
                                    break;

                                case SubscriptionType.ALERT:
                                    messageOutServerConnection = HandleAlertMessage(ipAddress, port, stompMessage, numRetriesAvailable, 5, messageOutServerConnection);
                                    break;

                                case SubscriptionType.CONNECTED:
                                    messageOutServerConnection = HandleConnectedMessage(ipAddress, port, stompMessage, numRetriesAvailable, 5, messageOutServerConnection);
                                    break;

                                case SubscriptionType.OPEN_STATUS:
                                    messageOutServerConnection = HandleOpenStatus(ipAddress, port, stompMessage, numRetriesAvailable, 5, messageOutServerConnection);
                                    break;
                            }
                        } //-End Lock
                    };


                    // Fetches the tenant only when the logged-in user changed. A reply of "-1" or
                    // null keeps the old tenant id, and the next session asks again.
                    if (_userId != null && _userId_onLastLogin != _userId)
                    {
                        // Invoke runs GetTenant on the UI thread and returns its result as object,
                        // which is cast to string here.
                        string getTenantRET = (string)FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetTenant);              // Try A Get Of The Tenant
                        if (getTenantRET != null && getTenantRET.Trim() != "-1")
                        {
                            _tenantId = getTenantRET;
                            // Recorded only after a usable tenant, so a failed fetch is tried
                            // again next session.
                            _userId_onLastLogin = FrmMain.StringToInt32TrimAtCharIfFound(_userId, ',').ToString();            // save userid:(-1.. without Characters at End)
                        }
                        else
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "MAY-NEED-ATTENTION: GetTenant() Failed (for user=" + _userId + ")");
                        }
                    }

                    // Connect subscribes (OnWsOpen) with _tenantId, so the tenant is fetched first.
                    if (!ws.IsAlive)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "WebSocket (for events) CONNECTING to " + _websocketsUrl + " ...");
                        ws.Connect();
                    }

                    // Runs a user-list request through the form when its combo box asks for one.
                    if (FrmMain.ComboBoxWsUserNeeded)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.PATestGetUsersDlgt);
                    }


                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "SUCCESS");
                    // The reopen time counts from the moment the connect sequence finishes.
                    TcpClientThreadClass._reopenWebsocket = DateTime.Now.AddSeconds(_reopenWebsocketEveryXSeconds);

                    // Each pass sends a pending test message, sends a heartbeat when one is due,
                    // checks liveness, sends due delayed lines, and then sleeps.
                    while (!FrmMain._appClosing || _allowWebsocketToRun)
                    {
                        // The null test is made outside the lock so an idle pass does not take it.
                        // The send itself runs under the lock so it cannot interleave with a
                        // handler's write.
                        if (_messageForOutputPort != null)
                        lock (_wsOnMessageLock)
                        {
                            string errMessage = "";
                            if (!IsTcpClientConnected())
                            {
                                Connect(ipAddress, port, out errMessage);
                            }

                            // Sends a queued test message. When Connect failed just above, the
                            // message is dropped and the failure shown on the status line.
                            if (IsTcpClientConnected())
                            {
                                this._streamWriter.Write(_messageForOutputPort);
                                this._streamWriter.Flush();
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing TEST MESSAGE: " + _messageForOutputPort);
                            }
                            else FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "TEST MESSAGE not sent: " + errMessage);
                            // Cleared after each try, so each test message is tried once.
                            _messageForOutputPort = null;
                        }

                        bool IsAlive = ws.IsAlive;
                        // A failed ping leaves the loop without calling ws.Close here. The finally
                        // block closes the socket, and RunThread starts a new session.
                        if (switchDT <= System.DateTime.Now)
                        {
                            switchDT = System.DateTime.Now.AddSeconds(60);
                            bool wsPingRET = ws.Ping();
                            if (wsPingRET)
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, String.Format("(heartbeat), (ws.Ping()={0}).", Convert.ToString(wsPingRET)));
                            }
                            else
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, String.Format("Event Subscription: Will try to reconnect, Reason(ws.Ping()={0}).", Convert.ToString(wsPingRET)));
                                break;
                            }
                        }


                        // Any dead-socket flag, or a stop request, closes the socket and returns
                        // to RunThread. RunThread reconnects unless _allowWebsocketToRun is false
                        // or the app is closing.
                        if (!IsAlive || wsOnClose || wsOnError || !_allowWebsocketToRun)
                        {
                            if (!IsAlive || wsOnClose || wsOnError)
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, String.Format("WEBSOCKET RESTARTING(a): (IsAlive={0}), (Close={1}), (Error={2}).", IsAlive, wsOnClose, wsOnError));
                            } else if (!_allowWebsocketToRun)
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "WEBSOCKET STOPPED: (by user).");
                            } else if (TcpClientThreadClass._reopenWebsocket <= System.DateTime.Now)
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, String.Format("WEBSOCKET RESTARTING(b): (Every {0} seconds).", _reopenWebsocketEveryXSeconds));
                            }

                            ws.Close();
                            break;
                        }

                        // Sends each delayed lock-reset whose time has come. After a removal the
                        // scan restarts at index 0, so sending can never skip an item. An item is
                        // only removed after a successful write. The websocket's handlers add to
                        // the list and write under the same lock.
                        lock (_wsOnMessageLock)
                        for (int i = 0; i < MessageToSendAtList.Count; i++)
                        {
                            try
                            {

                                // An item that is due waits while _streamWriter is null, so
                                // delayed lines are kept until a handler has reconnected the TCP
                                // client.
                                if (System.DateTime.Now >= MessageToSendAtList[i].sendAt && this._streamWriter != null)
                                {
                                    this._streamWriter.Write(MessageToSendAtList[i].msgToSend);
                                    this._streamWriter.Flush();
                                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing: " + MessageToSendAtList[i].msgToSend);

                                    MessageToSendAtList.RemoveAt(i);
                                    i = -1;     // restart the scan from the beginning
                                }
                            } catch (Exception e)
                            {
                                // A failed write leaves the item in the list. The scan moves to
                                // the next index, and the failed item is tried again on the next
                                // pass.
                                LogUtil.Error(e.Message, e);
                            }
                        }
                        // The delay between passes, 90 ms with the faster option checked and 700
                        // ms otherwise.
                        Thread.Sleep(FrmMain._checkBoxBasicInFasterBool ? 90 : 700);
                    } //-While Appcation Not Closing

                    return;
                }
                catch (Exception e) {
                    // When the app is not closing, the error is shown twice (short and with stack
                    // trace), logged, and followed by a 10.1 second pause. The pause comes before
                    // control returns to RunThread for the next session.
                    try
                    {
                        if (!FrmMain._appClosing)
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "url='" + (Url ?? "null") + "' Exception: " + e.Message);
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "StartGettingMessages(): " + e.Message + Environment.NewLine + e.StackTrace);
                            Thread.Sleep(10100);
                            LogUtil.Error(e.Message, e);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reporting itself failed, which can happen while the form is shutting
                        // down, so only this secondary error is shown and logged.
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Exception: " +ex.Message + ".");
                        LogUtil.Error(ex.Message, ex);
                    }
                    return;
                }
                finally
                {
                    // Runs on every exit path, including a failed ping's break and both returns.
                    // The using block then disposes the socket.
                    ws.Close();
                }
            }
        }

        /// <summary>
        /// Turns an access-point connection event into
        /// "&lt;date&gt;&lt;time&gt;&lt;onConnectedStatus&gt;&lt;ap&gt;&lt;True|False&gt;&lt;tenant&gt;|".
        /// The ap field is the value AddToAccessPointCache returns for the id, and a bool becomes
        /// "True" or "False". The TCP client is reconnected first if needed. Sending is skipped
        /// when _cbDisregardMsg_SelectedIdx is 2 or 3, and any exception closes the TCP client.
        /// </summary>
        private string HandleConnectedMessage(string ipAddress, int port, StompMessage stompMessage, int numRetriesAvailable, int NUMBER_OF_RETRIES, string messageOutServerConnection)
        {
            var accessPointStatus = JsonConvert.DeserializeObject<AccessPointStatus>(stompMessage.Body);
            if (FrmMain._checkBoxShowPADetail_Checked)
            {
                Console.WriteLine(String.Format("{0:hh:mm:ss tt zz}{1}", System.DateTime.Now, PrettifyJson(stompMessage.Body)));
            }

            if (!IsTcpClientConnected())
            {
                string errMessage = "";
                if (!Connect(ipAddress, port, out errMessage))
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "Connect(to IM-ACX) FAILED: Error Message " + errMessage);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, String.Format("Reconnect FAILED to \"Server Connection (Output)\": ipAddr({0}), port({1}).", (ipAddress ?? "null"), port));
                    // The new line is not built yet, so this shows the line kept from the previous
                    // message.
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "... did not send: " + (messageOutServerConnection ?? "null"));
                }
                else
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "TCP client connected successfully");
                }
            }

            if (numRetriesAvailable > 0)
            {
                string stage = "failed receiving or processing \"onConnectedStatus\" from Pure Access";

                try
                {
                    // Always true as called from OnMessage, so the line is rebuilt from this
                    // message.
                    if (numRetriesAvailable == NUMBER_OF_RETRIES)
                    {
                        stage = "failed to build \"messageOut\"";
                        messageOutServerConnection = DateAndTime(System.DateTime.Now) + "<onConnectedStatus>" +
                          "<" + FrmMain.AddToAccessPointCache(accessPointStatus.AccessPointId, true, true) + ">" +
                          "<" + accessPointStatus.IsConnected + ">" +
                          "<" + _tenantId + ">" +
                          "|";

                        stage = "failed after build of \"messageOut\"";
                    }

                    if ((FrmMain._cbDisregardMsg_SelectedIdx != 2) && (FrmMain._cbDisregardMsg_SelectedIdx != 3))
                    {
                        stage = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");
                        if (this._streamWriter != null)
                        {
                            // With no writer, nothing is written, but the status line below still
                            // reports the line as outgoing.
                            this._streamWriter.Write(messageOutServerConnection);
                            this._streamWriter.Flush();
                        }
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing: " + messageOutServerConnection);
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "Exception occurred " + stage + "." + Environment.NewLine + e.Message);
                    CloseTcpClient();
                }
            }
            return messageOutServerConnection;
        }

        /// <summary>
        /// Handles a door-open event in two steps. First it builds and immediately writes a
        /// DOORSTATUS line whenever a writer exists, whatever the disregard setting. Then it builds
        /// an OPENSTATUS line that is sent only for door type UNKNOWN, and only when
        /// _cbDisregardMsg_SelectedIdx is not 1 or 3. The returned value is the OPENSTATUS line.
        /// </summary>
        private string HandleOpenStatus(string ipAddress, int port, StompMessage stompMessage, int numRetriesAvailable, int NUMBER_OF_RETRIES, string messageOutServerConnection)
        {
            var openStatus = JsonConvert.DeserializeObject<OpenStatus>(stompMessage.Body);
            FrmMain.AccessPt accessPoint;
            FrmMain.AddToAccessPointCache(openStatus.AccessPointId, FrmMain.AcPtList.ifNotFoundLookup, true, out accessPoint);

            if (FrmMain._checkBoxShowPADetail_Checked)
            {
                Console.WriteLine(String.Format("{0:hh:mm:ss tt zz}{1}", System.DateTime.Now, PrettifyJson(stompMessage.Body)));
            }

            if (!IsTcpClientConnected())
            {
                string errMessage = "";
                if (!Connect(ipAddress, port, out errMessage))
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "Connect(to IM-ACX) FAILED: Error Message " + errMessage);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, String.Format("Reconnect FAILED to \"Server Connection (Output)\": ipAddr({0}), port({1}).", (ipAddress ?? "null"), port));
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "... did not send: " + (messageOutServerConnection ?? "null"));
                }
                else
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "TCP client connected successfully");
                }
            }

            if (numRetriesAvailable > 0)
            {
                string stage = "failed receiving or processing \"door status\" from Pure Access";

                try
                {
                    if (numRetriesAvailable == NUMBER_OF_RETRIES)
                    {
                        stage = "failed to build \"messageOut\"";

                        bool addToDataIfNotFound = true;
                        FrmMain.AccessPt accessPt = new FrmMain.AccessPt();
                        FrmMain.AddToAccessPointCache(openStatus.AccessPointId, FrmMain.AcPtList.ifNotFoundLookup, addToDataIfNotFound, out accessPt);

                        // Produces
                        // "<date><time><DOORSTATUS><name><DOORTYPE><LOCK><AREA><doorarea:id>|".
                        // The name falls back to the access-point id and the door type to "NULL".
                        // The lock field is "NORMAL RESET_NULL" when LockStatus is null, otherwise
                        // FrmMain.LockedToNormal of it, uppercased.
                        messageOutServerConnection = string.Format("{0}<DOORSTATUS><{1}><{2}><{3}><AREA><doorarea:{4}>|",
                            DateAndTime(System.DateTime.Now),
                            accessPt.Name ?? openStatus.AccessPointId.ToString(),
                            (openStatus.DoorType != null) ? openStatus.DoorType.ToUpper() : "NULL", // IN/OUT/OUTSIDE/UNKNOWN
                            ((accessPt.LockStatus == null) ? ("NORMAL RESET_NULL") : FrmMain.LockedToNormal(accessPt.LockStatus)).ToUpper(),
                            openStatus.AccessPointId);
                        if (this._streamWriter != null)
                        {
                            this._streamWriter.Write(messageOutServerConnection);
                            this._streamWriter.Flush();
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing(TEST): " + messageOutServerConnection);
                        }
                        else
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing(TEST): (Not sent, streamWriter=null): " + messageOutServerConnection);
                        }

                        // The null-conditional leaves the first field empty when DoorType is null.
                        // The tenant comes from the event itself, not from _tenantId.
                        messageOutServerConnection = DateAndTime(System.DateTime.Now) + "<" + (openStatus.DoorType?.ToUpper()) + ">" +
                            "<" + openStatus.AccessPointId + ">" +
                            "<" + openStatus.TenantId + ">" +
                            "<OPENSTATUS>|";
                    }

                    stage = "failed to handle \"messageOut\"";
                    // The type is compared after ToUpper and Trim, so " unknown" also counts as
                    // UNKNOWN.
                    bool isUnknownDoorType = openStatus.DoorType.ToUpper().Trim().Equals("UNKNOWN");

                    if (((FrmMain._cbDisregardMsg_SelectedIdx != 1) && (FrmMain._cbDisregardMsg_SelectedIdx != 3)) && isUnknownDoorType)
                    {
                        stage = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");
                        this._streamWriter.Write(messageOutServerConnection);
                        this._streamWriter.Flush();
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing: " + messageOutServerConnection);
                    }
                    stage = "failed after send \"messageOut\"";
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "Exception occurred " + stage + "." + Environment.NewLine + e.Message);
                    CloseTcpClient();
                }
            }
            return messageOutServerConnection;
        }

        /// <summary>
        /// Maps an alert type to an output keyword and sends
        /// "&lt;date&gt;&lt;time&gt;&lt;TYPE&gt;&lt;ap&gt;|", with the time taken from the alert's
        /// CTime converted from UTC. A REX alert also queues a delayed NORMAL RESET line when
        /// FrmMain.TbLockXSecondsAfterAdmit is above zero. Any exception closes the TCP client.
        /// </summary>
        private string HandleAlertMessage(string ipAddress, int port, StompMessage stompMessage, int numRetriesAvailable, int NUMBER_OF_RETRIES, string messageOutServerConnection)
        {
            var alert = JsonConvert.DeserializeObject<Alert>(stompMessage.Body);
            if (FrmMain._checkBoxShowPADetail_Checked)
            {
                Console.WriteLine(String.Format("{0:hh:mm:ss tt zz}{1}", System.DateTime.Now, PrettifyJson(stompMessage.Body)));
            }

            if (!IsTcpClientConnected())
            {
                string errMessage = "";
                if (!Connect(ipAddress, port, out errMessage))
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "Connect(to IM-ACX) FAILED: Error Message " + errMessage);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, String.Format("Reconnect FAILED to \"Server Connection (Output)\": ipAddr({0}), port({1}).", (ipAddress ?? "null"), port));
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "... did not send: " + (messageOutServerConnection ?? "null"));
                }
            }
            else
            {
                // This belongs to the outer if, so it is shown when the client was already
                // connected on entry. After a reconnect inside the if, nothing is printed here.
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "TCP client connected successfully");
            }

            if (numRetriesAvailable > 0)
            {
                string stage = "failed receiving or processing \"onAlert\" from Pure Access";

                try
                {
                    if (numRetriesAvailable == NUMBER_OF_RETRIES)
                    {
                        stage = "failed preparation to build \"messageOut\"";
                        // Names are compared after ToUpper. Names with no case pass through
                        // uppercased, e.g. "doorForced" becomes "DOORFORCED".
                        var eventType = alert.Type.Name.ToUpper();
                        if (eventType == null)
                        {
                            eventType = "null";
                        }
                        else if (eventType.Trim().Length == 0)
                        {
                            eventType = "empty";
                        }
                        else
                        {
                            switch (eventType)
                            {
                                case "TAMPER":
                                    eventType = "TAMPER";
                                    break;

                                case "AUXALARM":
                                case "AUX":
                                    eventType = "AUX";
                                    break;

                                case "REXALARM":
                                case "REX":
                                    eventType = "REX";
                                    // With a setting of 5, the queued "<date><time><NORMAL
                                    // RESET><ap><userId>|" line becomes due 5 seconds later. The
                                    // session loop sends it on its first pass at or after that
                                    // time.
                                    if (FrmMain.TbLockXSecondsAfterAdmit > 0)
                                    {
                                        DateTime atTime_normalReset = System.DateTime.Now.AddSeconds(FrmMain.TbLockXSecondsAfterAdmit);
                                        string normalReset = DateAndTime(atTime_normalReset) + "<" + ("NORMAL RESET").ToUpper() + ">" + "<" + FrmMain.AddToAccessPointCache(alert.AccessPointId, true, true) + ">" + "<" + _userId + ">" + "|";
                                        MessageToSendAtList.Add(new MessageToSendAt(atTime_normalReset, normalReset));
                                    }
                                    break;

                                case "CREDENTIALREJECTED":
                                    eventType = "CREDENTIAL REJECTED";
                                    break;

                                case "CREDENTIALEXPIRED":
                                    eventType = "CREDENTIAL EXPIRED";
                                    break;

                                case "CREDENTIALOVERLIMIT":
                                    eventType = "CREDENTIAL OVERLIMIT";
                                    break;
                                case "EXTENDEDOPEN":
                                    eventType = "EXTENDED OPEN";
                                    break;

                                case "UNAUTHORIZEDOPEN":
                                    eventType = "UNAUTHORIZED OPEN";
                                    break;
                            }
                        }

                        stage = "failed to build \"messageOut\"";

                        System.DateTime ctime;
                        // A Month of 0 or less falls back to the current local time. Otherwise the
                        // date is rebuilt from its parts without milliseconds and then treated as
                        // UTC.
                        if (alert.CTime.Month > 0)
                        {
                            ctime = UTimeToLocalTime(new DateTime(alert.CTime.Year, alert.CTime.Month, alert.CTime.Day, alert.CTime.Hour, alert.CTime.Minute, alert.CTime.Second));
                        }
                        else
                        {
                            ctime = System.DateTime.Now;
                        }

                        messageOutServerConnection = DateAndTime(ctime) +
                            "<" + eventType.ToUpper() + ">" +
                            "<" + FrmMain.AddToAccessPointCache(alert.AccessPointId, true, true) + ">" +
                            "|";

                    }

                    stage = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");
                    // The null-conditional calls write nothing while the TCP client is closed, but
                    // the status line below still reports the line.
                    this._streamWriter?.Write(messageOutServerConnection);
                    this._streamWriter?.Flush();
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing: " + messageOutServerConnection);
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "Exception occurred " + stage + "." + Environment.NewLine + e.Message);
                    CloseTcpClient();
                }
            }
            return messageOutServerConnection;
        }

        /// <summary>
        /// Unlike the other handlers, deserialization happens inside the try, so a malformed body
        /// ends in the catch and closes the TCP client. The event type is normalised by a
        /// first-match chain, and the event time is shifted by the table hours and then daylight
        /// saving. It sends an ADMIT line with credential fields or a shorter line for other types,
        /// and an admit can queue a delayed line that restores the lock state.
        /// </summary>
        private string HandleActivityMessage(string ipAddress, int port, StompMessage stompMessage, string messageOutServerConnection, int numRetriesAvailable, int NUMBER_OF_RETRIES)
        {
            if (FrmMain._checkBoxShowPADetail_Checked)
            {
                Console.WriteLine(String.Format("{0:hh:mm:ss tt zz}{1}", System.DateTime.Now, PrettifyJson(stompMessage.Body)));
            }

            if (!IsTcpClientConnected())
            {
                string errMessage = "";
                if (!Connect(ipAddress, port, out errMessage))
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "Connect(to IM-ACX) FAILED: Error Message " + errMessage);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, String.Format("Reconnect FAILED to \"Server Connection (Output)\": ipAddr({0}), port({1}).", (ipAddress ?? "null"), port));
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "... did not send: " + (messageOutServerConnection ?? "null"));
                }
                else
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 1, "TCP client connected successfully");
                }
            }

            if (numRetriesAvailable > 0)
            {
                string stage = "failed receiving or processing \"OnActivity\" from Pure Access";

                try
                {
                    if (numRetriesAvailable == NUMBER_OF_RETRIES)
                    {
                        var activity = JsonConvert.DeserializeObject<Activity>(stompMessage.Body);

                        stage = "failed preparation to build \"messageOut\"";
                        var accessPointName = activity.AccessPointName;
                        if (accessPointName == null)
                        {
                            accessPointName = "null";
                        }
                        else if (accessPointName.Trim().Length == 0)
                        {
                            accessPointName = "empty";
                        }
                        // The order of checks matters. A type containing both "NORMAL" and
                        // "UNLOCK" becomes NORMAL RESET, and "DECLINELOCKDOWN" is not equal to
                        // "LOCKDOWN", so it falls through to REJECT. Unmatched types keep their
                        // text and are uppercased when the line is built.
                        var eventType = activity.EventType;
                        if (eventType == null)
                        {
                            eventType = "null";
                        }
                        else if (eventType.Trim().Length == 0)
                        {
                            eventType = "empty";
                        }
                        else if (eventType.ToUpper().Contains("NORMAL"))
                        {
                            eventType = "NORMAL RESET";
                        }
                        else if (eventType.ToUpper().Equals("LOCKDOWN"))
                        {
                            eventType = "LOCKDOWN";
                        }
                        else if (eventType.ToUpper().Contains("UNLOCK")) {
                            eventType = "UNLOCKED";
                        }
                        else if ((eventType.ToUpper().Contains("ADMIT")) || (eventType.ToUpper().Contains("APPROVE")))
                        {
                            eventType = "ADMIT";

                            // When the lock delay is above zero, this queues
                            // "<date><time><STATE><ap><>|" that many seconds later. STATE is
                            // FrmMain.LockedToNormal of the access point's current LockStatus, or
                            // NORMAL RESET when that is null.
                            FrmMain.AccessPt accessPt = FrmMain.GetAccessPointFromName(accessPointName);
                            int lockXSecondsAfterAdmit = FrmMain.TbLockXSecondsAfterAdmit;
                            if (lockXSecondsAfterAdmit > 0)
                            {
                                string prevStateToNormalState = (accessPt.LockStatus == null) ? "NORMAL RESET" : FrmMain.LockedToNormal(accessPt.LockStatus);
                                DateTime atTime_normalReset = System.DateTime.Now.AddSeconds(lockXSecondsAfterAdmit);
                                string lockPrvState = DateAndTime(atTime_normalReset) + "<" + (prevStateToNormalState).ToUpper() + ">" + "<" + accessPointName + ">" + "<" + (String.Empty) + ">" + "|";
                                MessageToSendAtList.Add(new MessageToSendAt(atTime_normalReset, lockPrvState));
                            }
                        }
                        else if (eventType.ToUpper().Contains("DECLINENOBADGE"))
                        {
                            eventType = "REJECT";
                        }
                        else if (eventType.ToUpper().Contains("DECLINENOTIMEZONE"))
                        {
                            eventType = "REJECT";
                        }
                        else if (eventType.ToUpper().Contains("DECLINELOCKDOWN"))
                        {
                            eventType = "REJECT";

                        }
                        else
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Processing UNKNOWN Event Output: " + eventType);
                        }

                        // The user id goes in the credential field of non-admit lines. The admit
                        // line also carries the credential value, the display name, and the user
                        // id with ".jpg" appended.
                        var credentialValue  = activity.UserId.ToString();
                        var credentialValue2 = activity.CredentialValue ?? "";
                        var displayName      = activity.DisplayName ?? "";

                        System.DateTime ctime;
                        if (activity.CTime.Month > 0)
                        {
                            ctime = activity.CTime;

                            // With at least two '|' parts and a first part longer than 2
                            // characters, only that first part minus its last character is kept.
                            // For example, "EST |x" gives "EST ". Otherwise the whole TimezoneId
                            // is used.
                            string fromData = activity.TimezoneId;
                            string[] fromDataArr = fromData.Split('|');
                            if ( 1 < fromDataArr.Length)
                            {
                                if (2 < fromDataArr[0].Length)
                                {
                                    fromData = fromDataArr[0].Substring(0, fromDataArr[0].Length - 1);
                                }
                            }

                            var utcNow = DateTime.UtcNow;
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz2, "Received: " + ctime.ToShortDateString() + " " + ctime.ToLongTimeString());
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz2, "Received: " + activity.TimezoneId);

                            double hourDiffFrom_Data = 48; // create a dummy default value larger than any -12 to +12 tab value, in-case the tab value isn't found
                            // The result is the table's hours for this label, or 48 when the label
                            // is not found.
                            double hourDiffFrom_Data_tabbed = GetTimezoneTabHours(fromData, hourDiffFrom_Data);

                            double extra_addition_to_local_dt = hourDiffFrom_Data_tabbed;
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz2, String.Format("RcvAdd({0}): {1} {2}"
                                    , extra_addition_to_local_dt, ctime.AddHours(extra_addition_to_local_dt).ToShortDateString(), ctime.AddHours(extra_addition_to_local_dt).ToLongTimeString()));


                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz3, "utcNow__: " + utcNow.ToShortDateString() + " " + utcNow.ToLongTimeString());
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz3, "-----MELRAVIA sends in a 'time' and a 'timezone' ... (that is, 'HourDifference to greenwich')");

                            System.DateTime datetimeNow = DateTime.Now;
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz2, "DatTmNow: " + datetimeNow.ToShortDateString() + " " + datetimeNow.ToLongTimeString());
                            TimeSpan ts = TimeZoneInfo.Local.GetUtcOffset(datetimeNow);
                            double hourDiffFrom_Here = ts.TotalHours;
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz3, String.Format("hourDiffFrom_Data = {0:F4}", hourDiffFrom_Data_tabbed));
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz3, String.Format("hourDiffFrom_Here = {0:F4}", hourDiffFrom_Here));

                            double hourDiffFrom_DataToHere = hourDiffFrom_Data_tabbed - hourDiffFrom_Here;
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz3, String.Format("[?]hourDiffFrom_DataToHere = {0:F4}", hourDiffFrom_DataToHere));

                            // The time is shifted by the table hours. For example, 10:00 with a
                            // table value of -5 becomes 05:00, and an unknown label shifts it by
                            // the 48-hour default.
                            ctime = ctime.AddHours(hourDiffFrom_Data_tabbed);

                            // The cached index is reused only for the same text and while it is
                            // still in range. Otherwise the loop makes one pass, pass 2, comparing
                            // the first word of the lowercased text with the first word of each
                            // system zone's StandardName. For example, "eastern" matches the first
                            // name beginning "Eastern". The first hit is cached.
                            int systemTimeZoneIndex = -1;
                            if (_systemTimeZoneWithIndex.timezoneStr_Data == fromData &&
                                (0 <= _systemTimeZoneWithIndex.systemTimeZone_Idx && _systemTimeZoneWithIndex.systemTimeZone_Idx < TimeZoneInfo.GetSystemTimeZones().Count))
                            {
                                systemTimeZoneIndex = _systemTimeZoneWithIndex.systemTimeZone_Idx;
                            }
                            else
                            {
                                string workStr = fromData.ToLower();
                                for (int pass_num = 2; systemTimeZoneIndex < 0 && (pass_num <= 2); pass_num++)
                                {
                                    bool isFullMatch = (pass_num == 1) ? true : false;
                                    string[] workStrArr = workStr.Split(' ');
                                    for (int i = 0; i < TimeZoneInfo.GetSystemTimeZones().Count; i++)
                                    {
                                        string systemTzName = TimeZoneInfo.GetSystemTimeZones()[i].StandardName;
                                        if (systemTzName != null)
                                        {
                                            if (isFullMatch)
                                            {
                                                if (workStr == systemTzName.ToLower())
                                                {
                                                    systemTimeZoneIndex = i;
                                                    _systemTimeZoneWithIndex.timezoneStr_Data = fromData;
                                                    _systemTimeZoneWithIndex.systemTimeZone_Idx = systemTimeZoneIndex;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                var systemTzNameArr = systemTzName.Split(' ');
                                                if (workStrArr[0] == systemTzNameArr[0].ToLower())
                                                {
                                                    systemTimeZoneIndex = i;
                                                    _systemTimeZoneWithIndex.timezoneStr_Data = fromData;
                                                    _systemTimeZoneWithIndex.systemTimeZone_Idx = systemTimeZoneIndex;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Daylight saving is judged in the matched zone at the shifted time,
                            // or in the local zone at the current time when nothing matched. The
                            // result goes to the form's checkbox and, when true, adds one hour.
                            FrmMain.DaylightSavings = (0 <= systemTimeZoneIndex) ? TimeZoneInfo.GetSystemTimeZones()[systemTimeZoneIndex].IsDaylightSavingTime(ctime) : System.TimeZoneInfo.Local.IsDaylightSavingTime(System.DateTime.Now);
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetCheckBoxTzGridDaylightSavingsDeletegate, FrmMain.DaylightSavings);
                            if (FrmMain.DaylightSavings)
                            {
                                ctime = ctime.AddHours(1);

                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, dbugTz2, "DaylightSavings: " + ctime.ToShortDateString() + " " + ctime.ToLongTimeString());
                            }
                        }
                        else
                        {
                            ctime = System.DateTime.Now;
                        }

                        // ADMIT gives
                        // "<date><time><ADMIT><ap><credential><name><userId><userId.jpg>|". Every
                        // other type gives "<date><time><TYPE><ap><userId>|".
                        if (eventType.ToUpper() == "ADMIT")
                        {
                            stage = "failed to build \"ADMIT\" message";
                            messageOutServerConnection = DateAndTime(ctime) +
                                "<" + eventType.ToUpper() + ">" +
                                "<" + accessPointName + ">" +
                                "<" + credentialValue2 + ">" +
                                "<" + displayName + ">" +
                                "<" + credentialValue + ">" +
                                "<" + credentialValue + ".jpg>" +
                                "|";

                        } 
                        else
                        {
                            stage = "failed to build \"messageOut\"";
                            messageOutServerConnection = DateAndTime(ctime) +
                                "<" + eventType.ToUpper() + ">" +
                                "<" + accessPointName + ">" +
                                "<" + credentialValue + ">" +
                                "|";
                        }
                    }
                    stage = "failed to send to integrated system: \"messageOut\" of " + (messageOutServerConnection ?? "null");

                    // While the TCP client is closed, nothing is written, but the line is still
                    // returned and shown.
                    this._streamWriter?.Write(messageOutServerConnection);
                    this._streamWriter?.Flush();

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 3, "Outgoing: " + messageOutServerConnection);
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine, 2, "Exception occurred " + stage + "." + Environment.NewLine + e.Message);
                    CloseTcpClient();
                }
            }
            return messageOutServerConnection;
        }

        public static string PrettifyJson(string json)
        {
            // Parses and re-serializes with indentation. Invalid JSON makes the parse throw, and
            // callers let that reach their catch.
            dynamic parsedJson = JsonConvert.DeserializeObject(json);
            return JsonConvert.SerializeObject(parsedJson, Formatting.Indented);
        }

        //This function translates a server message (i.e. for 'factory/door administration') into a string array
        public static string[] serverMessage_Split(string serverMessage, ref int countFilled)
        {
            // Fills up to 30 slots with the text between each '<' and the next '>'. The last slot
            // joins all remaining fields with spaces. For "<a><b>|" it gives "a", "b" and then an
            // empty slot when no '<' remains, so countFilled is 3. A '<' with no closing '>' takes
            // the rest of the string and ends the scan.
            countFilled = 0;
            // Slots the loop does not reach stay null.
            string[] out_slotArr = new string[30];
            int last_end = -1;
            int find_e = 0;
            for (int find_s = 0, i = 0; (i < out_slotArr.Length) && (find_e > -1) && (find_s > -1); i++)
            {
                string tmpConcatenationHolder = "";
                do
                {
                    find_e = serverMessage.Substring(last_end + 1).IndexOf("<");
                    find_s = -1;
                    if (find_e >= 0)
                    {
                        int start = find_e + last_end + 1;
                        find_s = serverMessage.Substring(start + 1).IndexOf(">");
                        string extra_data;
                        if (find_s >= 0)
                        {
                            last_end = find_s + start + 1;
                            extra_data = serverMessage.Substring(start + 1, (last_end - 1) - start);
                        }
                        else
                        {
                            extra_data = serverMessage.Substring(start + 1);
                        }
                        if (extra_data.Length > 0)
                        {
                            if (tmpConcatenationHolder.Length > 0)
                            {
                                tmpConcatenationHolder += " " + extra_data;
                            }
                            else
                            {
                                tmpConcatenationHolder += extra_data;
                            }
                        }
                    }
                } while (i == out_slotArr.Length - 1 && (find_e > -1) && (find_s > -1));
                out_slotArr[i] = tmpConcatenationHolder;
                countFilled = i + 1;
            }//-End For
            return out_slotArr;
        }


        //-Unlike xxx.ReadLine() & others this will always return a string
        public static string ReadByteByByte(NetworkStream stream, StreamReader reader, int bufsize, int timeoutMillisec, ref int cbufLen)
        {
            // Reads whatever characters are available until bufsize is reached, the app closes, or
            // the wait runs out. timeoutMillisec covers the first data. After each chunk the wait
            // restarts at 1100 ms, so with 5000 it waits up to 5 s for data and then stops 1.1 s
            // after the last chunk. cbufLen returns the number of characters read.
            char[] temp_buffer = new char[bufsize];
            DateTime start = System.DateTime.Now;
            cbufLen = 0;

            while (start.AddMilliseconds((double)timeoutMillisec) >= System.DateTime.Now && cbufLen < bufsize && !FrmMain._appClosing)
            {
                if (stream.DataAvailable)
                {
                    int size = reader.Read(temp_buffer, cbufLen, bufsize - cbufLen);
                    cbufLen = cbufLen + size;
                    start = System.DateTime.Now;
                    timeoutMillisec = 1100;
                }
                else
                {
                    // DataAvailable is polled about every 98 ms, so a deadline can be overshot by
                    // up to one sleep.
                    Thread.Sleep(98);
                }
            }

            return new string(temp_buffer, 0, cbufLen);
        }

    }//-End TcpClientThreadClass::class

}//-End Namespace
