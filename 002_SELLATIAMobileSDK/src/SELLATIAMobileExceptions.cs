/*
 * Three exception types derive from SELLATIAMobileException, pass only a message and error code to
 * its constructor, and are marked for Json.NET opt-in serialization.
 */
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK
{
	[JsonObject (MemberSerialization.OptIn)]
	public class PrivateException : SELLATIAMobileException
	{
		/// <summary>
		/// Json.NET calls this constructor when deserializing and fills message and errorCode from
		/// JSON properties with matching names.
		/// </summary>
		[JsonConstructor]
		public PrivateException(string message, string errorCode) : base(message, errorCode)
		{
			
		}
	}

	[JsonObject (MemberSerialization.OptIn)]
	public class BadRequestException : SELLATIAMobileException
	{
		[JsonConstructor]
		public BadRequestException(string message, string errorCode) : base(message, errorCode)
		{
			
		}
	}

	[JsonObject (MemberSerialization.OptIn)]
	public class LoggingException : SELLATIAMobileException
	{
		[JsonConstructor]
		public LoggingException(string message, string errorCode) : base(message, errorCode)
		{
			
		}
	}

}
