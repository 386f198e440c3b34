using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Flurl.Http;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Chat;
using SELLATIA.MobileSDK.Chat.Model;
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Model.PushNotifications;
using Xunit;
using ChatException = SELLATIA.MobileSDK.Chat.SELLATIAMobileException;

namespace AssistanceApp.Tests
{
	/// <summary>
	/// The SDKs' own clients against the replacement server over loopback, called as the app calls
	/// them (no app, no phone stand-in). Virtual storage: nothing is written under XDG_DATA_HOME.
	/// </summary>
	public class ClientTests
	{
		const string Anna = "anna.traveller@example-travel.com", AnnaId = "500001";

		/// <summary>A client built as Service.cs builds it, its device registered as LocalDataRepo.SetDeviceId registers it.</summary>
		static async Task<(SELLATIAClient client, int deviceId)> Registered()
		{
			string url = AppRun.Start();
			var client = new SELLATIAClient(url + "/mobile/assistance/", url + "/mobile/assistance/", url + "/MasterPortal/default.aspx?membnum={1}&langid={2}&", true, "");
			int deviceId = await client.Session.SetDeviceInfo(0, "Uwp", "Test phone", "10.0", 1080, 1920, 1, "", "5.0.0", Guid.NewGuid().ToString("N"),
				"GB", "Always", true, "en", "en", 0, true, false);
			return (client, deviceId);
		}

		static Task<User> Login(SELLATIAClient client, string email, string password) =>
			client.Session.LoginUser(email, password, "en", "Test phone", "10.0", "5.0.0");

		/// <summary>The request ChatService.CreateConversationRequest makes for Anna; a conversation id makes it a reconnection.</summary>
		static ConversationRequest Request(string conversationId = null) => new ConversationRequest
		{
			MembershipId = "11BCPA000001",
			ConversationId = conversationId,
			Individual = new Individual { UniversalId = AnnaId, FirstName = "Anna", LastName = "Traveller", Country = "United Kingdom", Email = Anna, Language = "English", City = "NA", Street = "NA" },
			Consent = true,
			DeviceId = "1",
			UserAgent = "Test"
		};

		[Fact]
		public async Task RegisteredDeviceSignsInWithTheRightPasswordOnly()
		{
			var (client, deviceId) = await Registered();

			Assert.True(deviceId > 0);
			Assert.Equal(deviceId, client.DeviceId);
			Assert.Equal(AccessTokenType.DeviceToken, client.AccessTokenType);
			Assert.True(client.Authenticated);
			Assert.NotNull(AppRun.Store.Device(deviceId));

			var refused = await Assert.ThrowsAsync<FlurlHttpException>(() => Login(client, Anna, "Travel2023!"));
			Assert.Equal(HttpStatusCode.BadRequest, refused.Call.HttpStatus);
			Assert.Equal(AccessTokenType.DeviceToken, client.AccessTokenType);

			var user = await Login(client, Anna, "Travel2024!");
			Assert.Equal("11BCPA000001", user.MembershipNumber);
			Assert.Equal("Anna", user.Profile.FirstName);
			Assert.True(user.Membership.ChatEnable);
			Assert.Equal(AccessTokenType.UserToken, client.AccessTokenType);
			Assert.Equal(AnnaId, client.IndividualId);
			Assert.False(string.IsNullOrEmpty(user.Tokens.RefreshToken));
			Assert.Equal(Anna, AppRun.Store.Device(deviceId).LoggedInUser);
		}

		/// <summary>A token the server no longer takes is renewed before the call that finds it expired, and goes out with that call.</summary>
		[Fact]
		public async Task ExpiredTokenIsRenewedBeforeTheCall()
		{
			var settings = AppRun.Store.Data.Settings;
			settings.DeviceTokenMinutes = 0.05;
			try
			{
				var (client, _) = await Registered();
				await Task.Delay(3000);

				Assert.NotEmpty(await client.Session.GetInterfaceLanguages());
			}
			finally
			{
				settings.DeviceTokenMinutes = 60;
			}
		}

		/// <summary>A phone whose language writes decimal commas still sends its position as the server reads it.</summary>
		[Fact]
		public async Task ThePositionFindsItsCountryInAnyPhoneLanguage()
		{
			var (client, _) = await Registered();
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try
			{
				Assert.Equal(1, await client.Session.GetCountryInfoFromLocation(51.5074, -0.1278));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public async Task ChatStartsReconnectsAndPollsOnlyNewEvents()
		{
			var (client, _) = await Registered();
			await Login(client, Anna, "Travel2024!");
			var chat = new SELLATIAChatClient(() => client.Session.GetUserAccessToken());
			int before = AppRun.Store.Data.Conversations.Count;

			// POST: a new conversation and its session.
			await chat.Services.InitiateOrConnectToConversation(Request());
			var first = chat.GetCurrentSessionInfo();
			Assert.Equal(before + 1, AppRun.Store.Data.Conversations.Count);
			var conversation = AppRun.Store.Data.Conversations.Last();
			Assert.Equal(conversation.ConversationId, first.ConversationId);
			Assert.Equal("Anna Traveller", conversation.VisitorName);

			var queued = await chat.Services.GetChatEvents(AnnaId);
			Assert.Contains(queued, e => e.EventType == ChatEventType.QueueEnter);

			Assert.True(await chat.Services.SendChatMessage("My passport was stolen", AnnaId));
			Assert.True(await chat.Services.SendChatMessage("I am in Paris", AnnaId));
			Assert.Equal(new[] { 2, 3 }, conversation.Events.Where(e => e.FromVisitor).Select(e => e.VisitorSequence));
			Assert.Equal("My passport was stolen", conversation.Subject);

			AppRun.Agent("Which district are you in?");
			var answered = await chat.Services.GetChatEvents(AnnaId);
			// Only what came after the first poll: no queue events again, and not the visitor's own messages.
			Assert.DoesNotContain(answered, e => e.EventType == ChatEventType.QueueEnter);
			var reply = Assert.Single(answered, e => e.EventType == ChatEventType.Message).GetEventDetailAsObject<ChatMessage>();
			Assert.Equal("Which district are you in?", reply.Text);
			Assert.Equal("Agent", reply.ChatMessageSender);
			Assert.Empty(await chat.Services.GetChatEvents(AnnaId));
			// The agent joined without ending the chat (ChatService ends it on End or QueueExit).
			var live = queued.Concat(answered).Select(e => e.EventType).ToList();
			Assert.Contains(ChatEventType.Established, live);
			Assert.DoesNotContain(ChatEventType.QueueExit, live);
			Assert.DoesNotContain(ChatEventType.End, live);

			// PUT: a new session in the same conversation; polling starts over within it.
			await chat.Services.InitiateOrConnectToConversation(Request(first.ConversationId));
			var second = chat.GetCurrentSessionInfo();
			Assert.Equal(before + 1, AppRun.Store.Data.Conversations.Count);
			Assert.Equal(2, conversation.Transcripts.Count);
			Assert.Equal(first.ConversationId, second.ConversationId);
			Assert.NotEqual(first.Session.SessionId, second.Session.SessionId);
			var resumed = await chat.Services.GetChatEvents(AnnaId);
			Assert.Contains(resumed, e => e.EventType == ChatEventType.QueueEnter);
			Assert.DoesNotContain(resumed, e => e.EventType == ChatEventType.Message);

			var listed = await chat.Services.GetConversations(AnnaId, true);
			Assert.Contains(listed, c => c.ConversationId == first.ConversationId && c.ChatEvents.Any(e => e.EventType == ChatEventType.Message));
		}

		[Fact]
		public async Task APasswordResetTokenComesBackToTheCaller()
		{
			var (client, _) = await Registered();
			string token = await client.Session.GetPasswordResetToken("ben.walker@northwind-energy.com");
			lock (AppRun.Store.Lock)
				Assert.Equal("ben.walker@northwind-energy.com", AppRun.Store.ResetTokens[token].UserName);
		}

		/// <summary>The agent's end of a chat prints the chatsurvey push; read as the app reads it, it names the survey the server offered.</summary>
		[Fact]
		public async Task AnEndedChatPrintsTheSurveyPushThatNamesItsSurvey()
		{
			var (client, _) = await Registered();
			await Login(client, Anna, "Travel2024!");
			var chat = new SELLATIAChatClient(() => client.Session.GetUserAccessToken());
			await chat.Services.InitiateOrConnectToConversation(Request());
			string conversation = chat.GetCurrentSessionInfo().ConversationId;

			AppRun.Agent("/end");
			string printed = AppRun.Store.Outbox.Last();
			Assert.StartsWith("PUSH to Anna Traveller: ", printed);
			var push = Newtonsoft.Json.JsonConvert.DeserializeObject<PushNotificationPayload>(printed.Substring("PUSH to Anna Traveller: ".Length));
			Assert.Equal(("chatsurvey", conversation), (push.GetQueryParamValue("category"), push.GetQueryParamValue("conversationId")));
			Assert.True(await chat.Services.SubmitSurvey(AnnaId, new SurveyDetail { ConversationId = conversation, SurveyId = push.GetQueryParamValue("surveyId"), Rating = "4" }));
		}

		[Fact]
		public async Task RefusedChatCallsBecomeTheirExceptions()
		{
			var (client, _) = await Registered();
			await Login(client, "ben.walker@northwind-energy.com", "Northwind2024!");
			var chat = new SELLATIAChatClient(() => client.Session.GetUserAccessToken());

			// As LocalDataRepo.SynchronizeConversations expects when the user never chatted.
			var none = await Assert.ThrowsAnyAsync<ChatException>(() => chat.Services.GetConversations("500002", false));
			Assert.Equal("E0001252", none.ErrorCode);

			await Assert.ThrowsAsync<MissingParameterException>(() => chat.Services.SendChatMessage("Hello", "500002"));

			var stranger = new SELLATIAChatClient(() => Task.FromResult("not-a-token"));
			Assert.Equal(HttpStatusCode.Unauthorized, (await Assert.ThrowsAsync<AuthenticationException>(() => stranger.Services.CheckAgentAvailability("500002"))).HttpStatusCode);

			// Anna's conversations are not Ben's.
			await Assert.ThrowsAsync<AuthenticationException>(() => chat.Services.GetConversations(AnnaId, false));

			// After logout the client holds a device token again, which chat refuses.
			Assert.True(await client.Session.LogoutUser());
			Assert.Equal(AccessTokenType.DeviceToken, client.AccessTokenType);
			await Assert.ThrowsAsync<AuthenticationException>(() => chat.Services.GetConversations("500002", false));
		}
	}
}
