/*
 * Builds a login screen where the user enters a membership number, can choose to have it
 * remembered, and signs in through the SELLATIA mobile client. Each time the page appears,
 * DrawScreen rebuilds the controls: an entry, a remember switch, a help link and a submit button
 * stacked above a footer. The submit handler checks the input and the network, saves the remember
 * choice, logs in, attaches a profile when an individual ID is known, stores the user and applies
 * notification settings. It then either enters the app or offers help, depending on whether the
 * local cache reports a logged-in user. The settings in Service.LocalCache are shared state, read
 * and written by both the switch and the login flow.
 */
using System;
using AssistanceApp.Services.Analytics;
using SELLATIA.MobileSDK;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace AssistanceApp
{
    public class Page_LoginByMembership : Page_Base
    {
        /// <summary>
        /// These controls are held in fields because the submit handler reads the entry text and
        /// switch state after DrawScreen has returned.
        /// </summary>
        private Entry entryMembershipID;
        private Switch switRememberMember;
        private ExtendedLabel lblTroubleLoggingLink;

        public Page_LoginByMembership()
        {
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Hides the soft keyboard that the focused entry may have opened, so it is not left
            // open when the page goes away.
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
        }

        protected override void OnAppearing()
        {
            // DrawScreen runs before base.OnAppearing, so every appearance replaces Content with
            // newly built controls; CheckForLocalSupported runs last.
            DrawScreen();
            base.OnAppearing();
            CheckForLocalSupported();
        }

        protected override void DrawScreen()
        {
            ShowNavBar(true);
            Title = Phrases.PAGE_TITLE_Login_MemberId;


            entryMembershipID = new Entry
            {
                IsPassword = false,
                Placeholder = Phrases.Phrase_MembershipNumber,
                FontFamily = "Gotham-Book",
                FontSize = 15d,
                TextColor = Palette._020,
                PlaceholderColor = Palette._020,
                AutomationId = "txtLoginMembershipNumber"
            };
            // The entry is prefilled only when the remember setting is on; otherwise it starts
            // empty.
            if (Service.LocalCache.Settings.SaveMembershipNumber)
            {
                entryMembershipID.Text = Service.LocalCache.Settings.SavedMembershipNumber;
            }

            //************* REMEMBER MEMBERSHIP NUMBER HERE  ********************
            ExtendedLabel lblRememberInformation = new ExtendedLabel()
            {
                Text = Phrases.Phrase_RememberId,
                FontFamily = "Gotham-Book",
                FontSize = 13d,
                TextColor = Palette._005,
                VerticalOptions = LayoutOptions.Center
            };

            // The switch starts from the stored setting, so its state matches whether a number was
            // prefilled.
            switRememberMember = new Switch
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsToggled = Service.LocalCache.Settings.SaveMembershipNumber,
                AutomationId = "switRememberMember"
            };

            // Toggling writes the setting at once. Turning it off also clears any stored number
            // immediately, without waiting for submit. Turning it on stores nothing; the number is
            // saved only on submit.
            switRememberMember.Toggled += (sender, e) =>
            {
                Service.LocalCache.Settings.SaveMembershipNumber = e.Value;
                if (!e.Value)
                {
                    Service.LocalCache.Settings.SavedMembershipNumber = string.Empty;
                }
            };

            //************* TROUBLE LOGGING HERE  ********************
            lblTroubleLoggingLink = new ExtendedLabel()
            {
                Text = Phrases.Phrase_LinkHelpTroubleLog,
                FontFamily = "Gotham-Book",
                FontSize = 13d,
                IsUnderline = false,
                TextColor = Palette._005,
                FontAttributes = FontAttributes.Bold
            };
            // A tap records an analytics event before navigating, so the event is logged even if
            // navigation is slow.
            lblTroubleLoggingLink.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Trouble Link");
                    NavigateToPage(new Page_Help());
                })
            });


            //************* MAIN LAYOUT =========================
            StackLayout layMain = new StackLayout()
            {
                Padding = new Thickness(20, 40, 20, 20),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    entryMembershipID,
                    Separator(1),
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            switRememberMember,
                            lblRememberInformation
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0, 15, 0, 0),
                        Children =
                        {
                            lblTroubleLoggingLink
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0, 30, 0, 0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            SubmitButton(101)
                        }
                    }
                }
            };

            // The outer stack puts the main form above a footer stack aligned to the end on a
            // different background.
            var layout = new StackLayout
            {
                BackgroundColor = Palette._001,
                Children =
                {
                    layMain,
                    new StackLayout
                    {
                        BackgroundColor = Palette._003,
                        VerticalOptions = LayoutOptions.End,
                        Children =
                            {
                                new Page_Footer()
                            }
                    }
                }
            };

            Content = layout;

            // Focus is requested only after Content is assigned, once the entry belongs to the
            // page.
            entryMembershipID.Focus();
        }

        /// <summary>
        /// Creates the styled login button and wires the whole login flow to its Clicked event.
        /// </summary>
        CustomButton SubmitButton(int screenTag)
        {
            CustomButton btnSubmit = new CustomButton
            {
                HeightRequest = 42d,
                BorderRadius = 22,
                BackgroundColor = Palette._004,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16d,
                WidthRequest = 120d,
                AutomationId = "btnLogin",
                Text = Phrases.Phrase_Login
            };

            btnSubmit.Clicked += async (sender, e) =>
            {
                var errorMsg = "";

                // Null or empty text stops here, before the network check and the loading
                // indicator. Whitespace-only text passes this check.
                if (string.IsNullOrEmpty(entryMembershipID.Text))
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_LoginEnterValidMembershipNumber, Phrases.Phrase_OK);
                    return;
                }

                // An offline device is reported with its own analytics event and alert, and no
                // login call is made.
                if (!Service.NetworkService.IsConnected())
                {
                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Membership Login Failed No Network");
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                Acr.UserDialogs.UserDialogs.Instance.ShowLoading(Phrases.Phrase_LoggingIn);

                // The remember choice and number are saved before the login call, so they persist
                // even if login then fails. For example, switch on with "123" stores "123"; switch
                // off stores an empty string.
                Service.LocalCache.Settings.SaveMembershipNumber = switRememberMember.IsToggled;
                if (switRememberMember.IsToggled)
                {
                    Service.LocalCache.Settings.SavedMembershipNumber = entryMembershipID.Text;
                }
                else
                {
                    Service.LocalCache.Settings.SavedMembershipNumber = string.Empty;
                }

                try
                {
                    await App.CheckAndSetDeviceId(false);

                    // Any individual ID cached for this membership number is looked up and passed
                    // as the last argument to LoginUser.
                    var individualIdCached = Service.LocalCache.Settings.GetIndividualIdCachedForMembershipId(entryMembershipID.Text);

                    // The timer starts just before LoginUser. The timed event is sent only if
                    // LoginUser returns. StopTimer in finally runs on every path.
                    Service.AnalyticsService.StartTimer();
                    var user = await Service.SELLATIAMobileClient.Session.LoginUser(
                        entryMembershipID.Text,
                        Service.LocalCache.Settings.CurrentInterfaceLanguage,
                        Service.LocalCache.CurrentAppVersion,
                        individualIdCached);
                    Service.AnalyticsService.Track_AppTimed_Event(EventCategory.CATEGORY_Background, "Login", "By Membership");

                    // After a successful membership login, the saved login email is cleared.
                    Service.LocalCache.Settings.SavedLoginEmail = string.Empty;


                    // Ensures we get the USER Name even if not returned at login time.
                    LogManager.ShowDebug("LOGIN-MEMBERSHIP: Individual ID {0}", Service.LocalCache.Settings.IndividualID);
                    // The profile is fetched only when settings hold an individual ID. A failure
                    // is logged and swallowed, so login continues with whatever profile LoginUser
                    // returned.
                    if (!string.IsNullOrEmpty(Service.LocalCache.Settings.IndividualID))
                    {
                        LogManager.ShowDebug("LOGIN-MEMBERSHIP: Get User Profile for: {0}", Service.LocalCache.Settings.IndividualID);
                        try
                        {
                            user.Profile = await Service.LocalCache.GetUserProfile();
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogException(ex, string.Format("LOGIN-MEMBERSHIP: Profile not found for {0}", Service.LocalCache.Settings.IndividualID));
                        }
                    }
                    // The user is stored only after the profile step, so the cached user includes
                    // a fetched profile when one was found.
                    await Service.LocalCache.SetCurrentUser(user);

                    LogManager.ShowDebug("Page_LoginByMembership - Logged In User", false);

                    LogManager.ShowDebug("Page_LoginByMembership - Getting Notification Settings", false);
                    // A null result skips the location alert and push token updates. Login still
                    // counts as complete.
                    var notifSettings = await Service.SELLATIAMobileClient.Session.GetNotificationSettings();
                    if (notifSettings != null)
                    {
                        Service.LocalCache.Settings.LocationBasedAlerts = notifSettings.PushNotificationsOptIn;
                        await Service.LocationService.SetLBAEnabledAsync(notifSettings.PushNotificationsOptIn);

                        // A push token is registered only when one is stored. Registration happens
                        // after the location alerts flag is applied.
                        if (!string.IsNullOrEmpty(Service.Settings.PushToken))
                        {
                            await Service.LocationService.SetPushTokenAsync(Service.Settings.PushToken);
                        }
                    }
                }
                catch (SELLATIAMobileException ex)
                {
                    // The indicator is hidden before any alert appears. The finally block hides it
                    // again.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    LogManager.LogException(ex, "LOGIN-MEMBERSHIP SELLATIA Exception");
                    // Only these two error codes map to a message. Any other code leaves errorMsg
                    // empty, so no alert is shown here, and the flow falls through to the check
                    // below.
                    switch (ex.ErrorCode)
                    {
                        case "E0000256":
                            errorMsg = Phrases.Phrase_MembershipTypeBlank;
                            break;
                        case "E0000257":
                            errorMsg = Phrases.Phrase_MobileLoginDisabled;
                            break;
                    }

                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        await DisplayAlert(Phrases.Phrase_AlertBoxHeader, errorMsg, Phrases.Phrase_OK);
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception shows a generic help alert and returns. The finally
                    // block still stops the timer before the handler exits.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    LogManager.LogException(ex, "LOGIN-MEMBERSHIP Exception");
                    await DisplayAlert(Phrases.Phrase_AlertBoxHeader, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                    return;
                }
                finally
                {
                    Service.AnalyticsService.StopTimer();
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }

                // Reached after success or an SELLATIAMobileException, but not after any other
                // exception. When LoginUser throws, UserLoggedIn is normally false, so a mapped
                // error alert can be followed by the invalid-number prompt.
                if (Service.LocalCache.UserLoggedIn)
                {
                    EnterApplication();
                }
                else
                {
                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "LoginFailed", "Membership Number");
                    await ShowInvalidMembershipIdMessage();
                }
            };
            return btnSubmit;
        }

        /// <summary>
        /// With DisplayAlert's accept and cancel buttons, OK returns true and Help returns false,
        /// so only Help opens the help page.
        /// </summary>
        async System.Threading.Tasks.Task ShowInvalidMembershipIdMessage()
        {
            var result = await DisplayAlert(Phrases.Phrase_Confirm, Phrases.Phrase_LoginMembershipNumberNotValid, Phrases.Phrase_OK, Phrases.Phrase_Help);
            if (!result)
            {
                NavigateToPage(new Page_Help());
            }
        }

        /// <summary>
        /// Leaves the login flow by asking the App to show the home page.
        /// </summary>
        void EnterApplication()
        {
            App.ShowHomePage();
        }
    }
}
