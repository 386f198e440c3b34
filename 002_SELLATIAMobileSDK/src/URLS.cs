using System.Runtime.CompilerServices;

namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// The web API endpoints. Each WEBAPI_ value is the base address the SELLATIAClient was
	/// built with, followed by the part of the member's name after "WEBAPI_" as the path.
	/// They are read each time, so they follow the addresses of the latest client.
	/// </summary>
	public static class URLS
	{
		public static string WebAPIServer => SELLATIAClient.webAPIServer;

		/// <summary>
		/// Country guide pages: {0} country ID, {1} membership number, {2} language.
		/// The base address already carries membnum={1}&amp;langid={2}&amp;.
		/// </summary>
		public static string CountryGuideMedicalURL => SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=medical";
		public static string CountryGuideSecurityURL => SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=security";
		public static string CountryGuideTravelURL => SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=travel";
		public static string CountryGuideCityURL => SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=city";

		public static string WEBAPI_setCheckIn => SELLATIAClient.checkInAPIServer + Path();

		public static string WEBAPI_UpdateLogin => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_confirmPushNotification => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_countryAlerts => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_createLogin => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_createUserProfile => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_currentCountryCode => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getAlert => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getContentLanguages => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getCountryGuide => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getDeviceToken => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getHelp => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getInterfaceLanguages => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getMembershipNumber => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getNotificationSettings => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getSecurityQuestions => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getTTProfile => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getTravelItinerary => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getUserAccessToken => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_getUserProfile => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_globalAlerts => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_insertProfileChangeAuditLog => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_login => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_logout => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_membershipInfoByEmail => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_membershipInformation => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_refreshToken => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_resetPassword => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_selectLoginByUsername => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_sendFeedback => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_setCurrentCountryAndGetAlerts => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_setDeviceInfo => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_setPassword => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_setSecurityQuestions => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_synchronize => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_updateNotificationSettings => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_updateSecurityQuestions => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_updateUserProfile => SELLATIAClient.webAPIServer + Path();
		public static string WEBAPI_validateSecurityQuestions => SELLATIAClient.webAPIServer + Path();

		static string Path([CallerMemberName] string name = null)
		{
			return name.Substring("WEBAPI_".Length);
		}
	}
}
