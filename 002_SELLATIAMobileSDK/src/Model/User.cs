/*
 * Holds the signed-in user in one object and defines the bodies for reading, creating and updating
 * a profile and for logging profile changes. User keeps device details, membership and profile
 * together. Membership and Profile start as empty objects, so their fields can be set at once,
 * while CurrentLocation and Tokens stay null until they are assigned. The request bodies carry IDs
 * as text with lower camel case names, while User and ProfileChangeLog hold DeviceId as an int, so
 * the number must be turned into text when a request is built.
 */
using System;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// The signed-in user: device, membership, profile and tokens together.
	/// </summary>
	public class User
	{
		public string UserName { get; set; }
		public string Email { get; set; }
		public string MembershipNumber { get; set; }
		public bool? OrgConfirmationStatus { get; set; }
		public int DeviceId { get; set; }
		public string Model { get; set; }
		public string OsVersion { get; set; }
		public string AppVersion { get; set; }
		public string Locale { get; set; }
		public string Language { get; set; }
		public Location CurrentLocation { get; set; }
		/// <summary>
		/// Empty at first: the app fills them in field by field.
		/// </summary>
		public MembershipInfo Membership { get; set; } = new MembershipInfo();
		public UserProfile Profile { get; set; } = new UserProfile();
		/// <summary>
		/// This property has no initializer, unlike Membership and Profile, so it is null until
		/// tokens are stored.
		/// </summary>
		public IdentityTokens Tokens { get; set; }
	}

	public class UserProfile
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string EmailAddress { get; set; }
		public string MobileNumberCountryCode { get; set; }
		public string MobileNumber { get; set; }
		public int CountryOfResidence { get; set; }
		public bool OptInToLocationTracking { get; set; }
		public string SecurityQuestionText { get; set; }
		public string SecurityQuestionType { get; set; }
		/// <summary>
		/// These dates are non-nullable, so a date absent from the JSON stays DateTime.MinValue
		/// rather than null.
		/// </summary>
		public DateTime PasswordUpdatedDate { get; set; }
		public DateTime SecurityQuestionUpdatedDate { get; set; }
		public DateTime ModifiedAt { get; set; }
		/// <summary>
		/// Copied by the SDK from GetUserProfileResponse.ProfileSource.
		/// </summary>
		public string ProfileSource { get; set; }
	}

	/// <summary>
	/// One change to a profile or membership, written to the audit log.
	/// </summary>
	public class ProfileChangeLog
	{
		/// <summary>
		/// Has the same fields as ProfileChangesLogRequest under capitalised names, with DeviceId
		/// as an int where the request has a string.
		/// </summary>
		public int DeviceId { get; set; }
		public string IndividualID { get; set; }
		public int UpdateTypeId { get; set; }
		public string Email { get; set; }
		public string InitialValue { get; set; }
		public string UpdatedValue { get; set; }
		public string FromMembershipNumber { get; set; }
		public string ToMembershipNumber { get; set; }
	}

	public class ProfileChangesLogRequest
	{
		public string deviceId { get; set; }
		public string individualID { get; set; }
		public int updateTypeId { get; set; }
		public string email { get; set; }
		public string initialValue { get; set; }
		public string updatedValue { get; set; }
		public string fromMembershipNumber { get; set; }
		public string toMembershipNumber { get; set; }
	}

	/// <summary>
	/// With credentialsOnly the answer is a GetUserCredentialDetailsResponse.
	/// </summary>
	public class GetUserProfileRequest
	{
		public string membershipId { get; set; }
		public string individualId { get; set; }
		public string deviceId { get; set; }
		public string model { get; set; }
		public string osVersion { get; set; }
		public string appVersion { get; set; }
		public bool credentialsOnly { get; set; }
	}

	public class GetUserProfileResponse
	{
		public UserProfile Profile { get; set; }
		public string ProfileSource { get; set; }
	}

	public class GetUserCredentialDetailsResponse
	{
		public CredentialDetails Profile { get; set; }
	}

	public class CreateUserProfileRequest
	{
		public string membershipId { get; set; }
		public string deviceId { get; set; }
		public string model { get; set; }
		public string osVersion { get; set; }
		public string appVersion { get; set; }
		public string firstName { get; set; }
		public string lastName { get; set; }
		public string mobileNumberCountryCode { get; set; }
		public string mobileNumber { get; set; }
		public string emailAddress { get; set; }
		public int countryOfResidence { get; set; }
		public bool optInToLocationTracking { get; set; }
		/// <summary>
		/// Only creation sends a username. UpdateUserProfileRequest has no username and instead
		/// carries an individualId, the kind of ID that CreateUserProfileResponse returns as
		/// IndividualID.
		/// </summary>
		public string username { get; set; }
	}

	public class CreateUserProfileResponse
	{
		public string IndividualID { get; set; }
	}

	public class UpdateUserProfileRequest
	{
		public string individualId { get; set; }
		public string membershipId { get; set; }
		public string deviceId { get; set; }
		public string model { get; set; }
		public string osVersion { get; set; }
		public string appVersion { get; set; }
		public string firstName { get; set; }
		public string lastName { get; set; }
		public string mobileNumberCountryCode { get; set; }
		public string mobileNumber { get; set; }
		public string emailAddress { get; set; }
		public int countryOfResidence { get; set; }
		public bool optInToLocationTracking { get; set; }
	}

	public class UpdateUserProfileResponse
	{
		/// <summary>
		/// Lower case, unlike the Success of other responses. Json.NET matches property names
		/// without regard to case when reading, so either spelling of the JSON key fills it.
		/// </summary>
		public bool success { get; set; }
	}
}
