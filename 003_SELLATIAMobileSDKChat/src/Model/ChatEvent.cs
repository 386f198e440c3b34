/*
 * Wraps one chat event from the server as an event type plus raw JSON details, which
 * GetEventDetailAsObject turns on demand into a typed detail class. The two-argument constructor
 * sets Details first, then reads its "timeStamp" string through ChatEventDetailBase to fill the
 * DateTime Timestamp.
 */
using System;
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Globalization;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatEvent : SELLATIAChatObject
    {
        public ChatEvent()
        {
            
        }

		public ChatEvent(ChatEventType eventType, JObject details)
		{
            EventType = eventType;
            Details = details;
		    try
		    {
		        var t = GetEventDetailAsObject<ChatEventDetailBase>();
		        Timestamp = DateTime.Parse(t.Timestamp, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		    }
		    catch (Exception e)
		    {
                // Any failure falls back to the current UTC time, including null details or a
                // missing or unparsable timeStamp.
                Timestamp = DateTime.UtcNow;
                LogManager.ShowDebug("Error setting timestamp {0}",e.Message);
		    }
		}

		[JsonConverter(typeof(StringEnumConverter))]
		[JsonProperty(PropertyName = "eventType")]
		public ChatEventType EventType { get; set; }

		[JsonProperty(PropertyName = "details")]
		public JObject Details { get; set; }
        
        public DateTime Timestamp { get; set; }

	    [JsonIgnore]
        public bool IsRead { get; set; }

	    [JsonIgnore]
	    public string DisplayMessage { get; set; }

		public T GetEventDetailAsObject<T>()
		{
			return Details.ToObject<T>();
		}

		public void SetEventDetailAsObject(object detail)
		{
		    Details = JObject.FromObject(detail);
		}

	    

	}
}
