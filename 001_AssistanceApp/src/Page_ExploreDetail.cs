/*
 * Builds and refreshes a scrolling country detail screen. It has a header image with back,
 * country-picker and save controls, a carousel of the country's alerts, and a link to the country
 * guide. Below that come medical, security, travel and cities sections, each shown only when the
 * user's membership flags allow it. The selected country is read from
 * Service.LocalCache.SelectedLocation at construction and on every OnAppearing, which starts
 * RefreshCountryAsync. That call syncs alerts through ChangeCountry, then either rebuilds the
 * layout with DrawScreen or, when coming back from an alert, reloads only the alerts and restores
 * the carousel position. Field-held lists, labels and spinners survive each rebuild, so
 * RefreshCountryGuide can fill the guide sections whenever its fetch completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using SELLATIA.MobileSDK.Model;
using System.Threading.Tasks;
using AssistanceApp.Services;
using Analytics = AssistanceApp.Services.Analytics;
using AssistanceApp.Services.ORMMappers;
using PanCardView.Controls;
using FFImageLoading.Forms;

namespace AssistanceApp
{
	public class Page_ExploreDetail : Page_Base
	{
		#region Declaration 

		/// <summary>
		/// Alerts bound to the carousel. RefreshAlerts replaces this with a new collection from the
		/// local cache, and AlertSectionItemClicked indexes into it by the carousel's
		/// SelectedIndex, so it must match what the carousel shows.
		/// </summary>
		private ObservableCollection<Alert_ORM> alerts = new ObservableCollection<Alert_ORM>();
		/// <summary>
		/// Most recent guide result. RefreshCountryGuide may assign null here, and every link tap
		/// handler checks for null before reading a root URL.
		/// </summary>
		private CountryGuide countryGuide = new CountryGuide();
		/// <summary>
		/// Set just before opening an alert detail page. The next RefreshCountryAsync reads it to
		/// reload only the alerts instead of redrawing the screen, then clears it.
		/// </summary>
		private bool ReturnFromAlertDetail;
		/// <summary>
		/// Carousel position saved when an alert is tapped, and reapplied after returning from the
		/// alert detail page.
		/// </summary>
		private int coverFlowViewAlertIndex;
		/// <summary>
		/// Created each time ExploreDetailHeader is read, and null before that; ChangeCountryImage
		/// checks for this. Handle_Scrolled uses its height as the point where the nav bar appears.
		/// </summary>
		private CachedImage imgCountryLogo;
		/// <summary>
		/// Follow icon in the navigation title view, created by SetNavigationTitleView.
		/// SetFavoriteIcon updates it together with btnFollow.
		/// </summary>
		private Image followLocationImg;

		/// <summary>
		/// A single carousel instance is kept for the page's lifetime, so each AlertSection rebuild
		/// reuses it and only resets its template and items.
		/// </summary>
		private CustomCoverFlowView coverFlowViewAlert = new CustomCoverFlowView
		{
			PositionShiftValue = 60,
			IsCyclical = false,
			ItemTemplate = new DataTemplate(typeof(AlertCell))
		};

		/// <summary>
		/// Page-dot indicator that AlertSection attaches as a child of the carousel.
		/// </summary>
		private CustomIndicatorsControl alertIndicatorsControl = new CustomIndicatorsControl();

		/// <summary>
		/// Created by FollowButton while the header is built. Until then SetFavoriteIcon returns
		/// without doing anything.
		/// </summary>
		private CustomButton btnFollow;

		/// <summary>
		/// Alert error line. Its text is set only by ShowAlertErrorMessage, and it is hidden again
		/// whenever alerts are syncing.
		/// </summary>
		private Label lblErrorMsg = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			TextColor = Palette._007,
			FontSize = 8,
			LineBreakMode = LineBreakMode.WordWrap,
			IsVisible = false
		};

		/// <summary>
		/// The same label instance is placed into every rebuilt medical section, so its visibility
		/// survives DrawScreen. ShowNoDataErrorMessage overwrites the help text set here, and
		/// nothing resets it afterwards. The security, travel and cities labels below follow the
		/// same pattern.
		/// </summary>
		private Label lblMedicalErrorMsg = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			TextColor = Palette._007,
			FontSize = 8,
			LineBreakMode = LineBreakMode.WordWrap,
			Text = Phrases.Phrase_ErrorHelp,
			IsVisible = false
		};

		private Label lblSecurityErrorMsg = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			TextColor = Palette._007,
			FontSize = 8,
			LineBreakMode = LineBreakMode.WordWrap,
			Text = Phrases.Phrase_ErrorHelp,
			IsVisible = false
		};

		private Label lblTravelErrorMsg = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			TextColor = Palette._007,
			FontSize = 8,
			LineBreakMode = LineBreakMode.WordWrap,
			Text = Phrases.Phrase_ErrorHelp,
			IsVisible = false
		};

		private Label lblCitiesErrorMsg = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			TextColor = Palette._007,
			FontSize = 8,
			LineBreakMode = LineBreakMode.WordWrap,
			Text = Phrases.Phrase_ErrorHelp,
			IsVisible = false
		};

		/// <summary>
		/// Shown when there are no alerts. RefreshAlerts replaces this upper-cased text with
		/// Phrase_EmptyCountryAlertMessage as written.
		/// </summary>
		private Label lblEmptyAlertMsg = new Label
		{
			Text = Phrases.Phrase_NoActiveAlertAvailable.ToUpper(),
			TextColor = Palette._009,
			FontSize = 14,
			LineBreakMode = LineBreakMode.WordWrap,
			HorizontalTextAlignment = TextAlignment.Center,
			FontAttributes = FontAttributes.Bold
		};

		/// <summary>
		/// Header rows of the guide sections. Each stays null until its section getter runs, which
		/// is why RefreshCountryGuide and ShowNoDataErrorMessage null-check them.
		/// </summary>
		private StackLayout viewMedicalViewAll;
		private StackLayout viewSecurityViewAll;
		private StackLayout viewTravelViewAll;
		private StackLayout viewCitiesViewAll;
		/// <summary>
		/// Both alert stacks are replaced with new instances inside AlertSection on every
		/// DrawScreen.
		/// </summary>
		private StackLayout stAlertEmpty = new StackLayout();
		private StackLayout stAlertHeader = new StackLayout();
		private TapGestureRecognizer tapGestureAlert = new TapGestureRecognizer();
		private ActivityIndicator aiAlertsLoading = new ActivityIndicator();

		/// <summary>
		/// RowHeight 65 also drives sizing: RefreshCountryGuide sets HeightRequest to item count
		/// times RowHeight, so 4 sections give 260.
		/// </summary>
		private ListView lvMedicalList = new ListView
		{
			RowHeight = 65,
			SeparatorVisibility = SeparatorVisibility.Default,
			SeparatorColor = Colors.LoginSeparatorColor,
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Color.Transparent,
			ItemTemplate = new DataTemplate(typeof(CountryGuideCell))
		};

		private ActivityIndicator aiMedicalLoading = new ActivityIndicator();

		private ListView lvSecurityList = new ListView
		{
			RowHeight = 65,
			Margin = new Thickness(0, 0, 0, 0),
			SeparatorVisibility = SeparatorVisibility.Default,
			SeparatorColor = Colors.LoginSeparatorColor,
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Color.Transparent,
			ItemTemplate = new DataTemplate(typeof(CountryGuideCell))
		};

		private ActivityIndicator aiSecurityLoading = new ActivityIndicator();

		private ListView lvTravelList = new ListView
		{
			RowHeight = 65,
			Margin = new Thickness(0, 0, 0, 0),
			SeparatorVisibility = SeparatorVisibility.Default,
			SeparatorColor = Colors.LoginSeparatorColor,
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Color.Transparent,
			ItemTemplate = new DataTemplate(typeof(CountryGuideCell))
		};

		private ActivityIndicator aiTravelLoading = new ActivityIndicator();

		/// <summary>
		/// Root stack created by DrawScreen. OnAppearing sets its iOS padding, so DrawScreen must
		/// already have run, which the constructor ensures.
		/// </summary>
		private StackLayout content;

		#endregion

		#region Constructor 

		/// <summary>
		/// Country shown by the page. It is reassigned from the cache's selected location at
		/// construction, on each refresh, after a country change and after a save toggle.
		/// </summary>
		public Country SelectedCountry
		{
			get;
			set;
		}

		/// <summary>
		/// SetNavigationTitleView runs before DrawScreen so followLocationImg already exists when
		/// FollowButton calls SetFavoriteIcon during the header build.
		/// </summary>
		public Page_ExploreDetail()
		{
			NeedDataRefresh = true;
			SubscribeToLanguageChange();

			SelectedCountry = Service.LocalCache.SelectedLocation.Country;
			if(SelectedCountry != null)
			{
				AddACountriesToRecents(SelectedCountry.CountryID);
			}

			SetNavigationTitleView();

			ShowNavBar(false);

			DrawScreen();
		}

		/// <summary>
		/// Runs on every appearance: it hides the bar, subscribes to messages, refreshes the
		/// country, and adjusts iOS padding.
		/// </summary>
		protected override void OnAppearing()
		{
			ShowNavBar(false);
			SubscribeToUpdates();
			CheckForLocalSupported();

			// Carousel taps arrive as messages and go to the same handler as a direct tap.
			// OnDisappearing removes this subscription so repeated appearances do not stack
			// handlers.
			MessagingCenter.Subscribe<ContentView>(this, "AlertCarouselTapped", (alert) =>
				{
					this.AlertSectionItemClicked(alert, null);
				});

			LogManager.ShowDebug("PAGE_EXPLORE_DETAIL - OnAppearing", false);
			// Started without awaiting, so the padding change and base.OnAppearing run before the
			// refresh finishes.
			TaskErrorHandler.FireAndForgetSafeAsync(RefreshCountryAsync());

			// On iOS the root stack gets 60 units of bottom padding when App.isBasePage is set,
			// and none otherwise. Other platforms are left unchanged.
			if(App.isBasePage)
			{
				if(Device.RuntimePlatform == Device.iOS)
				{
					content.Padding = new Thickness(0, 0, 0, 60);
				}
			}
			else
			{
				if(Device.RuntimePlatform == Device.iOS)
				{
					content.Padding = new Thickness(0);
				}
			}

			base.OnAppearing();
		}

		/// <summary>
		/// Syncs alerts for the cache's current country, re-reads SelectedCountry, then either
		/// redraws everything or only reloads alerts. The redraw is skipped when returning from an
		/// alert, to keep the carousel where the user left it.
		/// </summary>
		async Task RefreshCountryAsync()
		{
			ActivateLoadingIndicators();

			await this.ChangeCountry(Service.LocalCache.SelectedLocation.Country);
			SelectedCountry = Service.LocalCache.SelectedLocation.Country;

			if(ReturnFromAlertDetail == false)
			{
				DrawScreen();
				SetNavigationTitleView();
			}
			else
			{
				ReturnFromAlertDetail = false;
				RefreshAlerts();
				// Queued after the ItemsSource assignment that RefreshAlerts queues. The saved
				// position is therefore applied once items are bound, overriding the reset to 0
				// that RefreshAlerts makes.
				Device.BeginInvokeOnMainThread(() =>
					{
						coverFlowViewAlert.SelectedIndex = coverFlowViewAlertIndex;
					});
			}
			SetFavoriteIcon();
			ActivateLoadingIndicators();
			await App.ShowOverlays();
		}

		#endregion

		#region Event Handler

		/// <summary>
		/// Keeps a most-recent-first list of up to three country IDs with no duplicates. Example:
		/// [5,8,2] plus 8 becomes [8,5,2]; [5,8,2] plus 9 becomes [9,5,8,2] and is cut to [9,5,8].
		/// The trimmed list is written back through the settings setter.
		/// </summary>
		public void AddACountriesToRecents(int countryId)
		{

			// Logs the country ID about to be added to the recents list.
			LogManager.ShowDebug("RECENTLY_VIEWED_COUNTRY_SERVICE: AddCountriesToRecent: Adding countryId : {0}", countryId);

			// Reads the stored recents list; the updated copy is assigned back at the end of this
			// method.
			var recentlyViewedCountries = Service.Settings.RecentlyViewedCountry;

			// An ID already in the list is removed first so the insert at index 0 moves it to the
			// front rather than duplicating it.
			if(recentlyViewedCountries.IndexOf(countryId) >= 0)
			{
				LogManager.ShowDebug("RECENTLY_VIEWED_COUNTRY_SERVICE: AddCountriesToRecent: Country Already added to recents: countryId : {0}", countryId);
				recentlyViewedCountries.Remove(countryId);
			}

			recentlyViewedCountries.Insert(0, countryId);
			Service.Settings.RecentlyViewedCountry = recentlyViewedCountries.Take(3).ToList();
		}

		protected override void Analytics_TrackPageView()
		{
			Analytics_TrackPageView("Country Selected", SelectedCountry.CountryName);
		}


		/// <summary>
		/// When the cache reports that the alert sync has finished, alerts are reloaded on the main
		/// thread, since the message may arrive from another thread.
		/// </summary>
		void SubscribeToUpdates()
		{
			MessagingCenter.Subscribe<SyncStatusMessage>(this, "Syncing Country Alerts Complete", (m) =>
				{
					Device.BeginInvokeOnMainThread(RefreshAlerts);
				});
		}

		/// <summary>
		/// Removes exactly the two subscriptions made in OnAppearing and SubscribeToUpdates.
		/// </summary>
		protected override void OnDisappearing()
		{
			MessagingCenter.Unsubscribe<SyncStatusMessage>(this, "Syncing Country Alerts Complete");
			MessagingCenter.Unsubscribe<ContentView>(this, "AlertCarouselTapped");
		}


		#endregion

		#region Actions

		/// <summary>
		/// Mirrors Service.LocalCache.CountryAlertsSyncing. While a sync runs, the spinner shows
		/// and the error and empty-alert views are hidden so they do not flash before results
		/// arrive.
		/// </summary>
		void ActivateLoadingIndicators()
		{
			if(Service.LocalCache.CountryAlertsSyncing)
			{
				aiAlertsLoading.IsVisible = true;
				aiAlertsLoading.IsRunning = true;
				lblErrorMsg.IsVisible = false;
				stAlertEmpty.IsVisible = false;
			}
			else
			{
				DeactivateLoadingIndicators();
			}
		}

		void DeactivateLoadingIndicators()
		{
			aiAlertsLoading.IsVisible = false;
			aiAlertsLoading.IsRunning = false;
		}

		#endregion

		#region LayoutSection 

		/// <summary>
		/// Rebuilds the whole visual tree. The header is read first because it creates
		/// imgCountryLogo and btnFollow, which later steps and SetFavoriteIcon use. The guide fetch
		/// is queued on the main thread, so it runs after this method has built the sections it
		/// fills. Exceptions are only written to debug output, which leaves the previous Content in
		/// place.
		/// </summary>
		protected override void DrawScreen()
		{
			try
			{
				SetCountryTitle();

				Device.BeginInvokeOnMainThread(async () =>
					{
						await RefreshCountryGuide();
					});

				content = new StackLayout
				{
					BackgroundColor = Palette._027,
					Children =
					{
						ExploreDetailHeader,
						AlertSection(),
						LinksSection,
						this.Separator(3),
					}
				};

				// Each read of a section property builds a fresh layout and reassigns its
				// view…ViewAll field. The layout actually added is the one from the second read,
				// and that is the header row RefreshCountryGuide later toggles. An empty layout
				// means the membership flag is off, so the section and its separator are skipped.
				if(MedicalOverviewSection.Children.Count > 0)
				{
					content.Children.Add(MedicalOverviewSection);
					content.Children.Add(this.Separator(3));
				}

				if(SecurityOverviewSection.Children.Count > 0)
				{
					content.Children.Add(SecurityOverviewSection);
					content.Children.Add(this.Separator(3));
				}

				if(TravelOverviewSection.Children.Count > 0)
				{
					content.Children.Add(TravelOverviewSection);
					content.Children.Add(this.Separator(3));
				}

				// The cities section is last and has no trailing separator.
				if(CitiesOverviewSection.Children.Count > 0)
				{
					content.Children.Add(CitiesOverviewSection);
				}

				SetFavoriteIcon();

				// Scrolling drives whether the navigation bar is shown; see Handle_Scrolled.
				var scrollView = new ParentScrollView
				{
					Content = content
				};
				scrollView.Scrolled += (sender, e) => Handle_Scrolled(sender, e);

				this.Content = SetFloatingButton(scrollView, false);	

				this.BackgroundColor = Palette._004;
			}
			catch(Exception e)
			{
				this.ShowDebug(e.Message);
			}
		}

		/// <summary>
		/// The title is looked up in the cache by CountryID rather than taken from
		/// SelectedCountry's own name.
		/// </summary>
		void SetCountryTitle()
		{
			this.Title = Service.LocalCache.GetCountry(SelectedCountry.CountryID).CountryName;
		}

		/// <summary>
		/// Switches the page to another country without a full redraw. The alert sync runs only
		/// when online, and the syncing flag is raised first so the spinner shows during the await.
		/// ActivateLoadingIndicators is called again afterwards to reflect the flag as the sync
		/// left it. Title, save state and header image are then refreshed, and the guide fetch is
		/// queued on the main thread.
		/// </summary>
		async Task ChangeCountry(Country country)
		{
			SelectedCountry = country;
			if(SelectedCountry != null)
			{
				AddACountriesToRecents(SelectedCountry.CountryID);
			}
			if(Service.NetworkService.IsConnected())
			{
				Service.LocalCache.CountryAlertsSyncing = true;
				ActivateLoadingIndicators();
				await Service.LocalCache.CountryAlertSync(country);
			}
			ActivateLoadingIndicators();
			SetCountryTitle();
			SetFavoriteIcon();
			ChangeCountryImage();

			Device.BeginInvokeOnMainThread(async () =>
				{
					await RefreshCountryGuide();
				});
		}

		/// <summary>
		/// Builds the navigation title: a star-width column holding the compact country picker, and
		/// an auto-width column holding the follow icon. On Android 10 units of right padding are
		/// added.
		/// </summary>
		void SetNavigationTitleView()
		{
			// default title view is the Country title view
			var countryTitle = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10),
				Children = 
				{
					CountrySearchButton(true)
				}			
			};

			followLocationImg = new Image();
			followLocationImg.WidthRequest = 30;
			followLocationImg.HeightRequest = 30;

			if(SelectedCountry != null)
			{
				// With no selected country the icon falls back to the not-following image.
				followLocationImg.Source = SelectedCountry.Favorite ? AppImages.ICON_Following : AppImages.ICON_Follow;
			}
			else
			{
				followLocationImg.Source = AppImages.ICON_Follow;
			}

			var followLocationGesture = new TapGestureRecognizer
			{
				Command = new Command(async () => await this.SaveCountry_Clicked())
			};

			followLocationImg.GestureRecognizers.Add(followLocationGesture);

			var titleGrid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
					},
					Children =
					{
						countryTitle,
						followLocationImg
					},
				Padding = (Device.RuntimePlatform == Device.Android)? new Thickness(0, 0, 10, 0): new Thickness(0)
				};
			Grid.SetColumn(countryTitle, 0);
			Grid.SetColumnSpan(countryTitle, 1);

			Grid.SetColumn(followLocationImg, 1);

			// add it to the page
			NavigationPage.SetTitleView(this, titleGrid);
		}

		/// <summary>
		/// Reloads alerts for SelectedCountry from the local cache and switches between
		/// carousel-with-header and the empty-state view. The carousel is hidden first and shown
		/// again only when alerts exist. Any exception is logged and shown as the alert error line.
		/// The spinner is always turned off in finally.
		/// </summary>
		void RefreshAlerts()
		{
			try
			{
				coverFlowViewAlert.IsVisible = false;
				lblErrorMsg.IsVisible = false;
				stAlertHeader.IsVisible = false;

				SetCountryTitle();
				alerts = new ObservableCollection<Alert_ORM>(Service.LocalCache.GetCountryAlerts(SelectedCountry));

				// Binding is queued on the main thread. With no alerts the carousel keeps its
				// previous items, but it is hidden below.
				if(alerts != null && alerts.Count > 0)
				{
					Device.BeginInvokeOnMainThread(() =>
						{
							coverFlowViewAlert.ItemsSource = alerts;
						});
				}


				if(alerts.Count == 0)
				{
					stAlertEmpty.IsVisible = true;
					coverFlowViewAlert.IsVisible = false;
					stAlertHeader.IsVisible = false;
					lblEmptyAlertMsg.Text = Phrases.Phrase_EmptyCountryAlertMessage;

				}
				else
				{
					stAlertEmpty.IsVisible = false;
					coverFlowViewAlert.IsVisible = true;
					stAlertHeader.IsVisible = true;
				}

				// Setting -1 and then 0 makes the move to the first item a real change even when
				// the index was already 0.
				coverFlowViewAlert.SelectedIndex = -1;
				coverFlowViewAlert.SelectedIndex = 0;

				// While a sync is still running, neither the empty message nor the error line is
				// shown, since results may still arrive.
				if(Service.LocalCache.CountryAlertsSyncing)
				{
					stAlertEmpty.IsVisible = false;
					lblErrorMsg.IsVisible = false;
				}

				if(Service.LocalCache.CountryAlertsError)
				{
					ShowAlertErrorMessage(Phrases.Phrase_ErrorGettingAlerts);
				}

			}
			catch(Exception ex)
			{
				LogManager.LogException(ex, "RefreshAlerts on CountryDetail page");
				ShowAlertErrorMessage(Phrases.Phrase_ErrorGettingAlerts);
			}
			finally
			{
				DeactivateLoadingIndicators();
			}


		}

		/// <summary>
		/// Appends the cached-data note to the given message, e.g. message "X" produces "X. "
		/// followed by Phrase_CachedAlertData, and shows the line.
		/// </summary>
		void ShowAlertErrorMessage(string message)
		{
			lblErrorMsg.Text = string.Format("{0}. {1}", message, Phrases.Phrase_CachedAlertData);
			lblErrorMsg.IsVisible = true;
		}

		/// <summary>
		/// Offline, all guide sections switch straight to the error state. Online, error labels are
		/// hidden, the guide is fetched for the country ID, TSS country ID, content language,
		/// membership number and membership type, and each of the medical, security and travel
		/// sections is filled or marked as failed. Example: 3 security sections set the list height
		/// to 3 × 65 = 195. The cities section is only touched by ShowNoDataErrorMessage. Any
		/// exception falls back to that same error state.
		/// </summary>
		async Task RefreshCountryGuide()
		{
			try
			{
				if(!Service.NetworkService.IsConnected())
				{
					ShowNoDataErrorMessage();
					return;
				}

				if(!Service.LocalCache.CurrentUser.Membership.MedicalInfo)
				{
					lvMedicalList.IsVisible = false;
					aiMedicalLoading.IsVisible = true;
					aiMedicalLoading.IsRunning = true;
				}
				if(!Service.LocalCache.CurrentUser.Membership.TravelInfo)
				{
					lvSecurityList.IsVisible = false;
					aiSecurityLoading.IsVisible = true;
					aiSecurityLoading.IsRunning = true;

					lvTravelList.IsVisible = false;
					aiTravelLoading.IsVisible = true;
					aiTravelLoading.IsRunning = true;

				}

				// Error labels are cleared before the fetch so that only sections that fail this
				// time show one.
				lblMedicalErrorMsg.IsVisible = lblSecurityErrorMsg.IsVisible = lblTravelErrorMsg.IsVisible = lblCitiesErrorMsg.IsVisible = false;

				countryGuide = await Service.SELLATIAMobileClient.Session.GetCountryGuide(SelectedCountry.CountryID, SelectedCountry.TSSCountryID, Service.LocalCache.Settings.CurrentContentLanguage, this.CurrentUser.MembershipNumber, this.CurrentUser.Membership.MembershipType);

				// A null guide, a null list or an empty list all take the failure branch, which
				// hides the list and header row and shows the error label.
				if(countryGuide != null && countryGuide.MedicalSections != null && countryGuide.MedicalSections.Count > 0)
				{
					lvMedicalList.ItemsSource = countryGuide.MedicalSections;
					lvMedicalList.HeightRequest = (countryGuide.MedicalSections.Count) * lvMedicalList.RowHeight;
					lvMedicalList.IsVisible = true;

					if(viewMedicalViewAll != null)
					{
						viewMedicalViewAll.IsVisible = true;
					}
				}
				else
				{
					lvMedicalList.IsVisible = false;
					if(viewMedicalViewAll != null)
					{
						viewMedicalViewAll.IsVisible = false;
					}

					lblMedicalErrorMsg.IsVisible = true;
				}

				if(countryGuide != null && countryGuide.SecuritySections != null && countryGuide.SecuritySections.Count > 0)
				{
					lvSecurityList.ItemsSource = countryGuide.SecuritySections;
					lvSecurityList.HeightRequest = (countryGuide.SecuritySections.Count) * lvSecurityList.RowHeight;
					lvSecurityList.IsVisible = true;

					if(viewSecurityViewAll != null)
					{
						viewSecurityViewAll.IsVisible = true;
					}
				}
				else
				{
					lvSecurityList.IsVisible = false;
					if(viewSecurityViewAll != null)
					{
						viewSecurityViewAll.IsVisible = false;
					}
					lblSecurityErrorMsg.IsVisible = true;
				}

				if(countryGuide != null && countryGuide.TravelSections != null && countryGuide.TravelSections.Count > 0)
				{
					lvTravelList.ItemsSource = countryGuide.TravelSections;
					lvTravelList.HeightRequest = (countryGuide.TravelSections.Count) * lvTravelList.RowHeight;
					lvTravelList.IsVisible = true;

					if(viewTravelViewAll != null)
					{
						viewTravelViewAll.IsVisible = true;
					}
				}
				else
				{
					lvTravelList.IsVisible = false;
					if(viewTravelViewAll != null)
					{
						viewTravelViewAll.IsVisible = false;
					}
					lblTravelErrorMsg.IsVisible = true;
				}
			}
			catch(Exception ex)
			{
				LogManager.LogException(ex, "RefreshCountryGuide");
				ShowNoDataErrorMessage();
			}
		}

		/// <summary>
		/// Each read creates a new header image and save button and replaces the fields that hold
		/// them. The image, the back button row and the country picker with save button share grid
		/// cell 0,0, so the controls are drawn over the image. Image height is a quarter of the
		/// display height converted by the display scale: a 2400-pixel display at scale 3 gives
		/// 2400 × 0.25 / 3 = 200.
		/// </summary>
		Grid ExploreDetailHeader
		{
			get
			{
				// create the logo image
				this.imgCountryLogo = new CachedImage
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Aspect = Aspect.Fill,
					CacheDuration = TimeSpan.FromDays(30),
					LoadingDelay = 0,
					LoadingPriority = (FFImageLoading.Work.LoadingPriority)int.MaxValue,
					DownsampleToViewSize = true,
					RetryCount = 0,
					RetryDelay = 250,
					HeightRequest = App.XDevice.Display.Height * 0.25 / App.XDevice.Display.Scale,
					BitmapOptimizations = false,
					LoadingPlaceholder = AppImages.IMAGE_Country_Loading,
					ErrorPlaceholder = AppImages.Explore_Header,
					Source = CountryImageSourceUri()
				};

				// The back icon pops this page off the navigation stack.
				var back = new Image
				{
					Source = AppImages.ICON_Back,
					HeightRequest = 24,
					WidthRequest = 24
				};
				var backTapGesture = new TapGestureRecognizer
				{
					Command = new Command(() => Navigation.PopAsync())
				};
				var backContainer = new StackLayout
				{
					Padding = new Thickness(10),
					Children = { back },
					GestureRecognizers = { backTapGesture }
				};
				var flowContainerLeft = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Start,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(10),
					Children =
					{
						new StackLayout {
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Center,
							Children = { backContainer }
						}	
					}
				};

				//Country Title with Drop Down
				var flowContainerCenter = new StackLayout
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(10),
					Children =
					{
						CountrySearchButton(false),
						this.FollowButton()
					}
				};

				var container = new Grid
				{
					RowSpacing = 0,
					HeightRequest = imgCountryLogo.Height,
					VerticalOptions = LayoutOptions.Start,
					Padding = 0,
					BackgroundColor = Color.Transparent,
					Children =
					{
						{ imgCountryLogo, 0, 0 },
						{ flowContainerLeft, 0, 0 },
						{ flowContainerCenter, 0, 0 }
					}
				};

				return container;
			}
		}

		/// <summary>
		/// Builds a rounded pill with the country name and a down arrow. Tapping it opens the
		/// country search page modally, unless its static IsRunning flag says one is already open.
		/// When that page raises CountrySelected, ChangeCountry runs with whatever the cache now
		/// holds as the selected location. The nav-bar variant uses corner radius 12 and the header
		/// variant 18.
		/// </summary>
		View CountrySearchButton(Boolean isNavbar)
		{
			var downArrow = new Image
			{
				Source = AppImages.ICON_Down_Arrow,
				HorizontalOptions = LayoutOptions.End,
				Margin = 5,
				HeightRequest = 20
			};

			var CountryNameLabel = new Label
			{
				Text = SelectedCountry.CountryName,
				FontSize = 16,
				FontFamily = "Gotham-Bold",
				TextColor = Palette._CorpMediumBlue,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(5, 2, 5, 2),
				LineBreakMode = LineBreakMode.TailTruncation
			};

			var searchCountryLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HeightRequest = 36,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0, 10, 0),
				Children =
				{
					CountryNameLabel,
					downArrow
				},
				GestureRecognizers =
				{
					new TapGestureRecognizer
					{
						Command = new Command(() =>
						{
							if(!Page_CountrySearchNew.IsRunning)
							{
								Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Search_DropDown_Button");
								var CountrySearch = new Page_CountrySearchNew();
								CountrySearch.CountrySelected += (sender, e) =>
								{
									ChangeCountry(Service.LocalCache.SelectedLocation.Country);
								};
								Navigation.PushModalAsync(CountrySearch);
							}

						})
					}
				}
			};

			var returnView =  new Frame
			{
				Content = searchCountryLayout,
				Padding = new Thickness(0),
				CornerRadius = 18
			};

			if(isNavbar)
			{
				returnView.CornerRadius = 12;
			}

			return returnView;
		}

		/// <summary>
		/// Creates btnFollow, sets its initial Save or Saved text through SetFavoriteIcon, and on
		/// click logs an analytics event with the current label before toggling the saved state.
		/// </summary>
		View FollowButton()
		{
			// create button
			btnFollow = new CustomButton
			{
				WidthRequest = 120,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 22,
				CornerRadius = 18,
				BackgroundColor = Palette._005,
				TextColor = Palette._001,
				FontFamily = "Gotham-Medium",
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = Phrases.Phrase_Save
			};

			SetFavoriteIcon();

			btnFollow.Clicked += async (sender, e) =>
				{
					Service.AnalyticsService.TrackSendEvent(Analytics.EventCategory.CATEGORY_CountryDetail, Phrases.Phrase_Save + "_" + SelectedCountry.CountryName, "{"+btnFollow.Text + "}");
					await this.SaveCountry_Clicked();
				};

			return btnFollow;
		}

		/// <summary>
		/// Builds the header image address from a fixed base path plus "CountryImage_{id}.jpg",
		/// e.g. country ID 42 ends in "CountryImage_42.jpg".
		/// </summary>
		string CountryImageSourceUri()
		{
			return "https://mobileqa.assistance.example/mobile/logos/countryimages/" + string.Format("CountryImage_{0}.jpg", SelectedCountry.CountryID);
		}

		/// <summary>
		/// Does nothing before the header exists. Any exception from setting the source is logged
		/// rather than thrown.
		/// </summary>
		void ChangeCountryImage()
		{
			if(imgCountryLogo == null)
				return;

			try
			{
				imgCountryLogo.Source = CountryImageSourceUri();
			}
			catch(Exception ex)
			{
				LogManager.LogException(ex, "Error on ChangeCountryImage " + ex.Message);
			}
		}

		/// <summary>
		/// Rebuilds the alert area as four overlaid layers: the carousel, the "active alerts / view
		/// all" header, the loading spinner, and the empty-state message. The shared carousel is
		/// reused, with its items cleared and then rebound from the current alerts, and it is shown
		/// or hidden according to whether alerts exist. In an AbsoluteLayout later children draw on
		/// top, so the empty message and spinner sit above the carousel.
		/// </summary>
		AbsoluteLayout AlertSection()
		{
			stAlertHeader = new StackLayout
			{
				IsVisible = false
			};

			stAlertEmpty = new StackLayout();

			//Alert Carousel
			coverFlowViewAlert.ItemTemplate = new DataTemplate(typeof(AlertCell));

			coverFlowViewAlert.ItemsSource = null;

			//alert items count indicators
			alertIndicatorsControl.ItemTemplate = new DataTemplate(typeof(IndicatorItemViewTemplate));
			coverFlowViewAlert.Children.Add(alertIndicatorsControl);

			if(alerts != null && alerts.Count > 0)
			{
				coverFlowViewAlert.ItemsSource = alerts;
			}


			// Visibility is chosen from the alerts the page already holds; RefreshAlerts redoes
			// this after a fresh load.
			if(alerts.Count == 0)
			{
				stAlertEmpty.IsVisible = true;
				coverFlowViewAlert.IsVisible = false;
				stAlertHeader.IsVisible = false;
			}
			else
			{
				stAlertEmpty.IsVisible = false;
				coverFlowViewAlert.IsVisible = true;
				stAlertHeader.IsVisible = true;
			}


			stAlertEmpty.VerticalOptions = LayoutOptions.Center;
			stAlertEmpty.HorizontalOptions = LayoutOptions.CenterAndExpand;
			stAlertEmpty.Padding = new Thickness(20);

			stAlertEmpty.Children.Add(lblEmptyAlertMsg);

			var comingSoonMsg = new Label()
			{
				Text = Phrases.Phrase_PleaseCheckAgainLaterTime,
				TextColor = Palette._011,
				FontSize = 12,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalTextAlignment = TextAlignment.Center
			};

			stAlertEmpty.Children.Add(comingSoonMsg);

			var lblListAlertTitle = new Label()
			{
				Text = Phrases.Phrase_ActiveAlerts.ToUpper()
				, HorizontalOptions = LayoutOptions.Center
				, TextColor = Palette._CorpDarkBlue
				, FontSize = 18
				, FontAttributes = FontAttributes.Bold
			};

			stAlertHeader.HorizontalOptions = LayoutOptions.FillAndExpand;
			stAlertHeader.VerticalOptions = LayoutOptions.Start;
			stAlertHeader.Orientation = StackOrientation.Horizontal;
			stAlertHeader.Padding = new Thickness(0, 10, 0, 0);

			stAlertHeader.Children.Add(new StackLayout
				{ 
					HorizontalOptions = LayoutOptions.Start,                
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(45,0,0,0),
					Children = { lblListAlertTitle }
				});

			var lblViewAllAlerts = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				Text = string.Format("{0} >", Phrases.Phrase_ViewAll),
				FontAttributes = FontAttributes.Bold,
				FontSize = 18,
				TextColor = Palette._CorpLightBlue
			};

			stAlertHeader.Children.Add(
				new StackLayout
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Margin = new Thickness(0,0,20,0),
					Children = {lblViewAllAlerts},
					GestureRecognizers =
					{
						new TapGestureRecognizer
						{
							// "View all" opens the full alert list for SelectedCountry as read at
							// tap time.
							Command = new Command(() => Navigation.PushAsync(new Page_Alerts(SelectedCountry)))
						}
					}

				});

			var aiStackAlert = new StackLayout()
				{ 
					HeightRequest = 35,
					WidthRequest = 35,
					VerticalOptions = LayoutOptions.Center, 
					HorizontalOptions = LayoutOptions.Center,
					Children = {aiAlertsLoading}            
				};

			// All four layers get proportional bounds covering the full width and height, so they
			// occupy the same area.
			AbsoluteLayout.SetLayoutBounds(aiStackAlert,
				new Rectangle(
					0.5, 0.3, 1, 1));
			AbsoluteLayout.SetLayoutFlags(aiStackAlert,
				AbsoluteLayoutFlags.All);

			AbsoluteLayout.SetLayoutBounds(coverFlowViewAlert,
				new Rectangle(
					0.5, 0.5, 1, 1));
			AbsoluteLayout.SetLayoutFlags(coverFlowViewAlert,
				AbsoluteLayoutFlags.All);

			AbsoluteLayout.SetLayoutBounds(stAlertHeader,
				new Rectangle(
					0.5, 0.5, 1, 1));
			AbsoluteLayout.SetLayoutFlags(stAlertHeader,
				AbsoluteLayoutFlags.All);

			AbsoluteLayout.SetLayoutBounds(stAlertEmpty,
				new Rectangle(
					0.5, 0.5, 1, 1));
			AbsoluteLayout.SetLayoutFlags(stAlertEmpty,
				AbsoluteLayoutFlags.All);


			AbsoluteLayout cover = new AbsoluteLayout()
			{ 
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Palette._012,
				Padding = new Thickness(0),

				Children = {    coverFlowViewAlert,
					stAlertHeader,					
					aiStackAlert,
					stAlertEmpty           

				}                
			};
				
			return cover;
		}

		/// <summary>
		/// Opens the detail page for the tapped alert; taps are ignored while alerts are syncing.
		/// When the carousel has no selected item, the alert at its current index is used instead.
		/// The index is saved and ReturnFromAlertDetail is set before navigating, so the next
		/// OnAppearing reloads alerts and restores this position instead of redrawing the page.
		/// </summary>
		void AlertSectionItemClicked(object sender, EventArgs e)
		{
			var selectedAlert = coverFlowViewAlert.SelectedItem as Alert_ORM;

			if(Service.LocalCache.CountryAlertsSyncing)
			{
				return;    
			}

			if(selectedAlert == null)
			{
				selectedAlert = alerts[coverFlowViewAlert.SelectedIndex];
			}

			coverFlowViewAlertIndex = coverFlowViewAlert.SelectedIndex;
			coverFlowViewAlert.SelectedItem = null;
			Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Alert Selected");

			ReturnFromAlertDetail = true;

			coverFlowViewAlert.SelectedIndex = coverFlowViewAlertIndex;
			NavigateToPage(new Page_AlertDetail(selectedAlert));
		}

		/// <summary>
		/// Both labels share one tap handler. Offline it shows the no-network alert, with no guide
		/// root URL it shows the general error, and otherwise it opens the guide root page.
		/// </summary>
		StackLayout LinksSection
		{

			get
			{
				var lblRiskInfo = new Label
				{
					Text = string.Format("{0}:", Phrases.Phrase_LinkToRiskInfo.ToUpper()),
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Palette._CorpDarkBlue,
					FontSize = 16,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.Center,
					FontAttributes = FontAttributes.Bold
				};

				var lblCountryName = new Label
				{
					Text = string.Format("{0} >", SelectedCountry.CountryName.ToUpper()),
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Palette._CorpDarkBlue,
					FontSize = 16,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.Center,
					FontAttributes = FontAttributes.Bold
				};

				var tapGesture = new TapGestureRecognizer
				{
					Command = new Command(async () =>
						{
							Service.AnalyticsService.TrackSendEvent(Analytics.EventCategory.CATEGORY_CountryDetail, Analytics.EventNames.Click + "_" +  Phrases.Phrase_LinkToRiskInfo + "_" + SelectedCountry.CountryName, "{" + lblRiskInfo.Text + " " + lblCountryName.Text + "}");
							if(Service.NetworkService.IsConnected())
							{
								if(countryGuide != null && !string.IsNullOrEmpty(countryGuide.CountryGuideRootURL))
								{
									NavigateToPage(new Page_CountryGuide(countryGuide.CountryGuideRootURL));
								}
								else
								{
									await ShowAlert_GeneralError();
								}
							}
							else
							{
								await ShowAlert_NoNetwork();
							}
						})
				};

				lblRiskInfo.GestureRecognizers.Add(tapGesture);
				lblCountryName.GestureRecognizers.Add(tapGesture);

				var stackLinksSection = new StackLayout
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Orientation = StackOrientation.Vertical,
					Children =
					{
						new StackLayout
						{
							Padding = new Thickness(0,10),
							Children =
							{
								lblRiskInfo,
								lblCountryName
							}
						}
					}
				};

				return stackLinksSection;
			}
		}

		/// <summary>
		/// Returns an empty stack when the membership lacks MedicalInfo or when building throws,
		/// which DrawScreen reads as "skip this section". The list is a shared field, so its
		/// handler is removed before being added again to keep exactly one subscription across
		/// rebuilds.
		/// </summary>
		StackLayout MedicalOverviewSection
		{
			get
			{
				try
				{
					if(!Service.LocalCache.CurrentUser.Membership.MedicalInfo)
					{
						return new StackLayout();
					}
					var lblMedicalOverview = new Label()
					{
						Text = Phrases.Phrase_MedicalOverview
						, HorizontalOptions = LayoutOptions.StartAndExpand
						, TextColor = Palette._CorpDarkBlue
						, FontSize = 18
						, Margin = new Thickness(12, 0, 0, 0)
						, FontAttributes = FontAttributes.Bold
					};

					var btnViewAll = new Label()
					{
						Text = string.Format("{0} >", Phrases.Phrase_ViewAll)
						, FontSize = 16
						, TextColor = Palette._CorpLightBlue
						, VerticalOptions = LayoutOptions.StartAndExpand
						, FontAttributes = FontAttributes.Bold
					};

					var tapGesture = new TapGestureRecognizer
					{
						Command = new Command(async () =>
							{
								Service.AnalyticsService.TrackSendEvent(Analytics.EventCategory.CATEGORY_CountryDetail, Analytics.EventNames.Click + "_" + Phrases.Phrase_MedicalOverview + "_" + Analytics.EventNames.View_All + "_" + SelectedCountry.CountryName, "{"+Phrases.Phrase_MedicalOverview+" "+btnViewAll.Text+"}");
								if(Service.NetworkService.IsConnected())
								{
									if(countryGuide != null && !string.IsNullOrEmpty(countryGuide.MedicalRootURL))
									{
										Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Guide Section Selected", "Overview");
										NavigateToPage(new Page_CountryGuide(countryGuide.MedicalRootURL));
									}
									else
									{
										await ShowAlert_GeneralError();
									}
								}
								else
								{
									await ShowAlert_NoNetwork();
								}
							})
					};

					btnViewAll.GestureRecognizers.Add(tapGesture);


					lvMedicalList.ItemSelected -= MedicalSectionListItemClicked;
					lvMedicalList.ItemSelected += MedicalSectionListItemClicked;


					viewMedicalViewAll = new StackLayout
					{
						Margin = new Thickness(5, 0, 5, 0),
						Spacing = 0,
						Padding = 0,
						Orientation = StackOrientation.Horizontal,
						Children =
						{
							lblMedicalOverview,
							aiMedicalLoading,
							btnViewAll
						}
					};

					var stackMedicalOverview = new StackLayout
					{
						Padding = new Thickness(12),
						Children =
						{
							viewMedicalViewAll,
							lvMedicalList,
							lblMedicalErrorMsg
						}
					};

					return stackMedicalOverview;
				}
				catch(Exception)
				{
					return new StackLayout();
				}
			}
		}

		/// <summary>
		/// Clearing SelectedItem raises ItemSelected again with null, which the early return
		/// absorbs, and it allows the same row to be tapped again. Online, the row's own URL opens
		/// in the guide page; offline, the no-network alert is shown without awaiting.
		/// </summary>
		void MedicalSectionListItemClicked(object sender, SelectedItemChangedEventArgs e)
		{
			var selectedItem = e.SelectedItem as CountryGuideSection;

			if(selectedItem == null)
			{
				return;
			}

			lvMedicalList.SelectedItem = null;

			if(Service.NetworkService.IsConnected())
			{
				Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Guide Section Selected", selectedItem.Title);
				NavigateToPage(new Page_CountryGuide(selectedItem.URL));
			}
			else
			{
				TaskErrorHandler.FireAndForgetSafeAsync(ShowAlert_NoNetwork());
			}
		}

		/// <summary>
		/// Built only when the membership has TravelInfo. Its "view all" opens the security root
		/// URL under the same online and URL checks as the medical section, and its header row
		/// includes the security spinner.
		/// </summary>
		StackLayout SecurityOverviewSection
		{
			get
			{
				if(!Service.LocalCache.CurrentUser.Membership.TravelInfo)
				{
					return new StackLayout();
				}
				var lblSecurityOverview = new Label()
				{
					Text = Phrases.Phrase_SecurityOverview
					, HorizontalOptions = LayoutOptions.StartAndExpand
					, TextColor = Palette._CorpDarkBlue
					, FontSize = 18
					, Margin = new Thickness(12, 0, 0, 0)
					, FontAttributes = FontAttributes.Bold
				};

				var btnSecurityViewAll = new Label()
				{
					Text = string.Format("{0} >", Phrases.Phrase_ViewAll)
					, FontSize = 16
					, TextColor = Palette._CorpLightBlue
					, VerticalOptions = LayoutOptions.StartAndExpand
					, FontAttributes = FontAttributes.Bold
				};

				var tapGesture = new TapGestureRecognizer
				{
					Command = new Command(async () =>
						{
							Service.AnalyticsService.TrackSendEvent(Analytics.EventCategory.CATEGORY_CountryDetail, Analytics.EventNames.Click + "_" + Phrases.Phrase_SecurityOverview + "_" + Analytics.EventNames.View_All + "_" + SelectedCountry.CountryName, "{"+Phrases.Phrase_SecurityOverview+" "+btnSecurityViewAll.Text+"}");
							if(Service.NetworkService.IsConnected())
							{
								if(countryGuide != null && !string.IsNullOrEmpty(countryGuide.SecurityRootURL))
								{
									Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Guide Section Selected", "Overview");
									NavigateToPage(new Page_CountryGuide(countryGuide.SecurityRootURL));
								}
								else
								{
									await ShowAlert_GeneralError();
								}
							}
							else
							{
								await ShowAlert_NoNetwork();
							}
						})
				};

				btnSecurityViewAll.GestureRecognizers.Add(tapGesture);


				// Remove-then-add keeps a single handler on the shared list however often the
				// section is rebuilt.
				lvSecurityList.ItemSelected -= SecuritySectionListItemClicked;
				lvSecurityList.ItemSelected += SecuritySectionListItemClicked;

				viewSecurityViewAll = new StackLayout
				{
					Margin = new Thickness(5, 0, 5, 0),
					Spacing = 0,
					Padding = 0,
					Orientation = StackOrientation.Horizontal,
					Children =
					{
						lblSecurityOverview,
						aiSecurityLoading,
						btnSecurityViewAll
					}
				};

				var stackSecurityOverview = new StackLayout
				{
					Padding = new Thickness(12),
					Children =
					{
						viewSecurityViewAll,
						lvSecurityList,
						lblSecurityErrorMsg
					}
				};

				return stackSecurityOverview;
			}
		}

		/// <summary>
		/// Same flow as the medical handler, applied to the security list.
		/// </summary>
		void SecuritySectionListItemClicked(object sender, SelectedItemChangedEventArgs e)
		{
			var selectedItem = e.SelectedItem as CountryGuideSection;

			if(selectedItem == null)
			{
				return;
			}

			lvSecurityList.SelectedItem = null;

			if(Service.NetworkService.IsConnected())
			{
				Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Guide Section Selected", selectedItem.Title);
				NavigateToPage(new Page_CountryGuide(selectedItem.URL));
			}
			else
			{
				TaskErrorHandler.FireAndForgetSafeAsync(ShowAlert_NoNetwork());
			}
		}

		/// <summary>
		/// Also gated on TravelInfo. Unlike the medical and security headers, this header row has
		/// no spinner, so aiTravelLoading is not placed in the layout here.
		/// </summary>
		StackLayout TravelOverviewSection
		{
			get
			{
				if(!Service.LocalCache.CurrentUser.Membership.TravelInfo)
				{
					return new StackLayout();
				}
				var lblTravelOverview = new Label()
				{
					Text = Phrases.Phrase_TravelOverview
					, HorizontalOptions = LayoutOptions.StartAndExpand
					, TextColor = Palette._CorpDarkBlue
					, FontSize = 18
					, Margin = new Thickness(12, 0, 0, 0)
					, FontAttributes = FontAttributes.Bold
				};

				var btnTravelViewAll = new Label()
				{
					Text = string.Format("{0} >", Phrases.Phrase_ViewAll)
					, FontSize = 16
					, TextColor = Palette._CorpLightBlue
					, VerticalOptions = LayoutOptions.StartAndExpand
					, FontAttributes = FontAttributes.Bold
				};

				var tapGesture = new TapGestureRecognizer
				{
					Command = new Command(async () =>
						{
							Service.AnalyticsService.TrackSendEvent(Analytics.EventCategory.CATEGORY_CountryDetail, Analytics.EventNames.Click + "_" + Phrases.Phrase_TravelOverview + "_" + Analytics.EventNames.View_All + "_" + SelectedCountry.CountryName, "{" + Phrases.Phrase_TravelOverview+ " "+btnTravelViewAll.Text+"}");
							if(Service.NetworkService.IsConnected())
							{
								if(countryGuide != null && !string.IsNullOrEmpty(countryGuide.TravelRootURL))
								{
									Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Guide Section Selected", "Travel");
									NavigateToPage(new Page_CountryGuide(countryGuide.TravelRootURL));
								}
								else
								{
									await ShowAlert_GeneralError();
								}
							}
							else
							{
								await ShowAlert_NoNetwork();
							}
						})
				};

				btnTravelViewAll.GestureRecognizers.Add(tapGesture);


				lvTravelList.ItemSelected -= TravelSectionItemClicked;
				lvTravelList.ItemSelected += TravelSectionItemClicked;

				viewTravelViewAll = new StackLayout
				{
					Spacing = 0,
					Padding = 0,
					Margin = new Thickness(5, 0, 5, 0),
					Orientation = StackOrientation.Horizontal,
					Children =
					{
						lblTravelOverview,
						btnTravelViewAll
					}
				};

				var stackTravelOverview = new StackLayout
				{
					Padding = new Thickness(12),
					Children = 
					{
						viewTravelViewAll,
						lvTravelList,
						lblTravelErrorMsg,
					}
				};

				return stackTravelOverview;
			}
		}

		/// <summary>
		/// Same flow as the medical handler, applied to the travel list.
		/// </summary>
		void TravelSectionItemClicked(object sender, SelectedItemChangedEventArgs e)
		{
			var selectedItem = e.SelectedItem as CountryGuideSection;

			if(selectedItem == null)
			{
				return;
			}

			lvTravelList.SelectedItem = null;

			if(Service.NetworkService.IsConnected())
			{
				Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Guide Section Selected", selectedItem.Title);
				NavigateToPage(new Page_CountryGuide(selectedItem.URL));
			}
			else
			{
				TaskErrorHandler.FireAndForgetSafeAsync(ShowAlert_NoNetwork());
			}
		}

		/// <summary>
		/// Gated on TravelInfo. There is no list here: the whole two-label block is tappable and
		/// opens the city root URL when online and present.
		/// </summary>
		StackLayout CitiesOverviewSection
		{
			get
			{
				if(!Service.LocalCache.CurrentUser.Membership.TravelInfo)
				{
					return new StackLayout();
				}
				var btnCitiesViewAll = new Label()
				{
					Text = string.Format("{0}: ", Phrases.Phrase_LinkToViewCities.ToUpper()),
					FontSize = 16,
					TextColor = Palette._CorpDarkBlue,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					FontAttributes = FontAttributes.Bold,
					HorizontalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
				};

				var lblCountryName = new Label
				{
					Text = string.Format("{0} >", SelectedCountry.CountryName.ToUpper()),
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Palette._CorpDarkBlue,
					FontSize = 16,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.Center,
					FontAttributes = FontAttributes.Bold
				};


				viewCitiesViewAll = new StackLayout
				{
					HorizontalOptions = LayoutOptions.Center,
					Spacing = 0,
					Padding = 0,
					Orientation = StackOrientation.Vertical,
					Children =
					{
						btnCitiesViewAll,
						lblCountryName
					},
					GestureRecognizers =
					{
						new TapGestureRecognizer
						{
							Command = new Command(async () =>
								{
									Service.AnalyticsService.TrackSendEvent(Analytics.EventCategory.CATEGORY_CountryDetail, Analytics.EventNames.Click + "_" + Phrases.Phrase_LinkToViewCities + "_" + SelectedCountry.CountryName, "{"+btnCitiesViewAll.Text + " " + lblCountryName.Text + "}");
									if(Service.NetworkService.IsConnected())
									{
										if(countryGuide != null && !string.IsNullOrEmpty(countryGuide.CityRootURL))
										{
											Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Guide Section Selected", "City");
											NavigateToPage(new Page_CountryGuide(countryGuide.CityRootURL));
										}
										else
										{
											await ShowAlert_GeneralError();
										}
									}
									else
									{
										await ShowAlert_NoNetwork();
									}
								})
						}
					}
				};

				var stackCitiesOverview = new StackLayout
				{
					Padding = new Thickness(5, 5, 5, 18),
					Children =
					{
						viewCitiesViewAll,
						lblCitiesErrorMsg
					}
				};

				return stackCitiesOverview;
			}
		}

		#endregion

		#region Functions

		/// <summary>
		/// Sets the save button to Saved or Save (upper-cased) and the nav-bar icon to match
		/// SelectedCountry.Favorite. With no selected country both show the unsaved state. It does
		/// nothing before btnFollow exists, and any exception is logged, not thrown.
		/// </summary>
		void SetFavoriteIcon()
		{
			if(btnFollow == null)
			{
				return;    
			}
			try
			{
				if(SelectedCountry != null)
				{
					btnFollow.Text = SelectedCountry.Favorite ? Phrases.Phrase_Saved : Phrases.Phrase_Save;
					followLocationImg.Source = SelectedCountry.Favorite ? AppImages.ICON_Following : AppImages.ICON_Follow;

				}
				else
				{
					btnFollow.Text = Phrases.Phrase_Save;
					followLocationImg.Source = AppImages.ICON_Follow;
				}
				btnFollow.Text = btnFollow.Text.ToUpper();
			}
			catch(Exception ex)
			{
				LogManager.LogException(ex, "Error on SetFavoriteIcon " + ex.Message);
			}
		}

		/// <summary>
		/// Toggles the saved flag on the cache's selected country, not directly on SelectedCountry.
		/// Saving when 25 countries are already saved shows the limit alert and stops. Removing
		/// asks for confirmation, and on cancel the flag stays as it was but is still written back.
		/// The count only feeds analytics: with 10 saved, saving logs 11. On a successful write the
		/// location is stored back, SelectedCountry is re-read, the flag is mirrored to the current
		/// location when the country codes match, and icons are refreshed.
		/// </summary>
		async Task SaveCountry_Clicked()
		{
			// sets the favorite flag on the selected Country
			var selectedLocation = Service.LocalCache.SelectedLocation;
			var country = selectedLocation.Country;

			var favoriteFlag = !country.Favorite;

			var savedCountriesCount = Service.LocalCache.GetSavedCountries().Count;

			if(favoriteFlag)
			{
				if(savedCountriesCount == 25)
				{
					// can only save 25 countries at most
					Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Saved Country Limit Hit", country.CountryName);
					await this.DisplayAlert(Phrases.Phrase_AlertBoxHeader, Phrases.Phrase_FavoriteCountryMaxLimit, Phrases.Phrase_OK);
					return;
				}

				savedCountriesCount++;
				country.Favorite = favoriteFlag;
				Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Save Country", country.CountryName, savedCountriesCount);

			}
			else if(await this.DisplayAlert(Phrases.Phrase_Confirm, Phrases.Phrase_CountryRemoveConfirmation, Phrases.Phrase_OK, Phrases.Phrase_Cancel))
			{
				savedCountriesCount--;
				country.Favorite = favoriteFlag;
				Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_UIAction, "Remove Saved Country", country.CountryName, savedCountriesCount);

			}

			var success = Service.LocalCache.UpdateSavedCountryFlag(country);

			if(success)
			{
				selectedLocation.Country = country;
				Service.LocalCache.SelectedLocation = selectedLocation;
				SelectedCountry = Service.LocalCache.SelectedLocation.Country;
				if(SelectedCountry.CountryCode == Service.LocalCache.CurrentLocation.Country.CountryCode)
				{
					Service.LocalCache.CurrentLocation.Country.Favorite = SelectedCountry.Favorite;
				}

				SetFavoriteIcon();

				if(favoriteFlag)
				{
					// The confirmation is shown only after saving, not after removing.
					await this.DisplayAlert(string.Empty, Phrases.Phrase_SavedLocation, Phrases.Phrase_OK);
				}
			}
			else
			{
				await this.DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
			}
		}

		/// <summary>
		/// Shows the navigation bar only when scrolled past the header image and not at the very
		/// bottom. Example: content 2000, view 800, so the bottom is at 1200. At y = 1200 the bar
		/// is hidden. With a 200-high header, y = 300 shows it and y = 150 hides it.
		/// </summary>
		void Handle_Scrolled(object sender, ScrolledEventArgs e)
		{
			var view = sender as ScrollView;
			var yPos = Math.Round(e.ScrollY, 2);
			if(Math.Round(view.ContentSize.Height - view.Height) <= yPos)
			{
				this.ShowNavBar(false);
			}
			else
			{
				if(yPos > this.imgCountryLogo.Height)
				{
					this.ShowNavBar(true);
				}
				else
				{
					this.ShowNavBar(false);
				}
			}
		}

		/// <summary>
		/// Puts every guide section into its error state: the lists are hidden, the header rows
		/// stay visible, and all four error labels show Phrase_ErrorGettingAlerts. That text
		/// replaces the help text they started with, and RefreshCountryGuide never resets it.
		/// </summary>
		void ShowNoDataErrorMessage()
		{
			this.lvMedicalList.IsVisible =
				this.lvSecurityList.IsVisible = this.lvTravelList.IsVisible = false;

			if(viewMedicalViewAll != null)
			{
				this.viewMedicalViewAll.IsVisible = true;
			}

			if(viewSecurityViewAll != null)
			{
				this.viewSecurityViewAll.IsVisible = true;
			}
			if(viewTravelViewAll != null)
			{
				this.viewTravelViewAll.IsVisible = true;
			}
			if(viewCitiesViewAll != null)
			{
				this.viewCitiesViewAll.IsVisible = true;
			}

			this.lblMedicalErrorMsg.IsVisible =
				this.lblSecurityErrorMsg.IsVisible = this.lblTravelErrorMsg.IsVisible = this.lblCitiesErrorMsg.IsVisible = true;

			this.lblCitiesErrorMsg.Text = this.lblTravelErrorMsg.Text = this.lblSecurityErrorMsg.Text =
				this.lblMedicalErrorMsg.Text = Phrases.Phrase_ErrorGettingAlerts;
		}

		#endregion
	}
}
