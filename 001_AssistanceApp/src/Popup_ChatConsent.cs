/*
 * Shows a popup asking the user to allow or deny chat consent. The choice goes to an optional
 * EventHandler: Allow and Deny send ConsentArgs with true or false, and the back button sends
 * CancelEventArgs instead. Tapping the background does nothing. Tapping the terms label hides the
 * popup and opens a terms page modally. When that page disappears, the same popup instance is
 * pushed back, so its callback still applies.
 */
using System;
using System.ComponentModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using SELLATIA.MobileSDK.Common;
using SELLATIA.MobileSDK.Chat;
using Rg.Plugins.Popup.Pages;
using AssistanceApp.Services;

namespace AssistanceApp
{
    public class Popup_ChatConsent : PopupPage
    {
        const string CLASS_ID_HEALTH_INFO = "HealthInfo";

        const string CLASS_ID_PERSONAL_INFO = "PersonalInfo";
        /// <summary>
        /// The callback is null when the parameterless constructor is used, which is why every
        /// invoke is guarded.
        /// </summary>
        EventHandler callback;

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps background taps from acting on the popup, so the user must
            // pick Allow or Deny.
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            if (callback != null)
            {
                // A CancelEventArgs lets the handler tell a back-out apart from a ConsentArgs
                // choice.
                callback.Invoke(this, new CancelEventArgs());
            }
            return false;
        }
        public Popup_ChatConsent()
        {
            DrawScreen();
        }
        public Popup_ChatConsent(EventHandler eventHandler)
        {
            callback = eventHandler;
            DrawScreen();
        }

        private void DrawScreen()
        {
            // Two page names are tracked per construction: this one now and "Pop_ChatConsent" at
            // the end.
            Service.AnalyticsService.Track_App_Page("Page_ChatConsent");     
            CustomButton btnYes = new CustomButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Text = Phrases.Phrase_Allow
            };
            btnYes.Clicked += (sender, e) =>
            {
                if (callback != null)
                {
                    // The callback runs before the popup is popped, so the handler sees the choice
                    // while the popup is still on the stack.
                    callback.Invoke(this, new ConsentArgs() { ConsentAllowed = true });
                }
                PopupNavigation.PopAsync(true);
            };
            CustomButton btnNo = new CustomButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Text = Phrases.Phrase_Deny
            };

            btnNo.Clicked += (sender, e) =>
            {
                if (callback != null)
                {
                    callback.Invoke(this, new ConsentArgs() { ConsentAllowed = false });
                }
                PopupNavigation.PopAsync(true);
            };

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,                
                Text = Phrases.Phrase_TermsInformedConsent,
                FontSize=12,
                TextColor=Palette._005,                                              
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes=FontAttributes.Bold

            };
            // The Disappearing handler is attached before anything is shown. Done pops the modal,
            // which raises Disappearing, which re-pushes this popup. The terms page is wrapped in
            // a NavigationPage so its Done toolbar item has a bar to show in.
            label.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    LogManager.ShowDebug("Open terms and Conditions");
                    var termsPage = new Page_Settings_Terms();
                    termsPage.Disappearing += async (sender, e) => 
                    {
                        await PopupNavigation.PushAsync(this);
                    };
                    termsPage.ToolbarItems.Add(new ToolbarItem
                    {
                        Text = Phrases.Phrase_Done,
                        Command = new Command(async () =>
                        {
                            await termsPage.Navigation.PopModalAsync();                           
                        })
                    });
                    // The popup is removed without animation and not awaited before the terms page
                    // is pushed.
                    PopupNavigation.PopAsync(false);
                    Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_Chat,"Terms of Consent Clicked");
                    Navigation.PushModalAsync(new NavigationPage(termsPage));
                })
            });
            ScrollView scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                   
                    Spacing=5,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Children = {                        
                        new Label {
                         Text=Phrases.Message_ConsentInfo,
                            HorizontalOptions=LayoutOptions.FillAndExpand,
                            FontFamily="Gotham-Book",
                            FontSize=14,
                        },
                        new BoxView() { HeightRequest = 15 },
                        label,
                        new BoxView() { HeightRequest = 10 },
                        new StackLayout {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,                            
                            Children = { btnNo, btnYes }
                        }
                    }
                }
            };

            Padding = Thicknesses.PopupPadding;                        

            // Centring the Frame inside a ContentView makes the scrollable content float in the
            // middle of the padded popup.
            Content = new ContentView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Content = new Frame
                {
                    Content = scrollView
                }
            };

            Service.AnalyticsService.Track_App_Page("Pop_ChatConsent");
        }

    }

    /// <summary>
    /// Carries the user's answer: ConsentAllowed is true from Allow and false from Deny.
    /// </summary>
    public class ConsentArgs : EventArgs
    {
        public bool ConsentAllowed { get; set; }
    }
}
