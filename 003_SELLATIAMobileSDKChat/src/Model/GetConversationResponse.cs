/*
 * Declares enums for conversation status, survey status and the kind of a conversation attribute.
 * Only SurveyStatus carries the StringEnumConverter attribute, so it is read and written as names;
 * the other two carry no converter attribute.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SELLATIA.MobileSDK.Chat.Model
{
    /// <summary>
    /// Members count up from 0, from New through QuickChat as 7, so each number maps to the member
    /// at that position.
    /// </summary>
    public enum ConversationStatus
    {
        [JsonProperty(PropertyName = "new")]
        New,
        [JsonProperty(PropertyName = "closed")]
        Closed,
        [JsonProperty(PropertyName = "open")]
        Open,
        [JsonProperty(PropertyName = "pending")]
        Pending,
        [JsonProperty(PropertyName = "reopen")]
        Reopen,
        [JsonProperty(PropertyName = "survey")]
        SURVEY,
        [JsonProperty(PropertyName = "waitingForResponse")]
        WaitingForResponse,
        [JsonProperty(PropertyName = "quickChat")]
        QuickChat
    }

    /// <summary>
    /// Sent and Created share 0, Skipped is 1 and Responded is 2.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SurveyStatus
    {
        [JsonProperty(PropertyName = "Sent")] Sent,
        [JsonProperty(PropertyName = "Skipped")] Skipped,
        [JsonProperty(PropertyName = "Responded")] Responded,
        /// <summary>
        /// The newer name of Sent: a survey offered and not yet answered (the app's pending surveys
        /// are the ones with status 0).
        /// </summary>
        [JsonProperty(PropertyName = "Created")] Created = Sent,
        /// <summary>
        /// Completed is pinned at 3, so INCOMPLETE after it gets 4.
        /// </summary>
        [JsonProperty(PropertyName = "Completed")] Completed = 3,
        [JsonProperty(PropertyName = "INCOMPLETE")] INCOMPLETE
    }

    public enum ConversationAttributeType
    {
        Integer,
        String,
        Double,
        Boolean,
        Phone,
        EmailAddress,
        URL,
        LookupKey
    }
}
