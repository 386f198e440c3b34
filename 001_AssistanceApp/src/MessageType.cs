/*
 * String keys for in-app messages, grouped into country and language changes, data sync, chat
 * polling, navigation prompts, notification clicks, carousel gestures, onboarding and app rating.
 * A sender and a subscriber match only when they use the same string value. The value need not
 * match the constant's name: MSG_OPEN_FIND_ME_OVERLAY is "OpenOverlay1" and
 * MSG_OPEN_AWARENESS_OVERLAY is "OpenOverlay2". Changing a value therefore breaks any code that
 * still uses the old literal.
 */
namespace AssistanceApp
{
    public static class MessageType
    {
        public const string MSG_SELECTED_COUNTRY_CHANGED = "SelectedCountryChanged";
        public const string MSG_PHYSICAL_COUNTRY_CHANGED = "PhysicalCountryChanged";
        public const string MSG_ASSISTANCE_CENTER_CHANGED = "AssistanceCenterChanged";
        public const string MSG_INTERFACE_LANGUAGE_CHANGED = "InterfaceLanguageChanged";
        public const string MSG_CONTENT_LANGUAGE_CHANGED = "ContentLanguageChanged";
        public const string MSG_LANGUAGE_CHANGED = "LanguageChanged";
        public const string MSG_SAVED_COUNTRY_CHANGED = "SavedCountryChanged";
        public const string MSG_NO_NETWORK = "NoNetwork";
        public const string MSG_NO_LOCATIONSERVICES = "NoLocationServices";
        public const string MSG_PROMPT_CREATE_PROFILE = "PromptCreateProfile";
        public const string MSG_CHECK_IN_PAGE = "CheckInPage";
        public const string MSG_ALERT_DETAILS_PAGE = "AlertDetailsPage";
        public const string MSG_NOTIFICATION_SETTINGS_PAGE = "NotificationSettingsPage";

        /// <summary>
        /// Data sync lifecycle keys. Several values differ from their names:
        /// MSG_DATA_SYNC_CANCELLED is "CancelledMessage", and the two alert sync values are spaced
        /// phrases rather than identifiers. Any literal copy of these must keep the spaces and case
        /// exactly.
        /// </summary>
        public const string MSG_DATA_SYNC_START = "StartSyncData";
        public const string MSG_DATA_SYNC_STOP = "StopSyncData";
        public const string MSG_DATA_SYNC_COMPLETE = "CompleteSyncData";
        public const string MSG_DATA_SYNC_CANCELLED = "CancelledMessage";
        public const string MSG_DATA_SYNC_STATUS = "SyncStatusMessage";
        public const string MSG_DATA_SYNC_AlertsCompleted = "Syncing Alerts Complete";
        public const string MSG_DATA_SYNC_AlertsNeeded = "Syncing Alerts Needed";
        /// <summary>
        /// Alert detail sync keys form a request and completion pair, kept separate from the
        /// general data sync keys above.
        /// </summary>
        public const string MSG_ALERT_DETAIL_SyncAlerts = "SyncAlertsForAlertDetail";
        public const string MSG_ALERT_DETAIL_SyncAlertsCompleted = "SyncAlertsForAlertDetailCompleted";

        /// <summary>
        /// Chat polling lifecycle keys. They mirror the data sync set of start, stop, complete,
        /// cancelled and status, but every value is distinct from those sync values.
        /// </summary>
        public const string MSG_CHAT_POLLING_START = "StartChatPolling";
        public const string MSG_CHAT_POLLING_STOP = "StopChatPolling";
        public const string MSG_CHAT_POLLING_COMPLETE = "CompleteChatPolling";
        public const string MSG_CHAT_POLLING_CANCELLED = "CancelledChatPolling";
        public const string MSG_CHAT_POLLING_STATUS = "ChatPollingStatusMessage";

        /// <summary>
        /// Navigation prompt keys. The two overlay constants have short numbered values, and
        /// MSG_OPEN_OVERLAYS is a third, separate key.
        /// </summary>
        public const string MSG_OPEN_TERMS_CONDITIONS = "OpenTermsConditions";
        public const string MSG_PROMPT_TURN_ON_FINDME = "PromptTurnOnFindMe";
        public const string MSG_OPEN_NOTIFICATION_SETTINGS = "OpenNotificationSettings";
        public const string MSG_OPEN_PROFILE = "OpenProfile";
        public const string MSG_OPEN_FIND_ME_OVERLAY = "OpenOverlay1";
        public const string MSG_OPEN_AWARENESS_OVERLAY = "OpenOverlay2";
        public const string MSG_OPEN_OVERLAYS = "OpenOverlays";

        /// <summary>
        /// Notification click keys. The first two have distinct values; the constants that follow
        /// are matched by their literal values.
        /// </summary>
        public const string MSG_PROCESS_NOTIFICATION_CLICK = "ProcessNotificationClick";
        public const string MSG_NOTIFICATION_CLICK_PROMPTED_INCIDENT_CHECKIN = "NotificationPromptedIncidentCheckInClick";
        public const string MSG_NOTIFICATION_CLICK_AUTO_CHECKIN = "AutoCheckInClick";
        public const string MSG_NOTIFICATION_CLICK_LOCATION_ALERT = "LocationAlertClick";
        public const string MSG_NOTIFICATION_CLICK_PROMPTED_CHECKIN = "LocationAlertClick";
        public const string MSG_NOTIFICATION_CLICK_EVERBRIDGE_CHECKIN = "LocationAlertClick";
        public const string MSG_NOTIFICATION_CLICK_CHAT_MESSAGE = "LocationAlertClick";
        public const string MSG_NOTIFICATION_CLICK_CHAT_SURVEY = "LocationAlertClick";

        public const string MSG_NOTIFICATION_APP_RESUME = "AppResume";

        public const string MSG_ALERTCAROUSEL_TAPPED = "AlertCarouselTapped";
        public const string MSG_ALERTCAROUSEL_SWIPE = "AlertCarouselSwipe";

        /// <summary>
        /// Completion key for country alert sync. It is distinct from MSG_DATA_SYNC_AlertsCompleted
        /// even though both are spaced phrases.
        /// </summary>
        public const string MSG_DATA_SYNC_Country_AlertsCompleted = "Syncing Country Alerts Complete";

        public const string MSG_ONBOARDING_SUBMIT = "OnBoardingSubmitClick";
        public const string MSG_APP_RATE = "RateAppOnStore";
    }
}
