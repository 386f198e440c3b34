// Stands in for XLabs.Platform: the device the app reads (screen, names, network state), a plain phone that
// answers with what the start gives it.
using System;
using System.Threading.Tasks;
using XLabs.Platform.Services;

namespace XLabs.Platform.Device
{
	public interface IDevice
	{
		string Name { get; }
		string FirmwareVersion { get; }
		string HardwareVersion { get; }
		PhoneDisplay Display { get; }
		PhoneNetwork Network { get; }
	}

	/// <summary>
	/// Screen size in pixels and pixels per device-independent unit.
	/// </summary>
	public class PhoneDisplay
	{
		public int Width { get; } = 1080;
		public int Height { get; } = 1920;
		public double Scale { get; } = 3;
	}

	public class PhoneDevice : IDevice
	{
		public string Name { get; set; }
		public string FirmwareVersion { get; } = "10";
		public string HardwareVersion { get; } = "Headless";
		public PhoneDisplay Display { get; } = new PhoneDisplay();
		public PhoneNetwork Network { get; } = new PhoneNetwork();
	}
}

namespace XLabs.Platform.Services
{
	public enum NetworkStatus
	{
		NotReachable,
		ReachableViaWiFiNetwork
	}

	/// <summary>
	/// The network state the start sets (Wi-Fi unless told otherwise); every host is reachable when online.
	/// </summary>
	public class PhoneNetwork
	{
		public NetworkStatus Status { get; set; } = NetworkStatus.ReachableViaWiFiNetwork;

		public NetworkStatus InternetConnectionStatus() => Status;

		public Task<bool> IsReachable(string host, TimeSpan timeout) => Task.FromResult(Status != NetworkStatus.NotReachable);
	}
}

namespace XLabs.Platform.Services.Geolocation
{
	/// <summary>
	/// Only named by the app (in an alias it never uses).
	/// </summary>
	public struct Position
	{
	}
}
