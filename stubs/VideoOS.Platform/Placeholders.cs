// Stand-in for the VMS SDK: namespaces the project's code only imports (using) and uses nothing
// from. A namespace exists in an assembly only when it holds a type, so each gets one internal
// placeholder.
namespace VideoOS.Platform.AccessControl.Elements { internal static class Placeholder { } }
namespace VideoOS.Platform.Admin { internal static class Placeholder { } }
namespace VideoOS.Platform.Background { internal static class Placeholder { } }
namespace VideoOS.Platform.Client { internal static class Placeholder { } }
namespace VideoOS.Platform.Common { internal static class Placeholder { } }
namespace VideoOS.Platform.Config { internal static class Placeholder { } }
namespace VideoOS.Platform.ConfigurationItems { internal static class Placeholder { } }
namespace VideoOS.Platform.EntityGenericEvents { internal static class Placeholder { } }
namespace VideoOS.Platform.Live { internal static class Placeholder { } }
namespace VideoOS.Platform.Util { internal static class Placeholder { } }
namespace VideoOS.Platform.Proxy.EventQueryWS { internal static class Placeholder { } }
namespace VideoOS.Platform.Proxy.IoDevice { internal static class Placeholder { } }
namespace VideoOS.Platform.SDK.AccessControl { internal static class Placeholder { } }
namespace VideoOS.Platform.SDK.Proxy.Status { internal static class Placeholder { } }
namespace VideoOS.Platform.SDK.Proxy.Status2 { internal static class Placeholder { } }
namespace VideoOS.Platform.SDK.Windows.ImageSource { internal static class Placeholder { } }
