/*
 * Ties the six managers into one ACSystem. Init builds them, giving each this object as its
 * ISystem, and the configuration manager also gets the stored configuration. SetProperties copies
 * the host's property values into the configuration and connection managers. It then rebuilds the
 * external command that opens the access management address in a browser, and starts the listener
 * with the remote IP and inbound port. Close unloads the configuration, which needs the
 * configuration manager that Init creates.
 */
namespace DRAVAVEX.Plugin
{
    using System.Collections.Generic;
    using System;
    using VideoOS.Platform.AccessControl.Plugin;
    using DRAVAVEX.Managers;
    using DRAVAVEX.Resources;

    public class MXPBridgeSystem : ACSystem, ISystem
    {
        private MXPBridgeConnectionManager _connectionManager;
        private MXPBridgeConfigurationManager _configurationManager;
        private MXPBridgeCredentialHolderManager _credentialHolderManager;
        private MXPBridgeCommandManager _commandManager;
        private MXPBridgeStateManager _stateManager;
        private MXPBridgeEventManager _eventManager;
        /// <summary>
        /// Rebuilt on every SetProperties call that passes a non-null list, so it holds at most one
        /// command.
        /// </summary>
        private List<ACExternalCommand> _externalCommands = new List<ACExternalCommand>();
        /// <summary>
        /// Static, so shared by all systems. It is true only while Init creates the managers.
        /// </summary>
        public static Boolean _in_Init = false;
        public override ACConnectionManager ConnectionManager { get { return _connectionManager; } }
        public override ACConfigurationManager ConfigurationManager { get { return _configurationManager; } }
        public override ACCredentialHolderManager CredentialHolderManager { get { return _credentialHolderManager; } }
        public override ACCommandManager CommandManager { get { return _commandManager; } }
        public override ACStateManager StateManager { get { return _stateManager; } }
        public override ACEventManager EventManager { get { return _eventManager; } }
        public override IEnumerable<ACExternalCommand> ExternalCommands
        {
            get
            { return _externalCommands; }
        }

        /// <summary>
        /// These explicit ISystem members hand out the same objects with their concrete types, so
        /// managers can reach each other's own members without casting.
        /// </summary>
        MXPBridgeConnectionManager ISystem.ConnectionManager { get { return _connectionManager; } }
        MXPBridgeConfigurationManager ISystem.ConfigurationManager { get { return _configurationManager; } }
        MXPBridgeCredentialHolderManager ISystem.CredentialHolderManager { get { return _credentialHolderManager; } }
        MXPBridgeCommandManager ISystem.CommandManager { get { return _commandManager; } }
        MXPBridgeStateManager ISystem.StateManager { get { return _stateManager; } }
        MXPBridgeEventManager ISystem.EventManager { get { return _eventManager; } }

        /// <summary>
        /// This is the first method called after the object has been created
        /// </summary>
        public override void Init(ACConfiguration configuration)
        {

            LogFile.ACUtil_Log(1, "MXPBridgeSystem", "Init(line1:" + ((configuration == null) ? ("configuration==null") : ("configuration==NotNull")) + ") 0076.a Starting...");
            _in_Init = true;
            // The connection manager is created first and the others follow in a fixed order, each
            // given this system.
            _connectionManager = new MXPBridgeConnectionManager(this);
            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "Init 0076.b Starting...");
            // Passing null builds a configuration holding only the default server item.
            _configurationManager = new MXPBridgeConfigurationManager(this, configuration);
            if (_configurationManager == null)
            {
                LogFile.ACUtil_Log(3, "MXPBridgeSystem", "FAILED TO CREATE new MXPBridgeConfigurationManager(this, " 
                                                       + ((configuration == null) ? ("configuration==null") : ("configuration==NotNull")) + ")");
            }
            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "Init 0076.c Starting...");
            _credentialHolderManager = new MXPBridgeCredentialHolderManager(this);
            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "Init 0076.d Starting...");
            _commandManager = new MXPBridgeCommandManager(this);
            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "Init 0076.e Starting...");
            _stateManager = new MXPBridgeStateManager(this);
            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "Init 0076.f Starting...");
            _eventManager = new MXPBridgeEventManager(this);
            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "Init 0076.g Starting...");
            _in_Init = false;
            return;
        }

        public override void Close()
        {
            LogFile.ACUtil_Log(1, "MXPBridgeSystem", "Close(line1)");
            LogFile.ACUtil_Log(3, "ClearUsers", "UnloadConfiguration(MiniSysSysClose())");
            // Stops the credential holder manager and clears the item tree back to the server
            // item.
            _configurationManager.UnloadConfiguration();
            return;
        }//End 'public override void Close()'

        public override void SetProperties(IEnumerable<ACProperty> properties)
        {
            LogFile.ACUtil_Log(1, "MXPBridgeSystem", "SetProperties(line1)");
            // A null list changes nothing and does not start the listener.
            if (properties == null)
            {
                LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties Skipped...");
                return;
            }
            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties Starting...");

            foreach (ACProperty property in properties)
            {
                // This uses break, not continue. The first null entry, key or value ends the loop,
                // so the properties after it keep their previous values, while the code after the
                // loop still runs.
                if (property == null || property.Key == null)
                {
                    LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties (property == null || property.Key == null)");
                    break;
                }
                LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties property.Key(" + property.Key.ToString() + ")");

                string value = property.Value;
                if (value == null)
                {
                    LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties (property.Value == null)");
                    break;
                }
                // The password value is masked in the log.
                LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties property.Value(" + ((property.Key == PropertyKeys.Pass) ? "******" : property.Value.ToString()) + ")");

                if (_configurationManager == null)
                {
                    LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties (_configurationManager == null)");
                    break;
                }
                LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties _configurationManager(" + _configurationManager.ToString() + ")");


                switch (property.Key)
                {
                    case PropertyKeys.AccessMgmtAddr:
                        _configurationManager.AccessMgmtAddr = value;
                        break;
                    case PropertyKeys.Address:
                        {
                            _configurationManager.Address = value;
                            // The address goes to both managers, and _sys_RemoteIP_methodIn
                            // records which call set it.
                            MXPBridgeConnectionManager._sys_RemoteIP_methodIn = "SetProperties()a";
                            _connectionManager.sys_RemoteIP = value;
                        }
                        break;
                    case PropertyKeys.Port:
                        {
                            int port = _configurationManager.Port;
                            // TryParse overwrites port even when it fails. So "85" stores 85, and
                            // a non-numeric value stores 0, replacing the earlier port.
                            int.TryParse(value, out port);
                            _configurationManager.Port = port;
                            // The parsed port also becomes the connection manager's outbound port
                            // and is passed to set_sys_Ports.
                            _connectionManager.sys_PortOut = port;
                            MXPBridgeConnectionManager.set_sys_Ports(port, "SetProperties_1");
                        }
                        break;
                    case PropertyKeys.User:
                        _configurationManager.UserName = value;
                        break;
                    case PropertyKeys.Pass:
                        _configurationManager.Password = value;
                        break;
                    default:
                        break;
                } // End    'switch (property.Key)'
            } // End   'foreach (ACProperty property in properties)'

            LogFile.ACUtil_Log(3, "MXPBridgeSystem", "SetProperties _externCmds " + ((_externalCommands == null) ? "Skipped" : "Starting") + "...");
            if (_configurationManager == null)
            {
                LogFile.ACUtil_Log(3, "MXPBridgeSystem", "(_configurationManager == null)");
            }

            if (_externalCommands != null && _configurationManager != null)
            {
                // Cleared first so repeated calls do not stack commands.
                _externalCommands.Clear();
                Uri uri;
                if (Uri.TryCreate(string.Format("http://{0}", _configurationManager.AccessMgmtAddr), UriKind.Absolute, out uri))
                    _externalCommands.Add(new ACExternalCommand(StringResources.ExternalCommand_AccessManagement, uri.ToString(), ACExternalCommandTypes.OpenUrlInExternalBrowser, 1));
                // set_sys_Ports runs again with the stored port, which also covers lists that had
                // no Port entry.
                MXPBridgeConnectionManager.set_sys_Ports(_configurationManager.Port, "SetProperties_2");
            }
            MXPBridgeConnectionManager._sys_RemoteIP_methodIn = "SetProperties()b";

            if (_connectionManager == null)
            {
                LogFile.ACUtil_Log(3, "MXPBridgeSystem", "(_connectionManager == null)");
                return;
            }
            // Runs at the end of every non-null call. It uses the remote IP and inbound port the
            // connection manager holds after the updates above.
            MyTcpClient.start89ListenerOnce(_connectionManager.sys_RemoteIP, _connectionManager.sys_PortIn, this);
            return;
        } //End   'public override void SetProperties(IEnumerable<ACProperty> properties)'
    }
}
