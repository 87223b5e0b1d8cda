/*
 * Gives each manager typed access to its sibling managers. MXPBridgeSystem implements this
 * explicitly, next to the base-typed ACSystem properties.
 */
namespace DRAVAVEX.Plugin
{
    using DRAVAVEX.Managers;

    internal interface ISystem
    {
        MXPBridgeCommandManager CommandManager { get; }
        MXPBridgeConfigurationManager ConfigurationManager { get; }
        MXPBridgeConnectionManager ConnectionManager { get; }
        MXPBridgeCredentialHolderManager CredentialHolderManager { get; }
        MXPBridgeEventManager EventManager { get; }
        MXPBridgeStateManager StateManager { get; }
    }
}
