namespace DRAVAVEX.Plugin
{
    /// <summary>
    /// Of interest: Example of creating custom icons that can be used in the Management Client at later stage.
    /// To create your own external icons:
    /// - Create some icons in the suggested format 16x16 pixels or smaller
    /// - Add them to a DLL as embedded resources (used as the MXPBridgePlugin).
    /// - Implement Plugin.GetIcons() and return these custom keys in a list of ACIconInfo
    /// </summary>
    internal struct CustomIconKeys
    {
        /// <summary>
        /// These strings are the keys GetIcons pairs with the icon images. A state that refers to a
        /// key with no registered icon will have no icon.
        /// </summary>
        internal const string LckDnDoorLockIcon = "LckDnDoorLockIcon";
        internal const string LckDnDoorClosed = "LckDnDoorClosed";
        internal const string LckDnDoorOpen = "LckDnDoorOpen";
        internal const string LckDnDoorUnknown = "LckDnDoorUnknown";
    }
}
