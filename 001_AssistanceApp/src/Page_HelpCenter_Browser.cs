/*
 * Opens the help center address in a web view under a loading dialog. The dialog is hidden by the
 * first completed navigation or after ten seconds, whichever comes first.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_HelpCenter_Browser : Page_Base
    {
        Xamarin.Forms.WebView webBrowser;
        public Page_HelpCenter_Browser() : base(Phrases.Phrase_HelpCenter)
        {
            UserDialogs.Instance.ShowLoading();
            webBrowser = new Xamarin.Forms.WebView {
                Source = Phrases.URL_HelpCenter
            };

            Content = webBrowser;

            webBrowser.Navigating += (sender, e) => {
            };

            webBrowser.Navigated += (sender, e) => {
                UserDialogs.Instance.HideLoading();
            };


            // This one-shot timer makes the dialog go away even if Navigated never fires.
            Device.StartTimer(TimeSpan.FromSeconds(10), () => {
                UserDialogs.Instance.HideLoading();

                return false; // True = Repeat again, False = Stop the timer
            });
        }
    }
}
