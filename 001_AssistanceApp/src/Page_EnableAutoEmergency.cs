/*
 * Shows a popup that asks the user to turn on automatic emergency check-in and offers a way to
 * call the assistance center. The constructor builds the whole layout at once, and the static
 * IsRunning flag shows whether the popup is open. Both the continue button and the hardware back
 * button run EnableAutoEmergency. If the device is online, that method closes the popup and,
 * unless the push settings page is already open, sends the "NotificationSettingsPage" message. A
 * first failure shows an alert and tries once more. A second failure logs the exception and
 * replaces the main page with an error page.
 */
using System;
using System.Threading.Tasks;
using Plugin.GoogleAnalytics;
using Plugin.PushNotification;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using static AssistanceApp.Service;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_EnableAutoEmergency : PopupPage
    {
        /// <summary>
        /// Tells Retry which operation to run again; its switch only has a case for
        /// NavigateToPushSettings.
        /// </summary>
        private enum EnableAutoCheckInEnum
        {
            NavigateToPushSettings,
            ReturnBack
        }


        /// <summary>
        /// Static, so it is shared by every instance. DrawScreen sets it true and
        /// EnableAutoEmergency clears it just before the popup is closed.
        /// </summary>
        public static bool IsRunning { get; set; }
        public bool promptToShowSettings = true;

        CustomButton btnEnableAutoEmergency;

        public Page_EnableAutoEmergency(bool promptOnClose = true)
        {
            promptToShowSettings = promptOnClose;
            BackgroundColor = Palette._004;
            // The layout is built in the constructor, so Content already exists before OnAppearing
            // runs.
            DrawScreen();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance: the assistance center is set in the local cache and the
            // keyboard is hidden before the base handler and the locale check.
            Service.LocalCache.SetAssistanceCenter();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();
            CheckForLocalSupported();
        }

        protected void CheckForLocalSupported()
        {
            // The alert is started on the main page without being awaited. The flag is cleared
            // straight away, so the warning shows only once until something sets it again.
            if (App.localeNotSupported)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_LanguageNotSupported, Phrases.Phrase_OK).ConfigureAwait(true);
                App.localeNotSupported = false;
            }
        }

        protected void DrawScreen()
        {
            CloseWhenBackgroundIsClicked = true;

            // From top to bottom: a title, a heading, two explanatory lines, the continue button,
            // and the call footer with white text.
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10, 5, 10, 10),
                BackgroundColor = Palette._004,
                Children =
                {
                    new Label
                    {
                        Text = Phrases.Phrase_StaySafeInAnEmergency,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Palette._001,
                        FontSize = 18,
                        FontFamily = "Gotham-Bold",
                        Margin = new Thickness(0,0,0,0)
                    },
                    new Label
                    {
                        Text = Phrases.Phrase_EnableAutoEmergencyCheckIn,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Palette._001,
                        FontSize = 20,
                        FontFamily = "Gotham-Bold",
                        Margin = new Thickness(0,20,0,0)

                    },
                    new Label
                    {
                        Text = Phrases.Phrase_EnableAutoEmergencyFirstLine,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        TextColor = Palette._001,
                        FontSize = 14,
                        FontFamily = "Gotham-Book",
                        Margin = new Thickness(0, 10, 0, 10)
                    },
                    new Label
                    {
                        Text = Phrases.Phrase_EnableAutoEmergencySecondLine,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Palette._001,
                        FontSize = 14,
                        FontFamily = "Gotham-Book",
                        Margin = new Thickness(10,25,10,10)
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Margin = new Thickness(30, 15, 30, 0),
                        Children =
                        {
                            ContinueToPushSettings()
                        },
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0, 20, 0, 0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            PageFooter(true)
                        }
                    }
                }
            };

            // The content is wrapped in a vertical scroll view so every part can still be reached
            // when the screen is shorter than the content.
            ScrollView scrollview = new ScrollView
            {
                Content = stackLayout,
                Orientation = ScrollOrientation.Vertical
            };

            Content = scrollview;
            // Set last, after Content has been assigned.
            IsRunning = true;
        }

        /// <summary>
        /// isWhiteTextColor picks Palette._001 for both labels when true and Palette._009 when
        /// false; this page passes true.
        /// </summary>
        protected StackLayout PageFooter(bool isWhiteTextColor = false)
        {
            StackLayout pageFooterStackLayout = new StackLayout
            {
                Padding = new Thickness(0, 30, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 2,
                Children =
                {
                    new Label
                    {
                        Text = Phrases.Phrase_NeedMedicalSecurityAssistance,
                        TextColor = isWhiteTextColor ? Palette._001 : Palette._009,
                        FontSize = 14,
                        FontFamily = "Gotham-Book",
                        LineBreakMode = LineBreakMode.WordWrap,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Padding = new Thickness(5)
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Padding = new Thickness(0, 0, 0, 0),
                        Margin = new Thickness(0, 0, 0, 0),
                        Children =
                        {
                            new Image
                            {
                                Source = AppImages.LOGIN_ICON_CALL,
                                WidthRequest = 18,
                                HeightRequest = 22,
                            },
                            new Label
                            {
                                Text = Phrases.Phrase_TaptoCallus,
                                TextColor = isWhiteTextColor ?  Palette._001 : Palette._009,
                                HeightRequest = 22,
                                FontSize = 14,
                                FontFamily = "Gotham-Book"
                            }
                        }
                    }
                }
            };
            // The recognizer is attached to the whole footer stack, so a tap on the text, the icon
            // or the padding starts the call.
            pageFooterStackLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                    CallAssistanceCenter();
                })
            });

            return pageFooterStackLayout;
        }

        protected void CallAssistanceCenter()
        {
            // Hides the loading indicator that the footer tap handler showed just before calling
            // this method.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_UIAction, this.GetType().Name + " Call Button", "Service.LocalCache.CurrentLocation.DialNumber");
            Service.DialAssistanceCenter();
        }

        private CustomButton ContinueToPushSettings()
        {
            btnEnableAutoEmergency = new CustomButton
            {
                Text = Phrases.Phrase_ContinueToSettings,
                WidthRequest = 250,
                HeightRequest = 40,
                BorderRadius = 18,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center

            };
            // The handler does not await the task; it passes it to TaskErrorHandler and starts
            // with tryCount at its default of 0.
            btnEnableAutoEmergency.Clicked += (sender, e) => TaskErrorHandler.FireAndForgetSafeAsync(EnableAutoEmergency());

            return btnEnableAutoEmergency;
        }

        private async Task EnableAutoEmergency(int tryCount = 0)
        {
            try
            {
                // When offline, the method returns after the alert without closing the popup or
                // marking the overlay as viewed, so the user can tap again.
                if (!NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                // Marked as viewed before the popup closes, so the flag is already set even if the
                // navigation below throws.
                LocalCache.Settings.HasViewedOverlayFindme = true;
                IsRunning = false;
                await Navigation.PopPopupAsync();
                // The message is sent only when the push settings page is not already running,
                // which keeps a second copy from being requested.
                if (!Page_Settings_PushSettings.IsRunning)
                {
                    MessagingCenter.Send(new GenericTaskMessage(), "NotificationSettingsPage");
                }

            }
            catch (Exception ex)
            {
                // Any exception here, including one from closing the popup, goes to Retry with the
                // current attempt count.
                await Retry(ex, EnableAutoCheckInEnum.NavigateToPushSettings, tryCount, "Error in navigation to Push Settings");
            }
        }

        private async Task Retry(Exception ex, EnableAutoCheckInEnum enableAutoCheckInEnum, int tryCount, string errorMsg)
        {
            // Example: on the first failure tryCount goes from 0 to 1, so an alert is shown and
            // EnableAutoEmergency runs again with 1. If that also fails, 1 becomes 2 and the else
            // branch ends the flow. This allows at most two attempts.
            tryCount = tryCount + 1;
            if (tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                switch (enableAutoCheckInEnum)
                {
                    case EnableAutoCheckInEnum.NavigateToPushSettings:
                        await EnableAutoEmergency(tryCount);
                        break;
                }
            }
            else if (tryCount > 1)
            {
                // After the second failure the popup is closed, the exception is logged with
                // errorMsg, and the app's root is replaced by an error page inside a navigation
                // page with this page's colors.
                await Navigation.PopPopupAsync();
                LogManager.LogException(ex, errorMsg, null);
                var defaultEnableAutoEmergencyPageError = new NavigationPage(new Page_DefaultError(""))
                {
                    BarTextColor = Palette._001,
                    BarBackgroundColor = Palette._004
                };
                Application.Current.MainPage = defaultEnableAutoEmergencyPageError;
            }
        }

        /// <summary>
        /// The hardware back button runs the same flow as the continue button instead of just
        /// closing the popup. Returning true marks the press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            TaskErrorHandler.FireAndForgetSafeAsync(EnableAutoEmergency());
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false tells the popup library not to close the page on a background tap,
            // overriding the CloseWhenBackgroundIsClicked setting made in DrawScreen.
            return false;
        }

    }
}
