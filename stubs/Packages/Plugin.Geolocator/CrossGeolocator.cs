// Stands in for Plugin.Geolocator: only whether the phone has location hardware.
namespace Plugin.Geolocator
{
	public static class CrossGeolocator
	{
		public static bool IsSupported { get; set; } = true;
	}
}
