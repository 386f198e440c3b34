/*
 * Lets the user pick a security question and enter a matching answer. Depending on which
 * constructor built the page, it then either sets the question for the first time, storing the PIN
 * passed in, or updates an existing one. Every constructor draws the screen. Every time the page
 * appears, it fetches the question list from the SELLATIA session into the picker; on the update
 * page it then refreshes the profile and preselects the user's current question. Submit validates
 * all three fields and calls SetSecurityQuestion or UpdateSecurityQuestion; on success it writes
 * the lowercased answer and the question to the local cache before navigating away.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AssistanceApp.Enums;
using AssistanceApp.Services;
using Analytics = AssistanceApp.Services.Analytics;
using Xamarin.Forms;

namespace AssistanceApp {
    public class Page_SecurityQuestion : Page_Base {

        /// <summary>
        /// True only when the page is built through the bool constructor with true. It switches
        /// submit to the update path and enables preselecting the current question.
        /// </summary>
        bool isUpdatePage;

        Label lblPageCaption;

        Entry entryAnswer;
        Label lblAnswerHeader;
        Label lblAnswerMsg;

        Entry entryConfirmAnswer;
        Label lblConfirmAnswerHeader;
        Label lblConfirmAnswerMsg;

        Switch switTouchId;
        Image imgTouchId;
        Label lblTouchId;

        Label lblSecurityQuestionHeader;
        Label lblSecurityQuestionMsg;
        BindablePicker expickerSecurityQuestion;
        /// <summary>
        /// Null until GetSercurityQuestions succeeds. It is the picker's items source and the list
        /// that submit searches for the selected question type.
        /// </summary>
        List<SELLATIA.MobileSDK.Model.SecurityQuestion> lstSecurityQuestion { get; set; }

        /// <summary>
        /// Stays empty unless the string constructor supplies it; the create path hands it to
        /// StorePIN together with the individual ID.
        /// </summary>
        string pin = string.Empty;

        /// <summary>
        /// With this constructor isUpdatePage stays false, so submit takes the create path and
        /// passes an empty PIN to StorePIN.
        /// </summary>
        public Page_SecurityQuestion() : base(Phrases.PAGE_TITLE_CreateSecurityPin) {
            SubscribeToLanguageChange();
            DrawScreen();
        }

        /// <summary>
        /// Create flow that carries a PIN chosen before this page was shown.
        /// </summary>
        public Page_SecurityQuestion(string setPin) : base(Phrases.PAGE_TITLE_CreateSecurityPin) {
            SubscribeToLanguageChange();
            pin = setPin;
            DrawScreen();
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, not this one, so this
        /// overload runs only with an explicit bool. It passes no title to the base constructor and
        /// sets Title itself instead.
        /// </summary>
        public Page_SecurityQuestion(bool isUpdateQuestion = false) {
            SubscribeToLanguageChange();
            this.Title = Phrases.Phrase_Title_UpdateSecurityQuestion;
            isUpdatePage = isUpdateQuestion;
            DrawScreen();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            // The task is not awaited, so OnAppearing returns at once while the fetch reports its
            // own failures; each appearance fetches and reloads the list again.
            GetSercurityQuestions().ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the overlay and loads the questions for CurrentUser.UserName into the picker.
        /// Whatever happens, the finally block then runs the preselection step and hides the
        /// overlay.
        /// </summary>
        async Task GetSercurityQuestions() {
            try {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                // The early return still passes through finally, so preselection runs with the
                // list left as it was, which is null on a first appearance.
                if (!Service.NetworkService.IsConnected()) {
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                    return;
                }
                lstSecurityQuestion = await Service.SELLATIAMobileClient.Session.GetSecurityQuestion(CurrentUser.UserName);
                expickerSecurityQuestion.ItemsSource = lstSecurityQuestion;
            } catch (SELLATIA.MobileSDK.SELLATIAMobileException mex) {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                string message = "";
                // Only error code E0000007 fills the message from ErrorSummary; for any other code
                // the alert is shown with an empty message.
                switch (mex.ErrorCode) {
                    case "E0000007":
                        message = mex.ErrorSummary;
                        break;
                }
                await DisplayAlert(Phrases.Phrase_Alert, message, Phrases.Phrase_OK);
            } catch (Exception ex) {
                LogManager.ShowDebug(ex.ToString());
            } finally {
                // Runs after success and failure alike, so the picker always gets a selected
                // index. That method shows and hides the overlay itself before this outer
                // HideLoading.
                await GetUpdatedSercurityQuestionAsync();
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Refreshes the cached user's profile on the update page, then chooses which picker entry
        /// is shown as selected.
        /// </summary>
        async Task GetUpdatedSercurityQuestionAsync() {
            try {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                // Both checks must pass; on the create page, or when offline, the profile already
                // in the cache is used as it is.
                if (Service.NetworkService.IsConnected()  && isUpdatePage) {
                        // The remote profile is fetched only when a profile is already cached and
                        // UserHasProfile is set.
                        if (Service.LocalCache.CurrentUser.Profile != null && Service.LocalCache.UserHasProfile) {
                            var user = Service.LocalCache.CurrentUser;
                        var userProfile = await Service.SELLATIAMobileClient.Session.GetUserProfile(Service.LocalCache.CurrentUser.MembershipNumber, Service.LocalCache.Settings.IndividualID,
                                                App.XDevice.HardwareVersion, App.XDevice.FirmwareVersion, Service.LocalCache.CurrentAppVersion) ;
                           user.Profile = userProfile;
                    }
                }
                // Because of short-circuiting, the profile's question type is read only on the
                // update page with a loaded list. For example, a cached type matching the third
                // question gives index 2.
                if (lstSecurityQuestion != null && isUpdatePage && !string.IsNullOrEmpty(Service.LocalCache.CurrentUser.Profile.SecurityQuestionType)) {
                    // FindIndex returns -1 when no question has the cached type.
                    expickerSecurityQuestion.SelectedIndex = lstSecurityQuestion.FindIndex(c => c.QuestionType == Service.LocalCache.CurrentUser.Profile.SecurityQuestionType);
                } else {
                    // The create page, and any case without a loaded list or a saved question
                    // type, starts on the first entry.
                    expickerSecurityQuestion.SelectedIndex = 0;
                }
                    
            }catch(Exception ex){
                // Any failure, including one from the profile request, is only logged, and the
                // picker keeps its current selection.
                LogManager.ShowDebug(ex.ToString());
            }finally{
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Builds the whole form once per constructor. The fields it assigns are the ones the
        /// loaders and the submit handler read later.
        /// </summary>
        protected override void DrawScreen() {
            ShowNavBar(true);
            ConfigureNavBar();

            lblPageCaption = new Label {
                Text = Phrases.Phrase_SecurityQuestion,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Palette._001,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Gotham-Book",
            };

            // The negative bottom margin pulls each header closer to the control below it; the
            // answer and confirm headers repeat the same pattern.
            lblSecurityQuestionHeader = new Label {
                TextColor = Palette._020,
                Margin = new Thickness(0, 0, 0, -6),
                FontFamily = "Gotham-Book",
                FontSize = 12,
                Text = Phrases.Phrase_SelectSecretQuestion + "*",
            };

            Image imgPicker = new Image {
                Source = AppImages.Down_Arrow_Chooser,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 18,
                HeightRequest = 9,
                Margin = new Thickness(0, 0, 0, 4),
                VerticalOptions = LayoutOptions.End
            };

            // Items are shown by QuestionText, while SelectedValue yields the QuestionType that
            // submit uses to find the question again.
            expickerSecurityQuestion = new BindablePicker {
                DisplayMemberPath = "QuestionText",
                SelectedValuePath = "QuestionType",
                HasBorder = false,
                BackgroundColor = Palette._004,
                TextColor = Palette._001,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var tapGestureRecognizerSecurity = new TapGestureRecognizer();
            // Tapping anywhere in the row opens the picker; unfocusing first lets the tap reopen
            // it even when it still holds focus.
            tapGestureRecognizerSecurity.Tapped += delegate {
                Device.BeginInvokeOnMainThread(() => {
                    if (expickerSecurityQuestion.IsFocused) {
                        expickerSecurityQuestion.Unfocus();
                    }
                    expickerSecurityQuestion.Focus();
                });

            };

            StackLayout stkPicker = new StackLayout {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    expickerSecurityQuestion,
                    imgPicker
                }
            };
            stkPicker.GestureRecognizers.Add(tapGestureRecognizerSecurity);

            // The three Msg labels start empty and receive validation text from submit;
            // ClearErrorMessages resets them.
            lblSecurityQuestionMsg = new Label {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",
                FontSize = 10,
            };

            lblAnswerHeader = new Label {
                TextColor = Palette._020,
                Margin = new Thickness(0, 0, 0, -6),
                FontFamily = "Gotham-Book",
                FontSize = 12,
                Text = Phrases.Phrase_YourAnswer + "*",
            };

            entryAnswer = new Entry {
                FontFamily = "Gotham-Book",
                FontSize = 14,
                PlaceholderColor = Palette._020,
                TextColor = Palette._001,
            };

            lblAnswerMsg = new Label {
                TextColor = Palette._015,
                FontFamily= "Gotham-Book",
                FontSize = 10,
            };

            lblConfirmAnswerHeader = new Label {
                TextColor = Palette._020,
                Margin = new Thickness(0, 0, 0, -6),
                FontFamily = "Gotham-Book",
                FontSize = 12,
                Text = Phrases.Phrase_ConfirmYourAnswer + "*",
            };

            entryConfirmAnswer = new Entry {
                FontFamily = "Gotham-Book",
                FontSize = 14,
                PlaceholderColor = Palette._020,
                TextColor = Palette._001,
            };

            lblConfirmAnswerMsg = new Label {
                TextColor = Palette._015,
                FontFamily = "Gotham-Book",
                FontSize = 10,
            };

            lblTouchId = new Label {
                Text = Phrases.Phrase_EnableTouchId,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Palette._001,
                FontSize = 14,
                FontFamily = "Gotham-Book",
                VerticalOptions = LayoutOptions.Center
            };

            imgTouchId = new Image {
                HeightRequest = 22,
                Source = "touch_id_icon.png",
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 30
            };

            // The switch reads and writes Settings.SaveTouchID directly, although its row is built
            // with IsVisible set to false.
            switTouchId = new Switch {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                IsToggled = Service.LocalCache.Settings.SaveTouchID
            };

            // Each toggle is saved immediately, not on submit.
            switTouchId.Toggled += delegate (object sender, ToggledEventArgs e) {
                Service.LocalCache.Settings.SaveTouchID = e.Value;
            };

            var button_Next = new CustomButton {
                Text = Phrases.Phrase_Submit,
                HeightRequest = 42,
                BorderRadius = 22,
                BackgroundColor = Palette._005,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                WidthRequest = 120,
            };
            // Every field is checked before returning, so all failing fields show their message at
            // once rather than only the first.
            button_Next.Clicked += async delegate(object sender, EventArgs e) {
                try {
                    var hasErrors = false;
                    ClearErrorMessages();
                    if (expickerSecurityQuestion.SelectedValue == null || string.IsNullOrEmpty(expickerSecurityQuestion.SelectedValue.ToString())) {
                        lblSecurityQuestionMsg.Text = Phrases.Phrase_RequiredSecurityQuestion;
                        hasErrors = true;
                    }
                    if (string.IsNullOrEmpty(entryAnswer.Text)) {
                        lblAnswerMsg.Text = Phrases.Phrase_RequiredAnswer;
                        hasErrors = true;
                    }
                    if (string.IsNullOrEmpty(entryConfirmAnswer.Text)) {
                        lblConfirmAnswerMsg.Text = Phrases.Phrase_RequiredConfirmAnswer;
                        hasErrors = true;
                    }

                    // The comparison ignores case, so Blue and blue pass. On a mismatch the
                    // confirm field is cleared so the user retypes it.
                    if (!string.IsNullOrEmpty(entryAnswer.Text) && !string.IsNullOrEmpty(entryConfirmAnswer.Text) && entryAnswer.Text.ToLower() != entryConfirmAnswer.Text.ToLower()) {
                        lblConfirmAnswerMsg.Text = Phrases.Phrase_ValidSecurityAnswer;
                        entryConfirmAnswer.Text = string.Empty;
                        hasErrors = true;
                    }

                    if (hasErrors)
                        return;

                    if (!Service.NetworkService.IsConnected()) {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                        return;
                    }

                    // SelectedValue holds the QuestionType string named by SelectedValuePath, and
                    // it is used to find the full question entry.
                    SELLATIA.MobileSDK.Model.SecurityQuestion selectedQuestion = lstSecurityQuestion.Find(c => c.QuestionType == Convert.ToString(expickerSecurityQuestion.SelectedValue));
                    // The answer is sent lowercased, matching the case-insensitive compare above;
                    // typing Blue sends blue.
                    SELLATIA.MobileSDK.Model.SecurityQuestion sq = new SELLATIA.MobileSDK.Model.SecurityQuestion {
                        UserName = CurrentUser.UserName,
                        QuestionText = selectedQuestion.QuestionText.ToString(),
                        QuestionType = selectedQuestion.QuestionType.ToString(),
                        answer = entryAnswer.Text.ToLower()
                    };

                    if (isUpdatePage) {
                        // The update path asks for confirmation first; answering No leaves without
                        // sending any request.
                        if (!await DisplayAlert(Phrases.Phrase_Confirm, Phrases.Phrase_ConfirmUpdateSecurityQuestion, Phrases.Phrase_Yes, Phrases.Phrase_No))
                            return;

                        Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                        var updateStatus = await Service.SELLATIAMobileClient.Session.UpdateSecurityQuestion(sq);
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        if (updateStatus) {
                            // On success the lowercased answer goes to Settings, the profile's
                            // question text and type are changed, and the user is then assigned
                            // back to LocalCache.CurrentUser.
                            Service.LocalCache.Settings.SecurityAnswer = sq.answer;
                            var user = Service.LocalCache.CurrentUser;
                            user.Profile.SecurityQuestionText = sq.QuestionText;
                            user.Profile.SecurityQuestionType = sq.QuestionType;
                            Service.LocalCache.CurrentUser = user;

                            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_UpdateSecurityQuestionSuccess, Phrases.Phrase_OK);
                            Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_Chat, "Security Question Changed");
                            // After the success alert is closed, the navigation stack is popped
                            // back to its root.
                            await Navigation.PopToRootAsync();
                        } else
                            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_UpdateSecurityQuestionFail, Phrases.Phrase_OK);
                    } else {
                        Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                        var status = await Service.SELLATIAMobileClient.Session.SetSecurityQuestion(sq);
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        if (status) {
                            Service.LocalCache.Settings.SecurityAnswer = sq.answer;
                            // The PIN is stored, keyed by IndividualID, only after the server
                            // accepts the question.
                            StorePIN(Service.LocalCache.Settings.IndividualID, pin);
                            Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_Chat, "New PIN Set");

                            var user = Service.LocalCache.CurrentUser;
                            // A user without a cached profile still gets the answer and PIN
                            // stored; only the profile update is skipped.
                            if (user.Profile != null) {
                                user.Profile.SecurityQuestionText = sq.QuestionText;
                                user.Profile.SecurityQuestionType = sq.QuestionType;
                            }
                            Service.LocalCache.CurrentUser = user;

                            Service.AnalyticsService.Track_App_Event(Analytics.EventCategory.CATEGORY_Chat, "Security Question Created");
                            // The modal is closed before switching to the chat tab, with
                            // SecurityQuestion as the change source.
                            await Navigation.PopModalAsync();
                            App.ChangeTab(Constants.TAB_CHAT, ChangeTabSource.SecurityQuestion, false);
                        } else
                            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SetSecurityQuestionFail, Phrases.Phrase_OK);
                    }
                } catch (SELLATIA.MobileSDK.SELLATIAMobileException ex) {
                    // SDK errors from either request show the set-failure message, even on the
                    // update page; other exceptions are only logged, with no alert.
                    LogManager.LogException(ex, "CHAT - Error setting security question " + ex.Message);
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SetSecurityQuestionFail, Phrases.Phrase_OK);
                } catch (Exception ex) {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    LogManager.LogException(ex, "CHAT - Error setting security question " + ex.Message);
                } finally {
                    // Hides the overlay on every exit from the handler, including the validation
                    // and network early returns.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }

            };

            // Header, input, Separator(1) and message label repeat for each of the three inputs.
            // The Touch ID row sits between them and the submit button.
            var layout = new StackLayout {
                BackgroundColor = Palette._004,
                Children = {
                    lblPageCaption,
                    new StackLayout {
                        Padding = new Thickness(0,15, 0, 10),
                        Children = {
                            lblSecurityQuestionHeader,
                            stkPicker,
                            Separator(1),
                            lblSecurityQuestionMsg,
                            lblAnswerHeader,
                            entryAnswer,
                            Separator(1),
                            lblAnswerMsg,
                            lblConfirmAnswerHeader,
                            entryConfirmAnswer,
                            Separator(1),
                            lblConfirmAnswerMsg
                        }
                    },
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        IsVisible = false,
                        Children = {
                            imgTouchId,
                            lblTouchId,
                            switTouchId
                        }
                    },
                    new StackLayout {
                        Padding = new Thickness(0, 30, 0, 0),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            button_Next,
                        }
                    },
                }
            };

            // The ScrollView keeps the whole form reachable when it is taller than the screen.
            this.Content = new ScrollView {
                Padding = new Thickness(20),
                BackgroundColor = Palette._004,
                Content = layout
            };
        }

        /// <summary>
        /// Called at the start of each submit so that messages from an earlier attempt do not
        /// remain.
        /// </summary>
        void ClearErrorMessages() {
            lblSecurityQuestionMsg.Text = string.Empty;
            lblAnswerMsg.Text = string.Empty;
            lblConfirmAnswerMsg.Text = string.Empty;
        }

        void ConfigureNavBar() {
            // Clearing first keeps the close item from being added twice if this method runs
            // again.
            this.ToolbarItems.Clear();

            var icnCloseToolbarItem = new ToolbarItem {
                Icon = (FileImageSource)AppImages.Icon_Close
            };
            // Closing abandons the flow. The modal pop is started without being awaited, and the
            // app switches to the chat tab with PopUPClose as the source.
            icnCloseToolbarItem.Clicked += delegate {
                Navigation.PopModalAsync();
                App.ChangeTab(Constants.TAB_CHAT, ChangeTabSource.PopUPClose, false);
            };
            this.ToolbarItems.Add(icnCloseToolbarItem);

        }
    }
}
