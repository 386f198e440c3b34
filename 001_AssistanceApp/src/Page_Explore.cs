/*
 * Builds the explore screen: a header image with a menu button and a search pill, then either an
 * empty-state prompt or two horizontally scrolling rows of saved and recently viewed countries.
 * OnAppearing calls DrawScreen, which rebuilds the whole tree on every appearance. Each section
 * getter creates new views on every access and stores some of them in the fields imgCountryLogo,
 * stackCountries and stackRecentCountries, which the refresh methods and the scroll handler then
 * read. The navigation bar starts hidden and is toggled by how far the page has scrolled past the
 * header image. Tapping a country or search leads to Page_ExploreDetail, with search first going
 * through a modal picker.
 */
using System;
using System.Threading.Tasks;
using AssistanceApp.Services.Analytics;
using SELLATIA.MobileSDK.Model;
using Xamarin.Forms;
using XLabs;
using XLabs.Forms.Controls;

namespace AssistanceApp
{
    public	class Page_Explore: Page_Base
    {
        /// <summary>
        /// Horizontal row that holds the saved-country tiles; it is replaced each time the
        /// SavedCountries getter runs and refilled by RefreshSavedCountries.
        /// </summary>
        StackLayout stackCountries;
        /// <summary>
        /// Horizontal row that holds the recently viewed tiles; it is replaced by the
        /// RecentlyViewedCountries getter and refilled by RefreshRecentlyViewedCountries.
        /// </summary>
        StackLayout stackRecentCountries;
        public Page_Explore()
        {
            // Sets the base page's NeedDataRefresh flag on creation; the "view all" tap clears it
            // again before navigating to the alerts page.
            NeedDataRefresh = true;
            SubscribeToLanguageChange();
            // The title view is built once here, but it only shows when Handle_Scrolled turns the
            // navigation bar back on.
            SetNavigationTitleView();
            // force off
            ShowNavBar(false);
        }

        protected override void OnAppearing()
        {
            // force off
            ShowNavBar(false);

            // Rebuilding on every appearance means changes to the saved or recent lists made on
            // other pages show up when the user returns. The new ScrollView starts at the top,
            // which matches the bar being forced off just above.
            DrawScreen();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Assembles the header, chooses between the empty state and the two country rows, and
        /// wraps everything in a vertical ScrollView. That ScrollView is then passed to
        /// SetFloatingButton, and its result becomes the page content.
        /// </summary>
        protected override void DrawScreen()
        {
            // Any exception while building is caught and its message goes to ShowDebug. In that
            // case Content is not reassigned, so the page keeps whatever it showed before.
            try
            {
                // Main Layout

                var slMain = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Margin = new Thickness(0),
                }
                    .AddView(Header);

                // The empty state appears only when both lists are empty. If either one has
                // entries, both sections are drawn. For example, with no saved countries and one
                // recently viewed country, the saved row shows the single add tile built by
                // RefreshSavedCountries.
                if (Service.Settings.RecentlyViewedCountry.Count == 0 && Service.LocalCache.GetSavedCountries().Count == 0)
                    slMain.AddView(SlEmptySavedCountries);
                else
                    slMain.AddView(SavedCountries)
                          .AddView(Separator(3))
                          .AddView(RecentlyViewedCountries);

                // ScrollView Container
                var svMain = new ScrollView
                {
                    Content = slMain,
                };
                // Scroll events drive the navigation bar's visibility, so the bar appears once the
                // header image has scrolled out of view.
                svMain.Scrolled += (sender, e) => Handle_Scrolled(sender, e);
                
                // Base Content
                this.Content = SetFloatingButton(svMain, true);
                this.BackgroundColor = Palette._004;

                // This refills stackCountries a second time after the SavedCountries getter
                // already did so. When the empty-state branch was taken, stackCountries is not in
                // the new tree, so this fill only touches a row from an earlier draw or a new
                // detached one.
                RefreshSavedCountries();
            }
            catch(Exception ex)
            {
                ShowDebug(ex.Message);
            }
        }

        /// <summary>
        /// Builds the navigation bar's title view, which holds a compact search pill centred across
        /// the full bar width.
        /// </summary>
        void SetNavigationTitleView()
        {
            var navBarTitle = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
            }
                .AddView(CountrySearchButton(true));

            // A star column plus an auto column, with the pill spanning both, centres the pill
            // across the whole available width. Android gets an extra 10 units of right padding.
            var titleViewLayout = new Grid
            {
                Padding = Device.RuntimePlatform == "Android"? new Thickness(0, 0, 10, 0) : new Thickness(0),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                },
            }
                .AddView(navBarTitle, 0, 0);

            Grid.SetColumn(navBarTitle, 0);
            Grid.SetColumnSpan(navBarTitle, 2);

            // Attaches the layout as this page's title view on the enclosing NavigationPage.
            NavigationPage.SetTitleView(this, titleViewLayout);
        }

        /// <summary>
        /// Shows the navigation bar once the vertical offset passes the height of the header image,
        /// and hides it again above that point. For example, with a 160-unit header, ScrollY 170
        /// shows the bar and ScrollY 150 hides it.
        /// </summary>
        void Handle_Scrolled(object sender, ScrolledEventArgs e)
        {
            // imgCountryLogo is the image created by the most recent Header access, so this
            // compares against the image currently on screen.
            if(e.ScrollY > imgCountryLogo.Height)
            {
                // Each branch checks the current state before setting it, so the frequent Scrolled
                // events only change the bar when it crosses the threshold.
                if(!NavigationPage.GetHasNavigationBar(this))
                    NavigationPage.SetHasNavigationBar(this, true);
            } 
            else 
            {
                if(NavigationPage.GetHasNavigationBar(this))
                    NavigationPage.SetHasNavigationBar(this, false);
            } 

        }

        /// <summary>
        /// Set by the Header getter and read by Handle_Scrolled; it stays null until the header has
        /// been built once.
        /// </summary>
        Image imgCountryLogo;
        /// <summary>
        /// Each access builds a new header: a full-width image with a top bar and a centred search
        /// pill stacked on top of it in a single grid cell.
        /// </summary>
        Grid Header
        {
            // Height is a quarter of the display height divided by the display scale. For example,
            // a height of 1920 with scale 3 gives 1920 × 0.25 / 3 = 160 units.
            get
            {
                // Country Image
                imgCountryLogo = new Image
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFill,
                    Source = AppImages.Explore_Header,
                    HeightRequest = (App.XDevice.Display.Height * 0.25) / App.XDevice.Display.Scale,
                };

                // Country Overlay Content
                var imgMenu = new Image
                {
                    Source = AppImages.ICON_Hamburger,
                    HeightRequest = 24,
                    WidthRequest = 24,
                };

                // Tapping the hamburger area asks the app to show its menu.
                var tapRecog = new TapGestureRecognizer
                {
                    Command = new Command(() =>
                     {
                         App.ShouldShowAppMenu(true);
                     })
                };

                // Wrapping the 24×24 icon in a padded layout, and putting the recogniser on the
                // wrapper, makes the tap target larger than the icon itself.
                StackLayout slHamburger = new StackLayout{ Padding = new Thickness(10) }
                    .AddView(imgMenu);

                slHamburger.GestureRecognizers.Add(tapRecog);

                StackLayout slTopBar = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10),
                    Children = {
                        new StackLayout
                        {
                            // The inner wrapper pins the hamburger to the start of the top bar and
                            // adds horizontal spacing from the screen edge.
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            Padding = new Thickness(10, 0),
                        }
                            .AddView(slHamburger),
                    },
                };

                // Uses the full-size pill (isNavbar false), centred over the header image.
                StackLayout slSearch = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(10),
                }
                    .AddView(CountrySearchButton(false));
                
                // Country layout
                var slOverlayContent = new Grid
                {
                    RowSpacing = 0,
                    HeightRequest = imgCountryLogo.Height,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                }
                    .AddView(imgCountryLogo, 0, 0)
                    .AddView(slTopBar, 0, 0)
                    .AddView(slSearch, 0, 0);

                // All three children share row 0, column 0. The image is added first, so the top
                // bar and the search pill draw over it in the order they were added.
                return slOverlayContent;
            }
        }

        /// <summary>
        /// Builds a tappable "where to" pill with a search icon, inside a rounded Frame. The same
        /// builder is used in the header and in the navigation title view.
        /// </summary>
        View CountrySearchButton(bool isNavbar)
        {
            Image imgSearh = new Image
            {
                Source = AppImages.ICON_TAB_Search,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(10),
            };
            Label lblWhereTo = new Label
            {
                Text = Phrases.Phrase_WhereTo,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                TextColor = Palette._CorpMediumBlue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(15, 2, 15, 2),
            };

            StackLayout slSearch = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 36,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    lblWhereTo,
                    imgSearh,
                },
                GestureRecognizers = { new TapGestureRecognizer
                    {
                        // The tap command awaits SearchCountry_Clicked, so the modal search page
                        // opens from either pill.
                        Command = new Command(async () =>
                        {
                            await SearchCountry_Clicked();
                        })
                    }, }
            };

            // With a content height of 36 and no padding, a corner radius of 18 is half the height
            // and gives fully rounded ends.
            Frame frameSearch = new Frame
            {
                Content = slSearch,
                Padding = new Thickness(0),
                CornerRadius = 18
            };

            // The navigation bar version uses a smaller radius of 12 instead of 18.
            if (isNavbar)
                frameSearch.CornerRadius = 12;

            return frameSearch;
        }

        /// <summary>
        /// Empty-state block, shown only when there are no saved and no recently viewed countries.
        /// It holds a heading, an explanation and a button that opens the country search.
        /// </summary>
        StackLayout SlEmptySavedCountries
        {
            get
            {
                var lblYouDontHave = new Label
                {
                    Text = Phrases.Phrase_NoSavedCountryAvailable.ToUpper(),
                    TextColor = Palette._CorpMediumBlue,
                    FontSize = 24,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(15),
                    LineBreakMode = LineBreakMode.WordWrap,
                };

                var lblToReceive = new Label
                {
                    Text = Phrases.Phrase_EmptyCountryExploreMsg,
                    TextColor = Palette._011,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(15),
                };

                var btnGetStarted = new CustomButton
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 48,
                    CornerRadius = 22,
                    BackgroundColor = Palette._CorpMediumBlue,
                    TextColor = Palette._001,
                    FontFamily = "Gotham-Bold",
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    Text = Phrases.Phrase_GetStarted.ToUpper(),
                    Margin = new Thickness(30, 15, 30, 15),
                };

                // The button leads to the same search flow as the pills.
                btnGetStarted.Clicked += async (sender, e) => await SearchCountry_Clicked();

                var slEmpty = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Padding = new Thickness(0, 10, 0, 10),
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        lblYouDontHave,
                        lblToReceive,
                        btnGetStarted
                    }
                };

                return slEmpty;
            }
        }

        /// <summary>
        /// Builds the saved section: a header row, plus a horizontal ScrollView around a new
        /// stackCountries. The getter replaces the field on each access, so only the most recently
        /// built row is the one that RefreshSavedCountries fills.
        /// </summary>
        StackLayout SavedCountries
        {
            get
            {
                Label lblSavedCountries = new Label
                {
                    Text = Phrases.Phrase_Saved,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    TextColor = Palette._CorpDarkBlue,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    Margin = new Thickness(20, 5, 5, 5),
                };

                // Although named like a button, this is a label made tappable by a gesture
                // recogniser. Its text is the all-active-alerts phrase followed by " >".
                Label btnViewAll = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Text = Phrases.Phrase_AllActiveAlerts + " >",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    TextColor = Palette._CorpLightBlue,
                    Margin = new Thickness(5, 5, 10, 5),
                };

                var tapRecog = new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Clears the base page's NeedDataRefresh flag before pushing the alerts
                        // page. The Task returned by PushAsync is not awaited.
                        NeedDataRefresh = false;
                        Navigation.PushAsync(new Page_Alerts());
                    })
                };

                btnViewAll.GestureRecognizers.Add(tapRecog);

                StackLayout slSavedCountriesHeader = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        lblSavedCountries
                    },
                };

                // The "view all" link is added only when at least one country is saved.
                if(Service.LocalCache.GetSavedCountries().Count > 0)
                {
                    slSavedCountriesHeader.AddView(btnViewAll);
                }

                stackCountries = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Padding = new Thickness(10, 10, 10, 10),
                    Orientation = StackOrientation.Horizontal
                };

                // Fills the new row right away, so the ScrollView below shows the tiles as soon as
                // this layout is returned.
                RefreshSavedCountries();

                var slSavedCountriesMain = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Padding = new Thickness(0, 10, 0, 10),
                    Children = {
                        slSavedCountriesHeader,
                        new ScrollView
                        {
                            BackgroundColor = Palette._027,
                            Orientation = ScrollOrientation.Horizontal,
                            Content = stackCountries,
                        },
                    }
                };

                return slSavedCountriesMain;
            }
        }

        /// <summary>
        /// Clears stackCountries and rebuilds its tiles from the local cache. If no country is
        /// saved, it shows a single add tile instead. If the field is still null, it creates a row
        /// first so that clearing and adding cannot fail.
        /// </summary>
        void RefreshSavedCountries()
        {
            if (stackCountries == null)
                stackCountries = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Padding = new Thickness(10, 10, 10, 10),
                    Orientation = StackOrientation.Horizontal
                };

            stackCountries.Children.Clear();

            // GetSavedCountries is called again in the foreach below, so the emptiness check and
            // the loop read the cache separately.
            if (Service.LocalCache.GetSavedCountries().Count == 0)
            {
                var slAddCountry = new StackLayout
                {
                    WidthRequest = 100,
                    HeightRequest = 110,
                    Children = {
                        new Image{
                            Source = AppImages.ICON_Add,
                            WidthRequest = 75,
                            HeightRequest = 75,
                        },
                    },
                };

                // The add tile opens the same search flow as the pills and the empty-state button.
                slAddCountry.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        await SearchCountry_Clicked();
                    })
                });

                stackCountries.AddView(slAddCountry);
                // Returns early so the add tile is never mixed with country tiles.
                return;
            }

            foreach (var country in Service.LocalCache.GetSavedCountries())
            {

                var stackCountry = new StackLayout
                {
                    WidthRequest = 100,
                    HeightRequest = 120,
                    Children = {
                        new Image{
                            // The icon file name is built from the country ID. For example, ID 5
                            // gives "CountryIcon_5.png".
                            Source = string.Format("CountryIcon_{0}.png", country.CountryID),
                            WidthRequest = 75,
                            HeightRequest = 75,
                        },
                        new Label
                        {
                            FontFamily = "Gotham-Book",
                            FontSize = 14,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Palette._011,
                            LineBreakMode = LineBreakMode.WordWrap,
                            Text = country.CountryName,
                        }
                    },
                };

                // The lambda captures the loop's country, which is a fresh variable on each
                // iteration in C#, so each tile acts on its own country.
                stackCountry.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Country Selected", country.CountryName);
                        // The country is looked up again by ID from the cache before it is set as
                        // the selected search location, with false as the second argument. The
                        // dashboard tab is then marked for refresh before the detail page is
                        // pushed.
                        Service.LocalCache.SetSearchSelectedLocation(Service.LocalCache.GetCountry(country.CountryID), false);
                        App.SetDataRefresh(Constants.TAB_DASHBOARD, true);
                        Navigation.PushAsync(new Page_ExploreDetail());
                    })
                });

                stackCountries.AddView(stackCountry);
            }
        }

        /// <summary>
        /// Builds the recently viewed section with a title and a horizontal ScrollView around a new
        /// stackRecentCountries, filled right away by RefreshRecentlyViewedCountries.
        /// </summary>
        StackLayout RecentlyViewedCountries
        {
            get
            {
                Label lblRecentlyViewed = new Label
                {
                    Text = Phrases.Phrase_RecentlyViewed,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Palette._CorpDarkBlue,
                    FontSize = 18,
                    Margin = new Thickness(20, 5, 5, 5),
                    FontAttributes = FontAttributes.Bold,
                };

                stackRecentCountries = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Padding = new Thickness(10, 10, 10, 10),
                    Orientation = StackOrientation.Horizontal
                };

                RefreshRecentlyViewedCountries();

                var slRecentlyViewedCountriesMain = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Padding = new Thickness(0, 10, 0, 10),
                    Children = {
                        lblRecentlyViewed,
                        new ScrollView
                        {
                            BackgroundColor = Palette._027,
                            Orientation = ScrollOrientation.Horizontal,
                            Content = stackRecentCountries,
                        },
                    }
                };

                return slRecentlyViewedCountriesMain;
            }
        }

        /// <summary>
        /// Clears stackRecentCountries and adds one tile per ID in the recently viewed settings
        /// list, in that list's order. An empty list leaves the row empty, with no add tile.
        /// </summary>
        void RefreshRecentlyViewedCountries()
        {
            if (stackRecentCountries == null)
                stackRecentCountries = new StackLayout
                {
                    BackgroundColor = Palette._027,
                    Padding = new Thickness(10, 10, 10, 10),
                    Orientation = StackOrientation.Horizontal
                };

            stackRecentCountries.Children.Clear();
            foreach (var countryID in Service.Settings.RecentlyViewedCountry)
            {
                // Each stored ID is resolved through the cache, and the tile uses the returned
                // object's ID and name.
                var country = Service.LocalCache.GetCountry(countryID);

                var stackCountry = new StackLayout
                {
                    WidthRequest = 100,
                    HeightRequest = 120,
                    Children = {
                        new Image{
                            Source = string.Format("CountryIcon_{0}.png", country.CountryID),
                            WidthRequest = 75,
                            HeightRequest = 75,
                        },
                        new Label
                        {
                            FontFamily = "Gotham-Book",
                            FontSize = 14,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Palette._011,
                            LineBreakMode = LineBreakMode.WordWrap,
                            Text = country.CountryName,
                        },
                    },
                };

                // These tiles run the same selection steps as the saved tiles, but log the
                // "Recently Viewed Selected" analytics event instead.
                stackCountry.GestureRecognizers.Add(new TapGestureRecognizer{
                    Command = new Command(() =>
                    {
                        Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Recently Viewed Selected", country.CountryName);
                        Service.LocalCache.SetSearchSelectedLocation(Service.LocalCache.GetCountry(country.CountryID), false);
                        App.SetDataRefresh(Constants.TAB_DASHBOARD, true);
                        Navigation.PushAsync(new Page_ExploreDetail());
                    })
                    });

                stackRecentCountries.AddView(stackCountry);
            }
        }

        /// <summary>
        /// Opens the country search modally, unless Page_CountrySearchNew reports through its
        /// static IsRunning flag that one is already running. This stops repeated taps from
        /// stacking several search pages.
        /// </summary>
        async Task SearchCountry_Clicked()
        {
            if(!Page_CountrySearchNew.IsRunning)
            {
                var pageCountrySearch = new Page_CountrySearchNew();
                // When a country is picked, the handler pushes the detail page onto this page's
                // navigation stack. Each new search page gets its own handler.
                pageCountrySearch.CountrySelected += (object sender, EventArgs e) =>
                                                     {
                                                         Navigation.PushAsync(new AssistanceApp.Page_ExploreDetail());
                                                     };

                // The modal push is awaited, so this task completes once the page has been
                // presented, not when the search is finished.
                await Navigation.PushModalAsync(pageCountrySearch);
            }  
        }
    }
}
