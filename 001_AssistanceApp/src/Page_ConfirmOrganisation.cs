/*
 * Shows the organisation linked to the user's membership and records whether the user accepts it.
 * For a new user, accepting completes registration; for a signed-in user, either answer updates
 * the login. OnAppearing rebuilds the layout through DrawScreen, and each of the two buttons
 * starts CorrectCompany or WrongCompany without awaiting it. The branch each handler takes depends
 * on isCalledFrom, which is fixed in the constructor. For a signed-in user with IsCompleteProfile
 * set, CorrectCompany also creates the profile through CreateUserProfile. Exceptions these three
 * methods do not handle inline go to RetryConfirmOrg, which reruns the failed action once and
 * passes a second failure to DefaultErrorHandle.
 */
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Model;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using AssistanceApp.Enums;

namespace AssistanceApp
{
    public class Page_ConfirmOrganisation : Page_Base
    {
        private Label lblCompanyName;
        private CustomButton btnCorrectCompany;
        private CustomButton btnWrongCompany;
        /// <summary>
        /// Selects the branch in CorrectCompany and WrongCompany. A value other than NewUser or
        /// LoggedUser makes both handlers do nothing after the connectivity check.
        /// </summary>
        private UserSource isCalledFrom;
        /// <summary>
        /// Holds the result of a retried profile creation. RetryConfirmOrg writes it and
        /// CreateUserProfile reads it back, because RetryConfirmOrg itself returns no value.
        /// </summary>
        private bool profileRetryResult;
        /// <summary>
        /// Tells RetryConfirmOrg which action to run again.
        /// </summary>
        private enum ConfirmOrgEnum
        {
            CorrectOrganisation,
            WrongOrganisation,
            CeateUserProfile
        }

        /// <summary>
        /// Supplies the company name shown on screen and, for a new user, the object sent to
        /// RegisterUser. DrawScreen reads userDetails.Membership.CompanyName, so a caller must pass
        /// a user with Membership set even though the parameter defaults to null.
        /// </summary>
        private User userDetails;
        private bool IsCompleteProfile;    // User and Profile object are created in the same page when this flag is true.
        /// <summary>
        /// Only stores its arguments and sets the background; the layout is built later, in
        /// OnAppearing.
        /// </summary>
        public Page_ConfirmOrganisation(UserSource isCalledFrom = UserSource.NewUser, User user = null, bool _isCompleteProfile = false)
        {
            this.isCalledFrom = isCalledFrom;
            userDetails = user;
            SubscribeToLanguageChange();
            BackgroundColor = Palette._004;
            IsCompleteProfile = _isCompleteProfile;
        }

        /// <summary>
        /// The whole layout is rebuilt each time the page appears, for example when returning from
        /// a pushed page. Each rebuild creates new label and button instances, and the fields then
        /// point to these new instances. DrawScreen runs after base.OnAppearing and before
        /// CheckForLocalSupported.
        /// </summary>
        protected override void OnAppearing()
        {
            Service.LocalCache.SetAssistanceCenter();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            base.OnAppearing();
            DrawScreen();
            CheckForLocalSupported();
        }

        /// <summary>
        /// Builds a single vertical stack inside a ScrollView so the content can scroll on short
        /// screens. From top to bottom it holds the title, the caption, the company name, the two
        /// buttons and the footer.
        /// </summary>
        protected override void DrawScreen()
        {
            ShowNavBar(false);

            // Stored in a field because CorrectCompany passes lblCompanyName.Text on to
            // Page_OrganisationSuccess, so that value is whatever DrawScreen last set.
            lblCompanyName = new Label
            {
                Text = userDetails.Membership.CompanyName,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Palette._001,
                FontSize = 22,
                FontFamily = "Gotham-Bold",
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            var contentStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(30, 30, 30, 30),
                BackgroundColor = Palette._004,
                Children =
                {
                    new StackLayout
                    {
                        Padding = new Thickness(0,0,0,35),
                        Children =
                        {
                            new Label
                            {
                                Text = Phrases.Phrase_ConfirmYourOrganisation,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Palette._001,
                                FontSize = 20,
                                FontFamily = "Gotham-Bold"
                            }
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0,0,0,15),
                        Children =
                        {
                            new Label
                            {
                                Text = Phrases.Phrase_ConfirmYourOrganisationCaption,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Palette._001,
                                HorizontalTextAlignment = TextAlignment.Center,
                                LineBreakMode = LineBreakMode.WordWrap,
                                FontSize = 14,
                                FontFamily = "Gotham-Book"
                            }
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0,0,0,0),
                        Children =
                        {
                            new Label
                            {
                                HeightRequest = 22,
                                Text = Phrases.Phrase_YourOrganisationIs + ":",
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Palette._001,
                                FontSize = 14,
                                FontFamily = "Gotham-Book"
                            },
                            lblCompanyName
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0,40,0,15),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            SubmitCorrectCompany(),
                            SubmitWrongCompany()
                        }
                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0, 35, 0, 0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            PageFooter()
                        }
                    }
                }
            };

            // The ScrollView wraps the stack so that word-wrapped labels never push the buttons
            // out of reach.
            var content = new ScrollView
            {
                Content = contentStack,
                Orientation = ScrollOrientation.Vertical
            };


            Content = content;
        }

        /// <summary>
        /// Creates the accept button and stores it in btnCorrectCompany, then returns it so
        /// DrawScreen can place it inline in the layout.
        /// </summary>
        private CustomButton SubmitCorrectCompany()
        {
            btnCorrectCompany = new CustomButton
            {
                Text = Phrases.Phrase_CorrectOrganisation,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Margin = new Thickness(0, 0, 0, 10),
                WidthRequest = 250
            };

            // The click handler starts CorrectCompany with tryCount 0 and returns at once; the
            // task is passed to FireAndForgetSafeAsync rather than awaited.
            btnCorrectCompany.Clicked += (sender, e) => TaskErrorHandler.FireAndForgetSafeAsync(CorrectCompany());

            return btnCorrectCompany;
        }

        /// <summary>
        /// tryCount is 0 for a user click and 1 when RetryConfirmOrg runs the method again.
        /// RetryConfirmOrg uses this count to decide whether to retry or give up.
        /// </summary>
        private async Task CorrectCompany(int tryCount = 0)
        {
            try
            {
                // When there is no connection, the user is alerted and the method returns before
                // any loading indicator or server call. This path does not count as a failure, so
                // no retry happens.
                if (!Service.NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                // The loading indicator is closed when this using block ends. That includes an
                // exception escaping to the outer catches.
                using (UserDialogs.Instance.Loading(""))
                {
                    // A new user is registered here with the confirmation flag already set.
                    // Exceptions are caught inside this branch, so only the LoggedUser branch
                    // reaches the outer catches.
                    if (isCalledFrom == UserSource.NewUser)
                    {
                        try
                        {
                            // Set before RegisterUser so the server receives the confirmation
                            // together with the registration.
                            userDetails.OrgConfirmationStatus = true;
                            var isRegistered = await Service.SELLATIAMobileClient.Session.RegisterUser(userDetails);
                            if (isRegistered)
                            {
                                // The email is saved before switching pages, so it stays available
                                // for a later sign-in.
                                Service.LocalCache.Settings.SavedLoginEmail = userDetails.Email;
                                Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Unique Domain - User Registered");
                                var accountSuccessNavigation = new NavigationPage(new Page_AccountSuccess(userDetails.Email))
                                {
                                    BarTextColor = Palette._001,
                                    BarBackgroundColor = Palette._004
                                };
                                // Replaces the whole navigation root instead of pushing a page, so
                                // the user cannot go back to this page after registering.
                                Application.Current.MainPage = accountSuccessNavigation;
                            }
                            else
                            {
                                // A false result from RegisterUser is turned into an SDK
                                // exception. It is caught just below and shows the same alert as a
                                // rejected registration.
                                throw new SELLATIAMobileException("E0000252");
                            }
                        }
                        catch (SELLATIAMobileException ex)
                        {
                            string strErrorMsg = string.Empty;
                            // Every case, including default, assigns the same message, so the
                            // alert below is shown for any SDK error code.
                            switch (ex.ErrorCode)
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
                                await DisplayAlert(Phrases.Phrase_AlertBoxHeader, strErrorMsg, Phrases.Phrase_OK);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Non-SDK failures during registration retry the whole CorrectCompany
                            // call. That rerun is awaited while this method's loading scope is
                            // still open.
                            await RetryConfirmOrg(ex, ConfirmOrgEnum.CorrectOrganisation, tryCount, "Yes this is my Org button Click: " + isCalledFrom.ToString() + " - Error on Page Confirm Organisation");
                        }

                    }
                    else if (isCalledFrom == UserSource.LoggedUser)
                    {
                        // A signed-in user is identified by the email and IndividualID kept in
                        // local settings. UpdateLogin is sent true to record acceptance.
                        var email = Service.LocalCache.Settings.SavedLoginEmail;
                        var individualId = Service.LocalCache.Settings.IndividualID;
                        string status = await Service.SELLATIAMobileClient.Session.UpdateLogin(email, individualId, true);
                        // Only the exact string "OK" counts as success; any other status shows the
                        // generic help alert.
                        if (status == "OK")
                        {
                            // Starts true so that a page without IsCompleteProfile goes straight
                            // on. With the flag set, the result of CreateUserProfile decides
                            // whether to go on.
                            bool isUpdateUserProfile = true;
                            if (IsCompleteProfile)
                            {
                                isUpdateUserProfile = await CreateUserProfile();
                            }
                            if(isUpdateUserProfile){
                                // The cached flag changes only after the server accepted the
                                // update and any profile creation succeeded.
                                Service.LocalCache.Settings.CurrentUser.OrgConfirmationStatus = true;
                                await Navigation.PushAsync(new Page_OrganisationSuccess(UserSource.LoggedUser, lblCompanyName.Text));
                            }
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
                // Reached from the LoggedUser branch or from opening the loading indicator. Both
                // catches pass the same action to RetryConfirmOrg and differ only in the logged
                // message.
                await RetryConfirmOrg(ex, ConfirmOrgEnum.CorrectOrganisation, tryCount, "Yes this is my Org button Click: " + isCalledFrom.ToString() + " - SELLATIA Mobile Exception on Page Confirm Organisation");
            }
            catch (Exception ex)
            {
                await RetryConfirmOrg(ex, ConfirmOrgEnum.CorrectOrganisation, tryCount, "Yes this is my Org button Click: " + isCalledFrom.ToString() + " - Error on Page Confirm Organisation");
            }
        }

        /// <summary>
        /// Returns false when offline, when no profile ID comes back, when the follow-up steps
        /// fail, or on an SDK exception. Other exceptions return the result of the one retry. Only
        /// a full success returns true.
        /// </summary>
        private async Task<bool> CreateUserProfile(int tryCount = 0)
        {
            Exception createProfilingException = null;
            bool resultBool = true;
            try
            {
                if (!Service.NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    resultBool = false;
                    return resultBool;
                }
                using (UserDialogs.Instance.Loading(""))
                {
                    // Attaches the profile entered for userDetails to CurrentUser before sending
                    // it. This assignment changes the object CurrentUser returns.
                    User user = CurrentUser;
                    user.Profile = userDetails.Profile;

                    // Create User profile and get the profileID
                    string profileID = await Service.SELLATIAMobileClient.Session.CreateUserProfileForLoggedInUser(user); ;
                    // An empty or null profile ID means creation failed. In that case only an
                    // alert is shown, with no support fallback.
                    if (!string.IsNullOrEmpty(profileID))
                    {
                        try
                        {
                            // The profile is fetched again after creation and written into the
                            // cached current user. Any exception in these steps starts the support
                            // request below instead of failing the whole method.
                            var profileDetails = await Service.LocalCache.GetUserProfile();
                            await InsertProfileChangeAuditLog(userDetails.Profile, (int)ProfileChangeAuditType.CreateUserProfileU1, Service.LocalCache.Settings.IndividualID);
                            var profileUser = Service.LocalCache.CurrentUser;
                            profileUser.Profile = profileDetails;
                            await Service.LocalCache.SetCurrentUser(profileUser);
                        }
                        catch (Exception ex)
                        {
                            createProfilingException = ex;
                        }
                        // The profile exists on the server but the local follow-up failed. The
                        // user is told, and a help request is sent so support can contact them.
                        if (createProfilingException != null)
                        {
                            try
                            {

                                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_OnlineSupportForProfileDesc, Phrases.Phrase_OK);
                                // Prefers the location stored on CurrentUser and falls back to the
                                // page's CurrentLocation. When both are null, the coordinates
                                // below are reported as Constants.InfoNotAvailable.
                                LocationGeoPoint currentUserLocation = CurrentUser.CurrentLocation == null ? CurrentLocation : CurrentUser.CurrentLocation;

                                string emailBody = "Please reach out to the App user " + user.Profile.FirstName + " " + user.Profile.LastName + " within 24 hours to resolve  their profile issue." +
                                " The user is currently mapped to " + user.Membership.CompanyName + " under membership ID " + user.MembershipNumber + " they were not able to confirm their organization." +
                                " To help you with the resolution here is some additional information gathered for the request.";

                                // A CountryOfResidence of 0 or less means no country was chosen,
                                // so no lookup is made and the placeholder text is used.
                                string userCountry = user.Profile.CountryOfResidence > 0 ? Service.LocalCache.GetCountry(user.Profile.CountryOfResidence).CountryName : Constants.InfoNotAvailable;
                                int emailSuccess = await Service.SELLATIAMobileClient.Session.GetHelp(9, user.Profile.FirstName + " " + user.Profile.LastName,
                                     user?.Membership != null ? user.Membership.CompanyName : Constants.InfoNotAvailable,
                                     emailBody, user.Email, Service.LocalCache.PhoneModel, App.XDevice.FirmwareVersion,
                                     Service.LocalCache.CurrentAppVersion, 1, user.MembershipNumber, user != null ? user.Locale : "en",
                                     user.Profile.MobileNumber, userCountry,
                                     currentUserLocation != null ? currentUserLocation.Latitude.ToString() : Constants.InfoNotAvailable,
                                     currentUserLocation != null ? currentUserLocation.Longitude.ToString() : Constants.InfoNotAvailable);

                                // A result greater than 0 counts as a sent request. The app then
                                // clears App.IsShowLogin and shows the login page; otherwise the
                                // user is asked to try again.
                                if (emailSuccess > 0)
                                {
                                    App.IsShowLogin = false;
                                    App.ShowLoginPage();
                                }
                                else
                                {
                                    await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK); ;
                                }
                                
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogException(ex, "Exception while sending email to OH for Profile Not Found", null);
                                await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                            }
                            // Every path through the support fallback reports failure, so
                            // CorrectCompany neither sets the confirmation flag nor navigates.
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
            catch (SELLATIAMobileException ex)
            {
                // Only one error code gets an alert; any other SDK error fails silently, apart
                // from the false result.
                switch (ex.ErrorCode)
                {
                    case "E0000201":
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_ProfileCreatedFail, Phrases.Phrase_OK);
                        break;
                    default:
                        break;
                }
                resultBool = false;
            }
            catch (Exception ex)
            {
                // Reset before the retry: if the retry path ends in DefaultErrorHandle, nothing
                // writes the field again and the result stays false. For example, a first failure
                // with tryCount 0 retries with tryCount 1. A second failure moves the count to 2,
                // ends in DefaultErrorHandle, and returns false.
                profileRetryResult = false;
                await RetryConfirmOrg(ex, ConfirmOrgEnum.CeateUserProfile, tryCount, "Confirm Org. - Error on creating profile");
                resultBool = profileRetryResult;
            }

            return resultBool;
        }

        /// <summary>
        /// Records a profile-creation audit entry on the server. Any failure is only logged, so it
        /// never reaches CreateUserProfile's support fallback.
        /// </summary>
        async private Task InsertProfileChangeAuditLog(SELLATIA.MobileSDK.Model.UserProfile profile,
            int updateTypeId,
            string profileID)
        {
            // Audit log for profile
            try
            {
                // With no membership number on the current user, no entry is written.
                if (!string.IsNullOrEmpty(CurrentUser.MembershipNumber))
                {
                    // An empty FromMembershipNumber marks this as a first assignment; the entry
                    // records a move from no membership to the current one.
                    SELLATIA.MobileSDK.Model.ProfileChangeLog profileChangeLog =
                            new SELLATIA.MobileSDK.Model.ProfileChangeLog
                            {
                                DeviceId = Service.LocalCache.Settings.DeviceId,
                                IndividualID = profileID,
                                UpdateTypeId = updateTypeId,
                                Email = profile.EmailAddress,
                                FromMembershipNumber = "",
                                ToMembershipNumber = CurrentUser.MembershipNumber
                            };

                    profileChangeLog.InitialValue = Phrases.Phrase_CreateUserProfileU1Initial;
                    profileChangeLog.UpdatedValue = Phrases.Phrase_CreateUserProfileU1Updated;
                    var isProfileChangeAuditLogInserted =
                        await Service.SELLATIAMobileClient.Session.InsertProfileChangeAuditLog(profileChangeLog);

                    // A false result is logged without an exception object; the method still
                    // returns normally.
                    if (!isProfileChangeAuditLogInserted)
                        LogManager.LogException(
                            "insertProfileChangesAuditLog - Unable to insert profile changes audit log during user profile creation"
                          );
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex,
                    "Exception for insertProfileChangesAuditLog during user profile creation",
                    null
                 );
            }
        }

        /// <summary>
        /// Creates the reject button and stores it in btnWrongCompany. It is built like the accept
        /// button but uses a different background.
        /// </summary>
        private CustomButton SubmitWrongCompany()
        {
            btnWrongCompany = new CustomButton
            {
                Text = Phrases.Phrase_WrongOrganisation,
                HeightRequest = 36,
                BorderRadius = 18,
                BackgroundColor = Palette._MediumBlue,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                Margin = new Thickness(0, 0, 0, 10),
                WidthRequest = 250
            };

            // Like the accept button, the handler starts WrongCompany with tryCount 0 and does not
            // await it.
            btnWrongCompany.Clicked += (sender, e) => TaskErrorHandler.FireAndForgetSafeAsync(WrongCompany());
            return btnWrongCompany;
        }

        /// <summary>
        /// Follows the same connectivity check, loading indicator and retry pattern as
        /// CorrectCompany, but records rejection.
        /// </summary>
        private async Task WrongCompany(int tryCount = 0)
        {
            try
            {
                if (!Service.NetworkService.IsConnected())
                {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }

                using (UserDialogs.Instance.Loading(""))
                {
                    // A signed-in user's rejection is sent to the server with false, and the
                    // cached flag changes only if the status is "OK".
                    if (isCalledFrom == UserSource.LoggedUser)
                    {
                        var email = Service.LocalCache.Settings.SavedLoginEmail;
                        var individualId = Service.LocalCache.Settings.IndividualID;
                        string status = await Service.SELLATIAMobileClient.Session.UpdateLogin(email, individualId, false);
                        if (status == "OK")
                        {
                            Service.LocalCache.Settings.CurrentUser.OrgConfirmationStatus = false;
                            await Navigation.PushAsync(new Page_UnabletoConfirmOrganisation(UserSource.LoggedUser, DomainSource.UniqueDomain));
                        }
                        else
                        {
                            await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
                        }
                    }
                    else if (isCalledFrom == UserSource.NewUser)
                    {
                        await Navigation.PushAsync(new Page_UnabletoConfirmOrganisation(UserSource.NewUser, DomainSource.UniqueDomain));
                    }
                }
            }
            catch (SELLATIAMobileException ex)
            {
                // Either exception type retries WrongCompany once through RetryConfirmOrg; only
                // the logged message differs.
                await RetryConfirmOrg(ex, ConfirmOrgEnum.WrongOrganisation, tryCount, "No, this is my Org button Click: " + isCalledFrom.ToString() + " - SELLATIA Mobile Exception on Page Confirm Organisation");
            }
            catch (Exception ex)
            {
                await RetryConfirmOrg(ex, ConfirmOrgEnum.WrongOrganisation, tryCount,"No, this is my Org button Click: " + isCalledFrom.ToString() + " - Error on Page Confirm Organisation");
            }
        }

        /// <summary>
        /// Runs the failed action once more. A call with tryCount 0 becomes 1: an alert is shown
        /// and the action is rerun with 1. If that rerun fails again, the count becomes 2 and
        /// DefaultErrorHandle receives the exception and message. No third attempt is ever made.
        /// </summary>
        private async Task RetryConfirmOrg(Exception ex, ConfirmOrgEnum pageErrorEnum, int tryCount, string errorMsg)
        {
            tryCount = tryCount + 1;
            // The alert is awaited before the rerun, so the user dismisses it first.
            if(tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                switch (pageErrorEnum)
                {
                    case ConfirmOrgEnum.CorrectOrganisation:
                        await CorrectCompany(tryCount);
                        break;
                    case ConfirmOrgEnum.WrongOrganisation:
                        await WrongCompany(tryCount);
                        break;
                    case ConfirmOrgEnum.CeateUserProfile:
                        // The bool returned by the retried profile creation is kept so the
                        // caller can report it after this method returns.
                        profileRetryResult = await CreateUserProfile(tryCount);
                        break;
                    default:
                        break;
                }
            }
            else if (tryCount > 1)
            {
                // The second failure is handed to DefaultErrorHandle with the message built by the
                // caller. The retried action's own result is not reported here.
                DefaultErrorHandle(ex, errorMsg);
            }
        }
    }
}
