using System;

namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// The tokens of the current session, kept as JSON under the secure storage key "tokens".
	/// The expiry times are UTC and set by the DataService from the *ExpiresInMins values.
	/// </summary>
	public class IdentityTokens
	{
		public AccessTokenType TokenType { get; set; }
		public bool IsServerToken { get; set; }

		public string AccessToken { get; set; }
		public int AccessTokenExpiresInMins { get; set; }
		public DateTime AccessTokenIssuedDateTime { get; set; }
		public DateTime AccessTokenExpirationDateTime { get; set; }

		public string RefreshToken { get; set; }
		public int RefreshTokenExpiresInMins { get; set; }
		public DateTime RefreshTokenExpirationDateTime { get; set; }

		public string UserName { get; set; }
		public string Password { get; set; }
		public string MembershipNumber { get; set; }
		public string IndividualId { get; set; }
		public bool? OrgConfirmationStatus { get; set; }
		public DateTime LastLogin { get; set; }
		public DateTime PasswordUpdatedDate { get; set; }
		public DateTime SecurityQuestionUpdatedDate { get; set; }
		public string SecurityQuestionText { get; set; }
		public string SecurityQuestionType { get; set; }

		public bool AccessTokenIsExpired
		{
			get { return AccessTokenExpirationDateTime.ToUniversalTime() <= DateTime.UtcNow; }
		}

		public bool RefreshTokenIsExpired
		{
			get { return RefreshTokenExpirationDateTime.ToUniversalTime() <= DateTime.UtcNow; }
		}
	}

	/// <summary>
	/// The device registration, kept as JSON under the secure storage key "codes".
	/// CodeChallenge is the SHA-256 of CodeVerifier, sent when the device registers;
	/// AccessCode and CodeVerifier together buy the device token.
	/// </summary>
	public class IdentityAccessCodes
	{
		public int DeviceID { get; set; }
		public string AccessCode { get; set; }
		public string CodeVerifier { get; set; }
		public string CodeChallenge { get; set; }
	}

	public class IdentityTokensEventArgs : EventArgs
	{
		public IdentityTokensEventArgs(IdentityTokens tokens)
		{
			Tokens = tokens;
		}

		public IdentityTokens Tokens { get; }
	}

	/// <summary>
	/// Raised after a user token refresh; the flags tell what changed on the server meanwhile.
	/// </summary>
	public class AccessTokenRefreshEventArgs : EventArgs
	{
		public AccessTokenRefreshEventArgs(IdentityTokens tokens)
		{
			Tokens = tokens;
		}

		public IdentityTokens Tokens { get; }
		public bool PasswordChanged { get; set; }
		public bool SecurityQuestionChanged { get; set; }
		public bool IndividualIdChanged { get; set; }
		public bool MembershipNumberChanged { get; set; }
	}
}
