// Stands in for the Vismo location SDK: a phone whose position and location permission the start sets,
// and which reports its position while monitoring (at its start, every few seconds, and on a move).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Vismo.Location;
using Plugin.Vismo.Permissions;

namespace Plugin.Vismo.Location
{
	public class DeviceLocation
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string CountryCode { get; set; }
		public bool HasValidPosition { get; set; }
	}

	public class LocationOptions
	{
	}
}

namespace Plugin.Vismo.Permissions
{
	public enum PermissionStatus
	{
		Denied,
		WhenInUse,
		Always
	}
}

namespace Plugin.Vismo.Abstractions
{
	// This internal type only makes the namespace the app imports exist.
	interface INamespaceAnchor { }
}

namespace Plugin.Vismo
{
	public interface IPlugin
	{
		bool IsInitialized { get; }
		Task<DeviceLocation> GetPositionAsync(LocationOptions options);
		Task<PermissionStatus> CheckLocationPermissionStatusAsync();
		Task<PermissionStatus> RequestLocationPermissionAsync();
		Task SetDeviceIdentifierAsync(int deviceIdentifier);
		Task SetPushTokenAsync(string pushToken);
		Task SetLocationBasedAlertsEnabled(bool enabled);
		Task StartMonitoringLocationAsync();
		Task StopMonitoringLocationAsync();
		void OnSleep();
		void OnResume();
	}

	public static class VismoPlugin
	{
		public static PhoneLocation Current { get; } = new PhoneLocation();
	}

	public class PhoneLocation : IPlugin
	{
		public bool IsInitialized => true;

		public DeviceLocation Position { get; set; }

		public PermissionStatus Permission { get; set; } = PermissionStatus.Always;

		/// <summary>Raised on a worker thread each time the phone reports its position while monitoring.</summary>
		public event Action Reported;
		static readonly TimeSpan ReportEvery = TimeSpan.FromSeconds(3);
		Timer reporting;

		public Task<DeviceLocation> GetPositionAsync(LocationOptions options) => Task.FromResult(Position);

		public Task<PermissionStatus> CheckLocationPermissionStatusAsync() => Task.FromResult(Permission);

		public Task<PermissionStatus> RequestLocationPermissionAsync() => Task.FromResult(Permission);

		public Task SetDeviceIdentifierAsync(int deviceIdentifier)
		{
			return Task.CompletedTask;
		}

		public Task SetPushTokenAsync(string pushToken)
		{
			return Task.CompletedTask;
		}

		public Task SetLocationBasedAlertsEnabled(bool enabled)
		{
			return Task.CompletedTask;
		}

		public Task StartMonitoringLocationAsync()
		{
			if (reporting == null)
				reporting = new Timer(_ => Report(), null, TimeSpan.Zero, ReportEvery);
			return Task.CompletedTask;
		}

		public Task StopMonitoringLocationAsync()
		{
			reporting?.Dispose();
			reporting = null;
			return Task.CompletedTask;
		}

		public void MoveTo(DeviceLocation position)
		{
			Position = position;
			Report();
		}

		void Report()
		{
			if (reporting != null)
				Reported?.Invoke();
		}

		public void OnSleep()
		{
		}

		public void OnResume()
		{
		}
	}
}
