using System.Collections.Generic;

namespace SELLATIA.MobileSDK.Model
{
	/// <summary>
	/// One trip of the user's itinerary.
	/// </summary>
	public class TravelItinerary
	{
		public List<TravelItinerarySegment> segments { get; set; }
	}

	/// <summary>
	/// A leg or stay of a trip. Dates stay text as sent; depArr is "D" or "A" (departure or
	/// arrival).
	/// </summary>
	public class TravelItinerarySegment
	{
		/// <summary>
		/// A TravelSegmentType value.
		/// </summary>
		public int segmentType { get; set; }
		public string depArr { get; set; }
		public string supplier { get; set; }
		public string flightNumber { get; set; }
		public string operatingAirline { get; set; }
		public string operatingFlightNumber { get; set; }
		public string reservationCode { get; set; }
		public string startDate { get; set; }
		public string startFacility { get; set; }
		public string startLocation { get; set; }
		public string endDate { get; set; }
		public string endFacility { get; set; }
		public string endLocation { get; set; }
	}

	public class GetTravelItineraryRequest
	{
		public string deviceId { get; set; }
		public string membershipId { get; set; }
		public string individualId { get; set; }
	}

	public class GetTravelItineraryResponse
	{
		public TravelItinerary[] segmentHeaders { get; set; }
	}
}
