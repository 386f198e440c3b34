using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SELLATIA.MobileSDK
{
	public class SELLATIAClient
	{
		/// <summary>
		/// Used to access and control the Data Services DataService
		/// </summary>
		private DataService _dataService = null;

		/// <summary>
		/// Soft implementation which informs the SDK to automatically utilize memory for securing sensitive security data due to lack of key chain support
		/// </summary>
		private bool _useVirtualSecureStorage = false;

		/// <summary>
		/// Webservice base URL.
		/// </summary>
		internal static String webAPIServer;

		/// <summary>
		/// Documents API server URL
		/// </summary>
		internal static String checkInAPIServer;

		/// <summary>
		/// Country Guide API base URL
		/// </summary>
		internal static String countryGuideBaseURL;

		/// <summary>
		/// Whether this client is a server
		/// </summary>
		internal static bool clientIsServer = false;

		/// <summary>
		/// This constructor of the SDK will initialize using the following.
		/// </summary>
		/// <param name="baseURL">Provide the WebAPI Base URL</param>
		/// <param name="checkInAPIURL">Provide the Documents API base url</param>
		/// <param name="countryGuideBaseURL">Provide the Country Guide API base URL</param>
		/// <param name="useVirtualSecureStorage">If you are passing in your own Session Access token then just send in true here. Otherwise if you would like the SDK to hold onto and secure various tokens in memory enable this as false</param>
		/// <param name="passKey">Provide your own 32 character password which is used for securing data on the device</param>
		public SELLATIAClient(string baseURL, string checkInAPIURL, string countryGuideBaseURL, bool useVirtualSecureStorage, string passKey = "")
		{
			// These are static fields, so building a second client replaces the URLs seen by every
			// existing instance.
			webAPIServer = baseURL;
			SELLATIAClient.countryGuideBaseURL = countryGuideBaseURL;
			checkInAPIServer = checkInAPIURL;

			// The storage mode must be stored before Session is first used.
			// Session.SetSecurePassKey on the next line is that first use, and it fixes the mode
			// for the life of this instance.
			this._useVirtualSecureStorage = useVirtualSecureStorage;
			Session.SetSecurePassKey(passKey);

			// Runs on every construction, so credentials left in the keychain are moved over
			// before the caller can read any session property.
			MoveKeychainToSecureStorage();
		}

		/// <summary>
		/// This constructor of the SDK will initialize using the following.
		/// </summary>
		/// <param name="baseURL">Provide the WebAPI Base URL</param>
		/// <param name="checkInAPIURL">Provide the Documents API base url</param>
		/// <param name="countryGuideBaseURL">Provide the Country Guide API base URL</param>
		/// <param name ="serverAccessToken">If you are passing in your own Session Access token then provide it here.</param>
		/// <param name="useVirtualSecureStorage">If you are passing in your own Session Access token then just send in true here. Otherwise if you would like the SDK to hold onto and secure various tokens in memory enable this as false</param>
		/// <param name="passKey">Provide your own 32 character password which is used for securing data on the device</param>
		public SELLATIAClient(string baseURL, string checkInAPIURL, string countryGuideBaseURL, string serverAccessToken, bool useVirtualSecureStorage, string passKey = "") : 
			this(baseURL, checkInAPIURL, countryGuideBaseURL, useVirtualSecureStorage, passKey)
		{
			// Runs after the chained constructor has finished, so this token is set after any
			// keychain tokens have been moved.
			Session.SetServerToken(serverAccessToken);
		}

		/// <summary>
		/// This constructor of the SDK will initialize using the following.
		/// </summary>
		/// <param name="baseURL">Provide the WebAPI Base URL</param>
		/// <param name="checkInAPIURL">Provide the Documents API base url</param>
		/// <param name="countryGuideBaseURL">Provide the Country Guide API base URL</param>
		/// <param name="passKey">Provide your own 32 character password which is used for securing data on the device</param>
		public SELLATIAClient(string baseURL, string checkInAPIURL, string countryGuideBaseURL, string passKey = "") : this(baseURL, checkInAPIURL, countryGuideBaseURL, false, passKey)
		{

		}

		/// <summary>
		/// This constructor of the SDK will initialize using the following.
		/// </summary>
		/// <param name="baseURL">Provide the WebAPI Base URL</param>
		/// <param name="checkInAPIURL">Provide the Documents API base url</param>
		/// <param name="countryGuideBaseURL">Provide the Country Guide API base URL</param>
		/// <param name ="serverAccessToken">If you are passing in your own Session Access token then provide it here.</param>
		/// <param name="useVirtualSecureStorage">If you are passing in your own Session Access token then just send in true here. Otherwise if you would like the SDK to hold onto and secure various tokens in memory enable this as false</param>
		public SELLATIAClient(string baseURL, string checkInAPIURL, string countryGuideBaseURL, string serverAccessToken, bool useVirtualSecureStorage = false) : this(baseURL, checkInAPIURL, countryGuideBaseURL, useVirtualSecureStorage, "")
		{
			// This overload always passes an empty passKey to the main constructor.
			Session.SetServerToken(serverAccessToken);
		}

		/// <summary>
		/// Yes or No based on if the user has logged into the system
		/// </summary>
		public Boolean Authenticated
		{
			// Signed-in status depends only on tokens being present. It does not check whether
			// they have expired.
			get { return Session.Tokens != null; }
		}

		/// <summary>
		/// Current Session Access Token for the user.
		/// </summary>
		public string AccessToken
		{
			get { return Session.BearerToken; }
		}

		/// <summary>
		///  Access token type we are currently authenticated using
		/// </summary>
		public AccessTokenType AccessTokenType
		{
			get
			{
				if (Session.Tokens == null)
				{
					return SELLATIA.MobileSDK.AccessTokenType.None;
				}
				else
				{
					return Session.Tokens.TokenType;
				}
			}
		}

		/// <summary>
		/// Yes or No to indicate if the app version currently does not meet system requirements.
		/// Developers should throw out notice of upgrading and provide user with upgrade link to share device to upgrade.
		/// </summary>
		public Boolean ForceAppUpgrade
		{
			get { return Session.ForceAppUpgrade; }
		}

		/// <summary>
		/// This is the ID number of the current device we are signed into. This value does not need to be very secure.
		/// </summary>
		public int DeviceId
		{
			get
			{
				if (Session.AccessCodes != null)
				{
					return Session.AccessCodes.DeviceID;
				}
				else
				{
					// Zero means no access codes are loaded. It is also what a caller sees before
					// the first sign-in.
					return 0;
				}
			}
		}

		/// <summary>
		/// Current individual ID that is logged into the app. We use internal ID's to 
		/// resolve most queries quickly when we can and this ID may provide assistence
		/// in various libraries that we have.
		/// </summary>
		public string IndividualId
		{
			get
			{
				if (Session.Tokens != null)
				{
					return Session.Tokens.IndividualId;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// The Membership Number of the travelers account that is being accessed. 
		/// </summary>
		public string MembershipNumber
		{
			get
			{
				if (Session.Tokens != null)
				{
					return Session.Tokens.MembershipNumber;
				}
				else
				{
					return string.Empty;
				}
			}
		}



		/// <summary>
		/// The date the user last changed their account password. 
		/// </summary>
		public DateTime? PasswordUpdatedDate
		{
			get
			{
				if (Session.Tokens != null)
				{
					return Session.Tokens.PasswordUpdatedDate;
				}
				else
				{
					// Without tokens this returns DateTime.MinValue rather than null, so callers
					// can get a non-null value even when no one is signed in. A null result only
					// comes from the tokens themselves.
					return DateTime.MinValue;
				}
			}
		}

		/// <summary>
		/// The date the user last changed their account security question(s). 
		/// </summary>
		public DateTime? SecurityQuestionUpdatedDate
		{
			get
			{
				if (Session.Tokens != null)
				{
					return Session.Tokens.SecurityQuestionUpdatedDate;
				}
				else
				{
					// Same as PasswordUpdatedDate: DateTime.MinValue when signed out, null only
					// when the tokens carry no date.
					return DateTime.MinValue;
				}
			}
		}



		/// <summary>
		/// Core Data Services Control for SELLATIA Mobile SDK. This class holds all interaction with the API
		/// </summary>
		/// <exception cref="SELLATIAMobileException">Could be returned in the event if an error.</exception>
		public DataService Session
		{
			get
			{
				try
				{
					if (_dataService == null)
					{
						// Created lazily and only once per client, so the storage mode passed to
						// the constructor is fixed at first access and later changes to it have no
						// effect.
						_dataService = new DataService(this._useVirtualSecureStorage);
						LogManager.ShowDebug("Connected...");
					}

					return _dataService;
				}
				catch (Exception)
				{
					// Any failure during construction is rethrown under one code, so the original
					// exception type and message are not passed to the caller.
					throw new SELLATIAMobileException("Error instantiating SDK", "E0000000");
				}
			}
		}

		/// <summary>
		/// Provides a list of supported SDK's 
		/// </summary>
		/// <returns>Returns a list of supported SDK environments</returns>
		public IEnumerable<string> GetSupportedVersions()
		{
			List<string> options = new List<string>();
			options.Add("Any");
			return options;
		}

		/// <summary>
		/// This method will move the contents of the Keychain to the new SDK security storage mechanism which uses in memory security if device does not support keychain or if preferred
		/// Always run this method if you change the mechanism for securing new SDK data
		/// </summary>
		public bool MoveKeychainToSecureStorage()
		{
			try
			{
				// Only the "tokens" and "codes" entries are read from the keychain store; any
				// other entry stays where it is.
				SELLATIASecureStorageKeychain securedStorage = new SELLATIASecureStorageKeychain();

				// Check for existing Keychain Tokens
				if (securedStorage.SecureDataExists("tokens"))
				{
					LogManager.ShowDebug("Removing Keychain: Token Found");
					// Each stored entry is a JSON string. A null result from deserializing clears
					// Session.Tokens rather than leaving the value it already held.
					IdentityTokens _temptoken = JsonConvert.DeserializeObject<IdentityTokens>(securedStorage.GetSecureData("tokens", null));
					// Reading Session here creates the DataService with the storage mode stored by
					// the constructor, so the move only targets the intended store if
					// _useVirtualSecureStorage is set before this call.
					this.Session.Tokens = _temptoken;

					// The keychain entry is removed only after its value has been copied into the
					// session. If removal fails, the entry stays and is copied again on the next
					// run.
					if (securedStorage.RemoveSecureData("tokens"))
					{
						LogManager.ShowDebug("Removing Keychain: Token Cleared");
					}
					else
					{
						LogManager.ShowDebug("Removing Keychain: Could not clear Token");
					}
				}
				else
				{
					LogManager.ShowDebug ("Removing Keychain: No Keychain Token Found");
				}

				// Check for existing Keychain access codes
				if (securedStorage.SecureDataExists("codes"))
				{
					LogManager.ShowDebug("Removing Keychain: Access Codes Found");
					this.Session.AccessCodes = JsonConvert.DeserializeObject<IdentityAccessCodes>(securedStorage.GetSecureData("codes", null));

					if (securedStorage.RemoveSecureData("codes"))
					{
						LogManager.ShowDebug("Removing Keychain: Access Codes Cleared");
					}
					else
					{
						LogManager.ShowDebug("Removing Keychain: Could not clear Access Codes");
					}
				}
				else
				{
					LogManager.ShowDebug("Removing Keychain: No Keychain Access Codes Found");
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and swallowed, so a broken keychain never stops the client
				// from being built. Whatever was copied before the failure stays in the session.
				LogManager.LogException(ex, "", null);
			}

			// Always returns true, even after an exception, so the return value says nothing about
			// whether the move succeeded.
			return true;
		}

	}
}
