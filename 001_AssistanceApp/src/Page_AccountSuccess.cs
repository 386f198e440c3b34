/*
 * Shows a confirmation screen after account registration that repeats the registered email address
 * and offers three actions: continue to login, resend the email, or open help. The address given
 * to the constructor is the page's only state, and both the message and the resend call read it.
 * Each time the page appears, DrawScreen rebuilds the whole layout. Resending runs as a
 * fire-and-forget task. A failure goes through RetryAccountSuccess, which shows an alert and
 * repeats the resend once, then passes a second failure to the shared error handler.
 */
using System;
using SELLATIA.MobileSDK;
using Xamarin.Forms;
using Acr.UserDialogs;
using XLabs.Forms.Controls;
using System.Threading.Tasks;
namespace AssistanceApp
{
    public class Page_AccountSuccess : Page_Base
    {
        /// <summary>
        /// Address supplied by the caller and never reassigned. It is formatted into the info text
        /// and sent with the resend request.
        /// </summary>
        string emailAddress;

        public Page_AccountSuccess(string email)
        {
            emailAddress = email;
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, not only the first, and comes before base.OnAppearing and
            // the redraw.
            AssistanceApp.Service.LocalCache.SetAssistanceCenter();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();

            // DrawScreen replaces Content each time, so returning to this page builds fresh
            // controls.
            DrawScreen();
            CheckForLocalSupported();
        }

        protected override void DrawScreen()
        {
            Title = Phrases.Phrase_CreateAccount;
            // String.Format puts the stored address into Phrase_ValidRegistration wherever it has
            // a {0} placeholder.
            Label lblInfo = new Label
            {
                FontSize = 16,
                TextColor = Palette._011,
                FontFamily = "Gotham-Book",
                Text = String.Format(Phrases.Phrase_ValidRegistration, emailAddress)
            };

            Label emailContinue = new Label
            {
                FontSize = 16,
                TextColor = Palette._011,
                FontFamily = "Gotham-Book",
                Padding = new Thickness(0, 12, 0, 0),
                Text = Phrases.Phrase_AccountEmailNotify
            };

            var StackContainer = new StackLayout
            {
                Padding = new Thickness(15),
                BackgroundColor = Color.White,

                Children =
                {
					lblInfo,
					emailContinue,
					new StackLayout()
					{
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						Children =
						{
							ContinueButton(),
							ResendVerificationEmailButton(),
							HavingIssuesContactOnlineHelpLabel(),
						}

					},
					PageFooter(false)
				}
            };

            Content = new ScrollView()
            {
                Content = StackContainer,
                Orientation = ScrollOrientation.Vertical
            };

        }

        private CustomButton ContinueButton()
        {
            var Button = new CustomButton()
            {
                Text = Phrases.Phrase_Continue,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                WidthRequest = 130,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Margin = new Thickness(0, 30, 0, 6)
            };

            Button.Clicked += (sender, e) =>
            {
                // Clears the login flag before asking App to show the login page. The click itself
                // does not pop this page.
                AssistanceApp.App.IsShowLogin = false;
                AssistanceApp.App.ShowLoginPage();
            };
            return Button;
        }

        private CustomButton ResendVerificationEmailButton()
        {
            var Button = new CustomButton()
            {
                Text = Phrases.Phrase_ResendVerificationEmail,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                WidthRequest = 130,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
            };

            Button.Clicked += (sender, e) =>
            {
                // A Clicked handler cannot await, so the resend task goes to
                // FireAndForgetSafeAsync. It starts with tryCount 0, which marks a first attempt.
                TaskErrorHandler.FireAndForgetSafeAsync(ResendVerificationEmail());
            };
            return Button;
        }

        /// <summary>
        /// tryCount is 0 on a user click and 1 when RetryAccountSuccess repeats the call. With no
        /// connection it shows an alert and returns, so no service call is made and no try is
        /// counted.
        /// </summary>
        private async Task ResendVerificationEmail(int tryCount = 0)
        {
            try
            {
                if (!Service.NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                // The loading dialog is disposed when the using block ends, even if the awaited
                // call throws, so it closes before the catch blocks show their alerts.
                using (UserDialogs.Instance.Loading(""))
                {
                    // A false result counts as a handled failure with its own alert. Only
                    // exceptions reach the retry path.
                    bool result = await Service.SELLATIAMobileClient.Session.ResetPassword(emailAddress);
                    if (result)
                    {
                        await DisplayAlert(Phrases.Phrase_Success, Phrases.Phrase_EmailSendSuccess, Phrases.Phrase_OK);
                    }
                    else
                    {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ResendEmailFail, Phrases.Phrase_OK);
                    }
                }
            }
            catch (SELLATIAMobileException ex)
            {
                // Both catch blocks send the exception down the same retry path and differ only in
                // the message passed on.
                await RetryAccountSuccess(ex, AccountSuccessEnum.ResendEmail, tryCount, "Resend verification email button click: SELLATIA Mobile Exception on Page Account Success");
            }
            catch (Exception ex)
            {
                await RetryAccountSuccess(ex, AccountSuccessEnum.ResendEmail, tryCount, "Resend verification email button click: Error on Page Account Success");
            }
        }

        private ExtendedLabel HavingIssuesContactOnlineHelpLabel()
        {
            var HelpLbl = new ExtendedLabel
            {
                Text = Phrases.Phrase_HavingIssuesContactOnlineHelp,
                FontFamily = "Gotham-Book",
                FontSize = 14,
                IsUnderline = true,
                TextColor = Palette._009,
                Margin = new Thickness(0, 15, 0, 70)
            };

            HelpLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    NavigateToPage(new Page_Help());
                })
            });
            return HelpLbl;
        }

        /// <summary>
        /// Counts the failure and decides between one retry and giving up. Trace: a click starts at
        /// 0, and the first exception makes it 1, so the user sees a try-again alert and the resend
        /// runs again with 1. If that call also throws, the count becomes 2 and DefaultErrorHandle
        /// receives the exception and message. The retry is awaited inside the caller's catch
        /// block, so the whole chain ends before the first call returns.
        /// </summary>
        private async Task RetryAccountSuccess(Exception ex, AccountSuccessEnum pageErrorEnum, int tryCount, string errorMsg)
        {
            tryCount += 1;
            if (tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                switch (pageErrorEnum)
                {
                    case AccountSuccessEnum.ResendEmail:
                        await ResendVerificationEmail(tryCount);
                        break;
                }
            }
            else if (tryCount > 1)
            {
                DefaultErrorHandle(ex, errorMsg);
            }
        }

        /// <summary>
        /// Selects which action RetryAccountSuccess repeats. A new member needs its own case in
        /// that switch.
        /// </summary>
        private enum AccountSuccessEnum
        {
            ResendEmail,
        }
    }
}
