/*
 * Element type ids for the four tree levels: server, door controller, door, access point.
 */
namespace DRAVAVEX.Plugin
{
    internal static class TypeId
    {
        internal const string Server = "Server";
        internal const string DoorController = "DoorController";
        internal const string Door = "Door";
        internal const string AccessPoint = "AccessPoint";
    }
}
