/*
 * A terms and conditions screen that shows the cached terms sections as HTML in a WebView. When
 * requested, it also shows a bottom bar with Reject and Accept buttons. The page is rebuilt every
 * time it appears, and a static IsRunning flag records whether it is on screen. Accept stores the
 * acceptance and its time, then goes to registration, goes home, or closes the page, depending on
 * the navigation value passed to the constructor. Reject clears the acceptance, logs out any
 * signed-in user and shows the login page.
 */
using System;
using Xamarin.Forms;
using static AssistanceApp.Service;
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Text.RegularExpressions;
using AssistanceApp.Enums;

namespace AssistanceApp
{
    public class Page_Settings_Terms : Page_Base
    {
        public ListView listItems { get; set; }
        List<SELLATIA.MobileSDK.Model.TermsAndConditions> listData;
        /// <summary>
        /// IsRunning is static, so all instances share it. OnAppearing sets it true; it is set
        /// false on disappearing or when either button is pressed.
        /// </summary>
        public static bool IsRunning;
        public bool ShowBottomBar { get; set; }
        Frame frBottomBar;
        RegistrationSource RegisterSource { get; set; }
        TCNavigationEnum NavigationEnum { get; set; }

        /// <summary>
        /// With the default arguments, the page has no bottom bar and closes itself on Accept.
        /// RegisterSource is used only when Accept leads to registration.
        /// </summary>
        public Page_Settings_Terms(bool showBottomBar = false, TCNavigationEnum tcEnum = TCNavigationEnum.NONE, RegistrationSource registrationSource = RegistrationSource.Login)
        {
            SubscribeToLanguageChange();
            ShowBottomBar = showBottomBar;
            NavigationEnum = tcEnum;
            RegisterSource = registrationSource;
        }

        /// <summary>
        /// This constructor leaves ShowBottomBar false, and the navigation and registration values
        /// at their type defaults.
        /// </summary>
        public Page_Settings_Terms()
        {
            SubscribeToLanguageChange();
        }


        protected override void OnAppearing()
        {
            // Content is rebuilt from the local cache on every appearance. IsRunning is set only
            // after drawing and the local-support check.
            DrawScreen();
            CheckForLocalSupported();
            IsRunning = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            IsRunning = false;
        }
        protected override void DrawScreen()
        {
            ShowNavBar(true);
            Title = Phrases.Phrase_TermsAndConditions;

            listData = Service.LocalCache.GetTermsAndConditions();

            WebView localWebView = new WebView();
            localWebView.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            localWebView.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            localWebView.Navigating += (sender, e) =>
            {
                onStartNavigating(sender, e);
            };
            localWebView.Navigated += (sender, e) =>
            {
                onFinishNavigating(sender, e);
            };

            var htmlSource = new HtmlWebViewSource();
            htmlSource.Html += "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>";
            //BINDING PageData
            int count = 0;
            foreach (SELLATIA.MobileSDK.Model.TermsAndConditions item in listData)
            {
                count++;
                if (!string.IsNullOrEmpty(item.Heading))
                {
                    htmlSource.Html = htmlSource.Html + "<p style='color:#444444;padding:0 10px;font-family: -apple-system, BlinkMacSystemFont, sans-serif;\n'>"+ item.Heading + "</p>";
                }
                if (!string.IsNullOrEmpty(item.Body))
                {
                    // As on the privacy page, every "rel=" becomes "href=", and the rewritten body
                    // is stored back on the cached item.
                    item.Body = System.Text.RegularExpressions.Regex.Replace(item.Body, "rel=", "href=");
                    htmlSource.Html = htmlSource.Html + "<div style='margin-top:-12px;word-wrap: break-word;color:#747474;padding:0 10px;font-size:14px;font-family: -apple-system, BlinkMacSystemFont, sans-serif;\n'>" + item.Body + "</div><BR>";
                }
                // A grey divider goes after every section except the last. With three sections,
                // count is 1 and then 2 while still below Count 3, so two dividers are added.
                if (count < listData.Count)
                {
                   htmlSource.Html = htmlSource.Html+ "<div style='margin:0 -8px;height:4px;background-color:#eeeeee;'></div><BR>";
                }
            }
            localWebView.Source = htmlSource;

            StackLayout stcWebViewLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Children = { localWebView }
            };

            StackLayout stcTCAcceptReject = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    TCRejectButton(), TCAcceptButton() 
                }
            };

            frBottomBar = new Frame()
            {
                OutlineColor = Palette._017,
                Content = stcTCAcceptReject,
                Padding = 2,
                HasShadow = true
            };
            StackLayout stcLayout = new StackLayout
            {
                Children = { stcWebViewLayout }
            };
            // The Accept/Reject frame is always built, but it is added to the page only when
            // ShowBottomBar is true.
            if (ShowBottomBar)
            {
                stcLayout.Children.Add(frBottomBar);
            }
            BackgroundColor = Palette._001;
            Content = stcLayout;
        }

        void onFinishNavigating(object s, WebNavigatedEventArgs e)
        {

        }

        void onStartNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("https://") || e.Url.Contains("http://") || e.Url.Contains("mailto"))
            {
                e.Cancel = true;
                UserDialogs.Instance.HideLoading();
                Device.OpenUri(new Uri(e.Url));
            }
        }

        CustomButton TCRejectButton()
        {
            var btnReject = new CustomButton { Text = Phrases.Phrase_Reject, HeightRequest = 36, BorderRadius = 18, BackgroundColor = Colors.ButtonDarkBackgroundColor, WidthRequest = 120, TextColor = Palette._001, FontFamily = "Gotham-Book", FontSize = 16, AutomationId = "btnTCReject" };
            btnReject.Clicked += async (object sender, EventArgs e) =>
            {
                // IsRunning is cleared immediately, before the awaited logout.
                IsRunning = false;
                Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_Background, "Shown Terms", "Rejected");
                // Rejection stores HasAcceptedTerms as false. A signed-in user is logged out
                // before the login page is shown.
                Service.LocalCache.Settings.HasAcceptedTerms = false;
                if (Service.LocalCache.UserLoggedIn)
                {
                    await Service.LocalCache.LogoutCurrentUser();
                }
                App.IsShowLogin = false;
                App.ShowLoginPage();

            };
            return btnReject;
        }
        CustomButton TCAcceptButton()
        {
            var btnAccept = new CustomButton { Text = Phrases.Phrase_Accept, HeightRequest = 36, BorderRadius = 18, BackgroundColor = Colors.ButtonDarkBackgroundColor, WidthRequest = 120, TextColor = Palette._001, FontFamily = "Gotham-Book", FontSize = 16, AutomationId = "btnTCAccept" };
            btnAccept.Clicked += async (object sender, EventArgs e) =>
            {
                IsRunning = false;
                Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_Background, "Shown Terms", "Accepted");
                // The acceptance is saved with the local time before any navigation happens.
                Service.LocalCache.Settings.HasAcceptedTerms = true;
                Service.LocalCache.Settings.AcceptedTermsDateTime = DateTime.Now;
                switch (NavigationEnum)
                {
                    case TCNavigationEnum.NavigateToRegister:
                        NavigateToPage(new Page_Register(RegisterSource));
                        // Count-2 is the entry just below the top of the navigation stack. If the
                        // Register page is on top, for example a stack of Login, Terms, Register
                        // with Count 3, then index 1 removes this terms page, so going back from
                        // registration skips it.
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count-2]);
                        break;
                    case TCNavigationEnum.NavigateToHomeAutoEnableCheckIn:
                        App.ShowHomePage();
                        break;
                    default:
                        // Any other navigation value, including NONE, closes the page through
                        // CloseIfModal.
                        await CloseIfModal(true);
                        break;
                }
            };
            return btnAccept;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the device back button never
            // leaves this page.
            return true;
        }
    }
    /// <summary>
    /// A WebView subclass that adds nothing. This file builds plain WebView instances, not
    /// LocalWebView.
    /// </summary>
    public class LocalWebView : WebView
    {
        public LocalWebView()
        {
        }
    }
}
