/*
 * Runs one live chat conversation at a time. SetupConversation builds a request from cached
 * profile, device and location data and asks the chat SDK to start or join a conversation. It then
 * stores the conversation and sends a StartChatPolling message. PollServiceForChatEvents repeats
 * while isPollingRequire is true: it fetches events every two seconds, records server ids once an
 * agent connects, broadcasts events through MessagingCenter, raises local notifications, and
 * caches selected events. LiveChatConversation, isPollingRequire, PollingRunning and
 * waitingForAgent are shared by all these methods, and EndLiveChatConversation resets all of them
 * so the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELLATIA.MobileSDK.Chat.Model;
using SELLATIA.MobileSDK.Chat;
using Newtonsoft.Json;
using SELLATIA.MobileSDK.Common;
using Xamarin.Forms;
using System.Threading;
using Newtonsoft.Json.Linq;
using SELLATIA.MobileSDK.Model;
using AssistanceApp.Services;
using Analytics = AssistanceApp.Services.Analytics;

namespace AssistanceApp
{
	public class ChatService
	{
		/// <summary>
		/// Message name shared by NotifyEventObservers and the subscribe and unsubscribe methods;
		/// all three must use the same string or subscribers receive nothing.
		/// </summary>
		const string MESSAGE_NEW_EVENTS = "newevents";
		private static ChatService _instance;
		/// <summary>
		/// Lets SubscribeForChatEvents register each object only once, so one object is never
		/// subscribed to MessagingCenter twice.
		/// </summary>
		private List<object> Subscribers = new List<object>();

		/// <summary>
		/// Set by StartAgentWaitingTimer and cleared by an Established event or
		/// EndLiveChatConversation; while it is true, SaveSessionInfo stores nothing.
		/// </summary>
		public bool waitingForAgent = false;

		private ChatService ()
		{
		}

		/// <summary>
		/// Created lazily on first access; the private constructor forces every caller through this
		/// property.
		/// </summary>
		public static ChatService Instance {
			get {
				if (_instance == null) {
					_instance = new ChatService ();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Loop condition for PollServiceForChatEvents; clearing it stops the loop after the
		/// current pass and its delay.
		/// </summary>
		public bool isPollingRequire { get; set; }
		/// <summary>
		/// Keeps StartChatPolling from being sent twice; only EndLiveChatConversation resets it.
		/// </summary>
		public bool PollingRunning { get; private set; }
		public SELLATIA.MobileSDK.Chat.Model.Conversation LiveChatConversation { get; private set;}
		/// <summary>
		/// True while a conversation object exists but has no server id yet, which the Established
		/// handling in the polling loop fills in; UpdateAnalytics uses it to choose "New Case" or
		/// "Existing Case".
		/// </summary>
		public bool IsIncompleteConversation
		{
			get
			{
				return LiveChatConversation != null && string.IsNullOrEmpty (LiveChatConversation.ConversationId);
			}
		}
		public bool InLiveChat {
			get {
				return LiveChatConversation != null;
			}
		}

		/// <summary>
		/// Both append helpers drop events when no conversation is active, and they create the
		/// event list on first use.
		/// </summary>
		void AddChatEvents(List<SELLATIA.MobileSDK.Chat.Model.ChatEvent> events)
		{
			if (!InLiveChat)
				return;
			if (LiveChatConversation.ChatEvents == null)
				LiveChatConversation.ChatEvents = new List<SELLATIA.MobileSDK.Chat.Model.ChatEvent> ();
			LiveChatConversation.ChatEvents.AddRange (events);
		}
		public void AddChatEvent(SELLATIA.MobileSDK.Chat.Model.ChatEvent chatEvent)
		{
			if (!InLiveChat)
				return;
			if (LiveChatConversation.ChatEvents == null)
				LiveChatConversation.ChatEvents = new List<SELLATIA.MobileSDK.Chat.Model.ChatEvent> ();
			LiveChatConversation.ChatEvents.Add (chatEvent);
		}

		/// <summary>
		/// Replaces the current conversation even when polling already runs; the running loop picks
		/// up the new object on its next pass, and only the first call sends StartChatPolling.
		/// </summary>
		public void StartPollingForConversation(SELLATIA.MobileSDK.Chat.Model.Conversation conversation)
		{
			LogManager.ShowDebug ("StartPollingForConversation: 1");
			LiveChatConversation = conversation;
			isPollingRequire = true;
			if (!PollingRunning) {
				MessagingCenter.Send (new StartChatPollingTaskMessage (), "StartChatPolling");
				PollingRunning = true;
				LogManager.ShowDebug ("StartPollingForConversation: 2");
			}
		}

		// Setup 

		public async Task<bool> SetupConversation(Conversation conversation, bool consentInfo)
		{
			// Any failure while building the request or contacting the service is logged and
			// returns false, and polling is not started.
			try {
				var dataService = Service.SELLATIAMobileChatClient.Services;

				var conversationRequest = await CreateConversationRequest (conversation, consentInfo);

				await dataService.InitiateOrConnectToConversation (conversationRequest);

				Instance.StartPollingForConversation (conversation);

				return true;
			}
			catch(Exception ex)
			{
				LogManager.LogException (ex, "Error Initiating Chat " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Reads CurrentUser, Profile and both names directly, so all of them must be non-null
		/// here.
		/// </summary>
		async Task<ConversationRequest> CreateConversationRequest(Conversation conversation, bool consentInfo)
		{
			var settings = Service.LocalCache.Settings;

			var conversationRequest = new ConversationRequest ();
			conversationRequest.MembershipId = settings.CurrentUser.MembershipNumber.Trim ();

			if (conversation != null)
				conversationRequest.ConversationId = conversation.ConversationId; 

			var individual = new SELLATIA.MobileSDK.Chat.Model.Individual ();
			individual.UniversalId = settings.IndividualID; 
			// Names are capped at 40 characters; a 45-character first name keeps its first 40.
			individual.FirstName = settings.CurrentUser.Profile.FirstName.Length > 40 ? settings.CurrentUser.Profile.FirstName.Substring(0, 40) : settings.CurrentUser.Profile.FirstName;
			individual.LastName = settings.CurrentUser.Profile.LastName.Length > 40 ? settings.CurrentUser.Profile.LastName.Substring(0, 40) : settings.CurrentUser.Profile.LastName;
			var country = Service.LocalCache.GetCountry (settings.CurrentUser.Profile.CountryOfResidence);
			// Uses the country's chat-specific name when it is set and falls back to CountryName
			// when it is null or empty.
			individual.Country = !string.IsNullOrEmpty (country.ChatCountry) ? country.ChatCountry : country.CountryName;

			individual.Email = settings.CurrentUser.Profile.EmailAddress;
			individual.Phone = $"{settings.CurrentUser.Profile.MobileNumberCountryCode} {settings.CurrentUser.Profile.MobileNumber}";
			individual.Language = "English";
			individual.City = "NA";
			individual.Street = "NA";


			conversationRequest.Individual = individual;
			conversationRequest.Consent = consentInfo;
			conversationRequest.DeviceId = settings.DeviceId.ToString();
			conversationRequest.DeviceNotificationSetting = Service.LocalCache.Settings.LocationBasedAlerts ? "ON" : "OFF";
			conversationRequest.ScreenResolution = App.XDevice.Display.Width.ToString () + "x" + App.XDevice.Display.Height.ToString ();
			conversationRequest.UserAgent = Xamarin.Forms.Device.RuntimePlatform;

			// Location is only tried when the service is enabled; an exception is logged and the
			// request is still returned, without coordinates.
			if (await Service.LocationService.IsEnabledAsync())
			{
				try
				{
					var locationGeoPoint = await Service.LocationService.GetCurrentLocation(true);
					if(locationGeoPoint != null)
					{
						conversationRequest.GeoLocationLatitude = locationGeoPoint.Latitude;
						conversationRequest.GeoLocationLongitude = locationGeoPoint.Longitude;
					}
				}
				catch(Exception e) {
					LogManager.ShowDebug (e.StackTrace);
				}
			}
			return conversationRequest;
		}

		/// <summary>
		/// Sends the stop message before clearing state, then resets both flags so a later
		/// StartPollingForConversation sends StartChatPolling again.
		/// </summary>
		public void EndLiveChatConversation()
		{
			waitingForAgent = false;
			LogManager.ShowDebug ("End current Conversation ");

			MessagingCenter.Send (new StopChatPollingTaskMessage (), "StopChatPolling");
			LiveChatConversation = null;

			ClearSessionInfo ();

			PollingRunning = false;
			isPollingRequire = false;
		}

		public void StartAgentWaitingTimer()
		{
			waitingForAgent = true;
			// One-shot timer: WaitTimerCallback returns false, so Device.StartTimer does not
			// repeat it after 20 seconds.
			Device.StartTimer (TimeSpan.FromSeconds (20), WaitTimerCallback);
		}

		bool WaitTimerCallback()
		{
			LogManager.ShowDebug ("Wait timer callback.... {0}", waitingForAgent);
			// If no agent has connected and the chat is still active, subscribers receive a
			// synthetic QueueUpdate with a fixed position; it is not added to the conversation or
			// cached.
			if (waitingForAgent && InLiveChat) {
				var events = new List<SELLATIA.MobileSDK.Chat.Model.ChatEvent> ();
				events.Add(new SELLATIA.MobileSDK.Chat.Model.ChatEvent{ EventType = ChatEventType.QueueUpdate, Details = JObject.FromObject (new ChatQueueUpdate{QueuePosition=8888})});
				NotifyEventObservers (events);
			}
			return false;
		}

		// Chat session manager 

		public void SaveSessionInfo()
		{
			if (waitingForAgent)
				return;
			// Stores the SDK session info, stamped with the current conversation id and UTC time,
			// only when both the session and a conversation exist.
			var sessionInfo = Service.SELLATIAMobileChatClient.GetCurrentSessionInfo ();

			if (sessionInfo != null && InLiveChat) {
				sessionInfo.ConversationId = LiveChatConversation.ConversationId;
				sessionInfo.LastUpdatedTime = DateTime.UtcNow;
				Service.LocalCache.Settings.ChatSessionInfo = sessionInfo;
			}
		}

		public void ClearSessionInfo()
		{
			Service.LocalCache.Settings.ChatSessionInfo = null;
		}

		// Polling Task 

		public async Task PollServiceForChatEvents(CancellationToken token)
		{
			// Cancellation is checked only once, before the loop; after that only isPollingRequire
			// ends polling.
			token.ThrowIfCancellationRequested ();

			while (isPollingRequire) {

				try {
					LogManager.ShowDebug ("Polling data from server .. ");

					// EndLiveChatConversation clears isPollingRequire, so the while condition
					// fails at its next check.
					if (LiveChatConversation == null) {
						LogManager.ShowDebug ("No ongoing conversation found.. Stopping loop.. ");
						EndLiveChatConversation ();
					}

					// Events are requested by individual id, not by conversation id.
					var newEvents = await Service.SELLATIAMobileChatClient.Services.GetChatEvents (Service.LocalCache.Settings.IndividualID);

					SaveSessionInfo ();

					if (newEvents != null && newEvents.Count > 0) {
						// Only the first Established event in a batch is used; it copies the
						// server's conversation id, agent and case number into the local
						// conversation, saves it, and ends the agent wait.
						var evt = newEvents.Find(obj => (obj.EventType == ChatEventType.Established));
						if (evt != null) {
							waitingForAgent = false;

							var established = evt.GetEventDetailAsObject<ChatEstablished> ();

							LiveChatConversation.ConversationId = established.ConversationId;
							LiveChatConversation.CreatedDate = DateTime.Now;
							LiveChatConversation.AgentId=established.AgentId;
							LiveChatConversation.CaseNumber=established.CaseNumber;
							Service.LocalCache.UpdateConversation (LiveChatConversation);
						}

						// Subscribers and the in-memory list receive the batch before the End
						// check below, so a batch containing End is still delivered and cached
						// before the conversation is cleared.
						NotifyEventObservers (newEvents);
						AddChatEvents (newEvents);

						// Only these event types are cached; queue updates, custom events and
						// other types reach subscribers but are not stored.
						Service.LocalCache.InsertNewEvent (LiveChatConversation.ConversationId, newEvents.FindAll(obj => (obj.EventType == ChatEventType.Message 
							|| obj.EventType == ChatEventType.End
							|| obj.EventType == ChatEventType.AddParticipantRequest
							|| obj.EventType == ChatEventType.Established
							|| obj.EventType == ChatEventType.ParticipantAdded
							|| obj.EventType == ChatEventType.ParticipantRemoved)));

						if (newEvents.Find (obj => obj.EventType == ChatEventType.End || obj.EventType == ChatEventType.QueueExit) != null) {
							EndLiveChatConversation ();
						}

						UpdateAnalytics (LiveChatConversation, newEvents);
					}
				} catch (AuthenticationException ex) {

					LogManager.ShowDebug (ex.Message);

					EndLiveChatConversation ();

					var events = new List<ChatEvent> ();
					events.Add(new SELLATIA.MobileSDK.Chat.Model.ChatEvent{ EventType = ChatEventType.End, Details = JObject.FromObject (new ChatEnd{Reason="Session"})});
					NotifyEventObservers (events);
					Service.AnalyticsService.Track_App_Event (Analytics.EventCategory.CATEGORY_Chat, "Chat Ended", "Session Timeout Server");

				} catch(Exception ex) {
					// Any other exception is only logged, and polling continues after the delay.
					LogManager.LogException (ex, "CHAT UNKNOWN EXCEPTION " + ex.ToString ());
				}
				// The two-second wait also follows failed passes.
				await Task.Delay (TimeSpan.FromSeconds (2));
			}
		}

		/// <summary>
		/// Maps each event type to analytics calls; any exception is logged here, so analytics
		/// errors never reach the polling loop.
		/// </summary>
		void UpdateAnalytics(SELLATIA.MobileSDK.Chat.Model.Conversation conversation, List<SELLATIA.MobileSDK.Chat.Model.ChatEvent> events)
		{
			try
			{
				foreach (var evt in events)
				{
					switch (evt.EventType)
					{
					case ChatEventType.QueueUpdate:
						var queueUpdate = evt.GetEventDetailAsObject<ChatQueueUpdate>();
						// Positions of zero or below are not tracked.
						if (queueUpdate.QueuePosition > 0)
							Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Chat, evt.EventType.ToName(), queueUpdate.QueuePosition.ToString());
						break;
					case ChatEventType.QueueEnter:
						// Starts the timer that a later QueueExit or Established event reports as
						// "QUEUE Time".
						Service.AnalyticsService.StartTimer();
						break;
					case ChatEventType.QueueExit:
					case ChatEventType.Established:
						// Both types record the case label; QueueExit also records the reason from
						// its ChatEnd details.
						Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Chat, evt.EventType.ToName(), Instance.IsIncompleteConversation? "New Case" : "Existing Case");
						if (evt.EventType == ChatEventType.QueueExit)
						{
							var chatEnd = evt.GetEventDetailAsObject<ChatEnd>();
							var endReason = chatEnd.Reason;
							Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Chat, evt.EventType.ToName(), endReason);
						}
						Service.AnalyticsService.Track_AppTimed_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Background, "QUEUE Time", evt.EventType.ToName());
						LogManager.ShowDebug("CHAT - Exiting Queue - {0}", evt.EventType.ToName());
						break;
					// These types produce no analytics; every type not named in any case is
					// tracked by its name.
					case ChatEventType.ParticipantDisconnect:
					case ChatEventType.Material:
					case ChatEventType.Close:
					case ChatEventType.Message:
					case ChatEventType.ParticipantAdded:
					case ChatEventType.ParticipantRemoved:
					case ChatEventType.CustomEvent:
						break;
					default:
						Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_Chat, evt.EventType.ToName());
						LogManager.ShowDebug("CHAT - Analytics Tracker: {0}", evt.EventType.ToName());
						break;
					}
				}
			}
			catch(Exception ex) {
				LogManager.LogException (ex, "CHAT Analytics error " + ex.ToString ());
			}
		}

		/// <summary>
		/// Outgoing message from the current user, sent under the Phrase_Me name and marked read by
		/// default.
		/// </summary>
		public ChatEvent CreateChatMessageEvent(string message, bool isRead = true)
		{
			return new SELLATIA.MobileSDK.Chat.Model.ChatEvent {
				EventType = ChatEventType.Message, 
				Details = JObject.FromObject (new SELLATIA.MobileSDK.Chat.Model.ChatMessage {Text=message, SenderName=Phrases.Phrase_Me, UserId = Service.LocalCache.CurrentUser.MembershipNumber}),
				Timestamp = DateTime.UtcNow,
				IsRead = isRead
			};
		}

		/// <summary>
		/// Wraps any object as the details of a Message event, marked unread by default.
		/// </summary>
		public ChatEvent CreateChatEvent(object objEvent, bool isRead = false)
		{
			return new SELLATIA.MobileSDK.Chat.Model.ChatEvent {
				EventType = ChatEventType.Message, 
				Details = JObject.FromObject(objEvent),
				Timestamp = DateTime.UtcNow,
				IsRead = isRead
			};
		}

		/// <summary>
		/// A null metadata argument is serialized as an empty CustomEventMetaData, so Details is
		/// never null.
		/// </summary>
		public ChatEvent CreateSystemMessageEvent(string message, CustomEventMetaData metadata = null)
		{
			return new SELLATIA.MobileSDK.Chat.Model.ChatEvent {
				EventType = ChatEventType.CustomEvent, 
				DisplayMessage = message,
				Details = JObject.FromObject(metadata ?? (metadata = new CustomEventMetaData {})),
				Timestamp = DateTime.UtcNow
			};
		}

		// Observer Patten

		bool IsAsyncParallelForegroundQueueActive = false;
		/// <summary>
		/// Raises local notifications only when the app is in the background or the user is not in
		/// the chat screen, and only for Message events; the MessagingCenter broadcast to all
		/// subscribers happens every time.
		/// </summary>
		void NotifyEventObservers(List<SELLATIA.MobileSDK.Chat.Model.ChatEvent> events)
		{
						LogManager.ShowDebug ("Current subscriber are {0}", Subscribers.Count);

            var chatSubscriber = Subscribers.Find (obj => obj is Page_Chat || obj is Page_ChatHome);

            if (!App.InForeground || !Service.LocalCache.CurrentlyInChat)
            {
                LogManager.ShowDebug("Send local notification for chat message.");
                foreach(var chatEvent in events.Where(s => s.EventType == ChatEventType.Message)) {
                    // Uses LiveChatConversation's id, so an active conversation is needed whenever
                    // the batch contains a Message event.
                    SendLocalNotificationOfMessage(LiveChatConversation.ConversationId, chatEvent);
                }

            }
            MessagingCenter.Send<ChatService, List<SELLATIA.MobileSDK.Chat.Model.ChatEvent>> (this, MESSAGE_NEW_EVENTS, events);
		}

        /// <summary>
        /// Reads the message text from the event details, packs category, local time, conversation
        /// id and a local flag into a JSON query string, and shows the notification on the main
        /// thread. It returns true before the notification is shown.
        /// </summary>
        public bool SendLocalNotificationOfMessage(string conversationId, ChatEvent chatEvent)
        {
            var message = chatEvent.GetEventDetailAsObject<ChatMessage>();

            string title = "New chat message";

            Dictionary<string, string> metaData = new Dictionary<string, string>();
            Dictionary<string, string> queryData = new Dictionary<string, string>();
            queryData.Add("category", "chatmessage");
            queryData.Add("date", DateTime.Now.ToString());
            queryData.Add("conversationId", conversationId);
            queryData.Add("isLocalNotification", "true");
            // Every chat notification uses the same notificationId value.
            metaData.Add("notificationId", "100");
            metaData.Add("message", message.Text);
            metaData.Add("query", Newtonsoft.Json.JsonConvert.SerializeObject(queryData));

            var localNotificationService = DependencyService.Get<ILocalNotificationService>();

            Device.BeginInvokeOnMainThread(() =>
            {
                localNotificationService.Show(title, message.Text, "ChatMessage", metaData);
                LogManager.ShowDebug("Sent Local Notification {0}", message.Text);
            });

            return true;
        }

        public void SubscribeForChatEvents(object subscriber, Action<ChatService, List<SELLATIA.MobileSDK.Chat.Model.ChatEvent>> action)
		{
			// A second call for an already registered subscriber is ignored, even when it passes a
			// different action.
			if (!Subscribers.Contains (subscriber)) {
				Subscribers.Add (subscriber);
				MessagingCenter.Subscribe<ChatService, List<SELLATIA.MobileSDK.Chat.Model.ChatEvent>> (subscriber, MESSAGE_NEW_EVENTS, action);
			}
		}
		public void UnsubscribeForChatEvents(object subscriber)
		{
			// Removes the object from both the local list and MessagingCenter, so it can subscribe
			// again later.
			Subscribers.Remove (subscriber);
			MessagingCenter.Unsubscribe<ChatService, List<SELLATIA.MobileSDK.Chat.Model.ChatEvent>> (subscriber, MESSAGE_NEW_EVENTS);
		}
	}
}
