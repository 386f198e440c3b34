/*
 * Builds a help-request form in code every time the page appears, then sends the request through
 * the session client. OnAppearing calls HelpDrawScreen, which fills rdbList through LoadData and
 * binds its values to the radio group, so a selected index stands for a position in that list.
 * SubmitAccountHelp later turns that index back into a numeric help type. The problem-detail
 * editor fakes a placeholder by holding a prompt phrase in grey, and both validation and
 * submission compare the text against that phrase. Submission failures go to Retry, which
 * resubmits once before passing the error to DefaultErrorHandle.
 */
using AssistanceApp.Enums;
using System;
using UserDialogs = Acr.UserDialogs.UserDialogs;
using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// ShowNavBar, Separator, PageFooter, CurrentUser and DefaultErrorHandle are used unqualified
    /// here and come from Page_Base.
    /// </summary>
    public class Page_Help : Page_Base
	{
		#region Variables
		/// <summary>
		/// Only the parameterized constructor sets this. When it is ForgotSecurityAnswer, the form
		/// gains a fifth option (help type 7), and that option is preselected.
		/// </summary>
		private HelpSource navigationSource;
        private Entry txtHelpEmail;
        private Entry txtHelpName;
        private Entry txtHelpCompany;
        private Editor txtHelpProblemDetail;
        /// <summary>
        /// SelectedIndex is a position in rdbList.Values, and -1 means nothing is chosen.
        /// SubmitAccountHelp maps positions 0, 1, 2, 3 and 4 to help types 1, 2, 8, 9 and 7.
        /// </summary>
        private CustomControls.BindableRadioGroup rbHelp;
        /// <summary>
        /// These three labels start empty and receive validation messages from SubmitAccountHelp.
        /// Each message is cleared only when its own check passes on a later submit.
        /// </summary>
        private Label lblRadioButtonHelpMsg;
        private Label lblHelpEmailMsg;
        private Label lblAccountHelpErrorMessage;
        #endregion

        /// <summary>
        /// Leaves navigationSource at the enum's default value, and that value decides whether
        /// LoadData adds the security-answer option.
        /// </summary>
        public Page_Help()
        {

        }

		public Page_Help(HelpSource pageCalledFrom)
		{
			navigationSource = pageCalledFrom;
		}

		/// <summary>
		/// The whole screen is rebuilt on every appearance, so typed input is replaced by fresh
		/// controls. If drawing throws before Content is assigned, the error is only logged and the
		/// page keeps its earlier content.
		/// </summary>
		protected override void OnAppearing()
        {
            try
            {
                HelpDrawScreen();
            }
            catch (Exception ex)
            {
                LogManager.ShowDebug(ex.Message, false);
            }
        }

        private void HelpDrawScreen()
        {
            ShowNavBar(true);
            Title = Phrases.Phrase_HelpPageHeader;

            XLabs.Forms.Controls.ExtendedLabel HelpTopMessage = new XLabs.Forms.Controls.ExtendedLabel() { AutomationId = "lblHelpTop", Text = Phrases.Phrase_HelpPageContent, TextColor = Palette._009, FontFamily = "Gotham-Book", FontSize = 14 };

            // A new dictionary is needed on each draw because LoadData uses Add, which throws when
            // a key is already present.
            rdbList = new System.Collections.Generic.Dictionary<int, string>();
            LoadData();

            rbHelp = new CustomControls.BindableRadioGroup
            {
                Padding = 8,
                FontFamily = "Gotham-Book",
                FontSize = 12f,
                ItemsSource = rdbList.Values,
                AutomationId = "rbHelp"
            };
            // Index 4 exists only when LoadData added the security-answer entry, and that happens
            // under this same condition.
            if (navigationSource == HelpSource.ForgotSecurityAnswer) { rbHelp.SelectedIndex = 4; }
            else { rbHelp.SelectedIndex = -1; }
            rbHelp.CheckedChanged += rbHelp_CheckedChanged;

            lblRadioButtonHelpMsg = new Label() { AutomationId = "lblRadioButtonHelp", TextColor = Palette._015, FontFamily = "Gotham-Book", FontSize = 10 };
            txtHelpEmail = new Entry { AutomationId = "txtHelpEmail", Placeholder = Phrases.Phrase_HelpEmail, FontFamily = "Gotham-Book", FontSize = 15 };
            lblHelpEmailMsg = new Label() { AutomationId = "lblHelpEmail", TextColor = Palette._015, FontFamily = "Gotham-Book", FontSize = 10 };
            txtHelpName = new Entry { AutomationId = "txtHelpName", Placeholder = Phrases.Phrase_HelpName, FontFamily = "Gotham-Book", FontSize = 15 };
            txtHelpCompany = new Entry { AutomationId = "txtHelpCompany", Placeholder = Phrases.Phrase_HelpCompany, FontFamily = "Gotham-Book", FontSize = 15, Margin = new Thickness(0, 10, 0, 0) };
            txtHelpProblemDetail = new Editor { AutomationId = "txtHelpProblemDetail", HeightRequest = 90, FontFamily = "Gotham-Book", FontSize = 15, Margin = new Thickness(0, 10, 0, 0) };
            lblAccountHelpErrorMessage = new Label() { AutomationId = "lblAccountHelpErrorMessage", TextColor = Palette._015, FontFamily = "Gotham-Book", FontSize = 14 };

            txtHelpProblemDetail.Text = Phrases.Phrase_HelpProblemDetail;
            txtHelpProblemDetail.TextColor = Color.FromHex("C0C0C0");
            // Clears the grey prompt on focus only while the text is still exactly the prompt, so
            // anything the user typed is kept.
            txtHelpProblemDetail.Focused += (sender, e) =>
                                            {
                                                if (txtHelpProblemDetail.Text.Equals(Phrases.Phrase_HelpProblemDetail))
                                                {
                                                    txtHelpProblemDetail.Text = "";
                                                    txtHelpProblemDetail.TextColor = Color.Black;
                                                }
                                            };
            // Restores the prompt when the editor is left empty. This keeps the rule that an
            // unfilled editor always holds the prompt phrase.
            txtHelpProblemDetail.Unfocused += Unfocus_txtHelpProblemDetail;

            var absL = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 20,
                Children = {
                            HelpTopMessage, rbHelp,
                            lblRadioButtonHelpMsg,txtHelpEmail,Separator(1),lblHelpEmailMsg,
                            txtHelpName ,Separator(1),
                            txtHelpCompany,Separator(1),
                            txtHelpProblemDetail,Separator(1),
                            lblAccountHelpErrorMessage,
                            new StackLayout
                            {
                                BackgroundColor = Palette._001,
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.Center,
                                Children = { HelpSubmitButton() }
                            },
                            new StackLayout
                            {
                                Padding = new Thickness(0, 0, 0, 0),

                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Children = { PageFooter(false) }
                            },
                        }
            };

            ScrollView scroll = new ScrollView
            {
                Content = absL,
                BackgroundColor = Palette._001,
            };

            Content = scroll;
        }

        private void Unfocus_txtHelpProblemDetail(object sender, FocusEventArgs args) {
            if (txtHelpProblemDetail.Text.Equals(""))
            {
                txtHelpProblemDetail.Text = Phrases.Phrase_HelpProblemDetail;
                txtHelpProblemDetail.TextColor = Color.FromHex("C0C0C0");
            }
        }

        private CustomButton HelpSubmitButton()
        {
            CustomButton HelpSubmitButton = new CustomButton
            {
                HeightRequest = 36,
                WidthRequest = 200,
                BorderRadius = 18,
                BackgroundColor = Colors.ButtonDarkBackgroundColor,
                BorderWidth = 1,
                TextColor = Palette._001,
                FontFamily = "Gotham-Book",
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 10, 0, 0),
                Text = Phrases.Phrase_Submit
            };

            // The async submission is handed to TaskErrorHandler.FireAndForgetSafeAsync rather
            // than awaited inside the click handler.
            HelpSubmitButton.Clicked += delegate {

                TaskErrorHandler.FireAndForgetSafeAsync(SubmitAccountHelp());
            };
            return HelpSubmitButton;
        }

        /// <summary>
        /// tryCount is 0 for a user click and 1 when Retry resubmits. Every failed validation
        /// writes a message and returns before any network call.
        /// </summary>
        async System.Threading.Tasks.Task SubmitAccountHelp(int tryCount = 0)
        {
            try
            {
                // With no option chosen, the help-type message is shown whether or not an email
                // was typed; both branches end the same way.
                if (rbHelp.SelectedIndex == -1 && string.IsNullOrEmpty(txtHelpEmail.Text))
                {
                    lblRadioButtonHelpMsg.Text = Phrases.Phrase_HelpTypeRequired;
                    return;
                }
                if (rbHelp.SelectedIndex == -1)
                {
                    lblRadioButtonHelpMsg.Text = Phrases.Phrase_HelpTypeRequired;
                    return;
                }
                else { lblRadioButtonHelpMsg.Text = string.Empty; }

                // The email format is checked only when something was typed. An empty email is
                // caught by the required-field checks below.
                if (!string.IsNullOrEmpty(txtHelpEmail.Text))
                {
                    if (!Helpers.Validation.IsEmailAddress(txtHelpEmail.Text))
                    {
                        lblHelpEmailMsg.Text = Phrases.Phrase_InvalidEmail;
                        return;
                    }
                    else { lblHelpEmailMsg.Text = string.Empty; }
                }

                // Positions other than 3 need email, name and company, but the problem detail may
                // still be the prompt.
                if (rbHelp.SelectedIndex == 0 || rbHelp.SelectedIndex == 1 || rbHelp.SelectedIndex == 2 || rbHelp.SelectedIndex == 4)
                {
                    if (string.IsNullOrEmpty(txtHelpEmail.Text) || string.IsNullOrEmpty(txtHelpName.Text) ||
                       string.IsNullOrEmpty(txtHelpCompany.Text))
                    {
                        lblAccountHelpErrorMessage.Text = Phrases.Phrase_AccountHelpErrorMessage;
                        return;
                    }
                    else { lblAccountHelpErrorMessage.Text = string.Empty; }
                }

                // Position 3 also requires the problem detail to differ from the grey prompt,
                // which is how an untouched editor is detected.
                if (rbHelp.SelectedIndex == 3)
                {
                    if (string.IsNullOrEmpty(txtHelpEmail.Text) || string.IsNullOrEmpty(txtHelpName.Text) ||
                       string.IsNullOrEmpty(txtHelpCompany.Text) || txtHelpProblemDetail.Text.Equals(Phrases.Phrase_HelpProblemDetail))
                    {
                        lblAccountHelpErrorMessage.Text = Phrases.Phrase_AccountHelpErrorMessage;
                        return;
                    }
                    else { lblAccountHelpErrorMessage.Text = string.Empty; }
                }

                lblHelpEmailMsg.Text = string.Empty;

                // Clears the prompt so it is not sent as the problem detail. From here on the
                // editor shows an empty field, even if the request later fails.
                if (txtHelpProblemDetail.Text.Equals(Phrases.Phrase_HelpProblemDetail)) { txtHelpProblemDetail.Text = ""; }

                // Connectivity is checked before the loading dialog is shown, so this early return
                // leaves no dialog to hide.
                if (!Service.NetworkService.IsConnected()) { await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK); return; }

                // Example: with position 2 chosen, the chain below sets helpType to 8, while
                // position 0 keeps the starting value 1.
                var helpType = 1;

                if (rbHelp.SelectedIndex == 1) { helpType = 2; }
                else if (rbHelp.SelectedIndex == 2) { helpType = 8; }
                else if (rbHelp.SelectedIndex == 3) { helpType = 9; }
                else if (rbHelp.SelectedIndex == 4) { helpType = 7; }
                
				Acr.UserDialogs.UserDialogs.Instance.ShowLoading();

				// The country is looked up only when a profile with a positive CountryOfResidence
				// exists; otherwise an empty string is sent.
				var countryName = (CurrentUser != null && CurrentUser.Profile != null &&
                                   CurrentUser.Profile.CountryOfResidence > 0) ?
                Service.LocalCache.GetCountry(CurrentUser.Profile.CountryOfResidence).CountryName : "";
         
                // Missing user, profile or location values are sent as empty strings. The locale
                // falls back to the interface language stored in settings.
                var add = await Service.SELLATIAMobileClient.Session.GetHelp(helpType, txtHelpName.Text, txtHelpCompany.Text,
                                                                    txtHelpProblemDetail.Text, txtHelpEmail.Text,
                                                                    Service.LocalCache.PhoneModel,
                                                                    App.XDevice.FirmwareVersion,
                                                                    Service.LocalCache.CurrentAppVersion,
                                                                    1,
                                                                    this.CurrentUser != null ? this.CurrentUser.MembershipNumber : "",
                                                                    this.CurrentUser != null ? this.CurrentUser.Locale : Service.LocalCache.Settings.CurrentInterfaceLanguage,
                                                                    CurrentUser != null && CurrentUser.Profile != null ? CurrentUser.Profile.MobileNumber : "",
                                                                    countryName,
                                                                    Service.LocalCache.CurrentLocation != null ? Service.LocalCache.CurrentLocation.LatitudeFormatted : "",
                                                                    Service.LocalCache.CurrentLocation != null ? Service.LocalCache.CurrentLocation.LongitudeFormatted : "");
                UserDialogs.Instance.HideLoading();
                // A positive result counts as success. Zero or a negative value shows the
                // try-again alert and leaves the fields as they are.
                if (add > 0)
                {
                    // Resets the form to its first look, including the grey prompt in the editor.
                    rbHelp.SelectedIndex = -1;
                    txtHelpEmail.Text = string.Empty;
                    txtHelpName.Text = string.Empty;
                    txtHelpCompany.Text = string.Empty;
                    txtHelpProblemDetail.Text = Phrases.Phrase_HelpProblemDetail;
                    txtHelpProblemDetail.TextColor = Color.FromHex("C0C0C0");
                    // A security-answer request keeps the user on this page with that option
                    // selected again. Every other type opens the login page once the alert is
                    // dismissed.
                    if (helpType == 7)
                    {
                        rbHelp.SelectedIndex = 4;
                        await DisplayAlert(Phrases.Phrase_Success, Phrases.Phrase_SuccessHelp, Phrases.Phrase_OK);
                    }
                    else
                    {
                        await DisplayAlert(Phrases.Phrase_Success, Phrases.Phrase_SuccessHelp, Phrases.Phrase_OK);
						App.IsShowLogin = false;
						App.ShowLoginPage();
					}
                    
                    return;
                }
                else { await DisplayAlert(Phrases.Phrase_TryAgain, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK); return; }
            }
            catch (SELLATIA.MobileSDK.SELLATIAMobileException sellatiaEx)
            {
                // Both exception types take the same retry path. The finally block hides the
                // loading dialog even when it was already hidden above.
                await Retry(sellatiaEx, AccountHelpEnum.AccountSubmit, tryCount, "Error in Account Help Submit");
            }
            catch (Exception ex) { await Retry(ex, AccountHelpEnum.AccountSubmit, tryCount, "Error in Account Help Submit"); }
            finally { UserDialogs.Instance.HideLoading(); }
        }

        /// <summary>
        /// Example: a first submit with tryCount 0 throws, tryCount becomes 1, the alert shows and
        /// SubmitAccountHelp(1) runs. If that throws too, tryCount becomes 2 and DefaultErrorHandle
        /// reports it, so at most one automatic resubmission happens.
        /// </summary>
        async System.Threading.Tasks.Task Retry(Exception ex, AccountHelpEnum accountHelpEnum, int tryCount, string errorMsg)
        {
            tryCount++;
            if (tryCount == 1)
            {
                await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SomethingWentWrongPleaseTryAgain, Phrases.Phrase_OK);
                // Resubmission waits for the alert to be dismissed, then runs validation again on
                // the current field values.
                if (accountHelpEnum == AccountHelpEnum.AccountSubmit) { await SubmitAccountHelp(tryCount); }
            }
            else if (tryCount > 1)
            {
                DefaultErrorHandle(ex, errorMsg, "");
            }
        }

        #region Business Rules

        /// <summary>
        /// Insertion order sets the option positions that SubmitAccountHelp maps back to these
        /// keys. Each key equals the help type that is sent, so the two must change together.
        /// </summary>
        private void LoadData()
        {
            rdbList.Add(1, Phrases.Phrase_HelpForgotMembership);
            rdbList.Add(2, Phrases.Phrase_HelpTroubleLog);
            rdbList.Add(8, Phrases.Phrase_IncorrectOrganisation);
            rdbList.Add(9, Phrases.Phrase_OtherIssue);


            if (navigationSource == HelpSource.ForgotSecurityAnswer)
            {
                rdbList.Add(7, Phrases.Phrase_HelpForgotSecurityAnswer);
            }
        }

        /// <summary>
        /// Public and settable, but HelpDrawScreen replaces it with a new dictionary before each
        /// LoadData call.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> rdbList { get; set; }

        /// <summary>
        /// Uses the sender's Id as the new selected index. Senders that are not a
        /// CustomRadioButton, or that carry Id -1, are ignored.
        /// </summary>
        void rbHelp_CheckedChanged(object sender, int e)
        {
            var b = sender as CustomControls.CustomRadioButton;
            if (b == null || b.Id == -1) { return; }

            rbHelp.SelectedIndex = b.Id;
        }

        #endregion

        #region Enums
        /// <summary>
        /// Tells Retry which operation to repeat; only AccountSubmit triggers a resubmission there.
        /// </summary>
        private enum AccountHelpEnum
        {
            AccountSubmit,
            ReturnBack,
        }
        #endregion
    }
}
