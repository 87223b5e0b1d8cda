using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;

namespace DRAVAVEX.Plugin
{
    /// <summary>
    /// This class does the transaction reqest(string) to and results(string) from the server
    /// </summary>
    class MyTcpClient
    {
        public struct tcpParam
        {
            public string ipString;
            public int port;
            public DRAVAVEX.Plugin.ISystem system;
            public bool isV6;
            public tcpParam(string ipString, int port, DRAVAVEX.Plugin.ISystem system, bool isV6) {this.ipString = ipString; this.port = port; this.system = system; this.isV6 = isV6;}
        }

        public const int _tryPatchMAX = 4;
        public const int MAX_reqData = 999;

        public static Thread _connectionThreadNew = null;
        public static object _stateLock = new object();
        public static volatile DRAVAVEX.Managers.MXPBridgeConnectionManager.ConnectionState _connectionState = DRAVAVEX.Managers.MXPBridgeConnectionManager.ConnectionState.Disconnected;

        static private System.Net.Sockets.TcpClient _client = null;
        private static System.Net.Sockets.NetworkStream _stream = null;
        private static StreamReader _streamReader = null;
        public static StreamWriter _streamWriter = null;
        public static DRAVAVEX.Plugin.ISystem _system = null;

        public const int _TRUE = 1;
        public const int _FALSE = 0;
        public static int _listenerOn = _FALSE;
        private static MyTcpListener _myTcpListener = null;
        private static object _tcpParameters = null;
        private static string _patchHostName = "";
        private static int _patchPort = 0;
        public static string _reConnect_hostName = "";
        public static int _reConnect_port = 0;
        public static string _reConnect_callerId = "";

        public static bool _lastIsConnected = false;
        public static bool Connect(string hostName, int port, DRAVAVEX.Plugin.ISystem system, string callerId)
        {
            if (isConnected() == false)
            {
                if (system != null)
                    _system = system;
                else
                    LogFile.ACUtil_Err("MXPBTcpClient", "Connect(" + callerId + ") (system == null)");

                LogFile.ACUtil_Log(2, "MXPBTcpClient", "MXPBTcpCliConnect(from:" + callerId + ") : Beginning...");

                if (port < 1)
                    port = _system.ConnectionManager.sys_PortOut;

                LogFile.ACUtil_Log(3, "MXPBTcpClient", "Connect(" + (_listenerOn != _TRUE).ToString() + ")");
                bool hasBeenConnected = isConnected();
                if (hasBeenConnected)
                {
                    LogFile.ACUtil_Log(3, "MXPBTcpClient", "MXPBTcpCliConnect(from:" + callerId + ") : Already Connected.");
                    return hasBeenConnected;
                }

                LogFile.ACUtil_Log(3, "MXPBTcpClient", "MXPBTcpCliConnect(from:" + callerId + ") : Attempting Connect.");
                try
                {
                    if (port == _system.ConnectionManager.sys_PortOut)
                        LogFile.ACUtil_Log(3, "MXPBTcpClient", "***MyTC.Connect(ip:" + hostName + "  port88?" + port.ToString() + ")");
                    else
                        LogFile.ACUtil_Err("MXPBTcpClient", "***MyTC.Connect(ip:" + hostName + "  port88?" + port.ToString() + ")");

                    _client = new TcpClient(hostName, port);

                    LogFile.ACUtil_Log(3, "MXPBTcpClient", "***Before: _stream = _client.GetStream();");
                    _stream = _client.GetStream();

                    LogFile.ACUtil_Log(3, "MXPBTcpClient", "***Before: _streamReader = new StreamReader(_stream);");
                    _streamReader = new System.IO.StreamReader(_stream, MXPBridge.EncodingUtil._writer_streamEncoding);

                    LogFile.ACUtil_Log(3, "MXPBTcpClient", "***Before: _streamWriter = new StreamWriter(_stream);");
                    _streamWriter = new System.IO.StreamWriter(_stream, MXPBridge.EncodingUtil._writer_streamEncoding);
                }
                catch (ArgumentNullException ex)
                {
                    LogFile.ACUtil_Err("MXPBTcpClient", ex.Message + "DRAVAVEX.Client ArgumentNullException");
                }
                catch (SocketException so)
                {
                    LogFile.ACUtil_Err("MXPBTcpClient", so.Message + "DRAVAVEX.Client SocketException(" + so.ErrorCode + ")");
                }
                catch (Exception e)
                {
                    LogFile.ACUtil_Err("MXPBTcpClient", e.Message + "DRAVAVEX.Client Exception");
                }
            }
            LogFile.ACUtil_Log(3, "MXPBTcpClient", "***Before: isConnected()");
            return isConnected();
        }

        public static void start89ListenerOnce(string hostName, int portPlus1, DRAVAVEX.Plugin.ISystem system)
        {
            _system = system;
            LogFile.ACUtil_Log(3, "MXPBTcpClient", "if (" + _listenerOn + " != " + _TRUE + " && _tcpParameters ==" + ((_tcpParameters == null) ? "T" : "F") + " null)");
            if (_listenerOn != _TRUE && _tcpParameters == null)
            {
                LogFile.ACUtil_Log(3, "MXPBTcpClient", "MyCliConnect(): ATTEMPTING startTcpListener(" + hostName + ", " + portPlus1.ToString() + ", _system)");
                // Set before the listener thread starts, which runs only while it is set.
                _listenerOn = _TRUE;
                if (startTcpListener(hostName, portPlus1, _system))
                {
                    LogFile.ACUtil_Log(3, "MXPBTcpClient", "*** MXPB-Plugin_IS-LISTENING ***(" + hostName + ", " + portPlus1.ToString() + ", _system)");
                }
                else
                {
                    _listenerOn = _FALSE;
                    LogFile.ACUtil_Log(3, "MXPBTcpClient", "*** MXPB-Plugin_IS-NOT-LISTENING ***(" + hostName + ", " + portPlus1.ToString() + ", _system)");
                }
                Thread.Sleep(300);
            }
        }

        public static bool isConnected(string callerId)
        {
            bool tmpIsConnected = (_client != null && _client.Connected
                    && _stream != null
                    && _streamReader != null
                    && _streamWriter != null);
            if (callerId != null)
                LogFile.ACUtil_Log(3, "MXPBTcpClient", "MyTC_" + callerId + "_isConnected[" + tmpIsConnected.ToString().Substring(0, 2) + "]()");
            
            return tmpIsConnected;
        }

        public static bool isConnected()
        {
            bool tmpIsConnected = (_client != null && _client.Connected
                    && _stream != null
                    && _streamReader != null
                    && _streamWriter != null);
            
            LogFile.ACUtil_Log(3, "MXPBTcpClient", "isConnected[" + tmpIsConnected.ToString().Substring(0, 2) + "]()");

            if (tmpIsConnected != _lastIsConnected)
            {
                _system.ConfigurationManager.updtDoorControllers(tmpIsConnected);
                _lastIsConnected = tmpIsConnected;
            }

            return tmpIsConnected;
        }

        public static void Disconnect(bool ifDoClose)
        {
            if (ifDoClose && isConnected())
            {
                LogFile.ACUtil_Log(3, "MXPBTcpClient", "Disconnect88(" + ifDoClose.ToString() + ")");
                _streamReader.Close();
                _streamWriter.Close();
                _stream.Close();
                _client.Close();
                _streamReader = null;
                _streamWriter = null;
                _stream = null;
                _client = null;
            }
        }

        public static bool reqDataFromTcp(string reqId, ref string results)
        {
            string dummy = "";
            return reqDataFromTcp(reqId, ref results, ref dummy);
        }

        public static bool reqDataFromTcp(string reqId, ref string results, ref string errorMessage)
        {
            string tryCb = "rDFT.000";
            bool enteredWhileLoopToGetData = false;
            if (_streamWriter == null)
            {
                errorMessage = reqId + " aborted: (_streamWriter == null)";
                LogFile.ACUtil_Err("MXPBTcpClient", errorMessage);
                return false;
            }

            try
            {
                tryCb = "rDFT.281";

                string readReq;
                string[] cmdAndParmsAy = reqId.Split(":".ToCharArray());
                if (cmdAndParmsAy.Length < 2)
                    readReq = "<" + reqId + ">|";
                else
                    readReq = "<" + cmdAndParmsAy[0] + "><" + cmdAndParmsAy[1] + ">|" ;

                LogFile.ACUtil_Log(3, "reqDataFromTcp", reqId + " about to (r):" + readReq);

                tryCb = "rDFT.293";

                #region try to do the write and read patching over TCP connection problems, patches and retrys count
                for (int i = 0; i < _tryPatchMAX; i++)
                {
                    tryCb = "rDFT.296";

                    if (i > 0) LogFile.ACUtil_Log(2, "reqDataFromTcp", "tryPatch = " + i.ToString());

                    #region write to server
                    if (isConnected(reqId))
                    {
                        if (reqId.Equals("continueLastReq"))
                            LogFile.ACUtil_Log(2, "reqDataFromTcp", reqId);
                        else
                        {
                            string ipAddr = "";
                            int ipPort = 0;
                            if (SharedFiles.myTools.getRemoteIPEndPt_Addr(_client.Client, ref ipAddr, ref ipPort))
                                LogFile.ACUtil_Log(4, "reqDataFromTcp", reqId + " addr(" + ipAddr + ") port(" + ipPort.ToString() + ")");
                            else
                                LogFile.ACUtil_Err("reqDataFromTcp", reqId + " addr(?) port(?)");

                            _streamWriter.WriteLine(readReq);
                            _streamWriter.Flush();
                            LogFile.ACUtil_Log(2, "reqDataFromTcp", reqId + " sent");
                        }
                    }
                    else
                        LogFile.ACUtil_Log(4, "reqDataFromTcp", reqId + " (NOT MyTcpConnected)");
                    #endregion write to server

                    tryCb = "rDFT.318";

                    #region wait for server response
                    Thread.Sleep(100);

                    int j;
                    for (j = 0; j < 12000; j++)
                    {
                        tryCb = "rDFT.323";

                        tryCb += ((_client == null) ? "_client==null" : "_client!=null");
                        tryCb += ((_stream == null) ? "_stream==null" : "_stream!=null");

                        if (_stream.DataAvailable == false)
                        {
                            tryCb = "rDFT.327";
                            Thread.Sleep(100);
                        }
                        else
                        {
                            #region read response
                            try
                            {
                                tryCb = "rDFT.332";
                                results = _streamReader.ReadLine();
                            }
                            catch (Exception eR)
                            {
                                // eR:An exception has been thrown when the end of the network stream is reached.
                                // patch for unexplained connection or datastream problems (e.g. server restarted)
                                LogFile.ACUtil_Log(2, "reqDataFromTcp", "tryPatch(" + tryCb + ") since: " + eR.Message);
                                Disconnect(true);
                                if (Connect(_patchHostName, _patchPort,  null/*system*/, "patch"))
                                {
                                    LogFile.ACUtil_Log(2, "reqDataFromTcp", "tryPatch Connected");
                                    j = 8765; ///<< exit inner for loop too
                                    continue;
                                }

                                LogFile.ACUtil_Log(2, "reqDataFromTcp", "tryPatch CAN NOT BE DONE, RECONNECT FAILED.");
                                LogFile.ACUtil_Log(2, "reqDataFromTcp", "tryPatch attempted since read exception: " + eR.Message);
                            }
                            tryCb = "rDFT.350";
                            i = 120 * 3 + 5; ///<< exit outer for loop too
                            LogFile.ACUtil_Log(2, "reqDataFromTcp", reqId + " ReadLine Processed");
                            LogFile.ACUtil_Log(3, "reqDataFromTcp", reqId + " Read: " + results);
                            enteredWhileLoopToGetData = true;
                            break;
                            #endregion read response
                        }
                        tryCb = "rDFT.356";
                    }
                    tryCb = "rDFT.357";
                    #endregion wait for server response

                    if (j >= 8765)
                        tryCb = "rDFT.360";
                    else
                        tryCb = "rDFT.362";
                } //try another way if error happened (e.g. restart server)
                #endregion try to do the write and read, with patching

                tryCb = "rDFT.363";
                if (!enteredWhileLoopToGetData)
                    errorMessage = "No " + reqId + " results";

                tryCb = "rDFT.366";
            }
            catch (Exception e)
            {
                errorMessage = reqId + " Exception(" + tryCb + "): " + e.Message;
                LogFile.ACUtil_Err("reqDataFromTcp", errorMessage);
            }
            return enteredWhileLoopToGetData;
        }

        public static bool sendCommand(string command)
        {
            if (!isConnected("sendTcpMsg"))
            {
                bool doNotTry = true;
                if (_reConnect_hostName != null && _reConnect_hostName.Length > 0 && _reConnect_port > 0 && Connect(_reConnect_hostName, _reConnect_port, _system, _reConnect_callerId))
                {
                    doNotTry = false;
                    _reConnect_hostName = "";
                    _reConnect_port = 0;
                    _reConnect_callerId = "";
                }

                if (doNotTry)
                {
                    LogFile.ACUtil_Err("MXPBTcpClient", command + " aborted: (PortOut(" + _system.ConnectionManager.sys_PortOut + ") not connected)");
                    return false;
                }
            }
            try
            {
                LogFile.ACUtil_Log(3, "reqDataFromTcp", "About to (s):" + command);
                _streamWriter.WriteLine(command);
                _streamWriter.Flush();
                return true;
            }
            catch (Exception e)
            {
                LogFile.ACUtil_Err("reqDataFromTcp", "sendTcpMsg Exception: " + e.Message);
                return false;
            }
        }

        // "<python command><param1>|<param2>_
        // <param1>= "<param1name><param1data>
        // <param2>= "<param2name><param2data>  etc...
        public static string[] serverMessage_Split(string serverMessage, ref int countFilled)
        {
            countFilled = 0;
            string[] parsedData = new string[MAX_reqData];
            int posBegin = -2;
            int posFinish = -1; //sum of pos's +1(for next Index plus) if posted , i.e. posFinish+1 or posBegin+1
            int plusPos = 0;
            for (int bktPos = 0, parseAyLen = 0; parseAyLen < parsedData.Length && (plusPos > -1 && bktPos > -1); parseAyLen++)
                
            {
                string parsedDataItem = "";
                string cellContents = "";

                plusPos = serverMessage.Substring(posFinish + 1).IndexOf("<");
                bktPos = -1;

                if (plusPos >= 0)
                {
                    posBegin = plusPos + posFinish + 1;
                    bktPos = serverMessage.Substring(posBegin + 1).IndexOf(">");
                    if (bktPos >= 0)
                    {
                        posFinish = bktPos + posBegin + 1;
                        parsedDataItem = serverMessage.Substring(posBegin + 1, -1 + posFinish - posBegin);
                    }
                    else
                    {
                        parsedDataItem = serverMessage.Substring(posBegin + 1);
                    }
                    if (parsedDataItem.Length > 0)
                    {
                        if (cellContents.Length > 0)
                        {
                            cellContents += " " + parsedDataItem;
                        }
                        else
                        {
                            cellContents += parsedDataItem;
                        }
                    }
                }
                if (plusPos >= 0)
                {
                    parsedData[parseAyLen] = cellContents;
                    countFilled = parseAyLen + 1;
                }
            }

            return parsedData;
        }
        
        public static System.Threading.Thread _listenerThread = null;

        public static bool startTcpListener(string ipString, int cliPortPlus1, DRAVAVEX.Plugin.ISystem system)
        {
            try
            {
                if (_tcpParameters == null)
                {
                    #region setup socket and thread
                    bool isV6 = false;
                    try
                    {
                        _tcpParameters = new tcpParam(ipString, cliPortPlus1, system, isV6);
                    }
                    catch (Exception np)
                    {
                        string novals = (ipString == null) ? "ipString==null" : ipString;
                        novals += ", cliPortPlus1==" + cliPortPlus1.ToString();
                        novals += ", system " + ((system == null) ? "==" : "!=") + " null";
                        novals += ", isV6==" + isV6.ToString();
                        LogFile.ACUtil_Log(3, "startTcpListener", "Exception on new tcpParam(" + novals + "): " + np.Message);
                    }

                    string threadAction = "(none)";
                    try
                    {
                        threadAction = "_listenerThread = new Thread(doTcpListener_thread)";
                        _listenerThread = new System.Threading.Thread(doTcpListener_thread);
                        threadAction = "_listenerThread.Start(_tcpParameters)";
                        _listenerThread.Name = "DRAVAVEX tcpListenerMain Thread";
                        _listenerThread.Start(_tcpParameters);
                    }
                    catch (Exception et)
                    {
                        LogFile.ACUtil_Log(3, "startTcpListener", "Exception on " + threadAction + ": " + et.Message);
                    }
                    #endregion setup socket and thread
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static void doTcpListener_thread(object tcpParameter)
        {
            LogFile.ACUtil_Log(3, "MXPBTcpListener", "In: doTcpListener_thread(tcpParameter" + ((tcpParameter == null) ? "==" : "!=") + "null)");
            tcpParam t = (tcpParam)tcpParameter;
            
            if (_myTcpListener == null)
            {
                string novals = (t.ipString == null) ? "t.ipString==null" : t.ipString;
                novals += ", " + t.port.ToString();
                novals += ", " + t.isV6.ToString();
                LogFile.ACUtil_Log(3, "MXPBTcpListener", "_myTcpListener = new MyTcpListener(" + novals + ");");
                _myTcpListener = new MyTcpListener(t.ipString, t.port, t.system, t.isV6);
                if (_myTcpListener == null)
                    LogFile.ACUtil_Err("MXPBTcpListener", "(_myTcpListener == null), can not call '_myTcpListener.listenerMain();'");
                else                    
                    _myTcpListener.listenerMain();
                _myTcpListener = null;
                _tcpParameters = null;
            }
        }
    }
}
