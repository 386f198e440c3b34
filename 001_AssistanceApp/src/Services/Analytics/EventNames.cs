/*
 * Event name strings as static get-only properties. Each holds only lowercase letters and
 * underscores, so AnalyticsService's name cleaning leaves them unchanged.
 */
namespace AssistanceApp.Services.Analytics
{
    public struct EventNames
    {
        public static string Exception                  { get { return "exception"; } }
        public static string Click                      { get { return "click"; } }
        public static string View_All                   { get { return "view_all_for"; } }
        public static string Click_Phone_Link           { get { return "click_phone_link"; } }
        public static string Call_Assistance_Center     { get { return "call_assistance_center"; } }
    }
}
