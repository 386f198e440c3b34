/*
 * Screen for a user who must either create an account or complete a missing profile, chosen by the
 * constructor's source. Each OnAppearing rebuilds the whole content through DrawScreen and then
 * runs CheckForLocalSupported. The main button opens Page_Register with the matching
 * RegistrationSource. Only in the create-account case, an underlined link lets the user go to the
 * login page instead.
 */
using AssistanceApp.Enums;
using AssistanceApp.ENums;
using XLabs.Forms.Controls;
using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// Shown instead of the home tabs to a user logged in by membership number (CreateAccount) or
    /// with an incomplete profile (CompleteProfile); both go on to Page_Register.
    /// </summary>
    public class Page_CreateAnAccountScreen : Page_Base
    {
        /// <summary>
        /// Fixed for the page's lifetime; every title, text and button choice below depends on it.
        /// </summary>
        readonly CreateAccountSource source;

        public Page_CreateAnAccountScreen(CreateAccountSource source)
        {
            this.source = source;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The content is replaced on each appearance, so coming back to this page redraws it
            // from scratch.
            DrawScreen();
            CheckForLocalSupported();
        }

        protected override void DrawScreen()
        {
            // Any source other than CreateAccount takes the complete-profile texts.
            bool createAccount = source == CreateAccountSource.CreateAccount;
            Title = createAccount ? Phrases.Phrase_CreateAnAccountHeaderText : Phrases.Phrase_PleaseUpdateYourProfile;

            var btnNext = new CustomButton
            {
                Text = createAccount ? Phrases.Phrase_CreateAccount : Phrases.Phrase_CompleteYourProfile,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Margin = new Thickness(0, 30, 0, 6)
            };
            btnNext.Clicked += (sender, e) =>
            {
                // CreateAccount maps to RegistrationSource.MembershipId, and every other source
                // maps to CompleteProfile.
                NavigateToPage(new Page_Register(createAccount ? RegistrationSource.MembershipId : RegistrationSource.CompleteProfile));
            };

            // This centred column holds the button, with the login link appended below it only
            // when creating an account.
            var buttons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { btnNext }
            };

            if (createAccount)
            {
                var lblLogin = new ExtendedLabel
                {
                    Text = Phrases.Phrase_AlreadyHaveAnAccount,
                    FontFamily = "Gotham-Book",
                    FontSize = 14,
                    IsUnderline = true,
                    TextColor = Palette._009,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 15, 0, 0)
                };
                // Logs the membership user out and shows the e-mail login.
                lblLogin.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        App.IsShowLogin = false;
                        App.ShowLoginPage();
                    })
                });
                buttons.Children.Add(lblLogin);
            }

            // The ScrollView lets the message, buttons and footer scroll when they are taller than
            // the screen.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(15),
                    BackgroundColor = Color.White,
                    Children =
                    {
                        new Label
                        {
                            FontSize = 16,
                            TextColor = Palette._011,
                            FontFamily = "Gotham-Book",
                            Text = createAccount ? Phrases.Phrase_CreateAnAccountDisplayText : Phrases.Phrase_CompleteMissingProfileMessage
                        },
                        buttons,
                        PageFooter(false)
                    }
                }
            };
        }
    }
}
