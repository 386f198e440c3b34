/*
 * Tracks screens, events, exceptions and timings directly through the Plugin.GoogleAnalytics
 * singleton rather than a DependencyService back end. The constructor writes the tracking id, app
 * name, app version and user id into the shared GoogleAnalytics.Current configuration, so it must
 * run before any tracking call. Custom dimensions are addressed by integer index, and names,
 * categories and labels are passed through without cleaning. Timed events either take an explicit
 * TimeSpan or use the StartTimer/StopTimer tick fields, which the three-argument overload consumes
 * and resets.
 */
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.GoogleAnalytics;

namespace AssistanceApp.Services.Analytics
{
    public class AnalyticsService_Droid
    {
        /// <summary>
        /// Indexes passed to SetCustomDimension; changing a number moves that value to a different
        /// dimension slot.
        /// </summary>
        public const int CUSTOM_DIMENSION_UserName = 1;
        public const int CUSTOM_DIMENSION_MembershipNumber = 2;
        public const int CUSTOM_DIMENSION_CompanyName = 3; 
        public const int CUSTOM_DIMENSION_HasProfile = 4; 
        public const int CUSTOM_DIMENSION_TravelTracker = 5; 
        public const int CUSTOM_DIMENSION_LocationTrackingAvailable = 6; 
        public const int CUSTOM_DIMENSION_OSPushEnabled = 7; 
        public const int CUSTOM_DIMENSION_LocationTrackingEnabled = 8;
        public const int CUSTOM_DIMENSION_AppPushEnabled = 9; 
        public const int CUSTOM_DIMENSION_InterfaceLanguage = 10;
        public const int CUSTOM_DIMENSION_ChatEnabled = 11;

        /// <summary>
        /// Timer state shared by StartTimer, StopTimer, EventTimerElapsed and the three-argument
        /// timed event.
        /// </summary>
        private long startTimer;
        private long endTimer;
        private bool timerIsRunning;

        /// <summary>
        /// The app version is read from Service.LocalCache once here, so LocalCache must already be
        /// usable, and a later version change is not reflected in the configuration.
        /// </summary>
        public AnalyticsService_Droid(string trackingId, string deviceId)
        {
            GoogleAnalytics.Current.Config.TrackingId = trackingId;
            GoogleAnalytics.Current.Config.AppName = "Assistance App";
            GoogleAnalytics.Current.Config.AppVersion = Service.LocalCache.CurrentAppVersion;

            GoogleAnalytics.Current.Tracker.UserId = deviceId;
        }

        /// <summary>
        /// Only writes a debug line; all configuration happens in the constructor.
        /// </summary>
        public void Init()
        {
            LogManager.ShowDebug($"AnalyticsService: Initialize Service");
        }

        /// <summary>
        /// Runs only when UserLoggedIn is exactly true. Flags are sent as Yes or No strings, and
        /// the awaited location check sits between the dimensions set before it and those set after
        /// it.
        /// </summary>
        public async Task SetCustomDimensions()
        {
            if (Service.LocalCache.UserLoggedIn == true)
            {
                // A missing Membership or null number or company name is sent as an empty value.
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_MembershipNumber, Service.LocalCache.CurrentUser.Membership?.MembershipNumber?.ToLower() ?? string.Empty);
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_CompanyName, Service.LocalCache.CurrentUser.Membership?.CompanyName?.ToLower() ?? string.Empty);
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_HasProfile, Service.LocalCache.UserHasProfile ? "Yes" : "No");
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_TravelTracker, Service.LocalCache.UserHasTravelTacker ? "Yes" : "No");
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_LocationTrackingAvailable, (Service.LocationService.IsAvailable() ? "Yes" : "No"));
				GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_LocationTrackingEnabled, (await Service.LocationService.IsEnabledAsync() ? "Yes" : "No"));
                // OS push counts as enabled whenever any non-empty push token is stored.
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_OSPushEnabled, (string.IsNullOrEmpty(Service.LocalCache.Settings.PushToken) ? "No" : "Yes"));
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_AppPushEnabled, (Service.LocalCache.Settings.LocationBasedAlerts ? "Yes" : "No"));
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_InterfaceLanguage, Service.LocalCache.Settings.CurrentInterfaceLanguage);
                GoogleAnalytics.Current.Tracker.SetCustomDimension(CUSTOM_DIMENSION_ChatEnabled, (Service.LocalCache.CurrentUser.Membership?.ChatEnable == true ? "No" : "Yes"));
            }
        }

        /// <summary>
        /// Sends the page name unchanged; failures are caught and logged rather than thrown.
        /// </summary>
        public void Track_App_Page(string PageNameToTrack)
        {
            try
            {
                GoogleAnalytics.Current.Tracker.SendView(PageNameToTrack);
            }
            catch (System.Exception exc)
            {
                LogManager.ShowDebug($"AnalyticsService: Exception on Track_App_Page: {exc.Message}");
            }
        }

        /// <summary>
        /// Sends the view, then a separate event in the "Page Parameter" category carrying the
        /// parameter name and value. Neither call is inside a try/catch.
        /// </summary>
        public void Track_App_Page(string PageNameToTrack, string PageParameterName, string PageParameterValue)
        {
            GoogleAnalytics.Current.Tracker.SendView(PageNameToTrack);
            GoogleAnalytics.Current.Tracker.SendEvent(EventCategory.CATEGORY_PageParameter, PageParameterName, PageParameterValue);
        }

        public void Track_App_Event(string EventCategory, string EventToTrack)
        {
            GoogleAnalytics.Current.Tracker.SendEvent(EventCategory, EventToTrack);
        }

        public void Track_App_Event(string EventCategory, string EventToTrack, string EventLabel)
        {
            GoogleAnalytics.Current.Tracker.SendEvent(EventCategory, EventToTrack, EventLabel);
        }

        /// <summary>
        /// The integer value is forwarded as the fourth SendEvent argument.
        /// </summary>
        public void Track_App_Event(string EventCategory, string EventToTrack, string EventLabel, int EventValue)
        {
            GoogleAnalytics.Current.Tracker.SendEvent(EventCategory, EventToTrack, EventLabel, EventValue);
        }

        /// <summary>
        /// Forwards the fatal flag along with the message.
        /// </summary>
        public void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException)
        {
            GoogleAnalytics.Current.Tracker.SendException(ExceptionMessageToTrack, isFatalException);
        }

        /// <summary>
        /// SendTiming takes the duration first, then the category, event and label.
        /// </summary>
        public void Track_AppTimed_Event(string EventCategory, string EventToTrack, string EventLabel, System.TimeSpan EventTimespan)
        {
            GoogleAnalytics.Current.Tracker.SendTiming(EventTimespan, EventCategory, EventToTrack, EventLabel);
        }

        /// <summary>
        /// A running timer is stopped here, so the elapsed time ends at this call. Example:
        /// StartTimer at tick 10,000,000 and this call at tick 40,000,000 send 30,000,000 ticks,
        /// which is 3 seconds. Without StartTimer both fields are zero and a zero timing is sent,
        /// and the reset afterwards makes a repeat call without a new StartTimer send zero again.
        /// </summary>
        public void Track_AppTimed_Event(string EventCategory, string EventToTrack, string EventLabel)
        {
            if (timerIsRunning)
            {
                StopTimer();
            }

            GoogleAnalytics.Current.Tracker.SendTiming(EventTimerElapsed, EventCategory, EventToTrack, EventLabel);
            ResetEventTimer();
        }

        public void StartTimer()
        {
            // endTimer is set equal to startTimer so that elapsed time reads zero until StopTimer
            // runs.
            startTimer = System.DateTime.UtcNow.Ticks;
            endTimer = startTimer;
            timerIsRunning = true;
        }

        public void StopTimer()
        {
            // StopTimer without a prior StartTimer leaves startTimer at zero, so the elapsed time
            // becomes the whole UtcNow tick count.
            endTimer = System.DateTime.UtcNow.Ticks;
            timerIsRunning = false;
        }

        /// <summary>
        /// Ticks are 100 ns units; a zero or negative difference, such as after a reset, gives a
        /// zero TimeSpan.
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
        /// Clears timer state after each three-argument timed event.
        /// </summary>
        private void ResetEventTimer()
        {
            startTimer = 0;
            endTimer = 0;
            timerIsRunning = false;
        }
    }
}
