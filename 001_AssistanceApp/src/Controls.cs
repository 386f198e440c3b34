using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// Frame whose corner radius is set as Radius, with a shadow colour.
    /// </summary>
    public class ExtendedFrame : Frame
    {
        public float Radius
        {
            get { return CornerRadius; }
            set { CornerRadius = value; }
        }

        public Color ShadowColor { get; set; }
    }

    /// <summary>
    /// The round menu button floating over a page's corner.
    /// </summary>
    public class FloatingActionButton : Button
    {
    }

    /// <summary>
    /// Entry limited to MaxLength characters.
    /// </summary>
    public class SizeLimitedEntry : Entry
    {
    }

    public class CustomWebview : WebView
    {
    }

    public class CustomSearchBar : SearchBar
    {
    }
}
