using System;
using Acr.UserDialogs;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;
using XLabs.Platform.Services;

namespace AssistanceApp
{
    /// <summary>
    /// Shows a country guide in a web view. The scheme and host of the given URL are replaced with
    /// a fixed host (which follows ASSISTANCE_SERVER, as Service's base addresses do), and a
    /// language id is added when there is no query.
    /// </summary>
    public class Page_CountryGuide : Page_Base
    {
        CustomWebview webCountryGuide;
        public string CountryGuideURL = string.Empty;
        public Page_CountryGuide(string strURL)
        {
            // A null URL leaves CountryGuideURL empty, so the language step is skipped and the web
            // view gets an empty source.
            if (strURL != null)
            {
                var uriURL = new Uri(strURL);
                CountryGuideURL = Service.ServerUrl(string.Format("{0}{1}", "https://countryguides.example", uriURL.PathAndQuery));
            }
        }

        protected override void OnAppearing()
        {
            App.isBasePage = true;
            // The Contains check stops langid from being added twice when the page appears again.
            // If the URL already has some other query, no language is added, though the address
            // still passes through UriBuilder. For example, a bare …/guide/fr gains ?langid=
            // followed by the id for the current content language.
            if (!string.IsNullOrEmpty(CountryGuideURL) && !CountryGuideURL.Contains("langid=")) {
                var uriBuilder = new UriBuilder(CountryGuideURL);
                if (string.IsNullOrEmpty(uriBuilder.Query))
                {
                    uriBuilder.Query = $"langid={CountryGuide.GetCountryGuideLanguage(Service.LocalCache.Settings.CurrentContentLanguage)}";
                }
                CountryGuideURL = uriBuilder.Uri.ToString();
            }
            // The screen is rebuilt on every appearance, so each appearance creates a new web view
            // with its own handlers.
            DrawScreen();
            base.OnAppearing();
        }
        protected override void DrawScreen() {
            try {
                ShowNavBar(false);

                webCountryGuide = new CustomWebview
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = CountryGuideURL,
                    BackgroundColor = Color.Blue
                };

                var stackWebView = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 10, 0, 0),
                    Children =
                        {
                            webCountryGuide
						}
                };

                webCountryGuide.Navigating += (sender, e) =>
                {
                    ShowDebug(e.Url);
                    // Only the close address skips the loading dialog. Every other navigation
                    // shows it, and Navigated hides it.
                    if (e.Url == "isosassistance://countryguide")
                    {
                        Navigation.PopAsync();
                    }
                    else
                    {
                        UserDialogs.Instance.ShowLoading();
                    }
                };

                webCountryGuide.Navigated += (sender, e) =>
                {
                    UserDialogs.Instance.HideLoading();
                };

                var mainView = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                        {
                           stackWebView
                        }
                };

                BackgroundColor = Palette._004;
                this.Content = SetFloatingButton(mainView, false);

            } catch (Exception e) {
                // The message is logged and the exception is thrown again, so the failure still
                // reaches whoever called DrawScreen.
                ShowDebug(e.Message);
                throw e;
            }
        }
    }
}
