using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// List of standard heights to be used throughout the app
    /// </summary>
    public static class Sizes
    {
        /// <summary>
        /// Row heights in device-independent units.
        /// </summary>
        public static readonly double LargeRowHeight = 60;
        public static readonly double MediumRowHeight = 44;
        public static readonly double SmallRowHeight = 30;
    }
}
