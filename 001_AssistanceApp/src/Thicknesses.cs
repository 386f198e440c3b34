using Xamarin.Forms;

/// <summary>
/// A collection of common Thickness used throughout the app
/// </summary>

namespace AssistanceApp
{
    /// <summary>
    /// Each getter returns a fresh value, so callers can't alter the shared setting.
    /// </summary>
    public static class Thicknesses
    {
        public static Thickness Empty
        {
            get { return new Thickness(0, 0, 0, 0); }
        }

        // Statusbar that we'll see in iOS for all scenarios.
        public static Thickness IosStatusBar
        {
            get { return new Thickness(0, 20, 0, 0); }
        }

        // NavBar that we'l see in iOS for all scenarios
        public static Thickness IosNavBar
        {
            get
            {
                // Status bar 20 plus nav bar 20, giving a top inset of 40.
                return new Thickness(0, 20 + 20, 0, 0);
            }
        }

        public static Thickness PagePadding
        {
            get { return new Thickness(6, 6, 6, 6); }
        }

        public static Thickness ChatPagePadding
        {
            get { return new Thickness(10, 10, 10, 10); }
        }

        public static Thickness ChatConversationListPadding
        {
            get { return new Thickness(10, 10, 10, 10); }
        }

        public static Thickness PopupPadding
        {
            // Wider top and bottom insets (60) than left and right (30).
            get { return new Thickness(30, 60, 30, 60); }
        }
    }
}
