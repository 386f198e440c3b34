/*
 * Detail payload for an established chat, naming the agent and carrying the conversation id, case
 * number and sneak-peek flag.
 */
using System;
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatEstablished : ChatEventDetailBase
	{
		[JsonProperty(PropertyName = "agentName")]
		public string AgentName { get; set; }
        [JsonProperty(PropertyName = "agentId")]
        public string AgentId { get; set; }

        [JsonProperty(PropertyName = "sneakPeekEnabled")]
        public bool SneakPeekEnabled { get; set; }

        [JsonProperty(PropertyName = "conversationId")]
        public string ConversationId { get; set; }

        /// <summary>
        /// This DateTime property hides the inherited string Timestamp inside this type, and
        /// because it is ignored by the serializer it gets a value only from code.
        /// </summary>
        [JsonIgnore]
        public DateTime Timestamp { get; set; }

		[JsonProperty(PropertyName = "caseNumber")]
		public string CaseNumber { get; set; }
	}
}
