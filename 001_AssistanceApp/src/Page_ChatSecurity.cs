using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using AssistanceApp.Enums;
using AssistanceApp.Services.Analytics;
using SELLATIA.MobileSDK.Model;

namespace AssistanceApp
{
	/// <summary>
	/// Screen where the signed-in user answers their security question before creating a new chat
	/// PIN. The answer is checked online, or against the stored hashed answer when offline. After
	/// five failed answers the user is locked out for five minutes.
	/// </summary>
	public class Page_ChatSecurity : Page_Base
	{

		Label lblPageCaption;
		Label lblQuestion;
		Frame frAnswer;
		Entry entryAnswer;
		Label lblAnswerMsg;

		ChatLoginSource navigationSource { get; set; }

		public Page_ChatSecurity()
		{
			SubscribeToLanguageChange();
			DrawScreen();
		}

		public Page_ChatSecurity(ChatLoginSource pagedCalledFrom)
		{
			// This must be set before DrawScreen, because the title and the page pushed after a
			// correct answer both depend on it. The parameterless constructor leaves it at the
			// enum's default value.
			navigationSource = pagedCalledFrom;
			SubscribeToLanguageChange();
			DrawScreen();
		}


		protected override void Analytics_TrackPageView()
		{
			// The page view name includes the source, so the reset and setup flows are tracked
			// separately.
			base.Analytics_TrackPageView("Page_ChatSecurity_" + navigationSource.ToName());
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void DrawScreen()
		{

			ConfigureNavBar();
			ShowNavBar(true);

			//Change the title page Title according to navigatoinSource(called from PIN/Setup PIN)
			if (navigationSource == ChatLoginSource.SetupPIN)
			{
				Title = Phrases.Phrase_SetPin;
			}
			else if (navigationSource == ChatLoginSource.PINEnter)
			{
				Title = Phrases.Phrase_ForgotPin;
			}

			lblPageCaption = new Label
			{
				Text = Phrases.Phrase_validateSecurityQuestion,
				FontSize = 14,
				TextColor = Palette._001,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontAttributes = FontAttributes.Bold,
				FontFamily = "Gotham-Book",
			};

			lblQuestion = new Label
			{
				FontSize = 14,
				TextColor = Palette._001,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontAttributes = FontAttributes.Bold,
				FontFamily = "Gotham-Book",
				LineBreakMode = LineBreakMode.WordWrap,
			};
			lblQuestion.Text = Service.LocalCache.CurrentUser.Profile.SecurityQuestionText;

			//Security answer from user
			entryAnswer = new Entry
			{
				FontFamily = "Gotham-Book",
				FontSize = 14,
				PlaceholderColor = Palette._020,
				TextColor = Palette._006
			};

			frAnswer = new Frame
			{
				HasShadow = false,
				BackgroundColor = Palette._001,
				Content = entryAnswer,
				Padding = new Thickness(7, 7, 7, 7)
			};

			//Error message
			lblAnswerMsg = new Label
			{
				TextColor = Palette._015,
				FontFamily = "Gotham-Book",
				FontSize = 10,
			};

			Label lblForgotAnswer = new Label
			{
				Text = Phrases.Phrase_ForgotSecurityQuestionAnswer,
				FontSize = 12,
				TextColor = Palette._007,
				FontFamily = "Gotham-Book",
				HeightRequest = 22,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};

			//Add Tap recognizer to label
			lblForgotAnswer.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () =>
				{
					Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_UIAction, "Forgot Security Answer");
					string resultAction = await DisplayActionSheet(Phrases.Phrase_ChatForgotSecurity_Message, Phrases.Phrase_Cancel, null, Phrases.Phrase_Call, Phrases.Phrase_EmailUs);
					LogManager.ShowDebug("ActionSheet result: {0}", resultAction);

					// If the user picks Cancel or dismisses the sheet, neither branch runs and
					// nothing happens.
					if (resultAction == Phrases.Phrase_Call)
					{
						//dial the phone number
						Service.DialAssistanceCenter();
					}
					if (resultAction == Phrases.Phrase_EmailUs)
					{
						// Email help is reached through the help page, opened with this source.
						NavigateToPage(new Page_Help(HelpSource.ForgotSecurityAnswer));
					}
				})
			});

			var buttonNext = new CustomButton
			{
				Text = Phrases.Phrase_Next,
				HeightRequest = 42,
				BorderRadius = 22,
				BackgroundColor = Palette._005,
				TextColor = Palette._001,
				FontFamily = "Gotham-Book",
				FontSize = 16,
				WidthRequest = 120
			};

			//Button click starts here
			buttonNext.Clicked += async (object sender, EventArgs e) =>
			   {
				   // Both catch blocks only log the error. A failed request is not counted as a
				   // wrong answer.
				   try
				   {
					   bool hasError = false;
					   ClearErrorMessages();

					   //Check Security Answer
					   if (string.IsNullOrEmpty(entryAnswer.Text))
					   {
						   lblAnswerMsg.Text = Phrases.Phrase_RequiredAnswer;
						   hasError = true;
					   }

					   // Nothing is sent, and no attempt is counted, while the answer is empty.
					   if (hasError == true)
					   {
						   return;
					   }
					   // create request object        
					   var request = new SELLATIA.MobileSDK.Model.SecurityQuestion()
					   {
						   UserName = CurrentUser.Profile.EmailAddress,
						   answer = entryAnswer.Text.ToLower()
					   };
					   //Check how many failed attempts are left-if user reached the max, locked out for 5 mins
					   if (CheckSecurityAnswerFailureTimeDiff() == false) { return; }

					   //We need to give permission if the answer entered is right..
					   UserDialogs.Instance.ShowLoading();

					   var result = false;
					   // When offline, the answer is compared with the hash stored in local
					   // settings. In both paths the lowercased text is used, so the check ignores
					   // letter case.
					   if (Service.NetworkService.IsConnected())
						   result = await Service.SELLATIAMobileClient.Session.ValidateSecurityQuestion(request);
					   else
					   {
						   //offline check with Secured saved ques and ans..
						   if (SELLATIA.MobileSDK.Security.PasswordHash.CompareHash(request.answer, Service.LocalCache.Settings.SecurityAnswer))
							   result = true;
					   }
					   // The result is tracked as the text "True" or "False".
					   Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Validate Security Question", result.ToString());


					   UserDialogs.Instance.HideLoading();
					   // A correct answer clears the failure count, so earlier misses do not carry
					   // toward the next lockout.
					   if (result == true)
					   {
						   //we allow the user to proceed..
						   Service.LocalCache.Settings.ChatSecurityQuestionAttempt = 0;

						   //If the user called from PIN enter and trying to change PIN
						   if (navigationSource == ChatLoginSource.PINEnter)
						   {
							   // The PIN screen is told whether this is a forgotten-PIN reset or a
							   // first-time setup. Any other source leaves the user on this page.
							   await Navigation.PushAsync(new Page_Pin(PINSource.ForgotCreateNewPIN));

						   }
						   else if (navigationSource == ChatLoginSource.SetupPIN)
						   {
							   await Navigation.PushAsync(new Page_Pin(PINSource.SetCreateNewPIN));
						   }

					   }

					   else
					   {
						   //We need to update nonacceptance..
						   Service.LocalCache.Settings.ChatSecurityQuestionAttempt = Service.LocalCache.Settings.ChatSecurityQuestionAttempt + 1;

						   //locked out for 5 mins
						   if (Service.LocalCache.Settings.ChatSecurityQuestionAttempt >= 5)
						   {
							   //Updating the attempted date and Time to check 5 mins Diff
							   var attemptedDateTime = DateTime.UtcNow;
							   // The count stays at five or more, so the next press goes through
							   // the lockout check. That check reads this end time.
							   Service.LocalCache.Settings.ChatSecurityAnswerFailureTime = attemptedDateTime.AddMinutes(5);
						   }
						   await DisplayAlert(null, Phrases.Phrase_ValidateSecurityQuestionFail, Phrases.Phrase_ChatOk);
					   }
				   }
				   catch (SELLATIA.MobileSDK.SELLATIAMobileException ex)
				   {
					   //Here will catch additional exception thrown from Api layer not exposed to SDK interface.
					   UserDialogs.Instance.HideLoading();
					   LogManager.ShowDebug(ex.ToString(), false);
				   }
				   catch (Exception ex)
				   {
					   // Here will catch TimeoutException when executing request,
					   UserDialogs.Instance.HideLoading();
					   LogManager.ShowDebug(ex.ToString(), false);
				   }
				   finally
				   {
					   // Runs on every exit, including the early returns, so the loading indicator
					   // is never left showing.
					   UserDialogs.Instance.HideLoading();
				   }
			   };

			var contentStackLayout = new StackLayout
			{
				BackgroundColor = Palette._004,
				Children = {
							lblPageCaption,
							new StackLayout
							{
								Padding=new Thickness(0,20,0,10),
								Children = { lblQuestion }
							},
							frAnswer,
							lblAnswerMsg,
							 new StackLayout
									{
										Orientation = StackOrientation.Horizontal,
										Padding=new Thickness(0,5,0,0),
										Children = {
														lblForgotAnswer
													}
									},
							 new StackLayout
							 {
						Padding=new Thickness(0,35,0,0),
						HorizontalOptions=LayoutOptions.CenterAndExpand,
						Orientation = StackOrientation.Horizontal,
						Children = {
										buttonNext
									}
				}
						}
			};


			//Scroll view for mobile screen issue fix
			var scrollView = new ScrollView
			{
				Padding = new Thickness(20, 20, 20, 20),
				BackgroundColor = Palette._004,
				Content = contentStackLayout
			};


			Content = scrollView;

		}
		//if the user is not locked out or the 5 mins lockout has passed - return true else false.
		bool CheckSecurityAnswerFailureTimeDiff()
		{
			// Logic:  
			//1. Check whether the failed attempt count reached the maximum (5)
			//2. If so, compare the lockout end time with the current time
			//3. If the lockout has passed, reset the attempt count, else renew the lockout and display Account locked
			if (Service.LocalCache.Settings.ChatSecurityQuestionAttempt >= 5)
			{
				//Count this attempt
				Service.LocalCache.Settings.ChatSecurityQuestionAttempt = Service.LocalCache.Settings.ChatSecurityQuestionAttempt + 1;

				//Compare the lockout end time with the current time - if it has passed, reset the count to 0
				var today = DateTime.UtcNow;

				//Minutes left until the lockout ends
				var diffTimeMin = (Service.LocalCache.Settings.ChatSecurityAnswerFailureTime - today).TotalMinutes;

				// A zero or negative difference means the lockout end time has passed. The count
				// is reset so this press goes on to validation as a fresh attempt.
				if (diffTimeMin <= 0)
				{
					Service.LocalCache.Settings.ChatSecurityQuestionAttempt = 0;
					return true;
				}
				else
				{
					//Lockout still running, update the lockout time again
					Service.LocalCache.Settings.ChatSecurityAnswerFailureTime = today.AddMinutes(5);

					// Every press while the lockout is running pushes its end five minutes past
					// now. The wait therefore only ends after five minutes with no presses.
					Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, "Security Question Lockout");
					//give a  message to users -stating account locked..
					DisplayAlert(null, Phrases.Phrase_ChatAccountLockOut, Phrases.Phrase_ChatOk);
					// Returns false so the caller stops before validating the answer. The alert is
					// left to show on its own.
					return false;
				}
			}
			else
				return true;
		}

		//***************Clear Error Messages***************
		void ClearErrorMessages()
		{
			lblAnswerMsg.Text = string.Empty;

		}


		void ConfigureNavBar()
		{
			// Items are cleared first so that drawing the screen again does not add a second close
			// button.
			ToolbarItems.Clear();

			var closeButton = new ToolbarItem
			{
				Icon = AppImages.Icon_Close
			};
			closeButton.Clicked += (object sender, EventArgs e) =>
			{
				// Closes a modal, returns to the root of this stack, then switches to the chat
				// tab.
				Navigation.PopModalAsync();
				Navigation.PopToRootAsync();
				App.ChangeTab(Constants.TAB_CHAT, ChangeTabSource.PopUPClose);
			};
			ToolbarItems.Add(closeButton);

		}
	}
}
