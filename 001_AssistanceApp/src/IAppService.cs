/*
 * Platform contract for app version, background state, notification and location state, and device
 * locale pieces, plus a UTC-to-local conversion that returns a string.
 */
using System.Globalization;

namespace AssistanceApp
{
    public interface IAppService
    {
        string Version { get; }

        bool IsBackgrounded { get; }

        bool IsNotificationEnabled { get; }

        bool IsLocationEnabled { get; }

        string BackgroundRefreshStatus { get; }

        CultureInfo Locale { get; }

        string LocaleString { get; }
        string Country { get; }
        string Language { get; }

        string ConvertUTCToLocalTimeZone(System.DateTime inputDateTime);
        string DeviceVersion { get; }

        void OpenLocationSettings();
    }
}
