/*
 * Lets a user enter a membership number, looks up its organisation through the SELLATIA mobile
 * session, and then either confirms that organisation or rejects it. Confirming registers a new
 * user, or updates a logged-in user's login and profile. Rejecting moves the user to a page for
 * unconfirmed organisations. DrawScreen rebuilds the layout around persistent control fields, and
 * SetUIContent picks the lower panel from IsOrganisationFound, so a successful lookup sets that
 * flag and redraws to show the confirm and reject buttons. The four actions named in
 * EnterYourMIDEnum check connectivity, run under a loading dialog and pass most unexpected
 * exceptions to Retry, which repeats the action once after an alert and logs a second failure.
 * CorrectOrganisation depends on the state left by GetMembershipDetails and on CreateUserProfile's
 * bool result.
 */
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using System;
using AssistanceApp.Enums;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Plugin.PushNotification;

namespace AssistanceApp
{
    /// <summary>
    /// Page built from a User, a UserSource and a complete-profile flag; the UserSource decides
    /// whether confirming or rejecting the organisation registers a new user (NewUser) or updates
    /// an existing login (LoggedUser).
    /// </summary>
    public class Page_EnterYourMID : Page_Base
    {
        /// <summary>
        /// Chooses the lower panel in SetUIContent: false shows the description and the no-number
        /// button, true shows the found organisation with confirm and reject buttons. It becomes
        /// true only after a lookup returns details and is reset by an empty submit.
        /// </summary>
        bool IsOrganisationFound { get; set; }
        /// <summary>
        /// User passed in by the caller; a new user is registered with it, and in the
        /// complete-profile flow its Profile feeds both the profile sent and the audit entries.
        /// </summary>
        User UserDetails { get; set; }
        UserSource UserSourceEnum { get; set; }
        /// <summary>
        /// Result of the last successful lookup; CreateUserProfile attaches it to the user it sends
        /// and stores it on the cached user.
        /// </summary>
        MembershipInfo MembershipDetails { get; set; }
        /// <summary>
        /// Number that produced MembershipDetails, captured before the lookup awaited;
        /// CorrectOrganisation compares the entry against it so a confirmation isn't applied to an
        /// organisation found for a different number.
        /// </summary>
        string LookedUpMembershipNumber { get; set; }
        /// <summary>
        /// True when the page completes a profile; in the logged-in branch of CorrectOrganisation
        /// it forces profile creation, and it switches the audit types and the user object that
        /// CreateUserProfile builds.
        /// </summary>
        bool IsCompleteProfile { get; set; }
        /// <summary>
        /// Hand-off slot between CreateUserProfile and Retry: the retried call writes its result
        /// here so the failed outer call can return it.
        /// </summary>
        bool ProfileRetryResult { get; set; }
        /// <summary>
        /// Only stores arguments and styling; the layout is built in OnAppearing, so nothing is on
        /// screen until the page appears.
        /// </summary>
        public Page_EnterYourMID(User _user, UserSource _userSource, bool _isCompleteProfile = false) : base()
        {
            UserDetails = _user;
            UserSourceEnum = _userSource;
            SubscribeToLanguageChange();
            BackgroundColor = Palette._004;
            IsCompleteProfile = _isCompleteProfile;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // DrawScreen runs on every appearance, replacing Content with a freshly assembled
            // layout around the same control fields.
            DrawScreen();
            CheckForLocalSupported();
        }

        /// <summary>
        /// Expression-bodied, so each access creates a new Label and every redraw gets a fresh one,
        /// while the controls declared below are single field instances reused across redraws.
        /// </summary>
        Label LblEnterMembershipNumber => new Label
        {
            Text = Phrases.Phrase_EnterYourMembershipNumber,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Palette._001,
            FontSize = 18,
            FontFamily = "Gotham-Bold",
            Padding = new Thickness(0, 0, 0, 20)
        };

        /// <summary>
        /// Hidden until the entry has text; EntryMembdershipID_TextChanged toggles it.
        /// </summary>
        ImageButton ImgClearMembership = new ImageButton()
        {
            Source = AppImages.Cancel_Black_Image,
            HeightRequest = 20,
            WidthRequest = 20,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            IsVisible = false
        };

        Entry EntryMembdershipID = new Entry
        {
            TextColor = Palette._001,
            FontFamily = "Gotham-Book",
            FontSize = 16
        };

        CustomButton BtnMembershipSubmit = new CustomButton
        {
            HeightRequest = 22,
            Text = Phrases.Phrase_Submit,
            CornerRadius = 12,
            BackgroundColor = Palette._005,
            FontFamily = "Gotham-Book",
            TextColor = Palette._001,
            FontSize = 14
        };

        Label LblMembershipDesc = new Label
        {
            Text = Phrases.Phrase_MembershipDesc,
            FontFamily = "Gotham-Book",
            TextColor = Palette._001,
            FontSize = 14,
            HorizontalTextAlignment = TextAlignment.Center,
            Padding = new Thickness(0, 0, 0, 20)
        };

        /// <summary>
        /// Its handler is attached only while no organisation is shown; see SetUIContent.
        /// </summary>
        CustomButton BtnNoMembershipNumber = new CustomButton
        {

            Text = Phrases.Phrase_NoMembershipNumber,
            CornerRadius = 22,
            BackgroundColor = Palette._MediumBlue,
            FontFamily = "Gotham-Book",
            TextColor = Palette._001,
            FontSize = 14,
            Margin = new Thickness(10, 0, 10, 0)
        };
        Label LblConfirmYourOrganistaion = new Label
        {
            Text = Phrases.Phrase_ConfirmYourOrganisation,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Palette._001,
            FontSize = 14,
            FontFamily = "Gotham-Book",
            Padding = new Thickness(0, 0, 0, 10)
        };
        Label LblChooseOptionDesc = new Label
        {
            Text = Phrases.Phrase_ChooseOption,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Palette._001,
            FontSize = 14,
            FontFamily = "Gotham-Book",
            Padding = new Thickness(0, 0, 0, 10)
        };

        /// <summary>
        /// Text is filled from MembershipDetails.CompanyName after a successful lookup.
        /// </summary>
        Label LblOrganisationName = new Label()
        {
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Palette._001,
            FontSize = 15,
            FontFamily = "Gotham-Bold",
            Padding = new Thickness(0, 0, 0, 10)
        };

        /// <summary>
        /// BtnThisIsCorrect and BtnThisIsWrong get handlers only while the found-organisation panel
        /// is built.
        /// </summary>
        CustomButton BtnThisIsCorrect = new CustomButton
        {
            Text = Phrases.Phrase_CorrectOrganisation,
            CornerRadius = 22,
            BackgroundColor = Palette._005,
            FontFamily = "Gotham-Book",
            TextColor = Palette._001,
            FontSize = 14,
            Margin = new Thickness(10, 0, 10, 5)
        };

        CustomButton BtnThisIsWrong = new CustomButton
        {
            Text = Phrases.Phrase_WrongOrganisation,
            CornerRadius = 22,
            BackgroundColor = Palette._MediumBlue,
            FontFamily = "Gotham-Book",
            TextColor = Palette._001,
            FontSize = 14,
            Margin = new Thickness(10, 0, 10, 0)
        };

        /// <summary>
        /// Shows the prompt after an empty submit and is cleared as soon as the entry has text
        /// again.
        /// </summary>
        Label LblMembershipErrorMsg = new Label
        {
            TextColor = Palette._015,
            FontFamily = "Gotham-Book",
            FontSize = 11,
        };

        /// <summary>
        /// Lower panel built by SetUIContent and appended to stackTop.
        /// </summary>
        StackLayout stackBottomDesc;

        /// <summary>
        /// Upper panel recreated by each DrawScreen; SetUIContent appends to it, so it must be
        /// assigned first.
        /// </summary>
        StackLayout stackTop;

        /// <summary>
        /// Validates locally before any network call. An empty entry clears the found state and
        /// shows the prompt instead of looking up; otherwise the lookup task is handed to
        /// TaskErrorHandler unawaited, so the click returns at once.
        /// </summary>
        void BtnMembershipSubmit_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(EntryMembdershipID.Text))
            {
                // Only the flag changes here; the panel already on screen stays until the next
                // DrawScreen.
                IsOrganisationFound = false;
                LblMembershipErrorMsg.Text = Phrases.Phrase_EnterYourMembershipNumber;
                return;
            }
            TaskErrorHandler.FireAndForgetSafeAsync(GetMembershipDetails());
        }

        void BtnNoMembershipNumber_Clicked(object sender, EventArgs e)
        {
            // The no-number path needs no lookup and goes straight to the help page.
            NavigateToPage(new Page_Help());
        }

        void BtnThisIsWrong_Clicked(object sender, EventArgs e)
        {
            TaskErrorHandler.FireAndForgetSafeAsync(WrongOrganisation());
        }

        void BtnThisIsCorrect_Clicked(object sender, EventArgs e)
        {
            TaskErrorHandler.FireAndForgetSafeAsync(CorrectOrganisation());
        }

        void ImgClearMembership_Clicked(object sender, EventArgs e)
        {
            // Clears the entry and hides the clear button together.
            EntryMembdershipID.Text = string.Empty;
            ImgClearMembership.IsVisible = false;
        }

        void EntryMembdershipID_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Non-empty text shows the clear button and removes a stale error message; empty text
            // only hides the button, so the prompt from an empty submit stays visible.
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                ImgClearMembership.IsVisible = true;
                LblMembershipErrorMsg.Text = string.Empty;
                return;
            }
            ImgClearMembership.IsVisible = false;
        }

        /// <summary>
        /// Builds the whole page in order: stackTop with the entry row, then the state-dependent
        /// panel from SetUIContent, then a grid with the footer inside a scroll view. It runs on
        /// each appearance and again after a successful lookup.
        /// </summary>
        protected override void DrawScreen()
        {
            ShowNavBar(false);
            stackTop = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness (30, 0, 30, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                        new StackLayout
                        {
                            // Holds the prompt, a one-row grid, a separator and the error label.
                            // The grid's star columns 0.65, 0.1 and 0.25 split the width
                            // proportionally, so a 300-unit row gives 195 to the entry, 30 to the
                            // clear button and 75 to Submit.
                            Orientation = StackOrientation.Vertical,
                            Padding = new Thickness (0, 0, 0, 20),
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Children = {
                               LblEnterMembershipNumber,
                               new Grid{
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                        RowDefinitions = {
                                         new RowDefinition { Height= GridLength.Auto},
                                     },
                                           ColumnDefinitions = {
                                        new ColumnDefinition { Width = new GridLength(0.65, GridUnitType.Star)},
                                        new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star)},
                                        new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star)},
                                     },
                                       Children = {
                                    { EntryMembdershipID, 0,0 },
                                    { ImgClearMembership, 1,0 },
                                    { BtnMembershipSubmit, 2,0}
                                      }
                               },
                               Separator(1),
                               LblMembershipErrorMsg,
                            }
                        }
                    }
            };

            // Must follow the creation of stackTop because it appends the lower panel to
            // stackTop.Children.
            SetUIContent();

            // Each handler is removed before it is added because DrawScreen runs repeatedly on the
            // same control instances; without the removal every redraw would add another
            // subscription and one tap would run the handler several times.
            EntryMembdershipID.TextChanged -= EntryMembdershipID_TextChanged;
            EntryMembdershipID.TextChanged += EntryMembdershipID_TextChanged;

            ImgClearMembership.Clicked -= ImgClearMembership_Clicked;
            ImgClearMembership.Clicked += ImgClearMembership_Clicked;

            BtnMembershipSubmit.Clicked -= BtnMembershipSubmit_Clicked;
            BtnMembershipSubmit.Clicked += BtnMembershipSubmit_Clicked;


            // Two star rows give the content three quarters of the height and the footer one
            // quarter.
            var stackFinalContent = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                                                 new RowDefinition { Height=new GridLength(0.75, GridUnitType.Star)},
                                                 new RowDefinition { Height=new GridLength(0.25, GridUnitType.Star)}
                                             },
                Children = {
                                            { stackTop, 0, 0 },
                                            { PageFooter (true), 0,1 }
                                              }
            };

            // The ScrollView lets the content scroll when it is taller than the screen.
            Content = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = stackFinalContent
            };
        }


        /// <summary>
        /// Looks up the entered number and, on success, records the result and redraws into the
        /// confirm-or-reject state. tryCount is 0 from the button and 1 when Retry repeats the
        /// call.
        /// </summary>
        async Task GetMembershipDetails(int tryCount = 0)
        {
            try
            {
                // Offline shows an alert and returns without calling Retry, so it doesn't count as
                // a failed try.
                if (!(Service.NetworkService.IsConnected()))
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                // The loading dialog is disposed when the using block ends, including when an
                // exception leaves it, so it is gone before any alert from the catch blocks.
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    // Text is read once before the await, so the organisation shown and
                    // LookedUpMembershipNumber match the number actually sent even if the entry
                    // changes during the call.
                    var lookupNumber = EntryMembdershipID.Text;
                    // Language falls back to "en" when there is no current user or its language is
                    // empty.
                    MembershipDetails = await Service.SELLATIAMobileClient.Session.GetMembershipInfo(lookupNumber, string.IsNullOrEmpty(CurrentUser?.Language) ? "en" : CurrentUser.Language, Service.LocalCache.CurrentAppVersion);

                    if (MembershipDetails != null)
                    {
                        LblOrganisationName.Text = MembershipDetails.CompanyName;
                        LookedUpMembershipNumber = lookupNumber;
                        IsOrganisationFound = true;
                        // The redraw sees the flag just set, so SetUIContent now builds the
                        // organisation panel and wires its buttons.
                        DrawScreen();
                    }
                    else
                    {
                        // A null result is treated as an invalid number and is not retried.
                        await DisplayAlert("", Phrases.Phrase_InvalidMembershipNumber, "OK");
                    }
                }
            }
            catch (SELLATIAMobileException)
            {
                // Any SDK exception from the lookup is shown as an invalid number rather than
                // retried.
                await DisplayAlert("", Phrases.Phrase_InvalidMembershipNumber, "OK");
            }
            catch (Exception ex)
            {
                // Other exceptions are retried unless their message contains the invalid-number
                // text, in which case the invalid-number alert is shown directly.
                if (ex.Message.Contains("Invalid membership number"))
                {
                    await DisplayAlert("", Phrases.Phrase_InvalidMembershipNumber, "OK");
                }
                else
                {
                    await Retry(ex, EnterYourMIDEnum.GetMembershipInfo, tryCount);
                }
            }
        }
        /// <summary>
        /// Names the operation that Retry repeats on a first failure or reports on a second.
        /// </summary>
        enum EnterYourMIDEnum
        {
            GetMembershipInfo,
            CorrectOrganisation,
            WrongOrganisation,
            CreateUserProfile
        }


        /// <summary>
        /// Builds the lower panel for the current state and rewires handlers so that only the
        /// visible panel's buttons respond. The found state detaches the no-number handler and
        /// attaches confirm and reject; the not-found state does the reverse.
        /// </summary>
        void SetUIContent()
        {
            if (!IsOrganisationFound)
            {
                stackBottomDesc = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        LblMembershipDesc,
                        BtnNoMembershipNumber
                    }
                };

                BtnThisIsWrong.Clicked -= BtnThisIsWrong_Clicked;
                BtnThisIsCorrect.Clicked -= BtnThisIsCorrect_Clicked;
                BtnNoMembershipNumber.Clicked -= BtnNoMembershipNumber_Clicked;
                BtnNoMembershipNumber.Clicked += BtnNoMembershipNumber_Clicked;

            }
            else
            {
                stackBottomDesc = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        LblConfirmYourOrganistaion,
                        LblOrganisationName,
                        LblChooseOptionDesc,
                        BtnThisIsCorrect,
                        BtnThisIsWrong
                    }
                };

                BtnNoMembershipNumber.Clicked -= BtnNoMembershipNumber_Clicked;
                BtnThisIsCorrect.Clicked -= BtnThisIsCorrect_Clicked;
                BtnThisIsCorrect.Clicked += BtnThisIsCorrect_Clicked;
                BtnThisIsWrong.Clicked -= BtnThisIsWrong_Clicked;
                BtnThisIsWrong.Clicked += BtnThisIsWrong_Clicked;

            }
            stackTop.Children.Add(stackBottomDesc);
        }

        /// <summary>
        /// Rejects the shown organisation. For a logged-in user the server login is first marked
        /// unconfirmed, and the cached flag is cleared only on an "OK" reply; a new user is sent
        /// straight on. Any other UserSource does nothing inside the dialog.
        /// </summary>
        async Task WrongOrganisation(int tryCount = 0)
        {
            try
            {
                if (!(Service.NetworkService.IsConnected()))
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    if (UserSourceEnum == UserSource.LoggedUser)
                    {
                        // Any reply other than the exact string "OK" ends in a try-again alert,
                        // not a retry.
                        if (await Service.SELLATIAMobileClient.Session.UpdateLogin(Service.LocalCache.Settings.SavedLoginEmail, Service.LocalCache.Settings.IndividualID, false, null) == "OK")
                        {
                            Service.LocalCache.Settings.CurrentUser.OrgConfirmationStatus = false;

                            NavigateToPage(new Page_UnabletoConfirmOrganisation(UserSource.LoggedUser, DomainSource.NonUniqueDomain));
                        }
                        else
                        {
                            await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                        }
                    }
                    else if (UserSourceEnum == UserSource.NewUser)
                    {
                        NavigateToPage(new Page_UnabletoConfirmOrganisation(UserSource.NewUser, DomainSource.NonUniqueDomain));
                    }
                }
            }
            catch (SELLATIAMobileException ex)
            {
                // Here both SDK and other exceptions go through Retry, unlike in the lookup.
                await Retry(ex, EnterYourMIDEnum.WrongOrganisation, tryCount);
            }
            catch (Exception ex)
            {
                await Retry(ex, EnterYourMIDEnum.WrongOrganisation, tryCount);
            }
        }

        /// <summary>
        /// Confirms the shown organisation. A new user is registered and the app's root page
        /// becomes a success page; a logged-in user has the login updated and, when needed, the
        /// profile recreated before the confirmation is cached.
        /// </summary>
        async Task CorrectOrganisation(int tryCount = 0)
        {
            try
            {
                // The entered number must match the one whose organisation is shown; otherwise
                // the lookup runs again for the current entry.
                if (EntryMembdershipID.Text != LookedUpMembershipNumber)
                {
                    BtnMembershipSubmit_Clicked(BtnMembershipSubmit, EventArgs.Empty);
                    return;
                }
                // The connectivity check comes after the number check, so a changed entry starts a
                // new lookup even while offline, and that lookup shows its own offline alert.
                if (!(Service.NetworkService.IsConnected()))
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    if (UserSourceEnum == UserSource.NewUser)
                    {

                        // Without user details there is nothing to register, so it returns without
                        // a message.
                        if (UserDetails == null)
                            return;
                        try
                        {
                            // The confirmation status and the entered number are written onto
                            // UserDetails itself before it is sent.
                            UserDetails.OrgConfirmationStatus = true;
                            UserDetails.MembershipNumber = EntryMembdershipID.Text;

                            // RegisterUser returning false is turned into an SELLATIAMobileException
                            // so it ends in the same alert path as a service error.
                            var result = await Service.SELLATIAMobileClient.Session.RegisterUser(UserDetails);

                            if (result)
                            {
                                // The login email is saved before the root page is replaced.
                                Service.LocalCache.Settings.SavedLoginEmail = UserDetails.Email;

                                //GA tracking
                                Service.AnalyticsService.Track_App_Event(AssistanceApp.Services.Analytics.EventCategory.CATEGORY_UIAction, "NOn unique Domain - User Registered");
                                var navPage = new NavigationPage(new Page_AccountSuccess(UserDetails.Email))
                                {
                                    BarTextColor = Palette._001,
                                    BarBackgroundColor = Palette._004
                                };

                                // Replacing MainPage swaps the whole navigation root instead of
                                // pushing onto the current stack.
                                Xamarin.Forms.Application.Current.MainPage = navPage;
                            }
                            else
                            {
                                throw new SELLATIAMobileException("E0000252");
                            }
                        }

                        catch (SELLATIAMobileException Ex)
                        {
                            string strErrorMsg = string.Empty;
                            // Each listed code and the default select the same registration
                            // phrase.
                            switch (Ex.ErrorCode)
                            {
                                case "E0000007":
                                    strErrorMsg = Phrases.Phrase_InvalidRegistration;
                                    break;
                                case "E0000201":
                                    strErrorMsg = Phrases.Phrase_InvalidRegistration;
                                    break;
                                default:
                                    strErrorMsg = Phrases.Phrase_InvalidRegistration;
                                    break;
                            }

                            if (!string.IsNullOrEmpty(strErrorMsg))
                            {
                                await DisplayAlert(Phrases.Phrase_Alert, strErrorMsg, Phrases.Phrase_OK);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Non-SDK errors during registration go to Retry, which calls
                            // CorrectOrganisation again from the top, including the number check
                            // and the registration.
                            await Retry(ex, EnterYourMIDEnum.CorrectOrganisation, tryCount);
                        }
                    }
                    else if (UserSourceEnum == UserSource.LoggedUser)
                    {
                        // A changed number is sent along with the confirmation; an unchanged
                        // number only marks the login as confirmed.
                        string updateLoginStatus;
                        //Update Login for change membership number
                        if (!EntryMembdershipID.Text.Equals(CurrentUser?.MembershipNumber))
                        {
                            updateLoginStatus = await Service.SELLATIAMobileClient.Session.UpdateLogin(Service.LocalCache.Settings.SavedLoginEmail, Service.LocalCache.Settings.IndividualID, true, EntryMembdershipID.Text);
                        }
                        else
                        {
                            //Update login status as confirmed
                            updateLoginStatus = await Service.SELLATIAMobileClient.Session.UpdateLogin(Service.LocalCache.Settings.SavedLoginEmail, Service.LocalCache.Settings.IndividualID, true);
                        }
                        // Only an "OK" reply continues; anything else ends with an alert and
                        // leaves the cached status unchanged.
                        if (updateLoginStatus == "OK")
                        {
                            // update audit trail service is using for telling the user has changed the membership no
                            if (!EntryMembdershipID.Text.Equals(CurrentUser?.MembershipNumber))
                            {
                                //IsCompleteProfile -->true then Call CP
                                if (IsCompleteProfile)
                                {
                                    // The complete-profile flow logs against the passed-in
                                    // profile, and the other flow logs against the current user's
                                    // profile, each with its own audit type.
                                    await InsertProfileChangeAuditLog(UserDetails.Profile, (int)ProfileChangeAuditType.UpdateLoginU1, Service.LocalCache.Settings.IndividualID);
                                }
                                else
                                {
                                    await InsertProfileChangeAuditLog(CurrentUser.Profile, (int)ProfileChangeAuditType.UpdateLoginUserAction, Service.LocalCache.Settings.IndividualID);
                                }
                            }

                            //Create User Profile if complete profile flow or change in membership no 
                            bool userProfileCreated = true;
                            // Example: a logged-in user who keeps the same number outside the
                            // complete-profile flow skips creation, keeps userProfileCreated true
                            // and goes straight to the confirmed state.
                            if (IsCompleteProfile || !EntryMembdershipID.Text.Equals(CurrentUser?.MembershipNumber))
                            {
                                userProfileCreated = await CreateUserProfile();
                            }
                            if (!userProfileCreated)
                            {
                                // CreateUserProfile has already shown its own alert or help flow,
                                // so this only stops before the organisation is marked confirmed.
                                return;
                            }

                            // The cached confirmation is set only after the server update and any
                            // profile creation have succeeded.
                            Service.LocalCache.Settings.CurrentUser.OrgConfirmationStatus = true;
                            NavigateToPage(new Page_OrganisationSuccess(UserSource.LoggedUser, ""));
                        }
                        else
                        {
                            await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                        }
                    }
                }
            }
            catch (SELLATIAMobileException ex)
            {
                // A failure here reruns the whole method, so the retry sends UpdateLogin again.
                await Retry(ex, EnterYourMIDEnum.CorrectOrganisation, tryCount);
            }
            catch (Exception ex)
            {
                await Retry(ex, EnterYourMIDEnum.CorrectOrganisation, tryCount);
            }
        }

        /// <summary>
        /// Sends a profile for the logged-in user and, when the server returns an id, syncs the
        /// session and the local cache. It returns true on success and false when it stopped with
        /// an alert or a help request; a failure after creation is not retried but files a help
        /// request and shows the login page.
        /// </summary>
        async Task<bool> CreateUserProfile(int tryCount = 0)
        {
            // Holds an exception from the steps after creation so that the help flow can run
            // outside that inner try.
            Exception error = null;
            bool resultBool = true;
            try
            {
                if (!(Service.NetworkService.IsConnected()))
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    resultBool = false;
                    return resultBool;
                }

                using (UserDialogs.Instance.Loading("", null, null, true))
                {
                    User user;
                    //if incomplete profile - update login profile
                    if (IsCompleteProfile)
                    {
                        // The complete-profile flow starts from CurrentUser and overlays the
                        // passed-in profile, the email as user name and the entered number.
                        user = CurrentUser;
                        user.UserName = CurrentUser.Email;
                        user.Profile = UserDetails.Profile;
                        user.MembershipNumber = EntryMembdershipID.Text;
                    }
                    else
                    {
                        // Otherwise a new User carries the number and device details, and copies
                        // the email and selected profile fields from CurrentUser when they are
                        // present.
                        user = new User
                        {
                            MembershipNumber = EntryMembdershipID.Text,
                            DeviceId = Service.LocalCache.Settings.DeviceId,
                            Model = Service.LocalCache.PhoneModel,
                            OsVersion = App.XDevice.FirmwareVersion,
                            AppVersion = Service.LocalCache.CurrentAppVersion
                        };
                        if (CurrentUser != null)
                        {
                            if (!string.IsNullOrEmpty(CurrentUser.Email))
                            {
                                user.Email = CurrentUser.Email;
                                user.UserName = CurrentUser.Email;

                            }
                            if (CurrentUser.Profile != null)
                            {
                                user.Profile.FirstName = CurrentUser.Profile.FirstName;
                                user.Profile.LastName = CurrentUser.Profile.LastName;
                                user.Profile.MobileNumberCountryCode = CurrentUser.Profile.MobileNumberCountryCode;
                                user.Profile.MobileNumber = CurrentUser.Profile.MobileNumber;
                                user.Profile.EmailAddress = CurrentUser.Profile.EmailAddress;
                                user.Profile.CountryOfResidence = CurrentUser.Profile.CountryOfResidence;
                                user.Profile.OptInToLocationTracking = CurrentUser.Profile.OptInToLocationTracking;
                            }
                        }
                    }

                    //For Update Login - updating membershipinfo
                    if (MembershipDetails != null)
                    {
                        // The lookup result is attached only when one exists; otherwise the user
                        // is sent without a Membership.
                        user.Membership = MembershipDetails;
                    }

                    // A null or empty id counts as failure and shows the profile-failed alert.
                    var userID = await Service.SELLATIAMobileClient.Session.CreateUserProfileForLoggedInUser(user);
                    if (!string.IsNullOrEmpty(userID))
                    {
                        try
                        {
                            // The session gets the new number before the profile is read back from
                            // the cache service.
                            Service.SELLATIAMobileClient.Session.SetMembershipNumber(EntryMembdershipID.Text);

                            //Saving the user from server to the local cache
                           
                            var profile = await Service.LocalCache.GetUserProfile();
                            // The audit type follows the flow: complete-profile logs
                            // UserDetails.Profile, otherwise CurrentUser.Profile is logged.
                            if (IsCompleteProfile)
                            {
                                
                                    await InsertProfileChangeAuditLog(UserDetails.Profile, (int)ProfileChangeAuditType.CreateUserProfileU1, Service.LocalCache.Settings.IndividualID);
                             }
                            else
                            {
                                await InsertProfileChangeAuditLog(CurrentUser.Profile, (int)ProfileChangeAuditType.CreateUserProfileUserAction, Service.LocalCache.Settings.IndividualID);
                            }
                            // The cached user receives the fetched profile, the lookup result and
                            // the entered number, and is then saved.
                            var local_user = Service.LocalCache.CurrentUser;
                            local_user.Profile = profile;
                            local_user.Membership = MembershipDetails;
                            local_user.MembershipNumber = EntryMembdershipID.Text;

                            await Service.LocalCache.SetCurrentUser(local_user);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }

                        if (error != null)
                        {
                            try
                            {
                                // The profile exists on the server but the local sync failed, so
                                // the user is told and a help request is filed with name,
                                // organisation, number, device data and location.
                                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_OnlineSupportForProfileDesc, Phrases.Phrase_OK);

                                // The location falls back to the page's CurrentLocation; when both
                                // are null, both coordinates are sent as the not-available
                                // constant.
                                var gps = user.CurrentLocation ?? CurrentLocation;

                                var description = "Please reach out to the App user " +
                                    user.Profile.FirstName +
                                    " " +
                                    user.Profile.LastName +
                                    " within 24 hours to resolve  their profile issue. The user is currently mapped to " +
                                    user.Membership.CompanyName +
                                    " under membership ID " +
                                    user.MembershipNumber +
                                    " they were not able to confirm their organization. To help you with the resolution here is some additional information gathered for the request.";

                                // The country name is looked up only for a positive code; zero or
                                // a negative code sends the not-available constant.
                                string userCountry = user.Profile.CountryOfResidence > 0 ? Service.LocalCache.GetCountry(user.Profile.CountryOfResidence).CountryName : Constants.InfoNotAvailable;
                                var fileNumber = await Service.SELLATIAMobileClient.Session.GetHelp(9, user.Profile.FirstName +
                                    " " +
                                    user.Profile.LastName, user?.Membership != null ? user.Membership.CompanyName : Constants.InfoNotAvailable, description, user.Email, Service.LocalCache.PhoneModel, App.XDevice.FirmwareVersion, Service.LocalCache.CurrentAppVersion, 1, user.MembershipNumber, user != null ? user.Locale : "en", user.Profile.MobileNumber, userCountry, gps != null ? gps.Latitude.ToString() : Constants.InfoNotAvailable, gps != null ? gps.Longitude.ToString() : Constants.InfoNotAvailable);

                                // A positive file number means the request was accepted and the
                                // user is returned to the login page; otherwise a try-again alert
                                // is shown.
                                if (fileNumber > 0)
                                {
                                    App.IsShowLogin = false;

                                    App.ShowLoginPage();
                                }
                                else
                                {
                                    await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogException(ex, "Exception while sending email to OH for Profile Not Found");
                                await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                            }
                            // Every outcome of the help flow returns false, so CorrectOrganisation
                            // stops before confirming.
                            return false;
                        }
                    }
                    else
                    {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ProfileCreatedFail, Phrases.Phrase_OK);
                        resultBool = false;
                    }
                }
            }
            catch (SELLATIAMobileException Ex)
            {
                // Only this one code shows the profile-failed alert; any other SDK code returns
                // false with no message.
                switch (Ex.ErrorCode)
                {
                    case "E0000201":
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ProfileCreatedFail, Phrases.Phrase_OK);
                        break;
                }
                resultBool = false;
            }
            catch (Exception ex)
            {
                // The first failure is retried once and the retry outcome is returned to the
                // caller. A second failure returns false.
                ProfileRetryResult = false;
                await Retry(ex, EnterYourMIDEnum.CreateUserProfile, tryCount);
                resultBool = ProfileRetryResult;
            }

            return resultBool;
        }
        /// <summary>
        /// Counts tries through the argument rather than a field. An action first called with 0
        /// fails, Retry makes the count 1, shows an alert and reruns the action with 1; if that
        /// also fails, Retry makes it 2 and only reports through DefaultErrorHandle. Because each
        /// tap starts again at 0, every user action gets at most one automatic retry.
        /// </summary>
        async Task Retry(Exception ex, EnterYourMIDEnum enterYourMIDEnum, int tryCount)
        {
            tryCount++;
            if (tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                switch (enterYourMIDEnum)
                {
                    case EnterYourMIDEnum.CorrectOrganisation:
                        {
                            await CorrectOrganisation(tryCount);
                            break;
                        }
                    case EnterYourMIDEnum.WrongOrganisation:
                        {
                            await WrongOrganisation(tryCount);
                            break;
                        }
                    case EnterYourMIDEnum.GetMembershipInfo:
                        {
                            await GetMembershipDetails(tryCount);
                            break;
                        }
                    case EnterYourMIDEnum.CreateUserProfile:
                        {
                            // The result is stored in ProfileRetryResult because Retry itself
                            // returns no value.
                            ProfileRetryResult = await CreateUserProfile(tryCount);
                            break;
                        }
                }
            }
            else if (tryCount > 1)
            {
                var sEventName = string.Empty;
                switch (enterYourMIDEnum)
                {
                    case EnterYourMIDEnum.CorrectOrganisation:
                        {
                            sEventName = "Enter MID - Error on correcting organisation";
                            break;
                        }
                    case EnterYourMIDEnum.WrongOrganisation:
                        {
                            sEventName = "Enter MID - Error on Wrong Organisation";
                            break;
                        }
                    case EnterYourMIDEnum.GetMembershipInfo:
                        {
                            sEventName = "Enter MID - Error while getting membership details";
                            break;
                        }
                    case EnterYourMIDEnum.CreateUserProfile:
                        {
                            sEventName = "Enter MID - Error on creating profile";
                            break;
                        }
                }
                // A second failure is passed to DefaultErrorHandle with the operation's event
                // name, and nothing is rerun.
                DefaultErrorHandle(ex, sEventName, "");
            }
        }
        /// <summary>
        /// Builds an audit record of a membership-number change, from CurrentUser's stored number
        /// to the entered one, with before and after texts chosen by the audit type, and sends it.
        /// A false reply or an exception is only logged, so audit problems don't interrupt
        /// confirmation or profile creation.
        /// </summary>
        async Task InsertProfileChangeAuditLog(UserProfile profile, int updateTypeId, string profileID)
        {
            try
            {
                 var profileChangeLog = new ProfileChangeLog
                {
                    DeviceId = Service.LocalCache.Settings.DeviceId,
                    IndividualID = profileID,
                    UpdateTypeId = updateTypeId,
                    Email = profile.EmailAddress,
                    FromMembershipNumber = CurrentUser.MembershipNumber,
                    ToMembershipNumber = EntryMembdershipID.Text
                };

                // The two login-update types format both numbers into their texts. Of the
                // profile-creation types, only the user-action one formats the new number, and the
                // complete-profile one uses fixed phrases. Any other type id leaves both texts
                // unset.
                if (updateTypeId == (int)ProfileChangeAuditType.UpdateLoginU1)
                {
                    profileChangeLog.InitialValue = string.Format(Phrases.Phrase_UpdateLoginMembershipNumberChangeU1Initial, profileChangeLog.FromMembershipNumber);
                    profileChangeLog.UpdatedValue = string.Format(Phrases.Phrase_UpdateLoginMembershipNumberChangeU1Updated, profileChangeLog.ToMembershipNumber);
                }
                else if (updateTypeId == (int)ProfileChangeAuditType.UpdateLoginUserAction)
                {
                    profileChangeLog.InitialValue = string.Format(Phrases.Phrase_UpdateLoginMembershipNumberChangeUserActionInitial, profileChangeLog.FromMembershipNumber);
                    profileChangeLog.UpdatedValue = string.Format(Phrases.Phrase_UpdateLoginMembershipNumberChangeUserActionUpdated, profileChangeLog.ToMembershipNumber);
                }
                else if (updateTypeId == (int)ProfileChangeAuditType.CreateUserProfileU1)
                {
                    profileChangeLog.InitialValue = Phrases.Phrase_CreateUserProfileU1Initial;
                    profileChangeLog.UpdatedValue = Phrases.Phrase_CreateUserProfileU1Updated;
                }
                else if (updateTypeId == (int)ProfileChangeAuditType.CreateUserProfileUserAction)
                {
                    profileChangeLog.InitialValue = Phrases.Phrase_CreateUserProfileUserActionInitial;
                    profileChangeLog.UpdatedValue = string.Format(Phrases.Phrase_CreateUserProfileUserActionUpdated, profileChangeLog.ToMembershipNumber);
                }

                var res = await Service.SELLATIAMobileClient.Session.InsertProfileChangeAuditLog(profileChangeLog);
                if (!res)
                {
                    LogManager.LogException("insertProfileChangesAuditLog - Unable to insert profile changes audit log during user profile creation");
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "Exception for insertProfileChangesAuditLog during user profile creation");
            }
        }
    }
}
