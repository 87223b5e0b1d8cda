/*
 * Property keys matched by the switches in SetProperties and ValidateProperties.
 */
namespace DRAVAVEX.Plugin
{
    internal static class PropertyKeys
    {
        public const string Address = "Address";
        public const string Port = "Port";
        public const string User = "User";
        public const string Pass = "Pass";
        public const string AccessMgmtAddr = "AccessMgmtAddr";
    }
}
