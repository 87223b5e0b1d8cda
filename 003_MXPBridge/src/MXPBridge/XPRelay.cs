namespace XProtectRelay
{
    /// <summary>
    /// Log levels of the VMS message handling (msgCommunication), numbered as the log level combo.
    /// </summary>
    public class XPRelay
    {
        public enum Log : ulong { V4DEBUGLOG = 3, V4PINLOG = 4 };
    }
}
