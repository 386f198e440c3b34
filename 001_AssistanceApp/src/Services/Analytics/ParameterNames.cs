/*
 * Parameter name strings as static properties; all are lowercase letters and underscores, which
 * name cleaning leaves unchanged.
 */
namespace AssistanceApp.Services.Analytics
{
    public struct ParameterNames
    {
        public static string Country                { get { return "country"; } }
        public static string Exception              { get { return "exception"; } }
        public static string SavedCountries         { get { return "saved_countries_count"; } }
    }
}
