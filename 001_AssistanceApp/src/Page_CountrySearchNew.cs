/*
 * Shows a searchable list of countries from the local cache and lets the user pick one as the
 * search location. The constructor draws the screen: RefreshData loads the countries,
 * SetupListView binds them to the list, and changes to the search text call SetFilter to rebind a
 * filtered view of the same collection. Picking a row stores the location, closes the page if it
 * is modal and raises CountrySelected, while Cancel closes without a choice. The static IsRunning
 * flag is true once the screen is drawn and false after a pick, a cancel or the page disappearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;

namespace AssistanceApp
{
    public class Page_CountrySearchNew : Page_Base
    {
        public event EventHandler CountrySelected;

        public ListView lvCountries;
        SearchBar searchBar;
        Label lblEmptyCountryMsg;
        /// <summary>
        /// Static, so one value is shared by every instance of the page rather than kept per page.
        /// </summary>
        public static bool IsRunning = false;
        /// <summary>
        /// RefreshData replaces this collection rather than clearing it, and SetFilter filters
        /// whatever collection the field holds at the time.
        /// </summary>
        ObservableCollection<Country> countries = new ObservableCollection<Country>();

        #region Constructor
        public Page_CountrySearchNew():base()
        {
            NeedUIRefresh = true;
            SubscribeToLanguageChange();
            DrawScreen();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CheckForLocalSupported();
        }

        protected override void OnDisappearing()
        {
            IsRunning = false;
        }
        #endregion

        #region PageSetup Methods
        protected override void DrawScreen()
        {
            lblEmptyCountryMsg = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Palette._007,
                FontSize = 10,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false,
                Margin = new Thickness(0, 10, 0, 0)
            };

            // RefreshData must run before SetupListView, which binds the list to the countries
            // collection as it is at that moment.
            RefreshData();
            SetupListView();

            // The search bar is created only while NeedUIRefresh is true. The constructor sets
            // that flag, and it is cleared at the end of this method.
            if (NeedUIRefresh)
            {
                searchBar = new CustomSearchBar
                {
                    BackgroundColor = Palette._001,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 15,
                    FontFamily = "Gotham-Book",
                    HeightRequest = 40
                };
            }

            searchBar.Placeholder = Phrases.Phrase_TypeInLocationName;
            searchBar.TextChanged += (sender, e) => { SetFilter(searchBar.Text); };
            searchBar.SearchButtonPressed += (sender, e) => { SetFilter(searchBar.Text); };
            var searchBarLayout = new StackLayout() { Orientation = StackOrientation.Vertical };

            searchBarLayout.Children.Add(searchBar);

            var cancel = new Label() { Text = Phrases.Phrase_Cancel, TextColor = Palette._CorpDarkBlue, FontSize = 18, FontFamily = "Gotham-Book" };
            var cancelLabelLayout = new StackLayout() { Padding = new Thickness(15), HorizontalOptions = LayoutOptions.EndAndExpand };
            cancelLabelLayout.Children.Add(cancel);
            TapGestureRecognizer tapGesture_cancel_view = new TapGestureRecognizer();

            tapGesture_cancel_view.Tapped += async (object sender, EventArgs e) =>
            {
                IsRunning = false;

                await CloseIfModal(true);

            };
            cancelLabelLayout.GestureRecognizers.Add(tapGesture_cancel_view);

            var locationLbl = new Label() { Text = Phrases.Phrase_Locations, TextColor = Palette._010, FontSize = 16, FontFamily = "Gotham-Book" };
            var locationsLabelLayout = new StackLayout() { Padding = new Thickness(20, 20, 10, 10) };

            locationsLabelLayout.Children.Add(locationLbl);
            var searchBarSection = new StackLayout { Spacing = 0, Padding = new Thickness(0, 0, 0, 0), BackgroundColor = Palette._027, VerticalOptions = LayoutOptions.FillAndExpand };

            searchBarSection.Children.Add(cancelLabelLayout);
            searchBarSection.Children.Add(new Frame { Padding = 0, Margin = 0, HasShadow = Device.RuntimePlatform == Device.iOS ? false : true, Content = searchBarLayout, CornerRadius = 0, BorderColor = Palette._022 });
            searchBarSection.Children.Add(lblEmptyCountryMsg);
            searchBarSection.Children.Add(locationsLabelLayout);
            searchBarSection.Children.Add(lvCountries);

            Content = searchBarSection;
            BackgroundColor = Palette._027;
            NeedUIRefresh = false;
            IsRunning = true;
        }

        void ItemsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises ItemSelected again with a null item, and
            // this check ends that second call.
            Country selectedCountry = e.SelectedItem as Country;
            if (selectedCountry == null)
                return;

            // Clearing the selection lets the same country be tapped again later.
            lvCountries.SelectedItem = null;
            Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Country Selected", selectedCountry.CountryName);
            // The stored location is fetched again from the cache by CountryID instead of using
            // the list item itself.
            Service.LocalCache.SetSearchSelectedLocation(Service.LocalCache.GetCountry(selectedCountry.CountryID), false);

            IsRunning = false;
            // The close is not awaited, so CountrySelected is raised before the page has finished
            // closing.
            TaskErrorHandler.FireAndForgetSafeAsync(CloseIfModal(true));

            // Raise the CountrySelected event
            CountrySelected?.Invoke(this, new EventArgs());
        }

        public void SetFilter(string filter)
        {
            lblEmptyCountryMsg.Text = Phrases.Phrase_EmptyCountryList;
            IEnumerable<Country> objectsToShow = countries;
            // Clearing the source first makes the list drop its rows before the new sequence is
            // assigned.
            lvCountries.ItemsSource = null;

            lvCountries.BeginRefresh();


            if (!string.IsNullOrWhiteSpace(filter))
            {
                // Case-insensitive substring match on the country name, so 'AN' matches 'France'
                // and 'Japan'. A blank or whitespace filter shows every country.
                objectsToShow = countries.Where((x) => (x.CountryName.ToLower().Contains(filter.ToLower())));
            }

            // The sequence is lazy, so Count() runs the filter once here and the list runs it
            // again when it reads the items. When nothing matches, only the empty-list message
            // appears.
            lblEmptyCountryMsg.IsVisible = objectsToShow.Count() == 0;

            lvCountries.ItemsSource = objectsToShow;

            lvCountries.EndRefresh();
        }

        public void SetupListView()
        {
            // LISTVIEW
            lvCountries = new ListView();
            lvCountries.ItemSelected += ItemsList_ItemSelected;

            lvCountries.VerticalOptions = LayoutOptions.FillAndExpand;
            lvCountries.BackgroundColor = Color.Transparent;
            lvCountries.SeparatorVisibility = SeparatorVisibility.None;
            lvCountries.ItemTemplate = new DataTemplate(typeof(CountryCell));
            lvCountries.ItemsSource = countries;
        }

        public void RefreshData()
        {
            var data = Service.LocalCache.GetCountries(false);
            countries = new ObservableCollection<Country>(data);
        }

        #endregion
    }
}
