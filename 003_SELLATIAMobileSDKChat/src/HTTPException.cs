/*
 * Exception for failed HTTP calls that carries a message, an error code and the HTTP status code
 * of the response.
 */
using System.Net;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Chat
{
	[JsonObject(MemberSerialization.OptIn)]
	public class HTTPException : SELLATIAMobileException
	{
		[JsonConstructor]
		public HTTPException(string message, string errorCode, HttpStatusCode httpStatusCode) : base (message, errorCode)
		{
			this.HttpStatusCode = httpStatusCode;
		}
	}
}
