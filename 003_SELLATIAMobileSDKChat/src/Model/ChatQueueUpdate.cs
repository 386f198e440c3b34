/*
 * Queue position update read from the "position" field.
 */
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatQueueUpdate 
	{
		[JsonProperty(PropertyName = "position")]
		public int QueuePosition { get; set; }
	}
}
