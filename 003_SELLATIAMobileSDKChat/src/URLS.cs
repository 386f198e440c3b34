using System;

namespace SELLATIA.MobileSDK.Chat
{
    public static class URLS
    {
        /// <summary>
        /// Base address for the Refit client. The endpoint paths start with "/", so a trailing
        /// slash here would double it. When the ASSISTANCE_SERVER environment variable is set
        /// (e.g. http://127.0.0.1:5080), its value replaces the scheme and host.
        /// </summary>
        public static readonly string RestAPIServer = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ASSISTANCE_SERVER"))
            ? "https://livechat.example/api/exp"
            : Environment.GetEnvironmentVariable("ASSISTANCE_SERVER").TrimEnd('/') + "/api/exp";
    }
}
