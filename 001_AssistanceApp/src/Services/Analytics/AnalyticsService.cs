/*
 * Forwards screen views, events, exceptions and user properties to an IAnalyticsImplementation
 * obtained from Xamarin.Forms DependencyService. Init hands the back end a device id once per
 * distinct id, and SetCustomDimensions copies the logged-in user's state from Service.LocalCache
 * and Service.LocationService into Yes/No or text user properties. Before sending, most screen and
 * event names are trimmed and reduced to letters, digits and underscores, while labels and
 * parameter values go through as given. Null strings are turned into empty ones before use, except
 * in the single-argument Track_App_Page, which instead catches and logs.
 */
using Xamarin.Forms;
using AssistanceApp.Services.Analytics;
using Xamarin.Essentials;

namespace AssistanceApp.Services.Analytics
{
    public class AnalyticsService
    {
        /// <summary>
        /// Resolved from DependencyService on every access rather than cached, so each call below
        /// looks up the registered implementation again.
        /// </summary>
        public IAnalyticsImplementation Analytics => DependencyService.Get<IAnalyticsImplementation>();

        public const string CUSTOM_DIMENSION_UserName = "UserName";
        public const string CUSTOM_DIMENSION_MembershipNumber = "MembershipNumber";
        public const string CUSTOM_DIMENSION_CompanyName = "CompanyName";
        public const string CUSTOM_DIMENSION_HasProfile = "HasProfile";
        public const string CUSTOM_DIMENSION_TravelTracker = "TravelTracker";
        public const string CUSTOM_DIMENSION_LocationTrackingAvailable = "LocationTrackingAvail";
        public const string CUSTOM_DIMENSION_OSPushEnabled = "OSPushEnabled";
        public const string CUSTOM_DIMENSION_LocationTrackingEnabled = "LocationTrackingEnabled";
        public const string CUSTOM_DIMENSION_AppPushEnabled = "AppPushEnabled";
        public const string CUSTOM_DIMENSION_InterfaceLanguage = "InterfaceLanguage";
        public const string CUSTOM_DIMENSION_ContentLanguage = "ContentLanguage";
        public const string CUSTOM_DIMENSION_ChatEnabled = "ChatEnabled";

        /// <summary>
        /// Holds the last id passed to Analytics.Initialize; Init compares against it so that
        /// repeating the same id does not initialize twice.
        /// </summary>
        private string DeviceId;

        /// <summary>
        /// Tick values whose difference EventTimerElapsed reports; ResetEventTimer sets both back
        /// to zero.
        /// </summary>
        private long startTimer;
        private long endTimer;
        private bool timerIsRunning;

        /// <summary>
        /// Passes deviceId through Init, so an empty or "0" id leaves the back end uninitialized
        /// until a later Init call with another id.
        /// </summary>
        public AnalyticsService(string trackingId, string deviceId)
        {
            Init(deviceId);
        }

        /// <summary>
        /// A bare Init() call only writes the debug line, because the empty default fails the check
        /// below.
        /// </summary>
        public void Init(string deviceId = "")
        {
            LogManager.ShowDebug($"AnalyticsService: Initialize Service: {deviceId}");

            // Example: Init("abc") initializes the back end and stores "abc", a second Init("abc")
            // is skipped, and Init("xyz") initializes again and replaces the stored id.
            if (!string.IsNullOrEmpty(deviceId) && deviceId != "0" && DeviceId != deviceId)
            {
                Analytics.Initialize(deviceId);
                DeviceId = deviceId;
            }
        }

        /// <summary>
        /// Does nothing unless UserLoggedIn is exactly true. Properties are set in order, and the
        /// location-enabled check is awaited partway through, so if that await throws, the
        /// properties before it have already been set and the later ones are not. A missing
        /// Membership sends null for the membership number and company name through null
        /// propagation.
        /// </summary>
        public async System.Threading.Tasks.Task SetCustomDimensions()
        {
            if (Service.LocalCache.UserLoggedIn == true)
            {
                Analytics.SetUserProperty(CUSTOM_DIMENSION_UserName, Service.LocalCache.CurrentUser.UserName.ToLower());
                Analytics.SetUserProperty(CUSTOM_DIMENSION_MembershipNumber, Service.LocalCache.CurrentUser.Membership?.MembershipNumber?.ToLower());
                Analytics.SetUserProperty(CUSTOM_DIMENSION_CompanyName, Service.LocalCache.CurrentUser.Membership?.CompanyName?.ToLower());
                Analytics.SetUserProperty(CUSTOM_DIMENSION_HasProfile, Service.LocalCache.UserHasProfile ? "Yes" : "No");
                Analytics.SetUserProperty(CUSTOM_DIMENSION_TravelTracker, Service.LocalCache.UserHasTravelTacker ? "Yes" : "No");
                // Availability comes from a synchronous check and enablement from the awaited one
                // below; both are reduced to Yes or No.
                Analytics.SetUserProperty(CUSTOM_DIMENSION_LocationTrackingAvailable, (Service.LocationService.IsAvailable() ? "Yes" : "No"));
				Analytics.SetUserProperty(CUSTOM_DIMENSION_LocationTrackingEnabled, (await Service.LocationService.IsEnabledAsync() ? "Yes" : "No"));
                // OS push counts as enabled whenever any non-empty push token is stored.
                Analytics.SetUserProperty(CUSTOM_DIMENSION_OSPushEnabled, (string.IsNullOrEmpty(Service.LocalCache.Settings.PushToken) ? "No" : "Yes"));
                // AppPushEnabled mirrors the LocationBasedAlerts setting.
                Analytics.SetUserProperty(CUSTOM_DIMENSION_AppPushEnabled, (Service.LocalCache.Settings.LocationBasedAlerts ? "Yes" : "No"));
                // Language values are sent as stored, without lowercasing.
                Analytics.SetUserProperty(CUSTOM_DIMENSION_InterfaceLanguage, Service.LocalCache.Settings.CurrentInterfaceLanguage);
                Analytics.SetUserProperty(CUSTOM_DIMENSION_ContentLanguage, Service.LocalCache.Settings.CurrentContentLanguage);
                Analytics.SetUserProperty(CUSTOM_DIMENSION_ChatEnabled, (Service.LocalCache.CurrentUser.Membership?.ChatEnable == true ? "No" : "Yes"));
            }
        }

        /// <summary>
        /// Trims the name, then replaces each run of characters other than ASCII letters, digits
        /// and underscore with one underscore, so "Country Detail - France" becomes
        /// "Country_Detail_France". A null name throws inside the try and is only logged, as is any
        /// failure from the back end.
        /// </summary>
        public void Track_App_Page(string PageNameToTrack)
        {
            try
            {
                Analytics.LogScreenView(System.Text.RegularExpressions.Regex.Replace(PageNameToTrack.Trim(), @"[^a-zA-Z0-9_]+", "_"));
            }
            catch (System.Exception exc)
            {
                LogManager.ShowDebug($"AnalyticsService: Exception on Track_App_Page: {exc.Message}");
            }
        }

        /// <summary>
        /// Nulls become empty strings first, so they cause no exception. This overload has no
        /// try/catch, so back-end failures reach the caller. The page name and parameter name are
        /// cleaned as in the single-argument overload, and the parameter value is sent untouched.
        /// </summary>
        public void Track_App_Page(string PageNameToTrack, string PageParameterName, string PageParameterValue)
        {
            PageNameToTrack = string.IsNullOrEmpty(PageNameToTrack) ? string.Empty : PageNameToTrack;
            PageParameterName = string.IsNullOrEmpty(PageParameterName) ? string.Empty : PageParameterName;
            PageParameterValue = string.IsNullOrEmpty(PageParameterValue) ? string.Empty : PageParameterValue;

            Analytics.LogScreenView(System.Text.RegularExpressions.Regex.Replace(PageNameToTrack.Trim(), @"[^a-zA-Z0-9_]+", "_"),
                                    System.Text.RegularExpressions.Regex.Replace(PageParameterName.Trim(), @"[^a-zA-Z0-9_]+", "_"),
                                    PageParameterValue);
        }

        /// <summary>
        /// Sends the cleaned event name as a one-argument event; a null or empty name becomes an
        /// empty event name.
        /// </summary>
        public void Track_App_Event(string EventCategory, string EventToTrack)
        {
            EventToTrack = string.IsNullOrEmpty(EventToTrack) ? string.Empty : EventToTrack;

            Analytics.SendEvent(System.Text.RegularExpressions.Regex.Replace(EventToTrack.Trim(), @"[^a-zA-Z0-9_]+", "_"));
        }

        /// <summary>
        /// The event name is cleaned and the label is sent as given after null is turned into
        /// empty.
        /// </summary>
        public void Track_App_Event(string EventCategory, string EventToTrack, string EventLabel)
        {
            EventToTrack = string.IsNullOrEmpty(EventToTrack) ? string.Empty : EventToTrack;
            EventLabel = string.IsNullOrEmpty(EventLabel) ? string.Empty : EventLabel;

            Analytics.SendEvent(System.Text.RegularExpressions.Regex.Replace(EventToTrack.Trim(), @"[^a-zA-Z0-9_]+", "_"), EventLabel);
        }

        public void Track_App_Event(string EventCategory, string EventToTrack, string EventLabel, int EventValue)
        {
            EventToTrack = string.IsNullOrEmpty(EventToTrack) ? string.Empty : EventToTrack;
            EventLabel = string.IsNullOrEmpty(EventLabel) ? string.Empty : EventLabel;

            Analytics.SendEvent(System.Text.RegularExpressions.Regex.Replace(EventToTrack.Trim(), @"[^a-zA-Z0-9_]+", "_"), EventLabel);
        }

        /// <summary>
        /// Sends the category itself as the event name after the same cleaning.
        /// </summary>
        public void TrackSendEvent(string EventCategory)
        {
            EventCategory = string.IsNullOrEmpty(EventCategory) ? string.Empty : EventCategory;

            Analytics.SendEvent(System.Text.RegularExpressions.Regex.Replace(EventCategory.Trim(), @"[^a-zA-Z0-9_]+", "_"));
        }

        /// <summary>
        /// Category and action are cleaned separately and sent with the raw label. For example,
        /// ("UI Action", "tap close", "Home Page") sends "UI_Action", "tap_close" and "Home Page".
        /// </summary>
        public void TrackSendEvent(string EventCategory, string EventAction, string EventLabel)
        {
            EventCategory = string.IsNullOrEmpty(EventCategory) ? string.Empty : EventCategory;
            EventAction = string.IsNullOrEmpty(EventAction) ? string.Empty : EventAction;
            EventLabel = string.IsNullOrEmpty(EventLabel) ? string.Empty : EventLabel;

            Analytics.SendEvent(System.Text.RegularExpressions.Regex.Replace(EventCategory.Trim(), @"[^a-zA-Z0-9_]+", "_"), 
                                System.Text.RegularExpressions.Regex.Replace(EventAction.Trim(), @"[^a-zA-Z0-9_]+", "_"), 
                                EventLabel);
        }

        /// <summary>
        /// A null message becomes empty before LogException.
        /// </summary>
        public void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException)
        {
            ExceptionMessageToTrack = string.IsNullOrEmpty(ExceptionMessageToTrack) ? string.Empty : ExceptionMessageToTrack;

            Analytics.LogException(ExceptionMessageToTrack);
        }

        public void Track_AppTimed_Event(string EventCategory, string EventToTrack, string EventLabel, System.TimeSpan EventTimespan)
        { }

        public void Track_AppTimed_Event(string EventCategory, string EventToTrack, string EventLabel)
        { }

        public void StartTimer()
        {
        }

        public void StopTimer()
        {
        }

        /// <summary>
        /// Reports the tick difference as a TimeSpan, where one tick is 100 ns. A zero or negative
        /// difference, such as when endTimer is below startTimer, comes back as a zero TimeSpan.
        /// </summary>
        public System.TimeSpan EventTimerElapsed
        {
            get
            {
                var elapsedTicks = endTimer - startTimer;
                if (elapsedTicks <= 0)
                {
                    return new System.TimeSpan(0);
                }

                return new System.TimeSpan(elapsedTicks);
            }
        }

        /// <summary>
        /// Sets both tick fields to zero so that EventTimerElapsed reads zero.
        /// </summary>
        private void ResetEventTimer()
        {
            startTimer = 0;
            endTimer = 0;
            timerIsRunning = false;
        }
    }
}
