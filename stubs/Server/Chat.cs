// Replacement server (stands in for the maker's live-chat API under /api/exp). The agent's side is
// typed at the server's console (AgentLine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Chat.Model;

namespace AssistanceServer
{
	public class ChatConversation
	{
		public string ConversationId;
		public string UniversalId;
		public string VisitorName;
		public string CaseNumber;
		public string Subject;
		public ConversationStatus Status;
		public string AgentId;
		public string AgentName;
		public DateTime CreatedDate;
		public DateTime? ClosedDate;
		public string SessionId;
		public string SessionToken;
		public string SessionKey;
		public bool SessionEnded;
		public List<ChatTranscript> Transcripts = new List<ChatTranscript>();
		public List<ChatEventRecord> Events = new List<ChatEventRecord>();
		public List<SurveyDetail> Surveys = new List<SurveyDetail>();
		/// <summary>
		/// Uploaded files are kept only in memory, keyed by name, so a second upload with the same
		/// name replaces the first one.
		/// </summary>
		public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	}

	public class ChatTranscript
	{
		public DateTime RequestTime;
		public DateTime? StartTime;
		public DateTime? EndTime;
	}

	public class ChatEventRecord
	{
		public int Sequence;
		public int Transcript;
		public ChatEventType EventType;
		public JObject Details;
		public DateTime Time;
		/// <summary>The visitor's own messages: kept in transcripts, not sent back when polled (the app shows them itself).</summary>
		public bool FromVisitor;
		/// <summary>
		/// This is the X-SEQUENCE header the app sent with its message. It is 0 when the header is
		/// missing or not a number.
		/// </summary>
		public int VisitorSequence;
	}

	public class Chat
	{
		readonly Store store;
		/// <summary>The conversation that console lines go to: the last one a session started in.</summary>
		ChatConversation Current;
		ServerData D => store.Data;

		public Chat(Store store)
		{
			this.store = store;
		}

		static string Time(DateTime t) => t.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

		/// <summary>The caller must carry a valid user token of the web API whose login owns the universal id.</summary>
		Account Caller(Call c, string universalId)
		{
			var token = Store.Valid(store.AccessTokens, c.Bearer);
			var user = token?.Type == AccessTokenType.UserToken ? store.User(token.UserName) : null;
			if (user == null)
				throw new Reply(401, "E0000004", "Chat needs a signed-in user's access token");
			if (string.IsNullOrEmpty(universalId) || (user.IndividualId != null && user.IndividualId != universalId))
				throw new Reply(403, "E0000006", "universal_id does not belong to the signed-in user");
			return user;
		}

		/// <summary>The caller's conversation of the given id; 404 with the given code when there is none.</summary>
		ChatConversation Own(Call c, string conversationId, string code)
		{
			Caller(c, c.Query("universal_id"));
			return D.Conversations.FirstOrDefault(x => x.ConversationId == conversationId && x.UniversalId == c.Query("universal_id"))
				?? throw new Reply(404, code, "Conversation not found");
		}

		ChatConversation BySession(Call c)
		{
			var headers = c.Headers;
			var conversation = D.Conversations.FirstOrDefault(x => x.SessionId != null && x.SessionId == headers["X-SESSION-ID"]);
			if (conversation == null || conversation.SessionToken != headers["X-SESSION-TOKEN"] || conversation.SessionKey != headers["X-SESSION-KEY"])
				throw new Reply(403, "E0000005", "Chat session unknown");
			Caller(c, conversation.UniversalId);
			return conversation;
		}

		void Add(ChatConversation conversation, ChatEventType type, object detail, bool fromVisitor = false, int visitorSequence = 0)
		{
			var now = DateTime.UtcNow;
			var details = detail == null ? new JObject() : JObject.FromObject(detail);
			details["timeStamp"] = Time(now);
			details["eventType"] = type.ToString();
			// Sequence counts from 1 across every session of the conversation. Transcript is the
			// index of the newest transcript, which is how Poll and Describe group events by
			// session.
			conversation.Events.Add(new ChatEventRecord
			{
				Sequence = conversation.Events.Count + 1,
				Transcript = conversation.Transcripts.Count - 1,
				EventType = type,
				Details = details,
				Time = now,
				FromVisitor = fromVisitor,
				VisitorSequence = visitorSequence
			});
		}

		void NewSession(ChatConversation conversation)
		{
			conversation.SessionId = Store.NewToken(8);
			conversation.SessionToken = Store.NewToken();
			conversation.SessionKey = Store.NewToken(8);
			conversation.SessionEnded = false;
			conversation.Status = ConversationStatus.New;
			conversation.Transcripts.Add(new ChatTranscript { RequestTime = DateTime.UtcNow });
			Add(conversation, ChatEventType.QueueEnter, null);
			var agent = D.Agents.FirstOrDefault(a => a.Available);
			if (agent != null)
				Establish(conversation, agent);
			else
			{
				// The queue position counts every conversation still New, including this one, so a
				// lone waiting visitor is told 1.
				Add(conversation, ChatEventType.QueueUpdate, new ChatQueueUpdate { QueuePosition = D.Conversations.Count(x => x.Status == ConversationStatus.New) });
			}
			Current = conversation;
		}

		void Establish(ChatConversation conversation, AgentRecord agent)
		{
			conversation.AgentId = agent.AgentId;
			conversation.AgentName = agent.Name;
			conversation.Status = ConversationStatus.Open;
			conversation.Transcripts.Last().StartTime = DateTime.UtcNow;
			Add(conversation, ChatEventType.Established, new ChatEstablished { AgentId = agent.AgentId, AgentName = agent.Name, ConversationId = conversation.ConversationId, CaseNumber = conversation.CaseNumber });
			store.Log("CHAT {0}: {1} joined the chat with {2}. Type a line to answer, /end to close.", conversation.ConversationId, agent.Name, conversation.VisitorName);
		}

		object ConversationReply(ChatConversation conversation) => new JObject
		{
			["StatusCode"] = "OK",
			["conversationId"] = conversation.ConversationId,
			["session"] = JObject.FromObject(new Session { SessionId = conversation.SessionId, SessionToken = conversation.SessionToken, SessionKey = conversation.SessionKey })
		};

		/// <summary>GET /agents: whether any agent can take a chat now.</summary>
		public object Agents(Call c)
		{
			Caller(c, c.Query("universal_id"));
			return new AgentsResponse { IsAvailable = D.Agents.Any(a => a.Available) };
		}

		/// <summary>POST /conversations: starts a conversation and its first session.</summary>
		public object Initiate(Call c)
		{
			var r = c.Body<ConversationRequest>();
			Caller(c, c.Query("universal_id"));
			// Ids follow the count of stored conversations: the third conversation gets CONV-1003
			// and case number 00070003.
			var number = D.Conversations.Count + 1;
			var conversation = new ChatConversation
			{
				ConversationId = "CONV-" + (1000 + number),
				CaseNumber = (70000 + number).ToString("D8"),
				UniversalId = c.Query("universal_id"),
				VisitorName = (r.Individual?.FirstName + " " + r.Individual?.LastName).Trim(),
				CreatedDate = DateTime.UtcNow
			};
			D.Conversations.Add(conversation);
			// Consent only allows sharing the chat's personal and health data; a visitor who denies it still chats.
			store.Log("CHAT {0}: new conversation from {1} ({2}, {3}) at {4},{5}, consent {6}", conversation.ConversationId, conversation.VisitorName, r.Individual?.Email, r.Individual?.Country, r.GeoLocationLatitude, r.GeoLocationLongitude, r.Consent);
			NewSession(conversation);
			return ConversationReply(conversation);
		}

		/// <summary>PUT /conversations: a new session in an existing conversation of the caller.</summary>
		public object Connect(Call c)
		{
			var conversation = Own(c, c.Body<ConversationRequest>().ConversationId, "E0001251");
			store.Log("CHAT {0}: {1} reconnected", conversation.ConversationId, conversation.VisitorName);
			NewSession(conversation);
			return ConversationReply(conversation);
		}

		JObject Describe(ChatConversation x, bool events) => new JObject
		{
			["conversationId"] = x.ConversationId,
			["status"] = x.Status.ToString(),
			["caseNumber"] = x.CaseNumber,
			["newCaseId"] = x.CaseNumber,
			["subject"] = x.Subject,
			["closedDate"] = x.ClosedDate == null ? null : Time(x.ClosedDate.Value),
			["createdDate"] = x.CreatedDate,
			["transcripts"] = new JArray(x.Transcripts.Select((t, i) => new JObject
			{
				["requestTime"] = Time(t.RequestTime),
				["startTime"] = t.StartTime == null ? null : Time(t.StartTime.Value),
				["endTime"] = Time(t.EndTime ?? x.Events.Where(e => e.Transcript == i).Select(e => e.Time).DefaultIfEmpty(t.RequestTime).Max()),
				["chatEvents"] = new JArray(x.Events.Where(e => events && e.Transcript == i).Select(e => new JObject { ["eventType"] = e.EventType.ToString(), ["details"] = e.Details }))
			})),
			["surveys"] = JArray.FromObject(x.Surveys)
		};

		/// <summary>GET /conversations: the caller's conversations, or the one of a session.</summary>
		public object List(Call c)
		{
			var universalId = c.Query("universal_id");
			Caller(c, universalId);
			var mine = D.Conversations.Where(x => x.UniversalId == universalId).ToList();
			var sessionId = c.Query("conversationSessionId");
			if (sessionId != null)
				return Describe(mine.FirstOrDefault(x => x.SessionId == sessionId) ?? throw new Reply(404, "E0000005", "Chat session unknown"), true);
			if (mine.Count == 0)
				throw new Reply(404, "E0001252", "CONTACT NOT FOUND.");
			return new JObject { ["StatusCode"] = "OK", ["universalId"] = universalId, ["conversations"] = new JArray(mine.Select(x => Describe(x, c.Query("getEvents") == "true"))) };
		}

		/// <summary>GET /conversations/{id}: one conversation with all its events.</summary>
		public object One(Call c)
		{
			return Describe(Own(c, c.Path[0], "E0000008"), true);
		}

		/// <summary>POST /messages: the visitor's message in the session's conversation.</summary>
		public object Send(Call c)
		{
			var conversation = BySession(c);
			if (conversation.SessionEnded)
				throw new Reply(410, "E0001353", "The chat session has ended");
			var text = JObject.Parse(c.Raw ?? "{}")["text"]?.ToString();
			if (string.IsNullOrEmpty(text))
				throw new Reply(400, "E0000028", "Message text missing");
			int.TryParse(c.Headers["X-SEQUENCE"], out var sequence);
			conversation.Subject ??= text.Length > 60 ? text.Substring(0, 60) : text;
			Add(conversation, ChatEventType.Message, new ChatMessage { UserId = conversation.UniversalId, ChatMessageSender = "Visitor", SenderName = conversation.VisitorName, Text = text }, true, sequence);
			store.Log("CHAT {0} #{1} {2}: {3}", conversation.ConversationId, sequence, conversation.VisitorName, text);
			return "true";
		}

		/// <summary>GET /messages: the events after the sequence number the app already has.</summary>
		public object Poll(Call c)
		{
			var conversation = BySession(c);
			if (!int.TryParse(c.Headers["X-MESSAGES-SEQUENCE"], out var after))
				after = -1;
			// Only the current session's events: a reconnected session does not replay the end of an earlier one.
			var events = conversation.Events.Where(e => e.Sequence > after && !e.FromVisitor && e.Transcript == conversation.Transcripts.Count - 1)
				.Select(e => new JObject { ["eventType"] = e.EventType.ToString(), ["details"] = e.Details, ["timestamp"] = e.Time });
			// Both sequence and offset give the total event count, visitor events included, so a
			// poll that sends it back as X-MESSAGES-SEQUENCE gets only later events.
			return new JObject { ["StatusCode"] = "OK", ["sequence"] = conversation.Events.Count, ["chatEvents"] = new JArray(events), ["offset"] = conversation.Events.Count.ToString() };
		}

		/// <summary>POST /file: a file the visitor sends into a conversation.</summary>
		public object Upload(Call c)
		{
			var form = c.Form ?? throw new Reply(400, "E0000028", "Multipart form expected");
			var conversation = Own(c, form["conversationId"], "E0000008");
			var file = form.Files.GetFile("file") ?? throw new Reply(400, "E0000028", "File missing");
			var name = string.IsNullOrEmpty(form["fileName"]) ? file.FileName : form["fileName"].ToString();
			using (var kept = new MemoryStream())
			{
				file.CopyTo(kept);
				conversation.Files[name] = kept.ToArray();
			}
			Add(conversation, ChatEventType.FileTransferred, new FileTransfer { FileName = name }, true);
			store.Log("CHAT {0}: {1} sent the file {2} ({3} bytes)", conversation.ConversationId, conversation.VisitorName, name, file.Length);
			return "true";
		}

		/// <summary>POST /surveys: the visitor's answer to a survey offered when the chat ended.</summary>
		public object Survey(Call c)
		{
			var r = c.Body<SurveyDetail>();
			var conversation = Own(c, r.ConversationId, "E0001251");
			var index = conversation.Surveys.FindIndex(s => s.SurveyId == r.SurveyId);
			if (index < 0)
				throw new Reply(404, "E0001251", "Survey not found");
			conversation.Surveys[index] = r;
			conversation.Status = ConversationStatus.Closed;
			store.Log("CHAT {0}: survey {1} {2} rating={3} recommend={4} feedback={5}", conversation.ConversationId, r.SurveyId, r.SurveyStatus, r.Rating, r.LikelyToRecommend, r.Feedback);
			return "true";
		}

		/// <summary>One line typed at the console by the agent.</summary>
		public void AgentLine(string line)
		{
			line = line.Trim();
			var words = line.Split(' ', 2);
			if (line == "")
				return;
			if (Current == null || Current.SessionEnded)
			{
				store.Log("No open conversation: wait for a visitor");
				return;
			}
			if (Current.Status == ConversationStatus.New)
			{
				// A line typed while the visitor still waits establishes the chat first. It uses
				// the first agent listed, available or not, or a default agent when the list is
				// empty.
				Establish(Current, D.Agents.FirstOrDefault() ?? new AgentRecord { AgentId = "agent", Name = "Agent" });
			}
			if (words[0] == "/end")
			{
				Add(Current, ChatEventType.End, new ChatEnd { Reason = words.ElementAtOrDefault(1) ?? "Agent" });
				Current.SessionEnded = true;
				Current.ClosedDate = Current.Transcripts.Last().EndTime = DateTime.UtcNow;
				var survey = new SurveyDetail { ConversationId = Current.ConversationId, SurveyId = "SURVEY-" + Current.ConversationId + "-" + Current.Transcripts.Count, SurveyStatus = SurveyStatus.Sent };
				Current.Surveys.Add(survey);
				Current.Status = ConversationStatus.SURVEY;
				store.Log("CHAT {0}: ended, survey offered", Current.ConversationId);
				// The survey reaches the visitor as a chatsurvey push, printed as the JSON the stand-in's push command takes.
				var push = string.Format("PUSH to {0}: {1}", Current.VisitorName, JsonConvert.SerializeObject(new
				{
					alert = "How did we do? Tell us about your chat.",
					query = JsonConvert.SerializeObject(new { category = "chatsurvey", conversationId = survey.ConversationId, surveyId = survey.SurveyId })
				}));
				store.Outbox.Add(push);
				store.Log(push);
				return;
			}
			Add(Current, ChatEventType.Message, new ChatMessage { ChatMessageSender = "Agent", AgentId = Current.AgentId, SenderName = Current.AgentName, Text = line });
		}
	}
}
