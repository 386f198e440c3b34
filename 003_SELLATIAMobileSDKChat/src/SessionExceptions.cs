namespace SELLATIA.MobileSDK.Chat
{
	/// <summary>
	/// The user access token was refused (401/403 or code E0000004/E0000006).
	/// </summary>
	public class AuthenticationException : SELLATIAMobileException
	{
		public AuthenticationException(string message) : base(message, SELLATIAMobileChatErrorCodes.AuthenticationException)
		{
		}
	}

	/// <summary>
	/// The session is expired or no longer valid (code E0000005, E0000611 or E0000612).
	/// </summary>
	public class InValidSessionException : SELLATIAMobileException
	{
		public InValidSessionException(string message) : base(message, SELLATIAMobileChatErrorCodes.InvalidSessionException)
		{
		}
	}

	/// <summary>
	/// The live chat session is no longer valid (code E0001353).
	/// </summary>
	public class InValidChatSessionException : SELLATIAMobileException
	{
		public InValidChatSessionException(string message) : base(message, SELLATIAMobileChatErrorCodes.InvalidChatSessionException)
		{
		}
	}
}
