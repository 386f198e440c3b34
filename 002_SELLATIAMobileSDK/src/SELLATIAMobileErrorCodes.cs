/*
 * Holds a fixed set of error codes as public string constants in one static class, with no state
 * and no methods. Each code is the letter E followed by seven digits. The constants are declared
 * in an order that does not follow their numeric values.
 */
namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// A static class cannot be instantiated, so callers reach the codes only as
	/// SELLATIAMobileErrorCodes.Name.
	/// </summary>
	public static class SELLATIAMobileErrorCodes
	{
		/// <summary>
		/// Because these are const fields, C# copies each value into every assembly that reads it
		/// at compile time, so a changed string takes effect elsewhere only after those assemblies
		/// are rebuilt.
		/// </summary>
		public const string UnknownException = "E0000000";

		public const string IllegalApiArgumentException = "E0000002";

		public const string IllegalArgumentException = "E0000020";

		public const string MissingRequestParameterException = "E0000028";

		public const string InvalidParameterCombinationException = "E0000063";

		public const string ReaderException = "E0000003";

		public const string InvalidDateException = "E0000030";

		public const string ResourceNotFoundException = "E0000007";

		public const string ResourceExistsException = "E0000012";

		public const string NotFoundException = "E0000008";

		public const string InternalServerError = "E0000009";

		public const string ReadOnlyException = "E0000010";

		/// <summary>
		/// These three token codes form the consecutive run E0000611 to E0000613.
		/// </summary>
		public const string InvalidTokenException = "E0000611";

		public const string TokenNotFoundException = "E0000612";

		public const string InvalidRefreshTokenException = "E0000613";

		public const string HttpMediaTypeNotSupportedException = "E0000021";

		public const string HttpRequestMethodNotSupportedException = "E0000022";

		public const string HttpConnectionException = "E0000021";

		public const string HttpConnectionTimeoutException = "E0000023";

		public const string ApiValidationException = "E0000001";

		public const string ApiEndpointDeprecatedException = "E0000026";

		public const string TooManyRequestsException = "E0000047";

		public const string InvalidPagingException = "E0000029";

		public const string UnsupportedOperation = "E0000060";

		/// <summary>
		/// The codes from here down to MobileNotEnabled fall in two consecutive runs, E0000200 to
		/// E0000202 and E0000250 to E0000257.
		/// </summary>
		public const string ProfileNotFoundException = "E0000200";

		public const string CreateProfileFailedException = "E0000201";

		public const string UpdateProfileFailedException = "E0000202";

		public const string EmailAddressExistsException = "E0000250";

		public const string UnsupportedMemberDomainException = "E0000251";

		public const string RegisterUserFailedException = "E0000252";

		public const string InvalidMemberNumber = "E0000253";

		public const string EmailAddressNotFound = "E0000254";

		public const string MembershipNumberMissing = "E0000255";

		public const string MembershipTypeBlank = "E0000256";

		public const string MobileNotEnabled = "E0000257";

		public const string PasswordExpiredException = "E0000064";

		public const string PasswordPolicyViolationException = "E0000080";

		public const string LoginDeniedException = "E0000085";

		public const string ResetPasswordFailedException = "E0000017";

		public const string AuthenticationException = "E0000004";

		public const string InvalidSessionException = "E0000005";

		public const string AccessDeniedException = "E0000006";

		public const string RegisterUserDeviceFailedException = "E0000500";

		public const string DeviceFeatureNotAvailableException = "E0000014";

		public const string LocationNotAvailableException = "E0000800";

		public const string NotTravelTrackerClient = "E0000100";

		public const string FeatureNotEnabledException = "E0000015";

		/// <summary>
		/// Each value is an exact string, so an ordinal comparison matches only all eight
		/// characters including the leading E; for example, "600" or "e0000600" does not equal this
		/// constant.
		/// </summary>
		public const string InvalidEncryptionKeyOrAlgorithm = "E0000600";
	}

}
