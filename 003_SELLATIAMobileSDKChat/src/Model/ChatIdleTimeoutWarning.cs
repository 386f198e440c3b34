/*
 * Detail payload warning of an idle timeout: an enabled flag plus integer warning time and timeout
 * values.
 */
using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	public class ChatIdleTimeoutWarning : ChatEventDetailBase
	{
		[JsonProperty(PropertyName = "isEnabled")]
		public bool IsEnabled { get; set; }

		[JsonProperty(PropertyName = "warningTime")]
		public int WarningTime { get; set; }

		[JsonProperty(PropertyName = "timeout")]
		public int Timeout { get; set; }

	}
}
