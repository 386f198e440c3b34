/*
 * Shows the user's travel itinerary as a grouped, searchable list. The constructor starts
 * DrawScreen, which builds the controls and then awaits RefreshItinerary. That call syncs from the
 * service when online and loads segments from the local cache into data. Each view change (search
 * text, the Current/Completed segment, the sort toggle) calls SetFilter, which rebuilds the
 * grouped list from data using the shared fields completedItems and soryByOldest. SetFilter reads
 * searchBar and lvTravelItinerary, so both must exist before the first refresh, and DrawScreen
 * creates them first.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using AssistanceApp.Services.Analytics;
using Acr.UserDialogs;
using AssistanceApp.Services.ORMMappers;
using SegmentedControl.FormsPlugin.Abstractions;
using System.Collections.ObjectModel;

namespace AssistanceApp
{
	public class Page_TravelItinerary : Page_Base
    {
        /// <summary>
        /// True when the Completed segment is selected; SetFilter then keeps only completed
        /// segments, and the analytics label becomes "All Trips".
        /// </summary>
        public bool completedItems = false;
        private CustomSearchBar searchBar;
        Image imgSort;
        Image imgItineraryBar;
        Label lblEmptyTavelItineraryMsg;
        Label lblTavelItineraryDesc;
        Label lblOfflineMsg;
        SegmentedControl.FormsPlugin.Abstractions.SegmentedControl segControl;
        public ListView lvTravelItinerary { get; set; }
        /// <summary>
        /// Rebuilt from scratch on every SetFilter call and handed to the list as its ItemsSource;
        /// null until the first filter runs.
        /// </summary>
        ObservableCollection<Grouping<string, TravelItinerarySegment_ORM>> groupedData { get; set; }
        /// <summary>
        /// True lists dates ascending and shows the SortUp icon; the sort tap flips it.
        /// </summary>
        public bool soryByOldest = true;
        /// <summary>
        /// Full unfiltered segment list from the local cache, replaced on each refresh; SetFilter
        /// only derives views from it and never changes it.
        /// </summary>
        List<TravelItinerarySegment_ORM> data = new List<TravelItinerarySegment_ORM>();

        public Page_TravelItinerary() : base(Phrases.Phrase_TravelItinerary)
        {
            // DrawScreen is not awaited, so the constructor returns at its first pending await,
            // and Content is assigned only once the itinerary load finishes.
            DrawScreen();
        }

        protected override void Analytics_TrackPageView()
        {
            UpdateAnalytics();
        }

        private void UpdateAnalytics()
        {
            // The label is read at tracking time, so it reports whichever segment is selected when
            // the page view is tracked.
            Analytics_TrackPageView("View Mode", completedItems ? "All Trips": "Upcoming Trips");
        }

        async Task DrawScreen()
        {

            lblOfflineMsg = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Palette._007,
                FontSize = 8,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false,
                Margin = new Thickness(0, 10, 0, 0),
            };

            lblEmptyTavelItineraryMsg = new Label()
            {
                Text = Phrases.Phrase_EmptyTripList,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Palette._CorpMediumBlue,
                FontSize = 24,
                FontFamily = "Gotham-Bold",
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false,
                Margin = new Thickness(0, 10, 0, 10)
            };

            // The icon starts from the default sort order; the tap handler below swaps it whenever
            // the order flips.
            imgSort = new Image() { Source = GetSortImage() };
            imgItineraryBar = new Image()
            {
               
                Source = AppImages.ICON_Itinerary_Bar,
                IsVisible = false,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 200,
            };

            lblTavelItineraryDesc = new Label()
            {
                Text = Phrases.Phrase_TravelItinerary_Desc,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Palette._006,
                FontSize = 19,
                FontFamily = "Gotham-Book",
                IsVisible = false,
                Margin = new Thickness(30, 10, 30, 10),

            };

            StackLayout titleLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                Children =
                {
                    new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        WidthRequest = 20,
                        Spacing = 0,
                        Children  =
                        {
                            imgSort,
                        }
                    },
                    new Label()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Text = Phrases.Phrase_Sort,
                        FontSize = 14,
                        TextColor = Colors.TextButtonLightTextColor,
                        FontFamily = "Gotham-Book",
                    },
                }
            };

            // The whole icon-plus-label row is the tap target, so tapping either part flips the
            // order and regroups the list in place.
            titleLayout.GestureRecognizers.Add(
                new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        soryByOldest = !soryByOldest;
                        imgSort.Source = GetSortImage();

                        SetFilter();
                    })
                });

            // Created before the search bar exists and before the refresh below, because SetFilter
            // writes to lvTravelItinerary and would fail without it.
            SetupTravelListView();

            searchBar = new CustomSearchBar()
            {
                Placeholder = Phrases.Phrase_SearchTrips,
                BackgroundColor = Palette._001,
                WidthRequest = 220,
                FontSize = 15,
                FontFamily = "Gotham-Book",
            };

            // Every keystroke refilters, so pressing search only repeats the filter already
            // applied.
            searchBar.TextChanged += (sender, e) => { SetFilter(); };
            searchBar.SearchButtonPressed += (sender, e) => SetFilter();

            StackLayout content = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = App.ScaledDeviceWidth,
                Children =
                {
                    new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Center,
                        HeightRequest = 40,
                        Margin = new Thickness(10, 0, 10, 0),
                        BackgroundColor = Palette._001,
                        Children =
                        {
                            searchBar,
                            titleLayout,

                        }
                    },
                    ButtonBar,
                }
            };

            // Child order sets the vertical order: the offline notice and empty-state message sit
            // above the list, with the description below it.
            StackLayout layout = new StackLayout()
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Palette._001,
                Children =
                {
                    content,
                    Separator(20),
                    lblOfflineMsg,
                    lblEmptyTavelItineraryMsg,
                    imgItineraryBar,
                    lvTravelItinerary,
                    lblTavelItineraryDesc,
                }
            };

            try
            {
				// The loading dialog covers the whole sync and is disposed when the block exits,
				// including when an exception leaves it.
				using (UserDialogs.Instance.Loading(" "))
				{
					await RefreshItinerary();
					// Here the empty state is decided on the unfiltered data; when data has rows,
					// the list is made visible.
					if (data.Count == 0)
                    {
						lblEmptyTavelItineraryMsg.IsVisible = true;
						lblTavelItineraryDesc.IsVisible = true;
						imgItineraryBar.IsVisible = true;
						lvTravelItinerary.IsVisible = false;
					}
					else
					{
						lvTravelItinerary.IsVisible = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Reached only by exceptions that escape the block; the notice uses the error
				// wording rather than the wifi wording.
				ShowDebug("Error getting itinerary from DrawScreen {0}", ex.ToString());
				ShowOfflineMessage(true);
			}

			// Dismisses the loading dialog again, which also covers the catch path.
			UserDialogs.Instance.HideLoading();

			// Content is assigned on both the success and failure paths, so the page still shows
			// its layout when loading fails.
			Content = SetFloatingButton(layout, false);

        
        }

		private string GetSortImage()
        {
            // SortUp marks oldest-first and SortDown newest-first.
            if (soryByOldest == false)
                return AppImages.SortDown;
            else
                return AppImages.SortUp;
        }

        async Task RefreshItinerary(bool includeCompleted = false)
        {
            try
            {
				// The network sync runs only when connected, but the local cache is read either
				// way, so offline users still see the last synced itinerary.
				if (Service.NetworkService.IsConnected())
				{
					await Service.LocalCache.SynchronizeTravelItinerary();
				}
				else
				{
					Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background, "Syncing Itinerary", "No Network");
					ShowOfflineMessage();
				}

				LogManager.ShowDebug($"Syncing Itinerary For {Service.LocalCache.Settings.IndividualID}");

				data = Service.LocalCache.GetTravelItinerary();


				// Refilters with the current search text, segment and sort, so a refresh keeps the
				// user's view settings.
				SetFilter();
				
			}
			catch (Exception ex)
			{
				// A sync failure shows the error notice and records the exception text plus a
				// background event.
				ShowOfflineMessage(true);

				ShowDebug("Error getting itinerary from service {0}", ex.ToString());
				Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_AppState, $"{ex.ToString()}");
				Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background, "Syncing Itinerary", "No Network");
			}
		}

        /// <summary>
        /// The first assignment overwrites the text and the cached-data phrase is then appended, so
        /// repeated calls never stack messages; the label stays visible once shown.
        /// </summary>
        private void ShowOfflineMessage(bool error = false)
        {
			if (error)
				lblOfflineMsg.Text = Phrases.Phrase_ErrorGettingItinerary;
            else
                lblOfflineMsg.Text = Phrases.Phrase_WifiOff;
            lblOfflineMsg.Text += Phrases.Phrase_CachedItineraryData;
            lblOfflineMsg.IsVisible = true;
        }

        StackLayout ButtonBar
        {
            get
            {
                StackLayout stackLayout;

                // Each get creates a fresh segmented control, reassigns segControl and attaches a
                // new handler; DrawScreen reads the property once.
                segControl = new SegmentedControl.FormsPlugin.Abstractions.SegmentedControl
                {
                    TintColor = Palette._004,
                    HeightRequest = 25,
                    WidthRequest = 200
                };

                segControl.Children.Add(new SegmentedControlOption { Text = Phrases.Phrase_Current });
                segControl.Children.Add(new SegmentedControlOption { Text = Phrases.Phrase_Completed });

                segControl.ValueChanged += (sender, e) =>
                {
                    // Segment index 0 is Current and 1 is Completed; any other index counts as
                    // Current.
                    completedItems = segControl.SelectedSegment == 1;
                    SetFilter();
                };

                stackLayout = new StackLayout()
                {
                    Padding = new Thickness(0, 10, 10, 10),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                    {
                        segControl,
                    }
                };

                return stackLayout;
            }
        }

        /// <summary>
        /// Rebuilds the list from data in four steps: completion filter, search filter, empty-state
        /// visibility, then grouping by date.
        /// </summary>
        public void SetFilter()
        {
            try
            {
                string filter = searchBar.Text;

                // The source is detached first so the list never shows a half-built collection;
                // BeginRefresh pairs with the EndRefresh in finally, which runs even when
                // filtering throws.
                lvTravelItinerary.ItemsSource = null;

                var filteredItems = data;
                lvTravelItinerary.BeginRefresh();

                if (completedItems == true)
                {
                    // This pre-sort by StartDate matters later: the second sort uses only the date
                    // part, and LINQ OrderBy is stable, so same-day segments keep this order in
                    // both directions.
                    filteredItems = data.Where(x => x.IsCompleted == true).OrderBy(x => x.StartDate).ToList();
                }
                else
                {
                    filteredItems = data.Where(x => x.IsCompleted == false).OrderBy(x => x.StartDate).ToList();
                }

                //Search
                if (!String.IsNullOrEmpty(filter))
                {
                    // Matching is case-insensitive substring search across five fields; a missing
                    // field matches nothing.
                    filteredItems = filteredItems.Where(x =>
                                  (x.DisplayTitle ?? "").ToLower().Contains(filter.ToLower()) ||
                                  (x.SupplierDisplay ?? "").ToLower().Contains(filter.ToLower()) ||
                                  (x.StartFacility ?? "").ToLower().Contains(filter.ToLower()) ||
                                  (x.EndFacility ?? "").ToLower().Contains(filter.ToLower()) ||
                                  (x.ReservationCode ?? "").ToLower().Contains(filter.ToLower())
                                  ).ToList();
                }

                // With no matches, the empty-state message, description and bar image replace the
                // list.
                lblEmptyTavelItineraryMsg.IsVisible = filteredItems.Count() == 0;
                lblTavelItineraryDesc.IsVisible = filteredItems.Count() == 0;
                imgItineraryBar.IsVisible = filteredItems.Count() == 0;
                lvTravelItinerary.IsVisible = filteredItems.Count() > 0;

                IEnumerable<Grouping<string, TravelItinerarySegment_ORM>> sortedData;
                if (soryByOldest == true)
                {
                    // Groups come out in the order of each key's first item in the sorted
                    // sequence, and items keep their sorted order inside a group. Example:
                    // segments starting on the 3rd, 1st and 2nd sort to 1st, 2nd, 3rd, so if each
                    // has its own GroupingDate the groups appear in that order.
                    sortedData =
                        from item in filteredItems.OrderBy(item => Convert.ToDateTime(item.StartDate).Date)
                        group item by item.GroupingDate into itemGroup
                        select new Grouping<string, TravelItinerarySegment_ORM>(itemGroup.Key, itemGroup);

                    groupedData = new ObservableCollection<Grouping<string, TravelItinerarySegment_ORM>>(sortedData);
                }
                else
                {
                    // Same grouping with the dates descending; same-day items still keep the
                    // ascending StartDate order from the earlier sort.
                    sortedData =
                        from item in filteredItems.OrderByDescending(item => Convert.ToDateTime(item.StartDate).Date)
                        group item by item.GroupingDate into itemGroup
                        select new Grouping<string, TravelItinerarySegment_ORM>(itemGroup.Key, itemGroup);

                    groupedData = new ObservableCollection<Grouping<string, TravelItinerarySegment_ORM>>(sortedData);
                }


                lvTravelItinerary.ItemsSource = groupedData;

            }

            catch (Exception ex)
            {
                // Any failure while filtering shows the error notice rather than the wifi one.
                ShowDebug("Error getting itinerary from SetFilter {0}", ex.ToString());
                ShowOfflineMessage(true);
            }

            finally
            {
                lvTravelItinerary.EndRefresh();
            }
        }


        public void SetupTravelListView()
        {
            // HasUnevenRows lets each itinerary cell size itself.
            lvTravelItinerary = new ListView { HasUnevenRows = true, };
            lvTravelItinerary.VerticalOptions = LayoutOptions.FillAndExpand;
            lvTravelItinerary.BackgroundColor = Color.Transparent;
            lvTravelItinerary.SeparatorVisibility = SeparatorVisibility.Default;
            lvTravelItinerary.SeparatorColor = Palette._012;
            // groupedData is still null at this point; SetFilter supplies the real source later.
            lvTravelItinerary.ItemsSource = groupedData;

            lvTravelItinerary.ItemTemplate = new DataTemplate(typeof(TravelItineraryCell));
            lvTravelItinerary.GroupHeaderTemplate = new DataTemplate(typeof(TravelItineraryHeaderCell));
            // Groups use the header cell template, and each group's Key is its display text.
            lvTravelItinerary.IsGroupingEnabled = true;
            lvTravelItinerary.GroupDisplayBinding = new Binding("Key");

            // Clears the selection after a tap so no row stays highlighted; a tap with a null item
            // is ignored.
            lvTravelItinerary.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;
                ((ListView)sender).SelectedItem = null;
            };
        }
    }
}
