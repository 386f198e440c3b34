// Stands in for the Xamarin.Forms.Maps package (only the members the app calls). Map is a plain
// View that keeps its pins and the region last moved to; no map is drawn. There is no geocoding
// service here, so an address lookup fails.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
	public struct Position
	{
		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public struct Distance
	{
		const double MetersPerMile = 1609.344;

		public Distance(double meters) { Meters = meters; }

		public double Meters { get; }

		public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
	}

	public sealed class MapSpan
	{
		const double EarthRadiusMeters = 6371000;

		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			LatitudeDegrees = latitudeDegrees;
			LongitudeDegrees = longitudeDegrees;
		}

		public Position Center { get; }
		public double LatitudeDegrees { get; }
		public double LongitudeDegrees { get; }

		/// <summary>The span whose height and width are twice the radius around center.</summary>
		public static MapSpan FromCenterAndRadius(Position center, Distance radius)
		{
			var latitudeDegrees = radius.Meters / EarthRadiusMeters * 180 / Math.PI;
			var longitudeDegrees = latitudeDegrees / Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 1e-6);
			return new MapSpan(center, 2 * latitudeDegrees, Math.Min(2 * longitudeDegrees, 360));
		}
	}

	public class Pin
	{
		public string Label { get; set; }
		public string Address { get; set; }
		public Position Position { get; set; }
	}

	public class Map : View
	{
		public bool IsShowingUser { get; set; }
		public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
		/// <summary>The region last passed to MoveToRegion.</summary>
		public MapSpan VisibleRegion { get; private set; }

		public void MoveToRegion(MapSpan mapSpan)
		{
			VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
		}
	}

	public class Geocoder
	{
		public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address) =>
			throw new InvalidOperationException("No geocoding service on this phone.");
	}
}
