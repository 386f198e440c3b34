using System.Collections.Generic;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// What a membership (the member's organisation) gives the app: its features and contacts.
	/// </summary>
	public class MembershipInfo
	{
		public string MembershipNumber { get; set; }
		public string MembershipType { get; set; }
		public string CompanyName { get; set; }
		public string CompanyLogo { get; set; }
		public string DedicatedLineNumber { get; set; }
		public bool ChatEnable { get; set; }
		public bool FindMeEnabled { get; set; }
		public bool ForceProfileUpdate { get; set; }
		public bool ForceLogout { get; set; }
		public bool MedicalInfo { get; set; }
		public bool TravelInfo { get; set; }
		public bool TravelTracker { get; set; }
		public bool PushNotifications { get; set; }
		public bool LocationTracking { get; set; }
		/// <summary>
		/// Set by the SDK from the response around it, not sent inside MembershipInfo.
		/// </summary>
		public string StatusCode { get; set; }
		/// <summary>
		/// The organisation's own menu entries, filled by the SDK from the response's CustomMenu.
		/// </summary>
		public List<CustomMenu> CompanyResources { get; set; }
	}

	/// <summary>
	/// One menu entry of a membership; same names as the app's HamBurgerMenu row.
	/// </summary>
	public class CustomMenu
	{
		public int MenuID { get; set; }
		public string MenuTitle { get; set; }
		public string ModuleName { get; set; }
		public string MenuIcon { get; set; }
	}

	/// <summary>
	/// Body of membershipInformation (by number) and membershipInfoByEmail (by email).
	/// </summary>
	public class GetMembershipInfoRequest
	{
		public int deviceId { get; set; }
		public string locale { get; set; }
		public string membershipNumber { get; set; }
		public string appVersion { get; set; }
		public string emailAddress { get; set; }
	}

	/// <summary>
	/// StatusCode is "OK", "MEMBERSHIP_TYPE_BLANK" or "MOBILE_NOT_ENABLED".
	/// </summary>
	public class GetMembershipInfoResponse
	{
		public string StatusCode { get; set; }
		public MembershipInfo MembershipInfo { get; set; }
		public List<CustomMenu> CustomMenu { get; set; }
	}

	public class GetMembershipByEmailResponse
	{
		/// <summary>
		/// The middleware's status strings, such as USERNAME_EXISTS.
		/// </summary>
		public string[] StatusCodes { get; set; }
		/// <summary>
		/// The SDK error codes for StatusCodes, added by the SDK.
		/// </summary>
		public List<string> StatusCodeList { get; set; } = new List<string>();
		public GetMembershipInfoResponse GetMembershipInfoResponse { get; set; }
	}

	public class GetMembershipNumberRequest
	{
		public int helpType { get; set; }
		public string emailAddress { get; set; }
	}

	public class GetMembershipNumberResponse
	{
		public string membershipNumber { get; set; }
	}
}
