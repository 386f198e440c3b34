namespace SELLATIA.MobileSDK.Chat
{
    public static class URLS
    {
        /// <summary>
        /// Base address for the Refit client. The endpoint paths start with "/", so a trailing
        /// slash here would double it.
        /// </summary>
        public const string RestAPIServer = "https://livechat.example/api/exp";
    }
}
