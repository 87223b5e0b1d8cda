/*
 * Event type id strings. The first group covers server and controller connection events, door
 * state changes under the Door.State prefix, and door admit. After the SDK marker come access
 * point and access control ids. Some names differ from their values: ServerConnected holds
 * "SystemConnected" and ServerDisconnected holds "SystemDisconnected".
 */
namespace DRAVAVEX.Plugin
{
    internal static class EventTypeId
    {
        internal const string ServerConnected = "SystemConnected";
        internal const string ServerDisconnected = "SystemDisconnected";
        internal const string ControllerConnectionLost = "ControllerConnectionLost";
        internal const string ControllerConnectionEstablished = "ControllerConnectionEstablished";
        internal const string DoorStateAlarm = "Door.State.DoorAlarm";
        internal const string DoorStatePhysical = "Door.State.DoorPhysicalState";
        internal const string DoorStateMode = "Door.State.DoorMode";

        internal const string DoorAdmit = "Door.Admit";

        // SDK types
        internal const string AccessPointStateEnabled = "AccessPoint.State.Enabled";
        internal const string AccessControlDeniedCredential = "AccessControl.Denied.Credential";
        internal const string AccessControlDeniedCredentialNotFound = "AccessControl.Denied.CredentialNotFound";
        internal const string AccessControlAccessGrantedCredential = "AccessControl.AccessGranted.Credential";
    }
}
