// Stand-in for the VMS SDK (namespaces VideoOS.Platform.SDK*, .Login), which can't be had here:
// start-up, and login against the site of VideoOS.Platform.Site.xml (its server address, user
// and password); a wrong address throws ServerNotFoundMIPException, wrong credentials
// InvalidCredentialsMIPException.
using System;
using System.Collections.Generic;
using System.Net;

namespace VideoOS.Platform.Login
{
    public static class Util
    {
        public static CredentialCache BuildCredentialCache(Uri serverUri, string user, string password, string authenticationType)
        {
            CredentialCache cache = new CredentialCache();
            cache.Add(serverUri, authenticationType, new NetworkCredential(user, password));
            return cache;
        }
    }
}

namespace VideoOS.Platform.SDK.Platform
{
    public class ServerNotFoundMIPException : Exception
    {
        internal ServerNotFoundMIPException(string message) : base(message) { }
    }

    public class InvalidCredentialsMIPException : Exception
    {
        internal InvalidCredentialsMIPException(string message) : base(message) { }
    }
}

namespace VideoOS.Platform.SDK
{
    using Site = global::VideoOS.Platform.Site;
    using ServerNotFoundMIPException = global::VideoOS.Platform.SDK.Platform.ServerNotFoundMIPException;
    using InvalidCredentialsMIPException = global::VideoOS.Platform.SDK.Platform.InvalidCredentialsMIPException;

    public static class Environment
    {
        private static readonly Dictionary<Uri, CredentialCache> _servers = new Dictionary<Uri, CredentialCache>();

        internal static string LoggedInUser;

        public static void Initialize() { }

        public static void AddServer(Uri serverUri, CredentialCache credentials, bool masterOnly)
        {
            lock (_servers) { _servers[serverUri] = credentials; }
        }

        public static void Login(Uri serverUri, bool masterOnly)
        {
            Site site = Site.Current;
            CredentialCache cache;
            lock (_servers) { _servers.TryGetValue(serverUri, out cache); }
            if (cache == null || Uri.Compare(serverUri, site.Address, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new ServerNotFoundMIPException("Server not found: " + serverUri);
            }
            foreach (NetworkCredential credential in cache)
            {
                if (credential.UserName == site.User && credential.Password == site.Password)
                {
                    LoggedInUser = credential.UserName;
                    return;
                }
            }
            throw new InvalidCredentialsMIPException("Invalid credentials for " + serverUri);
        }

        // Reads the site file again.
        public static void LoadConfiguration(Uri serverUri)
        {
            Site.Reload();
        }

        public static void RemoveAllServers()
        {
            lock (_servers) { _servers.Clear(); }
            LoggedInUser = null;
        }
    }
}

namespace VideoOS.Platform.SDK.UI
{
    public static class Environment
    {
        public static void Initialize() { }
    }
}

namespace VideoOS.Platform.SDK.Export
{
    public static class Environment
    {
        public static void Initialize() { }
    }
}
