/*
 * Builds the forgot-password screen: an email entry with an inline message label, a help link, a
 * submit button and a footer. The constructor draws the screen once. The submit handler checks the
 * entered text, checks connectivity, then awaits the mobile client's password reset and reports
 * the result in an alert. On success the page pops to the navigation root. Every failure, thrown
 * or returned, shows an alert and leaves the user on this page.
 */
using System;

using Xamarin.Forms;
using SELLATIA.MobileSDK;
using AssistanceApp.Services;
using Acr.UserDialogs;
using AssistanceApp.Helpers;
using XLabs.Forms.Controls;
using XLabs.Forms.Behaviors;

	namespace AssistanceApp
	{
		public class Page_ForgotPassword : Page_Base
		{
			/// <summary>
			/// The entry and message label are fields because the submit button's click handler
			/// reads the entry and writes validation messages to the label after the screen is
			/// built.
			/// </summary>
			Entry txtForgotPasswordEmail;
			Label lblForgotPasswordEmailMsg;
			ExtendedLabel lblTroubleLoggingLink;

			public Page_ForgotPassword ()
			{
				DrawScreenForgotPassword ();
			}

			private void DrawScreenForgotPassword()
			{
				ShowNavBar (true);

				Title = Phrases.Phrase_ForgotPassword;

				txtForgotPasswordEmail = new Entry
				{
					Placeholder = Phrases.Phrase_EmailAddress, 
					Keyboard = Keyboard.Email, 

					FontFamily = "Gotham-Book",
					FontSize = 15,

					TextColor = Palette._020,
					PlaceholderColor = Palette._020,

					AutomationId = "txtForgotPasswordEmail",


				};


				lblForgotPasswordEmailMsg = new Label 
				{ 
					TextColor = Palette._015, 
					FontFamily = "Gotham-Book",
					FontSize = 10,
					AutomationId = "lblForgotPasswordEmailMsg",
				};

				var lblCorporateEmail = new ExtendedLabel
				{
					Text = Phrases.Phrase_UseYourCorporateEmailAddress,
					FontSize = 11,
					TextColor = Palette._011,
					FontAttributes = FontAttributes.Italic,
					VerticalOptions = LayoutOptions.Start
				};

				lblTroubleLoggingLink = new ExtendedLabel 
				{ 
					Text = Phrases.Phrase_LinkHelpTroubleLog, 
					FontFamily = "Gotham-Book",
					FontSize = 12,
					IsUnderline = false,
					TextColor = Colors.TextButtonLightTextColor,
					FontAttributes = FontAttributes.Italic,
				};

				// A tap records an analytics UI event first, then pushes a new help page.
				lblTroubleLoggingLink.GestureRecognizers.Add (new TapGestureRecognizer () {  
					Command = new Command (() => {
						Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Trouble Link");
						NavigateToPage (new Page_Help ());
					})
				});

				var footer = new StackLayout ();
				footer.BackgroundColor = Colors.LoginFooterBackgroundColor;
				footer.VerticalOptions = LayoutOptions.End;
				footer.Children.Add (new Page_Footer ());

				var content = new StackLayout
				{
					BackgroundColor = Color.White,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness (20, 40, 20, 20),
					Children = {
						txtForgotPasswordEmail,
						Separator(1),
						lblForgotPasswordEmailMsg,
						lblCorporateEmail,
						new StackLayout {
							Padding = new Thickness (0, 15, 0, 0),
							Children = { 
								lblTroubleLoggingLink
							}
						},
						new StackLayout {
							Padding = new Thickness (0, 30, 0, 0),
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							Orientation = StackOrientation.Horizontal,
							Children = { 
								ForgotPasswordSubmitButton (),
							}
						}
					}
				};

				// The white content stack fills and expands, while the footer stack is set to end,
				// so the footer sits below the form.
				Content = new StackLayout {
					BackgroundColor = Palette._001,
					Children = {
						content,
						footer
					}
				};

                // Focus is requested only after the entry has been placed in the page's Content.
                txtForgotPasswordEmail.Focus();

			}

			private CustomButton ForgotPasswordSubmitButton()
			{
				var submitButton = new CustomButton {
					HeightRequest = 42,
					BorderRadius = 22,
					BackgroundColor = Palette._004,
					TextColor = Palette._001,
					FontFamily = "Gotham-Book",
					FontSize = 16,
					WidthRequest = 120,
					AutomationId = "btnForgotSubmit",
					Text = Phrases.Phrase_Submit
				};


				// The handler is async, so the awaited reset call and alerts do not block the
				// button's click event.
				submitButton.Clicked += async (sender, e) => {
					try
					{
						// Null or empty text shows the required-email message and stops before any
						// network check or reset call.
						if (string.IsNullOrEmpty (txtForgotPasswordEmail.Text)) {
							lblForgotPasswordEmailMsg.Text = Phrases.Phrase_RequiredEmail;
							return;
						}

						// The emptiness test repeats the earlier guard, so only the format check
						// decides here. Text that fails it gets the invalid-email message and no
						// request.
						if (!string.IsNullOrEmpty (txtForgotPasswordEmail.Text) && !Validation.IsEmailAddress(txtForgotPasswordEmail.Text)) {
							lblForgotPasswordEmailMsg.Text = Phrases.Phrase_RegisterInvalidEmail;
							return;
						}

						// Clears any earlier validation message once the input passes both checks.
						lblForgotPasswordEmailMsg.Text = string.Empty;

						// When offline, only the connectivity alert is shown, and the loading
						// indicator is never displayed.
						if (AssistanceApp.Service.NetworkService.IsConnected ()) {
							UserDialogs.Instance.ShowLoading ();

							// A false result is handled as an ordinary failure below. Client
							// exceptions go to the catch blocks instead.
							var isResetSuccess = await Service.SELLATIAMobileClient.Session.ResetPassword (txtForgotPasswordEmail.Text);

							Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Forgot Password");

							// The indicator is hidden before the awaited alert, so it does not
							// stay up while the alert is open.
							UserDialogs.Instance.HideLoading ();

							if (isResetSuccess) 
							{
								await DisplayAlert (Phrases.Phrase_AlertBoxHeader, Phrases.PAGE_ValidPasswordReset, Phrases.Phrase_OK);
								PopToRoot ();
							} 
							else 
							{
								await DisplayAlert (Phrases.Phrase_AlertBoxHeader, Phrases.Phrase_PasswordResetFailed, Phrases.Phrase_OK);

                            }
                        } 
						else 
						{
							await DisplayAlert (Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
						}

					}
					catch (SELLATIAMobileException ex)
                    {
                        var ressultMessage = "";
                        UserDialogs.Instance.HideLoading();
                        // One specific error code maps to the invalid-reset phrase. Any other code
                        // falls back to the generic failure phrase.
                        switch (ex.ErrorCode)
                        {
                            case "E0000254":
                                ressultMessage = Phrases.PAGE_InvalidPasswordReset;
                                break;

                            default:
                                ressultMessage = Phrases.Phrase_PasswordResetFailed;
                                break;
                        }

                        await DisplayAlert(Phrases.Phrase_AlertBoxHeader, ressultMessage, Phrases.Phrase_OK);
                        return;
                    }
					catch (Exception ex) 
					{
						UserDialogs.Instance.HideLoading ();
						await DisplayAlert (Phrases.Phrase_AlertBoxHeader, Phrases.Phrase_PasswordResetFailed, Phrases.Phrase_OK);
					}
                    finally
					{
						// Runs after every path, including early returns. The catch blocks already
						// hide the indicator before their alerts, so hiding can happen more than
						// once.
						UserDialogs.Instance.HideLoading ();
					}
				};

				return submitButton;
			}
		}
	}
