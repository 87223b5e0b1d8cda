/*
 * Status id strings for door controllers and for the server, each with a connected and a
 * connection-failed value.
 */
namespace DRAVAVEX.Plugin
{
    internal static class DoorControllerStatusId
    {
        internal const string Connected = "DoorControllerConnected";
        internal const string ConnectionFailed = "DoorControllerConnectionFailed";
    }

    internal static class ServerStatusId
    {
        internal const string Connected = "ServerConnected";
        internal const string ConnectionFailed = "ServerConnectionFailed";
    }
}
