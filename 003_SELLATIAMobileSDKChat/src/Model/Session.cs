using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	/// <summary>
	/// Live chat session the server hands out when a conversation is started or resumed; its three
	/// values go back on every message call as the X-SESSION-ID, -TOKEN and -KEY headers.
	/// </summary>
	public class Session
	{
		[JsonProperty(PropertyName = "sessionId")]
		public string SessionId { get; set; }

		[JsonProperty(PropertyName = "sessionToken")]
		public string SessionToken { get; set; }

		[JsonProperty(PropertyName = "sessionKey")]
		public string SessionKey { get; set; }
	}
}
