/*
 * Wraps the Refit-generated chat API client. Each public method checks its arguments, awaits its
 * endpoint through Call, and maps the response to model objects. Call turns a Refit ApiException
 * into a chat SDK exception through ToChatException. Every request passes through
 * BearerTokenHandler, which asks the caller's getter for a token each time.
 * InitiateOrConnectToConversation must run first, or CurrentSessionInfo must be set from outside,
 * because GetChatEvents and SendChatMessage read the session and its sequence counters from
 * CurrentSessionInfo and update them in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Refit;
using SELLATIA.MobileSDK.Chat.Extensions;
using SELLATIA.MobileSDK.Chat.Model;

namespace SELLATIA.MobileSDK.Chat
{
	/// <summary>
	/// The chat calls, made through IChatAPIEndpoints. A refused call is thrown as a chat
	/// SELLATIAMobileException (see ToChatException).
	/// </summary>
	public class ChatDataService
	{
		/// <summary>
		/// The Refit proxy is built once in the constructor and shared by every call below.
		/// </summary>
		readonly IChatAPIEndpoints api;

		internal ChatDataService(Func<Task<string>> getAccessToken)
		{
			// The getter is stored, not called, so the handler fetches a token when each request
			// is sent rather than once here.
			api = RestService.For<IChatAPIEndpoints>(URLS.RestAPIServer, new RefitSettings
			{
				ContentSerializer = new NewtonsoftJsonContentSerializer(),
				HttpMessageHandlerFactory = () => new BearerTokenHandler(getAccessToken)
			});
		}

		/// <summary>
		/// Replaced whole by InitiateOrConnectToConversation, updated in place by GetChatEvents and
		/// SendChatMessage, and read or replaced by SELLATIAChatClient.
		/// </summary>
		internal SessionInfo CurrentSessionInfo { get; set; }

		public async Task<bool> CheckAgentAvailability(string universalId)
		{
			universalId.AssertIsNotNullOrEmpty(nameof(universalId));
			var response = await Call(api.CheckAgentAvailability(universalId));
			// An empty response counts as "no agent" rather than as an error.
			return response != null && response.IsAvailable;
		}

		/// <summary>
		/// Starts a conversation (POST) or, when the request names one, reconnects to it (PUT). The
		/// returned session becomes the current one, with fresh sequences.
		/// </summary>
		public async Task InitiateOrConnectToConversation(ConversationRequest conversationRequest)
		{
			conversationRequest.AssertIsNotNull(nameof(conversationRequest));
			conversationRequest.Individual.AssertIsNotNull(nameof(conversationRequest.Individual));
			var universalId = conversationRequest.Individual.UniversalId;
			// A null or empty ConversationId starts a new conversation; any other value
			// reconnects. Only the chosen endpoint is called.
			var response = await Call(string.IsNullOrEmpty(conversationRequest.ConversationId)
				? api.InitiateConversation(universalId, conversationRequest)
				: api.ConnectToConversation(universalId, conversationRequest));
			// A null response still replaces the current session, with a null Session, so later
			// message calls throw MissingParameterException from CurrentSession.
			CurrentSessionInfo = new SessionInfo { Session = response?.Session, ConversationId = response?.ConversationId, LastUpdatedTime = DateTime.UtcNow };
		}

		public async Task<List<Conversation>> GetConversations(string universalId, bool includeMessages)
		{
			universalId.AssertIsNotNullOrEmpty(nameof(universalId));
			// The flag goes to the server as the literal text "true" or "false".
			var response = await Call(api.GetConversations(universalId, includeMessages ? "true" : "false"));
			// Returns an empty list, never null, when the response or its list is missing.
			return response?.Conversations?.Select(ToConversation).ToList() ?? new List<Conversation>();
		}

		public async Task<Conversation> GetConversationDetails(string universalId, string conversationId)
		{
			universalId.AssertIsNotNullOrEmpty(nameof(universalId));
			conversationId.AssertIsNotNullOrEmpty(nameof(conversationId));
			var response = await Call(api.GetConversation(conversationId, universalId));
			// Unlike GetConversations, an empty response here is an error rather than an empty
			// result.
			if (response == null)
				throw new NotFoundException("Conversation " + conversationId + " not found");
			return ToConversation(response);
		}

		/// <summary>
		/// New events of the current session. Sends the sequence the previous call returned (-1 at
		/// first) and keeps the one returned now for the next call.
		/// </summary>
		public async Task<List<ChatEvent>> GetChatEvents(string universalId)
		{
			universalId.AssertIsNotNullOrEmpty(nameof(universalId));
			var sessionInfo = CurrentSession();
			var session = sessionInfo.Session;
			var response = await Call(api.GetMessages(session.SessionId, session.SessionToken, session.SessionKey, sessionInfo.MessageSequence, universalId));
			// The sequence is left unchanged, so the next poll asks again from the same point.
			if (response == null)
				return new List<ChatEvent>();
			// For example, a first call sends -1; if the server answers with 17, the next call
			// sends 17.
			sessionInfo.MessageSequence = response.Sequence;
			// A missing event list becomes empty, and each event is rebuilt from its type and
			// details.
			return (response.ChatEvents ?? new List<ChatEvent>()).Select(e => new ChatEvent(e.EventType, e.Details)).ToList();
		}

		/// <summary>
		/// Sends a message with the current session's sequence (2 at first), which goes up by one
		/// after each accepted message.
		/// </summary>
		public async Task<bool> SendChatMessage(string message, string universalId)
		{
			universalId.AssertIsNotNullOrEmpty(nameof(universalId));
			var sessionInfo = CurrentSession();
			var session = sessionInfo.Session;
			// When Call throws, the increment below is skipped, so the sequence only advances
			// after an accepted message: 2, then 3 after one success.
			await Call(api.SendMessage(session.SessionId, session.SessionToken, session.SessionKey, sessionInfo.Sequence, new PostMessageRequest { Text = message }, universalId));
			sessionInfo.Sequence++;
			// Always true; a refused send arrives as an exception instead.
			return true;
		}

		public async Task UploadFile(string universalId, string conversationId, string fileName, Stream stream)
		{
			universalId.AssertIsNotNullOrEmpty(nameof(universalId));
			stream.AssertIsNotNull(nameof(stream));
			// The caller keeps ownership of the stream; nothing here disposes it.
			await Call(api.UploadFileToCase(universalId, conversationId, fileName, new StreamPart(stream, fileName)));
		}

		public async Task<bool> SubmitSurvey(string universalId, SurveyDetail surveyDetail)
		{
			universalId.AssertIsNotNullOrEmpty(nameof(universalId));
			surveyDetail.AssertIsNotNull(nameof(surveyDetail));
			await Call(api.SubmitSurvey(universalId, surveyDetail));
			return true;
		}

		SessionInfo CurrentSession()
		{
			// Both a missing SessionInfo and one without a Session are rejected.
			if (CurrentSessionInfo?.Session == null)
				throw new MissingParameterException("No chat session: start or connect to a conversation first");
			return CurrentSessionInfo;
		}

		static async Task<T> Call<T>(Task<T> call)
		{
			try
			{
				// Only ApiException is translated; other failures, such as network errors,
				// propagate unchanged.
				return await call.ConfigureAwait(false);
			}
			catch (ApiException ex)
			{
				throw ToChatException(ex);
			}
		}

		/// <summary>
		/// Maps a refused call by the body's errorCode, then by status; a body code always ends up in
		/// ErrorCode.
		/// </summary>
		static SELLATIAMobileException ToChatException(ApiException ex)
		{
			LogManager.ShowDebug("Chat call {0} {1} refused: {2} {3}", ex.HttpMethod, ex.Uri, (int)ex.StatusCode, ex.Content);
			JObject body = null;
			try
			{
				// A null body is parsed as empty text, which throws. That exception, and one for
				// any body that isn't a JSON object, is swallowed, so body stays null.
				body = JObject.Parse(ex.Content ?? "");
			}
			catch (JsonException)
			{
			}
			var code = (string)body?["errorCode"];
			// The message falls back to the raw body and then to the exception's own message.
			var message = (string)body?["message"] ?? ex.Content;
			if (string.IsNullOrEmpty(message))
				message = ex.Message;

			SELLATIAMobileException result;
			switch (code)
			{
				case SELLATIAMobileChatErrorCodes.InvalidChatSessionException:
					result = new InValidChatSessionException(message);
					break;
				case SELLATIAMobileChatErrorCodes.InvalidSessionException:
				case SELLATIAMobileChatErrorCodes.InvalidTokenException:
				case SELLATIAMobileChatErrorCodes.TokenNotFoundException:
					result = new InValidSessionException(message);
					break;
				case SELLATIAMobileChatErrorCodes.AuthenticationException:
				case SELLATIAMobileChatErrorCodes.AccessDeniedException:
					result = new AuthenticationException(message);
					break;
				default:
					if (ex.StatusCode == HttpStatusCode.Unauthorized || ex.StatusCode == HttpStatusCode.Forbidden)
						result = new AuthenticationException(message);
					else if (code == SELLATIAMobileChatErrorCodes.MissingRequestParameterException)
						result = new MissingParameterException(message);
					else if (code == SELLATIAMobileChatErrorCodes.NotFoundException)
						result = new NotFoundException(message);
					else
						result = new HTTPException(message, string.IsNullOrEmpty(code) ? SELLATIAMobileChatErrorCodes.UnknownException : code, ex.StatusCode);
					break;
			}
			// This overrides the subclass's code. An InvalidTokenException body yields an
			// InValidSessionException whose ErrorCode is the InvalidToken code.
			if (!string.IsNullOrEmpty(code))
				result.ErrorCode = code;
			result.HttpStatusCode = ex.StatusCode;
			return result;
		}

		static Conversation ToConversation(GetConversationResponse response)
		{
			// Missing transcripts count as none, giving no events.
			var transcripts = response.Transcripts ?? new List<GetConversationResponse.Transcript>();
			return new Conversation
			{
				ConversationId = response.ConversationId,
				Status = response.Status,
				CaseNumber = response.CaseNumber,
				NewCaseId = response.NewCaseId,
				Subject = response.Subject,
				CloseDate = response.CloseDate,
				CreatedDate = response.CreatedDate,
				Surveys = response.Surveys,
				ChatEvents = transcripts.Where(t => t.ChatEvents != null).SelectMany(t => t.ChatEvents).Select(e => new ChatEvent(e.EventType, e.Details)).ToList(),
				LastTranscriptEndTime = transcripts.Select(t =>
				{
					DateTime end;
					// An EndTime that is missing or unparsable counts as default(DateTime).
					// DefaultIfEmpty lets a conversation with no transcripts get that default
					// instead of Max throwing.
					return DateTime.TryParse(t.EndTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out end) ? end : default(DateTime);
				}).DefaultIfEmpty().Max()
			};
		}

		/// <summary>
		/// Puts the user access token on each request; IChatAPIEndpoints declares no Authorization
		/// header, so Refit's own token getter would never be used.
		/// </summary>
		class BearerTokenHandler : DelegatingHandler
		{
			readonly Func<Task<string>> getAccessToken;

			/// <summary>
			/// The inner HttpClientHandler is what actually sends each request after this handler
			/// has set the header.
			/// </summary>
			public BearerTokenHandler(Func<Task<string>> getAccessToken) : base(new HttpClientHandler())
			{
				this.getAccessToken = getAccessToken;
			}

			protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				// The getter is awaited on every request, so a token refreshed between calls is
				// picked up.
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getAccessToken().ConfigureAwait(false));
				return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			}
		}
	}
}
