/*
 * Shows alerts either for all saved countries (parameterless constructor) or for one country
 * (constructor taking a Country). On each appearance, DrawScreen rebuilds the whole layout,
 * including a new ListView. RefreshAlerts then fills the list from the local cache and starts a
 * background sync that drives the refresh spinner and the offline or error notice. An All/Unread
 * segmented control switches the unreadOnly flag and refreshes. Tapping a row opens its detail
 * page, and leaving the page broadcasts a sync-completed message.
 */
using SELLATIA.MobileSDK;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using SegmentedControl.FormsPlugin;
using SegmentedControl.FormsPlugin.Abstractions;
using static AssistanceApp.Service;
using AssistanceApp.Services.ORMMappers;

namespace AssistanceApp
{
    public class Page_Alerts : Page_Base
    {
        private Label lblEmptyAlertMsg;
        private Label lblOfflineMsg;

        public ListView ItemsList { get; set; }

        /// <summary>
        /// Kept across appearances, so the segmented control rebuilt by DrawScreen starts on the
        /// segment last chosen.
        /// </summary>
        public bool unreadOnly { get; private set; }

        /// <summary>
        /// Holds the last cache read; DrawScreen uses it to choose the initial empty or list view,
        /// and row taps look up alerts in it.
        /// </summary>
        private List<Alert_ORM> alerts = new List<Alert_ORM>();
        private string previousPage;
        /// <summary>
        /// True selects saved-countries mode; the mode decides the title, the cache query, the sync
        /// call, the cell type and the analytics label.
        /// </summary>
        private bool savedCountriesView;
        public SELLATIA.MobileSDK.Model.Country CurrentCountry { get; set; }


        public Page_Alerts()
        {
            savedCountriesView = true;
        }

        public Page_Alerts(SELLATIA.MobileSDK.Model.Country currentCountry)
        {
            savedCountriesView = false;
            CurrentCountry = currentCountry;
        }

        protected override void OnAppearing()
        {
            // DrawScreen must run first, because RefreshAlerts writes to ItemsList and the labels
            // that DrawScreen creates.
            DrawScreen();
            base.OnAppearing();
            RefreshAlerts();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Sent on every disappearance, whether or not the sync has finished.
            MessagingCenter.Send<SyncStatusMessage>(new SyncStatusMessage("ALERTS_SYNC_COMPLETED"), "Syncing Alerts Complete");
        }

        protected override void Analytics_TrackPageView()
        {
            if (savedCountriesView == true)
            {
                Analytics_TrackPageView("Country", "SavedCountries");
            }
            else {
                // Country mode depends on CurrentCountry being non-null here and in DrawScreen and
                // the cache calls.
                Analytics_TrackPageView("Country", CurrentCountry.CountryName);
            }
        }

        protected override void DrawScreen()
        {
            if (savedCountriesView == true)
            {
                Title = Phrases.Phrase_Alerts;
            }
            else {
                Title = Phrases.Phrase_ActiveAlertsFor + " " + CurrentCountry.CountryName;
            }

            lblEmptyAlertMsg = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = Phrases.Phrase_EmptyCountryAlertMessage,
                TextColor = Palette._007,
                FontSize = 10,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false,
            };

            lblOfflineMsg = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = Phrases.Phrase_NoDataConnection,
                TextColor = Palette._006,
                FontSize = 10,
                IsVisible = false
            };

            SetupListView();

            
            StackLayout stack = new StackLayout { Spacing = 0 };

            stack.BackgroundColor = Palette._012;
            stack.VerticalOptions = LayoutOptions.FillAndExpand;
            stack.Padding = new Thickness(10, 0, 10, 0);


            stack.Children.Add(AllUnreadBar);
            stack.Children.Add(lblEmptyAlertMsg);
            stack.Children.Add(lblOfflineMsg);
            // Uses whatever RefreshAlerts last stored; on the first appearance the list is empty,
            // so the empty message shows until RefreshAlerts finds alerts.
            if (alerts.Count == 0)
            {
                lblEmptyAlertMsg.IsVisible = true;
                ItemsList.IsVisible = false;
            }
            else {
                lblEmptyAlertMsg.IsVisible = false;
                ItemsList.IsVisible = true;
            }
            stack.Children.Add(ItemsList);


            // The second argument is passed as false to the base page's floating-button wrapper.
            Content = SetFloatingButton(stack, false);

            if (!NetworkService.IsConnected())
            {
                ShowOfflineMessage();
            }
        }

        /// <summary>
        /// Picks the error or the no-connection text, then appends the cached-data note. For
        /// example, a failed sync shows the error phrase followed by that note.
        /// </summary>
        private void ShowOfflineMessage(bool error = false)
        {
            if (error)
            {
                lblOfflineMsg.Text = Phrases.Phrase_ErrorGettingAlerts;
            }
            else {
                lblOfflineMsg.Text = Phrases.Phrase_NoDataConnection;
            }
            lblOfflineMsg.Text += Phrases.Phrase_CachedAlertData;
            lblOfflineMsg.IsVisible = true;
        }

        /// <summary>
        /// A getter that builds a new control on every access, so each DrawScreen gets a fresh
        /// segmented control with its own handler. Segment 0 is All and segment 1 is Unread.
        /// </summary>
        StackLayout AllUnreadBar
        {
            get
            {
                var segControl = new SegmentedControl.FormsPlugin.Abstractions.SegmentedControl
                {
                    TintColor = Palette._004,
                    HeightRequest = 25,
                    WidthRequest = 200,
                    HorizontalOptions = LayoutOptions.Center,
                };
                segControl.Children.Add(new SegmentedControlOption { Text = Phrases.Phrase_All });
                segControl.Children.Add(new SegmentedControlOption { Text = Phrases.Phrase_Unread });

                segControl.SelectedSegment = unreadOnly ? 1 : 0;
                segControl.ValueChanged += (object sender, EventArgs e) =>
                {
                    unreadOnly = segControl.SelectedSegment == 1;
                    // Re-reads the cache and starts another sync, so switching segments also
                    // triggers a network sync.
                    RefreshAlerts();
                };

                return new StackLayout
                {
                    Padding = new Thickness(0, 5, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Children = { segControl },
                };
            }
        }

        private void RefreshAlerts()
        {

            if (savedCountriesView == true)
            {
                alerts = Service.LocalCache.GetSavedCountriesAlertsList().ToList();
            }
            else {
                alerts = Service.LocalCache.GetCountryAlerts(CurrentCountry).ToList();
            }


            // When the cache returns no alerts, ItemsSource and visibility keep the state
            // DrawScreen gave them.
            if (alerts != null && alerts.Count > 0)
            {
                if (!unreadOnly)
                {
                    ItemsList.ItemsSource = alerts;
                }
                else
                {
                    // The filter is lazy, so it is evaluated against this list object when the
                    // ListView enumerates it.
                    ItemsList.ItemsSource = alerts.Where(arg => arg.isRead == false);
                }

                if (alerts.Count == 0)
                {
                    lblEmptyAlertMsg.IsVisible = true;
                    ItemsList.IsVisible = false;
                }
                else {
                    lblEmptyAlertMsg.IsVisible = false;
                    ItemsList.IsVisible = true;
                }
            }

            // The task is not awaited, so RefreshAlerts returns while the sync runs; the sync
            // updates only the spinner and the notice, not ItemsSource.
            SynchronizeAlerts().ConfigureAwait(true);
        }

        /// <summary>
        /// Shows the pull-to-refresh spinner for the duration of the sync. A false result from the
        /// sync call shows the error notice, and having no connection shows the no-connection
        /// notice. The spinner is cleared afterward in every case.
        /// </summary>
        async Task SynchronizeAlerts()
        {
            ItemsList.IsRefreshing = true;
            if (NetworkService.IsConnected())
            {
                if (savedCountriesView == true)
                {
                    if (!(await Service.LocalCache.SynchronizeCountryAlerts()))
                    {
                        ShowOfflineMessage(true);
                    }
                }
                else if (!(await Service.LocalCache.CountryAlertSync(CurrentCountry)))
                {
                    ShowOfflineMessage(true);
                }
            }
            else
            {
                ShowOfflineMessage();
            }
            ItemsList.IsRefreshing = false;
        }

        async Task pullToRefreshAlerts()
        {
            // Catches only what RefreshAlerts throws before it returns, mainly from the cache
            // read; failures inside the unawaited sync do not reach this handler.
            try
            {
                RefreshAlerts();

            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "Pull to refresh alerts", null);
                await this.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ErrorGettingAlerts, Phrases.Phrase_OK);
            }
        }


        /// <summary>
        /// Chooses the cell type by mode, enables pull to refresh and wires the tap handler. It
        /// also starts the list bound to the current alerts field.
        /// </summary>
        public void SetupListView()
        {
            ItemsList = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            ItemsList.BackgroundColor = Xamarin.Forms.Color.Transparent;

            if (savedCountriesView == true)
            {
                ItemsList.ItemTemplate = new DataTemplate(typeof(AssistanceApp.SavedCountriesAlertCell));
            }
            else {
                ItemsList.ItemTemplate = new DataTemplate(typeof(AssistanceApp.CountryAlertCell));
            }

            ItemsList.IsPullToRefreshEnabled = true;
            ItemsList.Refreshing += async (sender, e) => { await pullToRefreshAlerts(); };

            ItemsList.VerticalOptions = LayoutOptions.FillAndExpand;
            ItemsList.BackgroundColor = Xamarin.Forms.Color.Transparent;
            ItemsList.SeparatorVisibility = SeparatorVisibility.None;

            ItemsList.ItemsSource = alerts;

            ItemsList.ItemTapped += (sender, args) =>
            {
                var selectedMenuItem = args.Item as Alert_ORM;

                //clearing selection
                ItemsList.SelectedItem = null;
                // The tapped item is matched by AlertID in the unfiltered list, so the detail page
                // gets the instance from the full list even when the Unread filter is active.
                var cellSelected = alerts.FirstOrDefault(x => x.AlertID == selectedMenuItem.AlertID);

                NavigateToPage(new Page_AlertDetail(cellSelected));
            };
        }
    }


}
