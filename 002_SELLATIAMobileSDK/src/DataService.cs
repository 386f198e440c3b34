using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Flurl;
using Flurl.Http;
using Flurl.Http.Configuration;
using Newtonsoft.Json;
using SELLATIA.MobileSDK.Model;
using System.Threading;
using System.Threading.Tasks;
using SELLATIA.MobileSDK.Security;
using Newtonsoft.Json.Linq;
using SELLATIA.MobileSDK.Common;

namespace SELLATIA.MobileSDK
{
	public class DataService
	{
		static SemaphoreSlim getUserTokenLock = new SemaphoreSlim(1, 1);
		static SemaphoreSlim refreshUserTokenLock = new SemaphoreSlim(1, 1);
		static SemaphoreSlim getDeviceTokenLock = new SemaphoreSlim(1, 1);

		private readonly IISOSSecureStorage secureStorage = null;

		IdentityTokens _tokens;
		IdentityAccessCodes _accessCodes;

		public event EventHandler<IdentityTokensEventArgs> OnTokensChanged;
		public event EventHandler<AccessTokenRefreshEventArgs> OnUserAccessTokenRefresh;
		public event EventHandler OnUserTokenInvalidated;
		public event EventHandler OnDeviceTokenInvalidated;

		public DataService(bool virtualStorageMode = false)
		{
			if (virtualStorageMode)
			{
				secureStorage = new SELLATIASecureStorageVirtual();
			}
			else
			{
				secureStorage = new SELLATIASecureStorage();
			}

			InitializeWebServices();
		}

		#region "Token Handling"

		internal IdentityTokens Tokens
		{
			get
			{
				try
				{
					if (_tokens == null)
					{
						string tokenData = secureStorage.GetSecureData("tokens");
						if (string.IsNullOrEmpty(tokenData))
						{
							return null;
						}
						LogManager.ShowDebug("Getting Tokens from Keychain");
						_tokens = JsonConvert.DeserializeObject<IdentityTokens>(tokenData);

					}
					return _tokens;
				}
				catch (Exception x)
				{
					LogManager.LogException(x, "Exception while deserializing Identity Token data");
					secureStorage.RemoveSecureData("tokens");
					return null;
				}

			}

			set
			{
				string tokenData = JsonConvert.SerializeObject(value);
				if (!secureStorage.SaveSecureData("tokens", tokenData))
				{
					LogManager.ShowDebug("Error saving secure data Token");
				}

				_tokens = value;
			}
		}

		internal IdentityAccessCodes AccessCodes
		{
			get
			{

				if (_accessCodes == null)
				{
					string codesData = secureStorage.GetSecureData("codes");
					if (string.IsNullOrEmpty(codesData))
					{
						return null;
					}
					_accessCodes = JsonConvert.DeserializeObject<IdentityAccessCodes>(codesData);
				}
				return _accessCodes;
			}

			set
			{
				string tokenData = JsonConvert.SerializeObject(value);
				secureStorage.SaveSecureData("codes", tokenData);
				_accessCodes = value;
			}
		}


		/// <summary>
		/// Returns the current OAuthBearerToken (either Device or User Token) that should be used in the header of all Web API calls
		/// </summary>
		internal string BearerToken
		{
			get
			{
				if (Tokens == null)
				{
					return "";
				}

				return Tokens.AccessToken;
			}
		}

		internal bool ForceAppUpgrade { get; set; }

		/// <summary>
		/// Sets the secure pass key.
		/// Platform specific implementation should be provided in the app
		/// </summary>
		/// <param name="passKey">Pass key.     </param>
		internal void SetSecurePassKey(string passKey)
		{
			secureStorage.PassKey = passKey;
		}


		public void ClearSecureStorage()
		{
		}



		/// <summary>
		/// Validates that the current access token that is stored (or passed in) is valid
		/// If we need a UserToken, but have a DeviceToken, Throw the InvalidToken
		/// </summary>
		/// <param name="authorizedTokenType"></param>
		void ValidateAccessTokenType(AccessTokenType authorizedTokenType = AccessTokenType.DeviceToken)
		{
			if (Tokens == null || Tokens.AccessToken == null || Tokens.TokenType == AccessTokenType.Server)
			{
				if (Tokens != null && Tokens.TokenType == AccessTokenType.Server && string.IsNullOrEmpty(Tokens.AccessToken))
				{
					LogManager.ShowDebug("VALIDATE_ACCESS_TOKEN: Set to Server Token but it is empty");
					throw new InvalidAccessTokenException();
				}
				if (AccessCodes == null || AccessCodes.DeviceID == 0)
				{
					LogManager.ShowDebug("VALIDATE_ACCESS_TOKEN: have DeviceToken bu no Access Codes");
					throw new SELLATIAMobileException("No Access Code or Device ID is not set", "E0000611");

				}
				return;
			}

			if (Tokens.TokenType == AccessTokenType.DeviceToken && authorizedTokenType == AccessTokenType.UserToken)
			{
				LogManager.ShowDebug("VALIDATE_ACCESS_TOKEN: Need UserToken but Have Device");
				throw new InvalidAccessTokenException();
			}
		}

		#endregion

		void InitializeWebServices()
		{
			LogManager.ShowDebug("Middleware Server URL: {0}", URLS.WebAPIServer);

			FlurlHttp.Configure(c =>
			{
                c.BeforeCallAsync = async (call) => await BeforeCallAsync(call);
                c.OnErrorAsync = async (call) => await HandleErrorAsync(call);
				c.Timeout = TimeSpan.FromSeconds(60);
			});
		}

		async Task BeforeCallAsync(HttpCall call)
		{
			if (call.FlurlRequest.Headers.ContainsKey("Authorization"))
			{
				if (Tokens == null)
				{
					await AuthenticateDevice(true);
					call.FlurlRequest.WithOAuthBearerToken(BearerToken);
					return;
				}

				try
				{
					LogManager.ShowDebug("BEFORECALL: Token Type: {0}", Enum.GetName(Tokens.TokenType.GetType(), Tokens.TokenType));
					LogManager.ShowDebug("BEFORECALL: Access Token Expired: {0}", Tokens.AccessTokenExpirationDateTime.ToLocalTime());
					LogManager.ShowDebug("BEFORECALL: Refresh Token Expired: {0}", Tokens.RefreshTokenExpirationDateTime.ToLocalTime());


					if ((Tokens.AccessTokenIsExpired || Tokens.RefreshTokenIsExpired))
					{
						switch (Tokens.TokenType)
						{
							case AccessTokenType.Server:
							case AccessTokenType.DeviceToken:
								await AuthenticateDevice(true);
								break;

							case AccessTokenType.UserToken:
								await HandleUserTokenRefresh();
								break;
						}
						call.FlurlRequest.WithOAuthBearerToken(BearerToken);
					}
				}
				catch (Exception x)
				{
					throw x;
				}
			}
		}

		/// <summary>
		/// Handles the user token refresh.
		/// Initiate the REFRESH and THen FETCH the updated RROFILE info
		/// Raise an event if the PasswordUpdatedDate has changed
		/// </summary>
		/// <returns>The user token refresh.</returns>
		public async Task HandleUserTokenRefresh()
		{
			try
			{
				if (refreshUserTokenLock.CurrentCount > 0)
				{
					LogManager.ShowDebug("TOKEN: HANDLE_USER_TOKEN_REFRESH: Locking REFRESH PROCESS");
				}
				else
				{
					LogManager.ShowDebug("TOKEN: HANDLE_USER_TOKEN_REFRESH: Waiting on RefreshToken Lock");
				}
				await refreshUserTokenLock.WaitAsync(1000 * 15);

				DateTime oldPasswordChangedDate, oldSecurityQuestionChangedDate;
				string oldIndividualId, oldMembershipNumber;

				try
				{
					//Take Snapshot of important profile items
					oldPasswordChangedDate = Tokens.PasswordUpdatedDate;
					oldSecurityQuestionChangedDate = Tokens.SecurityQuestionUpdatedDate;
					oldIndividualId = Tokens.IndividualId;
					oldMembershipNumber = Tokens.MembershipNumber;

					if (!Tokens.AccessTokenIsExpired && !Tokens.RefreshTokenIsExpired)
					{
						LogManager.ShowDebug("TOKEN: HANDLE_USER_TOKEN_REFRESH: Tokens are no longer expired. Exiting.");
						return;
					}
					await RefreshUserAccessToken();
				}
				finally
				{ 
					LogManager.ShowDebug("TOKEN: HANDLE_USER_TOKEN_REFRESH: Released Refresh Token Lock");
					refreshUserTokenLock.Release();
				}

				//Check our profile to see if password has changed..

				//Tokens.PasswordUpdatedDate would have been updated during the AccessTokenRefresh, so we have to compare to the old date
				await GetUserCredentialsDetails();


				var e = new AccessTokenRefreshEventArgs(Tokens)
				{
					PasswordChanged = (oldPasswordChangedDate != DateTime.MinValue && (oldPasswordChangedDate != Tokens.PasswordUpdatedDate)),
					SecurityQuestionChanged = (oldSecurityQuestionChangedDate != DateTime.MinValue && (oldSecurityQuestionChangedDate != Tokens.SecurityQuestionUpdatedDate)),
					IndividualIdChanged = (oldIndividualId != Tokens.IndividualId),
					MembershipNumberChanged = (oldMembershipNumber != Tokens.MembershipNumber)
				};

				OnUserAccessTokenRefresh?.Invoke(this, e);
			}
			catch (FlurlHttpException exf)
			{
				LogManager.LogException(exf, "HandleUserTokenRefresh FLURL EXception");
				throw exf;
			}
			catch (SELLATIAMobileException x)
			{
				if (x.ErrorCode == "E0000201")
				{
					LogManager.LogException("HandleUserTokenRefresh - GetCredentialsDetails - ProfileNotFound: {0}", Tokens.IndividualId);
				}
				else
				{
					LogManager.LogException(x, "");
				}

			}
			catch (Exception x)
			{
				LogManager.LogException(x, "");
			}
		}

		async Task HandleErrorAsync(HttpCall call)
		{
			LogManager.ShowDebug(string.Format("SDK FLURL Error: {0}, {1} ", call.Exception.Message, call.Exception.Source));

			if (call.Exception.InnerException != null)
			{
				LogManager.ShowDebug("SDK Inner Exception {0}", call.Exception.InnerException.Message);
				if (call.Exception.InnerException.InnerException != null)
				{
					LogManager.ShowDebug("SDK Inner Exception sub {0}", call.Exception.InnerException.InnerException.Message);
				}
			}


			// A refused device token request is answered by AuthenticateDevice, which holds the token lock.
			if (call.HttpStatus.HasValue && call.HttpStatus.Value == HttpStatusCode.Unauthorized && call.FlurlRequest.Url.ToString() != URLS.WEBAPI_getDeviceToken)
			{
				await HandleUnauthorizedAsync(call);
				call.ExceptionHandled = true;
			}
			call.ExceptionHandled = false;
		}



		async Task HandleUnauthorizedAsync(HttpCall call)
		{
			
			LogManager.ShowDebug("FLURL HANDLE_UNAUTHORIZED_CALL. Refreshing Token");

			switch (Tokens.TokenType)
			{
				case AccessTokenType.Server:
				case AccessTokenType.DeviceToken:
					LogManager.ShowDebug("FLURL HANDLE_UNAUTHORIZED_CALL. Getting new Device Token");
					await AuthenticateDevice(true);

					break;
				case AccessTokenType.UserToken:
					LogManager.ShowDebug("FLURL HANDLE_UNAUTHORIZED_CALL. Expiring Bad User Access Token");
					ExpireAccessToken();
					await HandleUserTokenRefresh();
					break;

			}

		}





		void ShowAPICall(string url, RequestBase request)
		{
			LogManager.ShowDebug(string.Format("Calling:  {0} Request: {1}", url, request.ToJSON()));
		}


		#region Setting Tokens
		internal void SetIndividualId(string individualId)
		{
			var localtokens = Tokens;
			localtokens.IndividualId = individualId;
			Tokens = localtokens;
		}

		public void SetMembershipNumber(string membershipNumber)
		{
			var localtokens = Tokens;
			localtokens.MembershipNumber = membershipNumber;
			Tokens = localtokens;
		}

		internal void SetCredentialDates(DateTime passwordUpdated, DateTime questionUpdated)
		{
			var localTokens = Tokens;
			localTokens.PasswordUpdatedDate = passwordUpdated;
			localTokens.SecurityQuestionUpdatedDate = questionUpdated;
			Tokens = localTokens;
		}

		#endregion

		#region "API Calls"



		/// <summary>
		/// Get Corporate Inforamtion associated with a Membership Number
		/// </summary>
		/// <returns>The membership info.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// 
		public async Task<MembershipInfo> GetMembershipInfo(string membershipNumber, string locale, string appVersion)
		{
			ValidateAccessTokenType();
			try
			{
				var membershipInfo = new MembershipInfo();

				var request = new GetMembershipInfoRequest
				{
					deviceId = AccessCodes.DeviceID,
					locale = locale,
					membershipNumber = membershipNumber,
					appVersion = appVersion
				};


				var response = await URLS.WEBAPI_membershipInformation.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetMembershipInfoResponse>();

				if (response == null)
				{
					throw new NotFoundException("Membership not found");
				}


				if (response.StatusCode == "OK")
				{
					response.MembershipInfo.MembershipNumber = membershipNumber;
					var resultInfo = response.MembershipInfo;
					resultInfo.StatusCode = response.StatusCode;

					resultInfo.CompanyResources = GetCompanyResources(response.CustomMenu);

					return resultInfo;
				};

				if (response.StatusCode == "MEMBERSHIP_TYPE_BLANK")
				{
					throw new SELLATIAMobileException("E0000256");
				}

				if (response.StatusCode == "MOBILE_NOT_ENABLED")
				{
					throw new SELLATIAMobileException("E0000257");
				}



				throw new NotFoundException("Membership not found");
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Get Membership Information for a given email address
		/// </summary>
		/// <param name="emailAddress"></param>
		/// <returns></returns>
		public async Task<GetMembershipByEmailResponse> GetMembershipByEmail(string emailAddress)
		{
			ValidateAccessTokenType();
			try
			{
				var responsemessage = new GetMembershipByEmailResponse();

				var request = new GetMembershipInfoRequest
				{
					deviceId = AccessCodes.DeviceID,
					emailAddress = emailAddress
				};

				var response = await URLS.WEBAPI_membershipInfoByEmail.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetMembershipByEmailResponse>();
				if (response == null)
				{
					throw new NotFoundException("Missing username.");
				}

				if (response.StatusCodes != null && response.StatusCodes.Length > 0)
				{
					responsemessage = response;
					foreach (var status in response.StatusCodes)
					{
						switch (status)
						{
							case "EMAIL_NOT_SUPPORTED":
								responsemessage.StatusCodeList.Add("E0000251");
								break;
							case "MEMBERSHIP_NUMBER_INVALID":
								responsemessage.StatusCodeList.Add("E0000253");
								break;
							case "MEMBERSHIP_NUMBER_MISSING":
								responsemessage.StatusCodeList.Add("E0000255");
								break;
							case "USERNAME_EXISTS":
								responsemessage.StatusCodeList.Add("E0000250");
								break;
							default:
								responsemessage.StatusCodeList.Add(SELLATIAMiddlewareStatusCodes.GetErrorCode(status));
								break;
						}
					}

					return responsemessage;

				}
				throw new NotFoundException("Missing username.");
			}
			catch (Exception x)
			{
				throw x;
			}
		}




		/// <summary>
		/// Massages the Company Resources for a given membership, returns the resources sans the standard ones
		/// </summary>
		/// <returns>The company resources.</returns>
		/// <param name="customMenu">Custom menu.</param>
		List<CustomMenu> GetCompanyResources(List<CustomMenu> customMenu)
		{
			ValidateAccessTokenType();


			if (customMenu == null)
			{
				return new List<CustomMenu>();
			}

			var standardMenuList = new List<String>();
			standardMenuList.Add("callus");
			standardMenuList.Add("checkin");
			standardMenuList.Add("savedcountries");
			standardMenuList.Add("globalinformation");
			standardMenuList.Add("ourclinics");
			standardMenuList.Add("settings");
			standardMenuList.Add("feedback");
			standardMenuList.Add("itinerary");
			standardMenuList.Add("aboutapp");
			standardMenuList.Add("logmeout");

			var companyResouces = new List<CustomMenu>();


			foreach (var cmenu in customMenu)
			{
				if (!standardMenuList.Contains(cmenu.ModuleName))
				{
					if (cmenu.MenuIcon.StartsWith("http", StringComparison.OrdinalIgnoreCase))
					{
						cmenu.MenuIcon = "cm_information.png";
					}
					else
					{
						cmenu.MenuIcon = string.Format("cm_{0}.png", cmenu.MenuIcon);
					}
					companyResouces.Add(cmenu);
				}
			}
			return companyResouces;
		}



		/// <summary>
		/// Gets the membership number.
		/// Sends HelpType = 3 for forgot Membership Number
		/// </summary>
		/// <returns>The membership number.</returns>
		/// <param name="emailAddress">Email address.</param>
		public async Task<string> GetMembershipNumber(int helpType, string emailAddress)
		{
			try
			{
				var request = new GetMembershipNumberRequest()
				{
					helpType = helpType,
					emailAddress = emailAddress
				};

				var response = await URLS.WEBAPI_getMembershipNumber.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetMembershipNumberResponse>();

				if (response == null)
				{
					throw new SELLATIAMobileException("E0000251");
				}

				return response.membershipNumber;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Gets the country I.D from device.  For Location Finder
		/// </summary>
		/// <returns>The country I.D from device.</returns>
		/// <param name="latitude">Latitude.</param>
		/// <param name="longitude">Longitude.</param>
		public async Task<int> GetCountryInfoFromLocation(double latitude, double longitude)
		{
			ValidateAccessTokenType();
			try
			{
				var countryId = 0;

				var request = new GetCountryInfoByLocationRequest()
				{
					deviceId = AccessCodes.DeviceID,
					latitude = latitude.ToString(CultureInfo.InvariantCulture),
					longitude = longitude.ToString(CultureInfo.InvariantCulture)
				};



				var response = await URLS.WEBAPI_currentCountryCode.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetCountryInfoByLocationResponse>();

				if (!string.IsNullOrEmpty(response.CountryID))
				{
					int.TryParse(response.CountryID, out countryId);

					if (countryId == 0)
					{
						throw new NotFoundException("Location not found");
					}

					return countryId;
				}

				throw new NotFoundException("Location not found");
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Country guide containing an ordered list of sections, that is in the appropriate language.
		/// </summary>
		/// <returns>The country guide.</returns>
		/// <param name="countryId">Country identifier.</param>
		/// <param name="tssCountryId">Tss country identifier.</param>
		/// <param name="locale">Locale.</param>
		/// <param name="membershipId">Membership identifier.</param>
		/// <param name="membershipType">Membership type.</param>
		public async Task<CountryGuide> GetCountryGuide(int countryId, int tssCountryId, string locale, string membershipId, string membershipType)
		{
			ValidateAccessTokenType();
			try
			{

				var request = new GetCountryGuideRequest()
				{
					deviceId = AccessCodes.DeviceID,
					tssCountryId = tssCountryId,
					countryId = countryId,
					locale = locale,
					membershipId = membershipId,
					membershipType = membershipType
				};


				var response = await URLS.WEBAPI_getCountryGuide.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<CountryGuide>();

				var membnumber = membershipId;

				//Map all the section types in the xml to identify what 
				//categories the section Ids fall into, for categorizing menu items in the UI
				locale = CountryGuide.GetCountryGuideLanguage(locale);
				foreach (var section in response.Sections)
				{


					if (response.Sections.IndexOf(section) == 0)
					{
						section.SectionType = "O";

						response.CountryGuideRootURL = section.URL;
					}
					else
					{
						if (Constants.GetMedicalSections().Contains(section.SectionID))
						{
							section.SectionType = "M";
						}

						if (Constants.GetSecuritySections().Contains(section.SectionID))
						{
							section.SectionType = "S";
						}

						if (Constants.GetTravelSections().Contains(section.SectionID))
						{
							section.SectionType = "T";
						}
					}

				}

				membnumber = ParseQueryString(new Uri(response.CountryGuideRootURL))["membnum"].ToString();

				response.MedicalRootURL = string.Format(URLS.CountryGuideMedicalURL, countryId, membnumber, locale);

				response.SecurityRootURL = string.Format(URLS.CountryGuideSecurityURL, countryId, membnumber, locale);

				response.TravelRootURL = string.Format(URLS.CountryGuideTravelURL, countryId, membnumber, locale);

				response.CityRootURL = string.Format(URLS.CountryGuideCityURL, countryId, membnumber, locale);

				LogManager.ShowDebug(response.TravelRootURL);



				return response;
			}
			catch (Exception x)
			{
				LogManager.ShowDebug("Country Guide Error {0}", x.ToString());
				throw x;
			}
		}

		public Dictionary<string, string> ParseQueryString(Uri uri)
		{
			return uri.Query
				.Substring(uri.Query.IndexOf('?') + 1)
				.Split('&')
				.Select(o => o.Split('='))
				.Where(items => items.Count() == 2)
				.ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1]));
		}

		#region Alerts
		/// <summary>
		/// Tells the MW what the new current country is.  Will invoke push if the set to true.
		/// Returns active alerts
		/// </summary>
		/// <returns>The current country.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="membershipType">Membership type.</param>
		/// <param name="locale">Locale.</param>
		/// <param name="country">Country.</param>
		public async Task<List<Alert>> SetCurrentCountryAndGetAlerts(string membershipNumber, string membershipType, string locale, Country country)
		{
			ValidateAccessTokenType();
			try
			{
				var countries = new List<Country>();
				countries.Add(country);
				return await GetCountryAlerts(membershipNumber, membershipType, locale, countries, true);
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Gets alerts for a requested citizenhip and list countries
		/// </summary>
		/// <returns>The country alerts.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="membershipType">Membership type.</param>
		/// <param name="locale">Locale.</param>
		/// <param name="countries">Countries.</param>
		/// <param name="setCurrentCountry">If set to <c>true</c> set current country.</param>
		public async Task<List<Alert>> GetCountryAlerts(string membershipNumber, string membershipType, string locale, List<Country> countries, bool setCurrentCountry = false)
		{
			ValidateAccessTokenType();

			try
			{
				var countryList = new List<CountryAlertRequest.Country>();
				foreach (Country cc in countries)
				{
					countryList.Add(new CountryAlertRequest.Country()
					{
						countryId = cc.CountryID
					});
				}

				var request = new CountryAlertRequest()
				{
					membershipNumber = membershipNumber,
					deviceId = AccessCodes.DeviceID,
					membershipType = membershipType,
					locale = locale,
					countries = countryList.ToArray()
				};

				var response = await (setCurrentCountry ? URLS.WEBAPI_setCurrentCountryAndGetAlerts : URLS.WEBAPI_countryAlerts).WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<CountryAlertResponse>();

				if (response.Alerts != null)
				{
					return response.Alerts.GroupBy(p => p.AlertID).Select(g => g.OrderByDescending(a => a.LiveAt).First()).ToList();
				}

				throw new SELLATIAMobileException("Error retrieving alerts", "E0000000");
			}
			catch (FlurlHttpTimeoutException tx)
			{
				throw new SELLATIAMobileException("Connection Timeout", "E0000023");
			}
			catch (FlurlHttpException exf)
			{
				throw (exf);

			}
			catch (InvalidOperationException)
			{
				throw new SELLATIAMobileException("Connection Timeout", "E0000023");
			}
			catch (Exception x)
			{
				throw new SELLATIAMobileException("Error retrieving alerts", "E0000000");
			}
		}

		/// <summary>
		/// Gets the alert.
		/// </summary>
		/// <returns>The alert.</returns>
		/// <param name="alertId">Alert identifier.</param>
		/// <param name="locale">Locale.</param>
		public async Task<List<Alert>> GetAlert(int alertId, string locale = "en")
		{

			ValidateAccessTokenType();

			if (alertId == 0)
			{
				throw new SELLATIAMobileException("AlertId is not provided", "E0000028");
			}
			try
			{

				LogManager.ShowDebug(string.Format("SDK: Getting Alert {0} for locale {1}", alertId, locale));
				var response = await URLS.WEBAPI_getAlert.AppendPathSegment(locale).AppendPathSegment(alertId).WithOAuthBearerToken(BearerToken).GetJsonAsync<CountryAlertResponse>();
				LogManager.ShowDebug(string.Format("SDK: Getting Alert {0} for locale {1}", alertId, locale));

				if (response.Alerts != null)
				{
					return response.Alerts;
				}

				throw new SELLATIAMobileException("Error retrieving alert", "E0000000");
			}
			catch (FlurlHttpTimeoutException tx)
			{
				throw new SELLATIAMobileException("Connection Timeout", "E0000023");
			}
			catch (FlurlHttpException exf)
			{
				throw (exf);

			}
			catch (InvalidOperationException)
			{
				throw new SELLATIAMobileException("Connection Timeout", "E0000023");
			}
			catch (Exception x)
			{
				throw new SELLATIAMobileException("Error retrieving alert", "E0000000");
			}
		}

		#endregion

		public async Task<List<GlobalAlertSpecialAdvisory>> GetGlobalAlert(string membershipNumber, string locale)
		{
			ValidateAccessTokenType();
			try
			{
				var request = new GlobalAlertRequest()
				{
					membershipNumber = membershipNumber,
					deviceId = AccessCodes.DeviceID,
					locale = locale
				};

				var response = await URLS.WEBAPI_globalAlerts.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GlobalAlertResponse>();

				return response.SpecialAdvisories.ToList();
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		#region "Notification Settings"


		/// <summary>
		/// Gets the notification settings.
		/// </summary>
		/// <returns>The notification settings.</returns>
		/// <param name="deviceId">Device identifier.</param>
		public async Task<NotificationSettings> GetNotificationSettings()
		{
			ValidateAccessTokenType();
			try
			{
				var request = new GetNotificationSettingsRequest()
				{
					deviceId = AccessCodes.DeviceID.ToString()
				};

				var response = await URLS.WEBAPI_getNotificationSettings.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetNotificationSettingsResponse>();
				if (response.NotificationSettings != null)
				{
					return response.NotificationSettings;
				}

				throw new NotFoundException("Device ID not found");
			}
			catch (Exception x)
			{
				throw x;
			}
		}


		/// <summary>
		/// Updates the notification settings.
		/// </summary>
		/// <returns>The notification settings.</returns>
		/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
		/// <param name="homeCountryId">Home country identifier.</param>
		/// <param name="skipHomeCountry">If set to <c>true</c> skip home country.</param>
		public async Task<bool> UpdateNotificationSettings(bool pushNotificationOptIn, int homeCountryId, bool skipHomeCountry, bool sendMedical, bool sendSecurity, bool locationFinder = false, bool locationFinderAtHome = false)
		{
			ValidateAccessTokenType();
			try
			{
				var request = new UpdateNotificationSettingsRequest()
				{
					deviceId = AccessCodes.DeviceID.ToString(),
					pushNotificationsOptIn = pushNotificationOptIn,
					homeCountry = homeCountryId,
					skipHomeCountry = skipHomeCountry,
					sendMedical = sendMedical,
					sendSecurity = sendSecurity,
					LocationFinder = locationFinder,
					LocationFinderAtHome = locationFinderAtHome
				};

				var response = await URLS.WEBAPI_updateNotificationSettings.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<UpdateNotificationSettingsResponse>();
				if (response.Success)
				{
					return response.Success;
				}

				throw new NotFoundException("Device ID not found");
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// To confirm that the push notification has been received by the client device
		/// :NOTE: if returnNotification is set to false  the middleware will notify back with a OK
		/// status response..
		/// </summary>
		/// <returns>The push notification.</returns>
		/// <param name="notificationId">Notification identifier.</param>
		/// <param name="query">Query.</param>
		/// <param name="returnNotification">If set to <c>true</c> return notification.</param>
		public async Task<string> ConfirmPushNotification(long notificationId, string query, bool returnNotification)
		{
			ValidateAccessTokenType();
			try
			{
				var request = new ConfirmPushNotificationRequest()
				{
					NotificationID = notificationId,
					DeviceId = AccessCodes.DeviceID.ToString(),
					ReturnNotification = returnNotification,
					Query = query
				};


				var response = await URLS.WEBAPI_confirmPushNotification.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<ConfirmPushNotificationResponse>();
				if (response.Status == "OK")
				{
					if (returnNotification)
					{
						if (string.IsNullOrEmpty(response.body))
						{
							return response.Status;
						}
						return response.body;
					}
					return response.Status;
				}

				throw new NotFoundException("Device or Notification not found");
			}

			catch (Exception x)
			{
				throw new NotFoundException("Device or Notification not found");
			}
		}
		#endregion
		#region "Feedback / Help"

		/// <summary>
		/// Send Feedback.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="company"></param>
		/// <param name="comments"></param>
		/// <param name="emailAddress"></param>
		/// <param name="model"></param>
		/// <param name="osVersion"></param>
		/// <param name="appVersion"></param>
		/// <param name="appId"></param>
		/// <param name="membershipNumber"></param>
		/// <param name="locale"></param>
		/// <returns></returns>
		public async Task<int> SendFeedback(string name, string company, string comments, string emailAddress, string model, string osVersion, string appVersion, int appId, string membershipNumber, string locale)
		{
			ValidateAccessTokenType();
			try
			{
				var request = new SendFeedbackRequest()
				{
					helpType = 4,
					name = name,
					company = company,
					emailAddress = emailAddress,
					deviceId = AccessCodes.DeviceID,
					model = model,
					osVersion = osVersion,
					appVersion = appVersion,
					appId = appId,
					locale = locale,
					comments = comments,
					membershipNumber = membershipNumber
				};

				var response = await URLS.WEBAPI_sendFeedback.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SendFeedbackResponse>();
				return response.EmailID;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Notifies Customer Support to Help someone
		/// </summary>
		/// <returns>The help.</returns>
		/// <param name="helpType">Help type.</param>
		/// <param name="name">Name.</param>
		/// <param name="company">Company.</param>
		/// <param name="description">Description.</param>
		/// <param name="emailAddress">Email address.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="appVersion">App version.</param>
		/// <param name="appId">App identifier.</param>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="locale">Locale.</param>
		/// <param name="phoneNumber">Phone number.</param>
		/// <param name="homeCountry">Home country.</param>
		/// <param name="latitude">Latitude.</param>
		/// <param name="longitude">Longitude.</param>
		public async Task<int> GetHelp(int helpType, string name, string company, string description, string emailAddress, string model, string osVersion, string appVersion, int appId, string membershipNumber, string locale, string phoneNumber, string homeCountry, string latitude, string longitude)
		{
			ValidateAccessTokenType();
			try
			{
				var request = new GetHelpRequest()
				{
					helpType = helpType,
					name = name,
					company = company,
					emailAddress = emailAddress,
					deviceId = AccessCodes.DeviceID,
					model = model,
					osVersion = osVersion,
					appVersion = appVersion,
					appId = appId,
					locale = locale,
					description = description,
					lastMembership = membershipNumber,
					phoneNumber = phoneNumber,
					homeCountry = homeCountry,
					latitude = latitude,
					longitude = longitude
				};

				var response = await URLS.WEBAPI_getHelp.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetHelpResponse>();
				return response.EmailID;
			}
			catch (Exception x)
			{
				throw x;
			}
		}
		#endregion


		#region "Maintenance"


		/// <summary>
		/// Gets the updated content Save Countries/Sync. Should be scheduled for occasional (daily) running, unless an individual feature in the app requires it.
		/// </summary>
		/// <returns>The updated content.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="locale">Locale.</param>
		/// <param name="contentTypes">Content types.</param>
		public async Task<List<SynchronizeContents>> GetUpdatedContent(string locale, List<ContentType> contentTypes)
		{
			ValidateAccessTokenType();
			try
			{
				var contents = new List<SynchronizeRequest.Content>();

				foreach (ContentType c in contentTypes)
				{
					contents.Add(new SynchronizeRequest.Content()
					{
						contentType = c.Type,
						timeStamp = c.UpdateDate
					});
				}

				var request = new SynchronizeRequest()
				{
					deviceId = AccessCodes.DeviceID,
					locale = locale,
					content = contents.ToArray()
				};

				return await URLS.WEBAPI_synchronize.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SynchronizeResponse>();
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Gets the interface languages.
		/// </summary>
		/// <returns>The interface languages.</returns>
		public async Task<List<Language>> GetInterfaceLanguages()
		{
			ValidateAccessTokenType();
			try
			{
				var request = new GetInterfaceLanguagesRequest()
				{
					deviceId = AccessCodes.DeviceID
				};
				var response = await URLS.WEBAPI_getInterfaceLanguages.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetLanguagesResponse>();


				if (response.Languages != null)
				{
					return response.Languages;
				}
				else
				{
					var languageResponse = new List<Language>();
					languageResponse.Add(new Language
					{
						cultureCode = "en-US",
						locale = "en",
						name = "English"
					});

					return languageResponse;
				}
			}
			catch (FlurlHttpException fe)
			{
				throw new HTTPException(fe.Call.HttpStatus.Value);
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Gets the membership content languages.
		/// </summary>
		/// <returns>The membership content languages.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="membershipNumber">Membership number.</param>
		public async Task<List<Language>> GetMembershipContentLanguages(string membershipNumber)
		{
			ValidateAccessTokenType();
			try
			{
				var request = new GetContentLanguagesRequest()
				{
					deviceId = AccessCodes.DeviceID,
					membershipNumber = membershipNumber
				};
				var response = await URLS.WEBAPI_getContentLanguages.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetLanguagesResponse>();

				if (response.Languages != null)
				{
					return response.Languages;
				}
				else
				{
					var languageResponse = new List<Language>();
					languageResponse.Add(new Language
					{
						cultureCode = "en-US",
						locale = "en",
						name = "English"
					});

					return languageResponse;
				}
			}
			catch (FlurlHttpException fe)
			{
				throw new HTTPException(fe.Call.HttpStatus.Value);
			}
			catch (Exception x)
			{
				throw x;
			}
		}
		#endregion

		#region "Travel Itinerary"
		/// <summary>
		/// Gets the travel itinerary.
		/// </summary>
		/// <returns>The travel itinerary.</returns>
		/// <param name="membershipId">Membership identifier.</param>
		/// <param name="individualId">Individual identifier.</param>
		public async Task<List<TravelItinerary>> GetTravelItinerary(string membershipId, string individualID)
		{
			ValidateAccessTokenType(AccessTokenType.UserToken);
			try
			{

				var searchUrl = URLS.WEBAPI_getTravelItinerary;

				var request = new GetTravelItineraryRequest()
				{
					deviceId = Convert.ToString(AccessCodes.DeviceID),
					membershipId = membershipId,
					individualId = individualID
				};

				var response = await searchUrl.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetTravelItineraryResponse>();

				if (response.segmentHeaders != null)
				{
					return response.segmentHeaders.ToList();
				}
				throw new SELLATIAMobileException("E0000200");
			}
			catch (Exception x)
			{
				throw x;
			}
		}


		#endregion




		#region "Security Question"

		/// <summary>
		/// Gets the security question.
		/// </summary>
		/// <returns>The security question.</returns>
		/// <param name="email">Email.</param>
		public async Task<List<SecurityQuestion>> GetSecurityQuestion(string email)
		{
			ValidateAccessTokenType(AccessTokenType.UserToken);
			try
			{
				var queryParameters = new { ist = email };

				var response = await URLS.WEBAPI_getSecurityQuestions.SetQueryParams(queryParameters, NullValueHandling.Ignore).GetJsonAsync<SecurityQuestionResponse>();
				if (!response.IsSuccess)
				{
					throw new SELLATIAMobileException(response.ErrorResponse.ErrorSummary, response.ErrorResponse.ErrorCode);
				}
				LogManager.ShowDebug("Get Security Question Count {0}", response.SecurityQuestion.Count);

				return response.SecurityQuestion;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Sets the security question.  This should be called AFTER the user is created.
		/// </summary>
		/// <returns>The security question.</returns>
		/// <param name="securityQuestion">Security question.</param>
		public async Task<bool> SetSecurityQuestion(SecurityQuestion secureQuestion)
		{
			ValidateAccessTokenType(AccessTokenType.UserToken);
			try
			{
				var apiPostSecurityQuestions = URLS.WEBAPI_setSecurityQuestions;

				var request = new SecurityQuestionRequest
				{
					deviceId = AccessCodes.DeviceID,
					UserName = secureQuestion.UserName,
					QuestionText = secureQuestion.QuestionText,
					QuestionType = secureQuestion.QuestionType,
					answer = secureQuestion.answer
				};

				var response = await apiPostSecurityQuestions.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SecurityQuestionResponse>();

				if (response != null)
				{
					if (!response.IsSuccess)
					{
						throw new SELLATIAMobileException(response.ErrorResponse.ErrorSummary, response.ErrorResponse.ErrorCode);
					}
					return response.IsSuccess;

				}
				return false;
			}
			catch (SELLATIAMobileException x)
			{
				throw x;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// This method is called if the use is exisiting and wants to update there quetion and Answer
		/// </summary>
		/// <param name="secureQuestion"></param>
		/// <returns></returns>
		public async Task<bool> UpdateSecurityQuestion(SecurityQuestion secureQuestion)
		{
			ValidateAccessTokenType(AccessTokenType.UserToken);
			try
			{
				var apiPostSecurityQuestions = URLS.WEBAPI_updateSecurityQuestions;

				var request = new SecurityQuestionRequest
				{
					deviceId = AccessCodes.DeviceID,
					UserName = secureQuestion.UserName,
					QuestionText = secureQuestion.QuestionText,
					QuestionType = secureQuestion.QuestionType,
					answer = secureQuestion.answer
				};

				var response = await apiPostSecurityQuestions.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SecurityQuestionResponse>();

				if (response != null)
				{
					return response.IsSuccess;
				}
				return false;
			}
			catch (SELLATIAMobileException x)
			{
				throw x;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Validates the security question.
		/// </summary>
		/// <returns>true|false.</returns>
		/// <param name="securityQuestion">Security question.</param>
		public async Task<bool> ValidateSecurityQuestion(SecurityQuestion secureQuestion)
		{
			ValidateAccessTokenType(AccessTokenType.UserToken);
			try
			{
				var apiPostSecurityQuestions = URLS.WEBAPI_validateSecurityQuestions;

				var request = new SecurityQuestionRequest
				{
					deviceId = AccessCodes.DeviceID,
					UserName = secureQuestion.UserName,
					answer = secureQuestion.answer
				};

				var response = await apiPostSecurityQuestions.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SecurityQuestionResponse>();

				if (response != null)
				{
					return response.IsSuccess;
				}
				return false;
			}
			catch (SELLATIAMobileException x)
			{
				throw x;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}
		#endregion

		#region Authentication
			
		public async Task<string> GetUserAccessToken()
		{
			await HandleUserTokenRefresh();

			return Tokens.AccessToken;
		}



		/// <summary>
		/// Refresh User Access Token.  Checks to see if the refresh token is still valid, if so, refresh it, otherwise
		/// re-authenticate and get new tokens
		/// </summary>
		/// <returns>The user access token.</returns>
		public async Task RefreshUserAccessToken()
		{
			

			ValidateAccessTokenType(AccessTokenType.DeviceToken); //<<-- Ensure there is a Tokens Object to work with


			if (!Tokens.RefreshTokenIsExpired)
			{
				try
				{
					LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Refreshing User Access Token with Refresh Token");
					var request = new RefreshTokenRequest(Tokens.RefreshToken);


					var refreshAccessTokenResponse = await URLS.WEBAPI_refreshToken.PostJsonAsync(request).ReceiveJson<RefreshTokenResponse>();

					if (refreshAccessTokenResponse.IsSuccess)
					{
						var transferTokens = refreshAccessTokenResponse.ReturnValue;
						//Copy over some old values..
						transferTokens.UserName = Tokens.UserName;
						transferTokens.Password = Tokens.Password;
						transferTokens.MembershipNumber = refreshAccessTokenResponse.ReturnValue.MembershipNumber;
						transferTokens.IndividualId = refreshAccessTokenResponse.ReturnValue.IndividualId;
						transferTokens.PasswordUpdatedDate = refreshAccessTokenResponse.ReturnValue.PasswordUpdatedDate;
						transferTokens.SecurityQuestionUpdatedDate = refreshAccessTokenResponse.ReturnValue.SecurityQuestionUpdatedDate;
						transferTokens.SecurityQuestionText = refreshAccessTokenResponse.ReturnValue.SecurityQuestionText;
						transferTokens.SecurityQuestionType = refreshAccessTokenResponse.ReturnValue.SecurityQuestionType;
						Tokens = SetTokenAttributes(transferTokens);

						LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Refreshed Existing User Access Token");
						LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Access Token set");
						LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Access Token Expires: {0} LOCAL TIME", Tokens.AccessTokenExpirationDateTime.ToLocalTime());
						LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Refresh Token Expires: {0} OCAL TIME", Tokens.RefreshTokenExpirationDateTime.ToLocalTime());
						LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Membership Number is: {0}", Tokens.MembershipNumber);
						LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Individual ID is: {0}", Tokens.IndividualId);
						return;
					}
					else
					{
						LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Unable to refresh User Access Token with REFRESH - {0}", refreshAccessTokenResponse.ErrorResponse.ErrorCode);
						throw new InvalidRefreshTokenException();
					}
				}
				catch (FlurlHttpTimeoutException tex)
				{
					LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: FLURL Timeout Exception (0)", tex.Message);
					return;
				}
				catch (FlurlHttpException exf)
				{
					LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: FLURL HTTP Exception (0)", exf.Message);
					if (exf.Call.HttpStatus != HttpStatusCode.InternalServerError)
					{
						return;
					}
				}
				catch (InvalidRefreshTokenException ex)
				{
					LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Could not use REFRESH token, so we need to get a new set");
				}
				catch (Exception x)
				{
					LogManager.LogException(x, string.Format("REFRESH_USER_ACCESS_TOKEN: ERROR: {0}", x.Message));
				}
			}

			if (Tokens.RefreshTokenIsExpired)
			{
				LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: User Refresh Token Expired on {0}", Tokens.AccessTokenExpirationDateTime.ToLocalTime());
			}
			else
			{
				LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Refresh Token was Invalidated");
			}

			//If we fall down to here from a flurl error or if we can't refresh, get the tokens and try to login again
			try
			{
				LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: Trying to Login using AuthenticateGetTokens");
				await AuthenticateUserGetTokens(AccessCodes.DeviceID, Tokens.UserName, Tokens.Password);
				return;
			}
			catch (FlurlHttpException exf)
			{
				LogManager.ShowDebug("REFRESH_USER_ACCESS_TOKEN: FLURL Error on AuthenticateUserGetTokens (0)", exf.Message);

			}

			catch (InvalidAccessTokenException x)
			{
				LogManager.LogException(x, "REFRESH_USER_ACCESS_TOKEN: InvalidAccessTokenException");
				OnUserTokenInvalidated?.Invoke(this, new EventArgs());
			}
			catch (Exception x)
			{
				LogManager.LogException(x, "REFRESH_USER_ACCESS_TOKEN: Error gettng Tokens");
			}


		}



		/// <summary>
		/// This is a server-side convenience method that will attempt to re-authenticate with Username and Token
		/// </summary>
		/// <returns>The user tokens.</returns>
		/// <param name="username">Username.</param>
		/// <param name="token">Token.</param>
		async Task AuthenticateUserGetTokens(int deviceId, string username, string password)
		{
			try
			{
				LogManager.ShowDebug("AUTHENTICATE_USER_GET_TOKENS: Checking to see if there is a current user token");
				ValidateAccessTokenType(AccessTokenType.DeviceToken);

				LogManager.ShowDebug("AUTHENTICATE_USER_GET_TOKENS: Getting new Access Token and Refresh Token..");


				var request = new LoginRequest()
				{
					deviceId = deviceId,
					username = username,
					plain = password
				};


				var response = await URLS.WEBAPI_getUserAccessToken.PostJsonAsync(request).ReceiveJson<RefreshTokenResponse>();
				if (response.IsSuccess)
				{
					var transferTokens = response.ReturnValue;
					//Copy over some old values..

					transferTokens.UserName = Tokens.UserName;
					transferTokens.Password = Tokens.Password;
					transferTokens.PasswordUpdatedDate = Tokens.PasswordUpdatedDate;
					transferTokens.SecurityQuestionUpdatedDate = Tokens.SecurityQuestionUpdatedDate;
					transferTokens.MembershipNumber = Tokens.MembershipNumber;
					transferTokens.IndividualId = Tokens.IndividualId;
					transferTokens.SecurityQuestionText = Tokens.SecurityQuestionText;
					transferTokens.SecurityQuestionType = Tokens.SecurityQuestionType;
					Tokens = SetTokenAttributes(transferTokens);

					LogManager.ShowDebug("AUTHENTICATE_USER_GET_TOKENS: User Access Token Re-issued");
				}
				else
				{
					LogManager.ShowDebug("AUTHENTICATE_USER_GET_TOKENS ERROR:  " + response.ErrorResponse.ErrorSummary);
					if ((response.ErrorResponse.ErrorCode.Equals("invalid_grant")) || (response.ErrorResponse.ErrorCode == "E0000004"))
					{
						LogManager.LogException(string.Format("AUTHENTICATE_USER_GET_TOKENS: Unable to re-issue User Access Token {0}: ", response.ErrorResponse.ErrorSummary));

						throw new InvalidAccessTokenException();
					}
					else
					{
						throw new Exception(response.ErrorResponse.ErrorSummary);
					}

				}
			}
			catch (Exception x)
			{
				LogManager.LogException(x, "Authenticate_User_Get_Token");
				throw x;
			}
		}

		/// <summary>
		/// Expires the access token. It will be refreshed when the next Authorized call is made
		/// </summary>
		public void ExpireAccessToken(int inMinutes = 0)
		{
			LogManager.ShowDebug("Manually Expiring Access Token");
			var localTokens = Tokens;
			localTokens.AccessTokenExpiresInMins = inMinutes;
			Tokens = SetTokenAttributes(localTokens);
		}

		public void ExpireRefreshToken(int inMinutes = 0)
		{
			LogManager.ShowDebug("Manually Expiring Refresh Token");
			var localTokens = Tokens;
			localTokens.RefreshTokenExpiresInMins = inMinutes;
			Tokens = SetTokenAttributes(localTokens);

		}


		/// <summary>
		/// Authenticates the device and gets the initial device Token
		/// </summary>
		/// <param name="forceNewToken">Get a new token even if a device token is already present.</param>
		internal async Task<bool> AuthenticateDevice(bool forceNewToken = false)
		{
			try
			{
				try
				{
					await getDeviceTokenLock.WaitAsync();

					if (Tokens != null && Tokens.TokenType == AccessTokenType.DeviceToken && !forceNewToken)
					{
						//already have one..
						return true;
					}

					LogManager.ShowDebug("AUTHENTICATEDEVICE: No Device Token - Getting one");

					//Don't have a token, so get a new one..!!
					if (AccessCodes == null || string.IsNullOrEmpty(AccessCodes.AccessCode) || string.IsNullOrEmpty(AccessCodes.CodeVerifier))
					{
						throw new SELLATIAMobileException("AUTHENTICATEDEVICE: Missing Access Code or Verifier", "E0000004");
					}


					var request = new GetDeviceTokenRequest
					{
						accessCode = AccessCodes.AccessCode,
						codeVerifier = AccessCodes.CodeVerifier
					};

					var response = await URLS.WEBAPI_getDeviceToken.PostJsonAsync(request).ReceiveJson<GetDeviceTokenResponse>();

					if (response == null)
					{
						throw new SELLATIAMobileException("E0000004");
					}


					Tokens = SetTokenAttributes(response.Tokens);
					LogManager.ShowDebug("AUTHENTICATEDEVICE: Device Token Set");
					return true;
				}
				finally
				{
					getDeviceTokenLock.Release();
				}

			}
			catch (FlurlHttpException exf)
			{
				if (exf.Call.HttpStatus == HttpStatusCode.Unauthorized)
				{
					LogManager.LogException(exf, "AUTHENTICATEDEVICE: FlurlException");
					LogManager.ShowDebug("AUTHENTICATEDEVICE: Device Token Invalidated");
					OnDeviceTokenInvalidated?.Invoke(this, new EventArgs());
					return false;
				}
				else
				{
					throw exf;
				}
			}

			catch (Exception x)
			{
				throw x;
			}
		}

		internal void SetServerToken(string token)
		{
			var tokens = new IdentityTokens()
			{
				TokenType = AccessTokenType.Server,
				AccessToken = token,
				AccessTokenExpiresInMins = ((60 * 24 * 365) * 10) //10 YEARS!!
			};
			Tokens = SetTokenAttributes(tokens);
			Tokens.IsServerToken = true;

		}

		#endregion

		internal string GenerateCodeChallenge(string codeVerifier)
		{
			return Encryption.GenerateSHA256String(codeVerifier).ToLower();
		}

		#region Login User

		public async Task<User> LoginUser(String membershipNumber, string locale, string appVersion, string individualId = "")
		{


			try
			{
				ValidateAccessTokenType(AccessTokenType.DeviceToken);

				SetIndividualId(individualId);

				var user = new User
				{
					Locale = locale,
					DeviceId = AccessCodes.DeviceID,
					MembershipNumber = membershipNumber,
					Membership = await GetMembershipInfo(membershipNumber, locale, appVersion),
				};

				user.UserName = user.DeviceId.ToString();


				if (user.Membership != null)
				{
					//Set the SDK to be in the right context
					SetMembershipNumber(membershipNumber);

					return user;
				}
				return null;
			}
			catch (FlurlHttpException exf)
			{
				if (exf.Call.HttpStatus == HttpStatusCode.NotFound)
				{
					throw new SELLATIAMobileException("E0000253");
				}
				else
				{
					throw exf;
				}
			}
			catch (SELLATIAMobileException x)
			{
				throw x;
			}
			catch (Exception x)
			{
				throw x;
			}

		}

		/// <summary>
		/// Login the user using the username and password that has been assigned by SELLATIA.
		/// Gets Tokens
		/// </summary>
		/// <returns>The user.</returns>
		/// <param name="username">Username.</param>
		/// <param name="password">Password.</param>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="locale">Locale.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="appVersion">App version.</param>
		public async Task<User> LoginUser(String username, string password, string locale, string model, string osVersion, string appVersion)
		{

			ValidateAccessTokenType(AccessTokenType.DeviceToken);

			try
			{

				var hashedPassword = PasswordHash.CreateClientHash(password, username);

				var request = new LoginRequest()
				{
					deviceId = AccessCodes.DeviceID,
					username = username,
					password = hashedPassword.Hash.Replace("-", "").ToLowerInvariant(),
					plain = password,
					locale = locale,
					appVersion = appVersion
				};


				var loginResponse = await URLS.WEBAPI_login.PostJsonAsync(request).ReceiveJson<LoginResponse>();

				if (loginResponse.GetMembershipInfoResponse.StatusCode == "MEMBERSHIP_TYPE_BLANK")
				{
					throw new SELLATIAMobileException("E0000256");
				}

				if (loginResponse.GetMembershipInfoResponse.StatusCode == "MOBILE_NOT_ENABLED")
				{
					throw new SELLATIAMobileException("E0000257");
				}


				var user = new User
				{
					Locale = locale,
					DeviceId = AccessCodes.DeviceID,
					Email = username,
					UserName = username,
					MembershipNumber = loginResponse.MembershipNumber,
					OrgConfirmationStatus = loginResponse.OrgConfirmationStatus,
					Membership = loginResponse.GetMembershipInfoResponse.MembershipInfo
				};

				user.Membership.CompanyResources = GetCompanyResources(loginResponse.GetMembershipInfoResponse.CustomMenu);

				user.Membership.MembershipNumber = loginResponse.MembershipNumber;

				loginResponse.Tokens.UserName = username;
				loginResponse.Tokens.Password = password;
				loginResponse.Tokens.MembershipNumber = loginResponse.MembershipNumber;
				loginResponse.Tokens.IndividualId = loginResponse.IndividualID;
				loginResponse.Tokens.LastLogin = DateTime.UtcNow;

				user.Tokens = SetTokenAttributes(loginResponse.Tokens);
				Tokens = user.Tokens; //<<-- Make sure the DataService has Tokens (Will use this one below)
				OnTokensChanged?.Invoke(this, new IdentityTokensEventArgs(Tokens));
				user.Profile = new UserProfile();

				if (!string.IsNullOrEmpty(loginResponse.IndividualID))
				{
					try
					{
						var userProfile = await GetUserProfile(user.MembershipNumber, loginResponse.IndividualID, model, osVersion, appVersion);
						SetCredentialDates(userProfile.PasswordUpdatedDate, userProfile.SecurityQuestionUpdatedDate);
						user.Profile = userProfile;
					}
					catch (Exception x)
					{
						LogManager.LogException(x, "Error getting profile");
					}

				}

				return user;
			}
			catch (SELLATIAMobileException x)
			{
				throw x;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		IdentityTokens SetTokenAttributes(IdentityTokens tokens)
		{
			tokens.AccessTokenIssuedDateTime = DateTime.UtcNow;
			//The MW sends back in terms of Minutes, AccessTokenExpirationDateTime is set 5 minutes less than that for change-over safety.
			tokens.AccessTokenExpirationDateTime = DateTime.UtcNow.AddMinutes(tokens.AccessTokenExpiresInMins - 5);

			//Take a 6 hour period off the Refresh Token Expiration (same issue as above)
			if (tokens.TokenType == AccessTokenType.UserToken)
			{
				tokens.RefreshTokenExpirationDateTime = DateTime.UtcNow.AddMinutes(tokens.RefreshTokenExpiresInMins - (6 * 60));
				LogManager.ShowDebug("SET_TOKEN_ATTRIBUTES: Set USER TOKEN Refresh Expiration to {0}", tokens.RefreshTokenExpirationDateTime.ToLocalTime());
			}
			else //Refresh token does not exist, so match that that to the access token expiration
			{
				tokens.RefreshTokenExpirationDateTime = tokens.AccessTokenExpirationDateTime;
				LogManager.ShowDebug("SET_TOKEN_ATTRIBUTES: Set DEVICE TOKEN Refresh Expiration to {0}", tokens.RefreshTokenExpirationDateTime.ToLocalTime());
			}
			return tokens;
		}


		/// <summary>
		/// Will accept the Old Credentials Username vs Membership
		/// This allows one-time entrance to get new tokens and then will march on from there
		/// based upon the AutoLoginUser() # with Token
		/// </summary>
		/// <returns>The user.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="username">Username.</param>
		/// <param name="individualID">Last individual identifier.</param>
		/// <param name="locale">Locale.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="appVersion">App version.</param>
		public async Task<User> AutoLoginUser(string membershipNumber, string username, string individualId, string locale, string model, string osVersion, string appVersion)
		{
			try
			{
				var user = new User
				{
					Locale = locale,
					DeviceId = AccessCodes.DeviceID,
					Email = username,
					UserName = username,
					MembershipNumber = membershipNumber,
					Membership = await GetMembershipInfo(membershipNumber, locale, appVersion)
				};

				try
				{
					var userProfile = await GetUserProfile(user.MembershipNumber, individualId, model, osVersion, appVersion);

					user.Profile = userProfile;
				}
				catch (Exception x)
				{
					user.Profile = new UserProfile();
				}


				if (user.Membership != null)
				{
					return user;
				}
				return null;
			}
			catch (FlurlHttpException exf)
			{
				if (exf.Call.HttpStatus == HttpStatusCode.NotFound)
				{
					throw new SELLATIAMobileException("E0000253");
				}
				else
				{
					throw exf;
				}
			}
			catch (SELLATIAMobileException x)
			{
				throw x;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Selects the login username is subtituing a membership number for login purposes.
		/// </summary>
		/// <returns>The login username.</returns>
		/// <param name="userName">User name.</param>
		public async Task<SelectLoginByUsernameResponse> SelectLoginByUsername(String userName)
		{
			ValidateAccessTokenType(AccessTokenType.DeviceToken);

			try
			{
				var response = await URLS.WEBAPI_selectLoginByUsername.WithOAuthBearerToken(BearerToken).PostJsonAsync(userName).ReceiveJson<SelectLoginByUsernameResponse>();

				if (!string.IsNullOrEmpty(response?.Profiles?.FirstOrDefault()?.MembershipNumber))
				{
					Tokens.MembershipNumber = response.Profiles.FirstOrDefault().MembershipNumber;
				}

				return response;
			}

			catch (FlurlHttpException exf)
			{
				throw exf;
			}
		}

		/// <summary>
		/// Logouts the user.
		/// </summary>
		/// <returns>The user.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="username">Username.</param>
		/// <param name="token">Token.</param>
		public async Task<bool> LogoutUser()
		{
			try
			{
				var request = new LogoutRequest
				{
					membershipId = Tokens.MembershipNumber,
					deviceId = AccessCodes.DeviceID,
					refreshToken = Tokens.RefreshToken
				};

				var response = await URLS.WEBAPI_logout.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<LogoutResponse>();

				if (Tokens.TokenType == AccessTokenType.UserToken)
				{
					LogManager.ShowDebug("SDK LOGOUT: Logging out by User Name so clearing tokens and getting a device token");
					Tokens = null;
					await AuthenticateDevice(true);

					OnTokensChanged?.Invoke(this, new IdentityTokensEventArgs(Tokens));
				}
				else
				{
					LogManager.ShowDebug("SDK LOGOUT: Logging out by Membership so clearing Membership # and INdividual ID");
				}
				return response.Success;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}


		#endregion

		#region "Password Management"

		/// <summary>
		/// Resets the password.  Will Return an error code if they are of an invalid form
		/// </summary>
		/// <returns>The password.</returns>
		/// <param name="userName">User name.</param>
		public async Task<bool> ResetPassword(string userName)
		{
			try
			{
				var request = new SendPasswordResetTokenRequest
				{
					username = userName
				};

				var response = await URLS.WEBAPI_resetPassword.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SendPasswordResetTokenResponse>();

				if (response == null || response.StatusCode != "OK")
				{
					throw new SELLATIAMobileException("E0000254");
				}

				return true;
			}
			catch (SELLATIAMobileException iex)
			{
				throw iex;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Gets the password reset token and sends an email with a token for future validation
		/// </summary>
		/// <returns>The password reset token.</returns>
		/// <param name="userName">User name.</param>
		public async Task<string> GetPasswordResetToken(string userName)
		{
			try
			{
				var request = new SendPasswordResetTokenRequest
				{
					username = userName
				};

				var response = await URLS.WEBAPI_resetPassword.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SendPasswordResetTokenResponse>();

				if (response == null || response.StatusCode != "OK")
				{
					throw new SELLATIAMobileException("E0000254");
				}

				return response.resetToken;
			}
			catch (SELLATIAMobileException iex)
			{
				throw iex;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Sets the password.
		/// </summary>
		/// <returns>The password.</returns>
		/// <param name="userName">User name.</param>
		/// <param name="newPassword">New password.</param>
		public async Task<bool> SetPassword(string resetToken, string password)
		{
			try
			{
				var request = new SetPasswordRequest()
				{
					resetToken = resetToken,
					password = password,
					plain = password
				};

				var response = await URLS.WEBAPI_setPassword.PostJsonAsync(request).ReceiveJson<SetPasswordResponse>();

				if (response.StatusCode != "OK")
				{
					throw new SELLATIAMobileException("E0000611");
				}

				return true;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		#endregion

		#region Registration Methods

		/// <summary>
		/// Registers a user
		/// </summary>
		/// <returns>true|false</returns>
		/// <param name="user">User with all information necessary to register a new account USER.UserName is the Email Address</param>
		public async Task<bool> RegisterUser(User user)
		{
			ValidateAccessTokenType();
			var success = false;
			var errorCode = string.Empty;
			try
			{
				success = await CreateLogin(user.UserName, user.MembershipNumber, user.OrgConfirmationStatus);

				if ((success) && (!string.IsNullOrEmpty(user.Profile.LastName)) && (!(string.IsNullOrEmpty(user.Profile.FirstName))))
				{
					//Get the Membership Number

					var memberNumber = user.MembershipNumber;
					if (string.IsNullOrEmpty(memberNumber))
					{
						memberNumber = await GetMembershipNumber(3, user.Email);
					}
					if (string.IsNullOrEmpty(memberNumber))
					{
						throw new SELLATIAMobileException("E0000253");
					}
					user.MembershipNumber = memberNumber;

					//Get Membership Info
					if (await GetMembershipInfo(memberNumber, user.Locale, user.AppVersion) == null)
					{
						throw new SELLATIAMobileException("E0000253");
					}

					//Lastly, create the User Profile.  We need all valid user account information here, including the Master Password,
					//The Membership Number (from above) and the User's full profile (FIRstname, Lastname, Email Address, etc)
					try
					{
						var newIndividualId = await CreateUserProfile(user);

						if (string.IsNullOrEmpty(newIndividualId))
						{
							throw new SELLATIAMobileException("E0000201");
						}

					}
					catch (SELLATIAMobileException x)
					{
						//:KNOWN ISSUE: Occasionally, since the SOAP and the HTTP tend to go out of alignment with databases servers, this may
						//fail at times, but this is an acceptablle issue.  
						//Just continue if this does not work..(Profile Create).  This will allow us to still register the user
						LogManager.ShowDebug(string.Format("Issue with Create User Profile {0}", x.Message));
					}
				}
			}
			catch (SELLATIAMobileException x)
			{
				//PerformReset.
				if (x.ErrorCode == "E0000250")
				{
					errorCode = x.ErrorCode;
					var isreset = await ResetPassword(user.Email);

					if ((isreset) && (!string.IsNullOrEmpty(errorCode)) && (errorCode == "E0000250"))
					{
						throw new SELLATIAMobileException("E0000250");
					}
				}
				else
				{
					throw x;
				}
			}

			return success;

		}

		/// <summary>
		/// Creates the new login
		/// </summary>
		/// <returns>The login.</returns>
		/// <param name="username">Username.</param>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="orgConfirmationStatus">Org confirmation status.</param>
		public async Task<bool> CreateLogin(string userName, string membershipNumber, bool? orgConfirmationStatus)
		{
			ValidateAccessTokenType();

			try
			{
				var request = new CreateLoginRequest
				{
					deviceId = AccessCodes.DeviceID,
					username = userName.ToLowerInvariant(),
					membershipNumber = membershipNumber,
					orgConfirmationStatus = orgConfirmationStatus
				};

				var response = await URLS.WEBAPI_createLogin.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<CreateLoginResponse>();

				if (response.StatusCode != "OK")
				{
					switch (response.StatusCode)
					{
						case "USERNAME_EXISTS":
							throw new SELLATIAMobileException("E0000250");
						case "MEMBERSHIP_NUMBER_MISSING":
							throw new SELLATIAMobileException("E0000255");
						case "EMAIL_NOT_SUPPORTED":
							throw new SELLATIAMobileException("E0000251");
						case "MEMBERSHIP_NUMBER_INVALID":
							throw new SELLATIAMobileException("E0000253");
						default:
							throw new SELLATIAMobileException(response.StatusCode, SELLATIAMiddlewareStatusCodes.GetErrorCode(response.StatusCode));
					}
				}

				return true;
			}
			catch (FlurlHttpException exf)
			{
				throw exf;
			}
		}

		public async Task<string> UpdateLogin()
		{
			return await UpdateLogin(Tokens.UserName, Tokens.IndividualId, Tokens.OrgConfirmationStatus, Tokens.MembershipNumber);
		}

		/// <summary>
		/// Updates the login.
		/// </summary>
		/// <returns>OK</returns>
		/// <param name="userName">User name.</param>
		/// <param name="orgConfirmationStatus">If set to <c>true</c> org confirmation status.</param>
		/// <param name="membershipNumber">Membership number.</param>
		public async Task<string> UpdateLogin(string userName, string individualID, bool? orgConfirmationStatus, string membershipNumber = null)
		{
			ValidateAccessTokenType();

			try
			{
				var request = new UpdateLoginRequest
				{
					deviceId = AccessCodes.DeviceID,
					username = userName,
					individualId = individualID,
					membershipNumber = membershipNumber,
					orgConfirmationStatus = orgConfirmationStatus
				};


				await URLS.WEBAPI_UpdateLogin.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<UpdateLoginResponse>();


				return "OK";
			}

			catch (FlurlHttpException exf)
			{
				throw exf;
			}

			catch (Exception x)
			{
				throw x;
			}
		}
		#endregion

		#region "Profile API"

		/// <summary>
		/// Gets the user profile.
		/// </summary>
		/// <returns>The user profile.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="membershipId">Membership number.</param>
		/// <param name="individualId">Individual I.D.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="appVersion">App version.</param>
		public async Task<UserProfile> GetUserProfile(string model, string osVersion, string appVersion)
		{
			return await GetUserProfile(Tokens.MembershipNumber, Tokens.IndividualId, model, osVersion, appVersion);
		}


		/// <summary>
		/// Gets the user profile.
		/// </summary>
		/// <returns>The user profile.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="membershipId">Membership number.</param>
		/// <param name="individualId">Individual I.D.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="appVersion">App version.</param>
		public async Task<UserProfile> GetUserProfile(string membershipId, string individualId, string model, string osVersion, string appVersion)
		{
			ValidateAccessTokenType();

			if (string.IsNullOrEmpty(individualId))
			{
				throw new SELLATIAMobileException("Individual ID is Null", "E0000028");
			}

			LogManager.ShowDebug(string.Format("SDK: Getting User Profile For {0}", individualId));
			var request = new GetUserProfileRequest()
			{
				membershipId = membershipId,
				individualId = individualId,
				deviceId = AccessCodes.DeviceID.ToString(),
				model = model,
				osVersion = osVersion,
				appVersion = appVersion
			};

			var response = await URLS.WEBAPI_getUserProfile.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetUserProfileResponse>();

			if ((response != null) && (response.Profile != null))
			{
				SetCredentialDates(response.Profile.PasswordUpdatedDate, response.Profile.SecurityQuestionUpdatedDate);
				response.Profile.ProfileSource = response.ProfileSource;
				return response.Profile;
			}

			throw new SELLATIAMobileException("Profile not Found", "E0000200");
		}

		/// <summary>
		/// Gets the T.T. profile.
		/// </summary>
		/// <returns>The T.T. profile.</returns>
		/// <param name="membershipId">Membership identifier.</param>
		/// <param name="individualId">Individual identifier.</param>
		public async Task<UserProfile> GetTTProfile(string membershipId, string individualId)
		{
			ValidateAccessTokenType();

			if (string.IsNullOrEmpty(individualId))
			{
				throw new SELLATIAMobileException("Individual ID is Null", "E0000028");
			}

			LogManager.ShowDebug(string.Format("SDK: Getting User Profile For {0}", individualId));


			var response = await URLS.WEBAPI_getTTProfile.AppendPathSegment(membershipId.ToString()).AppendPathSegment(individualId).WithOAuthBearerToken(BearerToken).GetJsonAsync<GetUserProfileResponse>();

			if ((response != null) && (response.Profile != null))
			{
				return response.Profile;
			}
			throw new SELLATIAMobileException("Profile not Found", "E0000200");
		}


		public async Task<CredentialDetails> GetUserCredentialsDetails()
		{
			try
			{
				if (string.IsNullOrEmpty(Tokens.IndividualId))
				{
					return null;
				}

				return await GetUserCredentialsDetails(Tokens.IndividualId);


			}
			catch (Exception x)
			{
				throw x;
			}
		}

		/// <summary>
		/// Gets the user credentials details.
		/// </summary>
		/// <returns>The user credentials details.</returns>
		/// <param name="membershipId">Membership identifier.</param>
		/// <param name="individualId">Individual identifier.</param>
		public async Task<CredentialDetails> GetUserCredentialsDetails(string individualId)
		{
			try
			{


				ValidateAccessTokenType(AccessTokenType.UserToken);
				LogManager.ShowDebug("GET_USER_CREDENTIALS_DETAILS: Individual ID {0}", individualId);

				if (string.IsNullOrEmpty(individualId))
				{
					throw new SELLATIAMobileException("Individual ID is Null", "E0000028");
				}

				var request = new GetUserProfileRequest()
				{
					credentialsOnly = true,
					individualId = individualId,
					membershipId = Tokens.MembershipNumber,
					deviceId = AccessCodes.DeviceID.ToString()
				};

				var response = await URLS.WEBAPI_getUserProfile.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<GetUserCredentialDetailsResponse>();

				if ((response != null) && (response.Profile != null))
				{
					SetCredentialDates(response.Profile.PasswordUpdatedDate, response.Profile.SecurityQuestionUpdatedDate);
					return response.Profile;
				}
				throw new SELLATIAMobileException("E0000200");
			}
			catch (FlurlHttpTimeoutException tex)
			{
				LogManager.ShowDebug("GET_USER_CREDENTIALS_DETAILS: FLURL Timeout Exception (0)", tex.Message);
				throw tex;
			}
			catch (FlurlHttpException exf)
			{
				if (exf.Call.Response.StatusCode == HttpStatusCode.InternalServerError)
				{
					throw new SELLATIAMobileException("Profile not Found", "E0000200"); //Single Token, but no profile on server
				}
				
				throw exf;
			}
			catch (Exception x)
			{
				throw x;
			}
		}



		public async Task<string> CreateUserProfileForLoggedInUser(User user)
		{
			var individualId = await CreateUserProfile(user);

			SetIndividualId(individualId);

			return individualId;

		}

		/// <summary>
		/// Creates a User Profile for a registering user
		/// :IMPORTANT: Uses the DEVICE_CREATE_TOKEN_DESIGNATION NOT the USER_AUTHTOKEN
		/// </summary>
		/// <returns>The user profile.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="membershipId">Membership identifier.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="appVersion">App version.</param>
		/// <param name="eProfile">Profile.</param>
		public async Task<string> CreateUserProfile(User user)
		{
			ValidateAccessTokenType();

			string userName = null;
			if (!string.IsNullOrEmpty(user.Email))
			{
				userName = user.Email.ToLower();
			}

			var request = new CreateUserProfileRequest()
			{
				membershipId = user.MembershipNumber,
				deviceId = user.DeviceId.ToString(),
				model = user.Model,
				osVersion = user.OsVersion,
				appVersion = user.AppVersion,
				firstName = user.Profile.FirstName,
				lastName = user.Profile.LastName,
				mobileNumberCountryCode = !string.IsNullOrEmpty(user.Profile.MobileNumberCountryCode) ? user.Profile.MobileNumberCountryCode : "",
				mobileNumber = !string.IsNullOrEmpty(user.Profile.MobileNumber) ? user.Profile.MobileNumber : "",
				emailAddress = user.Profile.EmailAddress,
				countryOfResidence = user.Profile.CountryOfResidence,
				optInToLocationTracking = user.Membership.LocationTracking,
				username = userName
			};


			var response = await URLS.WEBAPI_createUserProfile.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<CreateUserProfileResponse>();

			if (response == null)
			{
				throw new SELLATIAMobileException("E0000201");
			}

			LogManager.ShowDebug(string.Format("Create User Profile Response {0}", response.IndividualID));

			if (!string.IsNullOrEmpty(response.IndividualID))
			{
				return response.IndividualID;
			}

			throw new SELLATIAMobileException("E0000201");
		}

		/// <summary>
		/// Updates the user profile.
		/// :IMPORTANT: Uses the DEVICE_CREATE_TOKEN_DESIGNATION NOT the USER_AUTHTOKEN
		/// </summary>
		/// <returns>The user profile.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="membershipId">Membership identifier.</param>
		/// <param name="individualId">Individual identifier.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="appVersion">App version.</param>
		/// <param name="eProfile">Profile.</param>
		public async Task<bool> UpdateUserProfile(User user)
		{
			ValidateAccessTokenType();

			var request = new UpdateUserProfileRequest()
			{
				individualId = Tokens.IndividualId,
				membershipId = user.MembershipNumber,
				deviceId = user.DeviceId.ToString(),
				model = user.Model,
				osVersion = user.OsVersion,
				appVersion = user.AppVersion,
				firstName = user.Profile.FirstName,
				lastName = user.Profile.LastName,
				mobileNumberCountryCode = user.Profile.MobileNumberCountryCode,
				mobileNumber = user.Profile.MobileNumber,
				emailAddress = user.Profile.EmailAddress,
				countryOfResidence = user.Profile.CountryOfResidence,
				optInToLocationTracking = user.Membership.LocationTracking
			};

			var response = await URLS.WEBAPI_updateUserProfile.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<UpdateUserProfileResponse>();

			if (response == null)
			{
				throw new SELLATIAMobileException("E0000202");
			}

			return response.success;
		}
		/// <summary>
		/// This method used to add the automation logic for to update ProfileChangeLogAudit Table.
		/// </summary>
		/// <returns></returns>
		/// <param name="deviceId">DeviceID.</param>
		/// <param name="profileChangeLogCriteria">Profile change log cretia obbject</param>
		public async Task<bool> InsertProfileChangeAuditLog(ProfileChangeLog profileChangeLog)
		{
			try
			{
				ValidateAccessTokenType();
				var request = new ProfileChangesLogRequest
				{
					deviceId = profileChangeLog.DeviceId.ToString(),
					individualID = Tokens.IndividualId,
					updateTypeId = profileChangeLog.UpdateTypeId,
					email = profileChangeLog.Email,
					initialValue = profileChangeLog.InitialValue,
					updatedValue = profileChangeLog.UpdatedValue,
					fromMembershipNumber = profileChangeLog.FromMembershipNumber,
					toMembershipNumber = profileChangeLog.ToMembershipNumber
				};


				var response = await URLS.WEBAPI_insertProfileChangeAuditLog.WithOAuthBearerToken(BearerToken).PostJsonAsync(request);
				if (response != null)
				{
					if ((int)response.StatusCode == 200)
					{
						return true;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		#endregion

		#region "Checkin API"


		/// <summary>
		/// Checks in the user.
		/// </summary>
		/// <returns>The in user.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="individualId">Individual identifier.</param>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="latitude">Latitude.</param>
		/// <param name="longitude">Longitude.</param>
		public async Task<bool> UserCheckIn(int deviceId, string latitude, string longitude)
		{
			return await UserCheckIn(Tokens.MembershipNumber, Tokens.IndividualId, deviceId, latitude, longitude);
		}

		/// <summary>
		/// Checks in the user.
		/// </summary>
		/// <returns>The in user.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="individualId">Individual identifier.</param>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="latitude">Latitude.</param>
		/// <param name="longitude">Longitude.</param>
		/// <param name="country">NO LONGER USED Country.</param>
		public async Task<bool> UserCheckIn(string membershipNumber, string individualId, int deviceId, string latitude, string longitude, string country = "")
		{
			return await UserCheckIn(membershipNumber, individualId, deviceId, latitude, longitude, 0, country);
		}

		/// <summary>
		/// Checks in the user
		/// </summary>
		/// <returns>The in user.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="individualId">Individual identifier.</param>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="latitude">Latitude.</param>
		/// <param name="longitude">Longitude.</param>
		/// <param name="severityId">Severity identifier.</param>
		/// <param name="country">NO LONGER USED Country.  Use countyID</param>
		/// <param name="alertId">Alert identifier.</param>
		public async Task<bool> UserCheckIn(string membershipNumber, string individualId, int deviceId, string latitude, string longitude, int severityId, string country, int alertId = 0)
		{
			ValidateAccessTokenType();

			var request = new SetCheckInRequest
			{
				membershipNumber = membershipNumber,
				deviceId = deviceId.ToString(),
				latitude = latitude,
				longitude = longitude,
				profileId = individualId,
				severityId = severityId,
				checkInCountry = country,
				alertID = alertId
			};

			var response = await URLS.WEBAPI_setCheckIn.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SetCheckInResponse>();

			if (response == null)
			{
				throw new SELLATIAMobileException("E0000200");
			}
			return response.Success;
		}

		/// <summary>
		/// Checks in the user for Location Finder.  When a user is checked in through location finder, this needs to be called.  This is 
		/// due to the differences in the inp_CHECKIN SP  currently and the insert_mobile_checkin SP.
		/// </summary>
		/// <returns>The finder check in.</returns>
		/// <param name="membershipNumber">Membership number.</param>
		/// <param name="individualId">Individual identifier.</param>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="latitude">Latitude.</param>
		/// <param name="longitude">Longitude.</param>
		/// <param name="severityId">Severity identifier.</param>
		/// <param name="country">NO LONGER USED Country.  Use countryID</param>
		/// <param name="alertId">Alert identifier.</param>
		public async Task<bool> LocationFinderCheckIn(string membershipNumber, string individualId, int deviceId, string latitude, string longitude, int severityId, string country, int alertId = 0)
		{
			var request = new SetCheckInRequest
			{
				membershipNumber = membershipNumber,
				deviceId = deviceId.ToString(),
				latitude = latitude,
				longitude = longitude,
				profileId = individualId,
				severityId = severityId,
				checkInCountry = country,
				alertID = alertId
			};
			var response = await URLS.WEBAPI_setCheckIn.PostJsonAsync(request).ReceiveJson<SetCheckInResponse>();

			return response.Success;
		}

		#endregion

		#region "Misc API"

		/// <summary>
		/// Registrar the device.  Sort of like opening the IDE and setting preferences
		/// THIS IS A Convenience method to allow us to do Authentication and Token Offloads, so please pass
		/// all configuration data here
		/// </summary>
		/// <returns>The device I.d.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="platform">Platform.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="screenWidth">Screen width.</param>
		/// <param name="screenHeight">Screen height.</param>
		/// <param name="appId">App identifier.</param>
		/// <param name="appVersion">App version.</param>
		public async Task<int> SetDeviceInfo(int deviceId, string platform, string model, string osVersion, int screenWidth,
			int screenHeight, int appId, string pushToken, string appVersion, string codeVerifier, string CurrentCountry = null,
			string osLocationServices = null, bool? osPushEnabled = null, string interfaceLanguage = null,
			string contentLanguage = null, int NumberOfSavedCountries = 0, bool? Wifi = null, bool? Cellular = null)

		{
			try
			{
				LogManager.ShowDebug("SDK-SETDEVICEINFO: DeviceId = {0} ", deviceId);
				LogManager.ShowDebug("SDK-SETDEVICEINFO: Validate and refresh UserToken if there is one");

				//Double Check Validity if UserToken
				if ((Tokens != null) && (Tokens.TokenType == AccessTokenType.UserToken) && (Tokens.AccessTokenIsExpired))
				{
					LogManager.ShowDebug("SDK-SETDEVICEINFO: Have User Token. Refreshing");
					await HandleUserTokenRefresh();
				}
				else
				{
					LogManager.ShowDebug("SDK-SETDEVICEINFO: No User Token");
				}


				if (AccessCodes == null)
				{
					AccessCodes = new IdentityAccessCodes
					{
						CodeVerifier = codeVerifier,
						CodeChallenge = GenerateCodeChallenge(codeVerifier),
						DeviceID = deviceId
					};
				}

				var request = new SetDeviceInfoRequest
				{
					platform = platform,
					model = model,
					osVersion = osVersion,
					screenWidth = screenWidth,
					screenHeight = screenHeight,
					appId = appId,
					token = pushToken,
					appVersion = appVersion,
					codeChallenge = AccessCodes.CodeChallenge,
					oSLocationServices = osLocationServices,
					oSPushEnabled = osPushEnabled,
					interfaceLanguage = interfaceLanguage,
					contentLanguage = contentLanguage,
					loggedInUser = Tokens?.UserName,
					lastLogin = Tokens?.LastLogin,
					individualId = Tokens?.IndividualId,
					numberofSavedCountries = NumberOfSavedCountries,
					currentCountry = CurrentCountry,
					wifi = Wifi,
					cellular = Cellular,
					membershipNumber = Tokens?.MembershipNumber
				};


				if (deviceId > 0)
				{
					request.deviceId = deviceId;
					LogManager.ShowDebug("SDK-SETDEVICEINFO: Updating Device ID {0}", request.deviceId);
				}

				var cmd = URLS.WEBAPI_setDeviceInfo;

				LogManager.ShowDebug("SDK-SETDEVICEINFO: REQUEST {0}", JsonConvert.SerializeObject(request));
				//Send the devic einfo  or UPDATE the Devicd INFO
				var response = await cmd.PostJsonAsync(request).ReceiveJson<SetDeviceInfoResponse>();

				if (response.DeviceID > 0)
				{
					deviceId = response.DeviceID;

					ForceAppUpgrade = response.ForceUpgrade;


					var localCodes = AccessCodes;
					localCodes.DeviceID = response.DeviceID;
					localCodes.AccessCode = response.AccessCode;
					AccessCodes = localCodes;

					LogManager.ShowDebug("SDK-SETDEVICEINFO: New Access Code received");

					//Now Authenticate the Device, so we have a valid Access Token..
					if ((Tokens == null) || (Tokens.TokenType == AccessTokenType.DeviceToken))
					{
						await AuthenticateDevice();
					}

				}
				else
				{
					LogManager.ShowDebug("SDK-SETDEVICEINFO: Problem registering device " + response.DeviceID.ToString());
				}

				return deviceId;
			}
			catch (FlurlHttpException fe)
			{
				LogManager.LogException(fe, "Flurl Exception when Setting the Device ID");
				return deviceId;
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "Exception when Setting the Device ID");

				return deviceId;
			}
		}

		/// <summary>
		/// Gets the Membership number from device.  Special cases, such as member with no email
		/// </summary>
		/// <returns>The membership number from device I.d.</returns>
		/// <param name="deviceId">Device identifier.</param>
		/// <param name="platform">Platform.</param>
		/// <param name="model">Model.</param>
		/// <param name="osVersion">Os version.</param>
		/// <param name="screenWidth">Screen width.</param>
		/// <param name="screenHeight">Screen height.</param>
		/// <param name="appId">App identifier.</param>
		/// <param name="appVersion">App version.</param>
		public async Task<string> GetMembershipNumberFromDeviceID(int deviceId, string platform, string model, string osVersion, int screenWidth,
			int screenHeight, int appId, string pushToken, string appVersion)
		{
			ValidateAccessTokenType();


			try
			{
				var request = new SetDeviceInfoRequest
				{
					platform = platform,
					model = model,
					osVersion = osVersion,
					screenWidth = screenWidth,
					screenHeight = screenHeight,
					appId = appId,
					token = pushToken,
					appVersion = appVersion
				};

				if (deviceId > 0)
				{
					request.deviceId = deviceId;
				}

				var response = await URLS.WEBAPI_setDeviceInfo.WithOAuthBearerToken(BearerToken).PostJsonAsync(request).ReceiveJson<SetDeviceInfoResponse>();

				if (response.DeviceID > 0)
				{
					return response.MembershipNumber;
				}
				else
				{
					throw new SELLATIAMobileException("Problem registering device", "E0000500");
				}
			}
			catch (Exception x)
			{
				throw x;
			}
		}


		#endregion

		#endregion

	}
}
