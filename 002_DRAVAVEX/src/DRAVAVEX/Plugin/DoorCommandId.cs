/*
 * Door command ids as string constants. The value, not the constant name, is the id, for example
 * NewCommand1 holds "Available Command 1".
 */
namespace DRAVAVEX.Plugin
{
    internal static class DoorCommandId
    {
        internal const string Lock = "Lock";
        internal const string Unlock = "Unlock";
        internal const string Admit = "Admit";
        internal const string RefreshStatus = "RefreshStatus";
        internal const string NewCommand1 = "Available Command 1";


        internal const string NewCommand2 = "Available Command 2";
        internal const string LockdownThisDoor = "Lockdown this door";


    }
}
