// Stands in for XLabs.Platform: the device, display and network interfaces the app reads, and a plain phone
// that answers them with what the start gives it (screen, names, network state).
using System;
using System.Threading.Tasks;
using XLabs.Platform.Services;

namespace XLabs.Platform.Device
{
	public interface IDisplay
	{
		int Width { get; }
		int Height { get; }
		double Scale { get; }
	}

	public interface IDevice
	{
		string Name { get; }
		string FirmwareVersion { get; }
		string HardwareVersion { get; }
		IDisplay Display { get; }
		INetwork Network { get; }
	}

	/// <summary>
	/// Screen size in pixels and pixels per device-independent unit.
	/// </summary>
	public class PhoneDisplay : IDisplay
	{
		public int Width { get; set; } = 1080;
		public int Height { get; set; } = 1920;
		public double Scale { get; set; } = 3;
	}

	public class PhoneDevice : IDevice
	{
		public string Name { get; set; } = "Phone";
		public string FirmwareVersion { get; set; } = "10";
		public string HardwareVersion { get; set; } = "Headless";
		public PhoneDisplay Display { get; } = new PhoneDisplay();
		public PhoneNetwork Network { get; } = new PhoneNetwork();
		IDisplay IDevice.Display => Display;
		INetwork IDevice.Network => Network;
	}
}

namespace XLabs.Platform.Services
{
	public enum NetworkStatus
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaWiFiNetwork
	}

	public interface INetwork
	{
		NetworkStatus InternetConnectionStatus();
		Task<bool> IsReachable(string host, TimeSpan timeout);
	}

	/// <summary>
	/// The network state the start sets (Wi-Fi unless told otherwise); every host is reachable when online.
	/// </summary>
	public class PhoneNetwork : INetwork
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
