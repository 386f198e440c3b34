/*
 * Detail payload for an agent joining a conference, carrying the agent's name.
 */
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class AgentJoinedConference : ChatEventDetailBase
	{
		[JsonProperty(PropertyName = "name")]
		public string AgentName { get; set; }
	}
}
