/*
 * Presents the email and password sign-in screen, with links to password recovery and account
 * registration. Every appearance rebuilds the whole layout through DrawScreen, which prefills the
 * email from saved settings. Pressing the login button or completing the password entry runs
 * SubmitLogin. It validates the fields, stores the credentials, checks connectivity and signs in
 * through the mobile client. It then either restores a saved PIN and hands off to the profile
 * flow, or shows a failure alert. The registration button goes through the terms page first when
 * the terms are unaccepted or updated.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using Acr.UserDialogs;
using XLabs.Forms.Controls;
using XFShapeView;
using FFImageLoading.Forms;

namespace AssistanceApp
{
    public class Page_LoginByEmail : Page_Base
    {
        /// <summary>
        /// DrawScreen reassigns these fields each time it runs, so SubmitLogin reads whichever
        /// controls the most recent draw created.
        /// </summary>
        private Entry entryLoginEmail, entryLoginPassword;
        private Label lblLoginEmailMsg, lblLoginPasswordMsg;
        private CustomButton btnNewUserAccount;

        public Page_LoginByEmail() : base()
        {
            this.SubscribeToLanguageChange();
            this.BackgroundColor = Palette._004;
        }

        protected override void OnAppearing()
        {
            Service.LocalCache.SetAssistanceCenter();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();
            // DrawScreen runs on every appearance, so text typed earlier is replaced by the saved
            // email and an empty password.
            DrawScreen();

            // This acts on the button that DrawScreen just created. The register handler disables
            // its button before navigating away.
            this.btnNewUserAccount.IsEnabled = true;
            this.CheckForLocalSupported();
        }


        protected override void DrawScreen()
        {
            this.ShowNavBar(false);

            StackLayout slCT1_Logo = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(20, 15, 20, 20),
                Children = { new Image { Source = AppImages.LOGIN_LOGO } }
            };

            this.entryLoginEmail = new Entry()
            {
                Text = Service.LocalCache.Settings.SavedLoginEmail,
                Placeholder = Phrases.Phrase_EmailAddress,
                FontFamily = "Gotham-Book",
                FontSize = 15,
                Keyboard = Keyboard.Email,
                TextColor = Palette._001,
                PlaceholderColor = Palette._001
            };
            this.lblLoginEmailMsg = new Label
            {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",
                FontSize = 10,
                AutomationId = "lblLoginEmailMsg"
            };

            this.entryLoginPassword = new Entry
            {
                TextColor = Palette._001,
                Placeholder = Phrases.Phrase_Password,
                FontFamily = "Gotham-Book",
                FontSize = 15,
                PlaceholderColor = Palette._001,
                IsPassword = true
            };
            this.lblLoginPasswordMsg = new Label
            {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",
                FontSize = 10,
                AutomationId = "lblLoginPasswordMsg"
            };

            var lblForgotPwdLink = new Label
            {
                Text = Phrases.Phrase_ForgotPassword + (Service.LocalCache.Settings.CurrentInterfaceLanguage != Constants.LOCALE_KOREA ? "?" : ""),
                FontSize = 12,
                TextColor = Palette._007,
                FontFamily = "Gotham-Book",
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            // A tap records an analytics event first, then pushes the forgot-password page.
            lblForgotPwdLink.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Forgot Password Link");
                    NavigateToPage(new Page_ForgotPassword());
                })
            });

            //create a new user account button
            btnNewUserAccount = new CustomButton
            {
                Text = Phrases.Phrase_NewUserCreateAcc,
                CornerRadius = 18,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 14,
                HeightRequest = 42,
                Margin = new Thickness(20, 20, 20, 0)
            };
            btnNewUserAccount.Clicked += async (sender, e) =>
            {
                // The connectivity check runs before the loading dialog appears. When offline,
                // only the alert shows and the button stays enabled.
                if (!Service.NetworkService.IsConnected())
                {
                    await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                // Disposing the loading handle at the end of this block dismisses the dialog after
                // the navigation call.
                using (UserDialogs.Instance.Loading())
                {
                    // The button is disabled before the await below, so a second tap cannot start
                    // another navigation while the terms check is pending.
                    this.btnNewUserAccount.IsEnabled = false;
                    Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Register Link");

                    // Because of short-circuiting, the server terms check is awaited only when the
                    // terms page is not already running and the terms were accepted. If the terms
                    // page is already running, registration opens directly. Both routes pass Login
                    // as the registration source.
                    if (!Page_Settings_Terms.IsRunning && (!Service.Settings.HasAcceptedTerms || await Service.IsTermsAndConditionsUpdated()))
                        this.NavigateToPage(new Page_Settings_Terms(showBottomBar: true, tcEnum: Enums.TCNavigationEnum.NavigateToRegister, registrationSource: Enums.RegistrationSource.Login));
                    else
                        this.NavigateToPage(new Page_Register(isCalledFrom: Enums.RegistrationSource.Login));
                }
            };

            //placing email address and obfuscate password entry boxes
            Grid gridEntryFields = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition{ Height = GridLength.Auto },
                },
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = new GridLength(0.6, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(0.4, GridUnitType.Star) }
                },
                Children = { { lblForgotPwdLink, 0, 0 } }
            };

            // login button
            CustomButton btnSubmit_Login = new CustomButton
            {
                Text = Phrases.Phrase_Login,
                WidthRequest = 100,
                HeightRequest = 30,
                CornerRadius = 18,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 12,
                AutomationId = "btnEmailLoginSubmit"
            };
            // Both triggers start SubmitLogin without awaiting it. TaskErrorHandler receives the
            // task, so exceptions do not surface on the event handler.
            entryLoginPassword.Completed += (s, e) => TaskErrorHandler.FireAndForgetSafeAsync(SubmitLogin());
            btnSubmit_Login.Clicked += (sender, e) => TaskErrorHandler.FireAndForgetSafeAsync(SubmitLogin());

            // This puts the login button in the 40% right column, on the same row as the
            // forgot-password link in the left column.
            gridEntryFields.Children.Add(btnSubmit_Login, 1, 0);

            //top layout for email address and obfuscated password
            StackLayout slCT2_Login = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 0, 20, 0),
                Children = {
                    new StackLayout() {
                        Children = {
                            this.entryLoginEmail,
                            Separator(),
                            this.lblLoginEmailMsg,
                            this.entryLoginPassword,
                            Separator(),
                            this.lblLoginPasswordMsg,
                            gridEntryFields
                        }
                    }
                }
            };

            StackLayout slCT3_Version = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    new Label {
                        Text = Phrases.Phrase_Version,
                        FontFamily = "Gotham-Book",
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Palette._001
                    },
                    new Label {
                        Text = Service.LocalCache.CurrentAppVersion,
                        FontFamily = "Gotham-Book",
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Palette._001
                    }
                }
            };

            StackLayout slCT4_PageFooter = new StackLayout()     // login / footer
            {
                VerticalOptions = LayoutOptions.End,
                Children = {
                    PageFooter(true),
                    new Label
                    {
                        Text = Phrases.Phrase_AppLoginDisplayText,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TextColor = Palette._001,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                        FontFamily = "Gotham-Book",
                        Margin = new Thickness(10,10,10,10),
                    }
                }
            };

            StackLayout slCT5_BtmFooter = new StackLayout
            {
                BackgroundColor = Palette._003,
                VerticalOptions = LayoutOptions.End,
                Children = { new Page_Footer() }
            };

            // The rows split the available height in the ratio 5:1:4. For example, 1000 units
            // gives 500 for the logo and login fields, 100 for the create-account button and 400
            // for the footers.
            Grid gridCT = new Grid
            {
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star)}
                }
            };

            StackLayout slCent1_Top = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { slCT1_Logo, slCT2_Login }
            };

            StackLayout slCent2_CreateAcc = new StackLayout()
            {
                Padding = new Thickness(20,0,20,0),
                Children = { btnNewUserAccount }
            };

            StackLayout slCent3_Bottom = new StackLayout()
            {
                VerticalOptions = LayoutOptions.End,
                Children = { slCT4_PageFooter, slCT5_BtmFooter }
            };

            gridCT.Children.Add(slCent1_Top, 0, 0);
            gridCT.Children.Add(slCent2_CreateAcc, 0, 1);
            gridCT.Children.Add(slCent3_Bottom, 0, 2);

            var scrollMaster = new ScrollView
            {
                Content = gridCT,
                Orientation = ScrollOrientation.Vertical
            };

            this.Content = scrollMaster;
        }

        /// <summary>
        /// Validation stops at the first blocking problem and writes messages into the two labels
        /// under the fields. Only when both fields are valid does it save the credentials, check
        /// the network and call the client.
        /// </summary>
        private async System.Threading.Tasks.Task SubmitLogin()
        {
            // When both fields are empty, both required messages appear at once and nothing else
            // runs.
            if (string.IsNullOrEmpty(this.entryLoginEmail.Text) && string.IsNullOrEmpty(this.entryLoginPassword.Text))
            {
                lblLoginEmailMsg.Text = Phrases.Phrase_RequiredEmail;
                lblLoginPasswordMsg.Text = Phrases.Phrase_RequiredPassword;
                return;
            }

            // The password message is set before the email checks so it can appear together with
            // an email error. For example, an invalid email with an empty password shows both
            // messages, then returns.
            lblLoginPasswordMsg.Text = (!string.IsNullOrEmpty(this.entryLoginPassword.Text)) ? string.Empty : Phrases.Phrase_RequiredPassword;

            if (!string.IsNullOrEmpty(this.entryLoginEmail.Text))
            {
                if (!Helpers.Validation.IsEmailAddress(this.entryLoginEmail.Text))
                {
                    lblLoginEmailMsg.Text = Phrases.Phrase_RegisterInvalidEmail;
                    return;
                }
                lblLoginEmailMsg.Text = string.Empty;
            }
            else
            {
                lblLoginEmailMsg.Text = Phrases.Phrase_RequiredEmail;
                return;
            }

            // This point is reached only with a well-formed email. The password message was
            // already set above, so this check just stops the submission.
            if (string.IsNullOrEmpty(this.entryLoginPassword.Text))
            {
                lblLoginPasswordMsg.Text = Phrases.Phrase_RequiredPassword;
                return;
            }

            this.lblLoginEmailMsg.Text = this.lblLoginPasswordMsg.Text = string.Empty;    // no validation errors
            // The credentials are written to settings before the connectivity check, so they
            // persist even when the device is offline or the login later fails.
            Service.LocalCache.Settings.SavedLoginEmail = this.entryLoginEmail.Text;
            Service.LocalCache.Settings.SavedLoginPassword = this.entryLoginPassword.Text;

            // When offline, the failure is recorded in analytics and an alert is shown. The method
            // returns without contacting the client.
            if (!Service.NetworkService.IsConnected())
            {
                Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Password Fail No Network");
                await this.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                return;
            }

            // The flag is cleared only when a recognised error code has already shown its own
            // alert, so the generic invalid-login alert is not stacked on top of it.
            bool shouldShowLoginFail = true;
            using (UserDialogs.Instance.Loading(Phrases.Phrase_LoggingIn))
            {
                try
                {
                    await App.CheckAndSetDeviceId(false);
                    // login the user
                    SELLATIA.MobileSDK.Model.User user = await Service.SELLATIAMobileClient.Session.LoginUser(
                        this.entryLoginEmail.Text, this.entryLoginPassword.Text,
                        Service.Language.GetCurrentCulture().TwoLetterISOLanguageName,
                        Service.LocalCache.PhoneModel, App.XDevice.FirmwareVersion, Service.LocalCache.CurrentAppVersion);

                    Service.LocalCache.Settings.SavedLoginEmail = this.entryLoginEmail.Text;

                    // Success is decided after the loading block by
                    // Service.LocalCache.UserLoggedIn, not by reaching this line.
                    await Service.LocalCache.SetCurrentUser(user);
                    LogManager.ShowDebug("Page_LoginByEmail - Logged In User {0}", this.entryLoginEmail.Text);

                    // get the notification setting
                    LogManager.ShowDebug("Page_LoginByEmail - Getting Notification Settings", false);
                    SELLATIA.MobileSDK.Model.NotificationSettings notifySet = await Service.SELLATIAMobileClient.Session.GetNotificationSettings();
                    // When no settings come back, the location-alert and push-token updates are
                    // skipped. The login itself still counts as successful.
                    if (notifySet != null)
                    {
                        // The opt-in value is copied both to local settings and to the location
                        // service, so the two stay consistent.
                        Service.LocalCache.Settings.LocationBasedAlerts = notifySet.PushNotificationsOptIn;
                        await Service.LocationService.SetLBAEnabledAsync(notifySet.PushNotificationsOptIn);

                        // The push token is sent only when one is already stored.
                        if (!string.IsNullOrEmpty(Service.Settings.PushToken))
                            await Service.LocationService.SetPushTokenAsync(Service.Settings.PushToken);
                    }
                }
                catch (SELLATIA.MobileSDK.SELLATIAMobileException sellatiaMeEx)
                {
                    LogManager.LogException(sellatiaMeEx, "Page_LoginByEmail SELLATIA Exception");
                    string alertMessage = "";
                    // Only these two error codes have dedicated messages. Any other code leaves
                    // alertMessage empty, so the generic failure alert shows later if no user is
                    // logged in.
                    switch (sellatiaMeEx.ErrorCode)
                    {
                        case "E0000256":
                            alertMessage = Phrases.Phrase_MembershipTypeBlank;
                            break;
                        case "E0000257":
                            alertMessage = Phrases.Phrase_MobileLoginDisabled;
                            break;
                    }

                    if (!string.IsNullOrEmpty(alertMessage))
                    {
                        shouldShowLoginFail = false;
                        await this.DisplayAlert(Phrases.Phrase_AlertBoxHeader, alertMessage, Phrases.Phrase_OK);
                    }
                }
                catch (InvalidOperationException iEx)
                {
                    // This catch hides the loading dialog and returns early. That skips both the
                    // logged-in branch and the generic failure alert, so the user sees only the
                    // help message.
                    UserDialogs.Instance.HideLoading();
                    LogManager.LogException(iEx, "Error on Login by Email");
                    await this.DisplayAlert(Phrases.Phrase_AlertBoxHeader, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                    return;
                }
                catch (Exception ex)
                {
                    // Other exceptions are only logged. Control then falls through to the
                    // logged-in check, which normally leads to the generic failure alert.
                    LogManager.LogException(ex, "Error on Login By Email");
                }
            }
            UserDialogs.Instance.HideLoading();

            // On success, this branch restores the PIN saved for this individual and records the
            // profile's password date. It stamps the credential change with the current UTC time,
            // then hands control to the profile flow.
            if (Service.LocalCache.UserLoggedIn)
            {
                this.GetSavedPIN();
                Service.LocalCache.Settings.LastPasswordUpdatedDate = Service.LocalCache.CurrentUser.Profile.PasswordUpdatedDate;
                Service.LocalCache.Settings.LastCredentialChangeDate = DateTime.UtcNow;
                await App.ProfileIssueFlow();
            }
            else
            {
                if (shouldShowLoginFail)
                    await this.DisplayAlert(Phrases.Phrase_AlertBoxHeader, Phrases.Phrase_LoginbyEmailInvalid, Phrases.Phrase_OK);
                // The LoginFailed event is tracked whether or not the generic alert was shown.
                Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "LoginFailed", "Email Address");
            }
        }

        /// <summary>
        /// Copies into SavedPIN the PIN of the first saved entry whose IndividualID matches the one
        /// in settings. A null or empty list, or no match, leaves SavedPIN unchanged.
        /// </summary>
        public void GetSavedPIN()
        {
            List<LoggedSavedPIN> savedList = Service.LocalCache.Settings.LoginSavedPIN;
            if (null != savedList && savedList.Count > 0)
            {
                // List.Find returns the first match, so a duplicate entry for the same individual
                // later in the list is never used.
                LoggedSavedPIN logSavedPin = savedList.Find((LoggedSavedPIN x) =>
                {
                    return x.IndividualID == Service.LocalCache.Settings.IndividualID;
                });
                if (logSavedPin != null)
                    Service.LocalCache.Settings.SavedPIN = logSavedPin.PIN;
            }
        }
    }
}
