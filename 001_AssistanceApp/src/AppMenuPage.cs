/*
 * Builds the app's side menu as a single TableView section of tappable rows, taking its content
 * from the cached user, membership and settings data. OnAppearing subscribes to the master-detail
 * IsPresentedChanged event and draws the screen, and each later opening of the menu runs
 * DrawScreen again, which replaces both the settingsRows field and the page Content. DrawScreen
 * creates a new section first, and DrawMembershipSection and DrawCustomLinks then append their
 * cells to it before the standard rows are added. Tapping a menu row sends an analytics event and
 * usually calls NavigateToPage, which hides the menu and pushes onto the current tab's
 * NavigationPage. Company resource links open as external URIs instead.
 */
using System;
using Xamarin.Forms;
using SELLATIA.MobileSDK.Model;
using AssistanceApp.Services.Analytics;
using AssistanceApp.Enums;

namespace AssistanceApp
{
    public class AppMenuPage : ContentPage
    {
	    /// <summary>
	    /// The section being filled by the current DrawScreen run; DrawMembershipSection and
	    /// DrawCustomLinks add to it, so it must be assigned before either of them runs.
	    /// </summary>
	    private TableSection settingsRows;
		/// <summary>
		/// Static, so one flag is shared by every instance of this page; it stops a second
		/// itinerary tap from starting another sign-in prompt while the first one's awaits are
		/// pending, and it is reset on both exit paths.
		/// </summary>
		public static bool IsItineraryRunning = false;

		/// <summary>
		/// Nothing is built here; the menu content is created by DrawScreen when the page appears
		/// or the menu opens.
		/// </summary>
		public AppMenuPage()
        {
                    
        }

	    /// <summary>
	    /// Subscribing here and unsubscribing in OnDisappearing keeps at most one handler attached.
	    /// When App.AppMasterDetail is null the menu is drawn only once per appearance.
	    /// </summary>
	    protected override void OnAppearing()
	    {
		    base.OnAppearing();

		    if (App.AppMasterDetail != null)
		    {
			    App.AppMasterDetail.IsPresentedChanged += AppMasterDetail_IsPresentedChanged;
		    }

		    DrawScreen();
	    }
	    /// <summary>
	    /// Removes the handler added in OnAppearing; without this, each appear and disappear cycle
	    /// would stack another subscription and redraw the menu several times per opening.
	    /// </summary>
	    protected override void OnDisappearing()
	    {
		    base.OnDisappearing();

		    if (App.AppMasterDetail != null)
		    {
			    App.AppMasterDetail.IsPresentedChanged -= AppMasterDetail_IsPresentedChanged;
		    }
		}

	    #region Processes

		/// <summary>
		/// Each read returns a new Command. The parameter must be a Page subclass with a public
		/// parameterless constructor, otherwise Activator.CreateInstance or the cast throws when
		/// the command executes.
		/// </summary>
		protected Command<Type> NavigateToPageCommand
	    {
		    get
		    {
			    return new Command<Type>((pageType) =>
			    {
				    var page = (Page)Activator.CreateInstance(pageType);
				    NavigateToPage(page);
			    });
		    }
	    }
		/// <summary>
		/// Rebuilds the whole menu from current cached state. Cells are created first and added
		/// later in display order, so creating a cell does not by itself show it.
		/// </summary>
		protected void DrawScreen()
	    {
		    // A fresh section on each draw keeps rows from a previous draw from being duplicated.
		    settingsRows = new TableSection();

		    var myProfile = new ViewCell { StyleId = "disclosure" };
			myProfile.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12,0,0,0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_profile.png", HeightRequest=38,WidthRequest = 38},
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_MyProfile }
						}
			};
		    // The third analytics argument is the current page title wrapped in braces; a title of
		    // Home is sent as {Home}.
		    myProfile.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_MyProfile, "{"+App.GetCurrentNavigationPageTitle()+"}");
				NavigateToPage(new Page_Settings_Profile());
		    };

		    var myTravelItinerary = new ViewCell { StyleId = "disclosure" };
			myTravelItinerary.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_itinerary.png", HeightRequest=38, WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_MyItinerary }
						}
			};
		    // Async because the signed-out path awaits dialogs before deciding what to do.
		    myTravelItinerary.Tapped += async (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_MyItinerary, "{" + App.GetCurrentNavigationPageTitle() + "}");

			    // While a prompt is open, further taps still log analytics but otherwise do
			    // nothing.
			    if (!IsItineraryRunning)
				{
				    IsItineraryRunning = true;

					// Users who did not sign in with email get a register-or-login prompt instead
					// of the itinerary.
					if (!Service.LocalCache.UserLoggedInUsingEmail)
					{
						var message = Phrases.Phrase_RegisterToAccessFeature + "\n\n" + "(" + Phrases.Phrase_AccessingAppViaMembership + ")";
						// On Android the explanation is shown in a separate alert first, and
						// message is set to null so the action sheet that follows has no title; on
						// other platforms the message becomes the action sheet title.
						if (Device.RuntimePlatform == Device.Android)
						{
							await DisplayAlert(null, message, Phrases.Phrase_OK);
							message = null;
						}

						var answer = await DisplayActionSheet(message, Phrases.Phrase_Cancel, null, Phrases.Phrase_RegisterCreatePassword, Phrases.Phrase_LoginWithPassword);
						// Cancel or dismissing the sheet matches neither option, so nothing is
						// opened. Only the register path also hides the menu here.
						if (answer == Phrases.Phrase_LoginWithPassword)
						{
							App.ShowLoginPage();
						}
						else if (answer == Phrases.Phrase_RegisterCreatePassword)
						{
							App.ShowRegisterPage(RegistrationSource.TravelItinerary);
							App.ShouldShowAppMenu(false);
						}
					    // Reset before returning so a later tap can show the prompt again.
					    IsItineraryRunning = false;
					    return;
				    }

				    // Cleared before navigation so that returning to the menu allows another tap.
				    IsItineraryRunning = false;
				    NavigateToPage(new Page_TravelItinerary());
			    }
		    };

		    var pushSettings = new ViewCell { StyleId = "disclosure" };
			pushSettings.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_alerts.png", HeightRequest=38, WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_PushSettings }
						}
			};
		    pushSettings.Tapped += (sender, e) =>
		    {
			    // Only the analytics label has "&" replaced; a label such as "A & B" is sent as "A
			    // and B" while the row still shows the original text.
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_PushSettings.Replace("&","and"), "{" + App.GetCurrentNavigationPageTitle() + "}");
				// OpenPushSettings checks the membership flag again and does nothing if push
				// notifications are off.
				OpenPushSettings();
		    };

		    var appLanguage = new ViewCell { StyleId = "disclosure" };
			appLanguage.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_language.png", HeightRequest=38, WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_AppLanguage }
						}
			};
		    appLanguage.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_AppLanguage, "{" + App.GetCurrentNavigationPageTitle() + "}");
				NavigateToPage(new Page_Settings_Language());
		    };

			var technicalSupport = new ViewCell {StyleId = "disclosure" };
		    technicalSupport.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_support.png", HeightRequest=38,WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_TechnicalSupport }
						}
			};
		    technicalSupport.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_TechnicalSupport, "{" + App.GetCurrentNavigationPageTitle() + "}");
				NavigateToPage( new Page_TechnicalSupport());
		    };

		    var needTravelAssistance = new ViewCell { StyleId = "disclosure" };
		    needTravelAssistance.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_call.png", HeightRequest=38,WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_NeedTravelAssistance }
						}
			};
		    needTravelAssistance.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_NeedTravelAssistance, "{" + App.GetCurrentNavigationPageTitle() + "}");
				NavigateToPage(new Page_Settings_AssistanceCenters());
		    };

		    var myMemberBenefits = new ViewCell { StyleId = "disclosure" };
		    myMemberBenefits.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_benefits.png", HeightRequest=38, WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_MyMembershipBenefits }
						}
			};
		    myMemberBenefits.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_MyMembershipBenefits, "{" + App.GetCurrentNavigationPageTitle() + "}");
				NavigateToPage(new Page_Settings_MemberBenefits());
		    };

			var feedback = new ViewCell { StyleId = "disclosure" };
		    feedback.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_feedback.png", HeightRequest=38,WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_Feedback }
						}
			};
		    feedback.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_Feedback, "{" + App.GetCurrentNavigationPageTitle() + "}");
				NavigateToPage(new Page_Settings_Feedback());
		    };

		    var rateApp = new ViewCell { StyleId = "disclosure" };
		    rateApp.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_rate_app.png", HeightRequest=38,WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_RateAppStore }
						}
			};
		    rateApp.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_RateAppStore, "{" + App.GetCurrentNavigationPageTitle() + "}");
				// Does not navigate; the menu is hidden and a "RateAppOnStore" message is
				// broadcast through MessagingCenter for any subscriber to handle.
				App.ShouldShowAppMenu(false);
				MessagingCenter.Send(new GenericTaskMessage(), "RateAppOnStore");
		    };

		    // Footer cell: a thin framed divider above a 60-high row holding two underlined links,
		    // Terms on the left and Privacy on the right.
		    var legalLinksFooter = new ViewCell();
		    legalLinksFooter.View = new StackLayout
		    {
			    Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Palette._001,
			    Children =
			    {
				    new Frame
				    {
					    // A childless Frame with padding 1 draws only as a thin coloured strip,
					    // acting as the divider line.
					    Padding = 1,
					    Margin = 0d,
					    BackgroundColor = Palette._022,
					    BorderColor = Palette._022,
					    CornerRadius = 0f,
					    HasShadow = true
				    },
				    new StackLayout
				    {
					    Orientation = StackOrientation.Horizontal,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Palette._001,
						HeightRequest = 60,
					    Children =
					    {
						    new StackLayout
						    {
							    HorizontalOptions = LayoutOptions.Start,
							    VerticalOptions = LayoutOptions.Center,
								Padding = new Thickness(40,0,20,0),
								Children =
							    {
								    new Label
								    {
									    HorizontalOptions = LayoutOptions.Start,
										FontSize = 14,
										TextDecorations = TextDecorations.Underline,
									    Text = Phrases.Phrase_TermsAndConditions
								    },
							    },
							    GestureRecognizers =
							    {
								    new TapGestureRecognizer()
								    {
									    // Terms opens as a modal NavigationPage with its own close
									    // button, unlike the other rows, which push onto the
									    // current tab.
									    Command = new Command( async () =>
									    {
										    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_TermsAndConditions, "{" + App.GetCurrentNavigationPageTitle() + "}");
											var modalPage = new NavigationPage(new Page_Settings_Terms())
											{
												BarTextColor = Palette._001,
												BarBackgroundColor = Palette._004
											};
										    modalPage.ToolbarItems.Add(new ToolbarItem
										    {
											    Icon = AppImages.Icon_Close,
											    Command = new Command(() =>
											    {
												    // Closing hides the menu and pops the modal; the pop
												    // is started but not awaited.
												    App.ShouldShowAppMenu(false);
													Navigation.PopModalAsync();
											    })
										    });
										    await Navigation.PushModalAsync(modalPage);
									    }),
								    }
							    }
							},
						    new StackLayout
						    {
							    HorizontalOptions = LayoutOptions.End,
								VerticalOptions = LayoutOptions.Center,
								Padding = new Thickness(15,0,20,0),
								Children =
							    {
								    new Label
								    {
									    HorizontalOptions = LayoutOptions.End,
										FontSize = 14,
										TextDecorations = TextDecorations.Underline,
									    Text = Phrases.Phrase_PrivacyPolicy
								    }
							    },
								GestureRecognizers =
							    {
								    new TapGestureRecognizer()
								    {
									    // Privacy goes through NavigateToPage like an ordinary
									    // row, so it is pushed onto the current tab rather than
									    // shown modally.
									    Command = new Command(() =>
									    {
										    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_PrivacyPolicy, "{" + App.GetCurrentNavigationPageTitle() + "}");
											NavigateToPage(new Page_Settings_Privacy());
									    }),
								    }
							    },
						    }
					    }
				    }
			    }

		    };

		    // Unlike the other rows, logout has a fixed height of 40 and no "disclosure" StyleId.
		    var logout = new ViewCell { Height = 40};
		    logout.View = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(12, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
							new Image { Source = "ham_logout.png", HeightRequest=38, WidthRequest = 38 },
							new Label { VerticalTextAlignment = TextAlignment.Center, Text = Phrases.Phrase_LogoutHamburger }
						}
			};
		    logout.Tapped += (sender, e) =>
		    {
			    Service.AnalyticsService.TrackSendEvent(EventCategory.CATEGORY_GlobalHamburgerMenu, Phrases.Phrase_LogoutHamburger, "{" + App.GetCurrentNavigationPageTitle() + "}");
				// This handler only logs and shows the login page.
				LogManager.ShowDebug("SETTINGS_PAGE Logout - Forwarding to Login Page");
			    App.ShowLoginPage();
		    };

		    // Called before the standard rows are added, so the membership cell and the custom
		    // links appear at the top of the section.
		    DrawMembershipSection();
		    DrawCustomLinks();

			// Labels longer than 25 characters (23 for the assistance row) get a taller 50 cell so
			// that wrapped text fits; for example a 30-character label gets 50 and a 20-character
			// label gets -1, the Cell default that leaves sizing automatic.
			myProfile.Height = Phrases.Phrase_MyProfile.Length > 25 ? 50 : -1;
			myTravelItinerary.Height = Phrases.Phrase_MyItinerary.Length > 25 ? 50 : -1;
			needTravelAssistance.Height = Phrases.Phrase_NeedTravelAssistance.Length > 23? 50 : -1;
			appLanguage.Height = Phrases.Phrase_AppLanguage.Length > 25 ? 50 : -1;
			pushSettings.Height = Phrases.Phrase_PushSettings.Length > 25 ? 50 : -1;
			technicalSupport.Height = Phrases.Phrase_TechnicalSupport.Length > 25 ? 50 : -1;
			myMemberBenefits.Height = Phrases.Phrase_MyMembershipBenefits.Length > 25 ? 50 : -1;
			feedback.Height = Phrases.Phrase_Feedback.Length > 25 ? 50 : -1;
			rateApp.Height = Phrases.Phrase_RateAppStore.Length > 25 ? 50 : -1;

			// The order of the Add calls below is the display order; rows guarded by cached flags
			// are left out completely rather than disabled.
			if (Service.LocalCache.UserCanCreateProfile) settingsRows.Add(myProfile);
		    if (Service.LocalCache.UserHasTravelTacker) settingsRows.Add(myTravelItinerary);
			if (Service.LocalCache.CurrentUser.Membership.PushNotifications) settingsRows.Add(pushSettings);
			settingsRows.Add(appLanguage);
			
			if (Service.LocalCache.CurrentLocationAllowsCallingAssistanceCenter)
				settingsRows.Add(needTravelAssistance);

			settingsRows.Add(technicalSupport);
			settingsRows.Add(myMemberBenefits);
			settingsRows.Add(feedback);
			// Under the China restriction the rate row appears only on Android; otherwise it
			// appears on every platform.
			if (Service.LocalCache.Settings.IsChinaRestricted)
			{
				if (Device.RuntimePlatform == Device.Android)
				{
					settingsRows.Add(rateApp);
				}
			}
			else
			{
				settingsRows.Add(rateApp);
			}
			// Logout and the legal footer are always the last two rows.
			settingsRows.Add(logout);
			settingsRows.Add(legalLinksFooter);

		    Padding = new Thickness(0, 0, 0, 0);

		    // HasUnevenRows is what lets the per-cell Height values (50, 40 or -1) take effect
		    // instead of a uniform row height.
		    var menuTableView = new TableView
		    {
			    BackgroundColor = Palette._001,
				Intent = TableIntent.Menu,
			    HasUnevenRows = true,
				Margin = 0d,
			    Root = new TableRoot { settingsRows }
		    };


		    // Replacing Content each time discards the previous table and its cells.
		    Content = menuTableView;
		}

	    /// <summary>
	    /// Navigates to push settings only when the membership has push notifications enabled;
	    /// otherwise returns without hiding the menu.
	    /// </summary>
	    public void OpenPushSettings()
	    {
		    if (!Service.LocalCache.CurrentUser.Membership.PushNotifications)
		    {
			    return;
		    }
		    NavigateToPage(new Page_Settings_PushSettings(false));
	    }

	    /// <summary>
	    /// Adds one cell with the company logo and name when a logo is set, and the membership
	    /// number in every case, to the section that DrawScreen created.
	    /// </summary>
	    public void DrawMembershipSection()
		{
			var stackMembershipImageInfoContainer = new StackLayout {Padding = new Thickness(12,5, 5, 5) };

		    var companyLogo = Service.LocalCache.CurrentUser.Membership.CompanyLogo;
			// The company name is shown only together with a logo; with an empty logo only the
			// membership number appears.
			if (!string.IsNullOrEmpty(companyLogo))
			{
				var corporationLogoImage = new Image
				{
					Source = Service.LocalCache.CurrentUser.Membership.CompanyLogo,
					WidthRequest = 275,
					HeightRequest = 60,
					Aspect = Aspect.AspectFit,
					Margin = new Thickness(0, 2, 0, 2),
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};

				var corporationLabelName = new Label
				{
					Text = Service.LocalCache.CurrentUser.Membership.CompanyName,
					FontSize = 18,
					LineBreakMode = LineBreakMode.WordWrap,
					FontFamily = "Gotham-Book",
					HorizontalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
				};

				if (!string.IsNullOrEmpty(companyLogo))
				{
					stackMembershipImageInfoContainer.Children.Add(corporationLogoImage);
				}
				stackMembershipImageInfoContainer.Children.Add(corporationLabelName);
			}

			// The number is uppercased, so "ab12" shows as AB12. A null number gives null through
			// ?. and string.Format renders it as empty text, leaving just the phrase and the
			// colon.
			var corporationLabelMemberNumber = new Label()
			{
				Text = string.Format("{0}: {1}", Phrases.Phrase_MembershipNumber, Service.LocalCache.CurrentUser.MembershipNumber?.ToUpper()),
				FontSize = 18,
				LineBreakMode = LineBreakMode.WordWrap,
				FontFamily = "Gotham-Book",
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
			};

			var stackMembershipNumerInfoContainer = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(12, 5, 2, 5) }; 
			stackMembershipNumerInfoContainer.Children.Add(corporationLabelMemberNumber);

			stackMembershipImageInfoContainer.Children.Add(stackMembershipNumerInfoContainer);

			var corporationViewCell = new ViewCell();
			corporationViewCell.View = new StackLayout
		    {
				Children = { stackMembershipImageInfoContainer }
		    };
		    settingsRows.Add(corporationViewCell);
		}

		/// <summary>
		/// Adds a cell only when the membership has at least one company resource; a null or empty
		/// list adds nothing.
		/// </summary>
		public void DrawCustomLinks()
	    {
		    var resources = 
				Service.LocalCache.CurrentUser.Membership.CompanyResources;
		    if (resources != null && resources.Count > 0)
		    {
			    var companyResourceList = new ListView
				{ 
					RowHeight = 40,
					BackgroundColor = Palette._001,
				    SeparatorVisibility = SeparatorVisibility.Default,
				    VerticalOptions = LayoutOptions.FillAndExpand,
					ItemTemplate = new DataTemplate(typeof(CompanyResourceCell))
				};
			    companyResourceList.ItemTapped += (object sender, ItemTappedEventArgs e) =>
			    {
					// Items that are not CustomMenu are ignored.
					var selectedItem = e.Item as CustomMenu;
				    if (selectedItem == null)
				    {
					    return;
				    }
				    // Clearing the selection removes the highlight and lets the same item be
				    // tapped again.
				    companyResourceList.SelectedItem = null;

					// Spaces are removed from ModuleName before it is used as a URI. A null or
					// empty name gives an empty string; a name that is not an absolute URI is
					// ignored and nothing is opened.
					string moduleName ="";
					if (selectedItem.ModuleName != null) 
					{
						moduleName = selectedItem.ModuleName.Replace(" ", "");
					}
			        Uri moduleUri;
			        if (!Uri.TryCreate(moduleName, UriKind.Absolute, out moduleUri))
			        {
				        return;
			        }
			        // The URI is handed to the platform to open, outside the app's navigation
			        // stack.
			        Device.OpenUri(moduleUri);

				};

			    if (resources != null && resources.Count > 0)
			    {
					companyResourceList.ItemsSource = resources;
			    }

				// The whole resource list lives inside one ViewCell of the menu table.
				var viewCell = new ViewCell();
				viewCell.View = new StackLayout
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Padding = new Thickness(12, 0, 0, 0),
					Orientation = StackOrientation.Horizontal,
					Children = { companyResourceList }
				};
				settingsRows.Add(viewCell);
		    }

	    }
		/// <summary>
		/// Hides the menu first. If the current tab is not a NavigationPage, nothing is pushed and
		/// the page is dropped; the push is started but not awaited.
		/// </summary>
		protected void NavigateToPage(Page page)
		{
			App.ShouldShowAppMenu(false);

			var currentTabPage = App.CurrentTabPage() as NavigationPage;
			if(currentTabPage!=null)
				currentTabPage.PushAsync(page);
		}
		/// <summary>
		/// Redraws only when the menu opens, not when it closes, so each opening reflects the
		/// current cached user and settings.
		/// </summary>
		private void AppMasterDetail_IsPresentedChanged(object sender, EventArgs e)
		{
			var masterDetail = sender as MasterDetailPage;

			if (masterDetail == null)
				return;

			if (masterDetail.IsPresented)
			{
				DrawScreen();
			}
		}

		/// <summary>
		/// Builds a separator cell: a 1-high framed strip above a BoxView whose height is
		/// separatorHeight, 0 by default, so by default only the strip is visible.
		/// </summary>
		private ViewCell BlackViewCell(double separatorHeight = 0d)
		{
			return new ViewCell
			{
				StyleId = "none",
				View = new StackLayout
				{
					Spacing = 0,
					Padding = 0,
					Margin = 0,
					BackgroundColor = Palette._022,
					Children =
					{
						new Frame
						{
							HeightRequest = 1,
							Padding = 1,
							Margin = 0,
							BorderColor = Palette._022,
							BackgroundColor = Palette._022,
							CornerRadius = 0,
							HasShadow = true
						},
						new BoxView
						{
							HeightRequest = separatorHeight,
							CornerRadius = 0,
							Color = Palette._027,
							BackgroundColor = Palette._027
						}
					}
				}
			};
		}

	    #endregion
	}
}
