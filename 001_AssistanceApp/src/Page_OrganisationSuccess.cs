/*
 * Shows the screen after an organisation has been confirmed, naming the company and offering
 * Continue or Go back. A company name passed to the constructor takes priority; when it is empty,
 * the current user's membership name is shown instead. Each appearance rebuilds the layout, which
 * recreates btnContinue, and then enables the new button. Continue runs as a fire-and-forget task
 * that opens either the terms page or the home page. A failure is retried once through
 * RetrySuccessOrg, and a second failure goes to the shared error handler.
 */
using Acr.UserDialogs;
using SELLATIA.MobileSDK;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_OrganisationSuccess : Page_Base
    {
        /// <summary>
        /// Tells who opened this page. Here it is used only to label the message passed on after a
        /// second Continue failure.
        /// </summary>
        private Enums.UserSource isCalledFrom;
        private Label lblCompanyName;
        /// <summary>
        /// SubmitContinue recreates this button on every DrawScreen call. It is null until the
        /// first redraw, so it can only be touched after one.
        /// </summary>
        private CustomButton btnContinue;
        private CustomButton btnBack;
        /// <summary>
        /// Optional name from the constructor. It is empty by default, which makes DrawScreen use
        /// the membership name.
        /// </summary>
        private string CompanyName;

        public Page_OrganisationSuccess(Enums.UserSource isCalledFrom = Enums.UserSource.LoggedUser, string _companyName = "")
        {
            this.isCalledFrom = isCalledFrom;
            // Subscribes in the constructor, so this happens once per page instance, not on every
            // appearance.
            SubscribeToLanguageChange();
            BackgroundColor = Palette._004;
            CompanyName = _companyName;
        }

        protected override void OnAppearing()
        {
            Service.LocalCache.SetAssistanceCenter();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();

            DrawScreen();

            // Must come after DrawScreen: before the first redraw btnContinue is null, and
            // afterwards it refers to the newly built button.
            btnContinue.IsEnabled = true;
            CheckForLocalSupported();
        }

        protected override void DrawScreen()
        {
            ShowNavBar(false);

            lblCompanyName = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Palette._001,
                FontSize = 22,
                FontFamily = "Gotham-Bold",
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            // A null or empty constructor name falls back to CurrentUser.Membership.CompanyName.
            // For example, new Page_OrganisationSuccess() shows the membership name, while passing
            // "Acme" shows "Acme".
            if (!string.IsNullOrEmpty(CompanyName))
            {
                lblCompanyName.Text = CompanyName;
            }
            else
            {
                lblCompanyName.Text = CurrentUser.Membership.CompanyName;
            }

            var divContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(30, 30, 30, 30),
                BackgroundColor = Palette._004,
                Children =
                {
                    new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 35),
                        Children =
                        {
                            new Label()
                            {
                                // Appends an exclamation mark to the localized success phrase.
                                Text = Phrases.Phrase_Success + "!",
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Palette._001,
                                FontSize = 20,
                                FontFamily = "Gotham-Bold",
                            }
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 15),
                        Children =
                        {
                            new Label()
                            {
                                Text = Phrases.Phrase_YouHaveConfirmedYourOrganisation,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Palette._001,
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontSize = 14,
                                FontFamily = "Gotham-Book",
                            }
                        }
                    },
                    lblCompanyName,
                    new StackLayout()
                    {
                        Padding = new Thickness(0, 25, 0, 0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            new Label()
                            {
                                Text = Phrases.Phrase_YouHaveAccessAllFeaturesInThisApp,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                LineBreakMode = LineBreakMode.WordWrap,
                                TextColor = Palette._001,
                                FontSize = 14,
                                FontFamily = "Gotham-Book",
                            }
                        }
                    },
                    new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Padding = new Thickness(0, 40, 0, 15),
                        Children =
                        {
                            SubmitContinue(),
                            SubmitBack()
                        }
                    },
                    new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Padding = new Thickness(0, 35, 0, 0),
                        Children =
                        {
                            PageFooter(true)
                        }
                    }
                }
            };

            // A vertical ScrollView lets the stacked texts, buttons and footer scroll when they
            // are taller than the screen.
            Content = new ScrollView()
            {
                Content = divContainer,
                Orientation = ScrollOrientation.Vertical
            };
        }

        private CustomButton SubmitContinue()
        {
            btnContinue = new CustomButton()
            {
                Text = Phrases.Phrase_Continue,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Margin = new Thickness(0, 0, 0, 10),
                WidthRequest = 250,
            };
            btnContinue.Clicked += (sender, e) =>
             {
                 // Starts the continue flow with tryCount 0. The handler returns at once, and
                 // errors are handled inside the task.
                 TaskErrorHandler.FireAndForgetSafeAsync(ContinueButtonClick());
             };

            return btnContinue;
        }

        /// <summary>
        /// tryCount is 0 from a click and 1 when RetrySuccessOrg repeats the call. With no
        /// connection it shows an alert and returns without counting a try.
        /// </summary>
        private async Task ContinueButtonClick(int tryCount = 0)
        {
            try
            {
                if (!Service.NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                using (UserDialogs.Instance.Loading())
                {
                    // Disabling the button inside the loading scope keeps a second tap from
                    // starting another navigation. OnAppearing enables the rebuilt button again.
                    btnContinue.IsEnabled = false;
                    // The order of the checks matters. If the terms page is already running, the
                    // user goes home. Otherwise, terms that were never accepted open the terms
                    // page without awaiting the update check, and IsTermsAndConditionsUpdated is
                    // awaited only when the terms were accepted. Example: IsRunning false,
                    // HasAcceptedTerms true and an update check returning true lead to the terms
                    // page.
                    if (!Page_Settings_Terms.IsRunning && (!Service.Settings.HasAcceptedTerms || await Service.IsTermsAndConditionsUpdated()))
                    {
                        // The terms page is created with the option to go on to home with check-in
                        // enabled, and with the login registration source.
                        NavigateToPage(new Page_Settings_Terms(true, Enums.TCNavigationEnum.NavigateToHomeAutoEnableCheckIn, Enums.RegistrationSource.Login));
                    }
                    else
                    {
                        App.ShowHomePage();
                    }
                }
            }
            catch(Exception ex)
            {
                // Every exception type takes this path. isCalledFrom is added to the message used
                // when the second failure is handled.
                await RetrySuccessOrg(ex, SuccessOrgEnum.ContinueOrg, tryCount, "Continue button Click: " + isCalledFrom.ToString() + " - Error on Page Success Organisation");
            }
        }

        private CustomButton SubmitBack()
        {
            btnBack = new CustomButton()
            {
                Text = Phrases.Phrase_GoBack,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Palette._MediumBlue,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Margin = new Thickness(0, 0, 0, 10),
                WidthRequest = 250,
            };
            // Go back pops straight off the navigation stack, without the network check or retry
            // path that Continue uses.
            btnBack.Clicked += async (sender, e) =>
             {
                 await Navigation.PopAsync();
             };

            return btnBack;
        }

        /// <summary>
        /// Trace: the first exception raises tryCount from 0 to 1, shows a try-again alert and
        /// awaits ContinueButtonClick(1). A second exception raises it to 2, and DefaultErrorHandle
        /// receives it, which ends the chain. An enum value with no case in the switch only shows
        /// the alert on a first failure.
        /// </summary>
        private async Task RetrySuccessOrg(Exception ex, SuccessOrgEnum pageErrorEnum, int tryCount, string errorMsg)
        {
            tryCount += 1;
            if (tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                switch (pageErrorEnum)
                {
                    case SuccessOrgEnum.ContinueOrg:
                        await ContinueButtonClick(tryCount);
                        break;
                }
            }
            else if (tryCount > 1)
            {
                DefaultErrorHandle(ex, errorMsg);
            }
        }
        /// <summary>
        /// Selects the action that RetrySuccessOrg repeats.
        /// </summary>
        private enum SuccessOrgEnum
        {
            ContinueOrg,
            BackOrg,
        }
    }

}
