/*
 * Shows a popup listing two device requirements, push notifications and location, as tappable rows
 * that call into settings, plus a Continue button and a footer that dials the assistance center.
 * The constructor builds the whole layout once and sets the static IsRunning flag. OnAppearing
 * calls RefreshUI to hide rows whose check already passes and subscribes to "AppResume" messages,
 * so the rows are re-checked when the app comes back from settings. OnDisappearing removes that
 * subscription. Continue and the hardware back button both go through Button_Clicked, which marks
 * the page as viewed and then pops the popup, either directly or through an alert in CloseOverlay.
 */
using System;
using Plugin.Permissions;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_Overlay_Awarness : PopupPage
    {
        /// <summary>
        /// Static, so it is shared by every instance: it becomes true when a constructor finishes
        /// and false only in Button_Clicked.
        /// </summary>
        public static bool IsRunning;
        /// <summary>
        /// Becomes true only on the CloseOverlay path, just before the popup is popped; the direct
        /// pop path leaves it unchanged.
        /// </summary>
        public bool ShowFindMeOverlay;
        /// <summary>
        /// When true, Button_Clicked pops without running the settings checks or showing the alert.
        /// </summary>
        public bool CloseWithoutAlert;

        public bool promptToShowSettings = true;
        StackLayout requirement1Layout, requirement2Layout, requirementsLayout;

        /// <summary>
        /// The optional argument is stored in promptToShowSettings; all layout is built here, so
        /// row visibility has to be set later by RefreshUI.
        /// </summary>
        public Page_Overlay_Awarness(bool promptOnClose = true)
        {
            promptToShowSettings = promptOnClose;

            BackgroundColor = Palette._ChatAgentBubble;
            CloseWhenBackgroundIsClicked = true;
            Padding = new Thickness(10, 20, 10, 20);

            var headerLabel = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = 24, FontFamily = "Gotham-Medium", Text = Phrases.Phrase_OverlayAwarnessTitle, TextColor = Palette._001 };
            var padLock = new Image { HeightRequest = 90, WidthRequest = 90, Source = AppImages.OverlayAwarnessIcon };
            var detailLabel = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = 19, FontFamily = "Gotham-Book", Text = Phrases.Phrase_OverlayAwarnessText, TextColor = Palette._001 };
            var headerLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Spacing = 10, Children = { padLock, headerLabel, detailLabel } };

            var requirementsLabel = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start, FontSize = 19, FontFamily = "Gotham-Book", Text = Phrases.Phrase_OverlayAwarnesseRequirements, TextColor = Palette._001 };


            var tappableRequirement1 = new OverlayRequirementView(Phrases.Phrase_OverlayRequirement_PushNotification, Phrases.Phrase_PushNotifications);
            // The push row's tap opens the app's own settings page through the Permissions plugin.
            tappableRequirement1.Tapped += (sender, e) => CrossPermissions.Current.OpenAppSettings();
            requirement1Layout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal, Spacing = 5, Margin = new Thickness(5, 0, 0, 5), Children = { tappableRequirement1 } };

            // The location row shows different wording on Android than on other platforms, and its
            // tap calls OpenLocationSettings rather than the app settings page.
            var tappableRequirement2 = new OverlayRequirementView(Device.RuntimePlatform == Device.Android ? Phrases.Phrase_OverlayRequirement_Location_HighAccu : Phrases.Phrase_OverlayRequirement_Location_Always, Phrases.Phrase_LocationServices);
            tappableRequirement2.Tapped += (sender, e) => Service.OpenLocationSettings();
            requirement2Layout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal, Margin = new Thickness(5, 0, 0, 5), Spacing = 10, Children = { tappableRequirement2 } };

            // Both rows sit in this container with the heading, so RefreshUI can hide the heading
            // together with the rows.
            requirementsLayout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Spacing = 10, Padding = new Thickness(0, 10), Children = { requirementsLabel, requirement1Layout, requirement2Layout } };


            var preferencesLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, FontSize = 19, FontFamily = "Gotham-BookItalic", TextColor = Palette._001, Text = Phrases.Phrase_OverlayAwarnessPreferences };

            var okButton = new CustomButton { Text = Phrases.Phrase_Continue, WidthRequest = 250, HeightRequest = 40, HorizontalOptions = LayoutOptions.CenterAndExpand, CornerRadius = 18, BackgroundColor = Palette._005, TextColor = Palette._001, FontFamily = "Gotham-Book", FontSize = 16, AutomationId="btnEmailLoginSubmit" };
            okButton.Clicked += Button_Clicked;

            var bottomLayout = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Spacing = 15, Children = { okButton, PageFooter() } };


            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                Children = {
                    headerLayout,
                    requirementsLayout,
                    preferencesLabel,
                    bottomLayout
                }
            };

            ScrollView scroller = new ScrollView
            {
                Content = stack
            };

            Content = scroller;
            // Set last, once the content is in place; it stays true until Button_Clicked clears
            // it.
            IsRunning = true;
        }
        /// <summary>
        /// Builds the "need assistance" footer; the tap recognizer sits on the whole stack, so a
        /// tap on the text or the icon both dial.
        /// </summary>
        protected StackLayout PageFooter()
        {
            var footerLayout = new StackLayout 
            {
                Padding = new Thickness(0, 25, 0 ,0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 2,
                Children = {
                   ( new Label {
                        Text = Phrases.Phrase_NeedMedicalSecurityAssistance,
                        HeightRequest = 22,
                        TextColor = Palette._001,
                        FontSize = 14,
                        FontFamily = "Gotham-Book"
                    }),
                    (new StackLayout { Orientation = StackOrientation.Horizontal ,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Padding = new Thickness(0, 0,0, 0),
                        Margin = new Thickness(0, 0,0, 0),
                            Children = {
                                new Image { Source = AppImages.LOGIN_ICON_CALL, WidthRequest=18, HeightRequest=22 },
                                new Label { Text = Phrases.Phrase_TaptoCallus, HeightRequest =22 , TextColor = Palette._001, FontSize = 14, FontFamily = "Gotham-Book" }
                            }
                       })
                }    
            };
            footerLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { CallAssistanceCenter(); })
            });
            return footerLayout;

        }
        protected void CallAssistanceCenter()
        {
            // GetType().Name gives the runtime class name, so a subclass logs this event under its
            // own name.
            Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, this.GetType().Name + " Call Button", "DialNumber");
            Service.DialAssistanceCenter();
        }

        /// <summary>
        /// The viewed flag is saved and IsRunning cleared before either close path starts, so they
        /// hold even if the close fails.
        /// </summary>
        void Button_Clicked(object sender, EventArgs e)
        {
            Service.LocalCache.Settings.HasViewedOverlayAwarness = true;
            IsRunning = false;

            // The chosen task is handed to the error handler rather than awaited, so this void
            // event handler returns at once.
            if (!CloseWithoutAlert)
                TaskErrorHandler.FireAndForgetSafeAsync(CloseOverlay());
            else
                TaskErrorHandler.FireAndForgetSafeAsync(this.Navigation.PopPopupAsync());
        }

        /// <summary>
        /// Either failing check is enough for one alert; a Yes answer calls OpenLocationSettings.
        /// Example: push enabled and location disabled gives true, so the alert is shown.
        /// </summary>
        async System.Threading.Tasks.Task CloseOverlay()
        {
            bool promptToChangeSettings = false;
            if (!Service.IsDevicePushEnabled())
                promptToChangeSettings = true;
            if (!Service.IsLocationEnabled())
                promptToChangeSettings = true;
            if (promptToChangeSettings)
            {
                bool openSettings = await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_OverlayAwarnessAlert, Phrases.Phrase_Yes, Phrases.Phrase_No);

                if (openSettings)
                    Service.OpenLocationSettings();
            }

            // Set this AFTER we ask about opening settings
            ShowFindMeOverlay = true;

            // The pop happens whichever answer was given and also when no alert was needed.
            await this.Navigation.PopPopupAsync();
        }

        /// <summary>
        /// RefreshUI runs before the subscription, so the rows match the current settings even if
        /// no resume message ever arrives.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshUI();

            // The page itself is the subscriber, and OnDisappearing unsubscribes it so a closed
            // popup no longer reacts to resumes.
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "AppResume", AppResume);
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<GenericTaskMessage>(this, "AppResume");

            base.OnDisappearing();
        }

        /// <summary>
        /// The message content is ignored; a resume only re-runs the two checks, for example after
        /// the user returns from settings.
        /// </summary>
        void AppResume(GenericTaskMessage obj)
        {
            RefreshUI();
        }

        /// <summary>
        /// Each row is shown only while its check returns false. Example: push enabled and location
        /// disabled hides row 1, shows row 2 and keeps the container visible; with both checks true
        /// the container, heading included, is hidden.
        /// </summary>
        void RefreshUI()
        {
            if(Service.IsDevicePushEnabled())
                requirement1Layout.IsVisible = false;
            else
                requirement1Layout.IsVisible = true;

            if (Service.IsLocationEnabled())
                requirement2Layout.IsVisible = false;
            else
                requirement2Layout.IsVisible = true;

            if (!requirement1Layout.IsVisible && !requirement2Layout.IsVisible)
                requirementsLayout.IsVisible = false;
            else
                requirementsLayout.IsVisible = true;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so it closes the page through the same
        /// path as Continue instead of the default back action.
        /// </summary>
        protected override bool OnBackButtonPressed() { Button_Clicked(null, new EventArgs()); return true; }
        /// <summary>
        /// Returning false keeps the popup open when the background is tapped, even though the
        /// constructor sets CloseWhenBackgroundIsClicked to true.
        /// </summary>
        protected override bool OnBackgroundClicked() { return false; }
    }

    /// <summary>
    /// An empty Label subclass that adds no members.
    /// </summary>
    public class HyperLinkTextDataLabel : Label 
    {
    }
}
