// Stands in for Plugin.Permissions: a phone on which every permission is granted unless the start says
// otherwise. Only the members the app calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
	public enum Permission
	{
		Camera,
		LocationAlways,
		LocationWhenInUse,
		Photos
	}

	public enum PermissionStatus
	{
		Denied,
		Granted,
		Unknown
	}
}

namespace Plugin.Permissions
{
	public static class CrossPermissions
	{
		public static PhonePermissions Current { get; } = new PhonePermissions();
	}

	/// <summary>
	/// Answers synchronously (callers block on .Result).
	/// </summary>
	public class PhonePermissions
	{
		public Dictionary<Permission, PermissionStatus> Statuses { get; } = new Dictionary<Permission, PermissionStatus>();

		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			lock (Statuses)
				return Task.FromResult(Statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted);
		}

		public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			var result = new Dictionary<Permission, PermissionStatus>();
			foreach (var permission in permissions)
				result[permission] = await CheckPermissionStatusAsync(permission);
			return result;
		}

		public bool OpenAppSettings() => false;
	}
}
