using System.Collections.Generic;

namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// Country guide section IDs by category. The first section of a guide is its overview and
	/// is not looked up here.
	/// </summary>
	public static class Constants
	{
		public static List<int> GetMedicalSections()
		{
			return new List<int> { 2, 3, 4 };
		}

		public static List<int> GetSecuritySections()
		{
			return new List<int> { 5, 6, 7 };
		}

		public static List<int> GetTravelSections()
		{
			return new List<int> { 8, 9, 10 };
		}
	}

	/// <summary>
	/// Maps the status strings the middleware answers with to SELLATIAMobileErrorCodes.
	/// </summary>
	public static class SELLATIAMiddlewareStatusCodes
	{
		public static string GetErrorCode(string status)
		{
			switch (status)
			{
				case "USERNAME_EXISTS":
					return SELLATIAMobileErrorCodes.EmailAddressExistsException;
				case "EMAIL_NOT_SUPPORTED":
					return SELLATIAMobileErrorCodes.UnsupportedMemberDomainException;
				case "MEMBERSHIP_NUMBER_INVALID":
					return SELLATIAMobileErrorCodes.InvalidMemberNumber;
				case "MEMBERSHIP_NUMBER_MISSING":
					return SELLATIAMobileErrorCodes.MembershipNumberMissing;
				case "MEMBERSHIP_TYPE_BLANK":
					return SELLATIAMobileErrorCodes.MembershipTypeBlank;
				case "MOBILE_NOT_ENABLED":
					return SELLATIAMobileErrorCodes.MobileNotEnabled;
				default:
					return SELLATIAMobileErrorCodes.UnknownException;
			}
		}
	}
}
