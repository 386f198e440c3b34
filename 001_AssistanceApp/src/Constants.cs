namespace AssistanceApp
{
    public static class Constants
    {
        /// <summary>
        /// Tab indexes as App.ShowMainHomePage adds the tabs with chat enabled: My Location,
        /// Search, Chat.
        /// </summary>
        public const short TAB_DASHBOARD = 1;
        public const short TAB_CHAT = 2;

        public const int ASSISTANCE_CENTERS_TO_DISPLAY = 10;
        public const string CHAT_CONVERSATION_TIME_FORMAT = "dd MMM, yyyy hh:mm tt";
        public const int CHAT_ENTRY_SIZE_LIMIT = 1000;
        /// <summary>
        /// Sent in support requests in place of a value the app does not have.
        /// </summary>
        public const string InfoNotAvailable = "Not available";
        /// <summary>
        /// Interface language code for Korean, whose texts take no "?" and no "on".
        /// </summary>
        public const string LOCALE_KOREA = "ko";
    }
}
