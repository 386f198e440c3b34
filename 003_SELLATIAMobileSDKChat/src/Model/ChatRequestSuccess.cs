/*
 * Detail payload for an accepted chat request: queue position, visitor id and the visitor's
 * geolocation.
 */
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatRequestSuccess : ChatEventDetailBase
	{
		[JsonProperty(PropertyName = "queuePosition")]
		public int QueuePosition { get; set; }

	    [JsonProperty(PropertyName = "geoLocation")]
	    public GeoPoint GeoLocation { get; set; }

        [JsonProperty(PropertyName = "visitorId")]
        public string VisitorId { get; set; }
	}
}
