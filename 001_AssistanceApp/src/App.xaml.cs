/*
 * Application class that runs startup, sleep and resume, and moves the user between the login,
 * account, profile, terms, PIN and tabbed home pages. OnStart shows a loading page whose skip
 * event leads either to a welcome page or straight to InitializeApp. InitializeApp prepares
 * services, device ID, location and language, runs upgrade or sync work for existing installs,
 * then picks the first main page from the login state. Static fields such as tabbedHome,
 * previousTab, AppMasterDetail and changeTabFrom hold the shared navigation state that the tab
 * handlers, the chat entry flow and the push handling all read. MessagingCenter subscriptions
 * route app-wide messages to MessagingHandlers, and pending push data in PushInfoDict is consumed
 * the next time terms are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AssistanceApp.ENums;
using AssistanceApp.Enums;
using AssistanceApp.Helpers;
using AssistanceApp.Services;
using AssistanceApp.Services.Analytics;
using AssistanceApp.Services.Push;
using Badge.Plugin;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Chat.Model;
using SELLATIA.MobileSDK.LocalCache;
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Model.PushNotifications;
using Newtonsoft.Json;
using Plugin.GoogleAnalytics;
using Plugin.PushNotification;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using XLabs.Ioc;
using Android = Xamarin.Forms.PlatformConfiguration.Android;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace AssistanceApp
{
    public partial class App : Application
    {
		#region Variables
		/// <summary>
		/// Set to true by CheckAndSetLanguage when the OS language changed to one the interface
		/// does not support and English was used instead. This class only ever sets it to true.
		/// </summary>
		public static Boolean localeNotSupported = false;
        /// <summary>
        /// Read by ShowHomePage: when true, the main home page is built and the opened notification
        /// is passed to pushService instead of running the usual account and profile routing. It is
        /// not set anywhere in this class.
        /// </summary>
        public static Boolean processingPushNotification = false;
        /// <summary>
        /// The last tab selected that was neither the call-centre tab nor the chat tab. Tapping the
        /// call tab switches back to it, SetCurrentPageToChat usually falls back to it, and
        /// CallButtonClicked and GetCurrentNavigationPageTitle(true) read it for analytics.
        /// ShowMainHomePage sets it, so those readers need the home page to have been built first.
        /// </summary>
        public static NavigationPage previousTab = null;
        /// <summary>
        /// Cleared on sleep, set on resume only when the chat tab is showing, and cleared again
        /// when the chat tab is entered through SetCurrentPageToChat.
        /// </summary>
        public static bool isResume;
        public static Boolean isReturnFromAlertDetail = false;
        /// <summary>
        /// Created by ShowMainHomePage. ChatTabIsVisible, IsOnChatTab, CurrentTabPage,
        /// RefreshTabTitles and SetDataRefresh check it for null, while PopCurrentPage,
        /// ShowProfilePage, ChangeTab's tab switch and GetCurrentNavigationPageTitle use it
        /// directly and so expect the home page to exist.
        /// </summary>
        public static CustomTabbedPage tabbedHome;
        /// <summary>
        /// Replaced on every ShowMainHomePage call. ChangeTab compares MainPage against this
        /// instance to decide whether the home page must be rebuilt before switching tabs.
        /// </summary>
        public static AppMasterDetailPage AppMasterDetail;
        public static bool isBasePage;
        public static bool shouldCheckForLanguageChange = false;
        /// <summary>
        /// Navigation page for the My Location tab, which ShowMainHomePage always adds as the first
        /// tab.
        /// </summary>
        public static NavigationPage country;

        /// <summary>
        /// Single instance shared by ShowHomePage, which hands opened notifications to it, and
        /// ShowPromptedChat, which uses it to show the in-app prompt.
        /// </summary>
        static PushNotificationService pushService = new PushNotificationService();
        /// <summary>
        /// Set when InitializeApp runs an upgrade. It is consumed (set back to false) by the
        /// membership-ID branch of InitializeApp, by ProfileIssueFlow, and after a failed upgrade,
        /// so upgrade-only steps run at most once per launch.
        /// </summary>
        static bool IsNeedUpdate = false;
        /// <summary>
        /// Guard so that at most one force-upgrade popup is pushed at a time; the popup's
        /// Disappearing handler clears it.
        /// </summary>
        static bool showingForceUpgrade = false;

        /// <summary>
        /// Set by ChangeTab before it switches tabs. SetCurrentPageToChat reads it to skip falling
        /// back to previousTab and to skip the PIN and profile prompts when the change came from
        /// the security question, PIN verification, notification or popup-close flows.
        /// </summary>
        public static ChangeTabSource changeTabFrom { get; set; }

        /// <summary>
        /// Pending push data with the keys "Type" and "PushAlertId". While it is non-null,
        /// ShowTermsIfNeeded routes to ProcessPushnotification, which clears it.
        /// </summary>
        public static Dictionary<string, string> PushInfoDict;
        /// <summary>
        /// Chooses which flow RetryRegistrationFlow runs again after the first failure.
        /// </summary>
        enum RegistrationFlowErrorEnum { RegistrationFlowError, ProfileU1Error };

        public static string AppLaunchState { get; set; }
        /// <summary>
        /// When true, InitializeApp installs an empty ContentPage and skips all other setup, and
        /// RunTimedSync does nothing.
        /// </summary>
        public static bool PUSH_SILENT_MODE { get; set; }
        /// <summary>
        /// Set by OnStart and OnResume and cleared by OnSleep and CloseSessionComplete. OnResume
        /// does its resume work only when this is false, so returning from the background triggers
        /// it once.
        /// </summary>
        public static bool InForeground { get; set; }

        public static bool iOSOutOfMemoryNotification { get; set; }
        public static bool ProcessBackgroundPushNotification { get; set; }

        public static bool ProcessAndroidBackgroundPushNotification { get; set; }

        private static bool IsTrackAppCredentialChangeRunning { get; set; }

        public static int StatusBarHeight { get; set; }
        #endregion

        /// <summary>
        /// Only logs the launch state; pages and services are set up later, from OnStart and
        /// InitializeApp.
        /// </summary>
        public App()
        {
            LogManager.ShowDebug("APP.Xaml Constructor: State: {0}", AppLaunchState);
        }

		/// <summary>
		/// Runs once the loading page raises its skip event, either directly or after the welcome
		/// page. Steps run in this order: services, location permission and push registration; when
		/// online, membership number, device ID, location, fresh-install bookkeeping and language;
		/// message handlers; upgrade or sync-on-load for existing installs; then the first main
		/// page (login, create account for membership-ID logins, or ProfileIssueFlow); and last the
		/// force-upgrade check, so its popup appears over the chosen page.
		/// </summary>
		private async Task InitializeApp()
        {
            LogManager.ShowDebug("INITIALIZE: Silent Mode: {0}", PUSH_SILENT_MODE.ToString());
            // Silent mode gives the app a blank page and stops here, so no network calls,
            // permissions or navigation take place.
            if (PUSH_SILENT_MODE)
            {
                Current.MainPage = new ContentPage();
                return;
            }
            // IsShowLogin is true when the onboarding path has already put up the login page; a
            // loading indicator then covers setup and is hidden once the main page has been
            // chosen.
            if(IsShowLogin)
            {
                UserDialogs.Instance.ShowLoading(null, null);
            }

            await Service.Init();

            await Service.LocationService.RequestLocationPermission();
            await CrossPushNotification.Current.RegisterForPushNotifications();

            LogManager.ShowDebug("STATE: InitializeApp", false);
            LogManager.ShowDebug("INITIALIZE: Device UDID: {0} ", DependencyService.Get<IDevice>().DeviceId);
            LogManager.ShowDebug("INITIALIZE: Pre 5.2 Device ID: {0} ", Service.LocalCache.Settings.Upgrade_OldDeviceId);
            LogManager.ShowDebug("INITIALIZE: SDK Device ID: {0} ", Service.LocalCache.Settings.DeviceId);
            LogManager.ShowDebug("INITIALIZE: Code Verifier: {0}", string.IsNullOrEmpty(Service.LocalCache.CodeVerifier) ? "not set" : "set");
            LogManager.ShowDebug("INITIALIZE: App Version: {0}", Service.LocalCache.CurrentAppVersion);
            LogManager.ShowDebug("INITIALIZE: Force Upgrade if current is = to Version: {0}", Service.LocalCache.Settings.ForcedUpgradeVersion);
            LogManager.ShowDebug("INITIALIZE: Current Country: {0}", string.IsNullOrEmpty(Service.LocalCache.CurrentLocation.PhysicalCountryCode) ? "null" : Service.LocalCache.CurrentLocation.PhysicalCountryCode);

            // Online-only setup. Any exception thrown here is logged and setup carries on with the
            // steps that follow the if/else.
            if (Service.NetworkService.IsConnected())
            {
                try
                {
                    await CheckAndSetMembershipNumber();

                    // Passing true forces the device ID to be refreshed on every online launch,
                    // not only when none is stored.
                    await CheckAndSetDeviceId(true);
                    LogManager.ShowDebug("INITIALIZE: Device ID Set", false);

                    await Service.LocationService.StartBackgroundTracking();
                    await Service.LocationService.GetCurrentCountry();

                    // A new install records its version so that NeedsUpgrade will not report an
                    // upgrade later, and adds the alert columns that the upgrade path also adds.
                    if (Service.LocalCache.Settings.NewInstall)
                    {
                        ProcessFreshInstall();
                        Service.LocalCache.AddColumnAlerts();
                    }

                    LogManager.ShowDebug("INITIALIZE: Setting Language", false);
                    await CheckAndSetLanguage();

                }
                catch (Exception e)
                {
                    LogManager.LogException(
                        e, $"INITIALIZE: - Error on Loading Page setting Location {e.ToString() }", null);
                }
            }
            else
            {
                // Offline launches still start background location tracking, but skip the
                // membership, device ID, country and language steps.
                await Service.LocationService.StartBackgroundTracking();
            }

            WireUpTaskHandlers();

            //Empty set countryCode, and not using selected check
            if (Service.LocalCache.CurrentLocation != null && !string.IsNullOrEmpty(Service.LocalCache.CurrentLocation.PhysicalCountryCode))
            {
                // The physical country found by the location service becomes the selected
                // location; the code is mapped to a country object first.
                Service.LocalCache.SetUserSelectedLocation(Service.LocalCache.GetCountry(Service.LocalCache.CurrentLocation.PhysicalCountryCode), false);
            }
            if (!Service.LocalCache.Settings.NewInstall)
            {
                try
                {
                    // NeedsUpgrade saves the current version as installed when it returns true, so
                    // this block runs once per version change; a second call in the same launch
                    // returns false.
                    if (NeedsUpgrade())
                    {
                        IsNeedUpdate = true;
                        LogManager.ShowDebug("INITIALIZE: Running UPGRADE", false);

                        LogManager.ShowDebug("INITIALIZE: Removing unused pre 5.2 properties", false);
                        Service.LocalCache.Settings.RemovedUnusedDeviceId();

                        // Membership-ID logins keep their individual ID across the upgrade.
                        if (Service.LocalCache.UserLoggedIn && Service.LocalCache.UserLoggedInUsingMembershipId)
                        {
                          Service.LocalCache.Settings.SaveIndividualIdForMembership();
                        }

                        Service.LocalCache.AddColumnAlerts();

                        LogManager.ShowDebug("INITIALIZE: UPGRADE Current Country set to: {0}", Service.LocalCache.CurrentLocation.Country.CountryCode);
                        LogManager.ShowDebug("INITIALIZE: UPGRADE Physical Country set to: {0}", Service.LocalCache.CurrentLocation.PhysicalCountryCode);

                        // A forced sync posts the sync message even when no full sync is due;
                        // RunTimedSync still returns early when offline.
                        RunTimedSync(force: true);


                        LogManager.ShowDebug("INITIALIZE: Getting Notification Settings", false);
                        // Server notification settings override the local location-based alerts
                        // flag, and the location service is updated to match. A null response
                        // leaves both as they are.
                        NotificationSettings notificationSettings = await Service.SELLATIAMobileClient.Session.GetNotificationSettings();
                        if (notificationSettings != null)
                        {
                            Service.LocalCache.Settings.LocationBasedAlerts = notificationSettings.PushNotificationsOptIn;
                            await Service.LocationService.SetLBAEnabledAsync(notificationSettings.PushNotificationsOptIn);
                        }

                        //After upgrade need to make sure upgrade can get IndividualID for registered user. Just skip if user not logged in. 
                        if (Service.LocalCache.UserLoggedIn && string.IsNullOrEmpty(Service.LocalCache.Settings.IndividualID))
                        {
                            LogManager.ShowDebug("INITIALIZE: Calling ShowUpgradeFailed", false);
                            // A logged-in user without an individual ID cannot continue after the
                            // upgrade: the failure alert is shown, the user is logged out to the
                            // login page, and the upgrade flag is cleared.
                            await ShowUpgradeFailed();
                            IsNeedUpdate = false;
                        }
                    }

                    else if (Service.LocalCache.Settings.SyncOnLoad)
                    {
                        LogManager.ShowDebug("INITIALIZE: Running SYNC ON LOAD", false);
                        RunTimedSync(force: true);
                    }
                    
                }
                catch (Exception e)
                {
                    LogManager.LogException(
                        e, $"INITIALIZE: - Error on not new install { e.ToString() }", null);
                }
            }
            
            // Both the cached user and the client's authentication must be present; if either is
            // missing the login page is shown.
            if (!Service.LocalCache.UserLoggedIn || !Service.SELLATIAMobileClient.Authenticated)
            {
                LogManager.ShowDebug("INITIALIZE: USER NOT LOGGED IN. Current User Null: {0}", Service.LocalCache.UserLoggedIn.ToString());
                LogManager.ShowDebug("INITIALIZE: USER NOT LOGGED IN. Auth Tokens  Null: {0}", Service.SELLATIAMobileClient.Authenticated.ToString());
                LogManager.ShowDebug("INITIALIZE: USER NOT LOGGED IN. Showing Login", false);

                ShowLoginPage();
            }
            else if (Service.LocalCache.UserLoggedInUsingMembershipId)
            {
                // After an upgrade, membership-ID users have their accepted-terms flag reset, so
                // they are asked to accept the terms again.
                if (IsNeedUpdate)
                {
                    IsNeedUpdate = false;
                    Service.Settings.HasAcceptedTerms = false;
                }

                // Membership-ID logins are sent to the create-account screen instead of the home
                // page.
                NavigationPage objNavPage = new NavigationPage(new Page_CreateAnAccountScreen
                                   (CreateAccountSource.CreateAccount))
                {
                    BarTextColor = Palette._001,
                    BarBackgroundColor = Palette._004
                };
                Current.MainPage = objNavPage;

            }
            else
            {
               // Email logins go through the profile checks, which end on the home page, an
               // account or organisation page, or an error page.
               await ProfileIssueFlow();
            }

            if (IsShowLogin)
            {
                UserDialogs.Instance.HideLoading();
            }

            await CheckForForceAppUpgrade();
        }

        /// <summary>
        /// Subscribes this App instance to named messages. Most handlers pass straight to
        /// MessagingHandlers; the overlay handlers cast the message parameter to bool, so senders
        /// of "OpenOverlay1" and "OpenOverlay2" must pass a bool.
        /// </summary>
        private void WireUpTaskHandlers()
        {
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "OpenTermsConditions", message =>
            {
                MessagingHandlers.ShowTermsAndConditions();
            });
            // Sent when the terms modal closes (see ShowTermsIfNeeded); ShowOverlays then checks
            // the terms again before showing any overlay.
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "OpenOverlays", async (message) => {
                await ShowOverlays();
            });

            MessagingCenter.Subscribe<GenericTaskMessage>(this, "SyncAlertsForAlertDetail", async (message) => {
                await MessagingHandlers.SyncCountryAlerts();
            });

            // Unlike "SyncAlertsForAlertDetail", this message synchronizes country alerts directly
            // through the local cache.
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "Syncing Alerts Needed", async (message) => {
                await Service.LocalCache.SynchronizeCountryAlerts();
            });
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "PromptTurnOnFindMe", (message) =>
            {
                MessagingHandlers.PromptToTurnOnFindMe();
            });
            // The data dictionary carries "sourceId" and "alertId", as built by
            // ProcessPushnotification.
            MessagingCenter.Subscribe<CheckInTaskMessage>(this, "CheckInPage", async (msg) =>
            {
                await MessagingHandlers.ShowCheckInPage(msg.Data);
            });

            MessagingCenter.Subscribe<AlertNotificationClickTask>(this, "AlertDetailsPage", (msg) =>
            {
                MessagingHandlers.ShowAlertDetailPage(msg.AlertId);
            });

            MessagingCenter.Subscribe<GenericTaskMessage>(this, "NotificationSettingsPage", message =>
            {
                MessagingHandlers.ShowNotificationSettingsPage();
            });
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "OpenProfile", message =>
            {
                MessagingHandlers.ShowProfilePage(ProfileSource.Overlay);
            });
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "OpenOverlay1", async (msg) => {

                // ShowOverlayFindMe sends this message with true as the parameter.
                await MessagingHandlers.ShowFindMeOverlay(((bool)msg.Parameter));
            });
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "OpenOverlay2", async (msg) => {
                await MessagingHandlers.ShowAwarenessOverlay(((bool)msg.Parameter));
            });

            MessagingCenter.Subscribe<GenericTaskMessage>(this, "NoNetwork", (obj) =>
            {
                MessagingHandlers.ShowAlert_NoNetwork();
            });
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "NoLocationServices", (obj) =>
            {
                MessagingHandlers.ShowAlert_NoLocationServices();
            });
        }
        /// <summary>
        /// Chooses the interface language and switches to it only when it differs from the current
        /// one. Example: stored OS language "en", device now "fr" and supported, so "fr" is
        /// selected, stored and applied. If the device were on an unsupported "xx", "en" is used
        /// and localeNotSupported is set. If the OS language is unchanged and the interface is
        /// "de", "de" is kept. Exceptions are logged and not rethrown.
        /// </summary>
        public static async Task CheckAndSetLanguage()
        {
            try
            {
                bool usedDefaultLanguage = false;
                string selectedLanguage = "en"; // default language.
                string currentCulture = Service.Language.GetCurrentCulture().TwoLetterISOLanguageName;
                // The stored OS language is what the device reported on the previous run, so a
                // difference means the user changed the OS language since then.
                if (!currentCulture.Equals(Service.LocalCache.Settings.OSLanguage))
                {
                    // The OS Language has been changed since we last launched the app.
                    if (Service.Language.SupportedInterfaceLanguage(currentCulture))
                    {
                        // And we support the culture so switch to it
                        selectedLanguage = currentCulture;
                    }
                    else
                    {
                        // if the language is not supported we will use the default and show message
                        usedDefaultLanguage = true;
                    }
                    // Keep updated for next time
                    Service.LocalCache.Settings.OSLanguage = currentCulture;
                }
                else if (!string.IsNullOrEmpty(Service.LocalCache.Settings.CurrentInterfaceLanguage))
                {
                    // The OS Language is the same as what we know about and the current interface language is set to something.
                    selectedLanguage = Service.LocalCache.Settings.CurrentInterfaceLanguage;
                }

                // Switching happens only on a real difference, which avoids a needless language
                // change on launches where nothing moved.
                if (!Service.LocalCache.Settings.CurrentInterfaceLanguage.Equals(selectedLanguage))
                {
                    // Change the language
                    await Service.Language.ChangeInterfaceLanguage(selectedLanguage);
                }

                if (usedDefaultLanguage)
                {
                    localeNotSupported = true;
                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e, e.Message, null);
            }
        }

        /// <summary>
        /// Three cases: an ID is already stored and no refresh is forced, so nothing happens; no ID
        /// is stored and the device is offline, so an alert is shown; otherwise the ID is set when
        /// online. A stored ID with a forced refresh while offline does nothing and shows no alert.
        /// </summary>
        public static async Task CheckAndSetDeviceId(bool forceUpdate = false)
        {
            LogManager.ShowDebug("CHECKANDSETDEVICEID - Setting or Updating Device ID", false);
            LogManager.ShowDebug("CHECKANDSETDEVICEID - Force update set to {0}", forceUpdate.ToString());

            if (Service.LocalCache.DeviceIdSet && !forceUpdate)
            {
                LogManager.ShowDebug("CHECKANDSETDEVICEID - Device ID already set and Force set to false.", forceUpdate);
                return;
            }
            else if (!Service.LocalCache.DeviceIdSet && !Service.NetworkService.IsConnected())
            {
                LogManager.ShowDebug("CHECKANDSETDEVICEID - New Install and app needs Device ID but have no connection. Can't set Device Id", false);
                await Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                return;
            }
            if (Service.NetworkService.IsConnected())
            {
                await Service.LocalCache.SetDeviceId(forceUpdate);
            }
        }
        /// <summary>
        /// Looks up the cached user's login by user name and takes the first profile returned. When
        /// a profile is found, its membership number is copied only if non-empty, while the
        /// organisation confirmation status is always copied, even when null. Failures are logged
        /// and the cached user is left as it was.
        /// </summary>
        private static async Task CheckAndSetMembershipNumber()
        {
            try
            {
                if (Service.LocalCache.CurrentUser != null && !string.IsNullOrEmpty(Service.LocalCache.CurrentUser.UserName))
                {
                    SelectLoginByUsernameResponse objResponse = await Service.SELLATIAMobileClient.Session.SelectLoginByUsername(Service.LocalCache.CurrentUser.UserName);
                    var lookup = objResponse?.Profiles?.FirstOrDefault();
                    if (lookup != null)
                    {
                        if (!string.IsNullOrEmpty(lookup.MembershipNumber))
                            Service.LocalCache.CurrentUser.MembershipNumber = lookup.MembershipNumber;

                        //Set the confirmation status whether member sure with company info or not
                        Service.LocalCache.CurrentUser.OrgConfirmationStatus = lookup.OrgConfirmationStatus;                        
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogException(
                       e, "SelectLoginByUsername Exception", null);
            }
        }
        /// <summary>
        /// Marks the app as in the foreground, clears IsShowLogin and shows the loading page. On
        /// the first launch its skip event opens the welcome page; otherwise it calls InitializeApp
        /// directly.
        /// </summary>
        protected override void OnStart()
        {
            LogManager.ShowDebug("STATE: OnStart", true);

            InForeground = true;
            IsShowLogin = false;
            Page_Loading objLoading = new Page_Loading();
            objLoading.SkipPageLoading += async (sender, e) =>
           {
               if (Service.LocalCache.Settings.FirstTimeAppLaunch)
               {
                   Page_PreLoginWelcome objPageWelcome = new Page_PreLoginWelcome();
                   // After onboarding, a logged-out user sees the login page at once; a logged-in
                   // one gets a new loading page. Either way InitializeApp then runs.
                   objPageWelcome.SkipOnBoarding += async (s, x) =>
                   {
                       if (!Service.LocalCache.UserLoggedIn)
                       {
                           ShowLoginPage();
                           // Set after ShowLoginPage, because that method acts only while the flag
                           // is false; the flag later stops InitializeApp from replacing this
                           // login page and makes it show the loading indicator.
                           IsShowLogin = true;
                       }
                       else
                           App.Current.MainPage = new Page_Loading();

                       await InitializeApp();
                   };
                   Current.MainPage = new NavigationPage(objPageWelcome);
               }
               else
               {
                   await InitializeApp();
               }
           };
            Current.MainPage = objLoading;
        }

        /// <summary>
        /// Notifies the plugin, marks the app as backgrounded so the next OnResume does its resume
        /// work, and on iOS starts the chat inactivity timer when the chat tab is showing.
        /// Properties are saved without waiting for the save to finish.
        /// </summary>
        protected override void OnSleep()
        {
            LogManager.ShowDebug("STATE: OnSleep", true);
            Plugin.Vismo.VismoPlugin.Current.OnSleep();
            InForeground = false;
            isResume = false;
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (IsOnChatTab)
                    Page_ChatBase.ChatInactivityStart();
            }
            base.SavePropertiesAsync();
        }
        /// <summary>
        /// The badge is cleared on every resume. Resume work is skipped when the app is already in
        /// the foreground or no device ID is stored (0). Otherwise the background tasks are
        /// started, the chat inactivity check runs on the chat tab, and "AppResume" is broadcast.
        /// </summary>
        protected override void OnResume()
        {
            LogManager.ShowDebug("APP.CS STATE: OnResume", true);
            Plugin.Vismo.VismoPlugin.Current.OnResume();
            CrossBadge.Current.ClearBadge();
            if (InForeground || Service.Settings.DeviceId == 0)
            {
                LogManager.ShowDebug("STATE: OnResume - Device ID: {0} or already in Foreground {1} so exiting", Service.Settings.DeviceId, InForeground.ToString());
                return;
            }
            // If we are going from background to foreground we want to upgrade the
            // device ID
            TaskErrorHandler.FireAndForgetSafeAsync(HandleResumeAsync());
            InForeground = true;
            if (IsOnChatTab)
            {
                isResume = true;
                
                Page_ChatBase.ChatInactivityProcess();
            }
            
            MessagingCenter.Send(new GenericTaskMessage(), "AppResume");
        }

        /// <summary>
        /// Runs the steps one after another: forced device ID refresh, force-upgrade check,
        /// language check, then location refresh. An exception ends the sequence at the step that
        /// threw.
        /// </summary>
        async Task HandleResumeAsync()
        {
            await Service.LocalCache.SetDeviceId(forceUpdate: true);
            await CheckForForceAppUpgrade();
            await CheckAndSetLanguage();
            await Service.LocationService.RefreshLocation();
        }
        /// <summary>
        /// Marks the app as backgrounded, so the next OnResume performs its resume work, and saves
        /// the properties.
        /// </summary>
        public void CloseSessionComplete()
        {
            InForeground = false;
            base.SavePropertiesAsync();
        }




        #region Methods
        /// <summary>
        /// Storing the current version as the installed version makes NeedsUpgrade return false for
        /// this version.
        /// </summary>
        public static void ProcessFreshInstall()
        {
            LogManager.ShowDebug("INSTALL - App is being Installed First time. Ver {0}", Service.LocalCache.CurrentAppVersion);
            Service.LocalCache.Settings.InstalledVersion = Service.LocalCache.CurrentAppVersion;
            Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background,
                                                            "New Install",
                                                            Service.LocalCache.CurrentAppVersion);
        }

        /// <summary>
        /// Compares the cached profile's security question type with the server's. On any
        /// difference the saved security answer is cleared. If only the server has a question, its
        /// text, type and date are copied in; if only the cache has one, they are cleared, the date
        /// is set to DateTime.MinValue and the saved PIN is removed. When both have different
        /// types, only the answer is cleared. Offline or failed calls show an alert instead.
        /// </summary>
        public static async Task CheckIfSecurityQuestionChanged()
        {
            if (!Service.NetworkService.IsConnected())
            {
                await Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                return;
            }

            try
            {
                CredentialDetails objDetails = await Service.SELLATIAMobileClient.Session.GetUserCredentialsDetails();
                User objUser = Service.LocalCache.CurrentUser;

                // A null cached type is turned into an empty string, so a missing type compares as
                // "".
                string strLocalMembershipSecurityQuestionType = !string.IsNullOrEmpty(objUser.Profile.SecurityQuestionType) ? objUser.Profile.SecurityQuestionType : string.Empty;
                string strSDKSecurityQuestionType = Convert.ToString(objDetails.SecurityQuestionType);

                if (strLocalMembershipSecurityQuestionType != strSDKSecurityQuestionType)
                {
                    LogManager.ShowDebug("TrackAppCredentialChange: Change in SecurityQuestionType..", false);

                    Service.LocalCache.Settings.SecurityAnswer = string.Empty;

                    if (string.IsNullOrEmpty(strLocalMembershipSecurityQuestionType) && !string.IsNullOrEmpty(objDetails.SecurityQuestionType))
                    {
                        // SDK has Security Question and Answer but CurrentUser Not: set new Q and A
                        objUser.Profile.SecurityQuestionText = objDetails.SecurityQuestionText;
                        objUser.Profile.SecurityQuestionType = objDetails.SecurityQuestionType;
                        objUser.Profile.SecurityQuestionUpdatedDate = objDetails.SecurityQuestionUpdatedDate;
                    }
                    else if (!string.IsNullOrEmpty(strLocalMembershipSecurityQuestionType) && string.IsNullOrEmpty(objDetails.SecurityQuestionType))
                    {
                        // CurrentUser membership.security information is not empty but SDK Security is: Clear
                        objUser.Profile.SecurityQuestionText = string.Empty;
                        objUser.Profile.SecurityQuestionType = string.Empty;
                        objUser.Profile.SecurityQuestionUpdatedDate = DateTime.MinValue;
                        Service.LocalCache.Settings.SavedPIN = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug("CheckIfSecurityQuestionChanged -- Exception: " + ex.Message, false);
                await Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
            }
        }

        /// <summary>
        /// Has side effects: when the versions differ on an existing install, it tracks the change,
        /// saves the current version as installed and returns true. Example: installed "1.0",
        /// current "1.1" records "1.0 to 1.1" and returns true; a second call then sees equal
        /// versions and returns false.
        /// </summary>
        public static bool NeedsUpgrade()
        {
            if (Service.LocalCache.CurrentAppVersion != Service.LocalCache.Settings.InstalledVersion && !Service.LocalCache.Settings.NewInstall)
            {
                LogManager.ShowDebug("NEEDSUPGRADE - App needs to be upgraded from {0} to {1}", Service.LocalCache.Settings.InstalledVersion, Service.LocalCache.CurrentAppVersion);
                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background,
                                                                "App Upgrade",
                                                                $"{Service.LocalCache.Settings.InstalledVersion} to {Service.LocalCache.CurrentAppVersion}");
                Service.LocalCache.Settings.InstalledVersion = Service.LocalCache.CurrentAppVersion;
                return true;
            }
            LogManager.ShowDebug("NEEDSUPGRADE - Not an Upgrade - Skipping Upgrade", false);
            return false;
        }

        /// <summary>
        /// Does nothing in silent mode or offline. Otherwise, when a full sync is due or force is
        /// true, analytics is initialised and "StartSyncData" is sent; the sync itself runs in
        /// whatever handles that message. The next sync date is only logged.
        /// </summary>
        public static void RunTimedSync(bool force = false)
        {
            if (PUSH_SILENT_MODE)
            {
                LogManager.ShowDebug("DATASYNC - RunTimed sync cancelled because SILENTMODE", false);
                return;
            }
            if (!Service.NetworkService.IsConnected())
            {
                LogManager.ShowDebug("DATASYNC - RunTimed sync cancelled because no Network", false);
                return;
            }
            LogManager.ShowDebug("DATASYNC - Checking if Sync Needed - Next Sync Needed on {0}",
                                                        Service.LocalCache.Settings.NextFullSyncDate.ToLocalTime());
            if (Service.LocalCache.Settings.SyncFullNeeded || force)
            {
                LogManager.ShowDebug("DATASYNC - Full Sync Needed = {0}", Service.LocalCache.Settings.SyncFullNeeded.ToString());
                LogManager.ShowDebug("DATASYNC - Forced Sync = {0}", force.ToString());
                Service.AnalyticsService.Init("");
                MessagingCenter.Send(new StartSyncTaskMessage(), "StartSyncData");
            }
        }

        /// <summary>
        /// True while the login page put up by the onboarding path is showing; ShowLoginPage does
        /// nothing then. OnStart and ShowHomePage reset it to false.
        /// </summary>
        public static bool IsShowLogin { get; set; }
        /// <summary>
        /// Logs out a logged-in user before replacing the whole main page with the email login
        /// page, so the login page never appears over an active session.
        /// </summary>
        public static void ShowLoginPage()
        {
			if (!IsShowLogin)
			{
				LogManager.ShowDebug("APP - Show Login Page", false);
				if (Service.LocalCache.UserLoggedIn)
				{
					Service.LocalCache.LogoutCurrentUser();
				}
				NavigationPage objNavPage = new NavigationPage(new Page_LoginByEmail())
				{
					BarTextColor = Palette._001,
					BarBackgroundColor = Palette._004
				};
				Current.MainPage = objNavPage;
			}
        }

        /// <summary>
        /// Pushes onto the current tab's stack, so the tabbed home page must already exist;
        /// CurrentTabPage returns null before that.
        /// </summary>
        public static void ShowRegisterPage(RegistrationSource registrationSource)
        {
            LogManager.ShowDebug("APP - Show Register Page", false);

            CurrentTabPage().Navigation.PushAsync(new Page_Register(registrationSource));
        }

        /// <summary>
        /// Pushes the profile page onto the stack of the first tab (index 0), using the page at the
        /// top of that tab's navigation.
        /// </summary>
        public static async Task ShowProfilePage()
        {
            LogManager.ShowDebug("APP - Show Profile Page", false);

            Page settingsPage = (tabbedHome.Children[0] as NavigationPage).CurrentPage;
            await settingsPage.Navigation.PushAsync(new Page_Settings_Profile(ProfileSource.Settings));
        }
        /// <summary>
        /// Checks Terms and Conditions is Needed and Shows Terms if needed 
        /// and returns false else returns true
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> ShowTermsIfNeeded(bool shouldShowOverlays=true)
        {

            if (PushInfoDict != null)
            {
                LogManager.ShowDebug("App.cs: Processing push notification", false);
                ProcessPushnotification();
                return false;
            }
            if (!Service.LocalCache.UserLoggedIn)
            {
                return false;
            }
            if (Service.LocalCache.Settings.HasAcceptedTerms)
            {
                return true;
            }
            if (Page_Settings_Terms.IsRunning == true)
            {
                return false;
            }
            LogManager.ShowDebug("Show Terms and Conditions Page: ", false);
         
            var objPageTerms = new Page_Settings_Terms(
                showBottomBar: true,
                tcEnum: TCNavigationEnum.NONE,
                RegistrationSource.Login);
            var objNavPage = new NavigationPage(objPageTerms)
            {
                BarTextColor = Palette._001,
                BarBackgroundColor = Palette._004
            };
            if (shouldShowOverlays)
            {
                // Closing the terms modal sends "OpenOverlays", which calls ShowOverlays again;
                // once the terms are accepted that call returns true and the overlays go ahead.
                objPageTerms.OnModalClosed += ((object sender, EventArgs e) =>
                {
                    Xamarin.Forms.MessagingCenter.Send<GenericTaskMessage>(new GenericTaskMessage(), "OpenOverlays");
                });
            }
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(objNavPage);
            return false;
        }
        /// <summary>
        /// Reads the type and alert ID from PushInfoDict. "alert" and "incident_automatic_checkin"
        /// open the alert detail page; "incident_prompted_checkin" opens the check-in page with the
        /// push source and alert ID; any other type does nothing. The dictionary is cleared
        /// afterwards, so each notification is handled once.
        /// </summary>
        private static void ProcessPushnotification()
        {
            if (PushInfoDict == null)
            {
                return;
            }
            string strType = "";
            // TryGetValue leaves the string null when the key is missing, and a null type matches
            // no case below.
            PushInfoDict.TryGetValue("Type", out strType);

            Int32 alertId = 0;
            string strAlertId = "";
            PushInfoDict.TryGetValue("PushAlertId", out strAlertId);
            if (!string.IsNullOrEmpty(strAlertId))
            {
                // A string ID such as "42" becomes 42; a missing or empty ID stays 0.
                alertId = Convert.ToInt32(strAlertId);
            }

            switch (strType)
            {
                case "alert":
                case "incident_automatic_checkin":
                    LogManager.ShowDebug("App.cs: Show alert details for alert: {0}", alertId);
                    Xamarin.Forms.MessagingCenter.Send<AlertNotificationClickTask>(
                        new AlertNotificationClickTask(alertId),
                        "AlertDetailsPage");
                    break;

                case "incident_prompted_checkin":
                    // The check-in source is passed as the integer value of the enum member.
                    Int32 sourceId = ((int)CheckInSource.AlertPushNotifcation);
                    LogManager.ShowDebug(
                        "App.cs: ShowCheckInPage: Type: {0}, AlertId {1} ",
                        sourceId, alertId);
                    Dictionary<string, Int32> data = new Dictionary<string, Int32>();
                    data.Add("sourceId", sourceId);
                    data.Add("alertId", alertId);

                    Xamarin.Forms.MessagingCenter.Send<CheckInTaskMessage>(
                        new CheckInTaskMessage(data),
                        "CheckInPage");

                    break;
            }
            PushInfoDict = null;
        }
        #endregion

        #region UI Helpers
        /// <summary>
        /// Method to Pop current page (Used to refresh data on the page, if needed)
        /// </summary>
        public static void PopCurrentPage()
        {
            // Pops the current tab's page on the main thread; the tabbed home page must exist.
            Device.BeginInvokeOnMainThread(() =>
            {
                //Method to invoke UI update on the main thread
                tabbedHome.CurrentPage.Navigation.PopAsync();
            });
        }
        /// <summary>
        /// Shows the Home page inside Tabbed page container
        /// </summary>
        public static void ShowHomePage()
        {
            IsShowLogin = false;
            CrossBadge.Current.ClearBadge();

            LogManager.ShowDebug("App.cs: App.ProcessingPushNotification is {0}", processingPushNotification.ToString());
            if (processingPushNotification)
            {
                ShowMainHomePage();
                // The opened notification is handed to the push service without waiting for it to
                // finish.
                pushService.OnNotificationOpened().ConfigureAwait(true);
                return;
            }
            
            if (Service.NetworkService.IsConnected() && Service.LocalCache.UserLoggedInUsingMembershipId)
            {

                NavigationPage objNavPage = new NavigationPage(new Page_CreateAnAccountScreen(CreateAccountSource.CreateAccount))
                {
                    BarTextColor = Palette._001,
                    BarBackgroundColor = Palette._004
                };
                Current.MainPage = objNavPage;
            }
            else if (Service.LocalCache.CurrentUser.Membership.ForceProfileUpdate &&
                     Service.LocalCache.Settings.ShowProfilePromptOnLogin &&
                     Service.LocalCache.UserHasIncompletedProfile)
            {
                NavigationPage objNavPage = new NavigationPage(
                    new Page_CreateAnAccountScreen(CreateAccountSource.CompleteProfile))
                {
                    BarTextColor = Palette._001,
                    BarBackgroundColor = Palette._004
                };
                Current.MainPage = objNavPage;
            }
            else
            {
                ShowMainHomePage();
            }           
        }
        /// <summary>
        /// Builds a new tabbed page and master-detail page on every call and makes the
        /// master-detail page the main page. The tab order depends on whether the membership has
        /// chat enabled. Handlers for appearing, tab changes and the big call button are attached
        /// here, and "AssistanceCenterChanged" is sent at the end.
        /// </summary>
        public static void ShowMainHomePage()
        {
            LogManager.ShowDebug("ShowMainHomePage .. Called ..", false);
            tabbedHome = new CustomTabbedPage();

            // On Android the tabs sit at the bottom and swiping between tabs is turned off.
            AndroidSpecific.TabbedPage.SetToolbarPlacement(tabbedHome.On<Android>(), AndroidSpecific.ToolbarPlacement.Bottom);

            AndroidSpecific.TabbedPage.SetIsSwipePagingEnabled(tabbedHome.On<Android>(), false);

            // The chat and language subscriptions are made on Appearing and removed on
            // Disappearing, so they exist only while the tabbed page is on screen and are not
            // added twice.
            tabbedHome.Appearing += (sender, e) =>
            {
                ChatService.Instance.SubscribeForChatEvents(tabbedHome, (chatService, events) => HandleEvents(events));

                MessagingCenter.Subscribe<GenericTaskMessage>(tabbedHome, "InterfaceLanguageChanged", s =>
                {
                    RefreshTabTitles();
                });
            };

            tabbedHome.Disappearing += (sender, e) =>
            {
                ChatService.Instance.UnsubscribeForChatEvents(tabbedHome);
                MessagingCenter.Unsubscribe<GenericTaskMessage>(tabbedHome, "InterfaceLanguageChanged");
            };

            // When a dial number is known, the tap is tracked with the spaces removed (for example
            // "12 34" becomes "1234"). The call is placed even without a number.
            tabbedHome.BigButtonClicked += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(Service.LocalCache.CurrentLocation.DialNumber))
                {
                    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalFooter,
                        EventNames.Click_Phone_Link + Service.LocalCache.CurrentLocation.DialNumber.Replace(" ", ""),
                        "{" + GetCurrentNavigationPageTitle(true) + "}");
                    
                }
                CallButtonClicked();
            };

            NavigationPage objPageSearchNav = new NavigationPage(new Page_Explore()) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004, Title = Phrases.Phrase_Search, ClassId = "CLASS_ID_DASHBOARD", Icon = AppImages.ICON_TAB_Dashboard };
            country = new NavigationPage(new Page_MyLocation()) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004, Title = Phrases.Phrase_MyLocation, ClassId = "CLASS_ID_COUNTRY_DETAIL", Icon = AppImages.ICON_TAB_CountryHome };

            // The call-centre tab has no title and uses the class ID "bigimage", which
            // RefreshTabTitles does not handle, so its title stays unset.
            NavigationPage callCenter = new NavigationPage(new Page_Base()) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004, Icon = AppImages.ICON_TAB_CallCenter, ClassId = "bigimage"};
            NavigationPage chatHome = new NavigationPage(new Page_ChatHome()) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004, Title = Phrases.Phrase_Chat, ClassId = "CLASS_ID_CHAT", Icon = AppImages.ICON_TAB_ChatHome };
            var pageSettings = new Page_Settings();
            // The settings page's rate-app event is passed on as a "RateAppOnStore" message.
            pageSettings.OnRateApp += (sender, e) => MessagingCenter.Send(new GenericTaskMessage(), "RateAppOnStore");
            NavigationPage settings = new NavigationPage(pageSettings) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004, Title = Phrases.Phrase_Settings, ClassId = "CLASS_ID_SETTINGS", Icon = AppImages.ICON_TAB_Settings };
                      
            // The order sets the tab indexes. With chat enabled it is [My Location, Search, Chat],
            // and without it [My Location, Call Centre, Search]; Settings comes last in both. ChatTabIsVisible and
            // ChangeTab(Constants.TAB_CHAT) depend on the chat tab being at that index in this
            // order.
            tabbedHome.Children.Add(country);

            // Ensure that the membership has Chat enable for Chat tab
            // or show Assistance Center tab if Chat is not enabled
            if (Service.LocalCache.CurrentUser.Membership.ChatEnable)
            {
                // With chat enabled, Search comes before Chat; without it, the call-centre tab
                // takes the second position.
                tabbedHome.Children.Add(objPageSearchNav);
                
                tabbedHome.Children.Add(chatHome);
            }
            else
            {
                tabbedHome.Children.Add(callCenter);
                tabbedHome.Children.Add(objPageSearchNav);
            }
            tabbedHome.Children.Add(settings);

            // ChangeTab uses the identity of this new instance to tell whether the home page is
            // already showing.
            AppMasterDetail = new AppMasterDetailPage();
            Application.Current.MainPage = AppMasterDetail;

            // save current page
            previousTab = (NavigationPage)tabbedHome.CurrentPage;

            // A reselected tab is only logged.
            tabbedHome.TabReselected += (sender, e) =>
            {
                LogManager.ShowDebug("APP.Xaml Tab {0} reselected", e);
            };
            // For each tab change: analytics runs except for the call tab; if the membership's
            // chat flag no longer matches the tabs that were built, the home page is rebuilt;
            // overlays are checked; the call tab bounces back to previousTab and dials; the chat
            // tab runs the chat entry flow; previousTab is updated only for the other tabs.
            tabbedHome.CurrentPageChanged += async (sender, e) =>
            {
                if (tabbedHome.CurrentPage != callCenter)
                {
                    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalFooter,
                        EventNames.Click + "_" + tabbedHome.CurrentPage.Title,
                        "{" + GetCurrentNavigationPageTitle(true) + "}");
                }
            
                isBasePage = false;
     
                if (Service.LocalCache.UserLoggedIn && tabbedHome != null)
                {
                    // Example: the tabs were built without chat and the membership now has
                    // ChatEnable true, so ShowHomePage rebuilds the tabs to include chat.
                    if ((Service.LocalCache.CurrentUser.Membership.ChatEnable && !ChatTabIsVisible) ||
                        (!Service.LocalCache.CurrentUser.Membership.ChatEnable && ChatTabIsVisible))
                    {
                        ShowHomePage();
                    }

                    await ShowOverlays();
                }

                if (tabbedHome.CurrentPage == callCenter)
                {
                    // Setting CurrentPage back to previousTab raises this handler again for that
                    // tab, so the call-centre tab never stays selected.
                    tabbedHome.CurrentPage = previousTab;
                    CallButtonClicked();
                }
                else if(tabbedHome.CurrentPage == chatHome)
                {
                    SetCurrentPageToChat();
                }
                if (tabbedHome.CurrentPage != callCenter && tabbedHome.CurrentPage != chatHome)
                {
                    previousTab = (NavigationPage)tabbedHome.CurrentPage;
                }
                
            };
            //Sends the AssistanceCenterChanged message for any actions that need to be processed on the change
            //of Assistance center.
            MessagingCenter.Send<GenericTaskMessage>(new GenericTaskMessage(), "AssistanceCenterChanged");
        }

        /// <summary>
        /// Tracks the type name of the page on top of previousTab, then dials the assistance
        /// centre; previousTab is set when the home page is built.
        /// </summary>
        private static void CallButtonClicked()
        {
            LogManager.ShowDebug("APP.Xaml Call Button Clicked", false);

            string currentPage = previousTab.CurrentPage.GetType().Name;
            Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction,
                                                            "Tab Call Button",
                                                            currentPage);

            Service.DialAssistanceCenter();
        }

        /// <summary>
        /// Runs when the chat tab is selected. It usually drops back to previousTab, and shows
        /// chat-related prompts depending on the login type, the language, the profile and the PIN
        /// state. The English-only prompt is shown once. A PopUPClose source is consumed at the end
        /// so that it affects only one change.
        /// </summary>
        private static async Task SetCurrentPageToChat() {
            // If we are currently chatting then don't set a new view on return
            isResume = false;
            Page_ChatBase.ChatInactivityProcess();

            if (changeTabFrom != ChangeTabSource.SecurityQuestion && changeTabFrom != ChangeTabSource.PINVerification && changeTabFrom != ChangeTabSource.Notification)
            {
                // Except for the security question, PIN verification and notification sources, the
                // chat tab is left right away; those sources are how the chat tab stays selected.
                tabbedHome.CurrentPage = previousTab;
            }

            // Not logged in using email, open sign up page
            if (!Service.LocalCache.UserLoggedInUsingEmail)
            {
                
                // If the current tab already shows the register page, the sign-up prompt is not
                // shown again.
                if (tabbedHome.CurrentPage is NavigationPage && ((NavigationPage)tabbedHome.CurrentPage).CurrentPage.GetType() == typeof(Page_Register))
                {
                    // Regisiter has been shown but we have returned here because we are offline, don't redisplay the chat dialog
                    
                    return;
                }
                string strMessage = Phrases.Phrase_RegisterToAccessFeature + "\n\n(" + Phrases.Phrase_AccessingAppViaMembership + ")";
                // On Android the explanation is shown in its own alert and the action sheet then
                // has no title.
                if(Device.RuntimePlatform == Device.Android)
                {
                    await Current.MainPage.DisplayAlert(null,strMessage ,Phrases.Phrase_OK);
                    strMessage = null;
                }
                string result = await Current.MainPage.DisplayActionSheet(strMessage, Phrases.Phrase_Cancel, null, Phrases.Phrase_RegisterCreatePassword, Phrases.Phrase_LoginWithPassword);
                if (result == Phrases.Phrase_LoginWithPassword)
                    ShowLoginPage();
                else if (result == Phrases.Phrase_RegisterCreatePassword)
                    ShowRegisterPage(RegistrationSource.Chat);
                return;
            }

            // The flag is saved once the prompt has been shown, so it appears only once, and only
            // when the interface language is not "en".
            if (!Service.LocalCache.Settings.IsChatInEnglishOnlyPromptShown && Service.LocalCache.Settings.CurrentInterfaceLanguage != "en")
            {
                await Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ChatAvailableInEnglishOnly, Phrases.Phrase_OK);
                Service.LocalCache.Settings.IsChatInEnglishOnlyPromptShown = true;
            }
            
            // Checks in order: no profile offers profile creation, then PIN creation; an
            // incomplete profile offers completion, then the forgot-PIN setup if a security
            // question exists or PIN creation if not; a profile with a saved PIN goes to
            // verification; a known security question goes to forgot-PIN setup; with no saved PIN
            // the question is refreshed from the server first.
            if (changeTabFrom != ChangeTabSource.SecurityQuestion 
                && changeTabFrom != ChangeTabSource.PINVerification 
                && changeTabFrom != ChangeTabSource.PopUPClose && changeTabFrom != ChangeTabSource.Notification)
            {
                if (!Service.LocalCache.UserHasProfile)
                {
                    bool answer = await Current.MainPage.DisplayAlert(Phrases.Phrase_ChatConfirm, Phrases.Phrase_ChatProfileCreationConfirmation, Phrases.Phrase_ChatOk, Phrases.Phrase_ChatCancel);
                    if (answer)
                    {
                        Page_Settings_Profile objProfile = new Page_Settings_Profile(ProfileSource.Chat);
                        objProfile.PageChangedClicked += (s, x) => { CreatePINPopUp(); };
                        // The profile page shown here gets a close button that dismisses its own
                        // modal.
                        objProfile.ToolbarItems.Add(new ToolbarItem() { Icon = AppImages.Icon_Close, Command = new Command(async () => await objProfile.Navigation.PopModalAsync()) });
                        NavigationPage objPage = new NavigationPage(objProfile) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };
                        await Current.MainPage.Navigation.PushModalAsync(objPage);
                    }
                }
                else if (!Service.LocalCache.UserHasCompletedProfile)
                {
                    bool answer = await Current.MainPage.DisplayAlert(Phrases.Phrase_Confirm, Phrases.Phrase_ChatProfileCompletionConfirmation,Phrases.Phrase_CompleteYourProfile, Phrases.Phrase_ChatCancel);
                    if (answer)
                    {
                        Page_Settings_Profile objProfile = new Page_Settings_Profile(ProfileSource.Chat);
                        objProfile.PageChangedClicked += async (s, x) => {
                            if (!string.IsNullOrEmpty(Service.LocalCache.CurrentUser.Profile.SecurityQuestionText))
                                await SetForgotPINPopUp();
                            else
                                await CreatePINPopUp();
                        };
                        await Current.MainPage.Navigation.PushModalAsync(objProfile);
                    }
                }
                else if (Service.LocalCache.UserHasProfile && !string.IsNullOrEmpty(Service.LocalCache.Settings.SavedPIN))
                {
                    await PINVerificationPopUp();
                }
                else if (!string.IsNullOrEmpty(Service.LocalCache.CurrentUser.Profile.SecurityQuestionText))
                {
                    await SetForgotPINPopUp();
                }
                else if (string.IsNullOrEmpty(Service.LocalCache.Settings.SavedPIN))
                {
                    UserDialogs.Instance.ShowLoading(null);
                    // CheckIfSecurityQuestionChanged may copy a question from the server into the
                    // profile, so the question text is checked again right after it.
                    await CheckIfSecurityQuestionChanged();
                    UserDialogs.Instance.HideLoading();
                    if (!string.IsNullOrEmpty(Service.LocalCache.CurrentUser.Profile.SecurityQuestionText))
                    {
                        await SetForgotPINPopUp();
                    }
                    else
                    {
                        CreatePINPopUp();
                    }
                }
            }
            // PopUPClose is reset to NoAction so that the next chat tab selection runs the full
            // flow.
            if (changeTabFrom == AssistanceApp.Enums.ChangeTabSource.PopUPClose)
            {
                changeTabFrom = AssistanceApp.Enums.ChangeTabSource.NoAction;
            }
        }
        /// <summary>
        /// Enable Hamburger Menu
        /// </summary>
        public static void ShouldShowAppMenu(bool show)
        {
            // Does nothing before the home page has been built.
            if (AppMasterDetail != null)
            {
                AppMasterDetail.IsPresented = show;
            }
        }
        /// <summary>
        /// Refreshes the Titles for Tabs
        /// </summary>
        static void RefreshTabTitles()
        {
            if (tabbedHome != null)
            {
                foreach (Page item in tabbedHome.Children)
                {
                    //Sets the tab heading names for tabs
                    switch (item.ClassId)
                    {
                        case "CLASS_ID_COUNTRY_DETAIL":
                            item.Title = Phrases.Phrase_MyLocation;
                            break;
                        case "CLASS_ID_CHAT":
                            item.Title = Phrases.Phrase_Chat;
                            break;
                        case "CLASS_ID_DASHBOARD":
                        case "CLASS_ID_SEARCH":
                            item.Title = Phrases.Phrase_Search;
                            break;
                        case "CLASS_ID_SETTINGS":
                            item.Title = Phrases.Phrase_Settings;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the PIN page in verification mode, wrapped in a navigation page with the app bar
        /// colours; it is used when the user has a profile and a saved PIN.
        /// </summary>
        public static async Task PINVerificationPopUp()
        {
            NavigationPage objPINVerify = new NavigationPage(new Page_Pin(PINSource.Verification))
            {
                BarTextColor = Palette._001,
                BarBackgroundColor = Palette._004
            };
            try
            {
                // Open modals are popped first, over a copy of the stack that each pop changes, so
                // the PIN page is the only modal. Any failure is logged.
                foreach (var item in Application.Current.MainPage.Navigation.ModalStack.ToList())
                {
                    await Current.MainPage.Navigation.PopModalAsync();
                }
                await Current.MainPage.Navigation.PushModalAsync(objPINVerify);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, e.Message, null);
            }

        }
        /// <summary>
        /// Pushes the chat login page in PIN setup mode on top of any open modals; unlike
        /// PINVerificationPopUp it does not pop them first.
        /// </summary>
        public static async Task SetForgotPINPopUp()
        {

            NavigationPage objSecurityQ = new NavigationPage(new Page_ChatLogin(ChatLoginSource.SetupPIN))
            {
                BarTextColor = Palette._001,
                BarBackgroundColor = Palette._004
            };
            await Current.MainPage.Navigation.PushModalAsync(objSecurityQ);
        }
        /// <summary>
        /// Without a cached user or tokens, the chat login page in PIN login mode is shown instead,
        /// so a PIN is created only for a user with tokens; otherwise the PIN page opens in its
        /// default mode.
        /// </summary>
        public static async Task CreatePINPopUp()
        {
            if (Service.LocalCache.CurrentUser == null || Service.LocalCache.CurrentUser.Tokens == null)
            {
                NavigationPage objLogin = new NavigationPage(
                                    new Page_ChatLogin(ChatLoginSource.PINLoginFlow))
                {
                    BarTextColor = Palette._001,
                    BarBackgroundColor = Palette._004
                };
                await Current.MainPage.Navigation.PushModalAsync(objLogin);
                return;
            }

            NavigationPage objPINCreate = new NavigationPage(new Page_Pin())
            {
                BarTextColor = Palette._001,
                BarBackgroundColor = Palette._004
            };
            await Current.MainPage.Navigation.PushModalAsync(objPINCreate);
        }
        static void HandleEvents(List<ChatEvent> events)
        {
            // For now we won't let any events through when chatting later may 
            // allow events in some cases
            LogManager.ShowDebug($"New messages {events.Count}", false);
        }

        /// <summary>
        /// Divides the display width by its scale; for example a width of 1080 at scale 3 gives
        /// 360.
        /// </summary>
        public static double ScaledDeviceWidth
        {
            get
            {
                return XDevice.Display.Width / XDevice.Display.Scale;
            }
        }

        /// <summary>
        /// Shows the upgrade-failed alert, then the login page, which logs out a logged-in user.
        /// </summary>
        public static async Task ShowUpgradeFailed()
        {
            LogManager.ShowDebug("App: Showing Upgrade Failed", false);

            await Current.MainPage.DisplayAlert(Phrases.Phrase_UpgradingApplication, Phrases.Phrase_UpgradeFailedMessage, Phrases.Phrase_OK);

            ShowLoginPage();
        }
        /// <summary>
        /// Resolved through the XLabs resolver on every access, so an IDevice must have been
        /// registered there.
        /// </summary>
        public static XLabs.Platform.Device.IDevice XDevice
        {
            get { return Resolver.Resolve<XLabs.Platform.Device.IDevice>(); }
        }
        #endregion

        #region Data Access Layer
        /// <summary>
        /// Returns null until ShowMainHomePage has built the tabs.
        /// </summary>
        public static Page CurrentTabPage()
        {
            if (tabbedHome != null)
            {
                return tabbedHome.CurrentPage;
            }
            return null;
        }
        #region Popups
        /// <summary>
        /// Shows overlays only when the terms check passes (which also handles pending push data),
        /// the tabbed home page exists and the auto-emergency page is not running; then the find-me
        /// overlay is considered.
        /// </summary>
        public static async Task ShowOverlays()
        {
            if (!await ShowTermsIfNeeded())
            {
                return;
            }
            if (CurrentTabPage() == null)
            { 
                return;
            }
            //Prevent any popups while asking to enable autoEmergency mode
            if (Page_EnableAutoEmergency.IsRunning)
            {
                return;
            }
            //FIND ME
            ShowOverlayFindMe();
        }

        public static void ShowOverlayFindMe()
        {
            // Sent only when the membership has find-me and the user has not yet viewed that
            // overlay; the true parameter reaches ShowFindMeOverlay.
            if (Service.LocalCache.CurrentUser.Membership.FindMeEnabled && !Service.LocalCache.Settings.HasViewedOverlayFindme)
            {
                MessagingCenter.Send(new GenericTaskMessage(true), "OpenOverlay1");
            }
        }

        public static void ShowSettings()
        {
        }
        #endregion

        #region Read Helpers

        /// <summary>
        /// Reads the tab at Constants.TAB_CHAT. Per the tab order built in ShowMainHomePage, that
        /// position holds the chat tab only when chat is enabled, and otherwise a tab with a
        /// different class ID.
        /// </summary>
        public static bool ChatTabIsVisible
        {
            get
            {
                if (tabbedHome == null) return false;
                return tabbedHome.Children[(int)Constants.TAB_CHAT].ClassId == "CLASS_ID_CHAT";
            }
        }
        /// <summary>
        /// Sets the flag for data refreshement for the given tab
        /// </summary>
        /// <param name="tabId"></param>
        /// <param name="dataRefresh"></param>
        public static void SetDataRefresh(int tabId, bool dataRefresh)
        {
            if (tabbedHome == null) return;
            if (tabbedHome.Children.Count <= tabId) return;
            if (tabbedHome.Children[tabId] == null) return;
            if ((tabbedHome.Children[tabId] as
                NavigationPage).CurrentPage == null) return;
            ((tabbedHome.Children[tabId] as
                NavigationPage).CurrentPage as Page_Base).NeedDataRefresh = dataRefresh;
        }

        /// <summary>
        /// When the client does not require an upgrade, the stored forced-upgrade version is
        /// cleared. The popup is not shown over the welcome page, and showingForceUpgrade keeps it
        /// to one instance until it disappears.
        /// </summary>
        public static async Task CheckForForceAppUpgrade()
        {
            LogManager.ShowDebug("CHECKFORFORCEUPGRADE: Force Upgrade flag set to {0}", Service.SELLATIAMobileClient.ForceAppUpgrade.ToString());
            LogManager.ShowDebug("CHECKFORFORCEUPGRADE: App Version: {0}", Service.LocalCache.CurrentAppVersion);
            LogManager.ShowDebug("CHECKFORFORCEUPGRADE: Force Upgrade if <= Version: {0}", Service.LocalCache.Settings.ForcedUpgradeVersion);
            if (!Service.SELLATIAMobileClient.ForceAppUpgrade)
            {
                Service.LocalCache.Settings.ForcedUpgradeVersion = "";
                return;
            }

            NavigationPage page = App.Current.MainPage as NavigationPage;
            if (page != null && page.CurrentPage.GetType() == typeof(Page_PreLoginWelcome))
            {
	            //Can't show ForceUpgrade Popup on On boarding page.
                return;
            }

            if (!showingForceUpgrade)
            {
                showingForceUpgrade = true;
                Page_ForceUpgrade page_forceupgrade = new Page_ForceUpgrade();
                page_forceupgrade.Disappearing += (e, sender) =>
                {
                    showingForceUpgrade = false;
                };
                await PopupNavigation.Instance.PushAsync(page_forceupgrade);
            }
            
        }
        #endregion
        #endregion

        #region Begin Core Interactions
        /// <summary>
        /// Optionally asks the user through an in-app prompt and stops if it is declined. It then
        /// tracks the tap as a survey or a message, stores the conversation ID, records a new
        /// survey or inserts the agent's message, and on the main thread either refreshes the open
        /// chat page or switches to the chat tab. Without a conversation ID only a log line is
        /// written.
        /// </summary>
        public static async Task ShowPromptedChat(PushNotificationPayload payload, bool isTypeMessage, bool showPopup = true)
        {
            if (showPopup == true)
            {
                var isAccepted = await pushService.DisplayInAppPushNotification(
                        payload.alert, "", "");
                if (!isAccepted)
                {
                    return;
                }
            }
            if (!isTypeMessage)
            {
                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background,
                "Push Notification Clicked",
                "Chat-Survey");
            }
            else
            {
                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background,
                "Push Notification Clicked",
                "Chat-Message");
            }

            String conversationId = payload.GetQueryParamValue("conversationId");
            String surveyId = null;
            if (!isTypeMessage)
            {
                // A survey ID is read only for survey notifications.
                surveyId = payload.GetQueryParamValue("surveyId");
            }
            
            if (!String.IsNullOrEmpty(conversationId))
            {
                // We can then use this conversation ID to locate the chatHome view and display a ph_In Chat_ convo
                Service.LocalCache.Settings.ProcessConversationId = conversationId;

                if (!isTypeMessage && !String.IsNullOrEmpty(surveyId))
                {
                    Service.LocalCache.UpdateSurvey(conversationId, 
                        new SurveyDetail()
                        {
                            SurveyId = surveyId,
                            SurveyStatus = SurveyStatus.Created
                        });
                }
                else if (String.IsNullOrEmpty(payload.GetQueryParamValue("isLocalNotification")))
                {
                    // Insert the prompted chat message so that the follow-up message from the agent gets displayed
                    Service.LocalCache.InsertNewEvent(conversationId, ChatService.Instance.CreateChatEvent(new ChatMessage()
                    {
                        ChatMessageSender = "Agent",
                        Text = payload.alert,
                        Timestamp = DateTime.UtcNow
                    },
                    false));
                }


                if (!showPopup)
                {
                    // Without the popup, a 200 ms delay comes before any UI update.
                    await Task.Delay(200);
                }
                
                // Assume the ph_In Chat_ is on the tabbed view 
                
                // Ensure we peek at the current tab, otherwise change to the chat tab
                Device.BeginInvokeOnMainThread(() =>
                {
                    // If the current tab already shows the chat home or a chat page, that page is
                    // told to look again for the pending conversation or survey, and no tab change
                    // is made.
                    if (tabbedHome != null && tabbedHome.CurrentPage is NavigationPage)
                    {
                        NavigationPage page = tabbedHome.CurrentPage as NavigationPage;
                        if (page.CurrentPage is Page_ChatHome)
                        {
                            (page.CurrentPage as Page_ChatHome).pendingConversationProcessed = false;
                            (page.CurrentPage as Page_ChatHome).CheckForPendingConversation();
                            return;
                        }
                        if (page.CurrentPage is Page_Chat)
                        {
                            (page.CurrentPage as Page_Chat).isSurveyProcessed = false;
                            (page.CurrentPage as Page_Chat).CheckForPendingSurvey();
                            return;
                        }
                    }
                    // The Notification source makes SetCurrentPageToChat keep the chat tab and
                    // skip the PIN and profile prompts.
                    ChangeTab(Constants.TAB_CHAT, ChangeTabSource.Notification);
                });
            }
            else
            {
                LogManager.ShowDebug("Survey information missing in notification", false);
            }
        }

        #endregion

        #region methodForChangeTab
        /// <summary>
        /// Changes to specified Tab index and send view change notification
        /// </summary>
        /// <param name="index">The tab index</param>
        public static void ChangeTab(short index, ChangeTabSource callFrom = ChangeTabSource.NoAction, bool popToRoot = false)
        {
            try
            {
                if (Current.MainPage != AppMasterDetail)
                {
                    ShowMainHomePage();
                }
                // The source must be set before the switch, because the tab-change handler reads
                // it while CurrentPage changes.
                changeTabFrom = callFrom;
                tabbedHome.CurrentPage = tabbedHome.Children[index];
                if (popToRoot)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        tabbedHome.CurrentPage.Navigation.PopToRootAsync();
                    });
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "ChangeTab Exception", null);
                throw ex;
            }
        }

        /// <summary>
        /// Compares the current tab's class ID with the chat ID; it returns false before the home
        /// page exists.
        /// </summary>
        public static bool IsOnChatTab
        {
            get
            {
                if (tabbedHome == null) return false;
                return tabbedHome.CurrentPage.ClassId.Equals("CLASS_ID_CHAT");
            }
        } 
        #endregion

        /// <summary>
        /// Returns the type name of the page at the top of a tab's stack. With isTabClick,
        /// previousTab is used, which still holds the tab being left because the tab-change handler
        /// updates it after tracking. Example: a stack of [Page_Explore, X] gives "X".
        /// </summary>
        public static string GetCurrentNavigationPageTitle(bool isTabClick = false)
        {
            int stackCount = 0;
            NavigationPage currentNavigationPage;
            if (isTabClick)
            {
                currentNavigationPage = previousTab;
            }
            else
            {
                currentNavigationPage = (NavigationPage)tabbedHome.CurrentPage;
            }
            stackCount = (currentNavigationPage.Navigation.NavigationStack).Count;

            if (stackCount > 1)
            {
                return currentNavigationPage.Navigation.NavigationStack[stackCount - 1].GetType().Name;
            }
            else
            {
                return currentNavigationPage.CurrentPage.GetType().Name;
            }
        }

        /// <summary>
        /// Routes a logged-in email user. After an upgrade while offline it shows an alert and the
        /// login page. If loading the profile throws, or the profile is missing or incomplete, the
        /// complete-profile screen is shown. Sponsored travellers with TravelTracker also go to
        /// complete profile. Otherwise the profile is cached and ManageRegistrationFlow runs. Other
        /// exceptions go to RetryRegistrationFlow.
        /// </summary>
        public static async Task ProfileIssueFlow(int tryCount = 0)
        {
            try
            {
                if (IsNeedUpdate)
                {
                    IsNeedUpdate = false;
                    if (!Service.NetworkService.IsConnected())
                    {
                        await Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                        ShowLoginPage();
                        return;
                    }
                }

                UserProfile objUserProfile = null;
                try
                {
                    objUserProfile = await Service.LocalCache.GetUserProfile();
                }
                catch (Exception)
                {
                    NavigationPage objNavPage = new NavigationPage(new Page_CreateAnAccountScreen
                                       (CreateAccountSource.CompleteProfile))
                    {
                        BarTextColor = Palette._001,
                        BarBackgroundColor = Palette._004
                    };
                    Current.MainPage = objNavPage;
                    return;
                }
                if (objUserProfile != null && Service.LocalCache.UserHasCompletedProfile)
                {
					// If the user is a Traveller (Membership.TravelTracker is true) 
					// and is a sponsored traveller (UserProfile.ProfileSource == MembershipTypeEnum.SponsoredTraveller, then 
					// Membership.ForceProfileUpdate will be set to true.Otherwise it will be false.
					// Now if the traveller has updated the personal information - which may invlove moving to Class 2 -
					// then Membership.ForceProfileUpdate will be false and ProfileSource.PERSONAL_USER
					// Hence the reason for doing the check here (because the critera will have changed since the first call)
					if (Service.LocalCache.CurrentUser.Membership.TravelTracker && objUserProfile.ProfileSource == Enum.GetName(typeof(MembershipTypeEnum), 
                         MembershipTypeEnum.SponsoredTraveller))
					{
                        NavigationPage objNavPage = new NavigationPage(new Page_CreateAnAccountScreen
                                           (CreateAccountSource.CompleteProfile))
						{
							BarTextColor = Palette._001,
							BarBackgroundColor = Palette._004
						};
    					Current.MainPage = objNavPage;
                        return;
                    }
				    Service.LocalCache.CurrentUser.Profile = objUserProfile;
                    await ManageRegistrationFlow();
                }
                else
                {
                    NavigationPage objNavPage = new NavigationPage(new Page_CreateAnAccountScreen
                                       (CreateAccountSource.CompleteProfile))
                    {
                        BarTextColor = Palette._001,
                        BarBackgroundColor = Palette._004
                    };
                    Current.MainPage = objNavPage;
                }
            }
            catch (Exception e)
            {
                await RetryRegistrationFlow(e, RegistrationFlowErrorEnum.ProfileU1Error, tryCount, "U1 profile flow Exception");
            }
        }

        /// <summary>
        /// When the organisation is not confirmed (null or false), membership is looked up by the
        /// saved login email. Any of the three listed status codes leads to the page for entering
        /// an ID; a response whose status contains "OK" leads to organisation confirmation with the
        /// company name. Other responses leave the page unchanged. A confirmed user goes to
        /// ShowHomePage.
        /// </summary>
        public static async Task ManageRegistrationFlow(int tryCount = 0)
        {
            if (Service.LocalCache.Settings.CurrentUser.OrgConfirmationStatus == null || Service.LocalCache.Settings.CurrentUser.OrgConfirmationStatus == false)
            {
                int flag = 0;
                Exception exception = null;
                try
                {
                    if (!Service.NetworkService.IsConnected())
                    {
                        await Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                        ShowLoginPage();
                        return;
                    }
                    string emailId = Service.LocalCache.Settings.SavedLoginEmail;
                    var getMembershipByEmailResponse = await Service.SELLATIAMobileClient.Session.GetMembershipByEmail(emailId);
                    if (getMembershipByEmailResponse != null && getMembershipByEmailResponse.StatusCodeList != null && getMembershipByEmailResponse.StatusCodeList.Count > 0)
                    {
                        if (getMembershipByEmailResponse.StatusCodeList.Contains("E0000255") || getMembershipByEmailResponse.StatusCodeList.Contains("E0000253") || getMembershipByEmailResponse.StatusCodeList.Contains("E0000251"))
                        {
                            NavigationPage objNavPage = new NavigationPage(new Page_EnterYourMID(null, UserSource.LoggedUser, false))
                            {
                                BarTextColor = Palette._001,
                                BarBackgroundColor = Palette._004
                            };
                            Current.MainPage = objNavPage;
                        }
                        else if (getMembershipByEmailResponse.GetMembershipInfoResponse != null && getMembershipByEmailResponse.GetMembershipInfoResponse.StatusCode.Contains("OK"))
                        {
                            //Passing User Source, membership information, Returning user member flow  parameters
                            User user = new User();
                            user.Membership = new MembershipInfo();
                            user.Membership.CompanyName = getMembershipByEmailResponse.GetMembershipInfoResponse.MembershipInfo.CompanyName;
                            NavigationPage objNavPage = new NavigationPage(new Page_ConfirmOrganisation(UserSource.LoggedUser, user, false));
                            objNavPage.BarTextColor = Palette._001;
                            objNavPage.BarBackgroundColor = Palette._004;
                            Current.MainPage = objNavPage;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    flag = 1;
                }

                // The retry runs after the catch block, with the caught exception and the current
                // try count.
                switch (flag)
                {
                    case 1:
                        await RetryRegistrationFlow(exception, RegistrationFlowErrorEnum.RegistrationFlowError,
                            tryCount, "unique or non-unique domain check error");
                        break;
                }
            }
            else
            {
                ShowHomePage();
            }
        }

        /// <summary>
        /// Allows one retry. Example: the first failure arrives with tryCount 0, which becomes 1,
        /// so an alert is shown and the same flow runs again with 1. If that run fails, the count
        /// becomes 2, the exception is logged and the default error page replaces the main page.
        /// </summary>
        private static async Task RetryRegistrationFlow(Exception ex, RegistrationFlowErrorEnum pageErrorEnum, int tryCount, string errorMsg)
        {
            tryCount++;
            if (tryCount == 1)
            {
                await Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                switch (pageErrorEnum)
                {
                    case RegistrationFlowErrorEnum.RegistrationFlowError:
                        await ManageRegistrationFlow(tryCount);
                        break;
                    case RegistrationFlowErrorEnum.ProfileU1Error:
                        await ProfileIssueFlow(tryCount);
                        break;
                }
            }
            else if (tryCount > 1)
            {
                LogManager.LogException(ex, errorMsg, null);
                NavigationPage objNavPage = new NavigationPage(new Page_DefaultError(""))
                {
                    BarTextColor = Palette._001,
                    BarBackgroundColor = Palette._004
                };
                Current.MainPage = objNavPage;
            }
        }

    }
}
