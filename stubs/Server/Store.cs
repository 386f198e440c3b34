// Replacement server (stands in for the maker's web API, check-in API, country-guide pages and
// live-chat API): the data it answers from and the state it keeps while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;

namespace AssistanceServer
{
	/// <summary>The data file's shape; the state lists at the end start empty and fill while the server runs.</summary>
	public class ServerData
	{
		public ServerSettings Settings = new ServerSettings();
		public List<Organisation> Memberships = new List<Organisation>();
		public List<Account> Users = new List<Account>();
		public List<ProfileRecord> Profiles = new List<ProfileRecord>();
		public List<CountryRecord> Countries = new List<CountryRecord>();
		public List<Alert> Alerts = new List<Alert>();
		public List<GuideSection> GuideSections = new List<GuideSection>();
		/// <summary>Synchronised content by content type; "Country" content is made from Countries.</summary>
		public Dictionary<string, ContentRecord> Content = new Dictionary<string, ContentRecord>();
		public List<Language> Languages = new List<Language>();
		public List<SecurityQuestion> SecurityQuestions = new List<SecurityQuestion>();
		public List<TripRecord> Itineraries = new List<TripRecord>();
		public List<NotificationRecord> Notifications = new List<NotificationRecord>();
		public List<AgentRecord> Agents = new List<AgentRecord>();

		public List<DeviceRecord> Devices = new List<DeviceRecord>();
		public List<JObject> CheckIns = new List<JObject>();
		public List<JObject> HelpRequests = new List<JObject>();
		public List<JObject> Feedback = new List<JObject>();
		public List<JObject> ProfileChangeLogs = new List<JObject>();
		public List<JObject> PushConfirmations = new List<JObject>();
		public List<ChatConversation> Conversations = new List<ChatConversation>();
	}

	public class ServerSettings
	{
		/// <summary>May be a fraction, to try renewal with a token that expires in seconds.</summary>
		public double DeviceTokenMinutes;
		public int UserTokenMinutes;
		/// <summary>The SDK takes six hours off a refresh token's life, so this must exceed 360.</summary>
		public int RefreshTokenMinutes;
		public int ResetTokenMinutes;
		public string MinimumAppVersion;
		public int MinimumPasswordLength;
		public NotificationSettings DefaultNotificationSettings;
	}

	public class Organisation
	{
		public string MembershipNumber;
		/// <summary>Email domains whose users belong to this membership; empty means any domain may join by number.</summary>
		public List<string> EmailDomains = new List<string>();
		public bool Active = true;
		public bool MobileEnabled = true;
		public MembershipInfo Info = new MembershipInfo();
		public List<CustomMenu> CustomMenu = new List<CustomMenu>();
		public List<string> ContentLanguages = new List<string>();
	}

	/// <summary>A login; PasswordHash as Store.HashPassword makes it.</summary>
	public class Account
	{
		public string UserName;
		public string PasswordHash;
		public string MembershipNumber;
		public string IndividualId;
		public bool? OrgConfirmationStatus;
		public bool ForceLogout;
		public DateTime PasswordUpdatedDate;
		public string SecurityQuestionType;
		public string SecurityQuestionText;
		public string SecurityAnswer;
		public DateTime SecurityQuestionUpdatedDate;
		public DateTime? LastLogin;
	}

	public class ProfileRecord
	{
		public string IndividualId;
		public string MembershipNumber;
		public string UserName;
		public UserProfile Profile = new UserProfile();
	}

	public class CountryRecord
	{
		public int CountryID;
		public int TSSCountryID;
		public string CountryName;
		public string ChatCountry;
		public string CountryCode;
		public int CallingCode;
		public int CenterID;
		/// <summary>Boxes that make up the country: [south, west, north, east] in degrees.</summary>
		public List<double[]> Areas = new List<double[]>();

		public bool Contains(double lat, double lon) => Areas.Any(a => lat >= a[0] && lon >= a[1] && lat <= a[2] && lon <= a[3]);
	}

	/// <summary>A country-guide section; CountryID 0 applies to every country, and "{country}" in Body becomes the country's name.</summary>
	public class GuideSection
	{
		public int SectionID;
		public int CountryID;
		public string Title;
		public string Body;
	}

	public class ContentRecord
	{
		public string TimeStamp;
		public JArray Items = new JArray();
		/// <summary>Items by locale; for LanguageResource, translations that Store merges over the English texts.</summary>
		public Dictionary<string, JArray> Locales = new Dictionary<string, JArray>();
	}

	public class TripRecord
	{
		public string IndividualId;
		public TravelItinerary Itinerary;
	}

	public class NotificationRecord
	{
		public long NotificationID;
		public string Body;
	}

	public class AgentRecord
	{
		public string AgentId;
		public string Name;
		public bool Available = true;
	}

	public class DeviceRecord
	{
		public int DeviceId;
		public string CodeChallenge;
		public string AccessCode;
		public JObject Info;
		public string MembershipNumber;
		public string LoggedInUser;
		public NotificationSettings NotificationSettings;
	}

	public class TokenRecord
	{
		public AccessTokenType Type;
		public int DeviceId;
		public string UserName;
		public DateTime Expires;
	}

	/// <summary>Loads the data, issues random tokens and computes what the handlers share.</summary>
	public class Store
	{
		public ServerData Data;
		public readonly object Lock = new object();
		public readonly Dictionary<string, TokenRecord> AccessTokens = new Dictionary<string, TokenRecord>();
		public readonly Dictionary<string, TokenRecord> RefreshTokens = new Dictionary<string, TokenRecord>();
		public readonly Dictionary<string, TokenRecord> ResetTokens = new Dictionary<string, TokenRecord>();
		/// <summary>The mails and push notifications the server would have sent, also printed to its console.</summary>
		public readonly List<string> Outbox = new List<string>();
		readonly TextWriter console;

		public Store(string dataPath, TextWriter console)
		{
			Data = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(dataPath));
			this.console = console;
			foreach (var alert in Data.Alerts.Where(a => a.DateSort == 0))
				alert.DateSort = long.Parse(ParseTime(alert.LiveAt).ToString("yyyyMMddHHmmss"));
			// The English texts as the app ships them (appdb.sql rows (id, 'name', 'text')), each locale's translations over them.
			var texts = Data.Content["LanguageResource"];
			texts.Items = new JArray(Regex.Matches(File.ReadAllText(Path.Combine(Path.GetDirectoryName(dataPath), "appdb.sql")), @"^\((\d+), '((?:[^']|'')*)', '((?:[^']|'')*)'\)", RegexOptions.Multiline)
				.Select(m => new JObject { ["MessageId"] = int.Parse(m.Groups[1].Value), ["MessageName"] = m.Groups[2].Value.Replace("''", "'"), ["MessageContent"] = m.Groups[3].Value.Replace("''", "'") }));
			foreach (var locale in texts.Locales.ToList())
			{
				var translated = locale.Value.Select(t => (string)t["MessageName"]).ToList();
				texts.Locales[locale.Key] = new JArray(texts.Items.Where(e => !translated.Contains((string)e["MessageName"])).Concat(locale.Value));
			}
		}

		public ServerSettings S => Data.Settings;

		public void Log(string format, params object[] args)
		{
			lock (console)
			{
				console.WriteLine(args.Length == 0 ? format : string.Format(format, args));
				console.Flush();
			}
		}

		public void Mail(string to, string text)
		{
			var mail = string.Format("MAIL to {0}: {1}", to, text);
			Outbox.Add(mail);
			Log(mail);
		}

		public static string NewToken(int bytes = 24) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

		/// <summary>Reads a time stamp as the app or the data file writes it; anything unreadable counts as never.</summary>
		public static DateTime ParseTime(string text)
		{
			if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var t)
				|| DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t))
			{
				return t;
			}
			return DateTime.MinValue;
		}

		/// <summary>The stored form of a password: what the SDK's login sends for it.</summary>
		public static string HashPassword(string userName, string password) =>
			SELLATIA.MobileSDK.Security.PasswordHash.CreateClientHash(password, userName.ToLowerInvariant()).Hash.Replace("-", "").ToLowerInvariant();

		public Organisation Membership(string number) =>
			string.IsNullOrWhiteSpace(number) ? null : Data.Memberships.FirstOrDefault(m => string.Equals(m.MembershipNumber, number.Trim(), StringComparison.OrdinalIgnoreCase));

		public Account User(string userName) =>
			string.IsNullOrWhiteSpace(userName) ? null : Data.Users.FirstOrDefault(u => string.Equals(u.UserName, userName.Trim(), StringComparison.OrdinalIgnoreCase));

		public ProfileRecord Profile(string individualId) =>
			string.IsNullOrEmpty(individualId) ? null : Data.Profiles.FirstOrDefault(p => p.IndividualId == individualId);

		public DeviceRecord Device(int deviceId) => Data.Devices.FirstOrDefault(d => d.DeviceId == deviceId);

		public DeviceRecord Device(string deviceId) => int.TryParse(deviceId, out var id) ? Device(id) : null;

		/// <summary>The active memberships whose email domains hold the address.</summary>
		public List<Organisation> MembershipsForEmail(string email)
		{
			var domain = email?.Split('@').Last().Trim().ToLowerInvariant();
			return Data.Memberships.Where(m => m.Active && m.EmailDomains.Any(d => d.Equals(domain, StringComparison.OrdinalIgnoreCase))).ToList();
		}

		public static bool IsEmail(string text) =>
			!string.IsNullOrWhiteSpace(text) && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		public CountryRecord CountryAt(double lat, double lon) => Data.Countries.FirstOrDefault(c => c.Contains(lat, lon));

		public CountryRecord Country(int countryId) => Data.Countries.FirstOrDefault(c => c.CountryID == countryId);

		/// <summary>Alerts that have gone live, newest first.</summary>
		public IEnumerable<Alert> LiveAlerts() =>
			Data.Alerts.Where(a => ParseTime(a.LiveAt) <= DateTime.UtcNow).OrderByDescending(a => a.DateSort);

		/// <summary>Issues an access token (and for a user a refresh token) with its expiry.</summary>
		public IdentityTokens Issue(AccessTokenType type, int deviceId, Account user)
		{
			var minutes = type == AccessTokenType.UserToken ? S.UserTokenMinutes : S.DeviceTokenMinutes;
			var tokens = new IdentityTokens { AccessToken = NewToken(), TokenType = type, AccessTokenExpiresInMins = (int)minutes };
			AccessTokens[tokens.AccessToken] = new TokenRecord { Type = type, DeviceId = deviceId, UserName = user?.UserName, Expires = DateTime.UtcNow.AddMinutes(minutes) };
			if (user != null)
			{
				tokens.RefreshToken = NewToken();
				tokens.RefreshTokenExpiresInMins = S.RefreshTokenMinutes;
				RefreshTokens[tokens.RefreshToken] = new TokenRecord { Type = type, DeviceId = deviceId, UserName = user.UserName, Expires = DateTime.UtcNow.AddMinutes(S.RefreshTokenMinutes) };
				tokens.MembershipNumber = user.MembershipNumber;
				tokens.IndividualId = user.IndividualId;
				tokens.PasswordUpdatedDate = user.PasswordUpdatedDate;
				tokens.SecurityQuestionUpdatedDate = user.SecurityQuestionUpdatedDate;
				tokens.SecurityQuestionText = user.SecurityQuestionText;
				tokens.SecurityQuestionType = user.SecurityQuestionType;
			}
			return tokens;
		}

		/// <summary>A stored token that has not expired, or null.</summary>
		public static TokenRecord Valid(Dictionary<string, TokenRecord> tokens, string token)
		{
			if (string.IsNullOrEmpty(token) || !tokens.TryGetValue(token, out var record))
				return null;
			if (record.Expires <= DateTime.UtcNow)
			{
				tokens.Remove(token);
				return null;
			}
			return record;
		}

		/// <summary>The membership information the app reads, with the status the SDK checks first.</summary>
		public GetMembershipInfoResponse MembershipResponse(Organisation org)
		{
			if (org == null || !org.Active)
			{
				return new GetMembershipInfoResponse { StatusCode = "MEMBERSHIP_NUMBER_INVALID" };
			}
			var info = JObject.FromObject(org.Info).ToObject<MembershipInfo>();
			info.MembershipNumber = org.MembershipNumber;
			var status = string.IsNullOrWhiteSpace(info.MembershipType) ? "MEMBERSHIP_TYPE_BLANK" : !org.MobileEnabled ? "MOBILE_NOT_ENABLED" : "OK";
			info.StatusCode = status;
			var menu = org.CustomMenu.Select(m => JObject.FromObject(m).ToObject<CustomMenu>()).ToList();
			return new GetMembershipInfoResponse { StatusCode = status, MembershipInfo = info, CustomMenu = menu };
		}
	}
}
