/*
 * Runs a TCP server for incoming data on a background thread, started by the constructor. The
 * thread binds the given port and polls for pending connections. Each accepted socket goes into a
 * list that is polled each pass. When a socket becomes readable, it is handed to a new handler
 * thread in a free slot of a fixed, static thread table, and is then dropped from the list. Close
 * and FrmMain._appClosing stop the loops through ServerIsLive, and Close also aborts busy handler
 * threads.
 */
using Melravia.PureAccess.ADPod.Common;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PANRServ.PaBasic
{
    public class thBasicInputTCP
    {
        public static Thread _IPv6MainThread;

        private FrmMain _form1;

        /// <summary>
        /// Size of the handler thread table; it is the most handlers that can be tracked at once.
        /// </summary>
        private const int _listening_threadsPOSSIBLE = 1024;

        /// <summary>
        /// Handler thread slots. They are static, so every instance and the handler code share one
        /// table, and the matching index in _listening_threadAvaiableAy marks whether the slot is
        /// free.
        /// </summary>
        public static Thread[] _listening_threadAy = new Thread[_listening_threadsPOSSIBLE];
        public static int _listening_threadAvaiableAy_Count = 0;
        public static bool[] _listening_threadAvaiableAy = new bool[_listening_threadsPOSSIBLE];

        private TcpListener _listener;
        public static bool ThBasicThreadIsRunning = false;

        /// <summary>
        /// Earliest time SocketIsConnected may write its next log line. It is static, so the
        /// throttle is shared by all callers.
        /// </summary>
        private static DateTime _socketIsConnectedLogAt = DateTime.Now;

        #region private_delegate
        public struct thBasicInputParametersStruct
        {
            public int threadArrayIndex;
            public Socket ACM_ParserFunctionSocket;
        }

        public struct thBasicInputTcpParametersStruct
        {
            public int ListenerPort;
            public bool IsListenerIPv6;
        }
        #endregion

        /// <summary>
        /// Gives the first index whose slot was never used or is flagged free, so slot 0 is
        /// preferred. It returns -1 when all 1024 slots hold threads marked busy.
        /// </summary>
        private int findAvailable_listening_threadAy()
        {
            for (int i = 0; i < _listening_threadAy.Length; i++)
            {
                if ((_listening_threadAy[i] == null) || (_listening_threadAvaiableAy[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        private void initAllToBeAvailable_listening_threadAy()
        {
            for (int i = 0; i < _listening_threadAy.Length; i++)
            {
                _listening_threadAvaiableAy[i] = true;
            }
        }
        private List<Socket> _listenerSocketList = new List<Socket>();

        /// <summary>
        /// Stores the form and starts IPv6Main on a new thread. The parameters are passed as a
        /// boxed struct because Thread.Start takes a single object.
        /// </summary>
        public thBasicInputTCP(FrmMain form1, int port)
        {
            _form1 = form1;

            _IPv6MainThread = new Thread(IPv6Main);

            thBasicInputTcpParametersStruct thBasicInputTcpParameters =
                new thBasicInputTcpParametersStruct();
            thBasicInputTcpParameters.ListenerPort = port;
            // With false, the endpoint in IPv6Main binds IPAddress.Any, so the server listens on
            // IPv4 on all interfaces.
            thBasicInputTcpParameters.IsListenerIPv6 = false;
            _IPv6MainThread.Start(thBasicInputTcpParameters);
        }

        public void Close()
        {
            // Clearing the flag first makes ServerIsLive false, so the accept and slot-search
            // loops end on their next check.
            ThBasicThreadIsRunning = false;

            for (int i = 0; i < _listening_threadAy.Length; i++)
            {
                // Only threads flagged busy are aborted; slots still flagged free are left alone
                // even if they hold a thread.
                if ((!_listening_threadAvaiableAy[i]) && (_listening_threadAy[i] != null))
                {
                    _listening_threadAy[i].Abort();
                }
            }

            if (_IPv6MainThread != null)
            {
                _IPv6MainThread.Abort();
            }
        }

        public void IPv6Main(object thBasicInputTcpParameters)
        {
            try
            {
                // Marks every slot free before any handler starts, so stale flags from an earlier
                // run cannot block slot search.
                initAllToBeAvailable_listening_threadAy();

                ThBasicThreadIsRunning = true;

                Console.WriteLine("Listening for clients...");
                int port = ((thBasicInputTcpParametersStruct)thBasicInputTcpParameters).ListenerPort;
                bool isListenerIPv6 = ((thBasicInputTcpParametersStruct)thBasicInputTcpParameters).IsListenerIPv6;

                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_PanrServLog),
                    string.Format("Trying: new IPEndPoint for incoming data server. isListenerIPv6:{0} port:{1}", isListenerIPv6, port));
                IPEndPoint serverEndpoint;
                try
                {
                    serverEndpoint = isListenerIPv6
                        ? new IPEndPoint(IPAddress.IPv6Any, port)
                        : new IPEndPoint(IPAddress.Any, port);

                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_PanrServLogError),
                        ("Exception creating new IPEndPoint(): " + ex.Message));
                    // Rethrows to the outer catch, which logs the error again and ends the thread.
                    throw;
                }

                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_PanrServLog),
                    "Successful: new IPEndPoint for incoming data server");

                _listener = new TcpListener(serverEndpoint);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_ACM_LogError),
                    "Successful: new TcpListener for incoming data server");

                try
                {
                    _listener.Start();
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex.Message, ex);

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_PanrServLogError),
                        string.Format("ACM not listening for connection on {0}. {1}", port, ex.Message));
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_ACM_LogError),
                        string.Format("Error(lineCode:' + FrmMain._ernum + '): ACM not listening for connection on {0}. {1}", port, ex.Message));
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_ACMEventServiceLog),
                        ">>> START ACM Event Service AND RESTART ' + MXSHARE.FOR_ACM._BrandName + '.");

                    // A failure to start listening ends the thread; the three status lines above
                    // report the port and the exception message.
                    return;
                }
                int _countVeryFirstTCPListeningAttempt = 0;
                while (ServerIsLive())
                {
                    // Checks for a pending connection only on passes 1, 5, 10, 15 and 20, and
                    // after that on every 50th pass (50, 100, ...). Other passes only poll the
                    // sockets already accepted.
                    if ((++_countVeryFirstTCPListeningAttempt % 50 == 0)
                        || _countVeryFirstTCPListeningAttempt == 1
                        || (_countVeryFirstTCPListeningAttempt < 21
                            && _countVeryFirstTCPListeningAttempt % 5 == 0))
                    {
                        if (_listener.Pending())
                        {
                            _listenerSocketList.Add(_listener.AcceptSocket());
                        }
                    }

                    foreach (Socket listenerSocket in _listenerSocketList)
                    {
                        // A socket in error state is removed. The break is needed because changing
                        // a List while a foreach is iterating it makes the next step throw
                        // InvalidOperationException, so at most one socket is removed or handed
                        // off per pass.
                        if (listenerSocket.Poll(0, SelectMode.SelectError))
                        {
                            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                                ((int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_ACM_LogEvent),
                                "Removing socket");

                            _listenerSocketList.Remove(listenerSocket);

                            break;
                        }
                        else if (listenerSocket.Poll(0, SelectMode.SelectRead))
                        {
                            Console.WriteLine("FOR_ACM._logLvl_setVisual, FOR_ACM._V_NonAcmAnalytics_ON");
                            ThBasicThreadIsRunning = true;
                            // Retries until a slot is free or the server stops, with no pause
                            // between tries while all slots are busy.
                            while (ServerIsLive())
                            {
                                int _threadFind = findAvailable_listening_threadAy();
                                if (_threadFind >= 0)
                                {
                                    Console.WriteLine("Client CONNECTING NOW. View Console for test output...");
                                    _listening_threadAy[_threadFind] = new Thread(thBInput_ThreadFunc);
                                    FrmMain._toolStripStatusLabelReqThCount++;
                                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetStatusLabel,
                                        ((int)FrmMain.SetStatusLabelEnum.SetStatusLabel_ACM_ServBAD_ThreadCount),
                                        FrmMain._toolStripStatusLabelReqThCount.ToString());

                                    thBasicInputParametersStruct thBasicInputParameters =
                                        new thBasicInputParametersStruct();
                                    // The handler gets the socket itself, together with its slot
                                    // index, so it can identify its own entry in the shared table.
                                    thBasicInputParameters.ACM_ParserFunctionSocket = listenerSocket;
                                    thBasicInputParameters.threadArrayIndex = _threadFind;
                                    _listening_threadAvaiableAy_Count++;
                                    // Marking the slot busy before Start means the next
                                    // findAvailable call skips it, even while the new thread is
                                    // still starting.
                                    _listening_threadAvaiableAy[_threadFind] = false;
                                    //Start Client Handler
                                    _listening_threadAy[_threadFind].Start(thBasicInputParameters);

                                    // Pauses 250 ms in faster mode and 900 ms otherwise before
                                    // polling resumes, which spaces out handler starts.
                                    Thread.Sleep(FrmMain._checkBoxBasicInFasterBool ? 250 : 900);
                                    break;
                                }
                            }
                            // Removes the handed-off socket so this loop no longer polls it, and
                            // leaves reading it to the handler thread. If the server stopped
                            // during the slot search, the socket is dropped without a handler.
                            _listenerSocketList.Remove(listenerSocket);
                            break;
                        }
                    }

                    Thread.Sleep(80);
                }

                _listener.Stop();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs one client session through thBasicInput.ThreadRun, then lowers the shared
        /// request-thread count, which cannot go below zero, and shows the new count through Invoke
        /// on the form's thread.
        /// </summary>
        private void thBInput_ThreadFunc(object thBasicInputParameters)
        {
            var thbi = new thBasicInput();
            thbi.ThreadRun(thBasicInputParameters);

            if (FrmMain._toolStripStatusLabelReqThCount > 0)
            {
                FrmMain._toolStripStatusLabelReqThCount--;
            }
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetStatusLabel,
                ((int)FrmMain.SetStatusLabelEnum.SetStatusLabel_ACM_ServBAD_ThreadCount),
                FrmMain._toolStripStatusLabelReqThCount.ToString());
        }


        /// <summary>
        /// True only while the running flag is set and the main form is not closing; both loops in
        /// IPv6Main test it every iteration.
        /// </summary>
        public static bool ServerIsLive()
        {
            return ThBasicThreadIsRunning
                && !FrmMain._appClosing;
        }


        public static bool SocketIsConnected(Socket listenerSocket)
        {
            try
            {
                // A socket that reports readable while Available is 0 is treated as closed by the
                // peer. For example, if Poll gives true and Available is 0, the method returns
                // false.
                bool part1 = listenerSocket.Poll(1, SelectMode.SelectRead);
                bool part2 = (listenerSocket.Available == 0);
                // Writes the diagnostic line at most once every 25 seconds, however often this
                // method is called.
                if (_socketIsConnectedLogAt <= DateTime.Now)
                {
                    _socketIsConnectedLogAt = DateTime.Now.AddSeconds(25);

                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        (int)FrmMain.UpdateStatusLineEnum.UpdateStatusLine_PanrServLog,
                        string.Format("socketIsConnected() is: !([SelectRead:{0}] && [Available:{1}])", part1, part2));
                }
                return !(part1 && part2);
            }
            catch (SocketException)
            {
                // A socket error while polling or reading Available counts as not connected.
                return false;
            }
        }
    }
}
