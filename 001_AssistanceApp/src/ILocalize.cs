using System.Globalization;

namespace AssistanceApp
{
    /// <summary>
    /// Culture contract that pairs a getter and SetLocale(CultureInfo) with settable current and UI
    /// culture properties.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
        CultureInfo CurrentCulture { get; set; }
        CultureInfo CurrentUICulture { get; set;  }
    }
}
