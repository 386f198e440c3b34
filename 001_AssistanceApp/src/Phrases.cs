/*
 * Serves the app's on-screen text through static read-only properties. Most of them hand a fixed
 * key and a fallback phrase to GetString. GetString asks Service.LocalCache.GetLanguageText for
 * the text. It returns the fallback when that lookup yields null or an empty string, or throws, so
 * a missing or broken language cache turns into fallback text rather than an exception. The class
 * stores nothing: each property read does a fresh lookup, so the text follows whatever the cache
 * holds at that moment. A few properties go further and fill a placeholder with string.Format, or
 * put the last full sync date into the cached-data notice.
 */
using System;

namespace AssistanceApp
{
    /// <summary>
    /// Every member shown is static and there is no instance state, so callers read values as
    /// Phrases.Name and never need an object. The property name usually equals its lookup key, but
    /// not always, so the key inside the getter is the one that counts when adding or renaming a
    /// translation.
    /// </summary>
    public class Phrases
    {

        #region Phrasing methods

        /// <summary>
        /// Returns the cached translation for key, or defaultPhrase when no usable text comes back.
        /// defaultPhrase itself defaults to an empty string, so a call that omits it yields "" for
        /// a missing key rather than null. Example: GetString("Phrase_Search", "Search") returns
        /// the cache's non-empty text if there is one, and "Search" otherwise. A null result is
        /// possible only when a caller passes null as the fallback.
        /// </summary>
        public static string GetString(string key, string defaultPhrase = "")
        {
            // The whole lookup sits inside try, so any exception raised while reaching
            // Service.LocalCache or inside GetLanguageText becomes the fallback. Every property
            // that calls GetString therefore never throws because of the cache itself.
            try
            {
                // The key is passed through unchanged, so it must match the stored key exactly as
                // written here, including its spelling and any underscores.
                var translation = Service.LocalCache.GetLanguageText(key);

                // string.IsNullOrEmpty merges the null and "" cases, so a key stored with empty
                // text behaves exactly like an absent key. Text made only of spaces is not treated
                // as missing and is returned as it is.
                if (string.IsNullOrEmpty(translation))
                    return defaultPhrase;
                else
                    return translation;
            }
            catch (Exception)
            {
                // Every exception type is caught and nothing is logged or rethrown. The only
                // visible sign of a failed lookup is that fallback text appears, which for most
                // entries in this class is an empty string.
                return defaultPhrase;
            }
        }

        #endregion

        #region Settings Page Names

        /// <summary>
        /// From here on, each getter is a one-line expression with no backing field. With an empty
        /// fallback like this one, the browse page caption is blank whenever the cache has no text
        /// for the key.
        /// </summary>
        public static string PAGE_Browse_ChooseCountry { get { return GetString("PAGE_Browse_ChooseCountry", ""); } }
        public static string PAGE_Browse_ChooseState { get { return GetString("PAGE_Browse_ChooseState", ""); } }
        #endregion

        #region Login Page Names
        /// <summary>
        /// These login titles fall back to "" as well. A blank title on screen therefore points to
        /// a missing or empty cache entry under the exact key shown, not to an error in the page.
        /// </summary>
        public static string PAGE_TITLE_Login_Email { get { return GetString("PAGE_TITLE_Login_Email", ""); } }
        public static string PAGE_TITLE_Login_MemberId { get { return GetString("PAGE_TITLE_Login_MemberId", ""); } }
        public static string PAGE_TITLE_Login_Register { get { return GetString("PAGE_TITLE_Login_Register", ""); } }
        #endregion

        #region Phrasal Phrases - Common
        /// <summary>
        /// Common phrases begin here and run to the end of the class under one region. Reading a
        /// property twice performs two cache lookups, so code that binds these in repeated cells or
        /// loops pays for a lookup on each read.
        /// </summary>
        public static string Phrase_OK { get { return GetString("Phrase_OK", ""); } }
        public static string Phrase_Yes { get { return GetString("Phrase_Yes", ""); } }
        public static string Phrase_No { get { return GetString("Phrase_No", ""); } }
        public static string Phrase_Save { get { return GetString("Phrase_Save", ""); } }
        public static string Phrase_Cancel { get { return GetString("Phrase_Cancel", ""); } }
        public static string Phrase_Close { get { return GetString("Phrase_Close", ""); } }
        public static string Phrase_Skip { get { return GetString("Phrase_Skip", ""); } }
        public static string Phrase_Login { get { return GetString("Phrase_Login", ""); } }
        public static string Phrase_MembershipNumberLogin { get { return GetString("Phrase_MembershipNumberLogin", ""); } }
        public static string Phrase_EmailLogin { get { return GetString("Phrase_EmailLogin", ""); } }
        public static string Phrase_Logout { get { return GetString("Phrase_Logout", ""); } }
        public static string Phrase_Register { get { return GetString("Phrase_Register", ""); } }
        public static string Phrase_EmailAddress { get { return GetString("Phrase_EmailAddress", ""); } }
        public static string Phrase_Password { get { return GetString("Phrase_Password", ""); } }
        public static string Phrase_MembershipNumber { get { return GetString("Phrase_MembershipNumber", ""); } }
        public static string Phrase_FirstName { get { return GetString("Phrase_FirstName", ""); } }
        public static string Phrase_LastName { get { return GetString("Phrase_LastName", ""); } }
        /// <summary>
        /// This is one of the few early entries with a non-empty fallback. When the cache misses,
        /// the label reads Country, while neighbours such as Phrase_HomeCountry show nothing.
        /// </summary>
        public static string Phrase_Country { get { return GetString("Phrase_Country", "Country"); } }
        public static string Phrase_HomeCountry { get { return GetString("Phrase_HomeCountry", ""); } }
        public static string Phrase_Phone { get { return GetString("Phrase_Phone", ""); } }
        public static string Phrase_Email { get { return GetString("Phrase_Email", ""); } }
        public static string Phrase_YourEmail { get { return GetString("Phrase_YourEmail", ""); } }
        public static string Phrase_EnterCommentHere { get { return GetString("Phrase_EnterCommentHere", ""); } }
        public static string Phrase_EnterYourEmailAddress { get { return GetString("Phrase_EnterYourEmailAddress", ""); } }
        public static string Phrase_UseYourCorporateEmailAddress { get { return GetString("Phrase_UseYourCorporateEmailAddress", ""); } }
        public static string Phrase_AnEmailHasBeenSentToVerify { get { return GetString("Phrase_AnEmailHasBeenSentToVerify", ""); } }
        public static string Phrase_FullScreen { get { return GetString("Phrase_FullScreen", ""); } }
        public static string Phrase_ForgotPassword { get { return GetString("Phrase_ForgotPassword", ""); } }
        public static string Phrase_RememberId { get { return GetString("Phrase_RememberId", ""); } }
        public static string Phrase_Welcome { get { return GetString("Phrase_Welcome", ""); } }
        public static string Phrase_CallForAssistance { get { return GetString("Phrase_CallForAssistance", ""); } }
        public static string Phrase_EmailUs { get { return GetString("Phrase_EmailUs", ""); } }
        public static string Phrase_ConfirmPassword { get { return GetString("Phrase_ConfirmPassword", ""); } }
        /// <summary>
        /// The fallback Search keeps the search prompt readable even before any translation is
        /// loaded. Phrase_SearchCountries, a few entries below, has no such fallback.
        /// </summary>
        public static string Phrase_Search { get { return GetString("Phrase_Search", "Search"); } }
        public static string Phrase_SearchCountries { get { return GetString("Phrase_SearchCountries", ""); } }
        /// <summary>
        /// The fallback Settings gives the settings entry a visible caption when the cache has no
        /// text. Most of the Phrase_Settings_* items below fall back to "".
        /// </summary>
        public static string Phrase_Settings { get { return GetString("Phrase_Settings", "Settings"); } }
        public static string Phrase_Contact { get { return GetString("Phrase_Contact", ""); } }
        public static string Phrase_Language { get { return GetString("Phrase_Language", ""); } }
        public static string Phrase_AssistanceCenters { get { return GetString("Phrase_AssistanceCenters", ""); } }
        public static string Phrase_Clinics { get { return GetString("Phrase_Clinics", ""); } }
        public static string Phrase_Profile { get { return GetString("Phrase_Profile", ""); } }
        /// <summary>
        /// The settings menu entries come in title and _SubTitle pairs. Each half is looked up on
        /// its own, so one can be translated while its partner still shows "" until both keys exist
        /// in the cache.
        /// </summary>
        public static string Phrase_Settings_MyProfile { get { return GetString("Phrase_Settings_MyProfile", ""); } }
        public static string Phrase_Settings_Notification { get { return GetString("Phrase_Settings_Notification", ""); } }
        public static string Phrase_Settings_Languages { get { return GetString("Phrase_Settings_Languages", ""); } }
        public static string Phrase_Settings_MyProfile_SubTitle { get { return GetString("Phrase_Settings_MyProfile_SubTitle", ""); } }
        public static string Phrase_Settings_PushSettings { get { return GetString("Phrase_Settings_PushSettings", ""); } }
        public static string Phrase_Settings_PushSettings_SubTitle { get { return GetString("Phrase_Settings_PushSettings_SubTitle", ""); } }
        public static string Phrase_Settings_Information { get { return GetString("Phrase_Settings_Information", ""); } }
        public static string Phrase_Settings_Information_SubTitle { get { return GetString("Phrase_Settings_Information_SubTitle", ""); } }
        public static string Phrase_Settings_Sync { get { return GetString("Phrase_Settings_Sync", ""); } }
        public static string Phrase_Settings_Sync_SubTitle { get { return GetString("Phrase_Settings_Sync_SubTitle", ""); } }
        public static string Phrase_Settings_ContentSettings { get { return GetString("Phrase_Settings_ContentSettings", ""); } }
        public static string Phrase_Settings_ContentSettings_SubTitle { get { return GetString("Phrase_Settings_ContentSettings_SubTitle", ""); } }
        /// <summary>
        /// The fallback wording need not mirror the key: this key reads PushSettings, but its
        /// fallback is Alert &amp; Location Settings. Edit the fallback text without touching the
        /// key, or existing translations stop matching.
        /// </summary>
        public static string Phrase_PushSettings { get { return GetString("Phrase_PushSettings", "Alert & Location Settings"); } }
        public static string Phrase_Feedback { get { return GetString("Phrase_Feedback", ""); } }
        public static string Phrase_HelpCenter { get { return GetString("Phrase_HelpCenter", ""); } }
        public static string Phrase_SyncDevice { get { return GetString("Phrase_SyncDevice", ""); } }
        public static string Phrase_SyncSettings { get { return GetString("Phrase_SyncSettings", ""); } }
        /// <summary>
        /// The four SyncOnLaunch keys are separate entries for a caption, a Wi-Fi variant, an
        /// explanation and a detail line. All fall back to "", so each needs its own cache text to
        /// show anything.
        /// </summary>
        public static string Phrase_SyncOnLaunch { get { return GetString("Phrase_SyncOnLaunch", ""); } }
        public static string Phrase_SyncOnLaunchWifi { get { return GetString("Phrase_SyncOnLaunchWifi", ""); } }
        public static string Phrase_SyncOnLaunchExplanation { get { return GetString("Phrase_SyncOnLaunchExplanation", ""); } }
        public static string Phrase_SyncOnLaunchDetail { get { return GetString("Phrase_SyncOnLaunchDetail", ""); } }
        public static string Phrase_RateApp { get { return GetString("Phrase_RateApp", ""); } }
        public static string Phrase_MemberBenefits { get { return GetString("Phrase_MemberBenefits", ""); } }
        public static string Phrase_TermsAndConditions { get { return GetString("Phrase_TermsAndConditions", ""); } }
        public static string Phrase_PrivacyPolicy { get { return GetString("Phrase_PrivacyPolicy", ""); } }
        public static string Phrase_LatestNews { get { return GetString("Phrase_LatestNews", ""); } }
        /// <summary>
        /// The saved-country and summary captions that follow are all plain lookups. Like most
        /// entries in this block, a missing key leaves the label empty rather than English.
        /// </summary>
        public static string Phrase_SavedCountryAlerts { get { return GetString("Phrase_SavedCountryAlerts", ""); } }
        public static string Phrase_CountrySummary { get { return GetString("Phrase_CountrySummary", ""); } }
        public static string Phrase_ViewLatestNews { get { return GetString("Phrase_ViewLatestNews", ""); } }
        public static string Phrase_SavedCountries { get { return GetString("Phrase_SavedCountries", ""); } }
        public static string Phrase_ViewSavedCountries { get { return GetString("Phrase_ViewSavedCountries", ""); } }
        public static string Phrase_CompanyResources { get { return GetString("Phrase_CompanyResources", ""); } }
        public static string Phrase_ViewAlerts { get { return GetString("Phrase_ViewAlerts", ""); } }
        public static string Phrase_ViewAll { get { return GetString("Phrase_ViewAll", ""); } }
        public static string Phrase_ViewCompanyResources { get { return GetString("Phrase_ViewCompanyResources", ""); } }
        public static string Phrase_TravelResources { get { return GetString("Phrase_TravelResources", ""); } }
        /// <summary>
        /// Subtitle keys in this group are spelled with both SubTitle and Subtitle casing. A lookup
        /// matches only the exact spelling in the getter, so new translations must copy it
        /// character for character.
        /// </summary>
        public static string Phrase_TravelResourcesSubTitle { get { return GetString("Phrase_TravelResourcesSubTitle", ""); } }
        public static string Phrase_TravelItinerary { get { return GetString("Phrase_TravelItinerary", ""); } }
        public static string Phrase_TravelItinerarySubtitle { get { return GetString("Phrase_TravelItinerarySubtitle", ""); } }
        public static string Phrase_OurClinics { get { return GetString("Phrase_OurClinics", ""); } }
        public static string Phrase_OurClinicsSubtitle { get { return GetString("Phrase_OurClinicsSubtitle", ""); } }
        public static string Phrase_TrendingTopics { get { return GetString("Phrase_TrendingTopics", ""); } }
        public static string Phrase_TrendingTopicsSubtitle { get { return GetString("Phrase_TrendingTopicsSubtitle", ""); } }
        public static string Phrase_TravelAdvice { get { return GetString("Phrase_TravelAdvice", ""); } }
        public static string Phrase_SecurityAdvice { get { return GetString("Phrase_SecurityAdvice", ""); } }
        public static string Phrase_MedicalAdvice { get { return GetString("Phrase_MedicalAdvice", ""); } }
        public static string Phrase_MedicalOverview { get { return GetString("Phrase_MedicalOverview", ""); } }
        public static string Phrase_SecurityOverview { get { return GetString("Phrase_SecurityOverview", ""); } }
        public static string Phrase_TravelOverview { get { return GetString("Phrase_TravelOverview", ""); } }
        public static string Phrase_Cities { get { return GetString("Phrase_Cities", ""); } }
        public static string Phrase_GlobalInformation { get { return GetString("Phrase_GlobalInformation", ""); } }
        public static string Phrase_View { get { return GetString("Phrase_View", ""); } }
        public static string Phrase_ClinicsPageHeader { get { return GetString("Phrase_ClinicsPageHeader", ""); } }
        public static string Phrase_AssistanceCenterPageHeader { get { return GetString("Phrase_AssistanceCenterPageHeader", ""); } }
        /// <summary>
        /// The risk, alert and check-in captions here use their names as keys and empty fallbacks.
        /// Any screen using them shows blank text until the cache provides the phrase.
        /// </summary>
        public static string Phrase_ViewRiskBreakdown { get { return GetString("Phrase_ViewRiskBreakdown", ""); } }
        public static string Phrase_ViewAllAlerts { get { return GetString("Phrase_ViewAllAlerts", ""); } }
        public static string Phrase_RiskRatings { get { return GetString("Phrase_RiskRatings", ""); } }
        public static string Phrase_SaveLocation { get { return GetString("Phrase_SaveLocation", ""); } }
        public static string Phrase_CheckIn { get { return GetString("Phrase_CheckIn", ""); } }
        public static string Phrase_PartlyCloudy { get { return GetString("Phrase_PartlyCloudy", ""); } }
        public static string Phrase_Synchronizing { get { return GetString("Phrase_Synchronizing", ""); } }
        public static string Phrase_SyncCompletedSuccessfully { get { return GetString("Phrase_SyncCompletedSuccessfully", ""); } }
        public static string Phrase_HelpCallForAssistance { get { return GetString("Phrase_HelpCallForAssistance", ""); } }
        public static string Phrase_RegisterLoginByEmail { get { return GetString("Phrase_RegisterLoginByEmail", ""); } }
        /// <summary>
        /// The login progress and validation messages fall back to "". A dialog built from these
        /// shows an empty body when translations are absent.
        /// </summary>
        public static string Phrase_LoggingIn { get { return GetString("Phrase_LoggingIn", ""); } }
        public static string Phrase_LoginMembershipNumberNotValid { get { return GetString("Phrase_LoginMembershipNumberNotValid", ""); } }
        public static string Phrase_LoginEnterValidMembershipNumber { get { return GetString("Phrase_LoginEnterValidMembershipNumber", ""); } }
        public static string Phrase_Confirm { get { return GetString("Phrase_Confirm", ""); } }
        public static string Phrase_Alert { get { return GetString("Phrase_Alert", ""); } }
        public static string Phrase_Alerts { get { return GetString("Phrase_Alerts", ""); } }
        public static string Phrase_LatestAlerts { get { return GetString("Phrase_LatestAlerts", ""); } }

        /// <summary>
        /// The help-form labels start here. They are separate keys, so each field label and the
        /// page header and content can be translated independently.
        /// </summary>
        public static string Phrase_Help { get { return GetString("Phrase_Help", ""); } }
        public static string Phrase_HelpPageHeader { get { return GetString("Phrase_HelpPageHeader", ""); } }
        public static string Phrase_HelpPageContent { get { return GetString("Phrase_HelpPageContent", ""); } }
        public static string Phrase_HelpEmail { get { return GetString("Phrase_HelpEmail", ""); } }
        public static string Phrase_HelpName { get { return GetString("Phrase_HelpName", ""); } }
        public static string Phrase_HelpCompany { get { return GetString("Phrase_HelpCompany", ""); } }
        public static string Phrase_HelpProblemDetail { get { return GetString("Phrase_HelpProblemDetail", ""); } }
        public static string Phrase_Submit { get { return GetString("Phrase_Submit", ""); } }
        public static string Phrase_HelpForgotMembership { get { return GetString("Phrase_HelpForgotMembership", ""); } }
        public static string Phrase_HelpTroubleLog { get { return GetString("Phrase_HelpTroubleLog", ""); } }
        public static string Phrase_HelpAssistanceHeader { get { return GetString("Phrase_HelpAssistanceHeader", ""); } }
        public static string Phrase_CallAssistanceNow { get { return GetString("Phrase_CallAssistanceNow", ""); } }
        public static string Phrase_LoginCaption { get { return GetString("Phrase_LoginCaption", ""); } }
        public static string Phrase_AlertBoxHeader { get { return GetString("Phrase_AlertBoxHeader", ""); } }
        /// <summary>
        /// The registration and password-reset outcome messages follow. Only
        /// PAGE_InvalidPasswordReset carries English fallback text, so in the valid case an empty
        /// cache yields an empty message.
        /// </summary>
        public static string Phrase_LoginbyEmailInvalid { get { return GetString("Phrase_LoginbyEmailInvalid", ""); } }
        public static string Phrase_ValidRegistration { get { return GetString("Phrase_ValidRegistration", ""); } }
        public static string Phrase_InvalidRegistration { get { return GetString("Phrase_InvalidRegistration", ""); } }
        public static string PAGE_TITLE_Registration { get { return GetString("PAGE_TITLE_Registration", ""); } }
        public static string PAGE_ValidPasswordReset { get { return GetString("PAGE_ValidPasswordReset", ""); } }
        /// <summary>
        /// This fallback is a complete sentence, so the invalid-reset notice stays readable without
        /// a translation, unlike the PAGE_ValidPasswordReset entry just above.
        /// </summary>
        public static string PAGE_InvalidPasswordReset { get { return GetString("PAGE_InvalidPasswordReset", "If your user name is valid you will receive an email to reset your password. If you do not receive a message contact online help."); } }
        public static string Phrase_Accept { get { return GetString("Phrase_Accept", ""); } }
        public static string Phrase_Reject { get { return GetString("Phrase_Reject", ""); } }
        public static string Phrase_HelpAbout { get { return GetString("Phrase_HelpAbout", ""); } }
        public static string Phrase_SendFeedback { get { return GetString("Phrase_SendFeedback", ""); } }
        public static string Phrase_ThirdPartyInfo { get { return GetString("Phrase_ThirdPartyInfo", ""); } }
        public static string Phrase_Settings_NeedFurtherAssistance { get { return GetString("Phrase_Settings_NeedFurtherAssistance", ""); } }
        public static string Phrase_Settings_VisitHelpCenter { get { return GetString("Phrase_Settings_VisitHelpCenter", ""); } }
        public static string Phrase_Membership { get { return GetString("Phrase_Membership", ""); } }
        /// <summary>
        /// The device and version labels below are captions only. The values they label, such as
        /// the OS version or push token, are not produced in this class.
        /// </summary>
        public static string Phrase_AssistanceCenterNumber { get { return GetString("Phrase_AssistanceCenterNumber", ""); } }
        public static string Phrase_247Assistance { get { return GetString("Phrase_247Assistance", ""); } }
        public static string Phrase_DeviceModel { get { return GetString("Phrase_DeviceModel", ""); } }
        public static string Phrase_Version { get { return GetString("Phrase_Version", ""); } }
        public static string Phrase_OSVersion { get { return GetString("Phrase_OSVersion", ""); } }
        public static string Phrase_DeviceID { get { return GetString("Phrase_DeviceID", ""); } }
        public static string Phrase_PushToken { get { return GetString("Phrase_PushToken", ""); } }
        /// <summary>
        /// The alert type names and push-notification texts from here onward carry English
        /// fallbacks: Travel Security, Medical, Alerts and so on. The push settings page therefore
        /// stays readable when its keys are missing.
        /// </summary>
        public static string Phrase_AlertTravel { get { return GetString("Phrase_AlertTravel", "Travel Security"); } }
        public static string Phrase_AlertMedical { get { return GetString("Phrase_AlertMedical", "Medical"); }}
        public static string Phrase_HeaderPushNotify { get { return GetString("Phrase_HeaderPushNotify", "Alerts"); } }
        /// <summary>
        /// The detail fallback is a full sentence, and a translated version replaces it entirely.
        /// There is no merging of the two.
        /// </summary>
        public static string Phrase_DetailPushNotify { get { return GetString("Phrase_DetailPushNotify", "Receive alerts impacting your current location via push notification while you are travelling."); } }
        public static string Phrase_HeaderPushNotifyAlert { get { return GetString("Phrase_HeaderPushNotifyAlert", "Type of Alerts"); } }
        public static string Phrase_HeaderPushNotifyCountry { get { return GetString("Phrase_HeaderPushNotifyCountry", "Home Location"); } }
        /// <summary>
        /// The caption fallback ends with a colon, so the layout can place a location value after
        /// it. A translation that drops the colon changes how the pair reads.
        /// </summary>
        public static string Phrase_CountryCaption { get { return GetString("Phrase_CountryCaption", "Receive alerts while in your Home Location:"); } }
        public static string Phrase_PushCountryAlert { get { return GetString("Phrase_PushCountryAlert", ""); } }
        /// <summary>
        /// This and the other entries written with "}}" at the end behave exactly like their
        /// neighbours. The brace spacing has no effect.
        /// </summary>
        public static string Phrase_CountryGuideOverview { get { return GetString("Phrase_CountryGuideOverview", ""); }}
        public static string Phrase_HeaderContentSetting { get { return GetString("Phrase_HeaderContentSetting", ""); } }
        public static string Phrase_DetailContentSetting { get { return GetString("Phrase_DetailContentSetting", ""); } }
        public static string Phrase_PrimaryEmail { get { return GetString("Phrase_PrimaryEmail", ""); }}
        public static string Phrase_PhoneNumber { get { return GetString("Phrase_PhoneNumber", ""); } }
        public static string Phrase_Done { get { return GetString("Phrase_Done", ""); } }
        public static string Phrase_DoNotAllow { get { return GetString("Phrase_DoNotAllow", ""); } }

        /// <summary>
        /// The country guide captions, including the English-variant label, are plain lookups with
        /// empty fallbacks.
        /// </summary>
        public static string Phrase_CountryGuideEnglish { get { return GetString("Phrase_CountryGuideEnglish", ""); }}
        public static string Phrase_CountryGuide { get { return GetString("Phrase_CountryGuide", ""); } }
        public static string Phrase_MyTravelItinerary { get { return GetString("Phrase_MyTravelItinerary", ""); }}

        /// <summary>
        /// The feedback and help validation messages follow. Each required-field message is its own
        /// key, so a form shows "" for any rule whose key is untranslated.
        /// </summary>
        public static string Phrase_FeedbackContent { get { return GetString("Phrase_FeedbackContent", ""); } }
        public static string Phrase_FeedbackRequired { get { return GetString("Phrase_FeedbackRequired", ""); } }
        public static string Phrase_SuccessFeedback { get { return GetString("Phrase_SuccessFeedback", ""); } }
        public static string Phrase_HelpEmailRequired { get { return GetString("Phrase_HelpEmailRequired", ""); }}
        public static string Phrase_HelpTypeRequired { get { return GetString("Phrase_HelpTypeRequired", ""); } }
        public static string Phrase_SuccessHelp { get { return GetString("Phrase_SuccessHelp", ""); } }
        public static string Phrase_ErrorHelp { get { return GetString("Phrase_ErrorHelp", ""); } }
        public static string Phrase_Success { get { return GetString("Phrase_Success", ""); } }
        public static string Phrase_TryAgain { get { return GetString("Phrase_TryAgain", ""); } }
        /// <summary>
        /// The sync status keys mix the prefixes Phrase_Sync_ and Phrase_Synch_ as written. Lookups
        /// are by exact key, so each translation must be stored under the spelling used in its
        /// getter.
        /// </summary>
        public static string Phrase_Sync_SynchingAlerts { get { return GetString("Phrase_Sync_SynchingAlerts", ""); } }
        public static string Phrase_Synch_DownloadingContent { get { return GetString("Phrase_Synch_DownloadingContent", ""); } }
        public static string Phrase_Synch_SynchingContent { get { return GetString("Phrase_Synch_SynchingContent", ""); } }
        public static string Phrase_Synching { get { return GetString("Phrase_Synching", ""); } }
        public static string Phrase_Downloading { get { return GetString("Phrase_Downloading", ""); } }
        public static string Phrase_Updated { get { return GetString("Phrase_Updated", ""); } }
        public static string Phrase_Sync_Completed { get { return GetString("Phrase_Sync_Completed", ""); } }
        public static string Phrase_Sync_Cancelled { get { return GetString("Phrase_Sync_Cancelled", ""); } }
        public static string Phrase_SynchronizeNow { get { return GetString("Phrase_SynchronizeNow", ""); } }
        public static string Phrase_SynchCancel { get { return GetString("Phrase_SynchCancel", ""); } }
        /// <summary>
        /// The registration validation messages begin here. There is one key per failure case,
        /// including separate country-code and phone messages, and all fall back to "".
        /// </summary>
        public static string Phrase_InvalidEmail { get { return GetString("Phrase_InvalidEmail", ""); } }
        public static string Phrase_UsernameExists { get { return GetString("Phrase_UsernameExists", ""); } }
        public static string Phrase_EmailNotSupported { get { return GetString("Phrase_EmailNotSupported", ""); } }
        public static string Phrase_RegistrationFail { get { return GetString("Phrase_RegistrationFail", ""); } }
        public static string Phrase_RequiredEmail { get { return GetString("Phrase_RequiredEmail", ""); } }
        public static string Phrase_RegisterInvalidEmail { get { return GetString("Phrase_RegisterInvalidEmail", ""); } }
        public static string Phrase_RegisterInvalidPhone { get { return GetString("Phrase_RegisterInvalidPhone", ""); } }
        public static string Phrase_RequiredPassword { get { return GetString("Phrase_RequiredPassword", ""); } }
        public static string Phrase_NewUserCreateAccount { get { return GetString("Phrase_NewUserCreateAccount", ""); } }
        public static string Phrase_LoginWithMembershipID { get { return GetString("Phrase_LoginWithMembershipID", ""); } }
        public static string Phrase_RequiredCountry { get { return GetString("Phrase_RequiredCountry", ""); } }
        public static string Phrase_RequiredFirstName { get { return GetString("Phrase_RequiredFirstName", ""); } }
        public static string Phrase_RequiredLastName { get { return GetString("Phrase_RequiredLastName", ""); } }
        public static string Phrase_RequiredPhone { get { return GetString("Phrase_RequiredPhone", ""); } }
        public static string Phrase_RequiredCountryCodePhone { get { return GetString("Phrase_RequiredCountryCodePhone", ""); } }
        public static string Phrase_RequiredCountryCode { get { return GetString("Phrase_RequiredCountryCode", ""); } }
        public static string Phrase_DetectCurrentLocation { get { return GetString("Phrase_DetectCurrentLocation", ""); } }
        public static string Phrase_SavedLocation { get { return GetString("Phrase_SavedLocation", ""); } }
        public static string Phrase_ProfileTopMessage { get { return GetString("Phrase_ProfileTopMessage", ""); } }
        public static string Phrase_SpecialAdvisory { get { return GetString("Phrase_SpecialAdvisory", ""); } }
        public static string Phrase_CountryList { get { return GetString("Phrase_CountryList", ""); } }
        public static string Phrase_OtherAlert { get { return GetString("Phrase_OtherAlert", ""); } }
        public static string Phrase_EmptyAlertMessage { get { return GetString("Phrase_EmptyAlertMessage", ""); } }
        public static string Phrase_EmptyCountryAlertMessage { get { return GetString("Phrase_EmptyCountryAlertMessage", ""); } }
        public static string Phrase_ResetPassword { get { return GetString("Phrase_ResetPassword", ""); } }

        /// <summary>
        /// The password reset success message and the country add/remove confirmation follow. The
        /// later Phrase_CountryAddConfirmation and Phrase_CountryRemoveConfirmation are separate
        /// keys from the combined Phrase_CountryAddRemoveConfirmation here.
        /// </summary>
        public static string Phrase_SuccessResetPassword { get { return GetString("Phrase_SuccessResetPassword", ""); } }
        public static string Phrase_CountryAddRemoveConfirmation { get { return GetString("Phrase_CountryAddRemoveConfirmation", ""); } }
        public static string Phrase_Add { get { return GetString("Phrase_Add", ""); } }
        public static string Phrase_Remove { get { return GetString("Phrase_Remove", ""); } }
        public static string Phrase_Services { get { return GetString("Phrase_Services", ""); } }
        public static string Phrase_EnterAddressLocation { get { return GetString("Phrase_EnterAddressLocation", ""); } }
        public static string Phrase_EmptyCountryList { get { return GetString("Phrase_EmptyCountryList", ""); } }
        public static string Phrase_Map { get { return GetString("Phrase_Map", ""); } }
        public static string Phrase_HeaderProfileMessage { get { return GetString("Phrase_HeaderProfileMessage", ""); } }
        public static string Phrase_ProfileCreationConfirmation { get { return GetString("Phrase_ProfileCreationConfirmation", ""); } }
        public static string Phrase_SuccessCheckedIn { get { return GetString("Phrase_SuccessCheckedIn", ""); } }
        public static string Phrase_MapUnavailable { get { return GetString("Phrase_MapUnavailable", ""); } }
        /// <summary>
        /// These URL_ and DEFAULT_ entries hold link and contact values rather than wording, yet
        /// they come from the same language cache. With the empty fallback, a caller gets "" for a
        /// missing link or number and must handle that before opening or dialing it.
        /// </summary>
        public static string URL_TrustURL { get { return GetString("URL_TrustURL", ""); } }
        public static string URL_HelpCenter { get { return GetString("URL_HelpCenter", ""); } }
        public static string DEFAULT_AssistanceCenterName { get { return GetString("DEFAULT_AssistanceCenterName", ""); } }
        public static string DEFAULT_AssistanceCenterNumber { get { return GetString("DEFAULT_AssistanceCenterNumber", ""); } }

        /// <summary>
        /// The profile create and update outcomes come in Success and Fail pairs. Each pair has two
        /// keys, and both fall back to "".
        /// </summary>
        public static string Phrase_EmailAddressExists { get { return GetString("Phrase_EmailAddressExists", ""); } }
        public static string Phrase_WifiOff { get { return GetString("Phrase_WifiOff", ""); } }
        public static string Phrase_ProfileCreatedSuccess { get { return GetString("Phrase_ProfileCreatedSuccess", ""); } }
        public static string Phrase_ProfileCreatedFail { get { return GetString("Phrase_ProfileCreatedFail", ""); } }
        public static string Phrase_ProfileUpdatedSuccess { get { return GetString("Phrase_ProfileUpdatedSuccess", ""); } }
        public static string Phrase_ProfileUpdatedFail { get { return GetString("Phrase_ProfileUpdatedFail", ""); } }
        public static string Phrase_ProfileNotFound { get { return GetString("Phrase_ProfileNotFound", ""); } }
        public static string Phrase_UpdateLoginFail { get { return GetString("Phrase_UpdateLoginFail", ""); } }
        public static string Phrase_MobileLoginDisabled { get { return GetString("Phrase_MobileLoginDisabled", ""); } }
        public static string Phrase_MembershipTypeBlank { get { return GetString("Phrase_MembershipTypeBlank", ""); } }

        /// <summary>
        /// The limit messages here are plain text. Phrase_FavoriteCountryMaxLimit25 is returned as
        /// stored, with no formatting applied.
        /// </summary>
        public static string Phrase_WrongMembershipLimit { get { return GetString("Phrase_WrongMembershipLimit", ""); } }
        public static string Phrase_WrongEmailLimit { get { return GetString("Phrase_WrongEmailLimit", ""); } }
        public static string Phrase_NotificationGetSettingsFailed { get { return GetString("Phrase_NotificationGetSettingsFailed", ""); } }
        public static string Phrase_NotificationSettingFailed { get { return GetString("Phrase_NotificationSettingFailed", ""); } }
        public static string Phrase_PasswordResetFailed { get { return GetString("Phrase_PasswordResetFailed", ""); } }
        public static string Phrase_MembershipNumberMissing { get { return GetString("Phrase_MembershipNumberMissing", ""); } }
        /// <summary>
        /// Unlike Phrase_FavoriteCountryMaxLimit further down, this key is not passed through
        /// string.Format. Any number in it is whatever the translation text contains.
        /// </summary>
        public static string Phrase_FavoriteCountryMaxLimit25 { get { return GetString("Phrase_FavoriteCountryMaxLimit25", ""); } }
        public static string Phrase_LoginEmailRequiredItinerary { get { return GetString("Phrase_LoginEmailRequiredItinerary", ""); } }
        public static string Phrase_LogoutandRegister { get { return GetString("Phrase_LogoutandRegister", ""); } }
        public static string Phrase_SearchTrips { get { return GetString("Phrase_SearchTrips", ""); } }
        public static string Phrase_Sort { get { return GetString("Phrase_Sort", ""); } }
        public static string Phrase_CheckinFailed { get { return GetString("Phrase_CheckinFailed", ""); } }
        /// <summary>
        /// The check-in and map messages are plain lookups. Any country or map details a screen
        /// needs are not supplied in this class.
        /// </summary>
        public static string Phrase_ChinaCheckin { get { return GetString("Phrase_ChinaCheckin", ""); } }
        public static string Phrase_MapNotReachable { get { return GetString("Phrase_MapNotReachable", ""); } }
        /// <summary>
        /// The content, interface and setting language captions are three separate keys. The class
        /// itself does not choose a language; it only reads whatever text the cache returns.
        /// </summary>
        public static string Phrase_ContentLanguage { get { return GetString("Phrase_ContentLanguage", ""); } }
        public static string Phrase_InterfaceLanguage { get { return GetString("Phrase_InterfaceLanguage", ""); } }
        public static string Phrase_SettingLanguage { get { return GetString("Phrase_SettingLanguage", ""); } }
        public static string Phrase_ErrorGettingAlerts { get { return GetString("Phrase_ErrorGettingAlerts", ""); } }
        public static string Phrase_All { get { return GetString("Phrase_All", ""); } }
        public static string Phrase_Saved { get { return GetString("Phrase_Saved", ""); } }
        /// <summary>
        /// The empty-state and notification messages use empty fallbacks. A list with nothing in it
        /// shows a blank notice when these keys are untranslated.
        /// </summary>
        public static string Phrase_AlertNotFoundMessage { get { return GetString("Phrase_AlertNotFoundMessage", ""); } }
        public static string Phrase_Notification { get { return GetString("Phrase_Notification", ""); } }
        public static string Phrase_NotificationConfirmation { get { return GetString("Phrase_NotificationConfirmation", ""); } }
        public static string Phrase_NotificationNotFoundMessage { get { return GetString("Phrase_NotificationNotFoundMessage", ""); } }
        public static string Phrase_Current { get { return GetString("Phrase_Current", ""); } }
        public static string Phrase_Completed { get { return GetString("Phrase_Completed", ""); } }
        public static string Phrase_Unread { get { return GetString("Phrase_Unread", ""); } }
        public static string Phrase_LanguageDataError { get { return GetString("Phrase_LanguageDataError", ""); } }
        public static string Phrase_Default { get { return GetString("Phrase_Default", ""); } }
        /// <summary>
        /// string.Format runs outside GetString's try, so a stored template with malformed braces
        /// or an index above {0} throws FormatException from this getter. When the translation is
        /// missing, Format("", "English") yields "". A template such as "Only {0} is supported"
        /// becomes "Only English is supported".
        /// </summary>
        public static string Phrase_LanguageNotSupported { get { return string.Format(GetString("Phrase_LanguageNotSupported", ""), "English"); } }
        /// <summary>
        /// The number 25 is written into this getter, so the displayed count changes only by
        /// editing it here. Example: the template "Up to {0}" becomes "Up to 25". A missing key
        /// yields "", because formatting an empty template returns an empty string.
        /// </summary>
        public static string Phrase_FavoriteCountryMaxLimit { get { return string.Format(GetString("Phrase_FavoriteCountryMaxLimit", ""), 25); } }
        /// <summary>
        /// This is the raw template the next three getters use as their format string. Reading it
        /// directly returns any {0} placeholder unfilled.
        /// </summary>
        public static string Phrase_CachedData { get { return GetString("Phrase_CachedData", ""); } }
        /// <summary>
        /// Formats Phrase_CachedData with the last full sync date converted to local time by the
        /// IAppService from Xamarin.Forms DependencyService. None of this runs inside GetString's
        /// try. If no IAppService is registered, Get returns null and the call throws
        /// NullReferenceException. An empty template yields "" whatever the date.
        /// </summary>
        public static string Phrase_CachedAlertData { get { return string.Format(Phrase_CachedData, Xamarin.Forms.DependencyService.Get<IAppService>().ConvertUTCToLocalTimeZone(Service.LocalCache.Settings.LastFullSyncDate)); } }
        /// <summary>
        /// Builds exactly the same string as Phrase_CachedAlertData: the same template, service
        /// call and sync date, with no key of its own. Changing its wording means giving it a
        /// separate key.
        /// </summary>
        public static string Phrase_ItineraryNotConnected { get { return string.Format(Phrase_CachedData, Xamarin.Forms.DependencyService.Get<IAppService>().ConvertUTCToLocalTimeZone(Service.LocalCache.Settings.LastFullSyncDate)); } }
        /// <summary>
        /// This is also identical to Phrase_CachedAlertData, so all three properties show the same
        /// cached-data text and carry the same exception risk from the dependency service.
        /// </summary>
        public static string Phrase_CachedItineraryData { get { return string.Format(Phrase_CachedData, Xamarin.Forms.DependencyService.Get<IAppService>().ConvertUTCToLocalTimeZone(Service.LocalCache.Settings.LastFullSyncDate)); } }
        public static string Phrase_ErrorGettingItinerary { get { return GetString("Phrase_ErrorGettingItinerary", ""); } }
        public static string Phrase_LinkHelpTroubleLog { get { return GetString("Phrase_LinkHelpTroubleLog", ""); } }
        /// <summary>
        /// The travel segment labels for departs, arrives and check-out use their own keys.
        /// </summary>
        public static string Phrase_Travel_Departs { get { return GetString("Phrase_Travel_Departs", ""); } }
        public static string Phrase_Travel_Arrives { get { return GetString("Phrase_Travel_Arrives", ""); } }
        /// <summary>
        /// This getter reads the key Phrase_CheckIn, the same key as Phrase_CheckIn, so both
        /// properties always return identical text. No separate Phrase_Travel_Checkin key is
        /// consulted.
        /// </summary>
        public static string Phrase_Travel_Checkin { get { return GetString("Phrase_CheckIn", ""); } }
        public static string Phrase_Travel_Checkout { get { return GetString("Phrase_Travel_Checkout", ""); } }
        public static string Phrase_NoDataConnection { get { return GetString("Phrase_NoDataConnection", ""); } }
        public static string Phrase_CurrentCheckedInFind { get { return GetString("Phrase_CurrentCheckedInFind", ""); } }

        /// <summary>
        /// The medical and travel security alert captions are plain lookups. They are distinct from
        /// Phrase_AlertMedical and Phrase_AlertTravel above, which have English fallbacks.
        /// </summary>
        public static string Phrase_MedicalAlert { get { return GetString("Phrase_MedicalAlert", ""); } }
        public static string Phrase_TravelSecurityAlert { get { return GetString("Phrase_TravelSecurityAlert", ""); } }

        /// <summary>
        /// The add and remove confirmations are separate keys, and both fall back to "".
        /// </summary>
        public static string Phrase_CountryAddConfirmation { get { return GetString("Phrase_CountryAddConfirmation", ""); } }
        public static string Phrase_CountryRemoveConfirmation { get { return GetString("Phrase_CountryRemoveConfirmation", ""); } }
        public static string Phrase_EnterCorporateEmail { get { return GetString("Phrase_EnterCorporateEmail", ""); } }
        public static string Phrase_LoginTOS { get { return GetString("Phrase_LoginTOS", ""); } }

        /// <summary>
        /// This registration header is a lookup with an empty fallback. The later registration
        /// texts, from the chat section on, carry English fallbacks instead.
        /// </summary>
        public static string Phrase_RegisterHeader { get { return GetString("Phrase_RegisterHeader", ""); } }

        public static string Phrase_Call { get { return GetString("Phrase_Call", ""); } }

        /// <summary>
        /// The default-country notification message is returned as stored. No country value is
        /// inserted here.
        /// </summary>
        public static string Phrase_DefaultCountryNotificationMSG { get { return GetString("Phrase_DefaultCountryNotificationMSG", ""); } }

        /// <summary>
        /// The upgrade progress, failure and offline messages follow, along with the location
        /// detection failure texts. All fall back to "".
        /// </summary>
        public static string Phrase_UpgradingApplication { get { return GetString("Phrase_UpgradingApplication", ""); } }
        public static string Phrase_UpgradeFailedMessage { get { return GetString("Phrase_UpgradeFailedMessage", ""); } }
        public static string Phrase_UpgradeOffline { get { return GetString("Phrase_UpgradeOffline", ""); } }
        public static string Phrase_UnableToDetectLocation { get { return GetString("Phrase_UnableToDetectLocation", ""); } }
        public static string Phrase_LocationOff { get { return GetString("Phrase_LocationOff", ""); } }

        //Errors
        public static string Message_ErrorCameraAccess { get { return GetString("Message_ErrorCameraAccess", "Not able to access camera. Please check permission in your phone Settings."); } }
        /// <summary>
        /// The camera and photo-library permission errors carry complete English fallbacks. A
        /// failed lookup here still tells the user to check permissions.
        /// </summary>
        public static string Message_ErrorPhotoAccess { get { return GetString("Message_ErrorPhotoAccess", "Not able to access photos library. Please check permission in your phone Settings."); } }

        //Chat New Translations
        public static string Phrase_Chat { get { return GetString("Phrase_Chat", "Chat"); } }
        /// <summary>
        /// The chat texts from here on all carry English fallbacks, so the chat screens remain
        /// readable when the cache lacks these keys.
        /// </summary>
        public static string Phrase_StartANewSession { get { return GetString("Phrase_StartANewSession", "Start a Chat Session with Us"); } }
        public static string Phrase_NeedToChat { get { return GetString("Phrase_NeedToChat", "How can we assist you?"); } }
        public static string Phrase_Send { get { return GetString("Phrase_Send", "Send"); } }
        public static string Phrase_Sending { get { return GetString("Phrase_Sending", "Sending.."); } }
        /// <summary>
        /// The key says MyConversations but the fallback reads Completed Conversation. The English
        /// shown on a cache miss comes from the fallback, not from the key name.
        /// </summary>
        public static string Phrase_MyConversations { get { return GetString("Phrase_MyConversations", "Completed Conversation"); } }
        /// <summary>
        /// The Placeholder_ prefix is only part of the key; it is looked up exactly like the
        /// Phrase_ keys.
        /// </summary>
        public static string Placeholder_ChatMessage { get { return GetString("Placeholder_ChatMessage", "Type a message..."); } }
        /// <summary>
        /// The consent fallback is a full paragraph. A translation replaces it entirely, so the
        /// wording a user sees depends on the cache text for this key.
        /// </summary>
        public static string Message_ConsentInfo { get { return GetString("Message_ConsentInfo", "In order to provide you with Assistance, Northwind Assist may need to share data obtained during this chat with your employer, insurer or other third parties."); } }
        public static string Phrase_Allow { get { return GetString("Phrase_Allow", "Allow"); } }
        public static string Phrase_Deny { get { return GetString("Phrase_Deny", "Deny"); } }
        public static string Phrase_TermsInformedConsent { get { return GetString("Phrase_TermsInformedConsent", "Terms of Informed Consent"); } }
        public static string Phrase_AgentDisconnected { get { return GetString("Phrase_AgentDisconnected", "Agent Disconnected"); } }

        public static string Message_ChatWelcomeMessage { get { return GetString("Message_ChatWelcomeMessage", "Thank you for chatting with Northwind Assist. How may we assist you?"); } }
        /// <summary>
        /// This property returns a template with {0}, not finished text. Callers fill it with
        /// string.Format; for example, formatting it with X gives "You are now chatting with X".
        /// </summary>
        public static string Message_ChatEstablished { get { return GetString("Message_ChatEstablished", "You are now chatting with {0}"); } }
        public static string Message_ChatTimeout { get { return GetString("Message_ChatTimeout", "Chat is about to timeout..."); } }
        public static string Message_FileTransferRequest { get { return GetString("Message_FileTransferRequest", "Agent requested file transfer"); } }
        /// <summary>
        /// The transfer, joined, left and ended messages are all {0} templates. Displaying one
        /// without string.Format shows the literal braces.
        /// </summary>
        public static string Message_ChatTransfer { get { return GetString("Message_ChatTransfer", "Your case has been transferred to {0}"); } }
        public static string Message_AgentJoined { get { return GetString("Message_AgentJoined", "{0} has joined the conversation"); } }
        public static string Message_AgentLeft { get { return GetString("Message_AgentLeft", "{0} has left the conversation"); } }
        /// <summary>
        /// The fallback names the party that ended the chat through {0}. The caller decides what
        /// value goes there.
        /// </summary>
        public static string Message_ChatEnded { get { return GetString("Message_ChatEnded", "Chat session ended by {0}"); } }
        /// <summary>
        /// The key is written in lower case after the prefix. The lookup uses it exactly as shown.
        /// </summary>
        public static string Message_no_conversation { get { return GetString("Message_no_conversation", "No past conversation."); } }
        
        //PIN
        public static string PAGE_TITLE_CreateSecurityPin { get { return GetString("PAGE_TITLE_CreateSecurityPin", "Create Security PIN"); } }
        /// <summary>
        /// The PIN creation texts follow. The page title on the entry above and this caption are
        /// separate keys with slightly different fallback wording.
        /// </summary>
        public static string Phrase_CreateYourSecurityPin { get { return GetString("Phrase_CreateYourSecurityPin", "Create your security PIN"); } }
        public static string Phrase_ReEnterPin { get { return GetString("Phrase_ReEnterPin", "Re-enter PIN"); } }
        public static string Phrase_SecurityQuestion { get { return GetString("Phrase_SecurityQuestion", "Setup a secure question which will be requested in the event you forget your PIN."); } }
        public static string Phrase_SelectSecretQuestion { get { return GetString("Phrase_SelectSecretQuestion", "Select a Secret Question"); } }
        public static string Phrase_YourAnswer { get { return GetString("Phrase_YourAnswer", "Your Answer"); } }
        public static string Phrase_ConfirmYourAnswer { get { return GetString("Phrase_ConfirmYourAnswer", "Confirm Your Answer"); } }
        public static string Phrase_EnableTouchId { get { return GetString("Phrase_EnableTouchId", "Enable touch ID"); } }

        /// <summary>
        /// The PIN rules described in this fallback are text only. Nothing in this class checks a
        /// PIN against them.
        /// </summary>
        public static string Phrase_ValidatePinMessage { get { return GetString("Phrase_ValidatePinMessage", "Your PIN should not contain 4 of the same number OR Your PIN should not contain 4 consecutive numbers."); } }
        /// <summary>
        /// This is the mismatch message for the second PIN entry. It is a different key from
        /// Phrase_ReEnterPin, the field label above.
        /// </summary>
        public static string Phrase_Reenter_Pin { get { return GetString("Phrase_Reenter_Pin", "Your PINs do not match. Please re-enter."); } }

        /// <summary>
        /// The required-field messages for the security question, the answer and the confirmation
        /// are separate keys with English fallbacks.
        /// </summary>
        public static string Phrase_RequiredSecurityQuestion { get { return GetString("Phrase_RequiredSecurityQuestion", "Please select your security question."); } }
        public static string Phrase_RequiredAnswer { get { return GetString("Phrase_RequiredAnswer", "Please enter your answer."); } }
        public static string Phrase_RequiredConfirmAnswer { get { return GetString("Phrase_RequiredConfirmAnswer", "Please re-enter your answer to confirm."); } }

        /// <summary>
        /// Despite the name ValidSecurityAnswer, the fallback reports a mismatch. The text shown
        /// comes from the fallback or the cache, never from the property name.
        /// </summary>
        public static string Phrase_ValidSecurityAnswer { get { return GetString("Phrase_ValidSecurityAnswer", "Your answer does not match. Please re-enter."); } }

        public static string Phrase_HeaderProfileMessageChat { get { return GetString("Phrase_HeaderProfileMessageChat", "You must create a profile to use the chat feature."); } }

        //Security Chat PIN
        public static string Phrase_LoginEmailRequired { get { return GetString("Phrase_LoginEmailRequired", "You need to login/register your email address to access chat."); } }

        /// <summary>
        /// The set and update failure messages are distinct keys, so their wording can differ per
        /// language.
        /// </summary>
        public static string Phrase_SetSecurityQuestionFail { get { return GetString("Phrase_SetSecurityQuestionFail", "Unable to set security question. Please try again."); } }
        public static string Phrase_UpdateSecurityQuestionFail { get { return GetString("Phrase_UpdateSecurityQuestionFail", "Unable to update security question. Please try again."); } }

        public static string Phrase_UpdateSecurityQuestionSuccess { get { return GetString("Phrase_UpdateSecurityQuestionSuccess", "Your security question has been changed."); } }

        /// <summary>
        /// The current-PIN and security-PIN prompts are separate captions. The PIN itself is not
        /// handled here.
        /// </summary>
        public static string Phrase_EnterCurrentPin { get { return GetString("Phrase_EnterCurrentPin", "Enter Current PIN"); } }
        public static string Phrase_EnterSecurityPin { get { return GetString("Phrase_EnterSecurityPin", "Enter Security PIN"); } }

        public static string Phrase_ChangePin { get { return GetString("Phrase_ChangePin", "Change Security PIN"); } }
        public static string Phrase_ResetPin { get { return GetString("Phrase_ResetPin", "Forgot my PIN"); } }
        public static string Phrase_InvalidPIN { get { return GetString("Phrase_InvalidPIN", "PIN you entered is wrong."); } }
        public static string Phrase_LoginbyEmail { get { return GetString("Phrase_LoginbyEmail", "Login by Email"); } }
        /// <summary>
        /// The lockout texts below mention attempt counts and a waiting time as literal wording. No
        /// value in this class supplies those numbers.
        /// </summary>
        public static string Phrase_ChatAccountLockResetPasswordOption { get { return GetString("Phrase_ChatAccountLockResetPasswordOption", "Your account is locked. Would you like to reset your password?"); } }

        /// <summary>
        /// The figures five times and five minutes exist only in this fallback string. A
        /// translation carries whatever figures it contains.
        /// </summary>
        public static string Phrase_ChatAccountLockOut { get { return GetString("Phrase_ChatAccountLockOut", "You have entered the wrong security answer more than 5 times, please wait for 5 minutes to try again."); } }

        public static string Phrase_CreateNewPin { get { return GetString("Phrase_CreateNewPin", "Create New PIN"); } }
        public static string Phrase_ConfirmNewPin { get { return GetString("Phrase_ConfirmNewPin", "Confirm New PIN"); } }

        public static string Phrase_SuccessPINChange { get { return GetString("Phrase_SuccessPINChange", "Your PIN has been successfully changed."); } }

        public static string Phrase_Next { get { return GetString("Phrase_Next", "Next"); } }

        public static string Phrase_ForgotPin { get { return GetString("Phrase_ForgotPin", "Forgot Pin"); } }
        public static string Phrase_SetPin { get { return GetString("Phrase_SetPin", "Set Pin"); } }
        /// <summary>
        /// Two explanatory messages for the PIN reset flows follow, one for users with an existing
        /// security question and one for a forgotten PIN.
        /// </summary>
        public static string Phrase_ResetPinLogin { get { return GetString("Phrase_ResetPinLogin", "Since you have previously chosen a security question, please complete the security verification process to create a PIN"); } }
        public static string Phrase_ForgotPinLogin { get { return GetString("Phrase_ForgotPinLogin", "Please complete the security verification process to reset your PIN"); } }

        public static string Phrase_ChatLoginbyEmailInvalid { get { return GetString("Phrase_ChatLoginbyEmailInvalid", "Username and/or password incorrect. Please try again."); } }

        /// <summary>
        /// The key starts with a lower-case v, unlike the Phrase_ValidateSecurityQuestionFail key
        /// two entries down. Each must be stored in the cache with its own exact casing.
        /// </summary>
        public static string Phrase_validateSecurityQuestion { get { return GetString("Phrase_validateSecurityQuestion", "Confirm your identify by answering your security question."); } }

        public static string Phrase_ValidateSecurityQuestionFail { get { return GetString("Phrase_ValidateSecurityQuestionFail", "Answer is incorrect. Please try again."); } }

        /// <summary>
        /// The offline notice and the reset prompt below are plain lookups with English fallbacks.
        /// </summary>
        public static string Phrase_UserOffline { get { return GetString("Phrase_UserOffline", "Security credentials have been updated. You need to be online to reset PIN."); } }

        public static string Phrase_HasSecurityQuestionResetPIN { get { return GetString("Phrase_HasSecurityQuestionResetPIN", "Please reset your PIN for secure access to chat"); } }

        public static string Phrase_Title_ChangeSecurityQuestion { get { return GetString("Phrase_Title_ChangeSecurityQuestion", "Change Security Question"); } }
        public static string Phrase_Title_UpdateSecurityQuestion { get { return GetString("Phrase_Title_UpdateSecurityQuestion", "Update Security Question"); } }

        /// <summary>
        /// The confirmation prompt before changing the security question is its own key, separate
        /// from the change and update titles above.
        /// </summary>
        public static string Phrase_ConfirmUpdateSecurityQuestion { get { return GetString("Phrase_ConfirmUpdateSecurityQuestion", "Are you sure you want to update your security question/answer?"); } }

        public static string Phrase_ChatProfileCompletionConfirmation { get { return GetString("Phrase_ChatProfileCompletionConfirmation", "You need to complete your profile to access chat"); } }
        public static string Phrase_CompleteYourProfile { get { return GetString("Phrase_CompleteYourProfile", "Complete your profile"); } }

        public static string Phrase_EnterMessageToSend { get { return GetString("Phrase_EnterMessageToSend", "Please enter message to send"); } }

        /// <summary>
        /// The fallback text is returned exactly as written, spelling included, whenever the cache
        /// has no entry for this key.
        /// </summary>
        public static string Phrase_ChatAuthError { get { return GetString("Phrase_ChatAuthError", "Unable to authenicate session, Please try again later"); } }

        public static string Phrase_Me { get { return GetString("Phrase_Me", "Me"); } }

        /// <summary>
        /// The media picker actions are four separate keys, each with a short English fallback.
        /// </summary>
        public static string Phrase_Pick_Image { get { return GetString("Phrase_Pick_Image", "Pick Image"); } }
        public static string Phrase_Take_Image { get { return GetString("Phrase_Take_Image", "Take Picture"); } }
        public static string Phrase_Take_Video { get { return GetString("Phrase_Take_Video", "Record a Video"); } }
        public static string Phrase_Pick_Video { get { return GetString("Phrase_Pick_Video", "Pick Video"); } }
        public static string Phrase_SendFile { get { return GetString("Phrase_SendFile", "Send File?"); } }
        /// <summary>
        /// This is a {0} template for the selected file. Callers must format it, or the braces
        /// appear literally.
        /// </summary>
        public static string Phrase_SelectedFile { get { return GetString("Phrase_SelectedFile", "Selected file: {0}"); } }

        /// <summary>
        /// Also a {0} template, filled with whatever the caller passes when a transfer completes.
        /// </summary>
        public static string Message_FileTransferred { get { return GetString("Message_FileTransferred", "{0} has been transferred."); } }

        public static string Phrase_UnableToConnectToServer { get { return GetString("Phrase_UnableToConnectToServer", "Unable to connect to server"); } }

        public static string Phrase_Survey { get { return GetString("Phrase_Survey", "Survey"); } }

        /// <summary>
        /// The chat survey prompts and the scale end labels follow. The score itself is not handled
        /// here.
        /// </summary>
        public static string Message_ChatExperience { get { return GetString("Message_ChatExperience", "How was your chat experience?"); } }
        public static string Message_ChatRecommend { get { return GetString("Message_ChatRecommend", "How likely are you to recommend Northwind Assist to friends, family or colleagues?"); } }
        public static string Phrase_NotLikely { get { return GetString("Phrase_NotLikely", "Not Likely"); } }
        public static string Phrase_MostLikely { get { return GetString("Phrase_MostLikely", "Most Likely"); } }
        public static string Message_ChatScore { get { return GetString("Message_ChatScore", "Why did you give this score?"); } }
        public static string Message_SurveySubmitted { get { return GetString("Message_SurveySubmitted", "Thank you for your feedback."); } }

        public static string Phrase_RequireField { get { return GetString("Phrase_RequireField", "Required field"); } }

        public static string Phrase_ActiveConversationNotFound { get { return GetString("Phrase_ActiveConversationNotFound", "Active conversation not found."); } }

        public static string Message_ChatUnavailable_SystemMessage { get { return GetString("Message_ChatUnavailable_SystemMessage", "We apologize. Chat is not available at this time."); } }

        /// <summary>
        /// The {0} in this system message is left for the caller to fill before display.
        /// </summary>
        public static string Message_ChatAssistanceNumberMessage_SystemMessage { get { return GetString("Message_ChatAssistanceNumberMessage_SystemMessage", "Please call our 24/7 Assistance Centre for assistance {0}"); } }

        public static string Message_ChatUnavailable { get { return GetString("Message_ChatUnavailable", "We apologize. Chat is not available at this time. Please call our 24/7 Assistance Centre for assistance:"); } }
        /// <summary>
        /// The queue message takes the caller's position value through {0}; for example, formatting
        /// it with 3 puts "3" after "You are".
        /// </summary>
        public static string Phrase_WaitMessage { get { return GetString("Phrase_WaitMessage", "All of our agents are currently busy. You are {0} in the queue."); } }
        public static string Phrase_ImmediteAssistanceMessage { get { return GetString("Phrase_ImmediteAssistanceMessage", "For immediate assistance please contact our 24/7 Assistance Centre."); } }
        public static string Phrase_PasswordChanged { get { return GetString("Phrase_PasswordChanged", "Your credentials have changed or your account is no longer active. Please authenticate again."); } }

        public static string Phrase_ErrorRetrievingConversations { get { return GetString("Phrase_ErrorRetrievingConversations", "There was an error retrieving any new conversations. Showing Cached Data."); } }

        public static string Phrase_RequestMembershipID { get { return GetString("Phrase_RequestMembershipID", "Your email domain is not associated to a known organization; please enter your Northwind Assist membership number to authenticate."); } }

        public static string Phrase_ForgotSecurityQuestionAnswer { get { return GetString("Phrase_ForgotSecurityQuestionAnswer", "Forgot security question answer"); } }
        public static string Phrase_HelpForgotSecurityAnswer { get { return GetString("Phrase_HelpForgotSecurityAnswer", "I forgot my security question answer"); } }

        public static string Phrase_ContactingAgent { get { return GetString("Phrase_ContactingAgent", "Connecting to Agent..."); } }
        public static string Phrase_AgentTyping { get { return GetString("Phrase_AgentTyping", "Agent is typing..."); } }

        /// <summary>
        /// This is the only getter here that skips GetString. It always returns the same English
        /// literal whatever language the cache holds, and no translation key can change it.
        /// </summary>
        public static string Phrase_ChatProfileCreationConfirmation { get { return "Please complete profile/register to proceed with chat."; } }

        public static string Phrase_LoginRequired { get { return GetString("Phrase_LoginRequired", "Please complete the security verification process."); } }

        public static string Message_ChatCompleted { get { return GetString("Message_ChatCompleted", "The chat has been completed."); } }

        public static string Phrase_Dashboard { get { return GetString("Phrase_Dashboard", "Dashboard"); } }
        public static string Phrase_Explore { get { return GetString("Phrase_Explore", "Explore"); } }

        /// <summary>
        /// The {0} here is filled by the caller with the size limit; for example, formatting it
        /// with 10 gives "Attachment size cannot be more than 10 MB".
        /// </summary>
        public static string Message_AttachmentSizeLimit { get { return GetString("Message_AttachmentSizeLimit", "Attachment size cannot be more than {0} MB"); } }

        public static string Message_ErrorAttachmentUpload { get { return GetString("Message_ErrorAttachmentUpload", "Unfortunately an error occurred while uploading attachment, please try again with a smaller image/video."); } }

        public static string Phrase_CurrentConversation { get { return GetString("Phrase_CurrentConversation", "Active Chat"); } }

        /// <summary>
        /// These chat button captions are their own keys with English fallbacks, separate from
        /// Phrase_Cancel, Phrase_OK and the others above, which fall back to "".
        /// </summary>
        public static string Phrase_ChatCancel { get { return GetString("Phrase_ChatCancel", "Cancel"); } }
        public static string Phrase_ChatOk { get { return GetString("Phrase_ChatOk", "Ok"); } }

        public static string Phrase_ChatConfirm { get { return GetString("Phrase_ChatConfirm", "Confirm"); } }
        public static string Phrase_ChatSubmit { get { return GetString("Phrase_ChatSubmit", "Submit"); } }

        public static string Phrase_ChatPassword { get { return GetString("Phrase_ChatPassword", "Password"); } }
        public static string Phrase_ChatForgotPassword { get { return GetString("Phrase_ChatForgotPassword", "Forgot Password"); } }
        /// <summary>
        /// The English-only notice is an ordinary lookup. A translated version can appear in any
        /// language the cache supplies.
        /// </summary>
        public static string Phrase_ChatAvailableInEnglishOnly { get { return GetString("Phrase_ChatAvailableInEnglishOnly", "At this time, Chat is only available in English"); } }

        public static string Phrase_ChatForgotSecurity_Message { get { return GetString("Phrase_ChatForgotSecurity_Message", "If you have forgotten your security question's answer, please call or e-mail us for help with an answer reset."); } }

        public static string Phrase_Dear { get { return GetString("Phrase_Dear", "Dear"); } }

        //Overlay
        public static string Phrase_OverlayContent { get { return GetString("Phrase_OverlayContent", "Have a travel health or security question?"); } }
        /// <summary>
        /// The overlay texts follow. The chat bubble caption is separate from the overlay content
        /// on the entry above.
        /// </summary>
        public static string Phrase_OverlayChatBubble { get { return GetString("Phrase_OverlayChatBubble", "Live Chat with us now."); } }

        /// <summary>
        /// The two detail texts, one for location set to ALWAYS and one for HIGH ACCURACY, are
        /// separate keys. Which one a screen shows is decided by its caller.
        /// </summary>
        public static string Phrase_DetailPushNotify_LocationAlways { get { return GetString("Phrase_DetailPushNotify_LocationAlways", "Push settings must be turned on and location services should be set to ALWAYS in your device's App Settings."); } }

        public static string Phrase_DetailPushNotify_LocationHighAccu { get { return GetString("Phrase_DetailPushNotify_LocationHighAccu", "Push settings must be turned on and location services should be set to use HIGH ACCURACY in your device's App Settings."); }}

        /// <summary>
        /// This label precedes a country choice, so its fallback ends without punctuation to run
        /// into the selected value.
        /// </summary>
        public static string Phrase_PushNotifyCountryLabelSelection { get { return GetString("Phrase_PushNotifyCountryLabelSelection", "I live in"); }}

        public static string Phrase_HeaderPushNotifyFindMe { get { return GetString("Phrase_HeaderPushNotifyFindMe", "Location Finder"); } }
        /// <summary>
        /// The Location Finder header, detail and home-location variants are separate keys. Each
        /// fallback is a full sentence that a translation replaces entirely.
        /// </summary>
        public static string Phrase_PushNotifyFindMeDetail { get { return GetString("Phrase_PushNotifyFindMeDetail", "While traveling, if you receive an alert regarding a major incident impacting your area, you will automatically be checked in to your location so that Northwind Assist and your organization know where you are."); } }

        public static string Phrase_HeaderPushNotifyFindMeHome { get { return GetString("Phrase_HeaderPushNotifyFindMeHome", "Location Finder at Home"); } }
        public static string Phrase_PushNotifyFindMeHomeDetail { get { return GetString("Phrase_PushNotifyFindMeHomeDetail", "Extends Location Finder setting to activate in case of a major event while you are in your home location."); } }

        public static string Phrase_PushNotifyFindmeFooter { get { return GetString("Phrase_PushNotifyFindmeFooter", "Location Finder will automatically check you in only once at the time of an incident, your location is not actively tracked by your organization. For more information, visit our Terms & Conditions & Privacy Notice"); } }

        /// <summary>
        /// The Location Finder overlay texts follow: a title, body, requirement lines and
        /// preferences note, each with its own key.
        /// </summary>
        public static string Phrase_OverlayFindmeTitle { get { return GetString("Phrase_OverlayFindmeTitle", "New! Location Finder Feature"); } }
        public static string Phrase_OverlayFindmeText { get { return GetString("Phrase_OverlayFindmeText", "If you are found within the impact area of a major event, Auto Emergency Check-in automatically shares your location with your organisation."); } }

        public static string Phrase_OverlayPushNotificationText { get { return GetString("Phrase_OverlayPushNotificationText", "Turn push notifications ON"); } }

        public static string Phrase_OverlayFindMeRequirements { get { return GetString("Phrase_OverlayFindMeRequirements", "To use Auto Emergency Check-in:"); } }
        public static string Phrase_OverlayRequirement_Login { get { return GetString("Phrase_OverlayRequirement_Login", "Login with existing password"); } }

        public static string Phrase_OverlayFindMePreferences { get { return GetString("Phrase_OverlayFindMePreferences", "You can update your Location Finder preferences in the Alerts & Location Settings page in Settings"); } }

        public static string Phrase_OverlayFindMeAlert { get { return GetString("Phrase_OverlayFindMeAlert", "Do you want to turn on Auto Emergency Check-In? You can update your preferences in Settings."); } }

        /// <summary>
        /// The location-alerts overlay keys are spelled Awarness and Awarnesse as written. The
        /// cache must use these exact spellings for a translation to be found.
        /// </summary>
        public static string Phrase_OverlayAwarnessAlert { get { return GetString("Phrase_OverlayAwarnessAlert", "Do you want to update your settings to ensure you get location based alerts?"); } }

        public static string Phrase_OverlayAwarnessTitle { get { return GetString("Phrase_OverlayAwarnessTitle", "Location Based Alerts"); } }
        public static string Phrase_OverlayAwarnessText { get { return GetString("Phrase_OverlayAwarnessText", "To make you aware of local advisories, Northwind Assist sends you important travel alerts and expert advice based on your current location."); } }

        public static string Phrase_OverlayAwarnesseRequirements { get { return GetString("Phrase_OverlayAwarnesseRequirements", "To ensure you receive local alerts:"); } }
        /// <summary>
        /// The requirement lines for push, location ALWAYS and high accuracy are separate keys. A
        /// screen lists whichever of them its caller picks.
        /// </summary>
        public static string Phrase_OverlayRequirement_PushNotification { get { return GetString("Phrase_OverlayRequirement_PushNotification", "Turn Push Notifications ON"); } }
        public static string Phrase_OverlayRequirement_Location_Always { get { return GetString("Phrase_OverlayRequirement_Location_Always", "Set Location Services to ALWAYS"); } }
        public static string Phrase_OverlayRequirement_Location_HighAccu { get { return GetString("Phrase_OverlayRequirement_Location_HighAccu", "Set Location Services to use High Accuracy"); } }
        public static string Phrase_OverlayAwarnessPreferences { get { return GetString("Phrase_OverlayAwarnessPreferences", "You can update your preferences in the Alerts & Location Settings page within Settings."); } }

        public static string Phrase_OverlayRequirement_Register { get { return GetString("Phrase_OverlayRequirement_Register", "Complete your profile"); } }

        /// <summary>
        /// The registration-related prompts follow, each a plain lookup with an English fallback.
        /// </summary>
        public static string Message_RegistrationSkip { get { return GetString("Message_RegistrationSkip", "You will have some limited functionality and a less personalized assistance experience until you register."); } }

        public static string Phrase_NameAsPerPassport { get { return GetString("Phrase_NameAsPerPassport", "As it appears on your passport"); } }

        public static string Phrase_UseOrgEmailAddress { get { return GetString("Phrase_UseOrgEmailAddress", "Use your organization's email address"); } }

        public static string Phrase_RegisterToAccessFeature { get { return GetString("Phrase_RegisterToAccessFeature", "To use this personalized feature, you now need to register your profile and create a password to login."); } }

        public static string Phrase_AccessingAppViaMembership { get { return GetString("Phrase_AccessingAppViaMembership", "You are currently accessing the app via your membership number only."); } }
        public static string Phrase_RegisterCreatePassword { get { return GetString("Phrase_RegisterCreatePassword", "Register & create password"); } }
        public static string Phrase_LoginWithPassword { get { return GetString("Phrase_LoginWithPassword", "Login with existing password"); } }

        public static string Phrase_Update { get { return GetString("Phrase_Update", "Update Now"); } }

        public static string Phrase_Continue { get { return GetString("Phrase_Continue", "Continue"); } }

        /// <summary>
        /// The emergency call prompt and the settings captions that follow are independent keys.
        /// </summary>
        public static string Phrase_Emergency { get { return GetString("Phrase_Emergency", "Emergency? Tap to call for assistance."); } }
        public static string Phrase_PushNotifications { get { return GetString("Phrase_PushNotifications", "Push Notifications"); } }
        public static string Phrase_LocationServices { get { return GetString("Phrase_LocationServices", "Location Services"); } }
        public static string Phrase_AppSettings { get { return GetString("Phrase_AppSettings", "App Settings"); } }

        public static string Phrase_TermsAndPrivacy { get { return GetString("Phrase_TermsAndPrivacy", "Terms & Conditions & Privacy Policy"); } }

        /// <summary>
        /// The forced-upgrade message is text only. Whether an upgrade is required is not decided
        /// in this class.
        /// </summary>
        public static string Message_ForceAppUpgrade { get { return GetString("Message_ForceAppUpgrade", "A new version of the Application is available; an update is required to continue."); } }

        /// <summary>
        /// The Location Finder check-in notices are three keys: found, prompt, and a popup variant.
        /// </summary>
        public static string Phrase_FindMeFound { get { return GetString("Phrase_FindMeFound", "Your location has been checked in due to a recent Alert in your area. Tap here for more information."); } }

        public static string Phrase_FindMePromptCheckIn { get { return GetString("Phrase_FindMePromptCheckIn", "Tap here to check in now due to a recent Alert in your area. Check the Assistance App for more information about this alert."); } }

        public static string Phrase_FindMePromptCheckInPOPUP { get { return GetString("Phrase_FindMePromptCheckInPOPUP", "Due to a recent incident in your area, Northwind Assist and your organization want to confirm your whereabouts? Would you like to check-in now?"); } }

        /// <summary>
        /// The two no-internet messages share their opening sentence but are separate keys, so
        /// their translations can drift apart.
        /// </summary>
        public static string Message_NoLocationFound { get { return GetString("Message_NoLocationFound", "Your internet access seems to not be currently available. Please reconnect to internet to determine current location."); } }
        public static string Message_NoInternetAccess { get { return GetString("Message_NoInternetAccess", "Your internet access seems to not be currently available. Please check your internet access."); } }
        /// <summary>
        /// A {0} template, filled by the caller with the value named in the sentence. Without
        /// string.Format the braces are shown.
        /// </summary>
        public static string Phrase_NoAssistanceFromCountry { get { return GetString("Phrase_NoAssistanceFromCountry", "Northwind Assist cannot currently assist you while you’re in {0}."); } }

        public static string Phrase_DetectingLocation { get { return GetString("Phrase_DetectingLocation", "Detecting Location"); } }
        /// <summary>
        /// The extra space before the opening brace has no effect on this getter.
        /// </summary>
        public static string Phrase_CheckingIn  { get { return GetString("Phrase_CheckingIn", "Checking In"); } }

        public static string Phrase_MemberShipIdInfo  { get { return GetString("Phrase_MemberShipIdInfo", "This is your organization's membership number. If you require your number to be changed, please contact Online Help."); } }

        /// <summary>
        /// The active-alert captions follow. The empty-state pair gives a heading and a second line
        /// as two keys.
        /// </summary>
        public static string Phrase_ActiveAlerts { get { return GetString("Phrase_ActiveAlerts", "Active Alerts"); } }
        public static string Phrase_NoActiveAlertAvailable { get { return GetString("Phrase_NoActiveAlertAvailable", "No Active Alerts"); } }
        public static string Phrase_PleaseCheckAgainLaterTime { get { return GetString("Phrase_PleaseCheckAgainLaterTime", "At This Time"); } }

        public static string Phrase_AllActiveAlerts { get { return GetString("Phrase_AllActiveAlerts", "All Active Alerts"); } }

        public static string Phrase_RecentlyViewed { get { return GetString("Phrase_RecentlyViewed", "Recently Viewed"); } }

        public static string Phrase_MyLocation { get { return GetString("Phrase_MyLocation", "My Location"); } }
        public static string Phrase_WhereTo  { get { return GetString("Phrase_WhereTo", "Where to?"); } }

        public static string Phrase_GetStarted { get { return GetString("Phrase_GetStarted", "Get Started"); } }

        public static string Phrase_TypeInCountryName { get { return GetString("Phrase_TypeInCountryName", "Type in country name"); } }
        public static string Phrase_NoSavedCountryAvailable { get { return GetString("Phrase_NoSavedCountryAvailable", "Prepare for your next trip"); } }

        /// <summary>
        /// The key read here is Phrase_EmptyCountryCheckAgainMsg, not one named after the property,
        /// so a translation must be stored under that key for this property to use it.
        /// </summary>
        public static string Phrase_EmptyCountryExploreMsg { get { return GetString("Phrase_EmptyCountryCheckAgainMsg", "Get the latest travel advice, risk assessments and cultural trips."); } }

        /// <summary>
        /// This fallback ends without a trailing noun, and the two link captions below do the same,
        /// so a screen can append a country name after the text.
        /// </summary>
        public static string Phrase_ActiveAlertsFor { get { return GetString("Phrase_ActiveAlertsFor", "Active Alerts for"); } }

        public static string Phrase_LinkToViewCities { get { return GetString("Phrase_LinkToViewCities", "City Risk Guides for"); } }
        public static string Phrase_LinkToRiskInfo { get { return GetString("Phrase_LinkToRiskInfo", "Access Full Risk Guide for"); } }
        /// <summary>
        /// The fallback ends with a space so that text appended directly reads correctly. A
        /// translation stored without that trailing space runs the words together.
        /// </summary>
        public static string Phrase_WelcomeTo { get { return GetString("Phrase_WelcomeTo", "Welcome To "); } }

        public static string Phrase_EnableLocations { get { return GetString("Phrase_EnableLocations", "Enable Locations"); } }
        public static string Phrase_MyProfile { get { return GetString("Phrase_MyProfile", "My Profile"); } }
        public static string Phrase_AlertSettings { get { return GetString("Phrase_AlertSettings", "Alert Settings"); } }
        public static string Phrase_TechnicalSupport { get { return GetString("Phrase_TechnicalSupport", "Technical Support"); } }

        /// <summary>
        /// The itinerary, language and membership captions are plain lookups with English
        /// fallbacks.
        /// </summary>
        public static string Phrase_MyItinerary { get { return GetString("Phrase_MyItinerary", "My Itinerary"); }}

        public static string Phrase_AppLanguage { get { return GetString("Phrase_AppLanguage", "App Language"); } }

        public static string Phrase_NeedTravelAssistance { get { return GetString("Phrase_NeedTravelAssistance", "Need Travel Assistance?"); } }
        public static string Phrase_MyMembershipBenefits { get { return GetString("Phrase_MyMembershipBenefits", "My Membership Benefits"); } }
        public static string Phrase_LogoutHamburger { get { return GetString("Phrase_LogoutHamburger", "Log Out"); } }
        /// <summary>
        /// The fallback runs into a name that the caller appends; the key is used exactly as
        /// written.
        /// </summary>
        public static string Phrase_SELLATIAMembershipThrough { get { return GetString("Phrase_SELLATIAMembershipThrough", "My Northwind Assist Membership through"); } }
        public static string Phrase_MembershipProgram { get { return GetString("Phrase_MembershipProgram", "Membership Program #"); } }

        public static string Phrase_KnowBeforeYouGo { get { return GetString("Phrase_KnowBeforeYouGo", "Know Before You Go"); } }
        public static string Phrase_KnowBeforeYouGoDetail { get { return GetString("Phrase_KnowBeforeYouGoDetail", "Prepare for your trip with the latest medical and security advice and cultural tips."); } }
        public static string Phrase_CallforAssistance { get { return GetString("Phrase_CallforAssistance", "Call for Assistance"); } }
        public static string Phrase_CallforAssistanceDetail { get { return GetString("Phrase_CallforAssistanceDetail", "Get expert medical and security support while you travel."); } }
        public static string Phrase_GetLocalAlerts { get { return GetString("Phrase_GetLocalAlerts", "Get Local Alerts"); } }
        /// <summary>
        /// This fallback ends with a space after the period. Code that concatenates the next
        /// sentence relies on that space.
        /// </summary>
        public static string Phrase_GetLocalAlertsDetail { get { return GetString("Phrase_GetLocalAlertsDetail", "We send you alerts based on your location. "); } }
        public static string Phrase_GotIt { get { return GetString("Phrase_GotIt", "Got It"); } }
        public static string Phrase_EnsurePrivacyConserveBattery { get { return GetString("Phrase_EnsurePrivacyConserveBattery", "To ensure privacy and conserve battery, the app only intermittently updates your location."); } }

        public static string Phrase_Locations { get { return GetString("Phrase_Locations", "LOCATIONS"); } }
        public static string Phrase_EmptyTripList { get { return GetString("Phrase_EmptyTripList", "No Trips Found"); } }
        public static string Phrase_TravelItinerary_Desc { get { return GetString("Phrase_TravelItinerary_Desc", "Itineraries provided by your travel agency or My Trips will display here."); } }

        /// <summary>
        /// The fallback embeds &lt;b&gt; tags and escaped quotes, so a control must render HTML for
        /// the bold to appear. Translations need the same markup.
        /// </summary>
        public static string Phrase_iOSPreloginLocationService { get { return GetString("Phrase_iOSPreloginLocationService", "We send alerts based on your location. Make sure to tap \"<b>Always Allow</b>\" for Location Services and Allow Notifications."); } }

        /// <summary>
        /// This entry is the counterpart of the one above, with the same &lt;b&gt; markup
        /// requirement.
        /// </summary>
        public static string Phrase_AndroidPreloginLocationService { get { return GetString("Phrase_AndroidPreloginLocationService", "We send alerts based on your location. Make sure to tap on \"<b>Allow</b>\" for Location Services."); } }
        public static string Phrase_APPFAQ { get { return GetString("Phrase_APPFAQ", "APP FAQs"); } }
        /// <summary>
        /// The key is Phrase_APPVersion, with APP in capitals, not the property name
        /// Phrase_AppVersion. The cache entry must use the key as written.
        /// </summary>
        public static string Phrase_AppVersion { get { return GetString("Phrase_APPVersion", "App Version"); } }
        public static string Phrase_AboutThisApp { get { return GetString("Phrase_AboutThisApp", "About this App"); } }

        public static string Phrase_NeedFurtherTechnicalSupport { get { return GetString("Phrase_NeedFurtherTechnicalSupport", "Need further technical support?"); } }
        public static string Phrase_HelpTroubleshoot { get { return GetString("Phrase_HelpTroubleshoot", "This helps us troubleshoot if needed."); } }
        public static string Phrase_SendDebugInfo { get { return GetString("Phrase_SendDebugInfo", "Send Debug Info"); } }
        /// <summary>
        /// This entry holds a contact address rather than wording. Like any other key, a language
        /// can override it through the cache.
        /// </summary>
        public static string Phrase_TechnicalSupportMail { get { return GetString("Phrase_TechnicalSupportMail", "onlinehelp@northwindassist.example"); } }

        /// <summary>
        /// The next six entries give display names for alert levels, from Notice through two
        /// evacuation levels, each its own key.
        /// </summary>
        public static string Phrase_Notice { get { return GetString("Phrase_Notice", "Notice"); } }
        public static string Phrase_Advisory { get { return GetString("Phrase_Advisory", "Advisory"); } }
        public static string Phrase_Warning { get { return GetString("Phrase_Warning", "Warning"); } }
        public static string Phrase_Standby { get { return GetString("Phrase_Standby", "Stand-by"); } }
        public static string Phrase_Evacuate_Non_Essential_Staff { get { return GetString("Phrase_Evacuate_Non_Essential_Staff", "Evacuate: Non Essential Staff"); } }
        public static string Phrase_Evacuate_Full_Evacuation { get { return GetString("Phrase_Evacuate_Full_Evacuation", "Evacuate: Full Evacuation"); } }
        public static string Phrase_TypeInLocationName { get { return GetString("Phrase_TypeInLocationName", "Type in location name"); } }

        /// <summary>
        /// The app store caption and the health information captions that follow are plain lookups
        /// with English fallbacks.
        /// </summary>
        public static string Phrase_RateAppStore { get { return GetString("Phrase_RateAppStore", "Rate in App Store"); } }

        public static string Phrase_COVIDInformationCentre { get { return GetString("Phrase_COVIDInformationCentre", "COVID-19 Information Centre"); } }
        public static string Phrase_GetTheLatestCOVIDPreparationAndTravelAdvice { get { return GetString("Phrase_GetTheLatestCOVIDPreparationAndTravelAdvice", "Get the latest COVID-19 preparation and travel advice"); } }

        public static string Phrase_NeedMedicalSecurityAssistance { get { return GetString("Phrase_NeedMedicalSecurityAssistance", "Need medical or security assistance?"); } }
        public static string Phrase_TaptoCallus { get { return GetString("Phrase_TaptoCallus", "Tap to call us"); } }

        /// <summary>
        /// The account creation texts follow. The email confirmation mismatch message is a separate
        /// key from its field label.
        /// </summary>
        public static string Phrase_CreateAccount { get { return GetString("Phrase_CreateAccount", "Create Account"); } }
        public static string Phrase_ConfirmEmail { get { return GetString("Phrase_ConfirmEmail", "Confirm Email"); } }
        public static string Phrase_ConfirmEmailMessage { get { return GetString("Phrase_ConfirmEmailMessage", "The email does not match, please correct the error."); } }

        public static string Phrase_NewUserCreateAcc { get { return GetString("Phrase_NewUserCreateAcc", "New User? Create account"); } }
        /// <summary>
        /// The fallback contains typographic quotation marks around the button caption. The caption
        /// itself comes from Phrase_NewUserCreateAcc, and keeping the two in step is left to the
        /// translations.
        /// </summary>
        public static string Phrase_AppLoginDisplayText { get { return GetString("Phrase_AppLoginDisplayText", "We no longer support logging in with a Membership Number. Please tap “New User? Create Account” to create an account with your email address."); } }

        public static string Phrase_CreateAnAccountHeaderText { get { return GetString("Phrase_CreateAnAccountHeaderText", "Please Create an Account"); } }
        public static string Phrase_CreateAnAccountDisplayText { get { return GetString("Phrase_CreateAnAccountDisplayText", "We no longer support logging in with a Membership Number. Please complete your registration to create an account."); } }

        public static string Phrase_AlreadyHaveAnAccount { get { return GetString("Phrase_AlreadyHaveAnAccount", "Already have an account?"); } }

        public static string Phrase_LastNameWithoutSurname { get { return GetString("Phrase_LastNameWithoutSurname", "Last Name"); } }

        public static string Phrase_ResendVerificationEmail { get { return GetString("Phrase_ResendVerificationEmail", "Resend Verification Email"); } }

        public static string Phrase_HavingIssuesContactOnlineHelp { get { return GetString("Phrase_HavingIssuesContactOnlineHelp", "Having issues? Contact Online Help"); } }

        /// <summary>
        /// The verification email notices follow: a junk-folder hint, a success message and a
        /// resend failure.
        /// </summary>
        public static string Phrase_AccountEmailNotify { get { return GetString("Phrase_AccountEmailNotify", "If you do not see the email within 10 minutes, please check your Junk or Spam folder."); } }
        public static string Phrase_EmailSendSuccess { get { return GetString("Phrase_EmailSendSuccess", "Email has been sent successfully."); } }
        public static string Phrase_ResendEmailFail { get { return GetString("Phrase_ResendEmailFail", "Resend Verification Email failed, please try again."); } }

        public static string Phrase_SomethingWentWrong { get { return GetString("Phrase_SomethingWentWrong", "Something Went Wrong"); } }

        /// <summary>
        /// The organisation confirmation texts begin here. Each line of the screen is its own key.
        /// </summary>
        public static string Phrase_ConfirmYourOrganisation { get { return GetString("Phrase_ConfirmYourOrganisation", "Confirm Your Organisation"); } }

        public static string Phrase_ConfirmYourOrganisationCaption { get { return GetString("Phrase_ConfirmYourOrganisationCaption", "To provide you with the best experience, please confirm your organisation."); } }

        public static string Phrase_YourOrganisationIs { get { return GetString("Phrase_YourOrganisationIs", "Your organisation is"); } }

        public static string Phrase_CorrectOrganisation { get { return GetString("Phrase_CorrectOrganisation", "Yes, this is correct"); } }

        public static string Phrase_WrongOrganisation { get { return GetString("Phrase_WrongOrganisation", "No, this is not my organisation"); } }

        public static string Phrase_IncorrectOrganisation { get { return GetString("Phrase_IncorrectOrganisation", "Incorrect organisation"); } }

        public static string Phrase_OtherIssue { get { return GetString("Phrase_OtherIssue", "Other issue"); } }

        /// <summary>
        /// The help-form required-field messages, with the general error on the entry after them,
        /// are separate keys.
        /// </summary>
        public static string Phrase_HelpNameRequired { get { return GetString("Phrase_HelpNameRequired", "Please enter your name"); } }
        public static string Phrase_HelpOrganisationRequired { get { return GetString("Phrase_HelpOrganisationRequired", "Please enter your organisation"); } }
        public static string Phrase_AccountHelpErrorMessage { get { return GetString("Phrase_AccountHelpErrorMessage", "To enable us to help you, please complete required fields."); } }

        public static string Phrase_HelpProblemDetailRequired { get { return GetString("Phrase_HelpProblemDetailRequired", "Tell us more about the problem you are experiencing *"); } }

        /// <summary>
        /// Property name and key match here despite the missing space before the opening brace. The
        /// spacing has no effect.
        /// </summary>
        public static string Phrase_UnableToConfirmOrganisation{ get { return GetString("Phrase_UnableToConfirmOrganisation", "Unable to Confirm Organisation"); } }

        public static string Phrase_UnableToConfirmOrgFirstLine { get { return GetString("Phrase_UnableToConfirmOrgFirstLine", "We see you are having difficulty confirming your organisation."); } }

        /// <summary>
        /// This fallback refers to a Continue button. The button caption itself comes from
        /// Phrase_Continue.
        /// </summary>
        public static string Phrase_UnableToConfirmOrgSecondLine { get { return GetString("Phrase_UnableToConfirmOrgSecondLine", "Tap “Continue” to give us a little more information. Then we’ll contact you to help create your account."); } }
    
        public static string Phrase_GoBack { get { return GetString("Phrase_GoBack", "Go Back"); } }

        public static string Phrase_YouHaveConfirmedYourOrganisation { get { return GetString("Phrase_YouHaveConfirmedYourOrganisation", "You have confirmed your organisation as"); } }

        public static string Phrase_YouHaveAccessAllFeaturesInThisApp { get { return GetString("Phrase_YouHaveAccessAllFeaturesInThisApp", "You have access to all the features in this App."); } }

        public static string Phrase_SomethingWentWrongPleaseTryAgain { get { return GetString("Phrase_SomethingWentWrongPleaseTryAgain", "Something went wrong. Please try again."); } }

        /// <summary>
        /// This template's {0} is filled by the caller; for example, formatting it with an address
        /// puts that address at the start of the sentence.
        /// </summary>
        public static string Phrase_EmailAddressExistsOrForgotPassword { get { return GetString("Phrase_EmailAddressExistsOrForgotPassword", "{0} has an existing account with us. Please login using your credentials or tap on 'Forgot Password?' if you need to reset your password."); } }

        //New Login Messaging
        public static string Phrase_ImportantMessageHeader { get { return GetString("Phrase_ImportantMessageHeader", "Important Message!"); } }

        /// <summary>
        /// The membership number prompts follow, each a plain lookup with an English fallback.
        /// </summary>
        public static string Phrase_EnterYourMembershipNumber { get { return GetString("Phrase_EnterYourMembershipNumber", "Enter Your Membership Number"); } }
        public static string Phrase_MembershipDesc { get { return GetString("Phrase_MembershipDesc", "Entering your Membership Number will help us correctly associate your account and provide you with the best experience."); } }

        public static string Phrase_NoMembershipNumber { get { return GetString("Phrase_NoMembershipNumber", "No Membership Number?"); } }
        public static string Phrase_ChooseOption { get { return GetString("Phrase_ChooseOption", "Choose an option below or correct the Membership Number you entered above."); } }

        public static string Phrase_InvalidMembershipNumber { get { return GetString("Phrase_InvalidMembershipNumber", "The Membership number you entered is not valid. Please try again or check with your organisation for the correct Membership Number."); } }

        /// <summary>
        /// The Auto Emergency Check-In caption and its three display lines are separate keys, so
        /// each line translates independently.
        /// </summary>
        public static string Phrase_AutoEmergencyCheckIn { get { return GetString("Phrase_AutoEmergencyCheckIn", "Auto Emergency Check-In"); } }
        public static string Phrase_AutoEmergencyDisplayLineFirst { get { return GetString("Phrase_AutoEmergencyDisplayLineFirst", "This feature triggers one automated check-in with your organization if you are in an impacted area during an emergency."); } }
        public static string Phrase_AutoEmergencyDisplayLineSecond { get { return GetString("Phrase_AutoEmergencyDisplayLineSecond", "This allows Northwind Assist and your organisation to quickly provide you the help you may need."); } }
        public static string Phrase_AutoEmergencyDisplayLineThird { get { return GetString("Phrase_AutoEmergencyDisplayLineThird", "We will not automatically check you in if you are not in an impacted area."); } }

        /// <summary>
        /// The fallback contains two spaces between its parts and is returned exactly as written.
        /// </summary>
        public static string Phrase_TermsConditionsAndPrivacy { get { return GetString("Phrase_TermsConditionsAndPrivacy", "Terms & Conditions  Privacy Notice"); } }

        public static string Phrase_PleaseUpdateYourProfile { get { return GetString("Phrase_PleaseUpdateYourProfile", "Please Update Your Profile"); } }

        public static string Phrase_CompleteMissingProfileMessage { get { return GetString("Phrase_CompleteMissingProfileMessage", "We are missing some important information. Please complete your profile to ensure we can properly update your account."); } }

        /// <summary>
        /// The enable prompt and its two body lines are separate keys. The trailing space after
        /// this getter has no effect.
        /// </summary>
        public static string Phrase_StaySafeInAnEmergency { get { return GetString("Phrase_StaySafeInAnEmergency", "Stay Safe in an Emergency"); } } 
        public static string Phrase_EnableAutoEmergencyCheckIn { get { return GetString("Phrase_EnableAutoEmergencyCheckIn", "Enable Auto Emergency Check-In"); } }

        public static string Phrase_EnableAutoEmergencyFirstLine { get { return GetString("Phrase_EnableAutoEmergencyFirstLine", "This feature triggers an automated check-in if you are in an impacted area during an emergency. This allows Northwind Assist and your organisation to quickly provide you the help you may need."); } }

        public static string Phrase_EnableAutoEmergencySecondLine { get { return GetString("Phrase_EnableAutoEmergencySecondLine", "Enable Auto Emergency Check-in and make sure your device's location services are on."); } }

        public static string Phrase_ContinueToSettings { get { return GetString("Phrase_ContinueToSettings", "Continue to Settings"); } }

        /// <summary>
        /// The fallback states a response time as literal text. No value in this class supplies it.
        /// </summary>
        public static string Phrase_OnlineSupportForProfileDesc { get { return GetString("Phrase_OnlineSupportForProfileDesc", "There is a profile related error which we cannot resolve at this time. Our Online Customer Support team has been notified and will reach out to you within 24 hours."); } }

        /// <summary>
        /// These four keys form Initial and Updated pairs, and all four are {0} templates. The
        /// caller formats them with string.Format before use.
        /// </summary>
        public static string Phrase_UpdateLoginMembershipNumberChangeU1Initial { get { return GetString("Phrase_UpdateLoginMembershipNumberChangeU1Initial", "Old {0} – App Changed in App DB"); } }

        public static string Phrase_UpdateLoginMembershipNumberChangeU1Updated { get { return GetString("Phrase_UpdateLoginMembershipNumberChangeU1Updated", "New {0} – App Changed in App DB"); } }

        public static string Phrase_UpdateLoginMembershipNumberChangeUserActionInitial { get { return GetString("Phrase_UpdateLoginMembershipNumberChangeUserActionInitial", "Global Domain {0} – App Changed in App DB"); } }

        public static string Phrase_UpdateLoginMembershipNumberChangeUserActionUpdated { get { return GetString("Phrase_UpdateLoginMembershipNumberChangeUserActionUpdated", "Global Domain New {0} – App Changed in App DB"); } }

        /// <summary>
        /// Of the four CreateUserProfile keys, only Phrase_CreateUserProfileUserActionUpdated
        /// contains {0}. The other three are returned as fixed text.
        /// </summary>
        public static string Phrase_CreateUserProfileU1Initial { get { return GetString("Phrase_CreateUserProfileU1Initial", "Missing TT Profile Connection"); } }
        
        public static string Phrase_CreateUserProfileU1Updated { get { return GetString("Phrase_CreateUserProfileU1Updated", "New TT Profile Connection Made"); } }

        public static string Phrase_CreateUserProfileUserActionInitial { get { return GetString("Phrase_CreateUserProfileUserActionInitial", "Global Domain Missing TT Profile Connection"); } }
        
        /// <summary>
        /// This {0} template is the only one in its group that needs string.Format.
        /// </summary>
        public static string Phrase_CreateUserProfileUserActionUpdated { get { return GetString("Phrase_CreateUserProfileUserActionUpdated", "Global Domain {0} New TT Profile Connection Made"); } }

        /// <summary>
        /// The last entry is a short badge caption with the fallback New!.
        /// </summary>
        public static string Phrase_New { get { return GetString("Phrase_New", "New!"); } }

    #endregion
    }
}
