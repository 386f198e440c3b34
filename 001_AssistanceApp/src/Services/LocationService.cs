/*
 * Wraps a location plugin to read the device position and keep the app's stored coordinates and
 * cached physical country current. Each position read (GetCurrentCountry, RefreshLocation,
 * GetCurrentLocation) is passed through LocationChanged, which updates the country and
 * Settings.CurrentLocation only when they differ from what is stored. Most plugin calls first
 * check the plugin's IsInitialized flag and otherwise log and return a neutral result, while
 * GetCurrentLocation throws instead. Init must run before positions are mapped, because it
 * registers the DeviceLocation/LocationGeoPoint mappings. Calls that set the device id run one at
 * a time across all instances through a static semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;

using Plugin.Vismo.Location;
using Plugin.Vismo.Permissions;

using Plugin.Geolocator;
using Plugin.Permissions;

using ExpressMapper;

using Newtonsoft.Json;
using Xamarin.Forms;

namespace AssistanceApp.Services
{
    public class LocationService : AppServiceBase
    {
        /// <summary>
        /// Read once from the plugin's static Current when the service is constructed; every plugin
        /// call in this class goes through this field.
        /// </summary>
        private Plugin.Vismo.IPlugin LocationPlugin = Plugin.Vismo.VismoPlugin.Current;
        /// <summary>
        /// Static, so it counts constructions across all instances: the first service gets
        /// InstanceId 1, the second 2, and so on, which shows up in LogPrefix.
        /// </summary>
        private static int instanceCount = 0; // For Debugging only

        #region Constructor
        public LocationService() : base("LOCATIONSERVICE")
        {
            instanceCount++;
            InstanceId = instanceCount; // For Debugging only
        }
        #endregion

        #region Initialization & Setup
        /// <summary>
        /// Should be called once at App start
        /// </summary>
        /// <param name="backgroundOnly">Only set if the app is started from the background with the URBANAIR Plugin not initialized</param>
        /// <returns></returns>
        public void Init(bool backgroundOnly = false)
        {
            // Mappings are registered before the flag is set, so IsInitialized is true only after
            // registration has returned.
            RegisterMapping();
            IsInitialized = true;
        }

        /// <summary>
        /// Map the 2 location data types.
        /// </summary>
        public void RegisterMapping()
        {
            // The country field has different names on the two types (PhysicalCountryCode vs
            // CountryCode), so it is mapped explicitly in both directions; other members are left
            // to the mapper's name-matching conventions.
            Mapper.Register<LocationGeoPoint, DeviceLocation>()
               .Member(dest => dest.CountryCode, src => src.PhysicalCountryCode);
            Mapper.Register<DeviceLocation, LocationGeoPoint>()
               .Member(dest => dest.PhysicalCountryCode, src => src.CountryCode);
        }
        #endregion Initialization & Setup

        #region Location Change Events
        /// <summary>
        /// Process any changes to the physical country.
        /// </summary>
        /// <param name="newCountryCode"></param>
        private void ProcessPossibleCountryChange(string newCountryCode)
        {
            // Every failure is logged and swallowed, so callers in the location-change path never
            // see an exception from the country check.
            try
            {
                LogManager.ShowDebug($"{LogPrefix} Checking for Country change");
                // A null or empty code ends the check before the cache or analytics are touched.
                if (string.IsNullOrEmpty(newCountryCode))
                {
                    LogManager.ShowDebug($"{LogPrefix} Country Code is null. Probably due to no network");
                    return;
                }

                LogManager.ShowDebug($"{LogPrefix} Country Code: {newCountryCode}");
                // The comparison ignores case, so "GB" against a cached "gb" counts as unchanged.
                // CurrentLocationSet is tested first, so PhysicalCountryCode is only read once a
                // location exists; with none set, any non-empty code is treated as a change.
                if (Service.LocalCache.CurrentLocationSet 
                    && newCountryCode.ToLower() == Service.LocalCache.CurrentLocation.PhysicalCountryCode.ToLower())
                {
                    LogManager.ShowDebug($"{LogPrefix} Physical Country has NOT changed");
                    return;
                }

                LogManager.ShowDebug($"{LogPrefix} Physical Country has changed to {newCountryCode}");
                // If the cache has no country for the code and the lookup yields null, the stored
                // physical country stays as it was, yet the analytics event below is still
                // tracked.
                Country newCountry = Service.LocalCache.GetCountry(newCountryCode);
                if (newCountry != null)
                {
                    Service.LocalCache.SetPhysicalCountry(newCountry);
                }

                Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_Background, "Changed Physical Country from BG Tracking");
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "Error in ProcessPossibleCountryChange");
            }
        }

        /// <summary>
        /// Applies one plugin position to app state in two independent steps: the country check
        /// first, then the coordinate update.
        /// </summary>
        private void LocationChanged(DeviceLocation location)
        {
            try
            {
                LogManager.ShowDebug("{0} VISMO: Location Changed to {1}, {2}", LogPrefix, location.Latitude.ToString(), location.Longitude.ToString());

                // check for valid position
                if (location == null || !location.HasValidPosition)
                {
                    return;
                }

                // Runs before the coordinate comparison, so a repeated identical position still
                // re-checks the country.
                ProcessPossibleCountryChange(location.CountryCode);

                // check if coordiates have really changed
                var appLocation = Service.Settings.CurrentLocation;
                // Exact double equality: any difference, however small, counts as movement and
                // triggers a write to Settings.
                if (appLocation.Latitude.Equals(location.Latitude) && appLocation.Longitude.Equals(location.Longitude))
                {
                    LogManager.ShowDebug("{0} VISMO: Location Updated called, but location has not changed", LogPrefix);
                    return;
                }

                // if location has changed update it
                appLocation.Latitude = location.Latitude;
                appLocation.Longitude = location.Longitude;
                // Assigning the modified value back through the Settings property makes the change
                // go through its setter instead of relying only on mutating the fetched object.
                Service.Settings.CurrentLocation = appLocation;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "LocationPlugin_LocationUpdated");
            }
        }
        #endregion

        #region Location API
        /// <summary>
        /// Starts Vismo background tracking
        /// </summary>
        /// <returns></returns>
        public async Task StartBackgroundTracking()
        {
            try
            {
                // When the plugin is not initialized the method returns quietly and no tracking is
                // started.
                if (!CheckIfLocationPluginIsInitialized())
                {
                    LogManager.ShowDebug("{0} LocationPlugin Is Not Initialized", LogPrefix);
                    return;
                }

                LogManager.ShowDebug($"{LogPrefix}: Starting Background Tracking");
                // Any exception from the plugin is caught below, so the returned task completes
                // normally even when starting fails.
                await LocationPlugin.StartMonitoringLocationAsync();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, $"{LogPrefix}, StartBackgroundTracking Exception {ex.Message}: ");
            }
        }

        /// <summary>
        /// Stops Vismo background tracking
        /// </summary>
        /// <returns></returns>
        public async Task StopBackgroundTracking()
        {
            try
            {
                if (!CheckIfLocationPluginIsInitialized())
                {
                    LogManager.ShowDebug("{0} LocationPlugin Is Not Initialized", LogPrefix);
                    return;
                }
                await LocationPlugin.StopMonitoringLocationAsync();
            }
            catch (Exception ex) { LogManager.LogException(ex, $"{LogPrefix}, StopBackgroundTracking Exception {ex.Message}: "); }
        }

        /// <summary>
        /// Gets current country
        /// </summary>
        /// <returns></returns>
        public async Task<Country> GetCurrentCountry()
        {
            // Returns null when the plugin is not initialized or on any exception; otherwise the
            // position updates Settings and the physical country as a side effect before the
            // country is looked up in the cache by code.
            try
            {
                if (!CheckIfLocationPluginIsInitialized())
                {
                    LogManager.ShowDebug("{0} LocationPlugin Is Not Initialized", LogPrefix);
                    return null;
                }
                LogManager.ShowDebug($"{LogPrefix} Getting COUNTRY from Vismo SDK");
                var position = await this.LocationPlugin.GetPositionAsync(new LocationOptions());
                LocationChanged(position);
                return Service.LocalCache.GetCountry(position.CountryCode);
            }
            catch (Exception ex) { LogManager.LogException(ex, "Error in GetCurrentCountry()"); }

            return null;
        }

        /// <summary>
        /// Checks that device location is enabled and the app has location permission.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsEnabledAsync()
        {
            // condition - device ok
            if (!CheckIfLocationPluginIsInitialized())
            {
                LogManager.ShowDebug("{0} LocationPlugin Is Not Initialized", LogPrefix);
                return false;
            }
            // The device-level check comes from the platform implementation resolved through
            // DependencyService; this method has no try block, so its exceptions reach the caller.
            var deviceEnabled = DependencyService.Get<IISOSLocationService>().IsDeviceLocationEnabled();

            // condition - app status ok
            var appCanLocateStatus = await LocationPlugin.CheckLocationPermissionStatusAsync();
            LogManager.ShowDebug("{0} Device Enabled = {1}", LogPrefix, deviceEnabled.ToString());
            LogManager.ShowDebug("{0} App Enabled = {1}", LogPrefix, appCanLocateStatus.ToString());
            var appLocationEnabled = false;
            // Both Always and WhenInUse count as enabled, and every other status leaves false.
            // Example: device on with WhenInUse gives true; device off with Always gives false.
            switch(appCanLocateStatus)
            {
                case PermissionStatus.Always:
                    appLocationEnabled = true;
                    break;
                case PermissionStatus.WhenInUse:
                    appLocationEnabled = true;
                    break;
                default:
                    break;
            }
            return deviceEnabled && appLocationEnabled;
        }

        public async Task<bool> IsAppLocationAlwaysEnabledAsync()
        {
            try
            {
                if (!CheckIfLocationPluginIsInitialized())
                {
                    LogManager.ShowDebug("{0} LocationPlugin Is Not Initialized", LogPrefix);
                    return false;
                }
                var appCanLocateStatus = await LocationPlugin.CheckLocationPermissionStatusAsync();

                LogManager.ShowDebug("{0} ALWAYS enabled = {1}", LogPrefix, appCanLocateStatus.ToString());
                // Stricter than IsEnabledAsync: only Always yields true, so WhenInUse returns
                // false here.
                return appCanLocateStatus == PermissionStatus.Always;
            }
            catch (Exception ex) { LogManager.LogException(ex, $"{LogPrefix}, IsAppLocationAlwaysEnabledAsync Exception {ex.Message}: "); }

            return false;
        }

        /// <summary>
        /// Uses the Geolocator and Permissions plugins rather than the main location plugin and
        /// waits synchronously on each check. It returns one of four fixed labels; LocationAlways
        /// is checked first, so "Always" wins when both permissions are granted.
        /// </summary>
        public string LocationServicesSetting()
        {
            if (!CrossGeolocator.IsSupported)
                return "Device Disabled";

            if (CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationAlways).Result == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                return "Always";
            else if (CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse).Result == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                return "When in use";

            return "Never";
        }

        public bool IsAvailable()
        {
            return true;
        }

        public async Task<bool> IsInRegion(List<SELLATIA.MobileSDK.Model.Region> regions)
        {
            return true;
        }
        #endregion Location API

        #region Location Utility Functions
        /// <summary>
        /// Refreshes location. Does not throw exceptions
        /// Used before calling inbackground methods
        /// </summary>
        public async Task RefreshLocation()
        {
            try
            {            
                // Position is read only when device and app permission both allow it; exceptions,
                // including those from IsEnabledAsync, are logged and not rethrown.
                if (await IsEnabledAsync())
                {
                    var position = await this.LocationPlugin.GetPositionAsync(new LocationOptions());
                    LocationChanged(position);
                }
            }
            catch (Exception ex) { LogManager.LogException(ex, $"{LogPrefix} RefreshLocation"); }
        }

        /// <summary>
        /// Unlike the other readers, this throws on each failed precondition. A missing plugin and
        /// disabled services share code E0000015, so only the message tells them apart.
        /// </summary>
        public async Task<LocationGeoPoint> GetCurrentLocation(bool summaryLocationOnly = false)
        {
            if (!CheckIfLocationPluginIsInitialized())
            {
                throw new SELLATIAMobileException("LocationPlugin Is Not Initialized", "E0000015");
            }

            if (!IsAvailable())
            {
                throw new SELLATIAMobileException("Location Not Available", "E0000800");
            }

            if (!await IsEnabledAsync())
            {
                throw new SELLATIAMobileException("Location Services Disabled", "E0000015");
            }

            var position = await this.LocationPlugin.GetPositionAsync(new LocationOptions());
            LocationChanged(position);
            
            // Relies on the mapping from RegisterMapping, which carries DeviceLocation.CountryCode
            // into LocationGeoPoint.PhysicalCountryCode.
            return Mapper.Map<DeviceLocation, LocationGeoPoint>(position);
        }
        #endregion Location Utility Functions

        #region Vismo Specific Calls

        //determines whether the plugins are being initialized together
        private static SemaphoreSlim semaSlimSetDeviceInfo = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The semaphore is static with a count of one, so concurrent calls from any instance run
        /// one at a time. A zero id exits before waiting and never takes the lock.
        /// </summary>
        public async Task SetDeviceInfo(int deviceId)
        {
            bool lockTaken = false;
            try
            {
                if (deviceId == 0)
                {
                    LogManager.ShowDebugWithExtraData($"{LogPrefix} SETDEVICEINFO for Vismo: Device ID is 0 - Exiting");
                    return;
                }

                LogManager.ShowDebugWithExtraData($"{LogPrefix} SETDEVICEINFO: Locking");
                // Waits with no timeout, so a call that never releases would block every later
                // call.
                await semaSlimSetDeviceInfo.WaitAsync();
                lockTaken = true;

                if (!CheckIfLocationPluginIsInitialized())
                {
                    LogManager.ShowDebug("{0} LocationPlugin Is Not Initialized", LogPrefix);
                    return;
                }
                // Stored before the plugin call, so the setting keeps the new id even if sending
                // it to the plugin then fails.
                Service.Settings.LocationServicesDeviceId = deviceId;

                LogManager.ShowDebug($"{LogPrefix} SETDEVICEINFO - Sending Device ID {deviceId} to Vismo");
                await LocationPlugin.SetDeviceIdentifierAsync(deviceId);
                LogManager.ShowDebug($"{LogPrefix} SETDEVICEINFO - Set Device ID {deviceId} at Vismo");
            }
            catch (Exception ex) { LogManager.LogException(ex, $"{LogPrefix} LocationService SetDeviceInfo ERROR: {ex.ToString()}"); }
            finally
            {
                LogManager.ShowDebug($"{LogPrefix} SETDEVICEINFO: Releasing Lock");
                // Releases only when this call took the lock. The early return for id 0 reaches this
                // finally without taking the lock, and this check keeps it from releasing a lock
                // it never took.
                if (lockTaken)
                {
                    semaSlimSetDeviceInfo.Release();
                    LogManager.ShowDebug($"{LogPrefix} SETDEVICEINFO: Released Lock");
                }
            }
        }


        

        /// <summary>
        /// Does not check plugin initialization; any failure, including an uninitialized plugin
        /// throwing, is logged and swallowed.
        /// </summary>
        public async Task SetPushTokenAsync(string deviceToken)
        {
            try
            {
                LogManager.ShowDebug($"{LogPrefix} SETPUSHTOKEN - Sending Device Token {deviceToken} to Vismo");
                await LocationPlugin.SetPushTokenAsync(deviceToken);
                LogManager.ShowDebug($"{LogPrefix} SETPUSHTOKEN - Set Device Token {deviceToken} at Vismo");
            }
            catch (Exception ex) { LogManager.LogException(ex, $"{LogPrefix} LocationService SetPushToken ERROR: {ex.ToString()}"); }
        }

        /// <summary>
        /// Same pattern as SetPushTokenAsync: forwards the flag to the plugin with no
        /// initialization check and logs any exception.
        /// </summary>
        public async Task SetLBAEnabledAsync(bool isLBAEnabled)
        {
            try
            {
                LogManager.ShowDebug($"{LogPrefix} SETLOCATIONBASEDALERTSENABLED - Sending LBA {isLBAEnabled} to Vismo");
                await LocationPlugin.SetLocationBasedAlertsEnabled(isLBAEnabled);
                LogManager.ShowDebug($"{LogPrefix} SETLOCATIONBASEDALERTSENABLED - Set LBA {isLBAEnabled} at Vismo");
            }
            catch (Exception ex) { LogManager.LogException(ex, $"{LogPrefix} LocationService SetLocationBasedAlertsEnable ERROR: {ex.ToString()}"); }
        }

        #region Publisher Stuff

        public async Task<bool> ConfirmPush(int deviceId, string pushId, bool inRegion, bool userHasFindMe)
        {
            return true;
        }
        #endregion Publisher Stuff

        /// <summary>
        /// Succeeds only if the request ends with Always permission; a WhenInUse grant returns
        /// false.
        /// </summary>
        public async Task<bool> RequestLocationPermission()
        {
            LogManager.ShowDebug($"{LogPrefix} - Requesting Permission to Get Location");
            if (!CheckIfLocationPluginIsInitialized())
            {
                LogManager.ShowDebug("{0} LocationPlugin Is Not Initialized", LogPrefix);
                return false;
            }
            return await LocationPlugin.RequestLocationPermissionAsync() == PermissionStatus.Always;
        }

        #endregion Vismo Specific Calls

        #region Utils

        /// <summary>
        /// Checks if the Location Plugin Is Initialized 
        /// Indicates that IoC is set up
        /// </summary>
        /// <returns></returns>
        private bool CheckIfLocationPluginIsInitialized()
        {
            // Reports only the plugin's own flag; this service's IsInitialized is separate and set
            // by Init.
            return LocationPlugin.IsInitialized;
        }

        #endregion Utils
    }
}
