/*
 * Shows a popup that introduces the auto emergency check-in feature and lists the conditions it
 * still needs: location services, push notifications on Android, and a registered profile. Each
 * requirement row is tappable and opens the matching system settings or sends "OpenProfile" to
 * show the profile. RefreshUI hides rows whose condition is already met; it runs on every
 * appearance and again on each "AppResume" message while the popup is shown. Continue, the
 * hardware back button and the register row all leave through CloseOverlay. CloseOverlay marks the
 * overlay as viewed in the local cache, clears the static IsRunning flag, pops the popup, and may
 * send "PromptTurnOnFindMe".
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AssistanceApp.Services;
using Analytics = AssistanceApp.Services.Analytics;
using FFImageLoading.Forms;
using Plugin.GoogleAnalytics;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using XLabs.Platform.Device;

namespace AssistanceApp
{
    public class Page_Overlay_Findme : PopupPage
    {
        /// <summary>
        /// Shared by all instances. The constructor sets it to true as its last step, and
        /// CloseOverlay sets it back to false.
        /// </summary>
        public static bool IsRunning;
        StackLayout requirement1Layout;
        StackLayout requirement2Layout;
        StackLayout requirement3Layout;
        StackLayout requirementsLayout;

        /// <summary>
        /// The initializer is always overwritten by the constructor argument. Continue and the back
        /// button read it to decide whether CloseOverlay sends the settings prompt.
        /// </summary>
        public bool promptToShowSettings = true;
        public bool ShowSettings;

        /// <summary>
        /// Popup page contructor
        /// </summary>
        public Page_Overlay_Findme(bool promptOnClose = true)
        {
            promptToShowSettings = promptOnClose;

            BackgroundColor = Palette._ChatAgentBubble;
            CloseWhenBackgroundIsClicked = true;
            Padding = new Thickness(10, 20, 10, 20);

            var lblClick = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 24,
                FontFamily = CustomFonts.Gotham_Medium,
                Text = Phrases.Phrase_New,
                TextColor = Palette._001
            };

            var lblClick2 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 24,
                FontFamily = CustomFonts.Gotham_Medium,
                Text = Phrases.Phrase_AutoEmergencyCheckIn,
                TextColor = Palette._001
            };

            var signalImage = new Image
            {
                HeightRequest = 90,
                WidthRequest = 90,
                Source = AppImages.OverlayFindmeIcon
            };

            var findmeDescr = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 19,
                FontFamily = CustomFonts.Gotham_Book,
                Text = Phrases.Phrase_OverlayFindmeText,
                TextColor = Palette._001
            };

            var findmeHeader = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Children =
                {
                    signalImage,
                    lblClick,
                    lblClick2,
                    findmeDescr
                }
            };

            var newRequire = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 19,
                FontFamily = CustomFonts.Gotham_Book,
                Text = Phrases.Phrase_OverlayFindMeRequirements,
                TextColor = Palette._001
            };

            // The location row text differs by platform: Android gets the high-accuracy phrase and
            // other platforms get the "always" phrase.
            OverlayRequirementView req1Layout = new OverlayRequirementView(Device.RuntimePlatform == Device.Android ? Phrases.Phrase_OverlayRequirement_Location_HighAccu : Phrases.Phrase_OverlayRequirement_Location_Always, Phrases.Phrase_LocationServices);
            req1Layout.Tapped += (sender, e) =>
            {
                Service.OpenLocationSettings();
            };

            requirement1Layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Margin = new Thickness(5, 0, 0, 5),
                Children = {
                        req1Layout
                    }
            };

            OverlayRequirementView req2Layout = new OverlayRequirementView(Phrases.Phrase_OverlayRequirement_Register, Phrases.Phrase_OverlayRequirement_Register);
            // Awaits CloseOverlay(false) so the popup is popped before "OpenProfile" is sent. The
            // false suppresses the find-me settings prompt during this hand-off to the profile
            // page.
            req2Layout.Tapped += async(sender, e) =>
            {
						await CloseOverlay(false);
						MessagingCenter.Send<GenericTaskMessage>(new GenericTaskMessage(), "OpenProfile");
            };

            requirement2Layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Margin = new Thickness(5, 0, 0, 5),
                Children = {
                        req2Layout
                    }
            };

            OverlayRequirementView req3Layout = new OverlayRequirementView(Phrases.Phrase_OverlayRequirement_PushNotification, Phrases.Phrase_PushNotifications);
            req3Layout.Tapped += (sender, e) =>
            {
                Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
            };

            requirement3Layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5, 0, 0, 5),
                Spacing = 10,
                Children = {
                        req3Layout
                    }
            };

            // Rows are listed as location, push, register, which differs from the field numbering.
            // The heading label sits inside this layout, so hiding it in RefreshUI hides the
            // heading too.
            requirementsLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Padding = new Thickness(0, 10),
                Children = {
                        newRequire,
                        requirement1Layout,
                        requirement3Layout,
                        requirement2Layout,
                    }
            };

            var reminderLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 19,
                FontFamily = CustomFonts.Gotham_BookItalic,
                TextColor = Palette._001,
                Text = Phrases.Phrase_OverlayAwarnessPreferences
            };

            var okButton = new CustomButton
            {
                Text = Phrases.Phrase_Continue,
                WidthRequest = 250,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 18,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = CustomFonts.Gotham_Book,
                FontSize = 16,
                AutomationId = "btnEmailLoginSubmit"
            };
            okButton.Clicked += Button_Clicked;


            var footerStack = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                Spacing = 10,
                Children = {
                        okButton,
                        PageFooter()
                    }
            };

            var popupLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Children =
                {
                    findmeHeader,
                    requirementsLayout,
                    reminderLabel,
                    footerStack
                }
            };

            ScrollView scrollView = new ScrollView
            {
                Content = popupLayout
            };

            Content = scrollView;
            // Set only after the whole layout is built and assigned, so the flag turns true only
            // once the popup content exists.
            IsRunning = true;
        }

        /// <summary>
        /// Load the footer section from base app page
        /// </summary>
        protected StackLayout PageFooter()
        {
            // The tap recognizer is attached to the whole footer stack, so tapping the prompt
            // text, the icon or the call label all dial.
            var footer = new StackLayout
            {
                Padding = new Thickness(0, 25, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 2,
                Children =
                {
                    new Label
                    {
                        Text = Phrases.Phrase_NeedMedicalSecurityAssistance,
                        HeightRequest = 22,
                        TextColor = Palette._001,
                        FontSize = 14,
                        FontFamily = CustomFonts.Gotham_Book
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Padding = new Thickness(0,0,0,0),
                        Margin = new Thickness(0, 0, 0, 0),
                        Children =
                        {
                            new Image
                            {
                                Source = AppImages.LOGIN_ICON_CALL,
                                WidthRequest = 18,
                                HeightRequest = 22
                            },
                            new Label
                            {
                                Text = Phrases.Phrase_TaptoCallus,
                                HeightRequest = 22,
                                TextColor = Palette._001,
                                FontSize = 14,
                                FontFamily = CustomFonts.Gotham_Book
                            }
                        }
                    }

                }
            };

            footer.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    CallAssistanceCenter();
                })
            });

            return footer;
        }

        protected void CallAssistanceCenter()
        {
			// The event label is built from the runtime type name, e.g. "Page_Overlay_Findme Call
			// Button", so a subclass would report under its own name. The event is tracked before
			// the dial call.
			Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, this.GetType().Name + " Call Button", "DialNumber");
            Service.DialAssistanceCenter();
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            // Click handlers return void, so the CloseOverlay task is handed to
            // TaskErrorHandler.FireAndForgetSafeAsync instead of being awaited here.
            TaskErrorHandler.FireAndForgetSafeAsync(CloseOverlay(promptToShowSettings));
        }

        async Task CloseOverlay(bool showSettingsAlert)
        {
            // The viewed flag and IsRunning are updated before the popup is popped, so they are
            // already set even if the pop does not complete.
            Service.LocalCache.Settings.HasViewedOverlayFindme = true;
            IsRunning = false;
            await Navigation.PopPopupAsync();


            // The prompt message is sent only when both hold: the current tab's ClassId is not
            // "CLASS_ID_SETTINGS" and the caller asked for the alert. Someone already on the
            // settings tab is not prompted.
            if (AssistanceApp.App.CurrentTabPage().ClassId != "CLASS_ID_SETTINGS")
            {
                if (showSettingsAlert)
                {
                    MessagingCenter.Send<GenericTaskMessage>(new GenericTaskMessage(), "PromptTurnOnFindMe");
                }
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshUI();
            // Subscribed on each appearance and removed in OnDisappearing. This pairing keeps at
            // most one "AppResume" subscription per instance while the popup is visible.
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "AppResume", AppResume);
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<GenericTaskMessage>(this, "AppResume");
            base.OnDisappearing();
        }

        void AppResume(GenericTaskMessage obj)
        {
            RefreshUI();
        }

        /// <summary>
        /// Each row is shown only while its requirement is unmet. The push row can appear only on
        /// Android with push disabled, so on other platforms it is always hidden. Example: location
        /// on, profile present and running on iOS gives three hidden rows, so the whole
        /// requirements section with its heading is hidden.
        /// </summary>
        void RefreshUI()
        {
            if (Service.IsLocationEnabled())
                requirement1Layout.IsVisible = false;
            else
                requirement1Layout.IsVisible = true;

            if (Service.LocalCache.UserHasProfile)
                requirement2Layout.IsVisible = false;
            else
                requirement2Layout.IsVisible = true;

			if (Device.RuntimePlatform == Device.Android && Service.IsDevicePushEnabled() == false)
                requirement3Layout.IsVisible = true;
            else
                requirement3Layout.IsVisible = false;

            if (requirement1Layout.IsVisible == false && requirement2Layout.IsVisible == false && requirement3Layout.IsVisible == false)
                requirementsLayout.IsVisible = false;
            else
                requirementsLayout.IsVisible = true;
        }

        /// <summary>
        /// Routes the back button through the Continue path. Returning true marks the press as
        /// handled, so the platform does not pop the page by itself and skip CloseOverlay's
        /// bookkeeping.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Button_Clicked(null, new EventArgs());
            return true;
        }

        /// <summary>
        /// Returning false makes the popup library ignore background taps despite
        /// CloseWhenBackgroundIsClicked being true. The popup therefore cannot close without
        /// running CloseOverlay.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
