// Stand-in for Plugin.Permissions: every permission is granted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
	public enum Permission
	{
		Camera,
		Location,
		Sensors,
		Storage
	}

	public enum PermissionStatus
	{
		Denied,
		Granted
	}

	public interface IPermissions
	{
		Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
		Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
		bool OpenAppSettings();
	}
}

namespace Plugin.Permissions
{
	public static class CrossPermissions
	{
		public static bool IsSupported => true;

		public static IPermissions Current { get; } = new GrantAll();

		class GrantAll : IPermissions
		{
			public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
			{
				// Always Granted here. The real plugin reports the device's actual status.
				return Task.FromResult(PermissionStatus.Granted);
			}

			public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
			{
				return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));
			}

			public bool OpenAppSettings()
			{
				Console.WriteLine("[impostazioni app]");
				return true;
			}
		}
	}
}
