/*
 * Request and response shapes for the chat server's conversation calls, mapped to JSON by Json.NET
 * attributes. Outbound types derive from RequestBase and most inbound ones from ResponseBase,
 * whose StatusCode and ToJSON they share. ConversationRequest carries an Individual and device
 * data and is answered with a Session. History comes back as GetConversationResponse items holding
 * transcripts of event entries and surveys, while GetChatEventsResponse delivers new events with a
 * sequence number and offset. Types without JsonProperty attributes are written under their C#
 * property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class RequestBase
	{
		public RequestBase()
		{
		}
	}

    /// <summary>
    /// Internal base for server replies; ToJSON serializes the runtime object, so subclass fields
    /// appear alongside StatusCode.
    /// </summary>
    class ResponseBase
    {
        public string StatusCode { get; set; }

        public string ToJSON()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

	/// <summary>
	/// With no JsonProperty attributes, the JSON keys are "IndividualId" and "IncludeMessages" as
	/// written.
	/// </summary>
	class GetConversationsRequest : RequestBase
	{
        public string IndividualId { get; set; }
        public bool IncludeMessages { get; set; }
	}
	
    class GetConversationsResponse : ResponseBase
    {
        [JsonProperty(PropertyName = "universalId")]
        public string universalId { get; set; }

        [JsonProperty(PropertyName = "conversations")]
        public List<GetConversationResponse> Conversations { get; set; }
    }

    /// <summary>
    /// Personal and contact details sent inside ConversationRequest under "individual".
    /// </summary>
    public class Individual
    {
        [JsonProperty(PropertyName = "universalId")]
        public string UniversalId { get; set; }

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "street")]
        public string Street { get; set; }

        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }
    }

    public class ConversationRequest : RequestBase
    {
        [JsonProperty(PropertyName = "membershipId")]
        public string MembershipId { get; set; }

        [JsonProperty(PropertyName = "conversationId")]
        public string ConversationId { get; set; }

        [JsonProperty(PropertyName = "individual")]
        public Individual Individual { get; set; }

        /// <summary>
        /// These are value types: when unset, Consent is false and both coordinates are 0, which
        /// cannot be told apart from a real position at 0,0.
        /// </summary>
        [JsonProperty(PropertyName = "consent")]
        public bool Consent { get; set; }

        [JsonProperty(PropertyName = "currentGeoLocationLatitude")]
        public double GeoLocationLatitude { get; set; }

        [JsonProperty(PropertyName = "currentGeoLocationLongitude")]
        public double GeoLocationLongitude { get; set; }

        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "deviceNotificationSetting")]
        public string DeviceNotificationSetting { get; set; }

        [JsonProperty(PropertyName = "screenResolution")]
        public string ScreenResolution { get; set; }

        [JsonProperty(PropertyName = "userAgent")]
        public string UserAgent { get; set; }

    }

    class ConversationResponse : ResponseBase
    {
        [JsonProperty(PropertyName = "session")]
        public Session Session { get; set; }

        [JsonProperty(PropertyName = "conversationId")]
        public string ConversationId { get; set; }
    }


    /// <summary>
    /// One conversation in a GetConversationsResponse list, with status, case data, transcripts and
    /// surveys. It derives from RequestBase, so it has no StatusCode or ToJSON.
    /// </summary>
    class GetConversationResponse :RequestBase
    {
        [JsonProperty(PropertyName = "conversationId")]
        public string ConversationId { get; set; }

        [JsonProperty(PropertyName = "status")]
        public ConversationStatus Status { get; set; }

        [JsonProperty(PropertyName = "caseNumber")]
        public string CaseNumber { get; set; }

        [JsonProperty(PropertyName = "newCaseId")]
        public string NewCaseId { get; set; }

        [JsonProperty(PropertyName = "subject")]
        public string Subject { get; set; }

        /// <summary>
        /// CloseDate stays a raw string while Json.NET parses CreatedDate into a DateTime; a
        /// missing createdDate leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "closedDate")]
        public string CloseDate { get; set; }

        [JsonProperty(PropertyName = "createdDate")]
        public System.DateTime CreatedDate { get; set; }

        [JsonProperty(PropertyName = "transcripts")]
        public List<Transcript> Transcripts { get; set; }

        [JsonProperty(PropertyName = "surveys")]
        public List<SurveyDetail> Surveys { get; set; } 

        /// <summary>
        /// One chat session within the conversation, with its times kept as unparsed strings.
        /// </summary>
        public class Transcript
        {
            [JsonProperty(PropertyName = "startTime")]
            public string StartTime { get; set; }

            [JsonProperty(PropertyName = "requestTime")]
            public string RequestTime { get; set; }

            [JsonProperty(PropertyName = "endTime")]
            public string EndTime { get; set; }

            [JsonProperty(PropertyName = "chatEvents")]
            public List<Transcript_ChatEvent> ChatEvents { get; set; }
        }

        /// <summary>
        /// Same eventType and details shape as ChatEvent, but without ChatEvent's constructor, so
        /// no DateTime timestamp is derived.
        /// </summary>
        public class Transcript_ChatEvent
        {
            [JsonConverter(typeof(StringEnumConverter))]
            [JsonProperty(PropertyName = "eventType")]
            public ChatEventType EventType { get; set; }

            [JsonProperty(PropertyName = "details")]
            public JObject Details { get; set; }
        }

    }

	/// <summary>
	/// Keys are the property names as written; TimeStamp is a plain string, so the caller supplies
	/// its format.
	/// </summary>
	class GetMessagesRequest :RequestBase
	{
		public string ConversationId { get; set; }
        public string IndividualId { get; set; }
        public string TimeStamp { get; set; }
	}

	class GetMessagesResponse :ResponseBase
	{
		public List<ChatMessage> Messages { get; set; }
	}

    /// <summary>
    /// Only the message text is sent, under "text".
    /// </summary>
    class PostMessageRequest : RequestBase
    {
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// Carries the file content inside FileMetaData as a string, along with the conversation and
    /// individual ids.
    /// </summary>
    class SendFileRequest :RequestBase
    {
        public string ConversationId { get; set; }
        public string IndividualId { get; set; }
        public FileMetaData FileTransfer { get; set; }

    }

    class SendFileResponse : ResponseBase
    {
        public string FileId { get; set; }
    }

    class FileMetaData
    {
        public string ContentType { get; set; }

        public string BinaryData { get; set; }

    }

    /// <summary>
    /// Batch of new chat events. Each ChatEvent is built through its parameterless constructor, so
    /// its Timestamp comes only from a matching "Timestamp" key, not from the details.
    /// </summary>
    class GetChatEventsResponse :ResponseBase
    {
        [JsonProperty(PropertyName = "sequence")]
        public int Sequence { get; set; }

        [JsonProperty(PropertyName = "chatEvents")]
        public List<ChatEvent> ChatEvents { get; set; }

        [JsonProperty(PropertyName = "offset")]
        public string Offset { get; set; }
    }
}
