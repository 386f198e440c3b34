namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// Feedback from the app (helpType 4), sent on to support by email.
	/// </summary>
	public class SendFeedbackRequest
	{
		public int helpType { get; set; }
		public string name { get; set; }
		public string company { get; set; }
		public string emailAddress { get; set; }
		public int deviceId { get; set; }
		public string model { get; set; }
		public string osVersion { get; set; }
		public string appVersion { get; set; }
		public int appId { get; set; }
		public string locale { get; set; }
		public string comments { get; set; }
		public string membershipNumber { get; set; }
	}

	/// <summary>
	/// EmailID numbers the email sent; above 0 when it went.
	/// </summary>
	public class SendFeedbackResponse
	{
		public int EmailID { get; set; }
	}

	/// <summary>
	/// A request for help from support.
	/// </summary>
	public class GetHelpRequest
	{
		public int helpType { get; set; }
		public string name { get; set; }
		public string company { get; set; }
		public string emailAddress { get; set; }
		public int deviceId { get; set; }
		public string model { get; set; }
		public string osVersion { get; set; }
		public string appVersion { get; set; }
		public int appId { get; set; }
		public string locale { get; set; }
		public string description { get; set; }
		public string lastMembership { get; set; }
		public string phoneNumber { get; set; }
		public string homeCountry { get; set; }
		public string latitude { get; set; }
		public string longitude { get; set; }
	}

	public class GetHelpResponse
	{
		public int EmailID { get; set; }
	}
}
