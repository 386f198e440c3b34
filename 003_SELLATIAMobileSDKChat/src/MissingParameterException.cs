/*
 * Exception for a missing request parameter: callers pass only a message, and the constructor
 * always sets the missing-parameter error code.
 */
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat
{
	[JsonObject(MemberSerialization.OptIn)]
	public class MissingParameterException : SELLATIAMobileException
	{
		[JsonConstructor]
		public MissingParameterException (string message) : base (message)
		{
			this.ErrorCode = SELLATIAMobileChatErrorCodes.MissingRequestParameterException;
		}
	}
}
