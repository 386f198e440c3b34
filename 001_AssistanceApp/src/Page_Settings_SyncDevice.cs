/*
 * Device-sync settings page: a switch stores the sync-on-launch preference in the local cache, and
 * a single button starts or cancels a sync by sending MessagingCenter messages. The button's text
 * doubles as the sync state: it shows the cancel phrase after a start and goes back to the
 * synchronize phrase on cancel or when a StopSyncData message arrives. While the page is visible
 * it listens for status and stop messages, shows status text in a label, and otherwise shows the
 * last full sync date. Subscriptions are added in OnAppearing and removed in OnDisappearing, so
 * updates reach the page only while it is shown.
 */
using System;

using Xamarin.Forms;

using AssistanceApp.Services;
using AssistanceApp.Services.Analytics;

namespace AssistanceApp
{    
    public class Page_Settings_SyncDevice : Page_Base
    {
        private Switch switchSyncLaunch;
        private Button btnSyncNow;
        private Label lblStatus;

        /// <summary>
        /// DrawScreen runs in the constructor, so every control field exists before OnAppearing
        /// attaches handlers that write to them.
        /// </summary>
        public Page_Settings_SyncDevice() : base(Phrases.Phrase_SyncSettings)
        {
            DrawScreen();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

      // Both handlers post their UI changes through Device.BeginInvokeOnMainThread, because
      // Xamarin.Forms controls may only be changed on the main thread.
      MessagingCenter.Subscribe<SyncStatusMessage>(this, "SyncStatusMessage", (msg) =>
      {
        Device.BeginInvokeOnMainThread(() =>
        {
          lblStatus.Text = msg.Message;
        });
      });

      // This page sends StopSyncData itself when cancelling, so while it is subscribed a cancel
      // also runs this handler, which swaps the progress text for the last sync date.
      MessagingCenter.Subscribe<StopSyncTaskMessage>(this, "StopSyncData", (msg) =>
      {
          Device.BeginInvokeOnMainThread(() =>
          {
            btnSyncNow.Text = Phrases.Phrase_SynchronizeNow;
            DisplayLastSyncDate();
          });
      });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
      // The names and types must match those used in OnAppearing exactly, or that subscription
      // stays registered.
      MessagingCenter.Unsubscribe<SyncStatusMessage>(this, "SyncStatusMessage");
      MessagingCenter.Unsubscribe<StopSyncTaskMessage>(this, "StopSyncData");
    }

        protected override void DrawScreen()
        {
            ShowNavBar(true);

            // The switch starts from the cached setting. Toggled is attached only after
            // construction, so setting IsToggled here does not fire the handler or log analytics.
            switchSyncLaunch = new Switch
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = Service.LocalCache.Settings.SyncOnLoad,
                ClassId = "SyncOnLoad",
                AutomationId = "switchSyncLaunch",
                WidthRequest = 60
            };
            
            switchSyncLaunch.Toggled += Switch_Cell_OnChanged;

            lblStatus = new Label()
                    {
                        TextColor = Palette._006,
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontFamily = "Gotham-Book",
                        FontSize = 10
                    };
            // lblStatus must already exist here, because DisplayLastSyncDate writes straight to
            // it.
            DisplayLastSyncDate();

            btnSyncNow = new CustomButton
                    {
                        Text = Phrases.Phrase_SynchronizeNow,
                        HeightRequest = 42,
                        BorderRadius = 22,
                        BackgroundColor = Palette._004,
                        BorderWidth = 1,
                        TextColor = Palette._001,
                        BorderColor = Palette._004,
                        FontFamily = "Gotham-Book",
                        FontSize = 16,
                        FontAttributes = FontAttributes.Bold,
                        AutomationId = "btnSyncNow"
                    };
            btnSyncNow.Clicked += (sender, e) =>
            {
                // With no connection, both starting and cancelling are blocked, so a running sync
                // cannot be cancelled from this button while offline.
                if (!Service.NetworkService.IsConnected())
                {
                    DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                
                // These two events are logged before the start-or-cancel branch, so a cancel press
                // also records them, followed by the cancel event.
                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background, "DataSync", "User Initiated");
                Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Manual Data Sync");

                // The state test is an exact comparison with the localized cancel phrase. Any
                // other text on the button is treated as "not syncing" and starts a sync.
                if (btnSyncNow.Text == Phrases.Phrase_SynchCancel)
                {
                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Manual Data Sync Cancel");
                    this.ShowDebug("Sync Cancel Pressed");
                    MessagingCenter.Send(new StopSyncTaskMessage(), "StopSyncData");
                    btnSyncNow.Text = Phrases.Phrase_SynchronizeNow;
                }
                else
                {
                    MessagingCenter.Send(new StartSyncTaskMessage(), "StartSyncData");
          // The label is not cleared here. It keeps the last sync date until the first
          // SyncStatusMessage replaces it.
          btnSyncNow.Text = Phrases.Phrase_SynchCancel;
                }
            };
            
            StackLayout stackLayout = new StackLayout
            {
                Padding = new Thickness(25, 15, 25, 25),
                Children =
                    {
                        new StackLayout
                        {
                            Margin = new Thickness(0, 0, 0, 10),
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new StackLayout
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Children =
                                    {
                                        new Label
                                        {
                                            Text = Phrases.Phrase_SyncOnLaunch,
                                            VerticalOptions = LayoutOptions.Center,
                                            FontFamily = "Gotham-Book",
                                            FontSize = 18
                                        }
                                    }
                                },
                                new StackLayout
                                {
                                    HorizontalOptions = LayoutOptions.End,
                                    Children =
                                    {
                                        switchSyncLaunch
                                    }
                                }
                            }
                        },
                        Separator(1),
                        new Label
                        {
                                Margin = new Thickness(0, 10, 0, 10),
                                Text = Phrases.Phrase_SyncOnLaunchDetail,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                TextColor = Palette._011,
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontFamily = "Gotham-Book",
                                FontSize = 14
                        },
                        Separator(1),
                        btnSyncNow,
                        Separator(1),
                        lblStatus
                    }
            };
            
            Content = SetFloatingButton(new ScrollView { BackgroundColor = Palette._001, Content = new StackLayout { Children = { stackLayout } } }, false);
        }

        void Switch_Cell_OnChanged(object sender, ToggledEventArgs e)
        {
            var s = (Switch)sender;
            // Only the "SyncOnLoad" case is handled. A switch with any other ClassId is ignored
            // and writes nothing.
            switch (s.ClassId)
            {
                case "SyncOnLoad":
                    Service.LocalCache.Settings.SyncOnLoad = e.Value;
                    // The event name joins the prefix and the ClassId, giving
                    // "Sync_Settings_OnLoadSyncOnLoad" with the label "On" or "Off".
                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Sync_Settings_OnLoad" + s.ClassId, (e.Value ? "On" : "Off"));
                    break;
            }
        }

        void DisplayLastSyncDate()
        {
            // For the Korean interface language the template becomes "{0} : {1:U} GMT", and for
            // any other language "{0} on {1:U} GMT". The "U" format specifier prints the full date
            // and time converted to universal time, which matches the literal GMT suffix.
            lblStatus.Text = string.Format("{0} " + (Service.LocalCache.Settings.CurrentInterfaceLanguage == Constants.LOCALE_KOREA ? ":" : "on") + " {1:U} GMT", Phrases.Phrase_Sync_Completed, Service.LocalCache.Settings.LastFullSyncDate);
        }
    }
}
