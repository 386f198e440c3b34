using System.Collections.Generic;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// An alert for a country; same names as the app's Alerts row.
	/// </summary>
	public class Alert
	{
		public int AlertID { get; set; }
		public int CountryID { get; set; }
		public string AlertType { get; set; }
		public bool IsSpecialAdvisory { get; set; }
		public string Title { get; set; }
		public string Body { get; set; }
		public string LiveAt { get; set; }
		public long DateSort { get; set; }
		public int SeverityLevelId { get; set; }
	}

	/// <summary>
	/// Body of setCurrentCountryAndGetAlerts and countryAlerts.
	/// </summary>
	public class CountryAlertRequest
	{
		public string membershipNumber { get; set; }
		public int deviceId { get; set; }
		public string membershipType { get; set; }
		public string locale { get; set; }
		public Country[] countries { get; set; }

		public class Country
		{
			public int countryId { get; set; }
		}
	}

	public class CountryAlertResponse
	{
		public List<Alert> Alerts { get; set; }
	}

	public class GlobalAlertRequest
	{
		public string membershipNumber { get; set; }
		public int deviceId { get; set; }
		public string locale { get; set; }
	}

	public class GlobalAlertResponse
	{
		public GlobalAlertSpecialAdvisory[] SpecialAdvisories { get; set; }
	}

	/// <summary>
	/// A special advisory that applies everywhere.
	/// </summary>
	public class GlobalAlertSpecialAdvisory : Alert
	{
	}
}
