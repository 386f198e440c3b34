using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// Popup shown when the SDK says this app version must be upgraded. It cannot be closed:
    /// "Update Now" opens the app's store page and the popup stays until a newer version runs.
    /// </summary>
    public class Page_ForceUpgrade : PopupPage
    {
        public Page_ForceUpgrade()
        {
            var btnUpdate = new CustomButton
            {
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 160,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Text = Phrases.Phrase_Update
            };
            // The platform opens the store on this message, as for "Rate in App Store".
            btnUpdate.Clicked += (sender, e) => MessagingCenter.Send(new GenericTaskMessage(), MessageType.MSG_APP_RATE);

            Padding = Thicknesses.PopupPadding;
            Content = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Spacing = 15,
                    Children =
                    {
                        new Label { Text = Phrases.Message_ForceAppUpgrade, FontFamily = "Gotham-Book", FontSize = 14, TextColor = Palette._006, HorizontalTextAlignment = TextAlignment.Center },
                        btnUpdate
                    }
                }
            };
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
