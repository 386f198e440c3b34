/*
 * Puts together the address of each web API call from the base addresses held as static fields on
 * SELLATIAClient, and stores nothing here. Every WEBAPI_ getter passes through Path, which takes
 * the getter's own name via CallerMemberName, so renaming a property changes the path the request
 * goes to, letter case included. Path adds no '/', so the base must end with one: "host/api" +
 * "login" would give "host/apilogin". WEBAPI_setCheckIn alone uses checkInAPIServer, and the
 * country guide getters append query text to countryGuideBaseURL instead.
 */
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
		public static string WebAPIServer
		{
			// The bare base address, with no endpoint path appended.
			get { return SELLATIAClient.webAPIServer; }
		}

		/// <summary>
		/// Country guide pages: {0} country ID, {1} membership number, {2} language.
		/// The base address already carries membnum={1}&amp;langid={2}&amp;.
		/// </summary>
		public static string CountryGuideMedicalURL
		{
			// The result still holds the placeholders and must go through string.Format before
			// use; with country ID 12, this part becomes "countryid=12&section=medical". The four
			// guide getters differ only in the section value.
			get { return SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=medical"; }
		}

		public static string CountryGuideSecurityURL
		{
			get { return SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=security"; }
		}

		public static string CountryGuideTravelURL
		{
			get { return SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=travel"; }
		}

		public static string CountryGuideCityURL
		{
			get { return SELLATIAClient.countryGuideBaseURL + "countryid={0}&section=city"; }
		}

		public static string WEBAPI_setCheckIn
		{
			// The only endpoint on the check-in server rather than the main web API server; its
			// path is "setCheckIn".
			get { return SELLATIAClient.checkInAPIServer + Path(); }
		}

		public static string WEBAPI_UpdateLogin
		{
			// The path keeps the name's capital U, giving "UpdateLogin", unlike the lower-case
			// first letter of the others.
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_confirmPushNotification
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_countryAlerts
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_createLogin
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_createUserProfile
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_currentCountryCode
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getAlert
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getContentLanguages
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getCountryGuide
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getDeviceToken
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getHelp
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getInterfaceLanguages
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getMembershipNumber
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getNotificationSettings
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getSecurityQuestions
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getTTProfile
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getTravelItinerary
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getUserAccessToken
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_getUserProfile
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_globalAlerts
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_insertProfileChangeAuditLog
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_login
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_logout
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_membershipInfoByEmail
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_membershipInformation
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_refreshToken
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_resetPassword
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_selectLoginByUsername
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_sendFeedback
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_setCurrentCountryAndGetAlerts
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_setDeviceInfo
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_setPassword
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_setSecurityQuestions
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_synchronize
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_updateNotificationSettings
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_updateSecurityQuestions
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_updateUserProfile
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		public static string WEBAPI_validateSecurityQuestions
		{
			get { return SELLATIAClient.webAPIServer + Path(); }
		}

		/// <summary>
		/// CallerMemberName makes the compiler pass the calling member's name, and inside a
		/// property getter that is the property name, so "WEBAPI_login" becomes "login" once the
		/// seven-character prefix is cut. Substring cuts seven characters whatever they are, and it
		/// throws ArgumentOutOfRangeException for a name shorter than that, so only members named
		/// with the prefix can call it without an argument.
		/// </summary>
		static string Path([CallerMemberName] string name = null)
		{
			return name.Substring("WEBAPI_".Length);
		}
	}
}
