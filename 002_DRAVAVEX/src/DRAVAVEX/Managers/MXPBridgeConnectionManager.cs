/*
 * Runs a plugin's connection to a remote bridge over the shared MyTcpClient. The connection state
 * lives in MyTcpClient._connectionState and is guarded by MyTcpClient._stateLock, so every
 * instance sees the same state. Connect starts one background thread running
 * ConnectionThreadFunction, which polls that state once a second and acts on it. In the Connecting
 * case it calls MXPBridgeConnect, and after that it marks the server online and starts command
 * messages. ChangeState enforces which transitions are allowed, and Disconnect tears the link down
 * and joins and clears the thread. The addresses, ports and most flags are static and shared.
 */
using System;
using System.Threading;
using DRAVAVEX.Plugin;
using MXSHARE;
using VideoOS.Platform.AccessControl.Plugin;

namespace DRAVAVEX.Managers
{
    public class MXPBridgeConnectionManager : ACConnectionManager
    {
        /// <summary>
        /// Stored in MyTcpClient._connectionState. ChangeState has no case for NoneYet, so it can
        /// never be set that way; the thread loop uses it only as the starting logged value, so the
        /// first poll is always logged.
        /// </summary>
        public enum ConnectionState
        {
            Disconnected,
            Disconnecting,
            Connecting,
            Connected,
            Reconnecting,
            Shutdown,
            NoneYet
        }

        /// <summary>
        /// Every other member reaches the configuration, event, credential-holder, state and
        /// command managers through this system object.
        /// </summary>
        internal MXPBridgeConnectionManager(DRAVAVEX.Plugin.ISystem system)
        {
            _system = system;
        }

        /// <summary>
        /// Static and initially empty, so until a non-blank value is set the getter warns on each
        /// read and returns the loopback address.
        /// </summary>
        private static string _sys_RemoteIP = "";
        /// <summary>
        /// Writes the backing fields directly, bypassing the setters' zero check. The incoming port
        /// is the next number: portOut 5000 gives out 5000 and in 5001, while portOut 0 stores 0
        /// and 1.
        /// </summary>
        public static void set_sys_Ports(int portOut, string callerId)
        {
            _sys_PortOut = portOut; _sys_PortIn = portOut + 1;
        }

        /// <summary>
        /// Per-instance flag, raised when the getter had to fall back, so the next valid read
        /// writes one RESOLVED log entry and lowers it.
        /// </summary>
        private bool _sys_RemoteIP_LogWhenResolved = false;
        public string sys_RemoteIP
        {
            get
            {
                // Trim makes a whitespace-only address count as blank, the same as null.
                if (_sys_RemoteIP == null || _sys_RemoteIP.Trim().Length == 0)
                {
                    criticalWarningMessage("sys_RemoteIP Invalid (null or blank) in " +
                                           _sys_RemoteIP_methodIn + " (defaulting to 127.0.0.1)");
                    _sys_RemoteIP_LogWhenResolved = true;
                    return "127.0.0.1";
                }

                if (_sys_RemoteIP_LogWhenResolved)
                {
                    LogFile.ACUtil_Log(1, "CriticalWarning",
                                       "RESOLVED: get sys_RemoteIP is No-Longer-Invalid (" + _sys_RemoteIP + ")");
                    _sys_RemoteIP_LogWhenResolved = false;
                }

                return _sys_RemoteIP;
            }
            set
            {
                // Only null or empty is rejected here; a whitespace-only value is stored and the
                // getter then treats it as blank.
                if (value == null || value.Length == 0)
                    criticalWarningMessage("set sys_RemoteIP is Invalid");
                else _sys_RemoteIP = value;
            }
        }

        /// <summary>
        /// Zero means unset; the getter returns 85 with a warning on every read but never stores
        /// it.
        /// </summary>
        private static int _sys_PortOut = 0;
        public int sys_PortOut
        {
            get
            {
                if (_sys_PortOut == 0)
                {
                    criticalWarningMessage("get sys_PortOut == 0 (defaulting 85)");
                    return 85;
                }

                return _sys_PortOut;
            }
            set
            {
                if (value == 0) criticalWarningMessage("set sys_PortOut == 0");
                else _sys_PortOut = value;
            }
        }

        private static int _sys_PortIn = 0;
        /// <summary>
        /// Unlike sys_PortOut there is no fallback: after the warning the getter returns 0 until
        /// set_sys_Ports or the setter supplies a port.
        /// </summary>
        public int sys_PortIn
        {
            get
            {
                if (_sys_PortIn == 0)
                {
                    criticalWarningMessage("get sys_PortIn == 0");
                    return 0;
                }

                return _sys_PortIn;
            }
            set
            {
                if (value == 0) criticalWarningMessage("set sys_PortIn == 0");
                else _sys_PortIn = value;
            }
        }

        /// <summary>
        /// Takes the address and port from configuration and records the port pair, then reuses an
        /// existing link or opens a new one. On success it starts the event and credential-holder
        /// managers and returns true. On false nothing changes, so the thread's Connecting case
        /// retries on its next pass.
        /// </summary>
        public bool MXPBridgeConnect()
        {
            string ss = _system.ConfigurationManager.Address;
            int ii = _system.ConfigurationManager.Port;
            set_sys_Ports(ii, "miniSysConnect");
            LogFile.ACUtil_Log(3, "MXPBridgeConnectionManager",
                               "0020: MXPBridgeConnectionManager.MXPBridgeConnect[ACConnectionManager]()");
            // Captured before any connect attempt and used only in the log below, to show whether
            // the link was already up.
            bool ba = MyTcpClient.isConnected();
            LogFile.ACUtil_Log(3, "MXPBridgeConnectionManager",
                               "00205: miniSC.test: " + ss + ", " + ii);
            // Short-circuits: MyTcpClient.Connect is called only when the existing link does not
            // report connected.
            if (MyTcpClient.isConnected("miniSC") || MyTcpClient.Connect(ss, ii, _system, "miniSysConct"))
            {
                LogFile.ACUtil_Log(
                    3, "MXPBridgeConnectionManager",
                    "0021x(alreadyC:" + ba + "): MXPBridgeConnectionManager.MyTcpClient.Connected");
                CreateClient();
                _system.EventManager.Start();
                _system.CredentialHolderManager.Start();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both properties read the shared state on MyTcpClient, so all instances report the same
        /// value.
        /// </summary>
        public bool IsConnected { get { return (MyTcpClient._connectionState == ConnectionState.Connected); } }

        public ConnectionState CurrentConnectionState { get { return MyTcpClient._connectionState; } }

        public static string _sys_RemoteIP_methodIn = "?";

        /// <summary>
        /// Returns right away; the connection work runs on the background thread, which moves the
        /// state through ChangeState.
        /// </summary>
        override public void Connect()
        {
            LogFile.ACUtil_Log(1, "MXPBridgeConnectionManager", "Main-ACM Connect()(line1);");
            // Only one connection thread is started per MyTcpClient. While the thread reference is
            // set, later calls return at once; Disconnect clears it.
            if (MyTcpClient._connectionThreadNew != null)
            {
                LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager","Main-ACM Connect() ALREADY-HAVE[Thread(ConnectionThreadFunction)]..."); 
                return;
            }

            LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager", "Main-ACM Connect() STARTING[Thread(ConnectionThreadFunction)]...");
            if (MyTcpClient._connectionThreadNew == null || !_stayInConnectionThreadFunction)
            {
                MyTcpClient._connectionThreadNew = new Thread(ConnectionThreadFunction);
                MyTcpClient._connectionThreadNew.Name = "Demo demo ConnectionManager";
                MyTcpClient._connectionThreadNew.IsBackground = true;
                MyTcpClient._connectionThreadNew.Start();
            }
        }

        /// <summary>
        /// Static loop flag: the connection thread sets it on entry, and both Disconnect overloads
        /// clear it, so the loop exits at its next check.
        /// </summary>
        public static bool _stayInConnectionThreadFunction = false;

        /// <summary>
        /// Set after every connect attempt, it forces the server-online block to run once even when
        /// the server item already reports connected and command messages are running. That block
        /// clears it.
        /// </summary>
        private static bool _Connected_DoOnce = false;

        /// <summary>
        /// Full teardown including the TCP client; the flag is cleared again after the overload
        /// returns.
        /// </summary>
        public override void Disconnect()
        {
           LogFile.ACUtil_Log(1, "MXPBridgeConnectionManager", "Main-ACM Disconnect(true)(line1);"); 
            Disconnect(true);
            _stayInConnectionThreadFunction = false;
        }

        /// <summary>
        /// The state goes Disconnecting then Disconnected, which works only from Connected or
        /// Reconnecting. From Connecting both requests are refused and the state stays Connecting,
        /// though the thread still stops because the loop flag is cleared below.
        /// </summary>
        public void Disconnect(bool disconnectMyTcpClient)
        {
            LogFile.ACUtil_Log(1,"MXPBridgeConnectionManager",
                               "Main-ACM Disconnect(?" + disconnectMyTcpClient + ")(line1);");
            LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager",
                               "Main-ACM Disconnect Starting...");
            LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager",
                               "*******************************");
            ChangeState(ConnectionState.Disconnecting);
            ChangeState(ConnectionState.Disconnected);
            _system.StateManager.SetServerOffline(_system.ConfigurationManager.ServerItem);
            _system.EventManager.Stop();
            _system.CredentialHolderManager.Stop();
            if (disconnectMyTcpClient)
            {
                CloseClient();
            }

            _stayInConnectionThreadFunction = false;
            // The join is skipped when called on the connection thread itself (the Disconnecting
            // and Shutdown cases), since a thread cannot finish while waiting on itself; otherwise
            // it waits at most 2000 ms.
            if (MyTcpClient._connectionThreadNew != null && MyTcpClient._connectionThreadNew != Thread.CurrentThread) MyTcpClient._connectionThreadNew.Join(2000);
            // Clearing the reference is what lets a later Connect start a fresh thread.
            MyTcpClient._connectionThreadNew = null;
        }

        /// <summary>
        /// lastState drives the change log and loggedState the per-state log, so each new state is
        /// written once rather than every second.
        /// </summary>
        private void ConnectionThreadFunction()
        {
            LogFile.ACUtil_Log(1, "MXPBridgeConnectionManager", "Main-ACM ConnectionThreadFunction()(line1);"); 
            ConnectionState lastState = ConnectionState.Disconnected;
            LogFile.ACUtil_Log( 3,"MXPBridgeConnectionManager", "NOW.0021: ChangeState(ConnectionState.Connecting)..." );
            // Accepted only from Disconnected or Shutdown; from any other state the loop starts
            // with whatever state is already stored.
            ChangeState( ConnectionState.Connecting );
            LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager", "NOW.0023:" + MyTcpClient._connectionState + ": ConnectionThreadFunction() Before While (true)" );
            _stayInConnectionThreadFunction = true;

            object _stateLock = MyTcpClient._stateLock;
            ConnectionState loggedState;
            lock (_stateLock)
            {
                loggedState = ConnectionState.NoneYet;
            }
            while (_stayInConnectionThreadFunction)
            {
                ConnectionState newState;
                lock (_stateLock)
                {
                    // The state is copied under the lock and the switch acts on that copy; a
                    // change made meanwhile is picked up on the next pass.
                    newState = MyTcpClient._connectionState;
                }

                try
                {
                    // Logged only when the polled state differs from the previous pass and is not
                    // Shutdown.
                    if (newState != ConnectionState.Shutdown && newState != lastState)
                    {
                        LogFile.ACUtil_Log(4,"MXPBridgeConnectionManager",
                                           "0040: ACStateManager.Changed - (was IToM) : " +
                                           "Gets initial state and forwards state changes Event Server, e.g. door open state. " );
                    }

                    if (loggedState != newState)
                    {
                        LogFile.ACUtil_Log( 4,"MXPBridgeConnectionManager",
                                           "0024: newState(" + newState + ") lastState(" + loggedState + ")" );
                        loggedState = newState;
                    }

                    // The connect mode decides which state performs the server-online work. In the
                    // new mode it runs in the Connecting case, once the connect has succeeded.
                    // Otherwise it runs in the Connected case. The two blocks are identical, so
                    // any change must be made in both.
                    bool doIncomingEventsLoop = MXSHARE.FOR_ACM.isNew_PLUGINCONNECTMODE( MXSHARE.FOR_ACM._CUSTOM_CONNECTMODE );
                    switch ( newState )
                    {
                        case ConnectionState.Connecting:
                            LogFile.ACUtil_Log( 3, "MXPBridgeConnectionManager", "NOW.0024: before MXPBridgeConnect()" );
                            // A failed connect leaves the state Connecting, so the whole case
                            // repeats about a second later.
                            if ( MXPBridgeConnect( ) ) ChangeState( ConnectionState.Connected );
                            // Because this is set just before the check below, in the new mode a
                            // successful connect always runs the online block in this same pass,
                            // logging the initial message.
                            _Connected_DoOnce = true;
                            if ( doIncomingEventsLoop && IsConnected )
                            {
                                ServerItem si = _system.ConfigurationManager.LookupItem<ServerItem>(_system.ConfigurationManager._serverId);
                                if ( ! si.Connected )
                                {
                                    if ( _Connected_DoOnce )
                                        LogFile.ACUtil_Log( 3, "MXPBridgeConnectionManager","Initially NotConnected ... reconnecting." );
                                    else LogFile.ACUtil_Err( "MXPBridgeConnectionManager", "Unexpected NotConnected ... reconnecting." );
                                }
                                // Runs when forced once, when the server item reports
                                // disconnected, or when command messages have not started;
                                // otherwise it waits 50 ms before the regular one-second sleep.
                                if ( _Connected_DoOnce || ( si.Connected == false ) || ( ! _system.CommandManager._startedSmrtCliMsgs ) )
                                {
                                    _system.CommandManager.startSmrtCliMsgs( );
                                    si.Connected = true;
                                    _system.StateManager.SetServerOnline( si );
                                    _system.ConfigurationManager.updtDoorControllers( true );
                                    _Connected_DoOnce = false;
                                }
                                else Thread.Sleep( 50 );
                            }

                            break;
                        case ConnectionState.Connected:
                            // In the old mode this runs on every pass while Connected. After the
                            // first run it repeats only if the server item drops to disconnected
                            // or command messages stop.
                            if ( ! doIncomingEventsLoop )
                            {
                                ServerItem si = _system.ConfigurationManager.LookupItem<ServerItem>(_system.ConfigurationManager._serverId);
                                if (! si.Connected )
                                {
                                    if ( _Connected_DoOnce )
                                            LogFile.ACUtil_Log( 3, "MXPBridgeConnectionManager","Initially NotConnected ... reconnecting." );
                                    else    LogFile.ACUtil_Err( "MXPBridgeConnectionManager", "Unexpected NotConnected ... reconnecting." );
                                }
                                if ( _Connected_DoOnce || ( si.Connected == false ) || ( ! _system.CommandManager._startedSmrtCliMsgs ) )
                                {
                                    _system.CommandManager.startSmrtCliMsgs( );
                                    si.Connected = true;
                                    _system.StateManager.SetServerOnline( si );
                                    _system.ConfigurationManager.updtDoorControllers( true );
                                    _Connected_DoOnce = false;
                                }
                                else Thread.Sleep( 50 );
                            }

                            break;
                        case ConnectionState.Disconnected:
                            // Ends the thread; a Disconnect that set this state has already
                            // cleared the loop flag and the thread reference.
                            return;
                        case ConnectionState.Disconnecting:
                            // Stops command messages and switches door controllers off, then waits
                            // 800 ms before marking the server item disconnected and reporting it.
                            _system.CommandManager.stopSmrtCliMsgs( );
                            _system.ConfigurationManager.updtDoorControllers( false );

                            Thread.Sleep(800 );

                            ServerItem serverItem = _system.ConfigurationManager.LookupItem<ServerItem>(_system.ConfigurationManager._serverId);
                            serverItem.Connected = false;
                            _system.StateManager.SetServerOnline( serverItem );

                            // Inside Disconnect the Disconnecting request is refused and
                            // Disconnected is accepted, so the ChangeState call that follows finds
                            // the state already Disconnected and is refused.
                            Disconnect( );
                            ChangeState( ConnectionState.Disconnected );
                            break;
                        // Door controllers are switched off before the client is closed. Returning
                        // here ends the thread, whose reference Disconnect(true) has cleared.
                        case ConnectionState.Shutdown:
                            _system.ConfigurationManager.updtDoorControllers( false );
                            LogFile.ACUtil_Log(4,"MXPBridgeConnectionManager",
                                               "0029: MXPBridgeConnectionManager.ConnectionState.Shutdown");
                            Disconnect(true);
                            return;
                    } // end switch state
                }
                catch ( Exception )
                {
                }

                lastState = newState;

                // Sets the poll interval, so a state change set by another thread takes effect up
                // to about a second later.
                Thread.Sleep( 1000);
            }
        }

        /// <summary>
        /// Every invalid-value warning from the properties goes to the error log under the
        /// CriticalWarning category.
        /// </summary>
        public void criticalWarningMessage( string errorMessage ) { LogFile.ACUtil_Err( "CriticalWarning", errorMessage ); }

        /// <summary>
        /// Allowed transitions are Shutdown from anywhere, Connecting from Disconnected or
        /// Shutdown, Connected from Connecting or Reconnecting, and Reconnecting from Connected.
        /// Disconnecting comes from Connected or Reconnecting, and Disconnected only from
        /// Disconnecting. For example, Connected to Connecting is refused, and a refused change is
        /// only logged.
        /// </summary>
        private void ChangeState( ConnectionState newState )
        {
            LogFile.ACUtil_Log(1,"MXPBridgeConnectionManager",
                               "Main-ACM ChangeState(" + newState + ")(line1);");
            lock ( MyTcpClient._stateLock )
            {
                bool allowsStateChange = false;
                switch ( newState )
                {
                    case ConnectionState.Shutdown:
                        allowsStateChange = true;
                        break;
                    case ConnectionState.Connecting:
                        if ( MyTcpClient._connectionState == ConnectionState.Disconnected || MyTcpClient._connectionState == ConnectionState.Shutdown )
                            allowsStateChange = true;
                        break;
                    case ConnectionState.Connected:
                        if ( MyTcpClient._connectionState == ConnectionState.Connecting || MyTcpClient._connectionState == ConnectionState.Reconnecting )
                            allowsStateChange = true;
                        break;
                    case ConnectionState.Reconnecting:
                        if ( MyTcpClient._connectionState == ConnectionState.Connected )
                            allowsStateChange = true;
                        break;
                    case ConnectionState.Disconnecting:
                        if ( MyTcpClient._connectionState == ConnectionState.Connected || MyTcpClient._connectionState == ConnectionState.Reconnecting )
                            allowsStateChange = true;
                        break;
                    case ConnectionState.Disconnected:
                        if ( MyTcpClient._connectionState == ConnectionState.Disconnecting )
                            allowsStateChange = true;
                        break;
                }

                if ( allowsStateChange )
                {
                    LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager",
                                       "Main-ACM Connect (ChangeState(allowed))[1]");
                    MyTcpClient._connectionState = newState;
                    LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager",
                                       "Main-ACM Connect (ChangeState(allowed))[2]");
                }
                else
                {
                    LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager",
                                       "Main-ACM Connect (ChangeState(notAllowed))[1]");
                    LogFile.ACUtil_Log(3,"MXPBridgeConnectionManager",
                                       "Main-ACM Connect (ChangeState(notAllowed))[2]");
                }
            }
        }

        private void CreateClient()
        {
        }

        private DRAVAVEX.Plugin.ISystem _system;

        /// <summary>
        /// When the link is up it first writes and flushes a disconnect line to the peer. It then
        /// waits 900 ms, closes the client and clears _listenerOn, and waits up to 2000 ms for the
        /// listener thread.
        /// </summary>
        private void CloseClient()
        {
            LogFile.ACUtil_Log(1, "MXPBridgeConnectionManager", "Main-ACM CloseClient()(line1);");
            if (MyTcpClient.isConnected())
            {
                string exitmsg89 = "<DISCONNECT89>|";
                MyTcpClient._streamWriter.WriteLine( exitmsg89 );
                MyTcpClient._streamWriter.Flush();
            }

            Thread.Sleep(900);
            MyTcpClient.Disconnect( true );
            MyTcpClient._listenerOn = 0;
            if (MyTcpClient._listenerThread != null) MyTcpClient._listenerThread.Join(2000);
        }
    }
}
