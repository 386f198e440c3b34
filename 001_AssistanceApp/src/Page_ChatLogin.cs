/*
 * Lets the user re-enter their account password before continuing to a PIN or chat security page.
 * Each time the page appears, DrawScreen rebuilds the controls and wires the Next handler. That
 * handler validates the input, then checks the password online through the mobile client session,
 * or offline against the locally saved password. On success it refreshes the profile and pushes
 * the next page chosen by navigationSource; on failure it raises a persisted failure counter. The
 * forgot-password link and the lockout prompt both call ResetForgotPassword, which reads the same
 * fields, so it can only run after DrawScreen has created them.
 */
using System;
using AssistanceApp.Enums;
using AssistanceApp.Helpers;
using AssistanceApp.Services;
using Xamarin.Forms;
using Acr.UserDialogs;
using AssistanceApp.Services.Analytics;

namespace AssistanceApp
{
    public class Page_ChatLogin : Page_Base
    {
        /// <summary>
        /// A Label rather than an input: it shows the saved login email, and its Text is the
        /// address used by both login and password reset, so the email cannot be edited on this
        /// page.
        /// </summary>
        Label entryLoginEmail;
        Entry entryLoginPassword;
        /// <summary>
        /// These message labels show validation errors under their fields and are set to an empty
        /// string once the field passes.
        /// </summary>
        Label lblLoginEmailMsg;
        Label lblLoginPasswordMsg;

        /// <summary>
        /// Decides the title, the subtitle, the analytics page name and which page is pushed after
        /// a successful login. The parameterless constructor leaves it at the enum's default value.
        /// </summary>
        ChatLoginSource navigationSource { get; set; }

        public Page_ChatLogin()
        {
            SubscribeToLanguageChange();
            BackgroundColor = Palette._004;
        }

        public Page_ChatLogin(ChatLoginSource pageCalledFrom)
        {
            navigationSource = pageCalledFrom;
            SubscribeToLanguageChange();
            BackgroundColor = Palette._004;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the controls are recreated and any typed password is
            // cleared when the user returns from a pushed page.
            DrawScreen();
            CheckForLocalSupported();
        }

        protected override void Analytics_TrackPageView()
        {
            // Appends the source's name to the page name, so page views are split by the flow that
            // opened this page.
            Analytics_TrackPageView(string.Format("Page_ChatLogin_{0}", navigationSource.ToName()));
        }

        protected override void DrawScreen()
        {
            ShowNavBar(true);
            // ConfigureNavBar clears the toolbar first, so repeated draws do not stack extra close
            // buttons.
            ConfigureNavBar();

            // PINCreate and PINLoginFlow share the set-PIN title and PINEnter gets the forgot-PIN
            // title. Any other source leaves Title unchanged.
            if ((navigationSource == ChatLoginSource.PINCreate) || (navigationSource == ChatLoginSource.PINLoginFlow))
            {
                this.Title = Phrases.Phrase_SetPin;
            }
            else if (navigationSource == ChatLoginSource.PINEnter)
            {
                this.Title = Phrases.Phrase_ForgotPin;
            }


            entryLoginEmail = new Label()
            {
                Text = Service.LocalCache.Settings.SavedLoginEmail,
                FontFamily = Fonts.GothamBook,
                FontSize = 15,
                TextColor = Palette._001
            };

            lblLoginEmailMsg = new Label() { TextColor = Palette._015, FontFamily = Fonts.GothamBook, FontSize = 10 };

            entryLoginPassword = new Entry()
            {
                TextColor = Palette._001,
                Placeholder = Phrases.Phrase_ChatPassword,
                FontFamily = Fonts.GothamBook,
                FontSize = 15,
                PlaceholderColor = Palette._001,
                IsPassword = true,
            };

            lblLoginPasswordMsg = new Label() { TextColor = Palette._015, FontFamily = Fonts.GothamBook, FontSize = 10 };

            var lblForgotPassword = new Label()
            {
                Text = Phrases.Phrase_ChatForgotPassword + "?",
                FontSize = 12,
                TextColor = Palette._007,
                FontFamily = Fonts.GothamBook,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            lblForgotPassword.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await ResetForgotPassword();
                }),
            });

            var btnNext = new CustomButton()
            {
                Text = Phrases.Phrase_Next,
                HeightRequest = 42,
                BorderRadius = 22,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = Fonts.GothamBook,
                FontSize = 16,
                WidthRequest = 120,
            };


            // Every path that reaches the end with isLogin still false counts as a failed attempt.
            // The early returns for validation stop before the counter is touched.
            btnNext.Clicked += async (sender, e) =>
            {
                bool isLogin = false;

                // When both fields are empty, both messages are shown at once and the handler
                // stops without counting a failure.
                if (string.IsNullOrEmpty(entryLoginEmail.Text) && string.IsNullOrEmpty(entryLoginPassword.Text))
                {
                    lblLoginEmailMsg.Text = Phrases.Phrase_RequiredEmail;
                    lblLoginPasswordMsg.Text = Phrases.Phrase_RequiredPassword;
                    return;
                }

                // The password message is set before the email check, so it still shows when the
                // email check below returns early.
                if (!string.IsNullOrEmpty(entryLoginPassword.Text))
                {
                    lblLoginPasswordMsg.Text = String.Empty;
                }
                else
                {
                    lblLoginPasswordMsg.Text = Phrases.Phrase_RequiredPassword;
                }

                if (!string.IsNullOrEmpty(entryLoginEmail.Text))
                {
                    if (!Validation.IsEmailAddress(entryLoginEmail.Text))
                    {
                        lblLoginEmailMsg.Text = Phrases.Phrase_RegisterInvalidEmail;
                        return;
                    }

                    lblLoginEmailMsg.Text = String.Empty;
                }
                else
                {
                    lblLoginEmailMsg.Text = Phrases.Phrase_RequiredEmail;
                    return;
                }

                // This is reached only with a valid email. An empty password stops here and is not
                // counted as a failure.
                if (string.IsNullOrEmpty(entryLoginPassword.Text))
                {
                    lblLoginPasswordMsg.Text = Phrases.Phrase_RequiredPassword;
                    return;
                }

                lblLoginEmailMsg.Text = String.Empty;
                lblLoginPasswordMsg.Text = String.Empty;

                if (Service.NetworkService.IsConnected())
                {
                    // The loading dialog is disposed when the using block ends. The
                    // InvalidOperationException branch returns before any alert or counter change,
                    // so that error is neither shown to the user nor counted.
                    using (UserDialogs.Instance.Loading(null, null, null, true))
                    {
                        try
                        {
                            var user = await Service.SELLATIAMobileClient.Session.LoginUser(entryLoginEmail.Text, entryLoginPassword.Text,
                                Service.Language.GetCurrentCulture().TwoLetterISOLanguageName,
                                App.XDevice.HardwareVersion,
                                App.XDevice.FirmwareVersion,
                                Service.LocalCache.CurrentAppVersion);

                            // A null user, or a user without Tokens, leaves isLogin false, and
                            // that case is then counted as a failed attempt.
                            if (user != null)
                            {
                                if (user.Tokens == null)
                                {
                                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Verify Password", "No Tokens");
                                    isLogin = false;
                                }
                                else
                                {
                                    isLogin = true;
                                    // This must run before the line that reads
                                    // LastPasswordUpdatedDate, because that line reads the profile
                                    // of the user just stored as CurrentUser.
                                    await Service.LocalCache.SetCurrentUser(user);
                                    Service.LocalCache.Settings.SavedLoginPassword = entryLoginPassword.Text;
                                    Service.LocalCache.Settings.LastPasswordUpdatedDate = Service.LocalCache.CurrentUser.Profile.PasswordUpdatedDate;
                                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Verify Password", "True");
                                }
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            LogManager.LogException(ex, "Error on Password Verification " + ex.ToString() + " ");
                            LogManager.ShowDebug("Error on Chat Login by Email {0} ", ex.ToString());
                            return;
                        }
                        catch (Exception ex)
                        {
                            // Other exceptions are only logged. The flow continues with isLogin
                            // false, so the user sees the invalid-login alert and the attempt is
                            // counted.
                            LogManager.ShowDebug(ex.ToString(), false);
                        }
                    }
                }
                else
                {
                    // Offline login needs a saved password, a cached security question and a saved
                    // security answer. If any one is missing, the user gets the offline alert and
                    // nothing is counted. If all exist but the password differs, the attempt
                    // counts as a failure.
                    if (!string.IsNullOrEmpty(Service.LocalCache.Settings.SavedLoginPassword) && !string.IsNullOrEmpty(Service.LocalCache.CurrentUser.Profile.SecurityQuestionText) && !string.IsNullOrEmpty(Service.LocalCache.Settings.SecurityAnswer))
                    {
                        if (entryLoginPassword.Text == Service.LocalCache.Settings.SavedLoginPassword)
                        {
                            isLogin = true;
                        }
                    }
                    else
                    {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_UserOffline, Phrases.Phrase_OK);
                        return;
                    }
                }

                // Hides any loading dialog still shown before the result alerts or navigation.
                UserDialogs.Instance.HideLoading();

                if (isLogin)
                {
                    if (Service.NetworkService.IsConnected())
                    {
                        try
                        {
                            UserDialogs.Instance.ShowLoading(null, null);

                            // The profile is refreshed only when a cached profile already exists.
                            // Errors are logged and ignored, so navigation still goes ahead with
                            // the cached profile.
                            if (Service.LocalCache.CurrentUser.Profile != null && Service.LocalCache.UserHasProfile)
                            {
                                var user = Service.LocalCache.CurrentUser;

                                var profile = await Service.SELLATIAMobileClient.Session.GetUserProfile(Service.LocalCache.CurrentUser.MembershipNumber, Service.LocalCache.Settings.IndividualID,
                                                                           App.XDevice.HardwareVersion,
                                                                           App.XDevice.FirmwareVersion,
                                                                          Service.LocalCache.CurrentAppVersion);
                                user.Profile = profile;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.ShowDebug(ex.ToString(), false);
                        }
                        finally
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    }

                    // A successful login resets the persisted counter, so earlier failures no
                    // longer lead toward the lockout prompt.
                    Service.LocalCache.Settings.ChatLoginFailureCount = 0;

                    // Only PINLoginFlow goes straight to Page_Pin. Every other source goes to
                    // Page_ChatSecurity and passes the source on.
                    if (navigationSource == ChatLoginSource.PINLoginFlow)
                    {
                        await Navigation.PushAsync(new Page_Pin());
                    }
                    else
                    {
                        await Navigation.PushAsync(new Page_ChatSecurity(navigationSource));
                    }
                }
                else
                {
                    // The counter lives in settings, so it survives new page instances. For
                    // example, with four earlier failures this one makes it 5, and from then on
                    // every failure shows the reset prompt instead of the invalid-login alert
                    // until a login succeeds.
                    Service.LocalCache.Settings.ChatLoginFailureCount++;

                    if (Service.LocalCache.Settings.ChatLoginFailureCount >= 5)
                    {
                        if (await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ChatAccountLockResetPasswordOption, Phrases.Phrase_Yes, Phrases.Phrase_No))
                        {
                            await ResetForgotPassword();
                        }
                    }
                    else
                    {
                        await DisplayAlert(null, Phrases.Phrase_ChatLoginbyEmailInvalid, Phrases.Phrase_ChatOk);
                    }

                    // The failure event is tracked after the alert or reset prompt has been
                    // dismissed.
                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Verify Password", "False");
                }
            };


            // The forgot-PIN subtitle is the default for PINEnter and any other source. Only
            // PINCreate and PINLoginFlow replace it.
            var subTitleText = Phrases.Phrase_ForgotPinLogin;

            if (navigationSource == ChatLoginSource.PINCreate)
            {
                subTitleText = Phrases.Phrase_ResetPinLogin;
            }
            else if (navigationSource == ChatLoginSource.PINLoginFlow)
            {
                subTitleText = Phrases.Phrase_LoginRequired;
            }

            this.Content = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20),
                Children =
                {
                    new StackLayout()
                    {
                        Padding = new Thickness(0,0,0,20),
                        Children =
                        {
                            new Label()
                            {
                                Text = subTitleText,
                                FontSize=14,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Palette._001,
                                FontFamily = Fonts.GothamBook,
                                LineBreakMode = LineBreakMode.WordWrap,
                            }
                        }
                    },
                    entryLoginEmail,
                    Separator(),
                    lblLoginEmailMsg,
                    entryLoginPassword,
                    Separator(),
                    lblLoginPasswordMsg,
                    lblForgotPassword,
                    new StackLayout(){
                        Padding = new Thickness(0,30,0,0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            btnNext,
                        }
                    },
                }
            };

            // The layout just built is read back through this.Content and wrapped in an outer
            // StackLayout that carries the page background color.
            this.Content = new StackLayout()
            {
                BackgroundColor = Palette._004,
                Children = { this.Content }
            };
        }

        /// <summary>
        /// Shared by the forgot-password link and the lockout prompt. It checks the email the same
        /// way the login does, requests a reset, and on success sends the app to the login page.
        /// </summary>
        async System.Threading.Tasks.Task ResetForgotPassword()
        {
            try
            {
                if (string.IsNullOrEmpty(entryLoginEmail.Text))
                {
                    lblLoginEmailMsg.Text = Phrases.Phrase_RequiredEmail;
                    return;
                }

                if (!string.IsNullOrEmpty(entryLoginEmail.Text) && !Validation.IsEmailAddress(entryLoginEmail.Text))
                {
                    lblLoginEmailMsg.Text = Phrases.Phrase_RegisterInvalidEmail;
                    return;
                }

                // Clears any earlier email error once the address passes both checks.
                lblLoginEmailMsg.Text = String.Empty;

                if (Service.NetworkService.IsConnected())
                {
                    UserDialogs.Instance.ShowLoading(null, null);

                    // The call returns a boolean. False shows the generic failure alert, while a
                    // thrown SDK exception is handled by the catch blocks below.
                    var isReset = await Service.SELLATIAMobileClient.Session.ResetPassword(entryLoginEmail.Text);

                    Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Forgot Password");

                    UserDialogs.Instance.HideLoading();

                    if (isReset)
                    {
                        await DisplayAlert(null, Phrases.PAGE_ValidPasswordReset, Phrases.Phrase_ChatOk);
                        // Runs only after the success alert is dismissed, so the message is read
                        // before the app moves to its login page.
                        App.ShowLoginPage();
                    }
                    else
                    {
                        await DisplayAlert(null, Phrases.Phrase_PasswordResetFailed, Phrases.Phrase_ChatOk);
                    }
                }
                else
                {
                    await DisplayAlert(null, Phrases.Phrase_WifiOff, Phrases.Phrase_ChatOk);
                }
            }
            catch (SELLATIA.MobileSDK.SELLATIAMobileException ex)
            {
                // One specific SDK error code maps to PAGE_InvalidPasswordReset. Every other code
                // falls back to the generic failure phrase.
                string ex_message = "";

                UserDialogs.Instance.HideLoading();

                switch (ex.ErrorCode)
                {
                    case "E0000254":
                        ex_message = Phrases.PAGE_InvalidPasswordReset;
                        break;

                    default:
                        ex_message = Phrases.Phrase_PasswordResetFailed;
                        break;
                }

                await DisplayAlert(null, ex_message, Phrases.Phrase_ChatOk);
                return;
            }
            catch (Exception)
            {
                // Any other exception gets the generic failure alert, so the user always learns
                // that the reset did not happen.
                UserDialogs.Instance.HideLoading();
                await DisplayAlert(null, Phrases.Phrase_PasswordResetFailed, Phrases.Phrase_ChatOk);
                return;
            }
            finally
            {
                // Runs on every exit, including the validation returns where no dialog was ever
                // shown, so no path leaves a loading dialog visible.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Rebuilds the toolbar with a single close button.
        /// </summary>
        void ConfigureNavBar()
        {
            ToolbarItems.Clear();
            var closeButton = new ToolbarItem();
            closeButton.Icon = AppImages.Icon_Close;
            closeButton.Clicked += (object sender, EventArgs e) =>
            {
                // Close dismisses the current modal page. The returned task is not awaited, so the
                // handler returns at once.
                Navigation.PopModalAsync();
            };
            ToolbarItems.Add(closeButton);
        }
    }
}
