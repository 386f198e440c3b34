using System;
using System.Net;

namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// Base of every SDK error. ErrorCode holds one of the SELLATIAMobileErrorCodes values.
	/// </summary>
	public class SELLATIAMobileException : Exception
	{
		/// <summary>
		/// The single argument is an error code; it also serves as message and summary.
		/// </summary>
		public SELLATIAMobileException(string errorCode) : this(errorCode, errorCode)
		{
		}

		public SELLATIAMobileException(string message, string errorCode) : base(message)
		{
			ErrorCode = errorCode;
			ErrorSummary = message;
		}

		public string ErrorCode { get; set; }

		/// <summary>
		/// Text that can be shown to the user; the message the exception was built with.
		/// </summary>
		public string ErrorSummary { get; set; }
	}

	public class NotFoundException : SELLATIAMobileException
	{
		public NotFoundException(string message) : base(message, SELLATIAMobileErrorCodes.NotFoundException)
		{
		}
	}

	/// <summary>
	/// A web API call failed with the given HTTP status.
	/// </summary>
	public class HTTPException : SELLATIAMobileException
	{
		public HTTPException(HttpStatusCode httpStatusCode) : base(string.Format("HTTP {0} ({1})", (int)httpStatusCode, httpStatusCode), SELLATIAMobileErrorCodes.HttpConnectionException)
		{
		}
	}

	public class InvalidAccessTokenException : SELLATIAMobileException
	{
		public InvalidAccessTokenException() : base("Invalid access token", SELLATIAMobileErrorCodes.InvalidTokenException)
		{
		}
	}

	public class InvalidRefreshTokenException : SELLATIAMobileException
	{
		public InvalidRefreshTokenException() : base("Invalid refresh token", SELLATIAMobileErrorCodes.InvalidRefreshTokenException)
		{
		}
	}
}
