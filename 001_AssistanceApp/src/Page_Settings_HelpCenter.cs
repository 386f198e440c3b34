/*
 * Builds the help-and-about settings screen. It lists the app version, membership number,
 * assistance centre number, device model, OS version and device id, then links to the help center
 * and feedback pages and a button that sends debug information. The constructor draws the screen
 * once. OnAppearing and OnDisappearing only keep the dial number label current, by subscribing to
 * and unsubscribing from the AssistanceCenterChanged message. Tapping the number dials the
 * assistance centre. OpenBrowser swaps the whole page for a web view, and AppRateButton builds a
 * button that raises OnHelpRateApp.
 */
using System;
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_Settings_HelpCenter : Page_Base
    {
        /// <summary>
        /// Raised with empty EventArgs when the button built by AppRateButton is clicked, and only
        /// if someone has subscribed.
        /// </summary>
        public event EventHandler OnHelpRateApp;
        /// <summary>
        /// A Label that acts as a button: it shows the current dial number and dials on tap.
        /// DrawScreen creates it, and the constructor runs DrawScreen, so it exists before
        /// OnAppearing sets its text.
        /// </summary>
        Label btnCall;
        /// <summary>
        /// Assigned only by OpenBrowser.
        /// </summary>
        Xamarin.Forms.WebView webBrowser;

        public Page_Settings_HelpCenter() : base(Phrases.Phrase_HelpAbout)
        {
            DrawScreen();
        }

        protected override void OnAppearing()
        {
            // The number is refreshed on every appearance, because while the page was hidden it
            // was unsubscribed and could miss a change.
            btnCall.Text = Service.LocalCache.CurrentLocation.DialNumber;
            // The page is registered as the subscriber, so the Unsubscribe in OnDisappearing
            // removes just this page's handler. Pairing the two keeps at most one subscription
            // alive per visible page.
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "AssistanceCenterChanged", s =>
          {
              btnCall.Text = Service.LocalCache.CurrentLocation.DialNumber;
          });
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // This removes the subscription made in OnAppearing, so a hidden page no longer
            // updates its label.
            MessagingCenter.Unsubscribe<GenericTaskMessage>(this, "AssistanceCenterChanged");
        }

        protected override void DrawScreen()
        {
            // Every caption label gets this fixed width, so the values to their right line up in
            // one column.
            int viewWidth = 160;
            ShowNavBar(true);

            btnCall = new Label
            {
                Text = Service.LocalCache.CurrentLocation.DialNumber,
                FontFamily = "Gotham-Book",
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 16,
                TextColor = Palette._005,
            };
            // Label has no Command of its own, so a tap gesture recognizer does the dialing. The
            // call takes no argument; the shown text is not passed on.
            btnCall.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() =>
            {
                Service.DialAssistanceCenter();
            }) });

            // The whole number row is hidden when the current location does not allow calling the
            // assistance centre. The label inside it is still updated by the message handler.
            var stackAssistanceCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        // The caption uses viewWidth, so the number starts in the same column as
                        // the other values.
                        Text = Phrases.Phrase_AssistanceCenterNumber,
                        FontFamily = "Gotham-Book",
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Palette._010,
                        WidthRequest = viewWidth
                    },
                    btnCall
                },
                IsVisible = Service.LocalCache.CurrentLocationAllowsCallingAssistanceCenter
            };
            var stackHelp = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 10),
                VerticalOptions = LayoutOptions.Start,
                Children = {
                    new Label
                    {
                        // First section heading; the rows below it each pair a fixed-width caption
                        // with a value.
                        Text = Phrases.Phrase_Settings_Information,
                        FontFamily = "Gotham-Book",
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Palette._010
                    },
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label
                            {
                                // The version value comes from
                                // Service.LocalCache.CurrentAppVersion as it is when the screen is
                                // drawn. It is not refreshed later.
                                Text = Phrases.Phrase_Version,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010,
                                WidthRequest = viewWidth
                            },
                            new Label
                            {
                                Text = Service.LocalCache.CurrentAppVersion,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            }
                        }
                    },
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label
                            {
                                // The membership value falls back to an empty string when there is
                                // no current user. It is read once, at draw time.
                                Text = Phrases.Phrase_Membership,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010,
                                WidthRequest = viewWidth
                            },
                            new Label
                            {
                                Text = CurrentUser == null ? "" : CurrentUser.MembershipNumber,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            }
                        }
                    },
                    stackAssistanceCenter,
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label
                            {
                                // Unlike the other value labels, the device model value is not
                                // bold.
                                Text = Phrases.Phrase_DeviceModel,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010,
                                WidthRequest = viewWidth
                            },
                            new Label
                            {
                                Text = Service.LocalCache.PhoneModel,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                TextColor = Palette._010
                            }
                        }
                    },
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label
                            {
                                // The OS version value is read from App.XDevice.FirmwareVersion.
                                Text = Phrases.Phrase_OSVersion,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010,
                                WidthRequest = viewWidth
                            },
                            new Label
                            {
                                Text = App.XDevice.FirmwareVersion,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            }
                        }
                    },
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new Label
                            {
                                // The device id is shown through ToString, so its text follows
                                // that type's default format.
                                Text = Phrases.Phrase_DeviceID,
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010,
                                WidthRequest = viewWidth
                            },
                            new Label
                            {
                                Text = Service.LocalCache.Settings.DeviceId.ToString(),
                                FontFamily = "Gotham-Book",
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._010
                            }
                        }
                    },
                    Separator(2),
                    new Label
                    {
                        Text = Phrases.Phrase_Settings_NeedFurtherAssistance,
                        FontFamily = "Gotham-Book",
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Palette._010
                    },
                    new TableView
                    {
                        Intent = TableIntent.Settings,
                        BackgroundColor = Color.Transparent,
                        Root = new TableRoot {
                            new TableSection {
                                // Each cell passes a page type as the command parameter to
                                // NavigateToPageCommand. Adding another link means adding a cell
                                // with another page type.
                                new TextCell {
                                    Text = Phrases.Phrase_Settings_VisitHelpCenter,
                                    StyleId = "disclosure",
                                    Command = NavigateToPageCommand,
                                    CommandParameter = typeof(Page_HelpCenter_Browser),
                                },
                                new TextCell {
                                    Text = Phrases.Phrase_SendFeedback,
                                    StyleId = "disclosure",
                                    Command = NavigateToPageCommand,
                                    CommandParameter = typeof(Page_Settings_Feedback),
                                },

                            }
                        }
                    },
                    new StackLayout {
                         VerticalOptions = LayoutOptions.Start,
                         Orientation = StackOrientation.Horizontal,
                         Children = {
                            new Button{
                                // This caption is a fixed English string, unlike the other texts,
                                // which come from Phrases. The command awaits
                                // Service.SendDebugInfo and shows no progress or result here.
                                Text = "Send DebugInfo",
                                Command = new Command(async () =>
                                {
                                    await Service.SendDebugInfo();
                                })
                            }
                        }
                    }

                }
            };
            // The scroll view lets the stacked rows and table scroll when they are taller than the
            // page.
            var scrollLayout = new ScrollView
            {
                BackgroundColor = Color.White,
                Padding = 10,
                Content = stackHelp
            };

            // The page content is whatever SetFloatingButton returns around the scroll view.
            Content = SetFloatingButton(scrollLayout, false);
        }

        /// <summary>
        /// Replaces the whole page content with a web view for the url, dropping the settings
        /// layout. Nothing here restores it, and both navigation handlers are empty.
        /// </summary>
        void OpenBrowser(string url)
        {
            webBrowser = new Xamarin.Forms.WebView
            {
                Source = url
            };

            Content = webBrowser;

            webBrowser.Navigating += (sender, e) =>
            {
            };

            webBrowser.Navigated += (sender, e) =>
            {
            };
        }

        /// <summary>
        /// Builds a rounded, dark rate-app button whose click raises OnHelpRateApp. The caller must
        /// add it to a layout for it to show.
        /// </summary>
        Button AppRateButton()
        {
            var button = new Button
            {
                HeightRequest = 40,
                BorderRadius = 12,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                BorderWidth = 1,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Text = Phrases.Phrase_RateApp
            };

            button.Clicked += (sender, e) =>
            {
                // The null check skips raising the event when no one has subscribed.
                if(OnHelpRateApp != null)
                {
                    OnHelpRateApp(this, new EventArgs());
                }
            };
            return button;
        }
    }
}
