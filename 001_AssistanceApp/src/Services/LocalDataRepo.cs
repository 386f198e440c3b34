using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using SQLite.Net;
using SQLiteNetExtensions.Extensions;

using Xamarin.Forms;

using XLabs;

using Plugin.PushNotification;

using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Chat.Model;

using AssistanceApp.Services.ORMMappers;
using AssistanceApp.Services.Push;
using AssistanceCenter = AssistanceApp.Services.ORMMappers.AssistanceCenter_ORM;
using PrivacyPolicy = AssistanceApp.Services.ORMMappers.PrivacyPolicy_ORM;
using MembershipBenefits = AssistanceApp.Services.ORMMappers.MembershipBenefits_ORM;


namespace AssistanceApp.Services
{
    //a generic CRUD interface to SQLite
    public class LocalDataRepo
    {
        static System.Threading.SemaphoreSlim semaphoreSlimSetDeviceId = new System.Threading.SemaphoreSlim(1, 1);
        static System.Threading.SemaphoreSlim semaphoreSlimSyncAlerts = new System.Threading.SemaphoreSlim(1, 1);

        SQLite.Net.SQLiteConnection db;
        Settings settings;

        public LocalDataRepo()
        {
            LogManager.ShowDebug("LOCALDATAREPO - Constructor");
            // Get settings reference from PCL (no platform-specific code)
            settings = Service.Settings;

            // Get a reference to the SQLite database
            if (db == null)
            {
                db = DependencyService.Get<ILocalDB>().GetDB();


                db.CreateTable<TravelItinerarySegment_ORM>();

                db.CreateTable<Language_ORM>();
                db.CreateTable<Country_ORM>();

                db.CreateTable<AlertReadStatus_ORM>();


                db.CreateTable<ChatEvent_ORM>();
                db.CreateTable<Conversation_ORM>();

                db.CreateTable<Survey_ORM>();

                db.CreateTable<DebugLog_ORM>();
            }



        }


        // Call the following method during App Startup
        public void Init() 
        {
            

        }

        #region Settings


        public User CurrentUser
        {
            get { return this.Settings.CurrentUser; }
            set { Settings.CurrentUser = value; }
        }

       
        public Location CurrentLocation
        {
            get { return this.Settings.CurrentLocation; }
            set { Settings.CurrentLocation = value; }
        }


        /// <summary>
        /// This is now where we set the selected country on the first tab
        /// Dashboard tab
        /// CurrentLocation is where we store the physical location, and this is used to overload the SelectedLocation
        /// if the users hasn't used the dashboard search box
        /// </summary>
        public Location SelectedLocation
        {
            get { return this.Settings.SelectedLocation; }
            set { Settings.SelectedLocation = value; }
        }


        // Function to re-trieve the Device ID from the database
        // or request a new one from the Web Service
        // We should either have an existing DeviceId
        // so the web service saves the push token and membership number (not the SELLATIA password)
        // or the web servicewill return a new Device ID
        // Call this at the very first sync
        public async Task<int> SetDeviceId(bool forceUpdate = true)
        {
          return await SetDeviceId(0, forceUpdate);
        }

        public async Task<int> SetDeviceId(int deviceId, bool forceUpdate = false)
        {
            try
            {
                
                await semaphoreSlimSetDeviceId.WaitAsync();
                if (semaphoreSlimSetDeviceId.CurrentCount > 0)
                    LogManager.ShowDebug("SETDEVICEID: Locking");
                else
                    LogManager.ShowDebug("SETDEVICEID: Waiting on Lock:");

                //DO NOT CALL THIS METHOD IF WE DON'T HAVE A NETWORK CONNECTION
                if (!Service.NetworkService.IsConnected())
                {
                    return 0;
                }

                LogManager.ShowDebug("SETDEVICEID - Device ID {0} passed into method", deviceId.ToString());
                LogManager.ShowDebug("SETDEVICEID - Force DeviceId update set to {0}", forceUpdate.ToString());

                // if we already have a device id, we don't need to look it up
                //If forceUpdate is true, we still try to look up the deviceId and set it
                if (Service.SELLATIAMobileClient.DeviceId > 0 && !forceUpdate && deviceId > 0)
                {
                    return settings.DeviceId;
                }

                if (deviceId == 0)
                    deviceId = Service.SELLATIAMobileClient.DeviceId;

                if (deviceId > 0)
                    LogManager.ShowDebug("SETDEVICEID - Existing Device ID {0} found", deviceId);
                    
                else
                    LogManager.ShowDebug("SETDEVICEID - Setting new Device ID");

                //Called once at startup and every time after that 
                string serviceSettingText;
                if (!await Service.LocationService.IsEnabledAsync()) 
                {
                    serviceSettingText = "Never";
                }
                else
                {
                    serviceSettingText = await Service.LocationService.IsAppLocationAlwaysEnabledAsync() ? "Always" : "While in use";
                }

                int newDeviceId = await Service.SELLATIAMobileClient.Session.SetDeviceInfo(
                    deviceId,
                    GetDevicePlatformCode(),
                    Service.LocalCache.PhoneModel,
                    App.XDevice.FirmwareVersion,
                    App.XDevice.Display.Width,
                    App.XDevice.Display.Height,
                    1, // ?? Set to 1
                    Service.LocalCache.settings.PushToken,
                    Service.LocalCache.CurrentAppVersion,
                    CodeVerifier,
                    Service.LocalCache.Settings.CurrentLocation.PhysicalCountryCode, // Pass the Geopoint of the phone
                    Service.LocationService.LocationServicesSetting(),
                    Service.IsDevicePushEnabled(),
                    Service.LocalCache.Settings.CurrentInterfaceLanguage,
                    Service.LocalCache.Settings.CurrentContentLanguage,
                    Service.LocalCache.GetSavedCountries().Count,
                    Service.NetworkService.IsWifi(),
                    Service.NetworkService.IsCellular()
                );

                LogManager.ShowDebug("SETDEVICEID - Device ID now set to: {0}", Service.SELLATIAMobileClient.DeviceId);

                //update LocationIntelligence server with new deviceId - this requires ClientId
                await Service.LocationService.SetDeviceInfo(Service.SELLATIAMobileClient.DeviceId);

                //Init AppCenter with deviceId once we have it.  Need a deviceId because we only want one AppCenter user tied to this device
                //until the user has logged in.. then we will allow connection to both appcenter userids
                Service.AnalyticsService.Init(Service.SELLATIAMobileClient.DeviceId.ToString());

                if (Service.SELLATIAMobileClient.ForceAppUpgrade)
                {
                    LogManager.ShowDebug("SETDEVICEID: Force Upgrade flag set to {0}", Service.SELLATIAMobileClient.ForceAppUpgrade);
                    Service.LocalCache.Settings.ForcedUpgradeVersion = Service.LocalCache.CurrentAppVersion;
                }


                return newDeviceId;

            }
            catch (SELLATIA.MobileSDK.SELLATIAMobileException ex)
            {

                LogManager.LogException(ex, string.Format("SETDEVICEID SELLATIA error: {0}", ex.ToString()));
                return deviceId;
            }
            catch (Exception ex)
            {

                LogManager.LogException(ex, string.Format ("SetDeviceId error: {0}", ex.ToString ()));
                return deviceId;
            }
            finally
            {

                if (semaphoreSlimSetDeviceId.CurrentCount == 0)
                {
                    semaphoreSlimSetDeviceId.Release();
                    LogManager.ShowDebug("SETDEVICEID: Released Lock");
                }
            }
        }

        public async Task<string> GetMembershipNumberFromDeviceID(int deviceId)
        {

            string MembershipNumber = await Service.SELLATIAMobileClient.Session.GetMembershipNumberFromDeviceID(
                settings.DeviceId,
                GetDevicePlatformCode(),
                Service.LocalCache.PhoneModel,
                App.XDevice.FirmwareVersion,
                App.XDevice.Display.Width,
                App.XDevice.Display.Height,
                1, // ?? Set to 1
                Service.LocalCache.settings.PushToken,
                Service.LocalCache.CurrentAppVersion
            );

            LogManager.ShowDebug(string.Format("MEMBERSHIP ID has been set to: {0}", MembershipNumber));

            return MembershipNumber;


        }


        //Calls the SELLATIAMobileClient DevicePlatformCode property and passes a code to identify our platform
        public string GetDevicePlatformCode()
        {

            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.iOS:
                    return "iPh";
                case Xamarin.Forms.Device.Android:
                    return "And";
                default:
					// Windows UAP / TizenUAP == "Uwp"
                    return "Uwp";
            }
        }

        //pass in the ID number, and return back the assistance center. We want to get the phone number to call
        public AssistanceCenter GetAssistanceCenter (int id)
        {
            AssistanceCenter ac = db.Table<AssistanceCenter> ().FirstOrDefault (t => t.CenterID == id);

            if( ac == null )
                LogManager.ShowDebug(string.Format("No AssistanceCenter found for the CenterID = {0}", id));
            
            return ac;
        }

        //the first max assistance centers, in stored order
        public List<AssistanceCenter> GetAssistanceCenters(int max)
        {
            return db.Table<AssistanceCenter>().Take(max).ToList();
        }

        public List<Clinic_ORM> GetClinics()
        {
            return db.Table<Clinic_ORM>().OrderBy(v => v.ClinicName).ToList();
        }

        public List<TravelItinerarySegment_ORM> GetTravelItinerary()
        {
            return db.Table<TravelItinerarySegment_ORM>().OrderBy(v => v.StartDate).ToList();
        }

        // Read only access
        public Settings Settings
        {
            get
            {
                Xamarin.Forms.Application.Current.SavePropertiesAsync();

                return settings;
            }
        }

        #endregion



        #region Booleans


        public bool CurrentLocationSet
        {
            get { return CurrentLocation.Country != null && !string.IsNullOrEmpty(CurrentLocation.Country.CountryCode); }
        }

        public bool PhysicalLocationSet
        {
            get { return !string.IsNullOrEmpty(CurrentLocation.PhysicalCountryCode); }
        }

        public bool DeviceIdSet
        {
            get { return settings.DeviceId != 0; }
        }

        public bool UserLoggedIn
        {
            get { return CurrentUser != null; }
        }


        public bool UserLoggedInUsingEmail
        {
            get { return this.UserLoggedIn && !string.IsNullOrEmpty(this.Settings.SavedLoginEmail); }
        }
        public bool UserLoggedInUsingMembershipId
        {
            get { return this.UserLoggedIn && string.IsNullOrEmpty(this.Settings.SavedLoginEmail); }
        }

        public bool UserHasProfile
        {
            get { return (!string.IsNullOrEmpty(Service.LocalCache.Settings.IndividualID)); }
        }


        public bool CurrentLocationAllowsCallingAssistanceCenter
        {
            get
            {
                return (!string.IsNullOrEmpty(Service.LocalCache.CurrentLocation?.DialNumber) && Service.LocalCache.CurrentLocation.DialNumber.ToLower() != "null");
            }
        }

        //Check and see if the user has all their profile information
        public bool UserHasIncompletedProfile
        {
            get
            {

                if (!Service.LocalCache.UserCanCreateProfile)
                    return false;

                //When we first log in, if we don't have profile information, we need to show the Welcome text
                if (!UserHasProfile)
                    return true;

                UserProfile profile = Service.LocalCache.CurrentUser.Profile;

                if (string.IsNullOrEmpty(profile.FirstName))
                    return true;

                if (string.IsNullOrEmpty(profile.LastName))
                    return true;

                if (string.IsNullOrEmpty(profile.MobileNumber))
                    return true;

                if (string.IsNullOrEmpty(profile.EmailAddress))
                    return true;

                if (profile.CountryOfResidence == 0)
                    return true;

                return false;
            }
        }

        public bool UserHasTravelTacker
        {
            get
            {
                return Service.LocalCache.CurrentUser.Membership.TravelTracker;
            }
        }


        /// <summary>
        /// User can create a profile if they have TravelTracker on or they are not using travel
        /// tracker, but logged in via email address.
        /// </summary>
        public bool UserCanCreateProfile
        {
            get
            {
                return Service.LocalCache.UserHasTravelTacker || (this.UserHasTravelTacker == false && Service.LocalCache.UserLoggedInUsingEmail == true);
            }
        }


        /// <summary>
        /// Is the profile valid? If all key profile field values are populated on
        /// the server, it's true; otherwise it's false.
        /// </summary>
        public bool UserHasCompletedProfile
        {
            get
            {

                if (!UserHasProfile)
                    return false;

                UserProfile profile = Service.LocalCache.CurrentUser.Profile;

                if (string.IsNullOrEmpty(profile.FirstName))
                    return false;

                if (string.IsNullOrEmpty(profile.LastName))
                    return false;

                if (string.IsNullOrEmpty(profile.MobileNumber))
                    return false;

                if (string.IsNullOrEmpty(profile.EmailAddress))
                    return false;

                if (profile.CountryOfResidence <= 0)
                    return false;

                return true;
            }
        }

        //This returns the currently used device ID sent in
        //the SetDeviceInfo method
        public string CodeVerifier
        {
            get
            {
                return DependencyService.Get<IDevice>().DeviceId;
            }
        }

        public bool HasAccessToken
        {
            get { return Service.SELLATIAMobileClient.Authenticated; }
        }

        #endregion

		public string CurrentAppVersion 
		{
			get { 
                int appMajorVersion = 0;
                
                var fullAppVersion = DependencyService.Get<IAppService> ().Version.Split ('.');

                // Major versions of 10 and above are reported 5 lower
                if (int.TryParse(fullAppVersion[0], out appMajorVersion) && appMajorVersion >= 10)
                {
                    appMajorVersion -= 5;
                }

                string suffix = "";

                #if DEV
                    suffix = "";
                #endif

                return String.Format("{0}.{1}.{2}.{3}{4}", appMajorVersion, fullAppVersion[1], fullAppVersion[2], fullAppVersion[3], suffix);
			} 
		}

		public string PhoneModel 
		{ 
			get { 
				return App.XDevice.Name == "Simulator" ? DependencyService.Get<IAppService>().DeviceVersion : App.XDevice.Name;
			} 
		}         	

        // ------------------
        // ALERTS SYNC
        // ------------------



        public bool AlertsSyncing { get; set; }

        public bool AlertsError { get; set; }

        public bool CurrentlyInChat { get; set; }
        // ------------------
        // Country ALERTS SYNC
        // ------------------

        public bool CountryAlertsSyncing { get; set; }

        public bool CountryAlertsError { get; set; }

        // Syncs the data for the memberno, your device, your language, and your ios profile

        public async Task RunSync(System.Threading.CancellationToken token)
        {
            try
            {
                SetFullSyncRetry();
                //Assuming we have a network and a device id
                if (Service.NetworkService.IsConnected() && Service.LocalCache.DeviceIdSet)
                {
                    await Task.Run(async () =>
                    {
                        // Were we told to Cancel?
                        token.ThrowIfCancellationRequested();

                        await RunSync();

                    }, token);
                }
                else
                {
                    string reason = "No Network";

                    if (!Service.LocalCache.HasAccessToken)
                        reason = "No AccessToken";

                    if (!Service.LocalCache.DeviceIdSet)
                        reason = "No DeviceId";

                    Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, String.Format("DataSync", "Cancel - {0}", reason));

                    LogManager.ShowDebug("DataSync cancel {0} so waiting for retry date of {1}", reason, Service.LocalCache.Settings.NextFullSyncDate);
                }

                //Need to send this final message wherever we get a chance to stop the background task.
                MessagingCenter.Send<StopSyncTaskMessage>(new StopSyncTaskMessage(), "StopSyncData");

            }
            catch (System.Exception exc)
            {
                LogManager.ShowDebug("DATASYNC - Error on Data Sync: {0}", exc.ToString());
                MessagingCenter.Send<StopSyncTaskMessage>(new StopSyncTaskMessage(), "StopSyncData");
            }


        }

        //Syncronize Data called from app start and periodically from a timer, and before the background services close.
        //Wait on a semaphore lock until a full sync finishes
        public async Task RunSync()
        {
            try
            {
                LogManager.ShowDebug("DATASYNC - In RUN SYNC");

                await semaphoreSlimSetDeviceId.WaitAsync();

                if (PushNotificationService.SemaphoreSlimProcessLocationBasedAlert.CurrentCount == 0)
                {
                    //We don't want to start a sync that updates local alerts if we are in the process of 
                    //getting a location alert
                    LogManager.ShowDebug("RunSync Cancelled because Processing Alert");
                    return;
                }

                if (!Service.NetworkService.IsConnected())
                {
                    //We don't want to start a sync if we don't have a network
                    LogManager.ShowDebug("RunSync Cancelled because no Network");

                    return;
                }

                if (!DeviceIdSet)
                {
                    return;
                }

                //Before we exit this routine, we need to update the currentUser.Membership with the newest data
                if (CurrentUser != null && CurrentUser.MembershipNumber != null)
                {

                    MembershipInfo membershipInfo = await Service.SELLATIAMobileClient.Session.GetMembershipInfo(CurrentUser.MembershipNumber, CurrentUser.Locale, Service.LocalCache.CurrentAppVersion);

                    //The membership ID has been deleted - we need to logout and delete the DeviceID
                    if (membershipInfo == null)
                    {
                        Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "Membership No Longer Valid", CurrentUser.MembershipNumber, this.settings.DeviceId);

                        LogManager.ShowDebug("DATASYNC - Membership no longer valid - LOGOUT {0}", CurrentUser.MembershipNumber);
                        App.ShowLoginPage();
                        return;
                    }

                    //The Membership DATA has been deleted/expired/moved - we need to logout and delete the DeviceID
                    if (membershipInfo.ForceLogout)
                    {
                        Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "Forced Logout", CurrentUser.MembershipNumber, this.settings.DeviceId);

                        LogManager.ShowDebug("DATASYNC - Membership set to force LOGOUT - {0}", CurrentUser.MembershipNumber);
                        App.ShowLoginPage();
                    }





                    CurrentUser.Membership = membershipInfo;


                    SetAssistanceCenter();


                    //Get the User Profile
                    if (Service.LocalCache.UserHasProfile)
                    {
                        LogManager.ShowDebug("DATASYNC - Get User Profile for: {0}", Service.LocalCache.Settings.IndividualID);

                        try
                        {
                            //The GET profile call requires both the individualId and the deviceId
                            CurrentUser.Profile = await Service.LocalCache.GetUserProfile();
                        }
                        catch (Exception exc)
                        {
                            LogManager.LogException(exc, "DATASYNC - Error on Get User Profile");
                        }
                    }

                }

                //Get the content, countries, clinics, terms, policy, membership


                try
                {
                    //We need to await this, so we don't hit the sever concurrently multiple times.
                    await SynchronizeContent(settings.CurrentInterfaceLanguage); 

                }
                catch (Exception exc)
                {
                    LogManager.LogException(exc, "DATASYNC - Error on SynchronizeContent");
                }



                //Mark the last sync date for later retrieval
                Settings.LastFullSyncDate = DateTime.Now.ToUniversalTime();
                Settings.NextFullSyncDate = DateTime.Now.ToUniversalTime().AddMinutes(1440);
                LogManager.ShowDebug("DATASYNC - Completed at {0}", Settings.LastFullSyncDate.ToLocalTime());
                LogManager.ShowDebug("DATASYNC - RUN SYNC - Next Sync Needed at {0}", Settings.NextFullSyncDate.ToLocalTime());
            }
            catch (Exception exc)
            {
                LogManager.ShowDebug("DATASYNC - Error on RunSync {0}", exc.Message);
                Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "Error on RunSync", exc.Message);

                LogManager.LogException(exc, "Error on RunSync");
            }
            finally
            {
                if (semaphoreSlimSetDeviceId.CurrentCount == 0)
                {
                    semaphoreSlimSetDeviceId.Release();
                    LogManager.ShowDebug("RunSync: Released Lock");
                }
            }
        }

        public async Task<bool> SynchronizeCountryAlerts()
        {
            bool alertLockTaken = false;
            try
            {
                LogManager.ShowDebug("DATASYNC - SynchronizeCountryAlerts Called");

                if (!Service.NetworkService.IsConnected())
                {
                    //We don't want to start a sync if we don't have a network
                    LogManager.ShowDebug("DATASYNC - SynchronizeCountryAlerts NO NETWORK so exiting");

                    return true;
                }

                await semaphoreSlimSyncAlerts.WaitAsync();
                alertLockTaken = true;

                if (semaphoreSlimSyncAlerts.CurrentCount > 0)
                    LogManager.ShowDebug("DATASYNC: SynchronizeCountryAlerts: Locking Country Alert Sync");
                else
                    LogManager.ShowDebug("DATASYNC: SynchronizeCountryAlerts: Waiting on Country Alert Sync Lock:");


                if (!CurrentLocationSet || !Service.LocalCache.UserLoggedIn)
                {
                    return true;
                }


                AlertsError = false;
                AlertsSyncing = true;

                if (CurrentLocation.Country.CountryID == 0)
                    return false;

                List<Country> countries = GetSavedCountries();
                countries.RemoveAll(c => c.CountryID == Service.LocalCache.CurrentLocation.Country.CountryID);
                countries.Insert(0, Service.LocalCache.CurrentLocation.Country);

                if (Service.LocalCache.SelectedLocation.Country != null && Service.LocalCache.SelectedLocation.Country.CountryID > 0)
                {
                    countries.RemoveAll(c => c.CountryID == Service.LocalCache.SelectedLocation.Country.CountryID);
                    countries.Add(Service.LocalCache.SelectedLocation.Country);
                }

                LogManager.ShowDebug(string.Format("DATASYNC - {0} countries found", countries.Count));

                if (CurrentLocation.PhysicalCountryCode.ToLower() != CurrentLocation.Country.CountryCode.ToLower())
                {
                    var physicalCountry = GetCountry(CurrentLocation.PhysicalCountryCode);

                    if (physicalCountry != null)
                        countries.Add(physicalCountry);
                }

                List<Alert> alerts = await Service.SELLATIAMobileClient.Session.GetCountryAlerts(CurrentUser.MembershipNumber, CurrentUser.Membership.MembershipType, Service.LocalCache.Settings.CurrentContentLanguage, countries, true);

                LogManager.ShowDebug(string.Format("DATASYNC - {0} alerts found", alerts.Count));

                var alertOrms = new List<Alert_ORM>();

                foreach (Alert a in alerts)
                {
                    alertOrms.Add(new Alert_ORM()
                    {
                        CountryID = a.CountryID,
                        AlertID = a.AlertID,
                        AlertType = a.AlertType,
                        IsSpecialAdvisory = a.IsSpecialAdvisory,
                        Title = a.Title,
                        Body = a.Body,
                        LiveAt = a.LiveAt,
                        CountryName = Service.LocalCache.GetCountry(a.CountryID).CountryName,
                        DateSort = a.DateSort,
                        isRead = Service.LocalCache.GetAlertReadStatus(a.AlertID),
                        SeverityLevelId = a.SeverityLevelId
                    });
                }

                db.RunInTransaction(() =>
                {
                    db.DeleteAll<Alert_ORM>();

                    db.InsertAll(alertOrms, false);
                });


                Service.LocalCache.settings.LastAlertSyncDate = DateTime.Now.ToUniversalTime();



                AlertsSyncing = false;


                MessagingCenter.Send<SyncStatusMessage>(new SyncStatusMessage("ALERTS_SYNC_COMPLETED"), "Syncing Alerts Complete");

            }
            catch (Exception exc)
            {
                AlertsError = true;
                AlertsSyncing = false;

                MessagingCenter.Send<SyncStatusMessage>(new SyncStatusMessage("ALERTS_SYNC_ERROR_COMPLETED"), "Syncing Alerts Complete");


                LogManager.LogException(exc, "SynchronizeCountryAlerts");

                return false;
            }
            finally
            {
                if (alertLockTaken)
                {
                    semaphoreSlimSyncAlerts.Release();
                    LogManager.ShowDebug("SynchronizeCountryAlerts: Released Lock");
                }
            }

            return true;
        }

        // Returns list of content types and lastsync dates
        public List<ContentType_ORM> GetContentTypeLastSyncDate()
        {
            try
            {
                return db.Table<ContentType_ORM>().ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
                return new List<ContentType_ORM>();
            }
        }

        public void SetFullSyncRetry()
        {
            // If we stop the sync and it hadn't finished, we need to set the date to retry
            Settings.NextFullSyncDate = DateTime.Now.ToUniversalTime().AddMinutes(15);
            LogManager.ShowDebug("DATA SYNC - RETRY DATE SET TO {0}", Service.LocalCache.Settings.NextFullSyncDate);
        }




        public async Task<bool> SynchronizeContent(string locale = "", bool force = false)
        {
            try
            {
                LogManager.ShowDebug("DATA SYNC - SynchronizeContent Called");

                if (!Service.NetworkService.IsConnected())
                {
                    //We don't want to start a sync if we don't have a network
                    LogManager.ShowDebug("DATASYNC - SynchronizeContent NO NETWORK so exiting");

                    return true;
                }

                Service.AnalyticsService.StartTimer();

                //If we didn't pass in a locale, get the from the phone

                if (string.IsNullOrEmpty(locale))
                {
                    locale = Service.Language.GetCurrentCulture().TwoLetterISOLanguageName;

                }

                //Loop through our client ContentType_ORM's and create a list of Synchronize Content
                //so we can send this to the SDK
                List<ContentType> _clientContentTypes = new List<ContentType>();

                foreach (ContentType_ORM c in GetContentTypeLastSyncDate())
                {
                    _clientContentTypes.Add(
                        new ContentType()
                        {
                            Type = c.ContentType,
                            UpdateDate = force ? "2000-01-01" : c.UpdateDate
                        }
                    );
                }

                List<SynchronizeContents> content = await Service.SELLATIAMobileClient.Session.GetUpdatedContent(locale, _clientContentTypes);

                //Now we need to update our DB with the new data, save the content into the control content
                foreach (SynchronizeContents _sc in content)
                {
                    ContentType_ORM _ct = new ContentType_ORM()
                    {
                        ContentType = _sc.contentType,
                        UpdateDate = _sc.timeStamp
                    };

                    //We need to make sure that the save was successful before we update the content.
                    if (UpdateContentType(_ct))
                        UpdateSynchronizedContent(_sc);

                }
                LogManager.ShowDebug("DATA SYNC - Content Types Updated");

                Service.AnalyticsService.Track_AppTimed_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "DataSync", "Content");


                await SynchronizeLanguages();


                return true;

            }
            catch (Exception exc)
            {
                LogManager.LogException(exc, "DATA SYNC - Content Types Update ERROR");
                return false;
            }


        }


        public List<ContentType> GetContentTypesNeedingRefresh(int cachedTimeLimit)
        {
            return db.Table<ContentType>().ToList();
        }


        public async Task<bool> SynchronizeLanguages()
        {
            try
            {
                LogManager.ShowDebug("SynchronizeLanguages Called");

                if (!Service.NetworkService.IsConnected())
                {
                    //We don't want to start a sync if we don't have a network
                    LogManager.ShowDebug("DATASYNC - SynchronizeLanguages NO NETWORK so exiting");

                    return true;
                }

                List<Language> languages = await Service.SELLATIAMobileClient.Session.GetInterfaceLanguages();

                LogManager.ShowDebug(String.Format(" {0} Languages found", languages.Count));

                var languageOrms = new List<Language_ORM>();

                foreach (Language l in languages)
                {

                    languageOrms.Add(new Language_ORM()
                    {
                        CultureCode = l.cultureCode,
                        Name = l.name,
                        Locale = l.locale
                    });
                }


                var rowDelete = db.DeleteAll<Language_ORM>();
                //Insert the latest values
                var recordNumber = db.InsertAll(languageOrms, false);


                LogManager.ShowDebug(String.Format(" {0} Languages inserted in db", recordNumber));

                return true;
            }
            catch (SELLATIA.MobileSDK.HTTPException ex)
            {
                LogManager.LogException(ex);
                return false;
            }
            catch (Exception ex)
            {

                LogManager.LogException(ex);
                return false;
            }

        }


        public async Task<bool> SynchronizeTravelItinerary()
        {
            try
            {
                LogManager.ShowDebug("SynchronizeTravelItinerary Called");

                LogManager.ShowDebug(String.Format("Getting Itinerary from DB For {0}", Service.LocalCache.Settings.IndividualID));

                if (!Service.NetworkService.IsConnected())
                {
                    //We don't want to start a sync if we don't have a network
                    LogManager.ShowDebug("DATASYNC - SynchronizeTravelItinerary NO NETWORK so exiting");

                    return true;
                }

                Service.AnalyticsService.StartTimer();
                // Call the webservice to request itinerary
                List<TravelItinerary> itineraries = await Service.SELLATIAMobileClient.Session.GetTravelItinerary(
                    CurrentUser.Membership.MembershipNumber,
                    Service.LocalCache.Settings.IndividualID);


                LogManager.ShowDebug(String.Format(" {0} Segments found", itineraries.Count));

                var orm = new List<TravelItinerarySegment_ORM>();
                foreach (TravelItinerary itinerary in itineraries)
                {
                    if (itinerary.segments != null)
                    {
                        foreach (TravelItinerarySegment segment in itinerary.segments)
                        {
                            // HACK We should create TravelItinerarySegment_ORM.DepArr rather than this conditional
                            if (segment.depArr.ToUpper() != "A") // Client only understands departures
                            {
                                orm.Add(new TravelItinerarySegment_ORM(segment));
                            }
                        }
                    }
                }

                //Delete all the old values
                var rowDelete = db.DeleteAll<TravelItinerarySegment_ORM>();
                //Insert or replace the old values with the latest
                var recordNumber = db.InsertOrReplaceAll(orm);


                LogManager.ShowDebug(String.Format(" {0} Segments inserted in db", recordNumber));

                Service.AnalyticsService.Track_AppTimed_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "DataSync", "Itinerary");
                Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "Synching Itinerary", "Success");


                return true;
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug(ex.Message);
                throw ex;
            }
        }

        public void UpdateSyncStatusMessage(string statusMessage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send<SyncStatusMessage>(new SyncStatusMessage(statusMessage), "SyncStatusMessage");
            });
        }



        #region Conversation

        public async Task<bool> SynchronizeConversations(bool includeMessages = false)
        {
            try
            {
                LogManager.ShowDebug("SynchronizeConversations Called");

                if (!Service.NetworkService.IsConnected())
                {
                    LogManager.ShowDebug("DATASYNC - SynchronizeConversations NO NETWORK so exiting");

                    return true;
                }

                LogManager.ShowDebug("Contacting Chat Server");

                List<Conversation> conversationList = await Service.SELLATIAMobileChatClient.Services.GetConversations(Service.LocalCache.Settings.IndividualID, includeMessages);

                LogManager.ShowDebug(String.Format(" {0} Conversations found", conversationList.Count));

                var orm = new List<Conversation_ORM>();

                foreach (Conversation con in conversationList)
                {
                    if (!includeMessages)
                    {
                        Conversation c = GetConversation(con.ConversationId);
                        if (c != null)
                        {
                            con.LastTranscriptEndTime = c.LastTranscriptEndTime;
                        }
                    }

                    orm.Add(new Conversation_ORM(con));
                }

                int recordNumber = 0;
                if (includeMessages)
                {
                    db.InsertOrReplaceAllWithChildren(orm, true);
                }
                else
                {
                    recordNumber = db.InsertOrReplaceAll(orm);
                }

                LogManager.ShowDebug(String.Format(" {0} Conversations inserted in db", recordNumber));


                return true;


            }
            catch (SELLATIA.MobileSDK.Chat.SELLATIAMobileException ex)
            {
                LogManager.ShowDebug("DATASYNC - CHAT - SELLATIAMobileException: {0} ", ex.Message);

                switch (ex.ErrorCode)
                {
                    case "E0001252":
                        //You dont have any Conversations.  Delete what we have locally
                        db.DeleteAll<Conversation_ORM>();
                        return true;
                    default:
                        LogManager.LogException(ex, "SynchronizeConversations error: " + ex.Message);
                        return false;
                }


            }
            catch (Exception ex)
            {
                LogManager.ShowDebug("DATASYNC - CHAT - {0} ", ex.Message);
                LogManager.LogException(ex, "SynchronizeConversations error: " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Conversation  Events


        public async Task<bool> SynchronizeChatConversationEvents(string conversationId)
        {
           
            try
            {
                LogManager.ShowDebug("SynchronizeChatConversationEvents Called");

                if (!Service.NetworkService.IsConnected())
                {
                    LogManager.ShowDebug("DATASYNC - SynchronizeChatConversationEvents NO NETWORK so exiting");

                    return true;
                }

                LogManager.ShowDebug("Contacting Chat Server");

                //This service returns the Conversation details together with all its events
                Conversation conversation = await Service.SELLATIAMobileChatClient.Services.GetConversationDetails(Service.LocalCache.Settings.IndividualID, conversationId);

                LogManager.ShowDebug(String.Format(" {0} Chat Events found", conversation.ChatEvents.Count));

                if (conversation == null || conversation.ChatEvents == null || conversation.ChatEvents.Count == 0)
                    return false;

                Conversation dbConversation = GetConversation(conversationId);
                if (dbConversation == null)
                {

                    LogManager.ShowDebug(" No local conversation found.  updating.. ");

                    UpdateConversation(conversation);
                    return true;
                }
                // only update when the server transcript is newer than the local one
                if (conversation.LastTranscriptEndTime > dbConversation.LastTranscriptEndTime.ToLocalTime())
                {
                   LogManager.ShowDebug(String.Format ("  Transcript time  {0}  and Local time  {1}. Updating..", conversation.LastTranscriptEndTime, dbConversation.LastTranscriptEndTime.ToLocalTime ()));
                    UpdateConversation(conversation);
                    return true;
                }

                LogManager.ShowDebug("No need to update local database");



                //MARK - CHAT - SURVEY - PROCESSING (SURVEYS APPEAR IN conversation.Surveys WHEN THE CONVERSATION STATUS IS SURVEY (1)

                if (conversation.Status == ConversationStatus.SURVEY && conversation.Surveys != null)
                {
                    int surveyCount = Service.LocalCache.db.Table<Survey_ORM>().Where(s => s.ConversationId.Equals(conversation.ConversationId)).Count();
                    if (surveyCount < conversation.Surveys.Count)
                    {
                        LogManager.ShowDebug(String.Format(" Total survey  {0}  and Local Survey  {1}. Updating..", conversation.Surveys.Count, surveyCount));
                        
                        foreach (SurveyDetail survey in conversation.Surveys)
                        {
                            Service.LocalCache.UpdateSurvey(conversation.ConversationId, survey);
                        }
                    }

                }

                return false;


            }
            catch (SELLATIA.MobileSDK.Chat.SELLATIAMobileException ex)
            {
                LogManager.ShowDebug("DATASYNC - CHAT EVENTS - {0} ", ex.Message);

                LogManager.LogException(ex, "SynchronizeChatConversationEvents error: " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug("DATASYNC - CHAT EVENTS - {0} ", ex.Message);
                LogManager.LogException(ex, "SynchronizeChatConversationEvents error: " + ex.Message);
                return false;
            }
        }
        #endregion
        #region Alert Sync

        //alerts listed in CountriesAlerts
        public List<Alert_ORM> GetCountryAlerts(Country country)
        {
            try
            {
                return db.Table<Alert_ORM>().Where(t => t.CountryID == country.CountryID).OrderByDescending(x => x.DateSort).ForEach(a => a.isRead = GetAlertReadStatus(a.AlertID)).ToList();
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug(ex.Message);
                return new List<Alert_ORM>();
            }
        }



        //returns the alerts for the user's saved countries
        public List<Alert_ORM> GetSavedCountryAlertsBackup()
        {
            //First get a list of the user's saved countries, including their current location
            //We need to make sure we only add the users countrycode once
            //due to limitations in web service

            var countries = GetSavedCountries();

            if (countries.Where(a => a.CountryID == Service.LocalCache.CurrentLocation.Country.CountryID).FirstOrDefault() == null)
            {
                countries.Add(Service.LocalCache.CurrentLocation.Country);
            }

            List<Alert_ORM> alerts = new List<Alert_ORM>();

            foreach (var country in countries)
            {
                alerts.AddRange(XLabs.IEnumerableExtensions.ForEach(db.Table<Alert_ORM>().Where(a => a.CountryID == country.CountryID).ToList(), obj => obj.isRead = GetAlertReadStatus(obj.AlertID)));
            }

            return alerts.OrderByDescending(x => x.DateSort).ToList();
        }

        public List<Alert_ORM> GetSavedCountryAlerts()
        {
            try
            {
              

                List<Alert_ORM> alerts = new List<Alert_ORM>();

                alerts.AddRange(XLabs.IEnumerableExtensions.ForEach(db.Table<Alert_ORM>().ToList(), obj => obj.isRead = GetAlertReadStatus(obj.AlertID)));

                   

                return alerts.OrderByDescending(x => x.DateSort).ToList();
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug("Error getting Saved Country Alerts {0}", ex.ToString());
                throw ex;
            }



        }

        public List<Alert_ORM> GetSavedCountriesAlertsList()
        {
            try
            {
                //  needed seperate method because the data was filtered by saved countries which is now not reflecting in country alerts page. so only after switch to alerts page refereshing(cyling alert list) is working fine.

                var countries = GetSavedCountries();

                countries.RemoveAll(c => c.CountryID == Service.LocalCache.CurrentLocation.Country.CountryID);
                countries.Insert(0, Service.LocalCache.CurrentLocation.Country);

                List<Alert_ORM> alerts = new List<Alert_ORM>();

                foreach (var objCountry in countries)
                {
                    alerts.AddRange(XLabs.IEnumerableExtensions.ForEach(db.Table<Alert_ORM>().Where(x => x.CountryID == objCountry.CountryID).ToList(), obj => obj.isRead = GetAlertReadStatus(obj.AlertID)));
                }

                return alerts.OrderByDescending(x => x.DateSort).ToList();
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug("Error getting Saved Country Alerts {0}", ex.ToString());
                throw ex;
            }



        }

        //returns the alert data for a specific alertid in the alert database
        public Alert_ORM GetAlert(int id)
        {

            try
            {
                return db.Get<Alert_ORM>(t => t.AlertID == id);
            }
            catch (System.InvalidOperationException ex)
            {
                //No match found
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //mark the alert as read so the unread alert icon goes away
        public bool MarkAlertRead(Alert_ORM alert)
        {
            try
            {
                db.InsertOrReplace(new AlertReadStatus_ORM() { AlertID = alert.AlertID, IsRead = true });
                return true;
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug("Error marking alert as read {0}", ex.ToString());
                return false;
            }

        }

        public bool GetAlertReadStatus(int alertId)
        {
            try
            {
                return db.Get<AlertReadStatus_ORM>(alertId)?.IsRead ?? false;
            }
            catch (System.InvalidOperationException ex)
            {
                //Entry not found
                return false;
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug("Error getting alert read status {0}", ex.ToString());
                return false;
            }

        }

        public void ClearAllAlerts()
        {
            var rows = db.DeleteAll<Alert_ORM>();
            LogManager.ShowDebug("ALERTSCLEARED: {0}", rows); 
        }

        public void AddColumnAlerts()
        {
            try
            {

                db.ExecuteScalar<int>("ALTER TABLE Alerts ADD COLUMN SeverityLevelId NUMERIC;");
            }
            catch (Exception ex)
            {

            }
        }

        public bool AddAlert(Alert_ORM alert)
        {
            try
            {
                Alert_ORM readAlert = db.Find<Alert_ORM>(t => t.AlertID == alert.AlertID);

                //If the alert doesnt exist, add it and update the alert list
                if (readAlert == null)
                {
                    db.RunInTransaction(() =>
                    {
                        db.Insert(alert);
                    });

                }

                MessagingCenter.Send<SyncStatusMessage>(new SyncStatusMessage("ALERTS_SYNC_COMPLETED"), "Syncing Alerts Complete");

                return true;
            }
            catch (Exception )
            {
                return false;
            }

        }

        public async Task<bool> CountryAlertSync(Country country)
        {
            bool countryAlertLockTaken = false;
            try
            {
                CountryAlertsError = false;
                CountryAlertsSyncing = true;

                LogManager.ShowDebug("DATASYNC - CountryAlertSync Called");

                if (!Service.NetworkService.IsConnected())
                {
                    //We don't want to start a sync if we don't have a network
                    LogManager.ShowDebug("DATASYNC - CountryAlertSync NO NETWORK so exiting");

                    return true;
                }

                await semaphoreSlimSyncAlerts.WaitAsync();
                countryAlertLockTaken = true;

                if (semaphoreSlimSyncAlerts.CurrentCount > 0)
                    LogManager.ShowDebug("DATASYNC: CountryAlertSync: Locking Country Alert Sync");
                else
                    LogManager.ShowDebug("DATASYNC: CountryAlertSync: Waiting on Country Alert Sync Lock:");

                List<Country> countries = new List<Country>();

                if (country != null && country.CountryID > 0)
                {
                    countries.Add(country);
                }

                LogManager.ShowDebug(String.Format("DATASYNC - {0} countries found", countries.Count));

                List<Alert> alerts = await Service.SELLATIAMobileClient.Session.GetCountryAlerts(CurrentUser.MembershipNumber, CurrentUser.Membership.MembershipType, Service.LocalCache.Settings.CurrentContentLanguage, countries, true);

                LogManager.ShowDebug(String.Format("DATASYNC - {0} alerts found", alerts.Count));

                var alertOrms = new List<Alert_ORM>();

                foreach (Alert a in alerts)
                {
                    alertOrms.Add(new Alert_ORM()
                    {
                        CountryID = a.CountryID,
                        AlertID = a.AlertID,
                        AlertType = a.AlertType,
                        IsSpecialAdvisory = a.IsSpecialAdvisory,
                        Title = a.Title,
                        Body = a.Body,
                        LiveAt = a.LiveAt,
                        CountryName = Service.LocalCache.GetCountry(a.CountryID).CountryName,
                        DateSort = a.DateSort,
                        isRead = Service.LocalCache.GetAlertReadStatus(a.AlertID),
                        SeverityLevelId = a.SeverityLevelId
                    });
                }

                db.RunInTransaction(() =>
                {
                    //Delete the current country alerts
                    db.Table<Alert_ORM>().Delete(t => t.CountryID == country.CountryID);

                    db.InsertAll(alertOrms, false);
                });



                CountryAlertsSyncing = false;

                MessagingCenter.Send<SyncStatusMessage>(new SyncStatusMessage("ALERTS_COUNTRY_SYNC_COMPLETED"), "Syncing Country Alerts Complete");

            }
            catch (Exception exc)
            {
                CountryAlertsError = true;
                CountryAlertsSyncing = false;

                MessagingCenter.Send<SyncStatusMessage>(new SyncStatusMessage("ALERTS_COUNTRY_SYNC_ERROR_COMPLETED"), "Syncing Country Alerts Complete");

                LogManager.LogException(exc, "CountryAlertSync");

                return false;
            }
            finally
            {
                if (countryAlertLockTaken)
                    semaphoreSlimSyncAlerts.Release();
            }

            return true;
        }


        #endregion

        #region Country Sync

        public List<Country> GetCountries(bool addBlankCountry = false)
        {
            try
            {
                List<Country> countries = db.Table<Country>().OrderBy(v => v.CountryName).ToList();

                if (addBlankCountry)
                {
                    var blank = new Country
                    {
                        CountryID = 0,
                        CountryName = " ",
                        TSSCountryID = 0,
                        CountryCode = "",
                        CallingCode = 0,
                        CenterID = 0
                    };

                    countries.Insert(0, blank);
                }

                return countries;
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug(ex.Message);
                return new List<Country>();
            }
        }

        public List<Country> GetSavedCountries()
        {
            return db.Table<Country>().OrderBy(v => v.CountryName).Where(v => v.Favorite == true).ToList();
        }

        /// <summary>
        /// Search a list of Countries For a CountryId
        /// return the Country object or null if not found
        /// </summary>
        public Country GetCountry(int id)
        {
            Country c = db.Table<Country>().FirstOrDefault(t => t.CountryID == id);

            if (c == null)
                LogManager.ShowDebug(String.Format("No Country found for the CountryID = {0}", id));

            return c;

        }


        /// <summary>
        /// Search a list of Countries For a Country Code
        /// retrun the Country object or null if not found
        /// </summary>
        public Country GetCountry(string countryCode)
        {

            if (string.IsNullOrEmpty(countryCode))
                return null;

            Country c = db.Table<Country>().FirstOrDefault(t => t.CountryCode.ToLower() == countryCode.ToLower());

            if (c == null)
                LogManager.ShowDebug(String.Format("No Country found for the CountryCode = {0}", countryCode));

            return c;
        }


        public bool UpdateSavedCountryFlag(Country country)
        {
            try
            {
                int result = db.Execute("Update Country set Favorite = ? where CountryId = ?", country.Favorite == true ? 1 : 0, country.CountryID);
                App.SetDataRefresh(Constants.TAB_DASHBOARD, true);
                App.SetDataRefresh(0, true);
                return result > 0 ? true : false;
            }
            catch (Exception error)
            {
                LogManager.ShowDebug("Failed while updating the country for CountryCode = {0} {1} ", country.CountryCode, error.Message);
                return false;
            }

        }

        public Dictionary<int, string> GetCountriesList()
        {
            return db.Table<Country>().OrderBy(v => v.CountryName).ToList().ToDictionary(x => x.CountryID, x => x.CountryName);
        }

        #endregion


        #region Membership Benefits

        public List<TermsAndConditions> GetTermsAndConditions()
        {
            return db.Table<TermsAndConditions>().OrderBy(v => v.SectionID).ToList();
        }

        public List<PrivacyPolicy> GetPrivacyPolicy()
        {
            return db.Table<PrivacyPolicy>().OrderBy(v => v.SectionID).ToList();
        }

        public MembershipBenefits GetMembershipBenefits(string membershipType)
        {
            return db.Get<MembershipBenefits>(t => t.MembershipType == membershipType);
        }

        #endregion




        #region Sync Support Methods


        public bool UpdateContentType(ContentType_ORM contentType)
        {

            LogManager.ShowDebug("DATASYNC - Updating Content Type Sync Date for {0}", contentType.ContentType);

            return db.InsertOrReplace(contentType) == 1;

        }

        //Add or Replace content in our sqlite database based on the sync key
        public int UpdateSynchronizedContent(SynchronizeContents content)
        {
            int recordsModified = 0;

            //Convert our Synchronize Content into JSON for the Generic insert
            string jsonContent = "";
            jsonContent = content.content.ToString();

            LogManager.ShowDebug("DATASYNC - Updating Content for Type: {0}", content.contentType);

            List<Country> savedCountries;

            switch (content.contentType)
            {
                case "AssistanceCenter":
                    recordsModified = SaveContent<AssistanceCenter_ORM>(jsonContent);

                    //However, if we are changing our dial to and Assistance Center Name for the current country, we need to update this
                    //as well
                    UpdateAssistanceCenterNumber();
                    break;
                case "Country":
                        savedCountries = GetSavedCountries();

                        LogManager.ShowDebug("DATASYNC - {0} Saved Countries Found", savedCountries.Count);

                        //Put the Saved Countries back into the Database after the generic load

                        recordsModified = SaveContent<Country_ORM>(jsonContent);

                        foreach (Country country in savedCountries)
                            UpdateSavedCountryFlag(country);


                        LogManager.ShowDebug("DATASYNC - Countries Updated: {0}", recordsModified);

                    break;
                case "Clinic":
                        recordsModified = SaveContent<Clinic_ORM>(jsonContent);
                        break;
                case "TermsAndConditions":
                    //Get the current SyncDate of the TermsAndConditions
                    LogManager.ShowDebug("DATASYNC - Terms Publish Date =: {0}", content.timeStamp);
                    var termsPublishDateTime = Convert.ToDateTime(content.timeStamp);

                    if (termsPublishDateTime > settings.TermsPublishedDateTime)
                    {
                        LogManager.ShowDebug("DATASYNC - Terms and Conditions are Newer - set flag to prompt");
                        settings.HasAcceptedTerms = false; //We want to ask the user to update

                        //Set this kind so SqlLite will save it back to the test correctly
                        settings.TermsPublishedDateTime = new DateTime(termsPublishDateTime.Ticks, DateTimeKind.Utc);

                        Device.BeginInvokeOnMainThread(async () => {
                            await App.ShowTermsIfNeeded (true);
                        });
                    }
                    recordsModified = SaveContent<TermsAndConditions_ORM>(jsonContent);
                    break;
                case "PrivacyPolicy":
                    recordsModified = SaveContent<PrivacyPolicy>(jsonContent);
                    break;
                case "MembershipBenefits":
                    recordsModified = SaveContent<MembershipBenefits>(jsonContent);
                    break;
                case "LanguageResource":
                    recordsModified = SaveContent<AppMessage_ORM>(jsonContent);
                    break;
                default:
                    break;
            }

            LogManager.ShowDebug(String.Format("Saved {0} {1}", recordsModified, content.contentType));
            return recordsModified;
        }



        // This method can deserialize the json object and then save its
        // values based on the title (key or table name) and values (value) passed in
        private int SaveContent<T>(string content)
        {

            try
            {
                var deserialized = Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(content);

                // Removing all here in case IDs change
                db.DeleteAll<T>();
                return db.InsertOrReplaceAll(deserialized);
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug(String.Format("Error Syncing {0} {1}", typeof(T).ToString(), ex.Message));
                throw ex;
            }


        }

        /// <summary>
        /// If the country center ID has changed update the assistance center number
        /// </summary>
        private void UpdateAssistanceCenterNumber()
        {

            if (Service.LocalCache.CurrentLocation == null)
                return;

            if (Service.LocalCache.CurrentLocation.Country == null)
                return;

            if (Service.LocalCache.CurrentLocation.Country.CenterID <= 0)
                return;

            AssistanceCenter assistanceCenter = GetAssistanceCenter(Service.LocalCache.CurrentLocation.Country.CenterID);

            if (assistanceCenter != null)
            {
                CurrentLocation.AssistanceCenterName = assistanceCenter.CenterName;

                if (Service.LocalCache.UserLoggedIn &&
                    !String.IsNullOrEmpty(CurrentUser.Membership.DedicatedLineNumber) && assistanceCenter.CenterID > 0)
                {
                    CurrentLocation.DialNumber = CurrentUser.Membership.DedicatedLineNumber;
                }
                else
                {
                    CurrentLocation.DialNumber = assistanceCenter.PhoneNumber;
                }
            }
        }

        #endregion

        #region Location Sync

        public Task<bool> LogoutCurrentUser()
        {
            try
            {
                LogManager.ShowDebug("LocalDataRepo - LogOutCurrentUser");

                ChatService.Instance.EndLiveChatConversation();

                Service.LocalCache.Settings.ProcessConversationId = String.Empty;
                Service.LocalCache.ClearConversationData();

                Service.LocalCache.settings.SavedPIN = "";
                Service.LocalCache.settings.SavedLoginPassword = "";
                Service.LocalCache.settings.SecurityAnswer = "";
                Service.LocalCache.Settings.ChatInactivityStartTime = DateTime.MinValue;
                Service.LocalCache.Settings.LastPasswordUpdatedDate = DateTime.MinValue;
                Service.LocalCache.Settings.LastSecurityQuestionUpdatedDate = DateTime.MinValue;
                Service.LocalCache.Settings.LastCredentialChangeDate = DateTime.MinValue;
                App.changeTabFrom = Enums.ChangeTabSource.NoAction;

                if (Service.NetworkService.IsConnected())
                {
                    var logoutUser = Service.SELLATIAMobileClient.Session.LogoutUser();
                    if (logoutUser != null && logoutUser.Id > 0)
                    {
                        Service.LocalCache.CurrentUser = null;
                        PushNotificationService.ClearPushToken();
                        //We need to call an update to device so that the backend can update what we need it to
                        Device.BeginInvokeOnMainThread(async () => { await SetDeviceId(true); });
                    }
                }
                else
                {
                    Service.LocalCache.CurrentUser = null;
                }
            }
            catch (Exception ex)
            {
                Service.LocalCache.CurrentUser = null;
            }

            Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_UIAction, "Logout");

            return Task.FromResult(true);
        }

        public async Task SetCurrentUser(User user)
        {
            string loginType = "Email Address";

            CurrentUser = user;

            if (!Service.LocalCache.UserHasProfile)
            {
                //Default this to off when we don't really have the data we need here.
                this.Settings.LocationFinder = false;
            }

            //We need to set this value so we pop up the profile screen the first time we log in after starting the app
            Service.LocalCache.Settings.ShowProfilePromptOnLogin = Service.LocalCache.UserHasIncompletedProfile;


            if (CurrentLocation != null)
            {
                GetCountry(CurrentLocation.PhysicalCountryCode);
            }          

            LogManager.ShowDebug("SetCurrentUser: Setting assistance center");
            Service.LocalCache.SetAssistanceCenter();

			//This must top to date with server side so Users Custom Menu appears correctly
            UpdateCompanyResources(user.Membership.CompanyResources);
            
            await Service.AnalyticsService.SetCustomDimensions();

            //Track UserProperties here
            Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_UIAction, "Login", loginType);

            await CrossPushNotification.Current.RegisterForPushNotifications();


            if (string.IsNullOrEmpty(Service.LocalCache.settings.PushToken))
                await Service.LocalCache.SetDeviceId(Service.LocalCache.settings.DeviceId, false);
            
        }


        /// <summary>
        /// Replaces the locally stored Company Resources (custom menus)
        /// with those from the Membership object.
        /// </summary>
        private bool UpdateCompanyResources(List<CustomMenu> customMenu)
        {
            if (customMenu == null)
                return false;

            //We need to clear out all our old custommenus
            try
            {

                var newCustomMenu = new List<CustomMenu_Mapper>();

                foreach (CustomMenu cm in customMenu)
                {
                    newCustomMenu.Add(new CustomMenu_Mapper(cm));
                }

                //Update the company resources with the newest data
                db.DeleteAll<CustomMenu_Mapper>();
                db.InsertAll(newCustomMenu.ToList(), true);


                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        //This is called any time the app resumes..
        public void SetAssistanceCenter()
        {
            Country country = CurrentLocation == null || CurrentLocation.PhysicalCountryCode == null ? null : GetCountry(CurrentLocation.PhysicalCountryCode);

            AssistanceCenter assistanceCenter = null;

            if (country != null)
            {
                assistanceCenter = GetAssistanceCenter(country.CenterID);
            }

            if (assistanceCenter == null)
            {
                //DEFAULT ASSISTANCE CENTER GOES HERE
                assistanceCenter = new AssistanceCenter()
                {
                    PhoneNumber = Phrases.DEFAULT_AssistanceCenterNumber,
                    CenterName = Phrases.DEFAULT_AssistanceCenterName
                };
            }

            if (CurrentLocation != null)
            {
                CurrentLocation.AssistanceCenterName = assistanceCenter.CenterName;
                if (Service.LocalCache.UserLoggedIn &&
                    !String.IsNullOrEmpty(CurrentUser.Membership.DedicatedLineNumber) && assistanceCenter.CenterID > 0)
                {
                    CurrentLocation.DialNumber = Service.LocalCache.CurrentUser.Membership.DedicatedLineNumber;
                }
                else
                {
                    CurrentLocation.DialNumber = assistanceCenter.PhoneNumber;
                }

                CurrentLocation = CurrentLocation; // Store settings


                LogManager.ShowDebug("LOCALDATAREPO: SetAssistanceCenter: Current Assistance Center Set to {0}", CurrentLocation.AssistanceCenterName);
                LogManager.ShowDebug("LOCALDATAREPO: SetAssistanceCenter: Current Assistance Center # to {0}", CurrentLocation.DialNumber);


            }
        }

        /// <summary>
        /// Used at app start to update what country we are in
        /// </summary>
        /// <param name="country">Country.</param>
        public void SetPhysicalCountry(Country country)
        {
            try
            {
                if (!string.IsNullOrEmpty(CurrentLocation.PhysicalCountryCode) && country.CountryCode.ToLower() == CurrentLocation.PhysicalCountryCode.ToLower())
                {
                    LogManager.ShowDebug("LOCALDATAREPO: Set physical country called, but it has not changed. Exiting: {0}", CurrentLocation.Country.CountryName);
                    SetAssistanceCenter();
                    return;
                }

                LogManager.ShowDebug("LOCALDATAREPO: Setting Physical Country to {0}", country.CountryName);

                SetUserSelectedLocation(country);

                LogManager.ShowDebug("LOCALDATAREPO: Current location is not set so Country Set to Physical Country {0}", country.CountryName);

                SetAssistanceCenter();

                LogManager.ShowDebug("LOCALDATAREPO: Physical Country Set to {0}", CurrentLocation.PhysicalCountryCode);

                MessagingCenter.Send<GenericTaskMessage>(new GenericTaskMessage(), "AssistanceCenterChanged");

                Task.Run(async () => await Service.LocalCache.SetDeviceId(Service.LocalCache.settings.DeviceId, false));
                


                MessagingCenter.Send<GenericTaskMessage>(new GenericTaskMessage(), "PhysicalCountryChanged");

            }
            catch (Exception ex)
            {

                LogManager.LogException(ex, "LOCALDATAREPO: Error Setting Physical Country");
            }

        }


        /// <summary>
        /// This triggers when we get a new location from the sdk
        /// </summary>
        /// <param name="country">Country.</param>
        public void SetUserSelectedLocation(Country country, bool gpsAcquired = false)
        {
            try
            {
                
                Location loc = CurrentLocation;

                loc.Country = country;
                //Our location for temporarily changing the country is the same as the physical location (Normally GPS)
                loc.GPSAcquired = gpsAcquired;
                loc.PhysicalCountryCode = country.CountryCode.ToLower();

                CurrentLocation = loc;

                MessagingCenter.Send<GenericTaskMessage>(new GenericTaskMessage(), "SelectedCountryChanged");

                App.SetDataRefresh(Constants.TAB_DASHBOARD, true);


                Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "Set Current Country", gpsAcquired.ToString());


            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "LOCALDATAREPO: Error SetUserSelectedLocation");

            }



        }

        /// <summary>
        /// This triggers when we get a new location from the sdk
        /// </summary>
        /// <param name="country">Country.</param>
        public void SetSearchSelectedLocation(Country country, bool gpsAcquired = false)
        {
            Location loc = SelectedLocation;

            loc.Country = country;
            //Our location for temporarily changing the country is the same as the physical location (Normally GPS)
            loc.GPSAcquired = gpsAcquired;
            //Only update the physical name if we aren't logged in
            if (!PhysicalLocationSet)
                loc.PhysicalCountryCode = country.CountryCode.ToLower();

            SelectedLocation = loc;

            Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "Set Current Country", gpsAcquired.ToString());
        }

        public async Task<UserProfile> GetUserProfile()
        {

            try
            {


                if (Service.LocalCache.UserHasProfile && Service.NetworkService.IsConnected())
                {
                    LogManager.ShowDebug("LOCALDATAREPO: GET User Profile for: {0}", Service.Settings.IndividualID);

                    UserProfile profile = await Service.SELLATIAMobileClient.Session.GetUserProfile(
                        App.XDevice.HardwareVersion,
                        App.XDevice.FirmwareVersion,
                        Service.LocalCache.CurrentAppVersion);


                    LogManager.ShowDebug("LOCALDATAREPO: GET User Profile found profile. {0}, {1}, {2}", profile.FirstName, profile.LastName, profile.EmailAddress);
                    LogManager.ShowDebug("LOCALDATAREPO: GET User Profile found profile. Country is: {0}", profile.CountryOfResidence);
                    LogManager.ShowDebug("LOCALDATAREPO: GET User Profile found profile. Modified at: {0}", profile.ModifiedAt);
                    
                    Service.Settings.CountryOfResidence = Service.LocalCache.GetCountry(profile.CountryOfResidence)?.CountryCode;
                    
                    LogManager.ShowDebug("LOCALDATAREPO: Updated Country of Residence to {0}");

                    return profile;
                }
                else
                {
                    return Service.LocalCache.CurrentUser.Profile;
                }
            }
            catch (SELLATIA.MobileSDK.SELLATIAMobileException ex)
            {
                throw new Exception(ex.ErrorSummary);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region App Messages


        public string GetLanguageText(string key)
        {
            try
            {
                return db.Get<AppMessage_ORM>(key).MessageContent;
            }
            catch (System.InvalidOperationException ex)
            {
                //Entry not found
                return string.Empty;
            }
        }

        #endregion


        #region Language Methods

        public List<Language> GetInterfaceLanguages(string defaultLanguageCode = "en")
        {
            List<Language_ORM> orm = db.Table<Language_ORM>().OrderBy(v => v.Name).ToList();

            List<Language> langs = new List<Language>();

            foreach (Language_ORM l in orm)
            {
                langs.Add(new Language { locale = l.Locale, name = l.Name, cultureCode = l.CultureCode });
            }
            if (langs.Count == 0)
            {
                langs.Add(new Language{ cultureCode = "en-US", locale = "en", name = "English" });
            }

            return langs;
        }

        public Language GetLanguage(string languageCode)
        {
            if (String.IsNullOrEmpty(languageCode))
                return null;

            Language_ORM l = db.Find<Language_ORM>(t => t.Locale.ToLower() == languageCode.ToLower());
            if (l == null)
                return null;

            return new Language { locale = l.Locale, name = l.Name, cultureCode = l.CultureCode };
        }
        #endregion

        #region Chat Methods



        public List<Conversation> GetConversations()
        {
            var cs = new List<Conversation>();
            List<Conversation_ORM> result = db.GetAllWithChildren<Conversation_ORM>();
            if (result != null)
            {
                result.Sort((x, y) => y.CreatedDate.CompareTo(x.CreatedDate));
                LogManager.ShowDebug("Total Conversation {0}", result.Count);
                foreach (var orm in result)
                {
                    cs.Add(orm.ToAPIObject);
                }
            }
            return cs;
        }

        public int GetTotalConversationCount()
        {
            return db.Table<Conversation>().Count();
        }

        public void SaveConversations(List<Conversation> conversations, bool fullRefresh = false)
        {
            var insert = new List<Conversation_ORM>();

            //Clear the database - this will be the only chat cache we will have
            if (fullRefresh && conversations.Count > 0)
            {
                db.DeleteAll<Conversation_ORM>();
                db.DeleteAll<ChatEvent_ORM>();
            }

            foreach (Conversation conv in conversations)
            {
                if (fullRefresh == false)
                {
                    //Just update the chat list because we only have part of the records
                    db.InsertOrReplace(new Conversation_ORM(conv));
                }
                else
                {
                    insert.Add(new Conversation_ORM(conv));
                }
            }
            if (fullRefresh)
            {
                db.InsertOrReplaceAllWithChildren(insert, true);
            }

            LogManager.ShowDebug("Conversation saved to database");
        }

        public void UpdateConversation(Conversation conversation)
        {
            LogManager.ShowDebug("Updating local conversation..");
            var oldCon = db.FindWithChildren<Conversation_ORM>(conversation.ConversationId);
            if (oldCon != null && oldCon.Events != null && oldCon.Events.Count > 0)
            {
                db.Delete(oldCon, true);
            }
            var newCon = new Conversation_ORM(conversation);
            // An answered survey keeps its stored status: the conversation may hold it as it was
            // loaded, before the answer.
            foreach (var survey in newCon.Surveys)
            {
                var stored = oldCon?.Surveys.Find(s => s.SurveyId == survey.SurveyId);
                if (stored != null && stored.SurveyStatus != SurveyStatus.Sent)
                    survey.SurveyStatus = stored.SurveyStatus;
            }
            db.InsertOrReplaceWithChildren(newCon);
        }


        public void UpdateSurvey(string conversationId, SurveyDetail detail)
        {
            if (detail.SurveyStatus == SurveyStatus.INCOMPLETE)
            {
                //Check if local db has survey already
                var localSurvay = db.Find<Survey_ORM>(detail.SurveyId);
                //Ignore if we know the user already shown
                //If we dont do this they might see the same survey multiple times
                if (localSurvay != null)
                {
                    LogManager.ShowDebug("Survey alredy added.. ignore..");
                    return;
                }
            }

            db.InsertOrReplace(new Survey_ORM(conversationId, detail));
        }

        public SurveyDetail GetPendingSurvey(string conversationId)
        {
            var result = db.Table<Survey_ORM>().Where(s => s.ConversationId.Equals(conversationId) && s.SurveyStatus == 0).FirstOrDefault();
            if (result != null)
            {
                return result.ToAPIObject;
            }
            return null;
        }

        public void InsertNewEvent(string conversationId, List<ChatEvent> events)
        {
            if (events != null && events.Count > 0)
            {

                foreach (SELLATIA.MobileSDK.Chat.Model.ChatEvent chatEvent in events)
                {
                    var ns = new ChatEvent_ORM(chatEvent, conversationId);
                    ns.ConversationId = conversationId;
                    db.Insert(ns);
                }

                LogManager.ShowDebug("DB Updated with messages");
            }
        }

        public void InsertNewEvent(string conversationId, ChatEvent chatEvent)
        {

            if (chatEvent != null)
            {
                var ns = new ChatEvent_ORM(chatEvent, conversationId);
                ns.ConversationId = conversationId;
                db.Insert(ns);
            }
        }


        /// <summary>
        /// Gets an instance of a conversation.
        /// </summary>
        public Conversation GetConversationWithMessages(string conversationID)
        {
            if (conversationID == null)
                return null;

            try
            {
                Conversation_ORM c = db.GetWithChildren<Conversation_ORM>(conversationID);
                return c == null ? null : c.ToAPIObject;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public void MarkConversationAsRead(string conversationId)
        {
            if (String.IsNullOrEmpty(conversationId))
                return;

            var eventsToMarkAsRead = db.Table<ChatEvent_ORM>().Where(e => e.ConversationId.Equals(conversationId)).ForEach(obj => obj.IsRead = true);
            db.UpdateAll(eventsToMarkAsRead, true);
        }

        public List<ChatEvent> GetEventsAfter(string conversationID, ChatEvent lastEventOnScreen)
        {
            var chatMessages = new List<ChatEvent>();

            var result =
                db.Table<ChatEvent_ORM>()
                    .Where(e => e.ConversationId.Equals(conversationID) && e.TimeStamp > lastEventOnScreen.Timestamp)
                    .OrderBy(v => v.TimeStamp).ToList();
            foreach (var orm in result)
            {
                chatMessages.Add(orm.ToAPIObject);
            }

            LogManager.ShowDebug(("New Events to show {0} "), chatMessages.Count);

            return chatMessages;
        }

        public Conversation GetConversation(string conversationID)
        {
            if (conversationID == null)
                return null;

			Conversation_ORM result = db.Find<Conversation_ORM>(conversationID);
            
            if (result != null)
            {
                return result.ToAPIObject;
            }
            return null;
        }

        public void ClearConversationData()
        {
            db.DeleteAll<Conversation_ORM>();
            db.DeleteAll<ChatEvent_ORM>();
        }


        #endregion

    

        #region Additional Web Services


        public async Task<List<SecurityQuestion>> GetSecurityQuestion(string loginId)
        {
            try
            {
                return await Service.SELLATIAMobileClient.Session.GetSecurityQuestion(loginId);
            }
            catch (SELLATIA.MobileSDK.SELLATIAMobileException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task<bool> SetSecurityQuestion(SecurityQuestion secureQuestion)
        {
            try
            {
                return await Service.SELLATIAMobileClient.Session.SetSecurityQuestion(secureQuestion);
            }
            catch (SELLATIA.MobileSDK.SELLATIAMobileException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion




        #region Debug Logging
        public List<DebugLog_ORM> GetLogItems()
        {
            return db.GetAllWithChildren<DebugLog_ORM>();
        }

        /// <summary>
        /// Add pertinent information about what you are doing here
        /// This is very useful when testing the application
        /// </summary>
        /// <param name="clientKey">Client key.</param>
        public void InsertLogEntry(string clientKey, string debugMessage, Dictionary<string, string> data=null)
        {
            InsertLogEntry(clientKey, debugMessage, DateTime.UtcNow, data);
        }

        /// <summary>
        /// Add pertinent information about what you are doing here
        /// This is very useful when testing the application
        /// </summary>
        /// <param name="clientKey">Client key.</param>
        public void InsertLogEntry(string clientKey, string debugMessage, DateTime created, Dictionary<string, string> data = null)
        {
            // Don't let the log database grow too large
            if (db.Table<DebugLog_ORM>().Count() >= 2000)
                TrimLogData();

            string properties = ""; 
            if (data != null)
            {
                properties = Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            }
            DebugLog_ORM log = new DebugLog_ORM(clientKey, debugMessage, created, properties);
            db.Insert(log);
        }

        public void TrimLogData()
        {
            // Can't do DELETE FROM DebugLog_ORM ORDER BY ID DESC LIMIT 5
            // http://stackoverflow.com/questions/5170546/how-do-i-delete-a-fixed-number-of-rows-with-sorting-in-sqlite
            int deleteCount = 100;
            string sql = string.Format("Delete from DebugLog where rowid IN(Select rowid from DebugLog limit {0})",deleteCount);
            db.Execute(sql);
        }

        public void ClearLogData()
        {
            db.DeleteAll<DebugLog_ORM>();
        }
        #endregion
    }
}
