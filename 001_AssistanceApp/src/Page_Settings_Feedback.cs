/*
 * A feedback form with an optional email entry, a comment entry and a submit button that sends
 * both, along with device and member details, through the mobile client session. The comment entry
 * imitates a placeholder: it shows a prompt text in a dim color, which the focus handlers clear
 * and restore. The submit handler uses that text-and-color pair to tell the prompt apart from
 * typed input. Submission checks the comment, then the email format, then connectivity, and stops
 * with an alert at the first failure.
 */
using System;
using Xamarin.Forms;
using AssistanceApp.Helpers;
using static AssistanceApp.Service;
using XLabs.Forms.Controls;
using Acr.UserDialogs;

namespace AssistanceApp
{
    public class Page_Settings_Feedback : Page_Base
    {
        /// <summary>
        /// Both entries are kept as fields so the focus handlers and the submit handler can read
        /// and reset them.
        /// </summary>
        Entry txtEmail;
        Entry txtComment;

        public Page_Settings_Feedback()
        {
            DrawScreen();
        }

        void DrawScreen()
        {
            //Entries
            ShowNavBar(true);
            Title = Phrases.Phrase_Feedback;
			var lblTopMsg = new ExtendedLabel { Text = Phrases.Phrase_FeedbackContent, AutomationId = "lblTopFeedbackMsg", FontSize = 14, TextColor = Palette._011};
            txtEmail = new Entry { Placeholder = Phrases.Phrase_YourEmail, AutomationId = "txtFeedBackEmail", Margin = new Thickness(0,10,0,0), Keyboard = Keyboard.Email};
            // The entry starts with the prompt text in color _007. That color marks the entry as
            // showing the prompt rather than typed text.
            txtComment = new Entry { HeightRequest = 100, Margin = new Thickness(0,10,0,0), AutomationId = "txtFeedBackComment", Text = Phrases.Phrase_EnterCommentHere, TextColor = Palette._007 };
            txtComment.Focused += Focus_txtComment;
            txtComment.Unfocused += Unfocus_txtComment;

            StackLayout stcFeedback = new StackLayout { BackgroundColor = Color.White, Padding = 20, Children = { lblTopMsg, txtEmail, Separator(1), txtComment, Separator(1),
                    new StackLayout {BackgroundColor = Palette._001, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = {
                            FeedbackSubmitButton()
                        }
                    }
                }
            };

            ScrollView scroll = new ScrollView { BackgroundColor = Palette._001, Content = stcFeedback };

            Content = SetFloatingButton(scroll, false);
        }

        /// <summary>
        /// On focus, the prompt is removed and the color switches to _006, so the user starts
        /// typing in an empty entry.
        /// </summary>
        void Focus_txtComment(object sender, FocusEventArgs e)
        {
            if (txtComment.Text.Equals(Phrases.Phrase_EnterCommentHere))
            {
                txtComment.Text = "";
                txtComment.TextColor = Palette._006;
            }
        }
        /// <summary>
        /// When the entry is left empty, the prompt and its dim color are put back. Any typed text
        /// is left as it is.
        /// </summary>
        void Unfocus_txtComment(object sender, FocusEventArgs e)
        {
            if (txtComment.Text.Equals(""))
            {
                txtComment.Text = Phrases.Phrase_EnterCommentHere;
                txtComment.TextColor = Palette._007;
            }
        }

        CustomButton FeedbackSubmitButton()
        {
            var btnFeedbackSubmit = new CustomButton { HeightRequest = 36, WidthRequest = 100, BorderRadius = 18, BackgroundColor = Colors.ButtonDarkBackgroundColor, BorderWidth = 1, TextColor = Palette._001, FontFamily = "Gotham-Book", FontSize = 16, FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 20, 0, 0) };
            btnFeedbackSubmit.Text = Phrases.Phrase_Submit;

            btnFeedbackSubmit.Clicked += async (object sender, EventArgs e) =>
            {
                try
                {
                    string desc = txtComment.Text;
                    // Text counts as the prompt only when it also has the prompt color. A comment
                    // the user typed to match the prompt is shown in _006, so it is still sent.
                    if (desc.Equals(Phrases.Phrase_EnterCommentHere) && txtComment.TextColor == Palette._007)
                    {
                        desc = "";
                    }
                    if (string.IsNullOrEmpty(desc))
                    {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_FeedbackRequired, Phrases.Phrase_OK);
                        return;
                    }
                    // The email is optional, but if one is given it must pass
                    // Validation.IsEmailAddress.
                    if (!string.IsNullOrEmpty(txtEmail.Text) && !Validation.IsEmailAddress(txtEmail.Text))
                    {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_InvalidEmail, Phrases.Phrase_OK);
                        return;
                    }
                    // The submit event is tracked before the connectivity check, so it is recorded
                    // even when sending stops because the device is offline.
                    AnalyticsService.TrackSendEvent(Services.Analytics.EventCategory.CATEGORY_Feedback, Phrases.Phrase_Submit, "{" + btnFeedbackSubmit.Text + "}");
                    if (!NetworkService.IsConnected())
                    {
                        await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
                        return;
                    }
                    else
                    {
                        UserDialogs.Instance.ShowLoading();
						// The request is awaited between ShowLoading and HideLoading, so the
						// spinner covers the whole call.
						var result = await SELLATIAMobileClient.Session.SendFeedback(CurrentUser.Profile.FirstName,
							CurrentUser.Membership.CompanyName, desc, txtEmail.Text,LocalCache.PhoneModel, App.XDevice.FirmwareVersion, LocalCache.CurrentAppVersion, 1, CurrentUser.MembershipNumber, CurrentUser != null ? CurrentUser.Locale : "en");
                        UserDialogs.Instance.HideLoading();
                        // A positive result counts as success: the form goes back to its initial
                        // state (empty email, comment prompt in _007) and a success alert is
                        // shown. A zero or negative result just closes the spinner with no
                        // message.
                        if (result > 0)
                        {
                            txtEmail.Text = String.Empty;
                            txtComment.Text = Phrases.Phrase_EnterCommentHere;
                            txtComment.TextColor = Palette._007;
                            await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_SuccessFeedback, Phrases.Phrase_OK);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during validation or sending is shown to the user with its
                    // message. The finally block also hides the spinner on every path.
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert(Phrases.Phrase_AlertBoxHeader, ex.Message, Phrases.Phrase_OK);
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            };
            return btnFeedbackSubmit;
        }
    }
}
