/*
 * Detail payload for a chat transfer, naming the agent with its id and sneak-peek flag.
 */
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatTransferred : ChatEventDetailBase
	{
		[JsonProperty(PropertyName = "agentName")]
		public string AgentName { get; set; }
        [JsonProperty(PropertyName = "agentId")]
        public string AgentId { get; set; }

        [JsonProperty(PropertyName = "sneakPeekEnabled")]
        public bool SneakPeekEnabled { get; set; }
	}
}
