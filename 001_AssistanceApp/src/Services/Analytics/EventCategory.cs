/*
 * Analytics category strings, exposed as static get-only properties that return literals, so this
 * struct holds no instance data. The first six are spaced, title-case labels and the rest are
 * lowercase snake_case. AnalyticsService_Droid uses CATEGORY_PageParameter for page parameter
 * events, and AnalyticsService.TrackSendEvent would turn a spaced label such as "Page Parameter"
 * into "Page_Parameter".
 */
namespace AssistanceApp.Services.Analytics
{
    public struct EventCategory
    {
        public static string CATEGORY_PageParameter   { get { return "Page Parameter"; } }
        public static string CATEGORY_UIAction        { get { return "UI Action"; } }
        public static string CATEGORY_Background      { get { return "Background Task"; } }
        public static string CATEGORY_AppState        { get { return "Application State"; } }
        public static string CATEGORY_Chat            { get { return "Chat"; } }
        public static string CATEGORY_Goal            { get { return "Goal"; } }
        public static string CATEGORY_GlobalHamburgerMenu { get { return "global_hamburger_menu"; } }
        public static string CATEGORY_GlobalFooter        { get { return "global_footer"; } }
        public static string CATEGORY_Registration        { get { return "registration"; } }
        public static string CATEGORY_MyLocation          { get { return "my_location"; } }
        public static string CATEGORY_CountryDetail       { get { return "country_detail"; } }
        public static string CATEGORY_Feedback            { get { return "feedback"; } }
    }
}
