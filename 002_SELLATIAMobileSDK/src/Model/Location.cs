using System.Globalization;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// A country as synchronised from the server; the app keeps these as rows of its Country
	/// table, so the names are its columns.
	/// </summary>
	public class Country
	{
		public int CountryID { get; set; }
		public int TSSCountryID { get; set; }
		public string CountryName { get; set; }
		public string ChatCountry { get; set; }
		public string CountryCode { get; set; }
		public int CallingCode { get; set; }
		public int CenterID { get; set; }
		public bool Favorite { get; set; }
	}

	/// <summary>
	/// A position and the code of the country it lies in.
	/// </summary>
	public class LocationGeoPoint
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string PhysicalCountryCode { get; set; }
	}

	/// <summary>
	/// Where the user is: the position, the country, and the assistance number to call there.
	/// </summary>
	public class Location : LocationGeoPoint
	{
		public Country Country { get; set; }
		public bool GPSAcquired { get; set; }
		public string AssistanceCenterName { get; set; }
		public string DialNumber { get; set; }

		/// <summary>
		/// Six decimals, with a point whatever the culture, e.g. "51.507400".
		/// </summary>
		public string LatitudeFormatted
		{
			get { return Latitude.ToString("F6", CultureInfo.InvariantCulture); }
		}

		public string LongitudeFormatted
		{
			get { return Longitude.ToString("F6", CultureInfo.InvariantCulture); }
		}
	}

	/// <summary>
	/// An area named in a location-based push notification.
	/// </summary>
	public class Region
	{
	}

	public class GetCountryInfoByLocationRequest
	{
		public int deviceId { get; set; }
		public string latitude { get; set; }
		public string longitude { get; set; }
	}

	/// <summary>
	/// CountryID is the number as text; empty when no country matches.
	/// </summary>
	public class GetCountryInfoByLocationResponse
	{
		public string CountryID { get; set; }
	}

	public class SetCheckInRequest
	{
		public string membershipNumber { get; set; }
		public string deviceId { get; set; }
		public string latitude { get; set; }
		public string longitude { get; set; }
		public string profileId { get; set; }
		public int severityId { get; set; }
		public string checkInCountry { get; set; }
		public int alertID { get; set; }
	}

	public class SetCheckInResponse
	{
		public bool Success { get; set; }
	}
}
