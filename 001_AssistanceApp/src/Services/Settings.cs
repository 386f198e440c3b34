/*
 * Stores the app's user preferences and session data in the per-platform key-value store
 * (CrossSettings) and raises change notifications for the user and location objects it keeps in
 * memory. Sensitive values are turned into JSON and encrypted with a device-derived key from
 * GetKey before being written. They are decrypted on read through Decrypt, which tries several
 * fallbacks and wipes the encrypted entries if every attempt fails. The constructor loads the
 * current user, current location and selected location once. After that, every setter that raises
 * PropertyChanged triggers Handle_PropertyChanged, which re-encrypts and writes those objects
 * back. The remaining properties are thin typed wrappers that read a key with a default or write a
 * value.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AssistanceApp.Services.Logging;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Chat.Model;
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Security;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

#endregion

namespace AssistanceApp.Services
{
    /// <summary>
    /// Each property reads or writes the shared store on every access rather than caching. The only
    /// in-memory state is the user, current location and selected location, which are kept in step
    /// with the store by the class subscribing to its own PropertyChanged event.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        #region Keys

        //Log
		private const string SettingsKey_Log_Debug_Until_Date = "log_debug_until_date";

        //Install
        private const string SettingsKey_InstallDate = "install_date";
        private const string SettingsKey_InstallVersion = "install_version";

        //Location Services
        private const string SettingsKey_LocationServicesDeviceId = "location_services_device_id";

        //Account
        private const string SettingsKey_SaveMembershipNumber = "save_membershipnumber";
        private const string SettingsKey_MembershipNumber = "membership_number";
        private const string SettingsKey_LoginEmail = "login_email";

        private const string SettingsKey_AccessTokenRefreshTime = "accesstoken_refesh_time";

        //Language and Locale
        private const string SettingsKey_SelectedLocale = "locale";
        private const string SettingsKey_SelectedInterfaceLanguage = "interfaceLanguage";
        private const string SettingsKey_SelectedContentLanguage = "contentLanguage";
        private const string SettingsKey_OSLanguage = "OSLanguage";

        //Country
        private const string SettingsKey_SavedCountries = "saved_countries";

        //Syncronization
        private const string SettingsKey_SyncOnLoad = "sync_on_load";
        private const string SettingsKey_SyncOnLoadWifiOnly = "sync_on_load_wifi";
        private const string SettingsKey_Sync_LastFull = "last_full_sync_date";
        private const string SettingsKey_Sync_NextFull = "next_full_sync_date";
        private const string SettingsKey_Sync_LastAlerts = "last_alerts_sync_date";
        private const string SettingsKey_Sync_LastItinerary = "last_itinerary_sync_date";
        private const string SettingsKey_ContentNeedsRefresh = "sync_content_needed";

        //Current User Data
        private const string SettingsKey_CurrentUser = "current_user";
        private const string SettingsKey_CurrentCountry = "current_country";
        private const string SettingsKey_CurrentLocation = "current_location";
        private const string SettingsKey_CountryOfResidence = "country_residence";

        //Push Notifications
        private const string SettingsKey_PushToken = "push_token";

        private const string SettingsKey_VoipToken = "voip_token";

        //Tooltips
        private const string SettingsKey_ViewedOverlayAwarness = "viewed_overlay_awarness";
        private const string SettingsKey_ViewedOverlayFindMe = "viewed_overlay_findme";
        private const string SettingsKey_ViewedOverlayAwarnessInPushSettings = "viewed_overlay_awarness_in_push";
        private const string SettingsKey_ViewedOverlayFindMeInPushSettings = "viewed_overlay_findme_in_push";

        //Terms and Conditions
        private const string SettingsKey_CurrentTermsPublishDate = "terms_published_timestamp";
        private const string SettingsKey_AcceptedTermsDate = "accepted_terms_timestamp";
        private const string SettingsKey_HasAcceptedTerms = "accepted_terms";

        //Profile
        private const string SettingsKey_ShowProfilePromptOnLogin = "showProfilePromptOnLogin";

        //Push notifications at start-up

        private const string SettingsKey_PushTravel = "travel_PushSetting";
        private const string SettingsKey_PushMedical = "medical_PushSetting";
        private const string SettingsKey_PushSetting = "push_Setting";
        private const string SettingsKey_PushCountryAlert = "push_CountryAlert";
        private const string SettingsKey_PushFindMeTravel = "push_PushFindMeTravel";
        private const string SettingsKey_PushFindMeHome = "push_PushFindMeHome";
        private const string SettingsKey_PushHomeCountryCode = "push_HomeCountryCode";
        private const string SettingsKey_PushToggleChanged = "push_ToggleChanged";

        //China Restriction
        private const string SettingsKey_IsChinaRestricted = "china_restricted";

        //Device Info
        private const string SettingsKey_DeviceWidth = "device_width";

        //Chat
        private const string SettingsKey_ChatHealthInfoAllow = "ChatHealthInfoAllow";
        private const string SettingsKey_ChatPersonalInfoAllow = "ChatPersonalInfoAllow";
        private const string SettingsKey_ChatSettingNeverAsk = "ChatSettingNeverAsk";
        private const string SettingsKey_ChatInEnglishOnlyPromptShown = "ChatInEnglishOnlyPromptShown";

        /// <summary>
        /// SavedPIN and SecurityAnswer keep a lowercase hex hash under these keys, not the entered
        /// text, so reading them gives back only the hash.
        /// </summary>
        private const string SettingsKey_SavedPIN = "SavedPIN";
        private const string SettingsKey_SecurityAnswer = "SecurityAnswer";
        private const string SettingsKey_SaveTouchID = "Save_TouchID";
        //For Security Question Failure attempt
        private const string SettingsKey_ChatLoginFailureCount = "ChatLoginFailureCount";
        private const string SettingsKey_ChatSecurityQuestionAttempt = "ChatSecurityQuestionAttempt";
        private const string SettingsKey_ChatSecurityAnswerFailureTime = "ChatSecurityAnswerFailureTime";

        /// <summary>
        /// This key holds the login password encrypted with the device key; an empty string here
        /// means no password is saved.
        /// </summary>
        private const string SettingsKey_SavedLoginPassword = "SavedLoginPassword";
        private const string SettingsKey_ChatInactivityStartTime = "Chat_InactivityStartTime";
        private const string SettingsKey_LastPasswordUpdatedDate = "LastPasswordUpdatedDate";
        private const string SettingsKey_LastSecurityQuestionUpdatedDate = "LastSecurityQuestionUpdatedDate";
        private const string SettingsKey_LastCredentialChangeDate = "LastCredentialChangeDate";
        private const string SettingsKey_GoToConversationId = "Save_GoToConversationId"; //If app receives a message, save conv ID to use later to redirect to this conv.
        private const string SettingsKey_ChatSessionInfo = "Save_ChatSessionInfo";
        private const string SettingsKey_LoginSavedPIN = "Login_SavedPIN";
        private const string SettingsKey_IndividualIdsForMembership = "SettingsKey_IndividualIdForMembership";
        private const string SettingsKey_RecentPushesReceived = "PushesReceived";
        private const string SettingsKey_RecentlyViewedCountries = "RecentlyViewedCountries";

        //Location
        private const string SettingsKey_SelectedLocation = "selected_location";

        //Logging
        private const string SettingsKey_LogCache = "LogCache";

        private const string SettingsKey_FirstTimeAppLaunch = "FirstTimeAppLaunch";
        private const string SettingsKey_FirstTimeMyLocationDisplay = "FirstTimeMyLocationDisplay";
        private const string SettingsKey_ForceUpgradeFromVersion = "forceUpgrade_version";

        /// <summary>
        /// These two keys are read only through Upgrade_OldDeviceId and Upgrade_OldIndividualId,
        /// and RemovedUnusedDeviceId deletes the first of them.
        /// </summary>
        private const string SettingsKey_DeviceId = "device_id";
        private const string SettingsKey_IndividualID = "IndividualID";

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter calling this with no
        /// argument raises the event with its own name, such as "CurrentLocation".
        /// </summary>
        void OnPropertyChanged([CallerMemberName]string caller = null)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot null it out.
            var changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(caller));
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the encrypted user and location objects into memory. Any Decrypt call here may
        /// wipe stored data and queue the upgrade-failed screen if the stored text cannot be
        /// decrypted with any fallback.
        /// </summary>
        public Settings()
		{
		    try
		    {
		        // The subscription must come first: the CurrentLocation and SelectedLocation
		        // assignments below depend on it to write their fresh empty objects straight back
		        // to the store.
		        PropertyChanged += Handle_PropertyChanged;
		        
		        LogManager.ShowDebug("SETTINGS: Loading encrypted settings");
		        // All three stored values are decrypted before anything is assigned. A failure in
		        // any of them therefore jumps to the catch block with none of the objects set.
		        var locationJson = Decrypt(
		            AppSettings.GetValueOrDefault<string>(SettingsKey_CurrentLocation, null), GetKey());
		        var selectedLocationJson = Decrypt(
		            AppSettings.GetValueOrDefault<string>(SettingsKey_SelectedLocation, null), GetKey());
		        LogManager.ShowDebug("SETTINGS: Decrypted Location");
		        var userJson = Decrypt(
		            AppSettings.GetValueOrDefault<string>(SettingsKey_CurrentUser, null), GetKey());
		        LogManager.ShowDebug("SETTINGS: Decrypted User");

		        if (!string.IsNullOrEmpty(userJson))
		        {
		            // The user is written to the field, not the property, so loading raises no
		            // change event, skips the country-of-residence lookup and does not re-persist
		            // what was just read.
		            currentUser = JsonConvert.DeserializeObject<User>(userJson);
		        }

		        if (string.IsNullOrEmpty(locationJson))
                {
                    // With nothing stored, the property setter is used on purpose: it raises
                    // PropertyChanged, and the default branch of Handle_PropertyChanged writes the
                    // empty location, the selected location and the user back at once.
                    CurrentLocation = new Location();
                }
		        else
		        {
		            // A stored location goes into the field directly, so reading it back does not
		            // trigger a write.
		            currentLocation = JsonConvert.DeserializeObject<Location>(locationJson);
		        }

		        if (string.IsNullOrEmpty(selectedLocationJson))
		        {
		            // This also goes through the setter, so the new empty selected location is
		            // encrypted and persisted together with the other two objects.
		            SelectedLocation = new Location();
		        }
		        else
		        {
		            selectedLocation = JsonConvert.DeserializeObject<Location>(selectedLocationJson);
		        }

		        LogManager.ShowDebug("SETTINGS: Constructor Ended");
		    }
		    catch (Exception exception)
		    {
		        // After a failure the current location is still set to an empty Location, so later
		        // code can read CurrentLocation without a null check. The assignment also persists
		        // it through the change handler.
		        if (CurrentLocation == null)
		        {
		            CurrentLocation = new Location();
                    LogManager.LogException(exception, "SETTINGS: Error in Current Location getting null");
		        }

		        LogManager.LogException(exception, "SETTINGS: Error Decrypting User or Location JSON");
		    }
		}

		/// <summary>
		/// Persists the in-memory objects whenever a property change is raised. The setters in this
		/// class raise their own property names, such as "CurrentUser", so they reach the default
		/// branch, which writes all three objects.
		/// </summary>
		private void Handle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // These two names are matched only when a raiser passes them explicitly. Each case
                // narrows the write to the location objects or to the user.
                case "Location.IsDirty":
                    PersistCurrentLocation();
                    PersistSelectedLocation();
                    break;

                case "User.IsDirty":
                    PersistCurrentUser();
                    break;

                // The default branch writes the user and both locations, so one change to any of
                // them rewrites all three encrypted entries.
                default:
                    PersistCurrentLocation();
                    PersistSelectedLocation();
                    PersistCurrentUser();
                    break;
            }
        }

        #endregion

        #region User and Location

        /// <summary>
        /// These fields mirror the encrypted store entries. They are set from the store in the
        /// constructor and written back by the Persist methods.
        /// </summary>
        private User currentUser;
        private Location currentLocation;
	    private Location selectedLocation;

        /// <summary>
        /// Setting the user also refreshes the stored country of residence and then persists the
        /// user and both locations through the change handler.
        /// </summary>
        public User CurrentUser
        {
            get { return currentUser; }
            set
            {
                currentUser = value;

                // The lookup runs only when a client individual ID is present and the new user has
                // a profile. Setting null, or a user without a profile, leaves the stored country
                // unchanged.
                if (!string.IsNullOrEmpty(this.IndividualID) && currentUser != null && currentUser.Profile != null)
                {
                    LogManager.ShowDebug("SETTINGS: Updating Country of Residence");
                    try
                    {
                        // The profile's country of residence is looked up in the local cache and
                        // its CountryCode is stored. If the lookup fails, for example when the
                        // cache has no matching country, the exception is logged and the previous
                        // code is kept.
                        CountryOfResidence = Service.LocalCache.GetCountry(currentUser.Profile.CountryOfResidence).CountryCode;
                    }
                    catch (Exception exception)
                    {
                        LogManager.LogException(exception, String.Format("SETTINGS: Updating Country of Residence - Invalid country ID, {0}", currentUser.Profile.CountryOfResidence));
                    }
                }
                // Raised even when the country lookup failed, so the new user is always persisted.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning a new Location object persists it; changing members of the existing object
        /// does not, until a setter raises PropertyChanged again.
        /// </summary>
        public Location CurrentLocation
        {
            get { return currentLocation; }
            set
            {
                currentLocation = value;
                OnPropertyChanged();
            }
        }

        public Location SelectedLocation
        {
            get { return selectedLocation; }
            set
            {
                selectedLocation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stored as plain text, not encrypted. Reads return an empty string until CurrentUser's
        /// setter or a caller writes a code.
        /// </summary>
        public string CountryOfResidence
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_CountryOfResidence, ""); }
            set
            {
                LogManager.ShowDebug("SETTINGS: Setting Country of Residence to {0}", value);
                AppSettings.AddOrUpdateValue(SettingsKey_CountryOfResidence, value);
            }            
        }

        /// <summary>
        /// Resolved from CrossSettings on each use, so every property reads and writes the plugin's
        /// current store directly.
        /// </summary>
        private ISettings AppSettings => CrossSettings.Current;

        #endregion

        #region Device Encryption

        /// <summary>
        /// Derives the encryption key from the device identifier. The identifier is doubled and the
        /// first 16 characters are upper-cased. For example, "abc123def4" becomes
        /// "abc123def4abc123def4" and then "ABC123DEF4ABC123". An identifier of 7 characters
        /// doubles to 14, which is under 16, so the fixed default text is returned instead, as it
        /// is when the identifier is empty.
        /// </summary>
        public static string GetKey()
        {
            var key = string.Empty;

			var salt = "DEFAULT_KEY_HERE";
			var deviceIdentifier = DependencyService.Get<IDevice>().DeviceId;

            if (!string.IsNullOrEmpty(deviceIdentifier))
            {
                // Doubling means any identifier of 8 or more characters yields at least 16
                // characters to take the key from.
                key = deviceIdentifier + deviceIdentifier;

                if (key.Length >= 16)
                {
                    salt = key.Substring(0, 16).ToUpper();
                }
            }

            // The key depends only on the device identifier, so data encrypted on one device
            // cannot be decrypted with the key of another identifier, and the same device always
            // yields the same key.
            return salt;
        }

        #endregion

        #region Functions

        /// <summary>
        /// The user is written as JSON and encrypted with the device key. Unlike
        /// PersistCurrentLocation, an exception from serialising or encrypting here reaches the
        /// caller, which is the PropertyChanged raise in a setter.
        /// </summary>
        private void PersistCurrentUser()
        {
            var plainUserValue = JsonConvert.SerializeObject(currentUser);
            var encryptedUserValue = Encrypt(plainUserValue, GetKey());
            LogManager.ShowDebug("SETTINGS: Persisted Encrypted user");
            AppSettings.AddOrUpdateValue(SettingsKey_CurrentUser, encryptedUserValue);
        }

        /// <summary>
        /// Failures while serialising, encrypting or storing the current location are logged and
        /// swallowed, so a setter that triggers this does not throw.
        /// </summary>
        private void PersistCurrentLocation()
        {
            try
            {
                var plainLocationValue = JsonConvert.SerializeObject(currentLocation);

                var encryptedLocationValue = Encrypt(plainLocationValue, GetKey());

                LogManager.ShowDebug("SETTINGS: Persist Encrypted Location}");

                AppSettings.AddOrUpdateValue(SettingsKey_CurrentLocation, encryptedLocationValue);
            }
            catch (Exception exception)
            {
                LogManager.LogException(exception,"Setting PersistCurrentLocation Exception");
            }
        }

        /// <summary>
        /// A null selectedLocation is serialised as JSON null and then encrypted. This happens
        /// during construction when CurrentLocation is set before SelectedLocation.
        /// </summary>
        private void PersistSelectedLocation()
        {
            var plainLocationValue = JsonConvert.SerializeObject(selectedLocation);

            var encryptedLocationValue = Encrypt(plainLocationValue, GetKey());

            LogManager.ShowDebug("SETTINGS: Persist Encrypted  Selected Location}");

            AppSettings.AddOrUpdateValue(SettingsKey_SelectedLocation, encryptedLocationValue);
        }

        #endregion

        #region Application Settings

        #region Device ID

        /// <summary>
        /// Read live from the mobile client, not stored under any key of this class.
        /// </summary>
        public int DeviceId => Service.SELLATIAMobileClient.DeviceId;

	    /// <summary>
	    /// Device ID for Device Id returned by DeviceRegistration / DeviceUpdate 
	    /// </summary>
	    public int LocationServicesDeviceId
        {
            // Returns 0 until a registration value has been stored.
            get { return AppSettings.GetValueOrDefault(SettingsKey_LocationServicesDeviceId, 0); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_LocationServicesDeviceId, value); }
        }

        #endregion

        #region Language

        /// <summary>
        /// Both language settings fall back to "en" when nothing has been stored.
        /// </summary>
        public string CurrentInterfaceLanguage
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_SelectedInterfaceLanguage, "en"); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_SelectedInterfaceLanguage, value); }
        }

        public string CurrentContentLanguage
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_SelectedContentLanguage, "en"); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_SelectedContentLanguage, value); }
        }

        public string OSLanguage
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_OSLanguage, ""); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_OSLanguage, value); }
        }

        #endregion

        #region Push

        public string PushToken
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushToken, ""); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushToken, value); }
        }

        /// <summary>
        /// On iOS this returns the separately stored VoIP token, but only while a user is loaded,
        /// and an empty string otherwise. On other platforms it returns the ordinary push token.
        /// </summary>
        public string VoipToken
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (CurrentUser == null)
                    {
                        return "";
                    }
                    else
                    {
                        return AppSettings.GetValueOrDefault(SettingsKey_VoipToken, "");
                    }
                }
                return PushToken;
            }
            set
            {
                // Writes on platforms other than iOS are silently dropped, because there the
                // getter returns PushToken instead.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    AppSettings.AddOrUpdateValue(SettingsKey_VoipToken, value);
                }
            }
        }

        #endregion

        #region Syncronization

        #endregion

        #region Install / Upgrade

        public string InstalledVersion
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_InstallVersion, ""); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_InstallVersion, value); }
        }

        public string ForcedUpgradeVersion
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_ForceUpgradeFromVersion, ""); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ForceUpgradeFromVersion, value); }
        }

        /// <summary>
        /// True whenever no installed version has been stored, including after that key was
        /// cleared.
        /// </summary>
        public bool NewInstall => String.IsNullOrEmpty(this.InstalledVersion);

        public bool FirstTimeAppLaunch
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_FirstTimeAppLaunch, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_FirstTimeAppLaunch, value); }
        }

        /// <summary>
        /// Reads the old device_id key with a default of 0. RemovedUnusedDeviceId deletes that key,
        /// after which this returns 0.
        /// </summary>
        public int Upgrade_OldDeviceId => AppSettings.GetValueOrDefault(SettingsKey_DeviceId, 0);

        public string Upgrade_OldIndividualId => AppSettings.GetValueOrDefault(SettingsKey_IndividualID, "");

        public void RemovedUnusedDeviceId()
        {
            AppSettings.Remove(SettingsKey_DeviceId);
        }
        #endregion

        #region Membership Login

        

        /// <summary>
        /// Membership IDs are matched in upper case, so "ab123" and "AB123" find the same entry. A
        /// null membershipId throws on ToUpper. The map is read through
        /// Service.LocalCache.Settings, not through this instance, and an empty string is returned
        /// when there is no entry.
        /// </summary>
        public string GetIndividualIdCachedForMembershipId(string membershipId)
        {           
            var individualIds = Service.LocalCache.Settings.IndividualIdsForMembership;
            if (individualIds.ContainsKey(membershipId.ToUpper()))
            {
                return individualIds[membershipId.ToUpper()];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The getter builds a fresh dictionary from the store on every call, so changes to the
        /// returned object are lost unless it is assigned back through the setter.
        /// </summary>
        public Dictionary<string, string> IndividualIdsForMembership
        {
            get
            {
                Dictionary<string, string> individualIdsForMembership = new Dictionary<string, string>();
                // Decrypts with the device key first. The retry with the fixed key below runs only
                // when Decrypt returns null, not when it returns an empty string.
                var plainDictionaryValue = Decrypt(AppSettings.GetValueOrDefault(SettingsKey_IndividualIdsForMembership, null), GetKey());
                if (plainDictionaryValue == null)
                {
                    plainDictionaryValue = Decrypt(AppSettings.GetValueOrDefault(SettingsKey_IndividualIdsForMembership, null), "DEFAULT_KEY_HERE");
                }
                if (!String.IsNullOrEmpty(plainDictionaryValue))
                {
                    // An empty decrypted result leaves the new empty dictionary in place rather
                    // than deserialising.
                    individualIdsForMembership = JsonConvert.DeserializeObject<Dictionary<string, string>>(plainDictionaryValue);
                }

                return individualIdsForMembership;
            }
            set
            {
                // Save the dictionary
                var plainDictionaryValue = JsonConvert.SerializeObject(value);                
                // The setter always encrypts with the device key. A map that could be read only
                // with the fixed key is therefore re-encrypted with the device key the next time
                // it is saved.
                var encryptedDictionaryValue = Encrypt(plainDictionaryValue, GetKey());
                AppSettings.AddOrUpdateValue(SettingsKey_IndividualIdsForMembership, encryptedDictionaryValue);
            }
        }

        /// <summary>
        /// Records the client's current individual ID against its membership number, in upper case,
        /// for use at later logins. It does nothing unless both values are non-empty. An existing
        /// entry for the same membership number is overwritten.
        /// </summary>
        public void SaveIndividualIdForMembership()
        {
            if (!string.IsNullOrEmpty(Service.SELLATIAMobileClient.MembershipNumber) &&
                !string.IsNullOrEmpty(Service.SELLATIAMobileClient.IndividualId))
            {
                var membershipId = Service.SELLATIAMobileClient.MembershipNumber.ToUpper();
                var individualIdsForMembershipIds = this.IndividualIdsForMembership;
                if (individualIdsForMembershipIds.ContainsKey(membershipId))
                {
                    individualIdsForMembershipIds[membershipId] = Service.SELLATIAMobileClient.IndividualId;
                }
                else
                {
                    individualIdsForMembershipIds.Add(membershipId, Service.SELLATIAMobileClient.IndividualId);
                }

                // Assigning the dictionary back is what persists it, because the getter returned a
                // detached copy.
                this.IndividualIdsForMembership = individualIdsForMembershipIds;
            }
        }
        
        /// <summary>
        /// The membership number is stored encrypted with the device key. Reads fall back to the
        /// fixed key only when the device-key attempt returns null.
        /// </summary>
        public string SavedMembershipNumber
        {
            get
            {
                var encryptedDataValue = AppSettings.GetValueOrDefault(SettingsKey_MembershipNumber, "");
                var plainDataValue = Decrypt(encryptedDataValue, GetKey());
                if (plainDataValue == null)
                {
                    plainDataValue = Decrypt(encryptedDataValue, "DEFAULT_KEY_HERE");
                }
                return plainDataValue;
                
            }
            set
            {
                // Writing always uses the device key, whatever key the previous value was
                // decrypted with.
                var encryptedDataValue = Encrypt(value, GetKey());
                AppSettings.AddOrUpdateValue(SettingsKey_MembershipNumber, encryptedDataValue);
            }
        }

        public bool SaveMembershipNumber
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_SaveMembershipNumber, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_SaveMembershipNumber, value); }
        }

        public string SavedLoginEmail
        {
            // Unlike the membership number, the login email has no fixed-key retry. A value that
            // cannot be decrypted goes through Decrypt's own fallback and wipe path.
            get { return Decrypt(AppSettings.GetValueOrDefault(SettingsKey_LoginEmail, ""), GetKey()); }
            set
            {
                var encryptedDataValue = Encrypt(value, GetKey());
                AppSettings.AddOrUpdateValue(SettingsKey_LoginEmail, encryptedDataValue);
            }
        }

        #endregion

        #region Country

        #endregion

        #region Terms

        public DateTime TermsPublishedDateTime
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_CurrentTermsPublishDate, Convert.ToDateTime("2017-09-01")); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_CurrentTermsPublishDate, value); }
        }

        public DateTime AcceptedTermsDateTime
        {
            // DateTime.MinValue stands for no recorded acceptance.
            get { return AppSettings.GetValueOrDefault(SettingsKey_AcceptedTermsDate, DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_AcceptedTermsDate, value); }
        }

        #endregion

        #region Wizards

        public bool HasAcceptedTerms
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_HasAcceptedTerms, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_HasAcceptedTerms, value); }
        }

        public bool HasViewedOverlayAwarness
        {
            // Defaults to true, unlike the FindMe overlay flag, so the awareness overlay counts as
            // viewed until something stores false.
            get { return AppSettings.GetValueOrDefault(SettingsKey_ViewedOverlayAwarness, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ViewedOverlayAwarness, value); }
        }

        public bool HasViewedOverlayFindme
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_ViewedOverlayFindMe, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ViewedOverlayFindMe, value); }
        }

        public bool ShowProfilePromptOnLogin
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_ShowProfilePromptOnLogin, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ShowProfilePromptOnLogin, value); }
        }

        #endregion

        #region Individual ID

        public string IndividualID => Service.SELLATIAMobileClient.IndividualId;

        #endregion

        #region

        #endregion

        #region Sync

        public bool SyncOnLoad
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_SyncOnLoad, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_SyncOnLoad, value); }
        }

        public bool SyncOnLoadWifiOnly
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_SyncOnLoadWifiOnly, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_SyncOnLoadWifiOnly, value); }
        }

        public DateTime LastFullSyncDate
        {
            // With nothing stored, each sync date reads as 20 years before the current local time.
            // This makes an unset date older than any real one.
            get { return AppSettings.GetValueOrDefault(SettingsKey_Sync_LastFull, DateTime.Now.AddYears(-20)); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_Sync_LastFull, value); }
        }

        public DateTime NextFullSyncDate
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_Sync_NextFull, DateTime.Now.AddYears(-20)); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_Sync_NextFull, value); }
        }

        public DateTime LastAlertSyncDate
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_Sync_LastAlerts, DateTime.Now.AddYears(-20)); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_Sync_LastAlerts, value); }
        }

        public DateTime LastItinerarySyncDate
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_Sync_LastItinerary, DateTime.Now.AddYears(-20)); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_Sync_LastItinerary, value); }
        }

        public bool SyncContentNeeded
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_ContentNeedsRefresh, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ContentNeedsRefresh, value); }
        }

        /// <summary>
        /// Compares the current UTC time with the stored next-full-sync date. An unset date reads
        /// as 20 years ago, so a full sync is reported as needed.
        /// </summary>
        public bool SyncFullNeeded => DateTime.Now.ToUniversalTime() > this.NextFullSyncDate;

        #endregion

        #region Push Settings

        public bool PushTravel
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushTravel, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushTravel, value); }
        }

        public bool PushMedical
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushMedical, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushMedical, value); }
        }

        /// <summary>
        /// Stored under the generic push_Setting key, and defaults to enabled.
        /// </summary>
        public bool LocationBasedAlerts
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushSetting, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushSetting, value); }
        }

        public bool PushCountryAlert
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushCountryAlert, true); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushCountryAlert, value); }
        }

        /// <summary>
        /// LocationFinder maps to the find-me travel key and LocationFinderHome to the find-me home
        /// key. Both default to off.
        /// </summary>
        public bool LocationFinder
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushFindMeTravel, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushFindMeTravel, value); }
        }

        public bool LocationFinderHome
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushFindMeHome, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushFindMeHome, value); }
        }

        public string PushHomeCountryCode
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushHomeCountryCode, ""); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushHomeCountryCode, value); }
        }

        public bool DidChangedPushToggle
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_PushToggleChanged, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_PushToggleChanged, value); }
        }

        #endregion

        #region Recent Alerts Received

        /// <summary>
        /// Stored as a plain JSON array of integers. Each read returns a new list, so additions
        /// must be assigned back to be saved, and the full contents are written to the debug log on
        /// every read and write.
        /// </summary>
        public List<int> RecentAlertsReceived
        {
            get
            {
                var pushItems = AppSettings.GetValueOrDefault(SettingsKey_RecentPushesReceived, string.Empty);
                LogManager.ShowDebug("Settings - Getting Recent Alerts: {0}", pushItems);
                
                if (string.IsNullOrEmpty(pushItems))
                {
                    return new List<int>();
                }
                else
                {
                    return JsonConvert.DeserializeObject<List<int>>(pushItems);
                }
            }
            set
            {
                var valueAsString = JsonConvert.SerializeObject(value);
                LogManager.ShowDebug("Settings - Updating Recent Alerts {0}", valueAsString);
                AppSettings.AddOrUpdateValue(SettingsKey_RecentPushesReceived, valueAsString);
            }
        }

        #endregion

        #region Recently Viewed Country

        /// <summary>
        /// Works like RecentAlertsReceived: a plain JSON integer list that must be assigned back
        /// after changes, with an empty list returned when nothing is stored.
        /// </summary>
        public List<int> RecentlyViewedCountry
        {
            get
            {
                var countryItems = AppSettings.GetValueOrDefault(SettingsKey_RecentlyViewedCountries, string.Empty);
                LogManager.ShowDebug("Settings - Getting Recently Viewed Countries : {0}", countryItems);

                if (string.IsNullOrEmpty(countryItems))
                {
                    return new List<int>();
                }
                else
                {
                    return JsonConvert.DeserializeObject<List<int>>(countryItems);
                }
            }
            set
            {
                var valueAsString = JsonConvert.SerializeObject(value);
                LogManager.ShowDebug("Settings - Updating Recently Viewed Countries {0}", valueAsString);
                AppSettings.AddOrUpdateValue(SettingsKey_RecentlyViewedCountries, valueAsString);
            }
        }
        #endregion

        #region Logging

        /// <summary>
        /// The log cache is stored as unencrypted JSON. An absent or empty value gives an empty
        /// list, and the whole list is rewritten on each assignment.
        /// </summary>
        public List<CachedLogItem> CachedLog
		{
			get
		    {
		        var cachedLog = new List<CachedLogItem>();

                var cachedLogSettingValue =  AppSettings.GetValueOrDefault(SettingsKey_LogCache, null);
                if (!string.IsNullOrEmpty(cachedLogSettingValue))
                {
                    cachedLog = JsonConvert.DeserializeObject<List<CachedLogItem>>(cachedLogSettingValue);
                }

				return cachedLog;
			}
			set
		    {
		        var cachedLogSetting = JsonConvert.SerializeObject(value);
				AppSettings.AddOrUpdateValue(SettingsKey_LogCache, cachedLogSetting);
            }
		}

        #endregion

        #region China Restriction

        public bool IsChinaRestricted
        {
            get
            {
                // The getter is computed live from the network service: true only when a
                // connection exists but Google cannot be reached, so an offline device reads
                // false.
                return Service.NetworkService.IsConnected() && !Service.NetworkService.IsGoogleConnected();
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey_IsChinaRestricted, value);
            }
        }
        #endregion

       
        /// <summary>
        /// Stored as an encrypted JSON list under the device key. An empty decrypted result gives
        /// an empty list, and there is no fixed-key retry.
        /// </summary>
        public List<LoggedSavedPIN> LoginSavedPIN
        {
            get
            {
                var savedPins = new List<LoggedSavedPIN>();

                var plainDictionaryValue = Decrypt(AppSettings.GetValueOrDefault(SettingsKey_LoginSavedPIN, null), GetKey());
                if (!String.IsNullOrEmpty(plainDictionaryValue))
                {
                    savedPins = JsonConvert.DeserializeObject<List<LoggedSavedPIN>>(plainDictionaryValue);
                }

                return savedPins;
            }
            set
            {
                var plainDictionaryValue = JsonConvert.SerializeObject(value);
                var encryptedDictionaryValue = Encrypt(plainDictionaryValue, GetKey());
                AppSettings.AddOrUpdateValue(SettingsKey_LoginSavedPIN, encryptedDictionaryValue);
            }
        }

        public string SavedPIN
        {
            get
            {                
                return AppSettings.GetValueOrDefault(SettingsKey_SavedPIN, string.Empty);
            }
            set
            {  
                // A null or empty PIN clears the stored hash to an empty string instead of hashing
                // it.
                if (string.IsNullOrEmpty(value))            
                {
                    AppSettings.AddOrUpdateValue(SettingsKey_SavedPIN, "");
                }
                else
                {
                    // The value is passed as both arguments to CreateClientHash, so the same PIN
                    // always produces the same stored hash on any device. To check an entered PIN,
                    // hash it the same way and compare.
                    HashedPassword hashedSavedPIN = PasswordHash.CreateClientHash(value, value);

                    // Hyphens are removed and the text is lower-cased; for example "AB-CD-EF" is
                    // stored as "abcdef".
                    AppSettings.AddOrUpdateValue(SettingsKey_SavedPIN, hashedSavedPIN.Hash.Replace("-", "").ToLowerInvariant());
                }
            }
        }

        public bool IsChatInEnglishOnlyPromptShown
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_ChatInEnglishOnlyPromptShown, false); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ChatInEnglishOnlyPromptShown, value); }
        }

        public string SecurityAnswer
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey_SecurityAnswer, string.Empty);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AppSettings.AddOrUpdateValue(SettingsKey_SecurityAnswer, "");
                }
                else
                {
                    // Hashed in the same way as SavedPIN, with the answer as both inputs, and then
                    // normalised to lowercase hex without hyphens.
                    HashedPassword hashedSecurityAnswer = PasswordHash.CreateClientHash(value, value);

                    AppSettings.AddOrUpdateValue(SettingsKey_SecurityAnswer, hashedSecurityAnswer.Hash.Replace("-", "").ToLowerInvariant());
                }
            }
        }

        public bool SaveTouchID
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey_SaveTouchID, false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey_SaveTouchID, value);
            }
        }


        // Chat Failure Count / Time

        public int ChatLoginFailureCount
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_ChatLoginFailureCount, 0); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ChatLoginFailureCount, value); }
        }

       
        public int ChatSecurityQuestionAttempt
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_ChatSecurityQuestionAttempt, 0); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ChatSecurityQuestionAttempt, value); }
        }

        public DateTime ChatSecurityAnswerFailureTime
        {
            // The default is evaluated on each read, so with nothing stored this returns the
            // current UTC time rather than a fixed value.
            get { return AppSettings.GetValueOrDefault(SettingsKey_ChatSecurityAnswerFailureTime, DateTime.UtcNow); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ChatSecurityAnswerFailureTime, value); }
        }

        public string SavedLoginPassword
        {
            get
            {
                var encryptedDataValue = AppSettings.GetValueOrDefault(SettingsKey_SavedLoginPassword, string.Empty);                
                // An empty stored value is returned as it is, without calling Decrypt, so a
                // missing password never enters Decrypt's fallback and wipe path.
                if (string.IsNullOrEmpty(encryptedDataValue))
                {
                    return encryptedDataValue;
                }
                else
                {
                    var plainDataValue = Decrypt(encryptedDataValue, GetKey());
                    return plainDataValue;
                }
            }
            set
            {
                // Null or empty clears the entry to an empty string; any other value is encrypted
                // with the device key.
                if (string.IsNullOrEmpty(value))
                {
                    AppSettings.AddOrUpdateValue(SettingsKey_SavedLoginPassword, "");
                }
                else
                {
                    var encryptedDataValue = Encrypt(value, GetKey());
                    AppSettings.AddOrUpdateValue(SettingsKey_SavedLoginPassword, encryptedDataValue);
                }
            }
        }




        public DateTime ChatInactivityStartTime
        {
            // The credential and inactivity timestamps default to DateTime.MinValue when they have
            // not been recorded.
            get { return AppSettings.GetValueOrDefault(SettingsKey_ChatInactivityStartTime, DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_ChatInactivityStartTime, value); }
        }

        public DateTime LastPasswordUpdatedDate
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_LastPasswordUpdatedDate, DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_LastPasswordUpdatedDate, value); }
        }
        public DateTime LastSecurityQuestionUpdatedDate
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_LastSecurityQuestionUpdatedDate, DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_LastSecurityQuestionUpdatedDate, value); }
        }

        public DateTime LastCredentialChangeDate
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_LastCredentialChangeDate, DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_LastCredentialChangeDate, value); }
        }

        public string ProcessConversationId
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey_GoToConversationId, string.Empty); }
            set { AppSettings.AddOrUpdateValue(SettingsKey_GoToConversationId, value); }
        }

        /// <summary>
        /// Stored as plain JSON. An empty string means no session, so the getter returns null and
        /// assigning null writes an empty string.
        /// </summary>
        public SessionInfo ChatSessionInfo
        {
            get
            {
                var sessionInfoString = AppSettings.GetValueOrDefault(SettingsKey_ChatSessionInfo, "");

                if (string.IsNullOrEmpty(sessionInfoString))
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<SessionInfo>(
                    sessionInfoString);
            }
            set
            {
                if (value == null)
                {
                    AppSettings.AddOrUpdateValue(SettingsKey_ChatSessionInfo, "");
                    return;
                }

                AppSettings.AddOrUpdateValue(SettingsKey_ChatSessionInfo, JsonConvert.SerializeObject(value));
            }
        }

        #endregion

        #region Encrypt / Decrypt

        /// <summary>
        /// Encrypt given plain text value using given key
        /// </summary>
        /// <param name="content"> Plain text to be encrypted </param>
        /// <param name="key"> Key used for Encryption </param>
        /// <returns> Return Base64 encoded encrypted string. If plain text is empty or key is null or key length is zero then, same string will be return as result. </returns>
        public string Encrypt(string content, string key)
        {
            return Encryption.Encrypt(content, key);
        }

        /// <summary>
        /// Decrypt given Base64 encoded encrypted string using given key
        /// </summary>
        /// <param name="content"> Base64 encoded encrypted string </param>
        /// <param name="key"> Key used for Decryption </param>
        /// <returns> Return Plain text. If encrypted string is empty or key is null or key length is zero then, same string will be return as result. </returns>
        public string Decrypt(string content, string key)
        {
            // Starts as an empty string, so a path that catches an exception without producing
            // text returns "" to the caller, not null.
            var plainText = string.Empty;

            try
            {
                // First attempt: the current decryption with the given key. A
                // SELLATIAMobileException with any other error code is rethrown further down.
                plainText = Encryption.Decrypt(content, key);
            }
            catch (SELLATIAMobileException exception)
            {
                //if the system is decrypt the data when they have new app updated, use this code to try again
                if (exception.ErrorCode == "E0000600") //if data cannot be properly decrypted
                {
                    try
                    {
                        // Second attempt with Triple DES (DES-EDE) and the same key. A
                        // SELLATIAMobileException from it with a different error code ends the
                        // chain with an empty result.
                        plainText = Encryption.DecryptWithDesEde(content, key);
                    }
                    catch (SELLATIAMobileException desEdeException)
                    {
                        if (desEdeException.ErrorCode == "E0000600") //if data cannot be properly decrypted
                        {
                            try
                            {
                                // Third attempt: the current decryption with the fixed default key
                                // instead of the given one.
                                plainText = Encryption.Decrypt(content, "DEFAULT_KEY_HERE");
                            }
                            catch (Exception)
                            {
                                // When all three attempts fail, the encrypted user, location,
                                // membership and login entries are deleted, so later reads find
                                // nothing stored instead of failing again.
                                ClearData();

                                LogManager.ShowDebug("Decrypt: Failed");
                                
                                // The upgrade-failed screen is queued on the main thread because
                                // Decrypt can run from any thread, including during construction.
                                // Decrypt itself returns at once with an empty string.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await App.ShowUpgradeFailed(); 
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Any other error code is passed on to the caller, who then gets no fallback
                    // and no data wipe.
                    throw exception;
                }
            }
 
            return plainText;
        }

        #endregion

        #region Internal

        /// <summary>
        /// Removes the encrypted user and both location entries, the membership-to-individual map,
        /// the save-membership flag, the login email, the saved login PINs and the saved password.
        /// The sync, push and other plain preferences are left in place.
        /// </summary>
        private void ClearData()
        {
            AppSettings.Remove(SettingsKey_CurrentLocation);
            AppSettings.Remove(SettingsKey_CurrentUser);
            AppSettings.Remove(SettingsKey_IndividualIdsForMembership);
            AppSettings.Remove(SettingsKey_SaveMembershipNumber);
            AppSettings.Remove(SettingsKey_LoginEmail);
            AppSettings.Remove(SettingsKey_LoginSavedPIN);
            AppSettings.Remove(SettingsKey_SavedLoginPassword);
            AppSettings.Remove(SettingsKey_SelectedLocation);
        }

        #endregion
    }
}
