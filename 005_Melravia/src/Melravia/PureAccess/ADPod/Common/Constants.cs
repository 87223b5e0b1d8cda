/*
 * Holds shared string constants: key names grouped under Web and fixed message text under
 * Messages.
 */
namespace Melravia.PureAccess.ADPod.Common
{
    public static class Constants
    {
        public static class Web
        {
            public const string TenantId = "tenantId";
            public const string Id = "id";
            public const string UserId = "userId";
        }
        
        public static class Messages
        {
            public const string ConfigNotInitialized = "Configuration failed to initialize";
        }
    }
}
