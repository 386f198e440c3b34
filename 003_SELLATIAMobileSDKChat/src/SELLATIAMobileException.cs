using System.Net;

namespace SELLATIA.MobileSDK.Chat
{
	/// <summary>
	/// Base of the chat SDK's exceptions. ErrorCode holds one of the SELLATIAMobileChatErrorCodes
	/// values; HttpStatusCode is the status of the refused call, when there was one.
	/// </summary>
	public class SELLATIAMobileException : SELLATIA.MobileSDK.SELLATIAMobileException
	{
		/// <summary>
		/// Unlike the SDK base's one-argument constructor, the argument is the message; the code
		/// starts as UnknownException until a subclass or caller sets it.
		/// </summary>
		public SELLATIAMobileException(string message) : base(message, SELLATIAMobileChatErrorCodes.UnknownException)
		{
		}

		public SELLATIAMobileException(string message, string errorCode) : base(message, errorCode)
		{
		}

		public HttpStatusCode HttpStatusCode { get; set; }
	}
}
