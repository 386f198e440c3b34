/*
 * Detail payload for a chat ending, carrying the reason string from "reason".
 */
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatEnd : ChatEventDetailBase
	{
		[JsonProperty(PropertyName = "reason")]
		public string Reason { get; set; }
	}
}
