/*
 * Shows the screen for a user whose organisation could not be confirmed, with explanatory text and
 * two buttons: Continue opens the help page and Go back pops this page. Both button actions run as
 * fire-and-forget tasks that check the network first. On any exception they go through Retry,
 * which shows an alert and repeats the same action once, then passes a second failure to the
 * shared error handler. The layout is rebuilt on every appearance, which recreates both button
 * fields.
 */
using SELLATIA.MobileSDK;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_UnabletoConfirmOrganisation : Page_Base
    {
        private Enums.UserSource isCalledFrom;
        private Enums.DomainSource isDomainSource;
        /// <summary>
        /// SubmitContinue and SubmitBack assign these during each DrawScreen, so they always refer
        /// to the latest buttons.
        /// </summary>
        CustomButton btnContinue;
        CustomButton btnBack;

        /// <summary>
        /// When the caller passes nothing, the defaults describe a new user with a unique domain.
        /// </summary>
        public Page_UnabletoConfirmOrganisation(Enums.UserSource isCalledFrom = Enums.UserSource.NewUser, Enums.DomainSource isDomainSource = Enums.DomainSource.UniqueDomain)
        {
            this.isCalledFrom = isCalledFrom;
            this.isDomainSource = isDomainSource;
            // Subscribes once per page instance, in the constructor, not on each appearance.
            SubscribeToLanguageChange();
            BackgroundColor = Palette._004;
        }

        protected override void OnAppearing()
        {
            Service.LocalCache.SetAssistanceCenter();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();

            DrawScreen();
            CheckForLocalSupported();
        }

        protected override void DrawScreen()
        {
            // Hides the navigation bar on every redraw. Leaving the page goes through the Go back
            // button's PopAsync path.
            ShowNavBar(false);

            var divContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(20, 30, 20, 30),
                BackgroundColor = Palette._004,
                Children =
                {
                    new Label()
                    {
                        Text = Phrases.Phrase_UnableToConfirmOrganisation,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Palette._001,
                        FontSize = 18,
                        FontFamily = "Gotham-Bold",
                        Margin = new Thickness(5, 30, 5, 0)
                    },
                    new Label()
                    {
                        Text = Phrases.Phrase_UnableToConfirmOrgFirstLine,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Palette._001,
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontSize = 14,
                        FontFamily = "Gotham-Book",
                        Margin = new Thickness(5, 30, 5, 0)
                    },
                    new Label()
                    {
                        Text = Phrases.Phrase_UnableToConfirmOrgSecondLine,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Palette._001,
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontSize = 14,
                        FontFamily = "Gotham-Book",
                        Margin = new Thickness(5, 30, 5, 0)
                    },
                    new StackLayout()
                    {
                        Padding = new Thickness(0, 40, 0, 15),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            SubmitContinue(),
                            SubmitBack()
                        }
                    },
                    new StackLayout()
                    {
                        Padding = new Thickness(0, 10, 0, 0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            PageFooter(true)
                        }
                    }
                }
            };

            // A vertical ScrollView lets the three text blocks, buttons and footer scroll on short
            // screens.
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
                WidthRequest = 220
            };
            btnContinue.Clicked += (sender, e) =>
            {
                // Starts the help navigation with tryCount 0 without blocking the click handler.
                TaskErrorHandler.FireAndForgetSafeAsync(ContinueUnableConfirmOrg());
            };
            return btnContinue;
        }

        /// <summary>
        /// A connection is required before help opens. With no connection it shows an alert and
        /// returns without counting a try. tryCount is 0 from a click and 1 on the single retry.
        /// </summary>
        private async Task ContinueUnableConfirmOrg(int tryCount = 0)
        {
            try
            {
                if (!Service.NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                NavigateToPage(new Page_Help());
            }
            catch (SELLATIAMobileException ex)
            {
                // Both catch blocks pass the same message to Retry, so every exception type is
                // handled the same way.
                await Retry(ex, UnableConfirmOrgEnum.ContinueToPageHelp, tryCount, "Error in Continue Button Navigation");
            }
            catch (Exception ex)
            {
                await Retry(ex, UnableConfirmOrgEnum.ContinueToPageHelp, tryCount, "Error in Continue Button Navigation");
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
                WidthRequest = 220,
            };
            btnBack.Clicked += (sender, e) =>
            {
                // Back also runs as a task, so its network check and retry work the same way as
                // Continue's.
                TaskErrorHandler.FireAndForgetSafeAsync(BackUnableConfirmOrg());
            };
            return btnBack;
        }

        /// <summary>
        /// Pops this page only when connected. With no connection the page stays and an alert is
        /// shown.
        /// </summary>
        private async Task BackUnableConfirmOrg(int tryCount = 0)
        {
            try
            {
                if (!Service.NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                await Navigation.PopAsync();
            }
            catch (SELLATIAMobileException ex)
            {
                await Retry(ex, UnableConfirmOrgEnum.ReturnBack, tryCount, "Error in Back Button Navigation");
            }
            catch (Exception ex)
            {
                await Retry(ex, UnableConfirmOrgEnum.ReturnBack, tryCount, "Error in Back Button Navigation");
            }
        }

        /// <summary>
        /// Trace for Back: PopAsync throws, tryCount goes from 0 to 1, an alert asks the user to
        /// try again, and BackUnableConfirmOrg(1) is awaited. If it throws again, tryCount becomes
        /// 2 and DefaultErrorHandle receives the exception and message. The enum decides which
        /// method repeats, so a new action needs its own case here.
        /// </summary>
        private async Task Retry(Exception ex, UnableConfirmOrgEnum unableConfirmOrgEnum, int tryCount, string errorMsg)
        {
            tryCount += 1;
            if (tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                switch (unableConfirmOrgEnum)
                {
                    case UnableConfirmOrgEnum.ContinueToPageHelp:
                        await ContinueUnableConfirmOrg(tryCount);
                        break;
                    case UnableConfirmOrgEnum.ReturnBack:
                        await BackUnableConfirmOrg(tryCount);
                        break;
                }
            }
            else if (tryCount > 1)
            {
                DefaultErrorHandle(ex, errorMsg);
            }
        }

        /// <summary>
        /// Identifies which button's action Retry repeats.
        /// </summary>
        private enum UnableConfirmOrgEnum
        {
            ContinueToPageHelp,
            ReturnBack,
        }

    }
}
