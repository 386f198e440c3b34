/*
 * Shows a full-screen error page with a fixed heading, an optional detail message and an OK button
 * that sends the user back to the login flow. The constructor only stores the detail text, and
 * DrawScreen builds a new view tree on every OnAppearing and assigns it to Content. The grid gives
 * the message block most of the height and puts the shared page footer in the bottom row.
 */
using System;
using FFImageLoading.Forms;
using XLabs.Ioc;
using Xamarin.Forms;
using SELLATIA.MobileSDK;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;

namespace AssistanceApp
{
    public class Page_DefaultError : Page_Base
    {
        string optionalDetailMsg = String.Empty;

        /// <summary>
        /// Passing null or the default empty string both mean "no detail". DrawScreen checks with
        /// IsNullOrEmpty, so neither adds a sub-heading.
        /// </summary>
        public Page_DefaultError(string _optionalDetailMsg = "")
        {
            optionalDetailMsg = _optionalDetailMsg;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so each visit replaces Content with freshly built controls
            // rather than updating the old ones.
            DrawScreen();
        }

        protected override void DrawScreen()
        {
            ShowNavBar(false);

            var Header = new Label
            {
                Margin = new Thickness(0, 0, 0, 12),
                FontSize = 20,
                TextColor = Palette._006,
                FontFamily = CustomFonts.Gotham_Bold,
                FontAttributes = FontAttributes.Bold,
                Text = Phrases.Phrase_SomethingWentWrong,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // This label joins the page only when a detail message exists. In that case its text
            // is replaced by the message.
            var subHeader = new Label
            {
                FontSize = 12,
                TextColor = Palette._011,
                FontFamily = CustomFonts.Gotham_Book,
                Text = Phrases.Phrase_SomethingWentWrong,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Star heights of .7 and .3 split the available height 70/30, e.g. 700 and 300 units
            // of a 1000-unit screen.
            var Content = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(.7, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(.3, GridUnitType.Star)}
                }
            };

            var errorStackLayout = new StackLayout()
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    Header
                }
            };

            if (!string.IsNullOrEmpty(optionalDetailMsg))
            {
                subHeader.Text = optionalDetailMsg;
                errorStackLayout.Children.Add(subHeader);
            }

			errorStackLayout.Children.Add(OKButton());

            // Message block goes in row 0, column 0, and the footer (built by Page_Base with
            // false) in row 1.
            Content.Children.Add(errorStackLayout, 0, 0);
            Content.Children.Add(PageFooter(false), 0, 1);
            BackgroundColor = Color.White;
            this.Content = Content;
        }

        CustomButton OKButton()
        {
            var OKButton = new CustomButton
            {
                Text = Phrases.Phrase_OK,
                HeightRequest = 36,
                CornerRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                WidthRequest = 170,
                TextColor = Palette._001,
                FontFamily = CustomFonts.Gotham_Book,
                FontSize = 16,
                Margin = new Thickness(0, 30, 0, 6)
            };

			// The flag is cleared before ShowLoginPage is called, so that synchronous call already
			// sees IsShowLogin as false.
			OKButton.Clicked += (sender, e) =>
			{
				App.IsShowLogin = false;
				App.ShowLoginPage();
			};

            return OKButton;
        }
    }
}
