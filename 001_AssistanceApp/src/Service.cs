/*
 * Acts as the app's static hub. It lazily creates and holds one shared instance each of the local
 * data repository, settings, location, network, analytics, App Center and middleware/chat clients,
 * and it wires the middleware client's session events to handlers that refresh the cached user or
 * send the user back to the login page. Init must run at startup in a fixed order, and a semaphore
 * makes concurrent callers wait and later callers return early. The remaining static helpers cover
 * dialing the assistance centre, location and push checks, silent check-in, collecting and sending
 * debug logs as feedback, terms-and-conditions updates, language switching and network
 * reachability.
 */
using Acr.UserDialogs;
using AssistanceApp.Services;
using AssistanceApp.Services.Analytics;
using AssistanceApp.Services.Appcenter;
using AssistanceApp.Services.ORMMappers;
using AssistanceApp.Services.Push;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Chat;
using SELLATIA.MobileSDK.Diagnostics;
using SELLATIA.MobileSDK.Model;
using Newtonsoft.Json;
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace AssistanceApp
{
    public static class Service
    {
        /// <summary>
        /// Guards creation of the middleware client in SELLATIAMobileSDK so that two threads
        /// reading SELLATIAMobileClient at once build and wire only one client.
        /// </summary>
        static readonly object padlock = new object();

        /// <summary>
        /// Separate lock used only by the LocationService getter, so lazy creation of the location
        /// service does not contend with padlock.
        /// </summary>
        static readonly object locationServicePadlock = new object();

        /// <summary>
        /// Each of these fields stays null until the matching property or SDK method first reads
        /// it, and is then reused for the life of the process.
        /// </summary>
        static SELLATIAClient middleWareClient;
        static LocalDataRepo localData;
        static Settings settings;
        static LocationService locationService;
        static NetworkService networkConnectionService;
        static AnalyticsService analyticsService;
        static AppCenterService appCenterService;
        static SELLATIAChatClient chatClient;
        /// <summary>
        /// Lets one caller into Init at a time; a second caller waits on it and, once released,
        /// sees Initialized and returns.
        /// </summary>
        static SemaphoreSlim semaphoreSlimServiceInit = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Brings the shared services up in a fixed order. Any exception from a step reaches the
        /// caller and leaves Initialized false, and the semaphore is still released so that Init
        /// can be tried again.
        /// </summary>
        public static async Task Init()
        {
            try
            {
                await semaphoreSlimServiceInit.WaitAsync();

                // Checked after the semaphore is acquired, not before, so a caller that waited
                // behind a running Init sees the flag that Init set.
                if (Initialized)
                {
                    return;
                }

                // MUST BE FIRST
                LocalCache.Init();

                // Initialize Appcenter
                AppCenterService.Init();

                // MUST BE BEFORE Middleware
                LocationService.Init(false);

                // Builds the middleware client and attaches its session event handlers before
                // anything else can reach it through SELLATIAMobileClient.
                SELLATIAMobileSDK();

                // Reading AnalyticsService builds it from LocalCache.Settings.DeviceId, which is
                // why the local cache is set up before this step.
                AnalyticsService.Init("");

                NetworkConnectionService.Init();
                // Creates the chat client, whose token callback goes through SELLATIAMobileClient;
                // the middleware client already exists from the earlier step.
                SELLATIAMobileChatSDK();

                // Set only after every step has returned; if any step throws, the flag stays
                // false.
                Initialized = true;
                return;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The finally block also runs on the early return, so the semaphore is released by
                // every caller that acquired it.
                LogManager.ShowDebug("SERVICE - INIT - Released lock");
                semaphoreSlimServiceInit.Release();
            }
        }

        /// <summary>
        /// Public setter: other code can change this flag directly, and GetDeviceDebugInfo returns
        /// null while it is false.
        /// </summary>
        public static bool Initialized { get; set; }

        /// <summary>
        /// Every read goes through SELLATIAMobileSDK, so the client is created on first use even if
        /// Init has not run.
        /// </summary>
        public static SELLATIAClient SELLATIAMobileClient
        {
            get
            {
                return SELLATIAMobileSDK();
            }
        }

        /// <summary>
        /// Makes sure the local data repository exists before returning the chat client, which is
        /// created on first read with GetAccessTokenFunction as its token source.
        /// </summary>
        public static SELLATIAChatClient SELLATIAMobileChatClient
        {
            get
            {
                if (localData == null)
                {
                    localData = new LocalDataRepo();
                }
                return SELLATIAMobileChatSDK();
            }
        }

        /// <summary>
        /// Created on first read and then kept for the life of the process.
        /// </summary>
        public static Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new Settings();
                }
                return settings;
            }
        }

        /// <summary>
        /// The chat client getter does the same lazy creation on the same field, so whichever runs
        /// first creates the one repository.
        /// </summary>
        public static LocalDataRepo LocalCache
        {
            get
            {
                if (localData == null)
                {
                    localData = new LocalDataRepo();
                }
                return localData;
            }
        }

        /// <summary>
        /// The null check and the creation both happen inside the lock, so concurrent first reads
        /// still get a single instance.
        /// </summary>
        public static LocationService LocationService
        {
            get
            {
                lock (locationServicePadlock)
                {
                    if (locationService == null)
                    {
                        locationService = new LocationService();
                    }
                    return locationService;
                }
            }
        }

        /// <summary>
        /// The instance methods only log or do nothing; the connectivity checks themselves are
        /// static on NetworkService.
        /// </summary>
        public static NetworkService NetworkConnectionService
        {
            get
            {
                if (networkConnectionService == null)
                {
                    networkConnectionService = new NetworkService();
                }
                return networkConnectionService;
            }

        }

        /// <summary>
        /// Built on first read with the device id from LocalCache.Settings converted to a string;
        /// that id is read only at construction here.
        /// </summary>
        public static AnalyticsService AnalyticsService
        {
            get
            {
                if (analyticsService == null)
                {
                    analyticsService = new AnalyticsService("<google-analytics-tracking-id>", LocalCache.Settings.DeviceId.ToString());
                }
                return analyticsService;
            }
        }

        /// <summary>
        /// Built on first read from one string that carries a per-platform app secret, keyed ios
        /// and android and separated by semicolons.
        /// </summary>
        public static AppCenterService AppCenterService
        {
            get
            {
                if (appCenterService == null)
                {
                    appCenterService = new AppCenterService("ios=<appcenter-ios-app-secret>;android=<appcenter-android-app-secret>;");
                }
                return appCenterService;
            }
        }

        /// <summary>
        /// The url with its scheme and host taken from the ASSISTANCE_SERVER environment variable
        /// when that is set (e.g. http://127.0.0.1:5080), else the url as written.
        /// </summary>
        internal static string ServerUrl(string url)
        {
            var server = Environment.GetEnvironmentVariable("ASSISTANCE_SERVER");
            // The path is cut from the first '/' after the "//" that ends the scheme, so the url
            // must contain both. For an https url, "//" is found at index 6, the search starts at
            // index 8 and stops at the slash that ends the host. The trimmed server value is then
            // followed by the path and query, such as the {1} and {2} format slots of the country
            // guide url.
            return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + url.Substring(url.IndexOf('/', url.IndexOf("//") + 2));
        }

        /// <summary>
        /// Builds the middleware client once under padlock from three service urls and the settings
        /// key, then subscribes to the session and SDK log events. The subscriptions sit inside the
        /// null check, so repeat reads never attach them again.
        /// </summary>
        private static SELLATIAClient SELLATIAMobileSDK()
        {
            lock (padlock)
            {
                if (middleWareClient == null)
                {
                    middleWareClient = new SELLATIAClient(ServerUrl("https://mobile.assistance.example/mobile/assistance/"),
                                                      ServerUrl("https://checkin.assistance.example/mobile/assistance/"),
                                                      ServerUrl("https://countryguides.assistance.example/MasterPortal/default.aspx?membnum={1}&langid={2}&"),
                                                      Settings.GetKey());

                    // When the middleware reports the device token as invalid, the handler logs it
                    // and asks the local cache to set the device id again.
                    middleWareClient.Session.OnDeviceTokenInvalidated += async (sender, e) =>
                    {
                        LogManager.LogException(new Exception("DeviceTokenInvalidated"));

                        await LocalCache.SetDeviceId(true);
                    };

                    // These lambdas only forward to the static handlers, which move their own work
                    // onto the main thread.
                    middleWareClient.Session.OnUserAccessTokenRefresh += (sender, e) => { OnAccessTokenRefresh(sender, e); };

                    middleWareClient.Session.OnUserTokenInvalidated += (sender, e) => { OnUserTokenInvalidated(sender, e); };

                    // SDK log messages and exceptions are forwarded to the app's own LogManager;
                    // these events are static, and they are subscribed only once because this
                    // block runs only once.
                    SELLATIA.MobileSDK.LogManager.OnLogEvent += (sender, e) => { LogManager.ShowDebug("SELLATIAMobileSDK: {0}", e.Details); };

                    SELLATIA.MobileSDK.LogManager.OnLogException += (sender, e) => { LogManager.LogException(e.LoggedException, e.Details, e.CustomData); };
                }

                return middleWareClient;
            }
        }

        /// <summary>
        /// The token callback is passed as a delegate, so each token request goes back through
        /// SELLATIAMobileClient and its session at the time of the request.
        /// </summary>
        private static SELLATIAChatClient SELLATIAMobileChatSDK()
        {
            if (chatClient == null)
            {
                chatClient = new SELLATIAChatClient(GetAccessTokenFunction);
            }
            return chatClient;
        }

        /// <summary>
        /// Used as the chat client's token source; it reads the current user access token from the
        /// middleware session and creates the middleware client first if needed.
        /// </summary>
        public static async Task<string> GetAccessTokenFunction()
        {
            return await SELLATIAMobileClient.Session.GetUserAccessToken();
        }

        /// <summary>
        /// Handles a token refresh that reports what changed on the server. A password change sends
        /// the user to the login page with an alert and stops. Otherwise, changes to the membership
        /// number, individual id and security question each refresh parts of the cached user, and
        /// then the device id is set again.
        /// </summary>
        static void OnAccessTokenRefresh(object sender, AccessTokenRefreshEventArgs e)
        {
            // Events arrive regardless of whether we are logged out at this point.
            if (!LocalCache.UserLoggedIn)
            {
                return;
            }
            // The work runs on the UI thread because it may replace the main page and show alerts.
            Device.BeginInvokeOnMainThread(async () =>
            {
                LogManager.ShowDebug("OnAccessTokenRefresh. Password has {0}changed outside the app.", (e.PasswordChanged ? "" : "not "));
                LogManager.ShowDebug("OnAccessTokenRefresh. Security Question has {0}changed outside the app.", (e.SecurityQuestionChanged ? "" : "not "));
                LogManager.ShowDebug("OnAccessTokenRefresh. Individual ID has {0}changed outside the app.", (e.IndividualIdChanged ? "" : "not "));
                LogManager.ShowDebug("OnAccessTokenRefresh. Membership Number has {0}changed outside the app.", (e.MembershipNumberChanged ? "" : "not "));

                // A changed password ends the handler here: the login page is shown first so the
                // alert appears over it, and none of the later updates run.
                if (e.PasswordChanged)
                {
                    App.ShowLoginPage();
                    await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_PasswordChanged, Phrases.Phrase_OK);
                    return;
                }

                // ************************************************************
                // Update User and handle membership number changing.
                User currUser;
                // ************************************************************

                if (e.MembershipNumberChanged)
                {
                    // Starts from the cached user and takes the new membership number from the
                    // middleware client.
                    currUser = LocalCache.CurrentUser;

                    currUser.MembershipNumber = SELLATIAMobileClient.MembershipNumber;

                    try
                    {
                        // Get profile
                        currUser.Profile = await LocalCache.GetUserProfile();

                        // The user is written back to the cache only when a profile came back; a
                        // failed fetch is logged, and the membership lookup below still runs.
                        if (currUser.Profile != null)
                        {
                            LocalCache.CurrentUser = currUser;
                        }
                    }
                    catch (Exception uex)
                    {
                        LogManager.LogException(uex, string.Format("OnAccessTokenRefresh - Unable to get user profile on change of membership id for: {0}", Settings.IndividualID));
                    }

                    // Looked up with the new membership number, the user's locale and the app
                    // version. A null result or ForceLogout sends the user to the login page, and
                    // the forced case is also tracked as an analytics event.
                    try
                    {
                        // Get Membership info
                        currUser.Membership = await SELLATIAMobileClient.Session.GetMembershipInfo(currUser.MembershipNumber, currUser.Locale, LocalCache.CurrentAppVersion);
                        if (currUser.Membership == null)
                        {
                            LogManager.ShowDebug("OnAccessTokenRefresh - Membership no longer valid - LOGOUT {0}", currUser.MembershipNumber);
                            App.ShowLoginPage();
                        }
                        else if (currUser.Membership.ForceLogout)
                        {
                            AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background,
                                                             "Forced Logout",
                                                             currUser.MembershipNumber,
                                                             settings.DeviceId);

                            LogManager.ShowDebug("OnAccessTokenRefresh - Membership set to force LOGOUT - {0}", currUser.MembershipNumber);
                            App.ShowLoginPage();
                        }
                    }
                    catch (Exception mex)
                    {
                        LogManager.LogException(mex, string.Format("OnAccessTokenRefresh - Unable to get membership info for: {0}", currUser.MembershipNumber));
                    }
                }

                // ************************************************************
                //   Update User to handle Individual ID Changing.
                // ************************************************************
                if (e.IndividualIdChanged && !String.IsNullOrEmpty(SELLATIAMobileClient.IndividualId))
                {
                    // Runs only when the client now has a non-empty individual id; the profile is
                    // fetched again, stored back only if not null, and any failure is logged
                    // rather than thrown.
                    try
                    {
                        currUser = LocalCache.CurrentUser;
                        currUser.Profile = await LocalCache.GetUserProfile();

                        if (currUser.Profile != null)
                        {
                            LocalCache.CurrentUser = currUser;
                        }
                    }
                    catch (Exception uex)
                    {
                        LogManager.LogException(uex, string.Format("OnAccessTokenRefresh - Unable to get user profile with new Individual Id: {0}", Settings.IndividualID));
                    }
                }

                // ************************************************************
                // Update profile if security question and/or answer changed.
                // ************************************************************

                if (e.SecurityQuestionChanged)
                {
                    currUser = LocalCache.CurrentUser;

                    // The old question type is captured before the profile is replaced so it can
                    // be compared with the new one; a missing profile or type counts as empty.
                    var currSecurityQuestionType = !string.IsNullOrEmpty(currUser.Profile?.SecurityQuestionType)
                        ? currUser.Profile.SecurityQuestionType
                        : string.Empty;

                    currUser.Profile = await LocalCache.GetUserProfile();

                    if (currUser.Profile != null)
                    {
                        LocalCache.CurrentUser = currUser;
                    }

                    // The stored security answer is cleared whenever the question changed,
                    // whatever the new profile holds.
                    LocalCache.Settings.SecurityAnswer = string.Empty;

                    // The saved PIN is cleared only when a question type existed before and the
                    // fresh profile has none. For example, a type "A" before and an empty type
                    // after clears it, while an empty type before and after keeps it.
                    if (!string.IsNullOrEmpty(currSecurityQuestionType)
                        && currUser.Profile != null
                        && string.IsNullOrEmpty(currUser.Profile.SecurityQuestionType))
                    {
                        LocalCache.Settings.SavedPIN = string.Empty;
                    }
                }

                // Reached after every branch except the password-change return.
                LogManager.ShowDebug("Access Token Refreshed. Setting Device Id to update stat data");
                await LocalCache.SetDeviceId(true);
            });
        }

        /// <summary>
        /// On an invalidated user token, shows the login page and then the same password-changed
        /// alert used by OnAccessTokenRefresh, on the main thread.
        /// </summary>
        static void OnUserTokenInvalidated(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                LogManager.ShowDebug("SELLATIAMobileSDK: OnUserTokenInvalidated");

                App.ShowLoginPage();
                await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_PasswordChanged, Phrases.Phrase_OK);
            });
        }

        /// <summary>
        /// Places a call only when the current location allows calling the assistance centre.
        /// Otherwise it shows an alert naming the country of the stored current location; the name
        /// is left empty if no country is found.
        /// </summary>
        public static void DialAssistanceCenter()
        {
            if (LocalCache.CurrentLocationAllowsCallingAssistanceCenter)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var consent = true;
                    // Only Android asks for consent first, showing the dial number with Call and
                    // Cancel buttons; on other platforms consent stays true and the tel: uri opens
                    // straight away.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        consent = await Application.Current.MainPage.DisplayAlert("", LocalCache.CurrentLocation?.DialNumber, Phrases.Phrase_Call, Phrases.Phrase_Cancel);
                    }
                    if (consent)
                    {
                        // Spaces are stripped from the number, so "12 34" becomes tel:1234.
                        Device.OpenUri(new System.Uri(string.Format("tel:{0}", LocalCache.CurrentLocation?.DialNumber.Replace(" ", ""))));
                    }
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var countryName = LocalCache.GetCountry(LocalCache.Settings.CurrentLocation?.PhysicalCountryCode)?.CountryName;
                    Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, string.Format(Phrases.Phrase_NoAssistanceFromCountry, countryName), Phrases.Phrase_OK);
                });
            }
        }

        public static bool IsDevicePushEnabled()
        {
            return DependencyService.Get<IAppService>().IsNotificationEnabled;
        }

        public static bool IsDeviceLocationEnabled()
        {
            return DependencyService.Get<IAppService>().IsLocationEnabled;
        }

        /// <summary>
        /// Blocks on Result of the async permission check and counts only the LocationAlways
        /// permission as granted.
        /// </summary>
        public static bool IsDeviceLocationPermitted()
        {
            return CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationAlways).Result == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
        }

        /// <summary>
        /// True only when device location services are on and the app holds the always permission.
        /// </summary>
        public static bool IsLocationEnabled()
        {
            return IsDeviceLocationEnabled() && IsDeviceLocationPermitted();
        }

        /// <summary>
        /// Opens the system location screen when device location is off, and the app's own settings
        /// page in every other case; the last three branches differ only in the condition that led
        /// there.
        /// </summary>
        public static void OpenLocationSettings()
        {
            if (!IsDeviceLocationEnabled())
            { // need system
                DependencyService.Get<IAppService>().OpenLocationSettings();
            }
            else if (!IsDeviceLocationPermitted())
            { // Permission Disabled for the app
                CrossPermissions.Current.OpenAppSettings();
            }
            else if (!IsDevicePushEnabled())
            { // Notifications Permission disabled for the app
                CrossPermissions.Current.OpenAppSettings();
            }
            else
            { // need to open the application
                CrossPermissions.Current.OpenAppSettings();
            }
        }

        /// <summary>
        /// Checks in the current user without UI, sending the current location and severity (3 when
        /// not given) with the alert id. Any failure along the way is logged and reported as false.
        /// </summary>
        public static async Task<bool> SilentCheckIn(int alertId, int severityId = 3)
        {
            try
            {
                LogManager.ShowDebug("SILENT CHECKIN");
                var location = await LocationService.GetCurrentLocation();

                // Coordinates are written with the current culture and any comma is then swapped
                // for a dot, so a culture that writes 51,5 still sends 51.5.
                return await SELLATIAMobileClient.Session.UserCheckIn(Settings.CurrentUser.MembershipNumber,
                                                                  Settings.IndividualID,
                                                                  Settings.DeviceId,
                                                                  location.Latitude.ToString().Replace(',', '.'),
                                                                  location.Longitude.ToString().Replace(',', '.'),
                                                                  severityId,
                                                                  location.PhysicalCountryCode,
                                                                  alertId);

            }
            catch (Exception e)
            {
                LogManager.LogException(e,"SilentCheckIn");
                return false;
            }
        }

        /// <summary>
        /// Re-entry guard for GetDeviceDebugInfo: a call made while one is already running gets an
        /// empty dictionary instead of collecting again.
        /// </summary>
        static bool InGetDeviceDebugInfo = false;

        /// <summary>
        /// Collects device, user, push and location state as named strings for debug reports. It
        /// returns null before Init completes and an empty dictionary on re-entry. Because
        /// exceptions are swallowed, it otherwise returns whatever entries were added before any
        /// failure.
        /// </summary>
        public static Dictionary<string, string> GetDeviceDebugInfo()
        {
            if (!Initialized)
            {
                return null;
            }

            var l = new Dictionary<string, string>();

            if (InGetDeviceDebugInfo)
            {
                return l;
            }

            InGetDeviceDebugInfo = true;

            try
            {
                if (!Initialized)
                {
                    return l;
                }

                var backgroundRefresh = "Unknown";
                // Device Component Status
                bool devLocServicesEnabled = Xamarin.Forms.DependencyService.Get<IISOSLocationService>().IsDeviceLocationEnabled();
                bool appLocServicesEnabled = Xamarin.Forms.DependencyService.Get<IISOSLocationService>().IsAppLocationEnabled();
                backgroundRefresh = Xamarin.Forms.DependencyService.Get<IAppService>().BackgroundRefreshStatus;

                string loggedInBy = "NotLoggedIn";
                // If both login flags are set, the email value wins because it is checked second.
                if (LocalCache.UserLoggedInUsingMembershipId)
                {
                    loggedInBy = "LI_MID";
                }
                if (LocalCache.UserLoggedInUsingEmail)
                {
                    loggedInBy = "LI_Email";
                }

                // User Info
                l.Add("DeviceId", LocalCache.Settings.DeviceId.ToString());

                // User-related keys are added only when a current user is cached; a missing user
                // name, individual id or membership just leaves that key out.
                if (LocalCache.CurrentUser != null)
                {
                    if (LocalCache.CurrentUser.UserName != null)
                    {
                        l.Add("UserName", LocalCache.CurrentUser.UserName.ToLower());
                    }

                    if (!String.IsNullOrEmpty(LocalCache.Settings.IndividualID))
                    {
                        l.Add("IndividualID", LocalCache.Settings.IndividualID);
                    }

                    if (LocalCache.CurrentUser.Membership != null)
                    {
                        l.Add("MembershipNumber", LocalCache.CurrentUser.Membership.MembershipNumber.ToLower());
                    }

                    l.Add("TravelTracker", LocalCache.UserHasTravelTacker ? "Yes" : "No");
                    l.Add("LocationTrackingEnabled", (devLocServicesEnabled ? "DeviceEnabled" : "DeviceDisabled") + ", " + (appLocServicesEnabled ? "AppEnabled" : "AppDisabled"));
                    if (LocalCache.CurrentUser.Membership != null)
                    {
                        l.Add("ChatEnabled", (LocalCache.CurrentUser.Membership.ChatEnable ? "Yes" : "No"));
                    }

                    // A new PushNotificationService is created on each call to read the find-me
                    // flags.
                    var _pushInfo = new PushNotificationService();
                    l.Add("FindMeEnabled", (_pushInfo.UserHasFindMe ? "Yes" : "No"));
                    l.Add("FindMeHomeEnabled", (_pushInfo.UserHasFindMeHomeCountry ? "Yes" : "No"));

                    // The OS push flag is reported only on Android.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        l.Add("OSPushEnabled", (IsDevicePushEnabled() ? "Yes" : "No"));
                    }   

                    l.Add("PushToken", string.IsNullOrEmpty(LocalCache.Settings.PushToken) ? string.Empty : LocalCache.Settings.PushToken);
                    l.Add("VOIP Token", string.IsNullOrEmpty(LocalCache.Settings.VoipToken) ? string.Empty : LocalCache.Settings.VoipToken);
                }

                // Device Info
                if (LocalCache.CurrentLocation != null)
                {
                    if (!String.IsNullOrEmpty(LocalCache.CurrentLocation.PhysicalCountryCode))
                    {
                        l.Add("PhysicalCountry", LocalCache.CurrentLocation.PhysicalCountryCode);
                    }

                    l.Add("Location", LocalCache.CurrentLocation.LatitudeFormatted + ", " + LocalCache.CurrentLocation.LongitudeFormatted);
                }

                // The token type is reported as NONE when the middleware client is not
                // authenticated.
                l.Add("AuthTokenType", SELLATIAMobileClient.Authenticated ? SELLATIAMobileClient.AccessTokenType.ToName() : "NONE");
                // Last way logged in
                l.Add("LoggedInBy", loggedInBy);
                l.Add("BackgroundRefresh", backgroundRefresh);
            }
            catch (Exception)
            {
            }
            finally
            {
                // The guard is reset in finally, so an exception does not leave later calls
                // returning empty dictionaries.
                InGetDeviceDebugInfo = false;
            }

            return l;
        }

        /// <summary>
        /// Builds a tab-separated table of the stored log items, newest first, encodes it as Base64
        /// of its UTF-8 bytes between start and end marker lines, and sends it as feedback through
        /// the middleware session while a loading dialog shows. Errors are logged, not thrown.
        /// </summary>
        public static async Task SendDebugInfo()
        {
            try
            {
                using (UserDialogs.Instance.Loading())
                {
                    LogManager.ShowDebug("Sending Debug Info", true);
                    var logItems = LocalCache.GetLogItems().OrderByDescending(d => d.Created);

                    var log = new StringBuilder();
                    log.Append("Id\tDeviceId\tTimestamp\tMessage\tExtra Data");
                    log.AppendLine();

                    foreach (DebugLog_ORM item in logItems)
                    {
                        var extraData = new StringBuilder();
                        // Extra data is stored as a JSON object of string pairs. Empty values are
                        // skipped and newlines inside values become " ; " so each log item stays
                        // on one row; for example, {"a":"x","b":""} yields "a=x, ".
                        if (!string.IsNullOrEmpty(item.Data))
                        {
                            foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, string>>(item.Data))
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(pair.Value))
                                    {
                                        extraData.AppendFormat("{0}={1}, ", pair.Key, pair.Value.Replace(Environment.NewLine, " ; "));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogManager.LogException(ex, "SendDebugInfo");
                                }
                            }
                        }

                        log.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}", item.LogID, item.ClientKey, item.Created, item.DebugMessage.Replace(Environment.NewLine, " ; "), extraData.ToString());
                        log.AppendLine();
                    }

                    // Base64 text has no tabs or line breaks, so the whole table travels as one
                    // line between the marker lines.
                    var encodedLog = Convert.ToBase64String(Encoding.UTF8.GetBytes(log.ToString()));

                    var message = new StringBuilder();
                    message.AppendLine("*********** Start Debug Info Here *************");
                    message.AppendLine(encodedLog);
                    message.AppendLine("*********** End Debug Info Here *************");

                    var email = "unknown";

                    // Reads the current user's profile, membership and membership number; if any
                    // of them is null, the exception is caught below and nothing is sent.
                    await SELLATIAMobileClient.Session.SendFeedback(Convert.ToString(LocalCache.CurrentUser.Profile.FirstName),
                                                                LocalCache.CurrentUser.Membership.CompanyName,
                                                                message.ToString(),
                                                                email,
                                                                LocalCache.PhoneModel,
                                                                App.XDevice.FirmwareVersion,
                                                                LocalCache.CurrentAppVersion,
                                                                1,
                                                                LocalCache.CurrentUser.MembershipNumber,
                                                                LocalCache.CurrentUser != null ? LocalCache.CurrentUser.Locale : "en");
                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "SendDebugInfo");
            }
        }

        /// <summary>
        /// Asks the middleware for terms-and-conditions content newer than the stored published
        /// date. It returns true only when a later date comes back, after clearing HasAcceptedTerms
        /// and storing that date. When offline it shows an alert and returns false, as it does on
        /// any exception.
        /// </summary>
        public static async Task<bool> IsTermsAndConditionsUpdated()
        {
            try
            {
                if (!NetworkService.IsConnected())
                {
                    await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return false;
                }

                // The stored published date is sent as text through Convert.ToString, so it uses
                // the current culture's date format.
                var contentTypes = new List<ContentType>
                {
                    new ContentType
                    {
                        Type = "TermsAndConditions",
                        UpdateDate = Convert.ToString(Settings.TermsPublishedDateTime)
                    }
                };

                var updatedContent = await SELLATIAMobileClient.Session.GetUpdatedContent(Language.GetCurrentCulture().TwoLetterISOLanguageName, contentTypes);

                if (updatedContent != null && updatedContent.Count > 0)
                {
                    // Only the first returned item is read.
                    var publishedDate = Convert.ToDateTime(updatedContent[0].timeStamp);
                    if (publishedDate > Settings.TermsPublishedDateTime)
                    {
                        Settings.HasAcceptedTerms = false;
                        // The ticks are kept and the kind is set to UTC without conversion, so a
                        // parsed 10:00 of unspecified kind is stored as 10:00 UTC.
                        Settings.TermsPublishedDateTime = new DateTime(publishedDate.Ticks, DateTimeKind.Utc);
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "Exception while Checking Terms & Condition is updated");
                return false;
            }
        }

        /// <summary>
        /// Culture helpers: reading and setting the platform locale, and switching the interface or
        /// content language with analytics tracking and a MessagingCenter notice.
        /// </summary>
        public class Language
        {
            public static CultureInfo GetCurrentCulture()
            {
                // On iOS and Android the culture comes from the platform ILocalize service; any
                // other platform gets en-US.
                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                {
                    return DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                }

                return new CultureInfo("en-US");
            }

            public static void SetCulture(CultureInfo culture)
            {
                DependencyService.Get<ILocalize>().SetLocale(culture);
                LogManager.ShowDebug("Setting Culture to: {0}", culture.TwoLetterISOLanguageName);
            }

            /// <summary>
            /// Returns false for an unsupported code, a failed online content sync or an exception.
            /// When offline it still applies a culture and returns true, but
            /// CurrentInterfaceLanguage stays unchanged and content is marked for a later sync, so
            /// SetCulture uses the previously stored language.
            /// </summary>
            public static async Task<bool> ChangeInterfaceLanguage(string languageCode)
            {
                try
                {
                    LogManager.ShowDebug("LANGUAGE - Changing interface language to {0}", languageCode);

                    if (!SupportedInterfaceLanguage(languageCode))
                    {
                        return false;
                    }

                    if (NetworkService.IsConnected())
                    {
                        // A failed sync marks content as needing sync and returns before any
                        // culture, locale or analytics change.
                        if (!(await LocalCache.SynchronizeContent(languageCode, true)))
                        {
                            LogManager.ShowDebug("LANGUAGE - Error getting language content for {0}", languageCode);
                            LocalCache.Settings.SyncContentNeeded = true;
                            return false;
                        }

                        LocalCache.Settings.CurrentInterfaceLanguage = languageCode;
                        LocalCache.Settings.SyncContentNeeded = false;
                    }
                    else
                    {
                        LocalCache.Settings.SyncContentNeeded = true;
                    }

                    if (LocalCache.CurrentUser != null)
                    {
                        LocalCache.CurrentUser.Locale = languageCode;
                    }
                    SetCulture(new CultureInfo(LocalCache.Settings.CurrentInterfaceLanguage));
                    LogManager.ShowDebug("LANGUAGE - Culture Language changed to {0}", GetCurrentCulture().TwoLetterISOLanguageName);
                    AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background,
                                       "Change Interface Language",
                                       LocalCache.Settings.CurrentInterfaceLanguage);
                    await AnalyticsService.SetCustomDimensions();
                    // Listeners for "InterfaceLanguageChanged" are told only after the culture and
                    // the analytics dimensions are updated.
                    MessagingCenter.Send(new GenericTaskMessage(), "InterfaceLanguageChanged");
                }
                catch (Exception e)
                {
                    LogManager.LogException(e);
                    LogManager.ShowDebug("LANGUAGE - Error changing interface language {0}", e);
                    return false;
                }

                return true;
            }

            public static bool SupportedInterfaceLanguage(string locale)
            {
                // Case-insensitive match against the interface language list read with "en"; a
                // null locale throws on ToLower.
                var lang = LocalCache.GetInterfaceLanguages("en").Where(l => l.locale.ToLower() == locale.ToLower()).FirstOrDefault();
                return (lang != null);
            }

            /// <summary>
            /// Stores the content language without checking or syncing it, then tracks the change
            /// and posts "ContentLanguageChanged"; there is no exception handling, so failures
            /// reach the caller.
            /// </summary>
            public static async Task ChangeContentLanguage(string languageCode)
            {
                LocalCache.Settings.CurrentContentLanguage = languageCode;
                AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background,
                                             "Change Content Language",
                                             LocalCache.Settings.CurrentContentLanguage);

                await AnalyticsService.SetCustomDimensions();
                MessagingCenter.Send(new GenericTaskMessage(), "ContentLanguageChanged");
            }
        }

        /// <summary>
        /// The connectivity checks read the network service of App.XDevice.
        /// </summary>
        public class NetworkService
        {
            public void StartNetworkTracking()
            {
            }

            public void Init()
            {
                LogManager.ShowDebug("NetworkService: Initialize Service");
            }
            /// <summary>
            /// Any status other than NotReachable counts as connected.
            /// </summary>
            public static bool IsConnected()
            {
                return App.XDevice.Network.InternetConnectionStatus() != XLabs.Platform.Services.NetworkStatus.NotReachable;
            }

            public static bool IsGoogleConnected()
            {
                // The timeout is 5000 milliseconds. The call blocks on Result.
                return App.XDevice.Network.IsReachable("www.google.com", TimeSpan.FromMilliseconds(5000)).Result;
            }

            public static bool IsWifi()
            {
                return App.XDevice.Network.InternetConnectionStatus() == XLabs.Platform.Services.NetworkStatus.ReachableViaWiFiNetwork;
            }

            /// <summary>
            /// Anything connected but not on Wi-Fi counts as cellular.
            /// </summary>
            public static bool IsCellular()
            {
                return IsConnected() && !IsWifi();
            }

        }
    }
}
