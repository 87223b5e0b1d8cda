/*
 * Manages one TCP connection to an ACM plugin and the text exchanges over it, reporting progress
 * through the XRelay passed in. Connect89WithRetries picks an address and port, calls Connect
 * repeatedly, and writes the next retry time into the caller's DateTime. Connect fills the shared
 * _client, _stream, _streamReader and _streamWriter fields that every send and read method uses,
 * and Disconnect clears them. Sends go out as lines through sendAcmOn89, WriteLine or
 * sendStrGetReply. Replies are gathered by polling DataAvailable in reader helpers that stop on a
 * count, a timeout, an end marker or a terminating character, while static helpers also split
 * tagged server messages and read endpoint addresses.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Text;

using K83Rqrd2023Aug4;
using SharedFiles;
using MXPBridge.ACM;
using MXSHARE;


namespace MXPBridge.ACM
{
    class MyTcpClient
    {
        /// <summary>
        /// Pairs a request marker with the text that ends its reply. sendStrGetReply upper-cases
        /// the outgoing string before searching it for requestId, so requestId must be written in
        /// upper case to match.
        /// </summary>
        public struct request_response
        {
            public string requestId;
            public string responseEndWith;
            public request_response(string requestId, string responseEndWith)
            {
                this.requestId = requestId;
                this.responseEndWith = responseEndWith;
            }
        }
        /// <summary>
        /// When a sent string contains a listed requestId, sendStrGetReply reads until
        /// responseEndWith is followed by "&lt;ACK&gt;|" instead of reading by count and idle time;
        /// the first matching entry wins.
        /// </summary>
        List<request_response> _request_responseList = new List<request_response>
            {
                new request_response() { requestId = "<QUERY><ALL DOORS>|", responseEndWith = "<END DOORSTATUS>|" }
            };


        /// <summary>
        /// Pauses in milliseconds: 1500 after a failed connect, 500 between line-mode checks and 98
        /// between char-read checks.
        /// </summary>
        private const int slp_1500 = 1500;
        private const int slp_500 = 500;
        private const int slp_98 = 98;

        public const int _tryConnectToPluginListenerSeconds = 1 * 60;
        public const int _tryConnectToPluginServerSeconds = (1 * 60) - 5;
        /// <summary>
        /// Substituted by Connect for any port below 1, and passed to strToInt as its second
        /// argument when Connect89WithRetries parses the configured port.
        /// </summary>
        public const int _DEFAULTPORT = 85;
        public const bool ALLOW_DBUGMSG2016SEP30 = false;
        /// <summary>
        /// When true, sendString and sendStrGetReply write extra [DBMSEP30] status lines.
        /// </summary>
        public static bool _DBUGMSG2016SEP30 = false;

        /// <summary>
        /// Return codes of Connect89WithRetries.
        /// </summary>
        public const int _cpNotConnected = 0;
        public const int _cpAlreadyConnected = 1;
        public const int _cpJustConnected = 2;

        /// <summary>
        /// Set by a successful Connect and used directly by the send and read methods. Disconnect
        /// closes the reader, writer and client and nulls them, leaving _stream in place.
        /// </summary>
        public TcpClient _client;
        public NetworkStream _stream;
        public StreamReader _streamReader;
        public StreamWriter _streamWriter;
        /// <summary>
        /// Set by Connect and cleared by Disconnect. WriteLine checks only this flag, while
        /// isConnected checks the objects and the socket.
        /// </summary>
        bool _connected;

        XRelay       _xRelay;
        /// <summary>
        /// The port Connect actually used, after any port below 1 has been replaced with 85.
        /// </summary>
        public  int        _connectedOnPort;

        /// <summary>
        /// True only when the given time lies more than 60 seconds ahead of now. The one-year value
        /// that Connect89WithRetries stores when already connected passes this test. The
        /// now-plus-60-seconds value it stores after an attempt fails it once any time has passed.
        /// </summary>
        public static bool ThinksWhereConnected(DateTime whenToConnectToAcmListener89)
        {
            return (whenToConnectToAcmListener89 > DateTime.Now.AddSeconds(_tryConnectToPluginListenerSeconds));
        }
    
        public MyTcpClient(XRelay xRelay)
        {
            _xRelay = xRelay;
        }

        /// <summary>
        /// A null host is reported at status level 1 and returns false before any field changes.
        /// Errors never propagate: each is shown in a message box when showPopUpOnError is true,
        /// and otherwise written at status level 1.
        /// </summary>
        public bool Connect(string hostName, int port, bool showPopUpOnError, int updtStatLevel)
        {
            if (hostName == null)
            {
                _xRelay.UpdateStatLine(1, "Error, Connect(hostName:IsNull, " + port + ")");
                return false;
            }

            _connected = false;
            try
            {
                if (port < 1)
                {
                    // For example, a port of 0 or -1 becomes 85.
                    port = MyTcpClient._DEFAULTPORT;
                }
                // This TcpClient constructor resolves the name and connects synchronously, so the
                // call blocks until the connection succeeds or throws.
                _client = new TcpClient(hostName, port);
                _connectedOnPort = port;
                _xRelay.UpdateStatLine(updtStatLevel, "ORIGINAL myTCli.RecvBufferSize = " + _client.ReceiveBufferSize + " myTCli.SendBufferSize = " + _client.SendBufferSize);
                // Both socket buffers are raised to at least 20000 bytes; larger values are kept
                // as they are.
                if (_client.ReceiveBufferSize < 20000)
                {
                    _client.ReceiveBufferSize = 20000;
                    _xRelay.UpdateStatLine(updtStatLevel, "NEW _client.ReceiveBufferSize = " + _client.ReceiveBufferSize);
                }
                if (_client.SendBufferSize < 20000)
                {
                    _client.SendBufferSize = 20000;
                    _xRelay.UpdateStatLine(updtStatLevel, "NEW _client.SendBufferSize = " + _client.SendBufferSize);
                }
                _stream = _client.GetStream();
                // Reader and writer share the one network stream, with their encodings taken from
                // EncodingUtil.
                _streamReader = new StreamReader(_stream, EncodingUtil._reader_streamEncoding);  
                _streamWriter = new StreamWriter(_stream, EncodingUtil._writer_streamEncoding);  
                _connected = true;
            }
            catch (ArgumentNullException e)
            {
                if (showPopUpOnError)
                {
                    MessageBox.Show("Connect(" + hostName + ", " + port + ") ArgumentNullException: " + e.Message);
                }
                else
                {
                    _xRelay.UpdateStatLine(1, "Connect(" + hostName + ", " + port + ") ArgumentNullException: " + e.Message);
                }
            }
            catch (SocketException e)
            {
                if (showPopUpOnError)
                {
                    MessageBox.Show("Connect(" + hostName + ", " + port + ") SocketException(" + e.ErrorCode + "): " + e.Message);
                }
                else
                {
                    _xRelay.UpdateStatLine(1, "Connect(" + hostName + ", " + port + ") SocketException(" + e.ErrorCode + "): " + e.Message);
                }
            }
            catch (Exception e)
            {
                if (showPopUpOnError)
                {
                    MessageBox.Show("Connect(" + hostName + ", " + port + ") Exception: " + e.Message);
                }
                else
                {
                    _xRelay.UpdateStatLine(1, "Connect(" + hostName + ", " + port + ") Exception: " + e.Message);
                }
            }
            // Returns _connected, which is cleared at the start of each attempt, so a failed
            // connect returns false.
            return _connected;
        }

        /// <summary>
        /// Return: 0:notConnected, 1:AlreadyConnected, 2:JustConnected
        /// </summary>
        public  int Connect89WithRetries(Socket listenerSocket88, int TRYMAX,
            ref DateTime tryToConnectToAcmPlugin89)
        {
            // Tries to open the plugin connection up to TRYMAX times and stores in
            // tryToConnectToAcmPlugin89 when the next attempt is due.
            int connectResult = MyTcpClient._cpNotConnected;
            if (isConnected())
            {   // Already connected earlier
                // A time a year ahead is the only value this method stores that
                // ThinksWhereConnected reports as connected.
                tryToConnectToAcmPlugin89 = DateTime.Now.AddDays(365);
                return MyTcpClient._cpAlreadyConnected;
            }
            _xRelay.UpdateStatus(1+2, "Attempting ACM Connection" + _xRelay.thread_getStr(1+25) + "..." + Environment.NewLine);
            string aIPAddress = "";

            // With no listener socket, the address comes from thread_getStr(1+20). Otherwise the
            // remote address of that socket is used, and failing to read it schedules a retry in
            // 60 seconds.
            if (listenerSocket88 == null)
            {
                aIPAddress = _xRelay.thread_getStr(1+20);
            }
            else if (MyTcpClient.getRemoteIPEndPt_Addr(listenerSocket88, ref aIPAddress) == false)
            {
                _xRelay.UpdateStatus(1+1, "ERROR: Could not attain IP address. Connection" + _xRelay.thread_getStr(1+25) + " to ACM not attempted." + Environment.NewLine);
                _xRelay.UpdateStatus(1+2, "ERROR: Could not attain IP address. Connection" + _xRelay.thread_getStr(1+25) + " to ACM not attempted." + Environment.NewLine);
                tryToConnectToAcmPlugin89 = DateTime.Now.AddSeconds(_tryConnectToPluginListenerSeconds);
                return connectResult;
            }
            // An empty address returns 0 without touching the retry time.
            if (aIPAddress != "")
            {
                // Connects one port above the configured one; a configured value of 85 gives port
                // 86.
                var port89 = SharedFiles.myTools.strToInt(_xRelay.thread_getStr(1+13), MyTcpClient._DEFAULTPORT);
                var port90 = port89 + 1;

                int try_cnt = 1;
                {
                    // A TRYMAX below 1 skips the loop and reaches the final return with a
                    // 60-second retry.
                    for (; try_cnt <= TRYMAX; try_cnt++)
                    {
                        try
                        {
                            _xRelay.UpdateStatus(1+1, "Connecting to ACM." + _xRelay.thread_getStr(1+25) + " (attempt " + (Convert.ToString(try_cnt)) + " of " + TRYMAX.ToString() + ") port:" + port90 + " ... ");
                            _xRelay.UpdateStatus(1+2, "Connecting to ACM." + _xRelay.thread_getStr(1+25) + " (attempt " + (Convert.ToString(try_cnt)) + " of " + TRYMAX.ToString() + ") port:" + port90 + " ... ");
                            if (Connect(aIPAddress, port90, false, 5))
                            {
                                _xRelay.UpdateStatus(1+1, "[Successful]" + Environment.NewLine);
                                _xRelay.UpdateStatus(1+2, "[Successful]" + Environment.NewLine);
                                tryToConnectToAcmPlugin89 = DateTime.Now.AddSeconds(_tryConnectToPluginListenerSeconds);
                                connectResult = MyTcpClient._cpJustConnected;
                                return connectResult;
                            }
                            else
                            {
                                // Waits 1.5 seconds after each failed attempt, including the last,
                                // before reporting.
                                Thread.Sleep(MyTcpClient.slp_1500);
                                // The "[Failed]" suffix is written only when
                                // localSrvrTCP._AcmPluginIsConnected88() returns true.
                                if (localSrvrTCP._AcmPluginIsConnected88())
                                {
                                    _xRelay.UpdateStatus(1+1, "[Failed]" + Environment.NewLine);
                                    _xRelay.UpdateStatus(1+2, "[Failed]" + Environment.NewLine);
                                }
                                if (try_cnt >= TRYMAX)
                                {
                                    _xRelay.UpdateStatus(1+1, "Failed to connect to ACM plugin." + Environment.NewLine);
                                    _xRelay.UpdateStatus(1+2, "Failed to connect to ACM plugin." + Environment.NewLine);
                                    tryToConnectToAcmPlugin89 = DateTime.Now.AddSeconds(_tryConnectToPluginListenerSeconds);
                                    connectResult = MyTcpClient._cpNotConnected;
                                    return connectResult;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception ends the retries at once, even with attempts left, and
                            // schedules the next try in 60 seconds. The failure summary is shown
                            // only when this was the last attempt.
                            Thread.Sleep(MyTcpClient.slp_1500);
                            _xRelay.UpdateStatus(1+0, "ACM Connect Exception: " + e.Message + Environment.NewLine);
                            if (try_cnt >= TRYMAX)
                            {
                                _xRelay.UpdateStatus(1+1, "Failed to connect to ACM plugin." + Environment.NewLine);
                                _xRelay.UpdateStatus(1+2, "Failed to connect to ACM plugin." + Environment.NewLine);
                            }
                            tryToConnectToAcmPlugin89 = DateTime.Now.AddSeconds(_tryConnectToPluginListenerSeconds);
                            connectResult = MyTcpClient._cpNotConnected;
                            return connectResult;
                        }
                    }
                    tryToConnectToAcmPlugin89 = DateTime.Now.AddSeconds(_tryConnectToPluginListenerSeconds);
                    return MyTcpClient._cpNotConnected;
                }
            }
            else
            {
                return MyTcpClient._cpNotConnected;
            }
        }

        /// <summary>
        /// Null checks let this run before Connect or twice in a row. Afterwards isConnected is
        /// false, because the reader, writer and client are null.
        /// </summary>
        public void Disconnect()
        {
            _connected = false;
            if (_streamReader != null)
            {
                _streamReader.Close();
            }
            if (_streamWriter != null)
            {
                _streamWriter.Close();
            }
            if (_client != null)
            {
                _client.Close();
            }
            _streamReader = null;
            _streamWriter = null;
            _client = null;
        }

        public bool isConnected()
        {
            // TcpClient.Connected reflects the socket as of its last operation, so a peer that has
            // gone away can still read as connected until a send or receive fails.
            return ((_client != null) && (_streamReader != null) && (_streamWriter != null) && (_client.Connected == true));
        }

        public void WriteLine(string sendStr)
        {
            // Writes nothing and reports nothing when the last Connect failed or Disconnect has
            // run.
            if (_connected == false) { return; }

            try
            {
                // Flush pushes the line out at once; a failure is logged at level 1 and not
                // raised.
                _streamWriter.WriteLine(sendStr); 
                _streamWriter.Flush();
            }
            catch (Exception e)
            {
                _xRelay.UpdateStatLine(1+0, "WriteLine Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Sends without waiting for a reply and drops the null return.
        /// </summary>
        public void sendAcmOn89(string messageType, string messageContent, int updtStatLvl)
        {
            sendAcmOn89(messageType, messageContent, updtStatLvl, false/* getResponseOn89 */);
        }
    
        /// <summary>
        /// Format Outmessage and send to ACM
        /// </summary>
        /// <returns>null:noReply, else reply</returns>
        public string sendAcmOn89(string messageType, string messageContent, int updtStatLvl, bool getResponseOn89)
        {
            // Example: type "X" with content "Y" produces "<xPro.start.X>Y<xPro.stop>|", sent as
            // one line.
            string Outmessage = "<xPro.start." + messageType + ">" + messageContent + "<xPro.stop>|";
            // whr records the last step reached, so the exception message shows where the send or
            // read stopped, including whether the writer was null.
            string whr = "aAO89.000";

            try
            {
                _xRelay.UpdateStatLine(updtStatLvl, "SEND TO: ACM: " + Outmessage);

                whr = "aAO89.247" + (null == _streamWriter ? "_streamWriter==null" : "_streamWriter!=null");
                _streamWriter.WriteLine(Outmessage);
                whr = "aAO89.248";
                _streamWriter.Flush();
                whr = "aAO89.249";
                string gotItStr = null;
                if (getResponseOn89)
                {
                    whr = "aAO89.253";
                    // Blocks on ReadLine until one full line arrives; this class sets no read
                    // timeout.
                    gotItStr = _streamReader.ReadLine();
                    whr = "aAO89.259";
                }
                whr = "aAO89.260";
                return gotItStr;
            }
            catch (Exception e)
            {
                _xRelay.UpdateStatLine(1+0, "UNABLE TO SEND TO: ACM: " + Outmessage);
                _xRelay.UpdateStatLine(1+2, "sendAcmOn89(" + whr + ") Exception: " + e.Message);
                return null;
            }
        }


        /// <summary>
        /// Passes the "doNotGetResults" marker as results, which makes sendStrGetReply return right
        /// after writing. Returns false only when the writer is null or an exception is thrown
        /// before the write completes.
        /// </summary>
        public bool sendString(int readByBytesBUFSIZ, string sendStr)
        {
            string dmmy = "doNotGetResults";

            bool iv = sendStrGetReply(readByBytesBUFSIZ, sendStr, ref dmmy, "", 4, 15);
            if (MyTcpClient._DBUGMSG2016SEP30 == true)
            {
                _xRelay.UpdateStatLine(1, "[DBMSEP30].after: sendStrGetReply(2)");
            }
            return iv;
        }

        public bool sendStrGetReply(int readByBytesBUFSIZ, string sendStr, ref string results, 
            string sentToLbl, int sentToUpdtLevel, int tryReadForSeconds_15)
        {
            // Writes sendStr as a line (nothing when it is null), then collects a reply in one of
            // three ways, chosen by readByBytesBUFSIZ and the request text. Returns whether any
            // reply text arrived. An empty reply drops the connection, and exceptions are logged
            // and yield false.
            bool gotSomething = false;
            if (_streamWriter == null)
            {
                _xRelay.UpdateStatLine(1, "sendStrGetReply aborted: (_streamWriter == null)");
                return false;
            }
            try
            {
                string ip_addr;
                int ipport;

                ip_addr = "?";
                ipport = 0; 
                // The peer address and port are read only for the log line below; "?" and 0 remain
                // when the endpoint is not an IPEndPoint.
                SharedFiles.myTools.getRemoteIPEndPt_Addr(_client.Client, ref ip_addr, ref ipport);
                string qry_RspWithEndWith = "";
                if (sendStr != null)
                {
                    // For example, "<query><all doors>|" upper-cased matches the first entry,
                    // which selects "<END DOORSTATUS>|" as the end marker.
                    foreach (request_response rr in _request_responseList)
                    {
                        if (sendStr.ToUpper().Contains(rr.requestId))
                        {
                            qry_RspWithEndWith = rr.responseEndWith;
                            break;
                        }
                    }
                    _streamWriter.WriteLine(sendStr);
                    _streamWriter.Flush();
                }
                // The marker from sendString means: return after the write without reading.
                if (results.Equals("doNotGetResults"))
                {   
                    return true;
                }

                _xRelay.UpdateStatLine(sentToUpdtLevel, "SentTo "+sentToLbl+"(" + ip_addr + ", " + ipport + "): \"" + ((sendStr == null) ? "null" : sendStr) + "\"");
                if (readByBytesBUFSIZ > 0)
                {
                    int lenCountBytes = 0;
                    if (qry_RspWithEndWith.Length > 0)
                    {
                        string errMsg;
                        // Marker mode allows 5 times the buffer size per chunk and 90 seconds
                        // overall. Reading ends once the marker has been seen with "<ACK>|"
                        // somewhere after it.
                        results = readByByteEndwith(_stream, _streamReader,
                            (readByBytesBUFSIZ) * 5, 1000 * 90, qry_RspWithEndWith, "<ACK>|", out errMsg);
                        lenCountBytes = results.Length;
                        if (errMsg != null)
                        {
                            _xRelay.UpdateStatSplit(3, "Problem reading ...", results, '|');
                            _xRelay.UpdateStatLine(1+0, "Error receiving(" + qry_RspWithEndWith + "): " + errMsg);
                        }
                        else 
                        {
                            _xRelay.UpdateStatLine(1 + 2, "Received(" + qry_RspWithEndWith + "): OK");
                        }
                    }
                    else
                    {
                        // Count mode waits up to 8 seconds for the first data, or 30 minutes for
                        // the user-with-image query. readByteByByte then stops after 1.1 seconds
                        // of silence or at 4 times the buffer size.
                        int tryFor = 8;
                        if (sendStr.Contains("<QUERY><ALL USERWITHIMAGE>"))
                        {
                            tryFor = 30 * 60;   // 30 minutes
                        }
                        results = MyTcpClient.readByteByByte(_stream, _streamReader, readByBytesBUFSIZ * 4, 1000 * tryFor, ref lenCountBytes);
                        int maxTryCnt = 25;
                        // Up to 24 more chunks, each of one buffer size, are appended while data
                        // is still waiting.
                        for (int i = 2; ((_stream.DataAvailable == true) && (i <= maxTryCnt)); i++)
                        {
                            results = results + MyTcpClient.readByteByByte(_stream, _streamReader, (readByBytesBUFSIZ), 1000 * 4, ref lenCountBytes);
                        }
                    }
                    // readByteByByte resets lenCountBytes on each call, so after any extra chunk
                    // it holds only the last chunk's length, and this mismatch line is logged.
                    if (lenCountBytes != results.Length)
                    {
                        _xRelay.UpdateStatLine(1+2, "FROM MELRAVIA: cbufLen(" + lenCountBytes.ToString() + ") != results.Len(" +
                            results.Length.ToString() + ")");
                    }
                    gotSomething = results.Length > 0;
                }
                else
                {   // Read Line
                    // Line mode polls every half second for up to tryReadForSeconds_15 seconds and
                    // returns the first line once any data is waiting. The first idle pass logs a
                    // waiting message, and later passes append FOR_ACM._TILDE_STR and a dot.
                    bool doDoneMsg = true;
                    DateTime whenToQuit = DateTime.Now.AddSeconds(tryReadForSeconds_15);
                    _xRelay.UpdateStatLine(1 + 3, "Timeout: \"" + this._streamReader.BaseStream.ReadTimeout.ToString() + "\"");
                    while (whenToQuit > DateTime.Now)
                    {
                        if (_stream.DataAvailable)
                        {
                            results = _streamReader.ReadLine();
                            _xRelay.UpdateStatLine(1+2, "received back: \"" + results + "\"");
                            gotSomething = true;
                            break;
                        }
                        if (doDoneMsg)
                        {
                            _xRelay.UpdateStatLine(1 + 2, "Waiting for Data From ACM");
                            doDoneMsg = false;
                        }
                        else
                        {
                            _xRelay.UpdateStatus(1 + 2, FOR_ACM._TILDE_STR + ".");
                        }
                        Thread.Sleep(slp_500);
                    }
                }
                // With no reply, a still-connected client is disconnected and
                // localSrvrTCP._whenToConnectToAcmListener89 is set to the present time, while the
                // status line announces a reconnect to the ACM listener.
                if (gotSomething == false)
                {
                    if (MyTcpClient._DBUGMSG2016SEP30 == true)
                    {
                        _xRelay.UpdateStatLine(1, "[DBMSEP30]: sendStrGetReply().IN: if (!gotSomething)");
                    }
                    _xRelay.UpdateStatLine(1 + 0, "No sendStrGetReply results.");
                    if (isConnected())
                    {
                        string remoteComputerIP;
                        int remoteComputerPort;
                        remoteComputerIP = ((System.Net.IPEndPoint)(_client.Client.RemoteEndPoint)).Address.ToString();
                        remoteComputerPort = ((System.Net.IPEndPoint)(_client.Client.RemoteEndPoint)).Port;
                        _xRelay.UpdateStatLine(1 + 2, "Disconnecting from(" + remoteComputerIP + ", " + remoteComputerPort + ") ... Reconnecting to ACM Listener.");
                        Disconnect();
                        localSrvrTCP._whenToConnectToAcmListener89 = DateTime.Now;
                    }
                }
                else
                {
                    if (MyTcpClient._DBUGMSG2016SEP30 == true)
                    {
                        _xRelay.UpdateStatLine(1, "[DBMSEP30]: sendStrGetReply().ELSE.OF: if (!gotSomething)");
                    }
                }
            }
            catch (Exception e)
            {
                _xRelay.UpdateStatLine(1 + 0, "sendStrGetReply Exception: " + e.Message);
            }
            return gotSomething;
        }

        /// <summary>
        /// Reads from this connection's own stream and discards the length count.
        /// </summary>
        public string readByteByByte(int bufsize, int timeoutMillisec)
        {
            int cbufLen = 0;
            return readByteByByte(_stream, _streamReader, bufsize, timeoutMillisec, ref cbufLen);
        }

        public string readByByteEndwith(NetworkStream stream, StreamReader reader, 
            int bufsize, int timeoutMillisec, 
            string responseEndWith, string responseEndWith2, out string errorMsgNullIfNoError)
        {            
            // Declare variables.
            errorMsgNullIfNoError = null;
            // Collects text until responseEndWith has arrived with responseEndWith2 anywhere after
            // it, or until timeoutMillisec has passed since the start. Text read so far is
            // returned either way, and errorMsgNullIfNoError stays null only on a normal finish.
            StringBuilder data = new StringBuilder();
            try
            {
                // The char buffer holds at least 25500 chars: a bufsize of 4000 still gets 25500,
                // while 40000 stays 40000.
                int SSSS = (bufsize < 25500) ? 25500 : bufsize;
                char[] cbuf = new char[SSSS];
                int charsRead = 0;
                int totalChars = 0;
                bool keepGoing = true;
                DateTime endTime = DateTime.Now.AddMilliseconds(timeoutMillisec);
                this._xRelay.UpdateStatLine(3, "***** responseEndWith: "+responseEndWith);
                string prevBuf = "";
                while (keepGoing == true)
                {
                    if (stream.DataAvailable)
                    {
                        charsRead = reader.Read(cbuf, totalChars, SSSS - totalChars);
                        totalChars += charsRead;

                        // Just got new buffer, concat with the rest to find 
                        string now_Buf = new string(cbuf, 0, totalChars);
                        // Searches the tail kept from the last pass joined to everything read
                        // since the last flush, so a marker cut in two when cbuf was flushed into
                        // data is still found.
                        int endWithNo1stChr = (prevBuf + now_Buf).IndexOf(responseEndWith);
                        bool foundTheEndwith;
                        if (endWithNo1stChr >= 0)
                        {
                            string buf3 = (prevBuf + now_Buf).Substring(endWithNo1stChr + responseEndWith.Length);
                            foundTheEndwith = buf3.Contains(responseEndWith2);
                        }
                        else
                        {
                            foundTheEndwith = false;
                        }
                        if (foundTheEndwith)
                        {   
                            keepGoing = false;
                        }
                        else
                        {   // Then keep this portion
                            // Keeps the last responseEndWith.Length chars. For example, with the
                            // 17-char door-status marker and 100 chars held, chars 83 to 99 are
                            // kept.
                            prevBuf = now_Buf.Substring(Math.Max(0, (totalChars - responseEndWith.Length)));
                        }

                        // The next Read starts right after the chars already held, so no unwritten
                        // slot is left between reads.
                        // Once the char buffer fills, its contents move to data and the next reads
                        // start over at index 0.
                        if (totalChars >= SSSS)
                        {
                            data.Append(now_Buf);
                            totalChars = 0;
                        }
                    }
                    else
                    {
                        // The deadline is fixed at the start and is not extended when data
                        // arrives, so a long reply can end with "Read timeout" and partial text.
                        if (endTime.Ticks < DateTime.Now.Ticks)
                        {
                            errorMsgNullIfNoError = "Read timeout";
                            keepGoing = false;
                        }
                        Thread.Sleep(slp_98);
                    }
                }
                // Chars read since the last flush are appended last, so data holds everything
                // read, in order.
                if (totalChars > 0)
                {
                    data.Append(new string(cbuf, 0, totalChars));
                }
            }
            catch (Exception e)
            {
                errorMsgNullIfNoError = "readByByteEndwith() Exception: " + e.Message;
            }
            return data.ToString();            
        }

        public static string readByteByByte(NetworkStream stream, StreamReader reader, 
            int bufsize, int timeoutMillisec, ref int cbufLen)
        {
            // Reads until bufsize chars are held, the application starts closing, or the time
            // limit passes. Until data first arrives, the limit counts from the start; after that
            // it is a fixed 1100 milliseconds counted from each read, so reading ends after 1.1
            // seconds of silence. cbufLen returns the number of chars read.
            string data = "";
            char[] cbuf = new char[bufsize];
            DateTime startTime = DateTime.Now;
            cbufLen = 0;
            int charsRead = 0;
            while ((startTime.AddMilliseconds(timeoutMillisec) >= DateTime.Now) && 
                (cbufLen < bufsize) && (Program._ApplicationClosing == false))
            {
                if (stream.DataAvailable)
                {
                    charsRead = reader.Read(cbuf, cbufLen, bufsize - cbufLen);

                    cbufLen += charsRead;
                    startTime = DateTime.Now;
                    timeoutMillisec = 1100;     // Decrease to this time once we are getting results.
                }
                else
                {
                    Thread.Sleep(slp_98);
                }
            }

            data = new string(cbuf, 0, cbufLen);
            return data;
        }

        public static string readByteUntilChar(NetworkStream stream, StreamReader reader, int bufsize, 
            char readUntilChar, ref int returnCBufLen)
        {
            // Reads one char at a time until readUntilChar arrives (it is kept in the result),
            // bufsize chars are held, the stream ends, or 45 seconds from the start pass with no
            // data waiting. Returns an empty string when nothing was read.
            DateTime endTime = DateTime.Now.AddMilliseconds(45000);
            char[] cbuf = new char[bufsize];
            int charsRead = (-1);
            returnCBufLen = 0;
            while ((returnCBufLen < bufsize) && (charsRead != readUntilChar) && (Program._ApplicationClosing == false))
            {
                if (stream.DataAvailable)
                {
                    charsRead = reader.Read();
                    if (charsRead >= 0)
                    {
                        cbuf[returnCBufLen++] = (char)charsRead;
                        if (charsRead == readUntilChar)
                        {
                            break;
                        }
                    }
                    else break;
                }
                else if (endTime > DateTime.Now)
                {
                    Thread.Sleep(50);
                }
                else break;
            }
            if (returnCBufLen < 1) { return ""; }
            return new string(cbuf, 0, returnCBufLen);
        }

        //  <ACKSRVR;<PINSTRT;<PIN0;12345</PIN0;</PINSTRT;<PINEND></ACKSRVR<PINEND;
        public static string[] serverMessage_Split(string serverMessage, ref int countFilled)
        {
            // Slots 0 to 28 each take the text of one tag between "<" and ">", and slot 29 joins
            // all remaining tags with spaces. Scanning stops when no "<" remains, or when a "<"
            // has no closing ">", in which case the rest of the string is taken. Example: "<A><B>"
            // gives "A", "B" and an empty third slot with countFilled 3, because the pass that
            // finds no "<" still stores an empty string.
            countFilled = 0;
            string[] theArr = new string[30/*AKHIGHEST*/];
            
            int k1 = (-2);
            int k2 = (-1);
            int k3 = 0;
            // k2 holds the position of the last ">" found, and each search starts just after it.
            for (int i = 0, j = 0; ((j < theArr.Length) && ((k3 > (-1)) && (i > (-1)))); j++)
            {
                string one = "";
                string ttl = "";
                do
                {
                    k3 = serverMessage.Substring(k2 + 1).IndexOf("<");
                    i = (-1);
                    if (k3 >= 0)
                    {
                        k1 = k3 + k2 + 1;
                        i = serverMessage.Substring(k1 + 1).IndexOf(">");
                        if (i >= 0)
                        {
                            k2 = i + k1 + 1;
                            one = serverMessage.Substring(k1 + 1, k2 - 1 - k1);
                        }
                        else
                        {
                            one = serverMessage.Substring(k1 + 1);
                        }
                        if (one.Length > 0)
                        {
                            if (ttl.Length > 0)
                            {
                                ttl = ttl + " " + one;
                            }
                            else
                            {
                                ttl = ttl + one;
                            }
                        }
                    }
                }
                while (((j == (theArr.Length - 1)) && ((k3 > (-1)) && (i > (-1)))));
                theArr[j] = ttl;
                countFilled = j + 1;
            }
            return theArr;
        }

        //------------
        // Returns  Ip4Address, such as: "169.254.12.177"
        public static bool getRemoteIPEndPt_Addr(Socket s, ref string ipAddr)
        {
            int port = 0;
            // Same as the three-argument form, with the port discarded.
            return getRemoteIPEndPt_Addr(s, ref ipAddr, ref port);
        }

        // Returns  Ip4Address, such as: "169.254.12.177"
        public static bool getRemoteIPEndPt_Addr(Socket s, ref string ipAddr, ref int ipPort)
        {
            // Returns false and leaves ipAddr unchanged when the endpoint is not an IPEndPoint; an
            // IPv6 peer yields IPv6 text.
            IPEndPoint ipep = s.RemoteEndPoint as IPEndPoint;
            if (ipep != null)
            {
                ipAddr = ipep.Address.ToString();
                ipPort = ipep.Port;
                return true;
            }
            else
            {
                return false;
            }
        }

        // Returns  Ip4Address, such as: "169.254.12.177"
        public static bool getLocalIPEndPt_Addr(Socket s, ref string ipAddr, ref int ipPort)
        {
            // Same as getRemoteIPEndPt_Addr, but for the socket's local end.
            IPEndPoint ipep = s.LocalEndPoint as IPEndPoint;
            if (ipep != null)
            {
                ipAddr = ipep.Address.ToString();
                ipPort = ipep.Port;
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void Receive(Socket socket, byte[] buffer, int offset, int size, int timeout)
        {
            // Blocks until exactly size bytes have landed in buffer from offset onward. It retries
            // after 30 milliseconds on WouldBlock, IOPending or NoBufferSpaceAvailable and
            // rethrows other socket errors. The timeout, in milliseconds, is checked only before
            // each Receive call, so a single blocking call can run past it.
            int startTickCount = Environment.TickCount;
            int received = 0;
            do
            {
                if (Environment.TickCount > startTickCount + timeout)
                {
                    throw new Exception("Timeout.");
                }
                try
                {
                    received += socket.Receive(buffer, offset + received, size - received, SocketFlags.None);
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.WouldBlock ||
                        ex.SocketErrorCode == SocketError.IOPending ||
                        ex.SocketErrorCode == SocketError.NoBufferSpaceAvailable)
                    {
                        Thread.Sleep(30);
                    }
                    else
                        throw ex;
                }
            } while (received < size);
        }
    }
}
