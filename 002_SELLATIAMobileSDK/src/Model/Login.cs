using System.Collections.Generic;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// Body of login (all fields) and getUserAccessToken (deviceId, username, plain).
	/// password is the client hash of the password, plain the password itself.
	/// </summary>
	public class LoginRequest
	{
		public int deviceId { get; set; }
		public string username { get; set; }
		public string password { get; set; }
		public string plain { get; set; }
		public string locale { get; set; }
		public string appVersion { get; set; }
	}

	public class LoginResponse
	{
		public GetMembershipInfoResponse GetMembershipInfoResponse { get; set; }
		public string MembershipNumber { get; set; }
		public string IndividualID { get; set; }
		public bool? OrgConfirmationStatus { get; set; }
		public IdentityTokens Tokens { get; set; }
	}

	public class LogoutRequest
	{
		public string membershipId { get; set; }
		public int deviceId { get; set; }
		public string refreshToken { get; set; }
	}

	public class LogoutResponse
	{
		public bool Success { get; set; }
	}

	public class RefreshTokenRequest
	{
		public RefreshTokenRequest(string refreshToken)
		{
			this.refreshToken = refreshToken;
		}

		public string refreshToken { get; set; }
	}

	/// <summary>
	/// Exchanges the device's access code and code verifier for a device token.
	/// </summary>
	public class GetDeviceTokenRequest
	{
		public string accessCode { get; set; }
		public string codeVerifier { get; set; }
	}

	public class GetDeviceTokenResponse
	{
		public IdentityTokens Tokens { get; set; }
	}

	public class SelectLoginByUsernameResponse
	{
		public List<LoginProfile> Profiles { get; set; }
	}

	/// <summary>
	/// A membership that a user name can sign in with.
	/// </summary>
	public class LoginProfile
	{
		public string MembershipNumber { get; set; }
		public bool? OrgConfirmationStatus { get; set; }
	}

	public class CreateLoginRequest
	{
		public int deviceId { get; set; }
		public string username { get; set; }
		public string membershipNumber { get; set; }
		public bool? orgConfirmationStatus { get; set; }
	}

	/// <summary>
	/// StatusCode is "OK" or a middleware status such as USERNAME_EXISTS.
	/// </summary>
	public class CreateLoginResponse
	{
		public string StatusCode { get; set; }
	}

	public class UpdateLoginRequest
	{
		public int deviceId { get; set; }
		public string username { get; set; }
		public string individualId { get; set; }
		public string membershipNumber { get; set; }
		public bool? orgConfirmationStatus { get; set; }
	}

	public class UpdateLoginResponse
	{
	}

	public class SendPasswordResetTokenRequest
	{
		public string username { get; set; }
	}

	public class SendPasswordResetTokenResponse
	{
		public string StatusCode { get; set; }
		public string resetToken { get; set; }
	}

	public class SetPasswordRequest
	{
		public string resetToken { get; set; }
		public string password { get; set; }
		public string plain { get; set; }
	}

	public class SetPasswordResponse
	{
		public string StatusCode { get; set; }
	}
}
