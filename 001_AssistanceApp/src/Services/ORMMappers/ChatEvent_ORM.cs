/*
 * Stores one chat event in the ChatEvents table and converts it both ways with the chat SDK's
 * ChatEvent. The constructor flattens the event's Details JSON to a string and tags the row with a
 * conversation ID, and ToAPIObject parses that string back into a JObject. The ConversationId
 * foreign key is what lets Conversation_ORM hold its events as a one-to-many relation.
 */
using System;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AssistanceApp.Services.ORMMappers
{
    [Table("ChatEvents")]
    public class ChatEvent_ORM
    {
        public ChatEvent_ORM() { }
        public ChatEvent_ORM(SELLATIA.MobileSDK.Chat.Model.ChatEvent chatEvent, string conversationId)
        {
            this.ConversationId = conversationId;
            this.EventType = chatEvent.EventType;
            // A null Details is stored as the text of an empty JObject, so events built here never
            // hand a null to the parse in ToAPIObject.
            this.EventDetail = chatEvent.Details == null ? new JObject().ToString() : chatEvent.Details.ToString();
            this.TimeStamp = chatEvent.Timestamp;
            this.DisplayMessage = chatEvent.DisplayMessage;
            this.IsRead = chatEvent.IsRead;
        }
        /// <summary>
        /// SQLite fills EventId on insert; it is not copied from the SDK event or back to it.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public long EventId { get; set; }
        public DateTime TimeStamp { get; set; }
        [ForeignKey(typeof(Conversation_ORM))]
        public string ConversationId { get; set; }
        public SELLATIA.MobileSDK.Chat.Model.ChatEventType EventType { get; set; }
        public string EventDetail { get; set; }
        public string DisplayMessage { get; set; }
        public bool IsRead { get; set; }

        /// <summary>
        /// Builds a new SDK event from the stored columns, leaving out ConversationId and EventId.
        /// JObject.Parse throws if EventDetail is null or not valid JSON.
        /// </summary>
        public SELLATIA.MobileSDK.Chat.Model.ChatEvent ToAPIObject
        {
            get
            {
                SELLATIA.MobileSDK.Chat.Model.ChatEvent ce = new SELLATIA.MobileSDK.Chat.Model.ChatEvent()
                {
                    EventType = this.EventType,
                    Details = JObject.Parse(this.EventDetail),
                    Timestamp = this.TimeStamp,
                    DisplayMessage = this.DisplayMessage,
                    IsRead = this.IsRead
                };

                return ce;

            }
        }

    }
}
