/*
 * Analytics contract that takes a tracking id and a device id at Initialize. Its four-argument
 * Track_App_Event takes the value as a string, while AnalyticsService and AnalyticsService_Droid
 * take an int and do not declare this interface.
 */
namespace AssistanceApp.Services.Analytics
{
    public interface IAnalyticsService
    {
        void Initialize(string trackingId, string deviceId);
        void Track_App_Page(string PageNameToTrack);
        void Track_App_Page(string PageNameToTrack, string PageParameterName, string PageParameterValue);
        void Track_App_Event(string EventCategory, string EventToTrack);
        void Track_App_Event(string EventCategory, string EventToTrack, string EventLabel);
        void Track_App_Event(string EventCategory, string EventToTrack, string EventLabel, string EventValue);
        void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException);
    }
}
