// Stands in for the Xamarin.Forms.Maps package (only the members the app calls). Map is a plain
// View that keeps its pins; no map is drawn. The geocoder knows the cities the server's data names.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
		public static Distance FromMiles(double miles) => new Distance();
	}

	public sealed class MapSpan
	{
		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
		}

		public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, 0, 0);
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
		public void MoveToRegion(MapSpan mapSpan)
		{
		}
	}

	public class Geocoder
	{
		static readonly Dictionary<string, Position> cities = new Dictionary<string, Position>
		{
			["London"] = new Position(51.5074, -0.1278),
			["Paris"] = new Position(48.8566, 2.3522),
			["Philadelphia"] = new Position(39.9526, -75.1652),
			["Singapore"] = new Position(1.3048, 103.8318),
			["Nairobi"] = new Position(-1.2921, 36.8219),
			["Johannesburg"] = new Position(-26.2041, 28.0473),
		};

		/// <summary>The positions of the listed cities that the address names.</summary>
		public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address) =>
			Task.FromResult(cities.Where(c => (address ?? "").IndexOf(c.Key, StringComparison.OrdinalIgnoreCase) >= 0).Select(c => c.Value));
	}
}
