/*
 * Source names passed to LogFile.ACUtil_Log. Each value is the class name of the manager whose log
 * lines it tags.
 */
namespace DRAVAVEX.Plugin
{
    internal static class LogLocation
    {
        public const string CommandManager = "MXPBridgeCommandManager";
        public const string ConfigurationManager = "MXPBridgeConfigurationManager";
        public const string ConnectionManager = "MXPBridgeConnectionManager";
        public const string EventManager = "MXPBridgeEventManager";
        public const string StateManager = "MXPBridgeStateManager";
        public const string CredentialHolderManager = "MXPBridgeCredentialHolderManager";
    }
}
