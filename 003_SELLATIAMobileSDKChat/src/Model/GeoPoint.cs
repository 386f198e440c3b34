/*
 * Geolocation with coordinates and place names; having no JsonProperty attributes, it is matched
 * by Json.NET on property names.
 */
namespace SELLATIA.MobileSDK.Chat.Model
{
    public class GeoPoint:SELLATIAChatObject
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public string CountryName { get; set; }

        public string CountryCode { get; set; }

        public string Region { get; set; }

        public string City { get; set; }
    }
}
