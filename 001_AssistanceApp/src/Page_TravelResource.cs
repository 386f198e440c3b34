/*
 * Builds a travel resource page whose title is chosen from the menu tag passed in.
 */
using Xamarin.Forms;

namespace AssistanceApp
{
	public class Page_TravelResource : Page_Base
    {
        public Page_TravelResource(int menuTag)
        {
            // The title is chosen once, in the constructor, so the tag is fixed for the page's
            // lifetime.
            ShowContent(menuTag);
        }

        void ShowContent(int menuTag)
        {
            // Tags 200 to 203 pick one of four advice titles; any other tag leaves Title unset.
            switch (menuTag)
            {
                case 200:
                    Title = Phrases.Phrase_TravelAdvice;
                    break;
                case 201:
                    Title = Phrases.Phrase_SecurityAdvice;
                    break;
                case 202:
                    Title = Phrases.Phrase_MedicalAdvice;
                    break;
                case 203:
                    Title = Phrases.Phrase_GlobalInformation;
                    break;
            }

            WebView webView = new WebView();
            webView.Source = "http://www.google.com";
        }
    }
}
