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
	/// Maps the middleware statuses that DataService does not map itself (it handles
	/// USERNAME_EXISTS, EMAIL_NOT_SUPPORTED and the MEMBERSHIP_NUMBER ones before asking) to
	/// SELLATIAMobileErrorCodes.
	/// </summary>
	public static class SELLATIAMiddlewareStatusCodes
	{
		public static string GetErrorCode(string status)
		{
			switch (status)
			{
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
