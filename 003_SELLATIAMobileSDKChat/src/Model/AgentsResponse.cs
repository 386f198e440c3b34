/*
 * Response model telling whether agents are available, read from the "isAvailable" field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class AgentsResponse
	{
		[JsonProperty(PropertyName = "isAvailable")]
        public bool IsAvailable { get; set; }
	}
}
