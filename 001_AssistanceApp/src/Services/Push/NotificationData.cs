/*
 * Holds a push notification's fields, read from JSON, and works out whether the device is inside
 * the notification's impact zones. FromJSON turns any parse failure into an empty instance instead
 * of throwing. SetImpactAreaStatus decodes ImpactZones into regions through
 * PushNotificationService, asks the location service, and records both a bool and a three-way
 * status, falling back to CouldNotDetermine on an exception. When ImpactZones is null or empty
 * neither property changes, and both keep their existing values.
 */
using System;
using System.Threading.Tasks;
using SELLATIA.MobileSDK.Reporting.Event;
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;
using AssistanceApp.Services.Push;
using Newtonsoft.Json;


namespace AssistanceApp.Services.Push
{
    public class NotificationData
    {
        public NotificationData()
        {
            
        }

        public string PushId { get; set; }
        public string Category { get; set; }
        public int AlertId { get; set; }
        public string AlertType { get; set; }
        public string ServiceType { get; set; }
        public string ImpactZones { get; set; }
        public string AlertMessage { get; set; }

        public bool IsInImpactArea { get; set; }
        public FoundStatus ImpactAreaStatus { get; set; }

        /// <summary>
        /// IsInImpactArea is the zero member, so it is the default status of a new instance.
        /// </summary>
        public enum FoundStatus
        {
            IsInImpactArea,
            IsNotInImpactArea,
            CouldNotDetermine
        }

        public async Task SetImpactAreaStatus()
        {
            try
            {
                if (!string.IsNullOrEmpty(ImpactZones))
                {
                    IsInImpactArea = await Service.LocationService.IsInRegion(PushNotificationService.GetRegionsFromCompressedString(ImpactZones));

                    ImpactAreaStatus = IsInImpactArea ? FoundStatus.IsInImpactArea : FoundStatus.IsNotInImpactArea;
                }
            }
            catch (Exception ex)
            {
                ImpactAreaStatus = FoundStatus.CouldNotDetermine;
                IsInImpactArea = false;
                LogManager.ShowDebug("NOTIFICATION_DATA - Could not determine if in Impact Area: {0}", ex.Message);
            }
            // Logged on every path, including when ImpactZones was empty and nothing was
            // evaluated.
            LogManager.ShowDebug("NOTIFICATION_DATA - ImpactAreaStatus: {0}", ImpactAreaStatus.ToName());
            LogManager.ShowDebug("NOTIFICATION_DATA - IsInImpactArea: {0}", IsInImpactArea.ToString());

        }

        public static NotificationData FromJSON(string jsonData)
        {
            try
            {
                // Any exception, such as from malformed JSON, is caught below and replaced by a
                // new instance with all properties at their defaults.
                return JsonConvert.DeserializeObject<NotificationData>(jsonData);
            }
            catch (Exception)
            {
                return new NotificationData();
            }
        }
    }
}
