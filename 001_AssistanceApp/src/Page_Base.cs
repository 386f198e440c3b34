/*
 * Base class for the app's content pages. Each appearance records a page view, starts a timed sync
 * and runs a forced-upgrade check that is not awaited; the two pre-login pages skip the check.
 * Subclasses call SubscribeToLanguageChange to refresh cached country names and redraw through the
 * overridable DrawScreen, while a content-language change only raises NeedDataRefresh for the
 * subclass to act on. The remaining members are shared helpers for navigation, permission alerts,
 * separators, the floating call button, the call footer, PIN storage and a fallback error screen,
 * all reading shared state from Service.LocalCache and App statics.
 */
using SELLATIA.MobileSDK.Model;
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using XLabs.Ioc;
using SELLATIA.MobileSDK.Service;
using Acr.UserDialogs;
using SELLATIA.MobileSDK;
using AssistanceApp.Services.Analytics;
using System.ComponentModel;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Extensions;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;

namespace AssistanceApp
{
    public class Page_Base : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by CloseIfModal, after PopModalAsync has finished, so handlers run once the
        /// page is already off the modal stack; it is never raised for a non-modal page.
        /// </summary>
        public event EventHandler OnModalClosed;

        public Page_Base()
        {
            // The back-button title set on this page is the one shown on pages pushed after it, so
            // a single space hides this page's title next to the back arrow.
            NavigationPage.SetBackButtonTitle(this, " ");
            // Keeps iOS content clear of the status bar and notch area.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true);
        }

        /// <summary>
        /// A null or empty title leaves Title unchanged rather than clearing it.
        /// </summary>
        public Page_Base(string pageTitle) : this()
        {
            if(!string.IsNullOrEmpty(pageTitle))
            {
                Title = pageTitle;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics_TrackPageView();
            // Runs on every appearance, including when a page above this one is popped.
            App.RunTimedSync(false);
            // The upgrade check is handed to TaskErrorHandler rather than awaited, so the page
            // appears without waiting for it.
            TaskErrorHandler.FireAndForgetSafeAsync(CheckAppUpgrade());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// PageName is the runtime type name, so only those exact two classes skip the check; a
        /// subclass of either would still run it.
        /// </summary>
        async Task CheckAppUpgrade()
        {
            //Do not check on the pre-login welcome or e-mail login pages
            if (PageName == nameof(Page_PreLoginWelcome) || PageName == nameof(Page_LoginByEmail))
                return;
            
            await App.CheckForForceAppUpgrade();
        }

        /// <summary>
        /// Does nothing when the page is not modal, so it can be called from pages that are
        /// sometimes pushed and sometimes shown modally.
        /// </summary>
        protected async Task CloseIfModal(bool animated = true)
        {
            if (this.IsModal())
            {
                LogManager.ShowDebug("PAGE BASE CLOSE_IF_MODAL: Is Modal, Closing", false);
                await Navigation.PopModalAsync(animated);
                OnModalClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        public Type TopMostPageType
        {
            // Inside the property, this.TopMostPageType() binds to the extension method of the
            // same name, because a property cannot be invoked.
            get { return this.TopMostPageType(); }
        }

        /// <summary>
        /// Empty by default; it is called after an interface-language change, so a subclass that
        /// builds its UI in code overrides it to rebuild the text.
        /// </summary>
        protected virtual void DrawScreen()
        {              
        }

        /// <summary>
        /// Only set by the ContentLanguageChanged handler; nothing here clears it, so the subclass
        /// must read it and reset it after reloading data.
        /// </summary>
        public bool NeedDataRefresh { get; set; }
        public bool NeedUIRefresh { get; set; }

        /// <summary>
        /// Re-draws the screen if the interface language has been changed in settings
        /// </summary>
        protected void SubscribeToLanguageChange()
        {
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "InterfaceLanguageChanged", (s) =>
            {
                try
                {
                    //update the current user's locations country name using the new interface language
                    Country newCountry = Service.LocalCache.CurrentLocation.Country;
                    // The cache is queried by CountryID to get the name in the new language, and
                    // the name is written into the current location's country object. A null
                    // location or lookup result throws, and the catch below absorbs it.
                    newCountry.CountryName = Service.LocalCache.GetCountry(Service.LocalCache.CurrentLocation.Country.CountryID).CountryName;
                    Service.LocalCache.CurrentLocation.Country = newCountry;

                    //update the selected location's country name also? Be careful of nulls
                    if (Service.LocalCache.SelectedLocation != null && Service.LocalCache.SelectedLocation.Country != null)
                    {
                        // Uses the selected location's own country ID and keeps its own country
                        // object.
                        Country selectedCountry = Service.LocalCache.SelectedLocation.Country;
                        selectedCountry.CountryName = Service.LocalCache.GetCountry(selectedCountry.CountryID).CountryName;
                        Service.LocalCache.SelectedLocation.Country = selectedCountry;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged; DrawScreen below still runs, so the screen redraws
                    // even if the country names were not updated.
                    LogManager.LogException(ex, "Error in SubscribeToLanguageChange: ");
                }

                //now re-draw screen for non-cached data
                DrawScreen();
            });

            // Content data cannot be refreshed from cache, so this handler only flags the page and
            // does no redraw.
            MessagingCenter.Subscribe<GenericTaskMessage>(this, "ContentLanguageChanged", (s) =>
            {
                //Since the data is language-specific, would need to fetch new data
                NeedDataRefresh = true;
            });
        }

        protected async Task SyncAlerts()
        {
            // When offline it returns without syncing or telling the caller.
            if (Service.NetworkService.IsConnected())
            {
                await Service.LocalCache.SynchronizeCountryAlerts();
            }
        }

        protected User CurrentUser { get { return Service.LocalCache.CurrentUser; } }
        protected Location CurrentLocation { get { return Service.LocalCache.CurrentLocation; } }
        /// <summary>
        /// For example, a Page_LoginByEmail instance yields "Page_LoginByEmail"; this name feeds
        /// analytics and the upgrade-check exclusion.
        /// </summary>
        protected string PageName { get { return GetType().Name; } }

        protected Command<Type> NavigateToPageCommand
        {
            get
            {
                // Each read builds a new Command. The passed type must be a Page with a public
                // parameterless constructor; otherwise the throw happens inside the async lambda,
                // not at the binding site.
                return new Command<Type>(async (Type pageType) =>
                {
                    var page = (Page)Activator.CreateInstance(pageType);
                    await Navigation.PushAsync(page);
                });
            }
        }

        protected void PopToRoot()
        {
            // The pop is not awaited, so this returns before navigation completes.
            Navigation.PopToRootAsync();
        }

        protected void ShowNavBar(bool show)
        {
            NavigationPage.SetHasNavigationBar(this, show);
        }

        protected void NavigateToPage(ContentPage page)
        {
            // The push is not awaited; errors go to TaskErrorHandler instead of the caller.
            TaskErrorHandler.FireAndForgetSafeAsync(Navigation.PushAsync(page));
        }

        public async Task ShowPopupPage(PopupPage page)
        {
            await Navigation.PushPopupAsync(page);
        }

        protected async Task ShowAlert_NoNetwork()
        {
            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
        }

        protected async Task<bool> ShowAlert_NoLocationServices()
        {
            // True means the user chose Settings. The method returns false whichever button is
            // pressed.
            if (await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_LocationOff, Phrases.Phrase_Settings, Phrases.Phrase_Cancel))
            {
                CrossPermissions.Current.OpenAppSettings();
            }
            return false;
        }

        protected async Task ShowAlert_NoPhotosLibraryPermission()
        {
            // On platforms other than iOS nothing is shown.
            if (Device.RuntimePlatform != Device.iOS)
                return;

            if (await DisplayAlert(Phrases.Phrase_Alert, Phrases.Message_ErrorPhotoAccess, Phrases.Phrase_Settings, Phrases.Phrase_Cancel))
            {
                CrossPermissions.Current.OpenAppSettings();
            }
        }

        protected async Task ShowAlert_NoCameraPermission()
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;
            if (await DisplayAlert(Phrases.Phrase_Alert, Phrases.Message_ErrorCameraAccess, Phrases.Phrase_Settings, Phrases.Phrase_Cancel))
            {
                CrossPermissions.Current.OpenAppSettings();
            }
        }

        protected async Task ShowAlert_GeneralError()
        {
            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
        }

        protected void CheckForLocalSupported()
        {
            if (App.localeNotSupported)
            {
                // Shown on the application's main page rather than this page, and not awaited. The
                // flag is cleared straight after, so the alert appears once until App sets it
                // again.
                Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_LanguageNotSupported, Phrases.Phrase_OK).ConfigureAwait(true);
                App.localeNotSupported = false;
            }
        }

        protected void Analytics_TrackPageView(string pageTag)
        {
            Service.AnalyticsService.Track_App_Page(pageTag);
        }

        protected virtual void Analytics_TrackPageView()
        {
            Service.AnalyticsService.Track_App_Page(this.PageName);
        }

        protected virtual void Analytics_TrackPageView(string PageParameterName, string PageParameterValue)
        {
            Service.AnalyticsService.Track_App_Page(this.GetType().Name, PageParameterName, PageParameterValue);
        }

        /// <summary>
        /// The static overload forwards formatting args. A one-string call inside a subclass
        /// resolves to the instance overload below, which passes false instead.
        /// </summary>
        public static void ShowDebug(string debugString, params object[] args)
        {
        LogManager.ShowDebug(debugString, args);
        }

        protected void ShowDebug(string debugString)
        {
            LogManager.ShowDebug(debugString, false);
        }

        protected BoxView Separator(int height = 1)
        {
            // Line and background use the same palette colour, so the separator draws as one solid
            // line.
            return Separator(Palette._012, Palette._012, height);
        }

        protected BoxView Separator(Color color, Color bgColor, int height = 1)
        {
            BoxView separator = new BoxView();
            separator.HeightRequest = height;
            separator.Color = color;
            separator.BackgroundColor = bgColor;
            return separator;
        }

        protected BoxView VerticalSeparator(int width = 1, int margin = 0)
        {
            BoxView separator = new BoxView();
            separator.WidthRequest = width;
            separator.Color = Palette._012;
            separator.BackgroundColor = Palette._012;
            separator.Margin = new Thickness(margin);
            return separator;
        }

        /// <summary>
        /// Wraps the page content so a call button can float over it. The content fills the whole
        /// layout through proportional bounds (0,0,1,1), and the button is pinned bottom-right at
        /// proportional position (1,1) with automatic size.
        /// </summary>
        protected AbsoluteLayout SetFloatingButton(View pageContent, bool? isTabbedPage = false)
        {
            var container = new StackLayout
            {
                Children = { pageContent }
            };
            var parent = new AbsoluteLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Only an explicit true sets the background; null behaves like false.
            if (isTabbedPage == true)
                parent.BackgroundColor = Palette._027;

            var floatBtn = FloatingButton();

            AbsoluteLayout.SetLayoutFlags(container, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(container, new Rectangle(0, 0, 1, 1));
            parent.Children.Add(container);

            AbsoluteLayout.SetLayoutFlags(floatBtn, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(floatBtn, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Without chat enabled the result is just the wrapped content. Adding the button after
            // the container draws it on top. A null user or membership throws here.
            if(Service.LocalCache.CurrentUser.Membership.ChatEnable)
                parent.Children.Add(floatBtn);

            return parent;
        }
        protected FloatingActionButton FloatingButton()
        {
            FloatingActionButton btnFloating = new FloatingActionButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Image = (FileImageSource)AppImages.ICON_TAB_Menu_Float,
                Margin = new Thickness(0, 0, 5, 5)
            };
            // Only iOS gets a fixed 60x60 size; elsewhere the button takes its size from the
            // image.
            if (Device.RuntimePlatform == Device.iOS)
            {
                btnFloating.HeightRequest = 60;
                btnFloating.WidthRequest = 60;
            }
            // One tap sends two analytics events, this one and the one in btnFloating_Clicked,
            // then dials. The label wraps the event name in braces with underscores turned to
            // spaces, so a name "A_B" gives "{A B}".
            btnFloating.Clicked += (object sender, EventArgs e) => {
                Service.AnalyticsService.TrackSendEvent(
                    EventCategory.CATEGORY_MyLocation, 
                    EventNames.Click + "_" + EventNames.Call_Assistance_Center, "{" + EventNames.Call_Assistance_Center.Replace("_", " ") + "}");

                btnFloating_Clicked();
            };

            return btnFloating;
        }

        void btnFloating_Clicked()
        {
            Service.AnalyticsService.Track_App_Event(
                EventCategory.CATEGORY_UIAction, "Floating Call Button", PageName);
            Service.DialAssistanceCenter();
        }

        protected void StorePIN(string individualID, string pin)
        {
            // Nothing is stored when the saved list is null; SavedPIN is also left unchanged.
            var savedPINList = Service.LocalCache.Settings.LoginSavedPIN;

            if(savedPINList != null)
            {
                // The existing entry is matched by the IndividualID in settings, while a new entry
                // below is created with the individualID argument.
                var currentUserPIN = savedPINList.Find(x => x.IndividualID == Service.LocalCache.Settings.IndividualID);
                if (currentUserPIN != null)
                {
                    // Removing and re-adding the updated entry moves it to the end of the list.
                    savedPINList.Remove(currentUserPIN);

                    currentUserPIN.PIN = pin;
                    savedPINList.Add(currentUserPIN);
                    Service.LocalCache.Settings.SavedPIN = currentUserPIN.PIN;
                }
                else
                {
                    savedPINList.Add(new LoggedSavedPIN { IndividualID = individualID, PIN = pin });
                    Service.LocalCache.Settings.SavedPIN = pin;
                }
                // The list is assigned back to the settings property even though it was changed in
                // place.
                Service.LocalCache.Settings.LoginSavedPIN = savedPINList;
            }
        }

        protected StackLayout PageFooter(bool isWhiteTextColor = false)
        {
            var parent = new StackLayout
            {
                Padding = new Thickness(0,35,0,0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 2
            };

            // Text colour switches between two palette entries for light or dark backgrounds; font
            // size is 14 on every platform.
            parent.Children.Add(new Label
            {
                Text = Phrases.Phrase_NeedMedicalSecurityAssistance,
                TextColor = isWhiteTextColor ? Palette._001 : Palette._009,
                FontSize = Device.RuntimePlatform == Device.iOS ? 14 : 14,
                FontFamily = "Gotham-Book",
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5,5,5,5)
            });

            parent.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0,0,0,0),
                Margin = new Thickness(0,0,0,0),
                Children = {
                    new Image
                    {
                        Source = (ImageSource) AppImages.LOGIN_ICON_CALL,
                        WidthRequest = 18,
                        HeightRequest = 22
                    },
                    new Label
                    {
                        Text = Phrases.Phrase_TaptoCallus,
                        HeightRequest = 22,
                        TextColor = isWhiteTextColor ? Palette._001 : Palette._009,
                        FontSize = Device.RuntimePlatform == Device.iOS ? 14 : 14,
                        FontFamily = "Gotham-Book",                        
                    }
                }
            });

            // The whole footer is tappable. The loading dialog shown here is hidden again at the
            // start of CallAssistanceCenter, before dialing.
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    UserDialogs.Instance.ShowLoading();
                    CallAssistanceCenter();
                })
            };

            parent.GestureRecognizers.Add(tapGestureRecognizer);
            return parent;
        }

        protected void CallAssistanceCenter()
        {
            // Hides the loading dialog the footer tap opened; this must come before dialing, which
            // may move the app to the phone dialer.
            UserDialogs.Instance.HideLoading();
            Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, PageName + " Call Button", "DialNumber");
            Service.DialAssistanceCenter();
        }

        /// <summary>
        /// The exception and detailedErrorMessage only go to the log; optionsDetailMessage is what
        /// the error page receives.
        /// </summary>
        protected void DefaultErrorHandle(Exception ex, string detailedErrorMessage = "", string optionsDetailMessage = "")
        {
            LogManager.LogException(ex, detailedErrorMessage);
            var errorNav = new NavigationPage(new Page_DefaultError(optionsDetailMessage))
            {
                BarTextColor = Palette._001,
                BarBackgroundColor = Palette._004
            };
            // Replacing MainPage drops the whole current navigation stack, so the user cannot
            // navigate back from the error page to where the failure happened.
            Application.Current.MainPage = errorNav;
        }
    }
}
