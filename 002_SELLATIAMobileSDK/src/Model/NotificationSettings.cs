/*
 * Plain data for reading and changing a device's push notification settings and for confirming
 * that a push arrived. Settings come back as a NotificationSettings inside
 * GetNotificationSettingsResponse and are sent back as the flat UpdateNotificationSettingsRequest,
 * whose fields match NotificationSettings one by one apart from LocationFinderAtHome.
 */
namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// Which push notifications the device gets.
	/// </summary>
	public class NotificationSettings
	{
		public bool PushNotificationsOptIn { get; set; }
		public int HomeCountry { get; set; }
		public bool SkipHomeCountry { get; set; }
		public bool SendMedical { get; set; }
		public bool SendSecurity { get; set; }
		public bool LocationFinder { get; set; }
	}

	public class GetNotificationSettingsRequest
	{
		/// <summary>
		/// The device ID is text here and in the other requests of this file, while User.DeviceId
		/// is an int.
		/// </summary>
		public string deviceId { get; set; }
	}

	public class GetNotificationSettingsResponse
	{
		public NotificationSettings NotificationSettings { get; set; }
	}

	public class UpdateNotificationSettingsRequest
	{
		public string deviceId { get; set; }
		public bool pushNotificationsOptIn { get; set; }
		public int homeCountry { get; set; }
		public bool skipHomeCountry { get; set; }
		public bool sendMedical { get; set; }
		public bool sendSecurity { get; set; }
		public bool LocationFinder { get; set; }
		/// <summary>
		/// NotificationSettings has no matching property, so this value cannot be filled from a
		/// settings read.
		/// </summary>
		public bool LocationFinderAtHome { get; set; }
	}

	public class UpdateNotificationSettingsResponse
	{
		public bool Success { get; set; }
	}

	/// <summary>
	/// Confirms that a push notification arrived; with ReturnNotification the answer's body
	/// carries the notification.
	/// </summary>
	public class ConfirmPushNotificationRequest
	{
		public long NotificationID { get; set; }
		public string DeviceId { get; set; }
		public bool ReturnNotification { get; set; }
		public string Query { get; set; }
	}

	public class ConfirmPushNotificationResponse
	{
		public string Status { get; set; }
		public string body { get; set; }
	}
}
