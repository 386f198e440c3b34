using SELLATIA.MobileSDK.Chat.Model;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat.Model
{
	/// <summary>
	/// Detail announcing a transferred file by name.
	/// </summary>
	public class FileTransfer : ChatEventDetailBase
	{
		[JsonProperty(PropertyName = "fileName")]
		public string FileName { get; set; }
	}
}
