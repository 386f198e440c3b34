namespace SELLATIA.MobileSDK.EnumTypes
{
	/// <summary>
	/// Push notification categories, as sent in the "category" query value. Each value is its name.
	/// </summary>
	public static class NotificationCategory
	{
		public const string alert = "alert";
		public const string chatmessage = "chatmessage";
		public const string chatsurvey = "chatsurvey";
		public const string incident_automatic_checkin = "incident_automatic_checkin";
		public const string incident_prompted_checkin = "incident_prompted_checkin";
		public const string legacyalert = "legacyalert";
		public const string location_alert_click = "location_alert_click";
		public const string otheralert = "otheralert";
		public const string traveltracker = "traveltracker";
		public const string tt_prompted_checkin = "tt_prompted_checkin";
	}
}
