// Replacement server (stands in for the maker's web API and check-in API): one public method per
// endpoint, named as URLS.WEBAPI_<Name> after "WEBAPI_", on the SDK's own model classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;

namespace AssistanceServer
{
	/// <summary>A reply other than 200 OK, thrown by a handler.</summary>
	public class Reply : Exception
	{
		public int Status;
		public object Body;

		public Reply(int status, string code, string summary) : base(summary)
		{
			Status = status;
			// Read by the web API SDK (ErrorResponse, StatusCode) and by the chat SDK (errorCode, message).
			Body = new { ErrorResponse = new ErrorResponse { ErrorCode = code, ErrorSummary = summary }, StatusCode = code, errorCode = code, message = summary };
		}
	}

	/// <summary>One request: its body text, query, path values and the bearer token it carried.</summary>
	public class Call
	{
		public string Raw;
		public Func<string, string> Query;
		public string[] Path = new string[0];
		public string Bearer;
		public string BaseUrl;
		public Microsoft.AspNetCore.Http.IHeaderDictionary Headers;
		public Microsoft.AspNetCore.Http.IFormCollection Form;
		public Store Store;

		public T Body<T>() => JsonConvert.DeserializeObject<T>(string.IsNullOrWhiteSpace(Raw) ? "{}" : Raw) ?? throw new Reply(400, "E0000003", "Request body missing");

		/// <summary>The token record behind the bearer token; 401 when it is missing, unknown or expired.</summary>
		public TokenRecord Token()
		{
			return Store.Valid(Store.AccessTokens, Bearer) ?? throw new Reply(401, "E0000611", "Access token missing, unknown or expired");
		}

		/// <summary>A user token and its login; 403 for a device token.</summary>
		public Account User()
		{
			var token = Token();
			if (token.Type != AccessTokenType.UserToken)
				throw new Reply(403, "E0000006", "A signed-in user is required");
			return Store.User(token.UserName) ?? throw new Reply(401, "E0000611", "The user no longer exists");
		}
	}

	public class WebApi
	{
		readonly Store store;
		ServerData D => store.Data;

		public WebApi(Store store)
		{
			this.store = store;
		}

		#region Devices and tokens

		public object setDeviceInfo(Call c)
		{
			var r = c.Body<SetDeviceInfoRequest>();
			var device = r.deviceId > 0 ? store.Device(r.deviceId) : null;
			if (string.IsNullOrEmpty(r.codeChallenge))
			{
				// Without a code challenge only a device holding a token may ask (the membership-number lookup).
				device = store.Device(c.Token().DeviceId) ?? throw new Reply(404, "E0000500", "Device not registered");
			}
			else
			{
				// A known device keeps its number only while it proves the same code challenge.
				if (device == null || device.CodeChallenge != r.codeChallenge)
				{
					device = new DeviceRecord { DeviceId = D.Devices.Count == 0 ? 1001 : D.Devices.Max(d => d.DeviceId) + 1 };
					D.Devices.Add(device);
				}
				device.CodeChallenge = r.codeChallenge;
				device.AccessCode = Store.NewToken(16);
			}
			device.Info = JObject.FromObject(r);
			device.MembershipNumber = r.membershipNumber ?? device.MembershipNumber;
			device.LoggedInUser = r.loggedInUser;
			return new SetDeviceInfoResponse
			{
				DeviceID = device.DeviceId,
				AccessCode = device.AccessCode,
				MembershipNumber = device.MembershipNumber,
				ForceUpgrade = VersionBelow(r.appVersion, store.S.MinimumAppVersion)
			};
		}

		static bool VersionBelow(string version, string minimum) =>
			Version.TryParse(version, out var v) && Version.TryParse(minimum, out var m) && v < m;

		public object getDeviceToken(Call c)
		{
			var r = c.Body<GetDeviceTokenRequest>();
			var device = D.Devices.FirstOrDefault(d => d.AccessCode != null && d.AccessCode == r.accessCode);
			if (device == null || r.codeVerifier == null || Challenge(r.codeVerifier) != device.CodeChallenge)
				throw new Reply(401, "E0000004", "Access code or code verifier not accepted");
			return new GetDeviceTokenResponse { Tokens = store.Issue(AccessTokenType.DeviceToken, device.DeviceId, null) };
		}

		/// <summary>The code challenge of a verifier, computed as the SDK does (DataService.GenerateCodeChallenge).</summary>
		public static string Challenge(string verifier) => SELLATIA.MobileSDK.Security.Encryption.GenerateSHA256String(verifier).ToLower();

		Account CheckPassword(string userName, string hash, string plain)
		{
			var user = store.User(userName);
			if (user == null || string.IsNullOrEmpty(user.PasswordHash)
				|| !(user.PasswordHash == hash || (plain != null && user.PasswordHash == Store.HashPassword(user.UserName, plain))))
			{
				return null;
			}
			return user;
		}

		public object login(Call c)
		{
			var r = c.Body<LoginRequest>();
			var user = CheckPassword(r.username, r.password, r.plain) ?? throw new Reply(400, "invalid_grant", "Username or password not accepted");
			var membership = store.MembershipResponse(store.Membership(user.MembershipNumber));
			var response = new LoginResponse
			{
				GetMembershipInfoResponse = membership,
				MembershipNumber = user.MembershipNumber,
				IndividualID = user.IndividualId,
				OrgConfirmationStatus = user.OrgConfirmationStatus
			};
			if (membership.StatusCode == "OK")
			{
				user.LastLogin = DateTime.UtcNow;
				response.Tokens = store.Issue(AccessTokenType.UserToken, r.deviceId, user);
				var device = store.Device(r.deviceId);
				if (device != null)
				{
					device.LoggedInUser = user.UserName;
					device.MembershipNumber = user.MembershipNumber;
				}
			}
			return response;
		}

		public object getUserAccessToken(Call c)
		{
			var r = c.Body<LoginRequest>();
			var user = CheckPassword(r.username, r.password, r.plain);
			if (user == null)
			{
				return new RefreshTokenResponse { IsSuccess = false, ErrorResponse = new ErrorResponse { ErrorCode = "invalid_grant", ErrorSummary = "Username or password not accepted" } };
			}
			return new RefreshTokenResponse { IsSuccess = true, ReturnValue = store.Issue(AccessTokenType.UserToken, r.deviceId, user) };
		}

		public object refreshToken(Call c)
		{
			var token = c.Body<RefreshTokenRequest>().refreshToken;
			var record = Store.Valid(store.RefreshTokens, token);
			var user = record == null ? null : store.User(record.UserName);
			if (user == null)
			{
				return new RefreshTokenResponse { IsSuccess = false, ErrorResponse = new ErrorResponse { ErrorCode = "invalid_grant", ErrorSummary = "Refresh token unknown or expired" } };
			}
			store.RefreshTokens.Remove(token);
			return new RefreshTokenResponse { IsSuccess = true, ReturnValue = store.Issue(AccessTokenType.UserToken, record.DeviceId, user) };
		}

		public object logout(Call c)
		{
			var r = c.Body<LogoutRequest>();
			var token = c.Token();
			if (token.UserName != null)
				store.AccessTokens.Remove(c.Bearer);
			if (r.refreshToken != null)
				store.RefreshTokens.Remove(r.refreshToken);
			var device = store.Device(token.DeviceId);
			device?.LoggedInUser = null;
			return new LogoutResponse { Success = true };
		}

		#endregion

		#region Memberships and logins

		public object membershipInformation(Call c)
		{
			var r = c.Body<GetMembershipInfoRequest>();
			c.Token();
			var org = store.Membership(r.membershipNumber);
			if (org == null || !org.Active)
				return store.MembershipResponse(null);
			var device = store.Device(r.deviceId);
			device?.MembershipNumber = org.MembershipNumber;
			return store.MembershipResponse(org);
		}

		public object membershipInfoByEmail(Call c)
		{
			var r = c.Body<GetMembershipInfoRequest>();
			c.Token();
			var codes = new List<string>();
			GetMembershipInfoResponse info = null;
			if (store.User(r.emailAddress) != null)
				codes.Add("USERNAME_EXISTS");
			if (!Store.IsEmail(r.emailAddress))
				codes.Add("EMAIL_NOT_SUPPORTED");
			else
			{
				var orgs = store.MembershipsForEmail(r.emailAddress);
				if (orgs.Count == 1)
				{
					info = store.MembershipResponse(orgs[0]);
					codes.Add(info.StatusCode);
				}
				else
				{
					// No membership, or more than one, owns the domain: the user must give the number.
					codes.Add("MEMBERSHIP_NUMBER_MISSING");
				}
			}
			return new GetMembershipByEmailResponse { StatusCodes = codes.ToArray(), GetMembershipInfoResponse = info };
		}

		public object getMembershipNumber(Call c)
		{
			var r = c.Body<GetMembershipNumberRequest>();
			c.Token();
			var number = store.User(r.emailAddress)?.MembershipNumber;
			if (number == null && Store.IsEmail(r.emailAddress))
			{
				var orgs = store.MembershipsForEmail(r.emailAddress);
				number = orgs.Count == 1 ? orgs[0].MembershipNumber : null;
			}
			return new GetMembershipNumberResponse { membershipNumber = number };
		}

		public object createLogin(Call c)
		{
			var r = c.Body<CreateLoginRequest>();
			c.Token();
			var status = "OK";
			Organisation org = null;
			if (store.User(r.username) != null)
				status = "USERNAME_EXISTS";
			else if (!Store.IsEmail(r.username))
				status = "EMAIL_NOT_SUPPORTED";
			else if (string.IsNullOrWhiteSpace(r.membershipNumber))
			{
				var orgs = store.MembershipsForEmail(r.username);
				org = orgs.Count == 1 ? orgs[0] : null;
				status = org == null ? "MEMBERSHIP_NUMBER_MISSING" : "OK";
			}
			else
			{
				org = store.Membership(r.membershipNumber);
				status = org == null || !org.Active ? "MEMBERSHIP_NUMBER_INVALID"
					: org.EmailDomains.Count > 0 && !store.MembershipsForEmail(r.username).Contains(org) ? "EMAIL_NOT_SUPPORTED" : "OK";
			}
			if (status == "OK")
			{
				var user = new Account { UserName = r.username.Trim().ToLowerInvariant(), MembershipNumber = org.MembershipNumber, OrgConfirmationStatus = r.orgConfirmationStatus };
				D.Users.Add(user);
				SendResetToken(user, "Welcome. Set your password");
			}
			return new CreateLoginResponse { StatusCode = status };
		}

		public object UpdateLogin(Call c)
		{
			var r = c.Body<UpdateLoginRequest>();
			c.Token();
			var user = store.User(r.username);
			if (user == null)
				throw new Reply(404, "E0000201", "Login not found");
			if (!string.IsNullOrEmpty(r.membershipNumber))
				user.MembershipNumber = (store.Membership(r.membershipNumber) ?? throw new Reply(404, "E0000253", "Membership not found")).MembershipNumber;
			user.IndividualId = string.IsNullOrEmpty(r.individualId) ? user.IndividualId : r.individualId;
			user.OrgConfirmationStatus = r.orgConfirmationStatus ?? user.OrgConfirmationStatus;
			return new UpdateLoginResponse();
		}

		public object selectLoginByUsername(Call c)
		{
			var user = store.User(JsonConvert.DeserializeObject<string>(c.Raw));
			c.Token();
			var profiles = new List<LoginProfile>();
			if (user != null)
				profiles.Add(new LoginProfile { MembershipNumber = user.MembershipNumber, OrgConfirmationStatus = user.OrgConfirmationStatus });
			return new SelectLoginByUsernameResponse { Profiles = profiles };
		}

		#endregion

		#region Passwords

		string SendResetToken(Account user, string why)
		{
			var token = Store.NewToken(8);
			store.ResetTokens[token] = new TokenRecord { UserName = user.UserName, Expires = DateTime.UtcNow.AddMinutes(store.S.ResetTokenMinutes) };
			store.Mail(user.UserName, string.Format("{0} with reset token {1} (POST {{\"resetToken\":\"{1}\",\"password\":\"...\",\"plain\":\"...\"}} to /mobile/assistance/setPassword)", why, token));
			return token;
		}

		public object resetPassword(Call c)
		{
			var r = c.Body<SendPasswordResetTokenRequest>();
			c.Token();
			var user = store.User(r.username);
			if (user == null)
			{
				return new SendPasswordResetTokenResponse { StatusCode = "USERNAME_NOT_FOUND" };
			}
			return new SendPasswordResetTokenResponse { StatusCode = "OK", resetToken = SendResetToken(user, "Reset your password") };
		}

		public object setPassword(Call c)
		{
			var r = c.Body<SetPasswordRequest>();
			var record = Store.Valid(store.ResetTokens, r.resetToken);
			var user = record == null ? null : store.User(record.UserName);
			if (user == null)
			{
				return new SetPasswordResponse { StatusCode = "RESET_TOKEN_INVALID" };
			}
			if ((r.plain ?? "").Length < store.S.MinimumPasswordLength)
			{
				return new SetPasswordResponse { StatusCode = "PASSWORD_POLICY_VIOLATION" };
			}
			store.ResetTokens.Remove(r.resetToken);
			user.PasswordHash = Store.HashPassword(user.UserName, r.plain);
			// The user's access tokens are refused from now; a refresh brings the new PasswordUpdatedDate.
			foreach (var token in store.AccessTokens.Where(t => t.Value.UserName == user.UserName).Select(t => t.Key).ToList())
				store.AccessTokens.Remove(token);
			user.PasswordUpdatedDate = DateTime.UtcNow;
			return new SetPasswordResponse { StatusCode = "OK" };
		}

		#endregion

		#region Profiles

		/// <summary>The reply with a stored profile and its login's password and security question dates; empty for no profile.</summary>
		GetUserProfileResponse ProfileReply(ProfileRecord p)
		{
			if (p == null)
				return new GetUserProfileResponse();
			var profile = JObject.FromObject(p.Profile).ToObject<UserProfile>();
			var user = D.Users.FirstOrDefault(u => u.IndividualId == p.IndividualId) ?? store.User(p.UserName);
			if (user != null)
			{
				profile.PasswordUpdatedDate = user.PasswordUpdatedDate;
				profile.SecurityQuestionUpdatedDate = user.SecurityQuestionUpdatedDate;
				profile.SecurityQuestionText = user.SecurityQuestionText;
				profile.SecurityQuestionType = user.SecurityQuestionType;
			}
			return new GetUserProfileResponse { Profile = profile, ProfileSource = p.Profile.ProfileSource };
		}

		public object getUserProfile(Call c)
		{
			var r = c.Body<GetUserProfileRequest>();
			var record = store.Profile(r.individualId);
			if (r.credentialsOnly)
			{
				var user = c.User();
				if (record == null)
					throw new Reply(500, "E0000200", "Profile not found");
				return new GetUserCredentialDetailsResponse
				{
					Profile = new CredentialDetails
					{
						ForceLogout = user.ForceLogout,
						MembershipId = record.MembershipNumber,
						individualId = record.IndividualId,
						SecurityQuestionText = user.SecurityQuestionText,
						SecurityQuestionType = user.SecurityQuestionType,
						PasswordUpdatedDate = user.PasswordUpdatedDate,
						SecurityQuestionUpdatedDate = user.SecurityQuestionUpdatedDate
					}
				};
			}
			c.Token();
			return ProfileReply(record);
		}

		public object getTTProfile(Call c)
		{
			c.Token();
			var record = c.Path.Length == 2 ? store.Profile(c.Path[1]) : null;
			return ProfileReply(record != null && string.Equals(record.MembershipNumber, c.Path[0], StringComparison.OrdinalIgnoreCase) ? record : null);
		}

		void Fill(UserProfile p, string firstName, string lastName, string code, string mobile, string email, int country, bool optIn)
		{
			p.FirstName = firstName;
			p.LastName = lastName;
			p.MobileNumberCountryCode = code;
			p.MobileNumber = mobile;
			p.EmailAddress = email;
			p.CountryOfResidence = country;
			p.OptInToLocationTracking = optIn;
			p.ModifiedAt = DateTime.UtcNow;
		}

		public object createUserProfile(Call c)
		{
			var r = c.Body<CreateUserProfileRequest>();
			c.Token();
			var org = store.Membership(r.membershipId);
			if (org == null || string.IsNullOrWhiteSpace(r.firstName) || string.IsNullOrWhiteSpace(r.lastName))
				return new CreateUserProfileResponse();
			var user = store.User(r.username);
			var record = store.Profile(user?.IndividualId);
			if (record == null)
			{
				record = new ProfileRecord { IndividualId = (D.Profiles.Select(p => long.TryParse(p.IndividualId, out var n) ? n : 0).DefaultIfEmpty(500000).Max() + 1).ToString() };
				record.Profile.ProfileSource = "Okta";
				D.Profiles.Add(record);
			}
			record.MembershipNumber = org.MembershipNumber;
			record.UserName = user?.UserName ?? record.UserName;
			Fill(record.Profile, r.firstName, r.lastName, r.mobileNumberCountryCode, r.mobileNumber, r.emailAddress, r.countryOfResidence, r.optInToLocationTracking);
			user?.IndividualId = record.IndividualId;
			return new CreateUserProfileResponse { IndividualID = record.IndividualId };
		}

		public object updateUserProfile(Call c)
		{
			var r = c.Body<UpdateUserProfileRequest>();
			c.Token();
			var record = store.Profile(r.individualId);
			if (record == null)
			{
				return new UpdateUserProfileResponse { success = false };
			}
			record.MembershipNumber = store.Membership(r.membershipId)?.MembershipNumber ?? record.MembershipNumber;
			Fill(record.Profile, r.firstName, r.lastName, r.mobileNumberCountryCode, r.mobileNumber, r.emailAddress, r.countryOfResidence, r.optInToLocationTracking);
			return new UpdateUserProfileResponse { success = true };
		}

		public object insertProfileChangeAuditLog(Call c)
		{
			var r = c.Body<ProfileChangesLogRequest>();
			c.Token();
			return Keep(D.ProfileChangeLogs, r, "PROFILE CHANGE");
		}

		/// <summary>Keeps a request; returns its number.</summary>
		int Keep(List<JObject> list, object request, string what)
		{
			list.Add(JObject.FromObject(request));
			store.Log("{0} #{1}: {2}", what, list.Count, JsonConvert.SerializeObject(request));
			return list.Count;
		}

		#endregion

		#region Security questions

		public object getSecurityQuestions(Call c)
		{
			var userName = c.Query("ist");
			if (store.User(userName) == null)
			{
				return new SecurityQuestionResponse { IsSuccess = false, StatusCode = "USERNAME_NOT_FOUND", ErrorResponse = new ErrorResponse { ErrorCode = "E0000201", ErrorSummary = "User not found" } };
			}
			var list = D.SecurityQuestions.Select(q => new SecurityQuestion { UserName = userName, QuestionType = q.QuestionType, QuestionText = q.QuestionText }).ToList();
			return new SecurityQuestionResponse { IsSuccess = true, StatusCode = "OK", SecurityQuestion = list };
		}

		SecurityQuestionResponse Question(Call c, bool mustExist)
		{
			var r = c.Body<SecurityQuestionRequest>();
			var user = c.User();
			var known = D.SecurityQuestions.FirstOrDefault(q => q.QuestionType == r.QuestionType);
			var error = !string.Equals(user.UserName, r.UserName?.Trim(), StringComparison.OrdinalIgnoreCase) ? "E0000006"
				: mustExist && user.SecurityQuestionType == null ? "E0000008"
				: known == null || string.IsNullOrWhiteSpace(r.answer) ? "E0000028" : null;
			if (error != null)
			{
				return new SecurityQuestionResponse { IsSuccess = false, StatusCode = error, ErrorResponse = new ErrorResponse { ErrorCode = error, ErrorSummary = "Security question not accepted" } };
			}
			user.SecurityQuestionType = known.QuestionType;
			user.SecurityQuestionText = known.QuestionText;
			user.SecurityAnswer = r.answer.Trim();
			user.SecurityQuestionUpdatedDate = DateTime.UtcNow;
			return new SecurityQuestionResponse { IsSuccess = true, StatusCode = "OK" };
		}

		public object setSecurityQuestions(Call c) => Question(c, false);

		public object updateSecurityQuestions(Call c) => Question(c, true);

		public object validateSecurityQuestions(Call c)
		{
			var r = c.Body<SecurityQuestionRequest>();
			var user = c.User();
			var ok = string.Equals(user.UserName, r.UserName?.Trim(), StringComparison.OrdinalIgnoreCase) && user.SecurityAnswer != null
				&& string.Equals(user.SecurityAnswer, r.answer?.Trim(), StringComparison.OrdinalIgnoreCase);
			return new SecurityQuestionResponse { IsSuccess = ok, StatusCode = ok ? "OK" : "E0000004" };
		}

		#endregion

		#region Countries, alerts and guides

		public object currentCountryCode(Call c)
		{
			var r = c.Body<GetCountryInfoByLocationRequest>();
			c.Token();
			var found = double.TryParse(r.latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
				&& double.TryParse(r.longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon) ? store.CountryAt(lat, lon) : null;
			return new GetCountryInfoByLocationResponse { CountryID = found?.CountryID.ToString() ?? "" };
		}

		public object countryAlerts(Call c)
		{
			var r = c.Body<CountryAlertRequest>();
			c.Token();
			var ids = (r.countries ?? new CountryAlertRequest.Country[0]).Select(x => x.countryId).ToList();
			return new CountryAlertResponse { Alerts = store.LiveAlerts().Where(a => ids.Contains(a.CountryID)).ToList() };
		}

		public object setCurrentCountryAndGetAlerts(Call c) => countryAlerts(c);

		public object getAlert(Call c)
		{
			c.Token();
			var alert = c.Path.Length == 2 && int.TryParse(c.Path[1], out var id) ? store.LiveAlerts().FirstOrDefault(a => a.AlertID == id) : null;
			if (alert == null)
				throw new Reply(404, "E0000008", "Alert not found");
			return new CountryAlertResponse { Alerts = new List<Alert> { alert } };
		}

		public object globalAlerts(Call c)
		{
			c.Body<GlobalAlertRequest>();
			c.Token();
			var advisories = store.LiveAlerts().Where(a => a.IsSpecialAdvisory).Select(a => JObject.FromObject(a).ToObject<GlobalAlertSpecialAdvisory>());
			return new GlobalAlertResponse { SpecialAdvisories = advisories.ToArray() };
		}

		public object getCountryGuide(Call c)
		{
			var r = c.Body<GetCountryGuideRequest>();
			c.Token();
			var country = store.Country(r.countryId) ?? D.Countries.FirstOrDefault(x => x.TSSCountryID == r.tssCountryId && r.tssCountryId > 0);
			var org = store.Membership(r.membershipId);
			if (country == null || org == null)
				throw new Reply(404, "E0000008", "Country or membership not found");
			var lang = CountryGuide.GetCountryGuideLanguage(r.locale);
			var root = string.Format("{0}/MasterPortal/default.aspx?membnum={1}&langid={2}&countryid={3}", c.BaseUrl, Uri.EscapeDataString(org.MembershipNumber), lang, country.CountryID);
			var sections = Guide.Sections(store, country.CountryID)
				.Select((s, i) => new CountryGuideSection { SectionID = s.SectionID, Title = s.Title, URL = i == 0 ? root : root + "&sectionid=" + s.SectionID })
				.ToList();
			return new CountryGuide { Sections = sections };
		}

		#endregion

		#region Settings, content and itineraries

		public object getNotificationSettings(Call c)
		{
			var r = c.Body<GetNotificationSettingsRequest>();
			c.Token();
			var device = store.Device(r.deviceId);
			if (device == null)
				return new GetNotificationSettingsResponse();
			return new GetNotificationSettingsResponse { NotificationSettings = device.NotificationSettings ?? JObject.FromObject(store.S.DefaultNotificationSettings).ToObject<NotificationSettings>() };
		}

		public object updateNotificationSettings(Call c)
		{
			var r = c.Body<UpdateNotificationSettingsRequest>();
			c.Token();
			var device = store.Device(r.deviceId);
			if (device == null)
			{
				return new UpdateNotificationSettingsResponse { Success = false };
			}
			device.NotificationSettings = new NotificationSettings
			{
				PushNotificationsOptIn = r.pushNotificationsOptIn,
				HomeCountry = r.homeCountry,
				SkipHomeCountry = r.skipHomeCountry,
				SendMedical = r.sendMedical,
				SendSecurity = r.sendSecurity,
				LocationFinder = r.LocationFinder
			};
			return new UpdateNotificationSettingsResponse { Success = true };
		}

		public object confirmPushNotification(Call c)
		{
			var r = c.Body<ConfirmPushNotificationRequest>();
			c.Token();
			var notification = D.Notifications.FirstOrDefault(n => n.NotificationID == r.NotificationID);
			if (notification == null)
			{
				return new ConfirmPushNotificationResponse { Status = "NOT_FOUND" };
			}
			Keep(D.PushConfirmations, r, "PUSH CONFIRMED");
			return new ConfirmPushNotificationResponse { Status = "OK", body = r.ReturnNotification ? notification.Body : null };
		}

		public object synchronize(Call c)
		{
			var r = c.Body<SynchronizeRequest>();
			c.Token();
			var reply = new JArray();
			foreach (var asked in r.content ?? new SynchronizeRequest.Content[0])
			{
				if (asked.contentType == null || !D.Content.TryGetValue(asked.contentType, out var content) || Store.ParseTime(content.TimeStamp) <= Store.ParseTime(asked.timeStamp))
					continue;
				var items = asked.contentType == "Country"
					? new JArray(D.Countries.Select(x => { var o = JObject.FromObject(x); o.Remove("Areas"); return o; }))
					: r.locale != null && content.Locales.TryGetValue(r.locale, out var localised) ? localised : content.Items;
				if (items.Count > 0)
				{
					reply.Add(new JObject { ["contentType"] = asked.contentType, ["timeStamp"] = content.TimeStamp, ["content"] = items });
				}
			}
			return reply;
		}

		public object getInterfaceLanguages(Call c)
		{
			c.Body<GetInterfaceLanguagesRequest>();
			c.Token();
			return new GetLanguagesResponse { Languages = D.Languages };
		}

		public object getContentLanguages(Call c)
		{
			var r = c.Body<GetContentLanguagesRequest>();
			c.Token();
			var org = store.Membership(r.membershipNumber);
			if (org == null)
				throw new Reply(404, "E0000253", "Membership not found");
			return new GetLanguagesResponse { Languages = D.Languages.Where(l => org.ContentLanguages.Count == 0 || org.ContentLanguages.Contains(l.locale)).ToList() };
		}

		public object getTravelItinerary(Call c)
		{
			var r = c.Body<GetTravelItineraryRequest>();
			var user = c.User();
			if (user.IndividualId != r.individualId)
				throw new Reply(403, "E0000006", "Itinerary of another traveller");
			return new GetTravelItineraryResponse { segmentHeaders = D.Itineraries.Where(t => t.IndividualId == r.individualId).Select(t => t.Itinerary).ToArray() };
		}

		#endregion

		#region Check-in, help and feedback

		public object setCheckIn(Call c)
		{
			var r = c.Body<SetCheckInRequest>();
			if (c.Bearer != null)
				c.Token();
			if (!double.TryParse(r.latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
				|| !double.TryParse(r.longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon) || store.Membership(r.membershipNumber) == null)
			{
				return new SetCheckInResponse { Success = false };
			}
			Keep(D.CheckIns, r, "CHECK-IN");
			return new SetCheckInResponse { Success = true };
		}

		public object getHelp(Call c)
		{
			var r = c.Body<GetHelpRequest>();
			c.Token();
			return new GetHelpResponse { EmailID = Keep(D.HelpRequests, r, "HELP REQUEST") };
		}

		public object sendFeedback(Call c)
		{
			var r = c.Body<SendFeedbackRequest>();
			c.Token();
			return new SendFeedbackResponse { EmailID = Keep(D.Feedback, r, "FEEDBACK") };
		}

		#endregion
	}
}
