using System;
using Newtonsoft.Json;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// Registers the device or updates what the server knows of it. deviceId is left 0 for a
	/// device that has none yet.
	/// </summary>
	public class SetDeviceInfoRequest
	{
		public int deviceId { get; set; }
		public string platform { get; set; }
		public string model { get; set; }
		public string osVersion { get; set; }
		public int screenWidth { get; set; }
		public int screenHeight { get; set; }
		public int appId { get; set; }
		/// <summary>
		/// The push notification token.
		/// </summary>
		public string token { get; set; }
		public string appVersion { get; set; }
		public string codeChallenge { get; set; }
		public string oSLocationServices { get; set; }
		public bool? oSPushEnabled { get; set; }
		public string interfaceLanguage { get; set; }
		public string contentLanguage { get; set; }
		public string loggedInUser { get; set; }
		public DateTime? lastLogin { get; set; }
		public string individualId { get; set; }
		public int numberofSavedCountries { get; set; }
		public string currentCountry { get; set; }
		public bool? wifi { get; set; }
		public bool? cellular { get; set; }
		public string membershipNumber { get; set; }
	}

	/// <summary>
	/// DeviceID above 0 when the device is registered; AccessCode is then exchanged for a
	/// device token.
	/// </summary>
	public class SetDeviceInfoResponse
	{
		public int DeviceID { get; set; }
		public string AccessCode { get; set; }
		public bool ForceUpgrade { get; set; }
		public string MembershipNumber { get; set; }
	}

	/// <summary>
	/// Base of a request that can show itself as JSON (for logging).
	/// </summary>
	public class RequestBase
	{
		public string ToJSON()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
