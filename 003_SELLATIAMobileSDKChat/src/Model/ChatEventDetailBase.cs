/*
 * Base for event detail payloads, holding the raw "timeStamp" string and the event type, which a
 * StringEnumConverter reads and writes as enum names.
 */
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatEventDetailBase:SELLATIAChatObject
	{
		[JsonProperty(PropertyName = "timeStamp")]
        public string Timestamp { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(PropertyName = "eventType")]
        public ChatEventType EventType { get; set; }
         
	}
}
