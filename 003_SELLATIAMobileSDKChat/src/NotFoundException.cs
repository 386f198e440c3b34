/*
 * Exception for something not found: the constructor takes only a message and always sets the
 * not-found error code.
 */
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat
{
	[JsonObject(MemberSerialization.OptIn)]
	public class NotFoundException: SELLATIAMobileException
	{
		[JsonConstructor]
		public NotFoundException(string message): base(message)
		{
			this.ErrorCode = SELLATIAMobileChatErrorCodes.NotFoundException;
		}
	}
}
