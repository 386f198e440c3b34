/*
 * Shows any given url in a full-page web view with a 5-unit margin, always titled with the privacy
 * policy phrase. The constructor draws it, and each further DrawScreen call replaces the web view
 * with a new one.
 */
using Acr.UserDialogs;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_WebBrowser : Page_Base
    {
        Xamarin.Forms.WebView webBrowser;
        public Page_WebBrowser(string url) {
            DrawScreen(url);
        }

        public void DrawScreen(string url) {
            Title = Phrases.Phrase_PrivacyPolicy;
            webBrowser = new Xamarin.Forms.WebView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5),
                Source = url,
                AutomationId = "webBrowserPrivacy"
            };

            Content = webBrowser;

            webBrowser.Navigating += (sender, e) => {
            };

            webBrowser.Navigated += (sender, e) => {
            };
        }
    }
}
