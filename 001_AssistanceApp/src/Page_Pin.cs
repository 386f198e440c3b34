/*
 * A Xamarin.Forms page that collects a four-digit PIN and drives several PIN flows (create,
 * confirm, verify, change, forgot, set, and re-checking before a security-question update), chosen
 * by the PINSource passed to its constructor. Digits are typed into an invisible Entry and echoed
 * as bullets in four labels. When the fourth digit arrives, ProcessNextPage validates the PIN for
 * the current step. It then either pushes a new Page_Pin for the next step, carrying the chosen
 * PIN in previousPin, or stores or compares the PIN and returns to the chat tab. Each step is a
 * separate page instance, so all state lives in the constructor arguments.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AssistanceApp.Enums;
using AssistanceApp.Services.Analytics;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Security;
using XLabs.Forms.Controls;
using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// Each instance handles one step of a PIN flow, and the next step is a new instance rather
    /// than a state change on this one.
    /// </summary>
    public class Page_Pin : Page_Base
    {
        #region Properties

        /// <summary>
        /// Selects the caption, the close-button behaviour, the analytics page name and the
        /// validation branch in ProcessNextPage. The parameterless constructor leaves it at the
        /// enum's default value.
        /// </summary>
        PINSource navigationSource { get; set; }
        /// <summary>
        /// PIN chosen on the previous page, compared against the new entry in the confirm steps
        /// (ReEnter, ChangeConfirmNewPIN, ForgotConfirmNewPIN, SetConfirmNewPIN). It stays empty
        /// when no PIN is passed in.
        /// </summary>
        string previousPin = string.Empty;
        Label lblPageCaption, lblPin1, lblPin2, lblPin3, lblPin4;
        /// <summary>
        /// Receives the real keystrokes, but its text colour matches the background, so typed
        /// digits never show; the lblPin labels display the progress instead.
        /// </summary>
        Entry entryMainPin;

        #endregion

        #region Constructors

        /// <summary>
        /// Used to restart the create flow from CheckAndInitiateCreatePINFlow. With
        /// navigationSource left at its default, DrawScreen falls through to the "create your
        /// security PIN" caption unless that default matches one of its named cases.
        /// </summary>
        public Page_Pin()
        {
            SubscribeToLanguageChange();
            DrawScreen();
        }

        /// <summary>
        /// Used for confirm steps: pin is the value to match, and pageCalledFrom defaults to
        /// ReEnter, the confirm step of the initial create flow.
        /// </summary>
        public Page_Pin(string pin, PINSource pageCalledFrom = PINSource.ReEnter)
        {
            SubscribeToLanguageChange();
            navigationSource = pageCalledFrom;
            previousPin = pin;
            DrawScreen();
        }

        /// <summary>
        /// Used for steps that need no earlier PIN, such as verification or entering the current
        /// PIN before a change.
        /// </summary>
        public Page_Pin(PINSource pageCalledFrom)
        {
            SubscribeToLanguageChange();
            navigationSource = pageCalledFrom;
            DrawScreen();
        }

        #endregion

        #region Overridden Methods

        protected override void Analytics_TrackPageView()
        {
            // Appending the source name gives each flow step its own page-view name, so verifying
            // and changing a PIN are tracked separately.
            base.Analytics_TrackPageView($"Page_Pin_{navigationSource.ToName()}");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Focus is queued on the main thread so the numeric keyboard opens on its own and the
            // user can type at once.
            Device.BeginInvokeOnMainThread(() => { entryMainPin.Focus(); });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Off iOS, the keyboard is hidden through the platform-specific IKeyboardHelper so it
            // does not stay open over the next page.
            if (Device.RuntimePlatform != Device.iOS)
                DependencyService.Get<IKeyboardHelper>().HideKeyboard();
        }

        #endregion

        #region Design

        #region Methods

        /// <summary>
        /// Builds the whole view tree. It must run after navigationSource is set, because the
        /// caption, the title and the visibility of the link row are read only once, here.
        /// </summary>
        protected override void DrawScreen()
        {
            ShowNavBar(true);
            ConfigureNavBar();

            lblPageCaption = new Label()
            {
                Text = Phrases.Phrase_CreateYourSecurityPin,
                FontSize = 14,
                TextColor = Palette._001,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Gotham-Book"
            };
            // On Android an ExtendedEntry is used, which allows HasBorder to be turned off. Its
            // size then depends on the device firmware version.
            if (Device.RuntimePlatform == Device.Android)
            {
                entryMainPin = new ExtendedEntry
                {
                    Keyboard = Keyboard.Numeric,
                    MaxLength = 4,
                    BackgroundColor = Palette._004,
                    Margin = new Thickness(0),
                    HasBorder = false,
                    TextColor = Palette._004,
                    WidthRequest = 0,
                    MinimumWidthRequest = 0
                };
                // App.XDevice.FirmwareVersion is cut back to at most one dot so it can be parsed
                // as a double. For example, "10.1.2" becomes "10.1" and "9" stays "9".
                string firmwareVersion = App.XDevice.FirmwareVersion;
                if (firmwareVersion.Contains("."))
                {
                    // Making 8.0.1 into 8.0
                    firmwareVersion = firmwareVersion.Substring(0, firmwareVersion.LastIndexOf('.'));
                }
                // The invariant culture makes "9.0" parse as nine regardless of the device locale.
                // At 9.0 or above, the entry gets a width of 1 instead of 0.
                if (Convert.ToDouble(firmwareVersion, CultureInfo.InvariantCulture) >= 9.0)
                {
                    entryMainPin.WidthRequest = 1;
                    entryMainPin.MinimumWidthRequest = 1;
                }
            }
            else
            {
                entryMainPin = new Entry
                {
                    Keyboard = Keyboard.Numeric,
                    MaxLength = 4,
                    BackgroundColor = Palette._004,
                    Margin = new Thickness(0),
                    TextColor = Palette._004,
                    WidthRequest = 0,
                    MinimumWidthRequest = 0
                };
            }

            // One shared style gives all four bullet labels the same narrow 10x20 slot, so the
            // bullets line up over their separators.
            var labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter { Property = Label.FontFamilyProperty, Value = "Gotham-Book" },
                    new Setter { Property = Label.FontSizeProperty, Value = 19 },
                    new Setter { Property = Label.TextColorProperty, Value = Palette._001 },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.WidthRequestProperty, Value = 10 },
                    new Setter { Property = Label.HeightRequestProperty, Value = 20 }
                }
            };

            lblPin1 = new Label { Style = labelStyle };
            lblPin2 = new Label { Style = labelStyle };
            lblPin3 = new Label { Style = labelStyle };
            lblPin4 = new Label { Style = labelStyle };

            // Runs on every edit, including deletion. The labels are redrawn from scratch each
            // time, so removing a digit also removes its bullet.
            entryMainPin.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    // Bullets are assigned by position. For example, typing "37" fills lblPin1 and
                    // lblPin2, while lblPin3 and lblPin4 stay empty after ClearPINLabel.
                    // Characters past the fourth are ignored, and MaxLength already stops them.
                    char[] pinCharacters = e.NewTextValue.ToCharArray();
                    ClearPINLabel();
                    for (int i = 0; i < pinCharacters.Length; i++)
                    {
                        if (i == 0)
                            lblPin1.Text = "•";
                        else if (i == 1)
                            lblPin2.Text = "•";
                        else if (i == 2)
                            lblPin3.Text = "•";
                        else if (i == 3)
                            lblPin4.Text = "•";
                    }
                    // Reaching four characters submits automatically; there is no confirm button.
                    // Any fifth character blocked by MaxLength never triggers a second call.
                    if (e.NewTextValue.Length == 4)
                        ProcessNextPage();
                }
                else
                    ClearPINLabel();
            };

            #region View Loading

            // Several sources share wording. Verification and UpdateSecurityQuestion show the same
            // title and caption, and Forgot and Set differ only in the title.
            if (navigationSource == PINSource.ReEnter)
            {
                Title = Phrases.PAGE_TITLE_CreateSecurityPin;
                lblPageCaption.Text = Phrases.Phrase_ReEnterPin;
            }
            else if (navigationSource == PINSource.Verification)
            {
                Title = Phrases.Phrase_EnterSecurityPin;
                lblPageCaption.Text = Phrases.Phrase_EnterSecurityPin;
            }
            else if (navigationSource == PINSource.UpdateSecurityQuestion)
            {
                Title = Phrases.Phrase_EnterSecurityPin;
                lblPageCaption.Text = Phrases.Phrase_EnterSecurityPin;
            }
            else if (navigationSource == PINSource.ChangeEnterCurrentPIN)
            {
                Title = Phrases.Phrase_ChangePin;
                lblPageCaption.Text = Phrases.Phrase_EnterCurrentPin;
            }
            else if (navigationSource == PINSource.ChangeCreateNewPIN)
            {
                Title = Phrases.Phrase_ChangePin;
                lblPageCaption.Text = Phrases.Phrase_CreateNewPin;
            }
            else if (navigationSource == PINSource.ChangeConfirmNewPIN)
            {
                Title = Phrases.Phrase_ChangePin;
                lblPageCaption.Text = Phrases.Phrase_ConfirmNewPin;
            }
            else if (navigationSource == PINSource.ForgotCreateNewPIN)
            {
                Title = Phrases.Phrase_ForgotPin;
                lblPageCaption.Text = Phrases.Phrase_CreateNewPin;
            }
            else if (navigationSource == PINSource.SetCreateNewPIN)
            {
                Title = Phrases.Phrase_SetPin;
                lblPageCaption.Text = Phrases.Phrase_CreateNewPin;
            }
            else if (navigationSource == PINSource.ForgotConfirmNewPIN)
            {
                Title = Phrases.Phrase_ForgotPin;
                lblPageCaption.Text = Phrases.Phrase_ConfirmNewPin;
            }
            else if (navigationSource == PINSource.SetConfirmNewPIN)
            {
                Title = Phrases.Phrase_SetPin;
                lblPageCaption.Text = Phrases.Phrase_ConfirmNewPin;
            }
            else
            {
                Title = Phrases.PAGE_TITLE_CreateSecurityPin;
                lblPageCaption.Text = Phrases.Phrase_CreateYourSecurityPin;
            }

            // The entry sits among the four bullet stacks, between the second and third, so it
            // stays inside the tap area that refocuses it.
            StackLayout _stlMain = new StackLayout
            {
                BackgroundColor = Palette._004,
                Children = {
                    lblPageCaption,
                    new StackLayout
                    {
                        Padding = new Thickness(0,60,0,0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new StackLayout
                            {
                                // Each bullet label is paired with a Separator drawn under it to
                                // mark an empty digit slot. The last one has no right margin.
                                Orientation = StackOrientation.Horizontal,
                                Margin = new Thickness(0,0,20,0),
                                Children = { lblPin1, Separator(1) }
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Margin = new Thickness(0,0,20,0),
                                Children = { lblPin2, Separator(1) }
                            },
                            entryMainPin,
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Margin = new Thickness(0,0,20,0),
                                Children = { lblPin3, Separator(1) }
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Margin = new Thickness(0,0,0,0),
                                Children = { lblPin4, Separator(1) }
                            }
                        },
                        GestureRecognizers = {
                            new TapGestureRecognizer {
                                // The entry is invisible and may be zero-width, so tapping
                                // anywhere on the bullet row is how the user brings the keyboard
                                // back.
                                Command = new Command(()=> { entryMainPin.Focus(); })
                            }
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0,40,0,0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        IsVisible = navigationSource == PINSource.Verification ? true : false,
                        Children =
                        {
                            new Label
                            {
                                // This row of links appears only when navigationSource is
                                // Verification. "Change PIN" starts the change flow by asking for
                                // the current PIN first.
                                Text = Phrases.Phrase_ChangePin,
                                HeightRequest = 22,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Palette._001,
                                FontSize = 14,
                                FontFamily = "Gotham-Book",
                                GestureRecognizers = {
                                    new TapGestureRecognizer {
                                        Command = new Command(()=> { NavigateToPage(new Page_Pin(PINSource.ChangeEnterCurrentPIN)); })
                                    }
                                }
                            },
                            new Label
                            {
                                Text = Phrases.Phrase_ResetPin,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HeightRequest = 22,
                                TextColor = Palette._001,
                                FontSize = 14,
                                FontFamily = "Gotham-Book",
                                GestureRecognizers = {
                                    new TapGestureRecognizer {
                                        // Reset first checks whether the profile still has a
                                        // security question. If CheckForResetSecurityQuestionAsync
                                        // returns false (offline, or a question exists), the user
                                        // is sent to chat login to reset the PIN.
                                        Command = new Command(async ()=> { if(!await CheckForResetSecurityQuestionAsync()) NavigateToPage(new Page_ChatLogin(ChatLoginSource.PINEnter)); })
                                    }
                                }
                            },
                            new Label
                            {
                                Text = Phrases.Phrase_Title_ChangeSecurityQuestion,
                                HeightRequest = 22,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Palette._001,
                                FontSize = 14,
                                FontFamily = "Gotham-Book",
                                GestureRecognizers = {
                                    new TapGestureRecognizer {
                                        // Changing the security question first requires the
                                        // current PIN, and the UpdateSecurityQuestion branch of
                                        // ProcessNextPage handles that check.
                                        Command = new Command(()=> { NavigateToPage(new Page_Pin(PINSource.UpdateSecurityQuestion)); })
                                    }
                                }
                            },
                    }
                }
                }
            };

            // The scroll view keeps the links reachable on small screens once the keyboard is up.
            ScrollView _svMainScreen = new ScrollView
            {
                Padding = new Thickness(20),
                BackgroundColor = Palette._004,
                Content = _stlMain
            };

            #endregion View Loading

            Content = _svMainScreen;
        }

        /// <summary>
        /// Returns true only when the create-PIN flow was started because the user has no security
        /// question type. It returns false both when offline and when a question exists.
        /// </summary>
        async Task<bool> CheckForResetSecurityQuestionAsync()
        {
            if (Service.NetworkService.IsConnected())
            {
                // The cached profile is checked first, which avoids a network round trip when it
                // already shows no question.
                if (CheckAndInitiateCreatePINFlow())
                    return true;
                UserDialogs.Instance.ShowLoading();
                // Refreshes the profile's security-question data so the second check sees the
                // server's current state. The loading dialog covers this await.
                await App.CheckIfSecurityQuestionChanged();
                UserDialogs.Instance.HideLoading();
                return CheckAndInitiateCreatePINFlow();
            }
            return false;
        }

        /// <summary>
        /// Has side effects: when no question is set, it wipes the cached question fields and the
        /// saved PIN before pushing a fresh create page. A true result means that navigation has
        /// already been started.
        /// </summary>
        bool CheckAndInitiateCreatePINFlow()
        {
            User currentUser = Service.LocalCache.CurrentUser;
            // Both null and empty count as "no security question", which is the state that sends
            // the user to create a new PIN.
            if (string.IsNullOrEmpty(currentUser.Profile.SecurityQuestionType))
            {
                #region UI-TRICK
                // Clearing these fields and SavedPIN makes the app treat the user as having
                // neither a PIN nor a question, so the new Page_Pin starts a clean setup.
                currentUser.Profile.SecurityQuestionText = string.Empty;
                currentUser.Profile.SecurityQuestionType = string.Empty;
                currentUser.Profile.SecurityQuestionUpdatedDate = DateTime.MinValue;
                Service.LocalCache.Settings.SavedPIN = string.Empty;
                #endregion
                // This uses PushAsync, not NavigateToPage, and the task is not awaited, so the
                // method returns true before the page is shown.
                Navigation.PushAsync(new Page_Pin());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces any toolbar items with a single close button whose action depends on the flow
        /// step this page belongs to.
        /// </summary>
        void ConfigureNavBar()
        {
            ToolbarItems.Clear();
            var cancelButton = new ToolbarItem();
            cancelButton.Icon = AppImages.Icon_Close;
            cancelButton.Clicked += (object sender, EventArgs e) =>
            {
                // Leaving Forgot or Set flows also resets the navigation stack to its root and
                // switches to the chat tab with the PopUPClose source. Change and other flows only
                // pop back to root.
                if (navigationSource == PINSource.ForgotCreateNewPIN || navigationSource == PINSource.ForgotConfirmNewPIN || navigationSource == PINSource.SetCreateNewPIN || navigationSource == PINSource.SetConfirmNewPIN)
                {
                    Navigation.PopModalAsync();
                    Navigation.PopToRootAsync();
                    App.ChangeTab(Constants.TAB_CHAT, ChangeTabSource.PopUPClose, false);
                }
                else if (navigationSource == PINSource.Verification)
                {
                    // Cancelling verification clears App.isResume before dismissing the modal.
                    App.isResume = false;
                    Navigation.PopModalAsync();
                }
                else
                {
                    Navigation.PopModalAsync();
                    Navigation.PopToRootAsync();
                }
            };
            ToolbarItems.Add(cancelButton);
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Called only from TextChanged when the text length is 4. Each branch handles one
        /// PINSource and returns, so at most one branch runs. A source matching no branch does
        /// nothing.
        /// </summary>
        void ProcessNextPage()
        {
            string chosenPIN = entryMainPin.Text;
            // This repeats the length check from the caller, so the method is harmless if the text
            // changed between the event and this read.
            if (chosenPIN.Length == 4)
            {
                // Checks that every character is a digit. MaxLength stops at four, but a numeric
                // keyboard can still allow characters such as '.' or '-'.
                Regex numericRegex = new Regex("^[0-9]+$");
                // Matches four copies of one digit through the back-reference, so "7777" matches
                // and "7778" does not.
                Regex sameNumberRegex = new Regex(@"^([0-9])\1{3}$");

                // ReEnter confirms the PIN from the Create step. Its digits were already validated
                // there, so only equality is checked before moving on to setting up the security
                // question.
                if (navigationSource == PINSource.ReEnter)
                {
                    if (previousPin == chosenPIN)
                        NavigateToPage(new Page_SecurityQuestion(chosenPIN));
                    else
                    {
                        DisplayAlert(null, Phrases.Phrase_Reenter_Pin, Phrases.Phrase_ChatOk);
                        ClearFields();
                    }
                    return;
                }
                if (navigationSource == PINSource.Create)
                {
                    // A non-digit PIN returns quietly with no alert, and the entered text stays in
                    // the field.
                    if (!numericRegex.IsMatch(chosenPIN)) return;

                    // Repeated digits such as "0000" and ascending runs such as "1234" are
                    // rejected. Other patterns, including descending "4321", pass.
                    if (sameNumberRegex.IsMatch(chosenPIN) || ValidateConsecutive(chosenPIN))
                    {
                        DisplayAlert(null, Phrases.Phrase_ValidatePinMessage, Phrases.Phrase_ChatOk);
                        ClearFields();
                        entryMainPin.Focus();
                    }
                    else
                        NavigateToPage(new Page_Pin(chosenPIN, PINSource.ReEnter));

                    return;
                }
                // Verification compares the entry against the stored SavedPIN through
                // PasswordHash.CompareHash, not by plain string equality.
                if (navigationSource == PINSource.Verification)
                {
                    if (PasswordHash.CompareHash(chosenPIN, Service.LocalCache.Settings.SavedPIN))
                    {
                        // Setting the inactivity start to MinValue resets the chat inactivity
                        // timer after a successful unlock. The same reset happens whenever a new
                        // PIN is stored.
                        Service.LocalCache.Settings.ChatInactivityStartTime = DateTime.MinValue;
                        Navigation.PopModalAsync();
                        App.ChangeTab(Constants.TAB_CHAT, ChangeTabSource.PINVerification, false);
                    }
                    else
                    {
                        DisplayAlert(null, Phrases.Phrase_InvalidPIN, Phrases.Phrase_ChatOk);
                        ClearFields();
                    }
                    return;
                }
                // The current PIN must match before the user can go on to choose a new one.
                if (navigationSource == PINSource.ChangeEnterCurrentPIN)
                {
                    if (PasswordHash.CompareHash(chosenPIN, Service.LocalCache.Settings.SavedPIN))
                        NavigateToPage(new Page_Pin(PINSource.ChangeCreateNewPIN));
                    else
                    {
                        DisplayAlert(null, Phrases.Phrase_InvalidPIN, Phrases.Phrase_ChatOk);
                        ClearFields();
                    }
                    return;
                }
                // Validation here is the same as in the Create step; only the next page differs,
                // which is ChangeConfirmNewPIN.
                if (navigationSource == PINSource.ChangeCreateNewPIN)
                {
                    if (!numericRegex.IsMatch(chosenPIN)) return;

                    if (sameNumberRegex.IsMatch(chosenPIN) || ValidateConsecutive(chosenPIN))
                    {
                        DisplayAlert(null, Phrases.Phrase_ValidatePinMessage, Phrases.Phrase_ChatOk);
                        ClearFields();
                        entryMainPin.Focus();
                    }
                    else
                        NavigateToPage(new Page_Pin(chosenPIN, PINSource.ChangeConfirmNewPIN));

                    return;
                }
                // Confirming a changed PIN compares it with previousPin as plain text; the stored
                // hash is only written after a match.
                if (navigationSource == PINSource.ChangeConfirmNewPIN)
                {
                    if (previousPin == chosenPIN)
                    {
                        Service.LocalCache.Settings.ChatInactivityStartTime = DateTime.MinValue;
                        // The PIN is stored under the cached IndividualID.
                        StorePIN(Service.LocalCache.Settings.IndividualID, chosenPIN);

                        Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "PIN Changed");
                        DisplayAlert(null, Phrases.Phrase_SuccessPINChange, Phrases.Phrase_ChatOk);
                        Navigation.PopModalAsync();
                        App.ChangeTab(Constants.TAB_CHAT, ChangeTabSource.PINVerification, false);
                    }
                    else
                    {
                        DisplayAlert(null, Phrases.Phrase_Reenter_Pin, Phrases.Phrase_ChatOk);
                        ClearFields();
                    }
                    return;
                }
                // Forgot and Set share validation and differ only in which confirm step they push.
                if (navigationSource == PINSource.ForgotCreateNewPIN || navigationSource == PINSource.SetCreateNewPIN)
                {
                    if (!numericRegex.IsMatch(chosenPIN)) return;

                    if (sameNumberRegex.IsMatch(chosenPIN) || ValidateConsecutive(chosenPIN))
                    {
                        DisplayAlert(null, Phrases.Phrase_ValidatePinMessage, Phrases.Phrase_ChatOk);
                        ClearFields();
                        entryMainPin.Focus();
                    }
                    else if (navigationSource == PINSource.ForgotCreateNewPIN)
                        NavigateToPage(new Page_Pin(chosenPIN, PINSource.ForgotConfirmNewPIN));
                    else if (navigationSource == PINSource.SetCreateNewPIN)
                        NavigateToPage(new Page_Pin(chosenPIN, PINSource.SetConfirmNewPIN));

                    return;
                }
                // A confirmed PIN in Forgot or Set is saved the same way as in the change flow.
                if (navigationSource == PINSource.ForgotConfirmNewPIN || navigationSource == PINSource.SetConfirmNewPIN)
                {
                    if (previousPin == chosenPIN)
                    {
                        Service.LocalCache.Settings.ChatInactivityStartTime = DateTime.MinValue;
                        StorePIN(Service.LocalCache.Settings.IndividualID, chosenPIN);

                        // Only the Forgot flow logs an analytics event and shows a success alert.
                        // The Set flow closes silently.
                        if (navigationSource == PINSource.ForgotConfirmNewPIN)
                        {
                            Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Forgot PIN Set");
                            DisplayAlert(null, Phrases.Phrase_SuccessPINChange, Phrases.Phrase_ChatOk);
                        }
                        Navigation.PopModalAsync();
                        App.ChangeTab(Constants.TAB_CHAT, ChangeTabSource.PINVerification, false);
                    }
                    else
                    {
                        DisplayAlert(null, Phrases.Phrase_Reenter_Pin, Phrases.Phrase_ChatOk);
                        ClearFields();
                    }
                    return;
                }
                // The PIN is checked before opening the security-question page in edit mode.
                if (navigationSource == PINSource.UpdateSecurityQuestion)
                {
                    if (PasswordHash.CompareHash(chosenPIN, Service.LocalCache.Settings.SavedPIN))
                        NavigateToPage(new Page_SecurityQuestion(true));
                    else
                    {
                        DisplayAlert(null, Phrases.Phrase_InvalidPIN, Phrases.Phrase_ChatOk);
                        ClearFields();
                    }
                    return;
                }

            }
        }

        #endregion Events

        #region Helpers

        /// <summary>
        /// Clearing the entry text raises TextChanged with empty text, which clears the labels as
        /// well. ClearPINLabel is also called directly so the labels are cleared right away.
        /// </summary>
        void ClearFields()
        {
            entryMainPin.Text = string.Empty;
            ClearPINLabel();
        }

        /// <summary>
        /// Blanks all four bullets without touching the entry; TextChanged uses this before
        /// redrawing.
        /// </summary>
        void ClearPINLabel()
        {
            lblPin1.Text = string.Empty;
            lblPin2.Text = string.Empty;
            lblPin3.Text = string.Empty;
            lblPin4.Text = string.Empty;
        }

        /// <summary>
        /// Returns true only when each character's code is exactly one more than the previous one.
        /// For example, "2345" gives true, while for "2354" the check '3'+1 != '5' returns false.
        /// Strings of length 0 or 1 return true because the loop never runs.
        /// </summary>
        bool ValidateConsecutive(string pin)
        {
            char[] pinCharacters = pin.ToCharArray();
            for (int i = 0; i < pin.Length - 1; i++)
            {

                // Convert.ToInt16 on a char gives its UTF-16 code, and digit codes are contiguous,
                // so this checks for the next digit. For "8901" it fails because the code after
                // '9' is ':', not '0'.
                if (Convert.ToInt16(pinCharacters[i]) + 1 != Convert.ToInt16(pinCharacters[i + 1]))
                {
                    return false;
                }
            }
            // Reached only when every adjacent pair increased by one.
            return true;
        }

        #endregion Helpers

        #endregion
    }
}
