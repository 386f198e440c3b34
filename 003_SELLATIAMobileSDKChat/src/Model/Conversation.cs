using System;
using System.Collections.Generic;
using System.Linq;

namespace SELLATIA.MobileSDK.Chat.Model
{
	/// <summary>
	/// A chat conversation (case) with its events and surveys, as the app shows and stores it.
	/// </summary>
	public class Conversation
	{
		public string ConversationId { get; set; }

		public ConversationStatus Status { get; set; }

		public string CaseNumber { get; set; }

		public string NewCaseId { get; set; }

		public string Subject { get; set; }

		public string CloseDate { get; set; }

		public DateTime CreatedDate { get; set; }

		public string AgentId { get; set; }

		/// <summary>
		/// End time of the newest transcript; the app refreshes its copy when the server's is later.
		/// </summary>
		public DateTime LastTranscriptEndTime { get; set; }

		public List<ChatEvent> ChatEvents { get; set; }

		public List<SurveyDetail> Surveys { get; set; }

		public bool IsNew { get; set; }

		public bool IsClosed
		{
			get { return Status == ConversationStatus.Closed; }
		}

		/// <summary>
		/// Subject, or the case number while there is no subject.
		/// </summary>
		public string MessageTitle
		{
			get { return string.IsNullOrEmpty(Subject) ? CaseNumber : Subject; }
		}

		/// <summary>
		/// The latest text message event (any of the message event kinds), or null.
		/// </summary>
		public ChatEvent LastMessageAsEvent
		{
			get { return ChatEvents?.LastOrDefault(IsMessage); }
		}

		public int UnreadMessageCount
		{
			get { return ChatEvents?.Count(e => !e.IsRead && IsMessage(e)) ?? 0; }
		}

		/// <summary>
		/// Bound by name in the conversation list cell.
		/// </summary>
		public DateTime LastCommunicatedDate
		{
			get { return LastMessageAsEvent?.Timestamp ?? CreatedDate; }
		}

		/// <summary>
		/// Bound by name in the conversation list cell.
		/// </summary>
		public string LastMessageText
		{
			get { return LastMessageAsEvent?.GetEventDetailAsObject<ChatMessage>().Text; }
		}

		/// <summary>
		/// Message, NewMessage and VisitorMessage are other names of ChatMessage.
		/// </summary>
		static bool IsMessage(ChatEvent chatEvent)
		{
			return chatEvent.EventType == ChatEventType.ChatMessage;
		}
	}
}
