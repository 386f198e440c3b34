using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Flurl.Http;
using Newtonsoft.Json;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Security;
using Xunit;

// The SDK keeps its base addresses, Flurl set-up and storage folder in process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssistanceApp.Tests
{
	/// <summary>
	/// The SDK's own rules, without a server: the client points at a closed loopback port, so any
	/// request that is made fails at once instead of being answered.
	/// </summary>
	public class SdkTests : IDisposable
	{
		const string Api = "http://127.0.0.1:9/api/", CheckIn = "http://127.0.0.1:9/checkin/", Guide = "http://127.0.0.1:9/guide?";
		const string Key = "0123456789abcdef0123456789abcdef";
		readonly string dataHome = Path.Combine(Path.GetTempPath(), "sdktests-" + Guid.NewGuid().ToString("N"));
		readonly string formerDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

		public SdkTests()
		{
			// SELLATIASecureStorage keeps its file under LocalApplicationData, which is $XDG_DATA_HOME on Linux.
			// The folder does not exist yet: the storage must create it.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", formerDataHome);
			if (Directory.Exists(dataHome))
			{
				Directory.Delete(dataHome, true);
			}
		}

		string StoreFile => Path.Combine(dataHome, "SELLATIASecureStorage.dat");

		/// <summary>Puts tokens of the given type and a registered device into the storage, as a sign-in leaves them.</summary>
		static void SeedSession(AccessTokenType tokenType, int hoursLeft = 1)
		{
			var storage = new SELLATIASecureStorage { PassKey = Key };
			var expiry = DateTime.UtcNow.AddHours(hoursLeft);
			storage.SaveSecureData("tokens", JsonConvert.SerializeObject(new IdentityTokens { TokenType = tokenType, AccessToken = "token", AccessTokenExpirationDateTime = expiry, RefreshTokenExpirationDateTime = expiry, MembershipNumber = "M-1", IndividualId = "I-1" }));
			storage.SaveSecureData("codes", JsonConvert.SerializeObject(new IdentityAccessCodes { DeviceID = 7, AccessCode = "code", CodeVerifier = "verifier" }));
		}

		[Fact]
		public void PersistentStorageKeepsTheSessionForTheSamePassKeyOnly()
		{
			var first = new SELLATIAClient(Api, CheckIn, Guide, "server-token", false, Key);
			first.Session.SetMembershipNumber("M-9");
			Assert.DoesNotContain("server-token", File.ReadAllText(StoreFile));

			var stranger = new SELLATIAClient(Api, CheckIn, Guide, "another pass key of 32 characters");
			Assert.False(stranger.Authenticated);
			Assert.Equal(string.Empty, stranger.MembershipNumber);

			// The unreadable file was left alone: the right key still finds the session.
			var again = new SELLATIAClient(Api, CheckIn, Guide, Key);
			Assert.True(again.Authenticated);
			Assert.Equal("server-token", again.AccessToken);
			Assert.Equal("M-9", again.MembershipNumber);
		}

		[Fact]
		public void LegacyKeychainSessionMovesIntoTheSecureStorage()
		{
			var keychain = new SELLATIASecureStorageKeychain();
			keychain.SaveSecureData("tokens", JsonConvert.SerializeObject(new IdentityTokens { TokenType = AccessTokenType.UserToken, AccessToken = "old", IndividualId = "I-2" }));
			keychain.SaveSecureData("codes", JsonConvert.SerializeObject(new IdentityAccessCodes { DeviceID = 42 }));

			new SELLATIAClient(Api, CheckIn, Guide, Key);

			var fresh = new SELLATIASecureStorageKeychain();
			Assert.False(fresh.SecureDataExists("tokens"));
			Assert.False(fresh.SecureDataExists("codes"));
			var later = new SELLATIAClient(Api, CheckIn, Guide, Key);
			Assert.Equal(AccessTokenType.UserToken, later.AccessTokenType);
			Assert.Equal("I-2", later.IndividualId);
			Assert.Equal(42, later.DeviceId);
		}

		[Fact]
		public void UnreadableTokensSignOutAndAreDropped()
		{
			new SELLATIASecureStorage { PassKey = Key }.SaveSecureData("tokens", "{not json");

			Assert.False(new SELLATIAClient(Api, CheckIn, Guide, Key).Authenticated);
			Assert.False(new SELLATIASecureStorage { PassKey = Key }.SecureDataExists("tokens"));
		}

		static readonly Dictionary<string, Func<DataService, Task>> Calls = new Dictionary<string, Func<DataService, Task>>
		{
			["LoginUser"] = s => s.LoginUser("user@example.com", "secret", "en", "model", "os", "1.0"),
			["GetTravelItinerary"] = s => s.GetTravelItinerary("M-1", "I-1"),
			["GetUserProfile"] = s => s.GetUserProfile("M-1", "", "model", "os", "1.0"),
		};

		/// <summary>
		/// A call is refused before any request when its token is missing or of the wrong type;
		/// a FlurlHttpException means the guard let it through to the (closed) server.
		/// </summary>
		[Theory]
		[InlineData("LoginUser", AccessTokenType.None, typeof(SELLATIAMobileException), "E0000611")]
		[InlineData("LoginUser", AccessTokenType.DeviceToken, typeof(FlurlHttpException), null)]
		[InlineData("GetTravelItinerary", AccessTokenType.DeviceToken, typeof(InvalidAccessTokenException), "E0000611")]
		[InlineData("GetTravelItinerary", AccessTokenType.UserToken, typeof(FlurlHttpException), null)]
		[InlineData("GetUserProfile", AccessTokenType.UserToken, typeof(SELLATIAMobileException), "E0000028")]
		public async Task CallsAreRefusedWithoutTheTokenTheyNeed(string call, AccessTokenType seeded, Type expected, string code)
		{
			if (seeded != AccessTokenType.None)
			{
				SeedSession(seeded);
			}
			var client = new SELLATIAClient(Api, CheckIn, Guide, Key);

			var error = await Record.ExceptionAsync(() => Calls[call](client.Session));

			Assert.IsType(expected, error);
			if (code != null)
			{
				Assert.Equal(code, ((SELLATIAMobileException)error).ErrorCode);
			}
		}

		/// <summary>An expired session of a device the server no longer knows: its refused device token request ends the call, without waiting on itself.</summary>
		[Fact]
		public async Task ARefusedDeviceTokenRequestFailsTheCallInsteadOfHanging()
		{
			SeedSession(AccessTokenType.DeviceToken, -1);
			string url = AppRun.Start();
			var client = new SELLATIAClient(url + "/mobile/assistance/", url + "/mobile/assistance/", url + "/MasterPortal/default.aspx?", Key);

			var call = client.Session.GetInterfaceLanguages();
			Assert.Same(call, await Task.WhenAny(call, Task.Delay(20000)));
			Assert.Equal("HTTP 401 (Unauthorized)", Assert.IsType<HTTPException>(call.Exception.InnerException).Message);
		}

		[Fact]
		public async Task ServerTokenWithoutRegisteredDeviceIsRefused()
		{
			var client = new SELLATIAClient(Api, CheckIn, Guide, "server-token", true);

			Assert.Equal("E0000611", (await Assert.ThrowsAsync<SELLATIAMobileException>(() => client.Session.GetGlobalAlert("M-1", "en"))).ErrorCode);
		}

		[Fact]
		public void EncryptionOpensOnlyWithItsKey()
		{
			const string plain = "{\"user\":\"someone\"}";
			var secret = Encryption.Encrypt(plain, Key);

			Assert.NotEqual(secret, Encryption.Encrypt(plain, Key));
			Assert.Equal(plain, Encryption.Decrypt(secret, Key));
			Assert.Equal("E0000600", Assert.Throws<SELLATIAMobileException>(() => Encryption.Decrypt(secret, "wrong key")).ErrorCode);
			Assert.Equal("E0000600", Assert.Throws<SELLATIAMobileException>(() => Encryption.Decrypt(plain, Key)).ErrorCode);
		}

		[Fact]
		public void EncryptionPassesEmptyContentThrough()
		{
			Assert.Equal("", Encryption.Encrypt("", Key));
			Assert.Equal("", Encryption.Decrypt("", Key));
		}

		/// <summary>Texts stored by older app versions (3DES-ECB, MD5 of the key) still open, and the current Decrypt refuses them so the app falls back.</summary>
		[Fact]
		public void LegacyDesEdeTextOpensOnlyThroughItsOwnDecrypt()
		{
			const string plain = "stored by an older version";
			string legacy;
			using (var des = TripleDES.Create())
			{
				des.Key = MD5.HashData(Encoding.UTF8.GetBytes(Key));
				des.Mode = CipherMode.ECB;
				var bytes = Encoding.UTF8.GetBytes(plain);
				legacy = Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
			}

			Assert.Equal(plain, Encryption.DecryptWithDesEde(legacy, Key));
			Assert.Equal("E0000600", Assert.Throws<SELLATIAMobileException>(() => Encryption.Decrypt(legacy, Key)).ErrorCode);
		}

		/// <summary>The PIN and security answer are stored as Settings stores them: self-salted, lower-case hex.</summary>
		[Fact]
		public void StoredPinMatchesOnlyTheSameEntry()
		{
			var stored = PasswordHash.CreateClientHash("2468", "2468").Hash.Replace("-", "").ToLowerInvariant();

			Assert.True(PasswordHash.CompareHash("2468", stored));
			Assert.False(PasswordHash.CompareHash("2469", stored));
		}
	}
}
