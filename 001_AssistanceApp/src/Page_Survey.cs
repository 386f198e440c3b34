/*
 * Builds a chat satisfaction survey page and submits the answers for one conversation. The page
 * has a row of five tappable rating images, a row of numbers from 1 to 10 and a feedback box
 * limited to 255 characters. Tap handlers created in the constructor store the chosen values in
 * userRating and userLikelyToRecommand, and SubmitSurveyAsync reads them. Submitting checks all
 * three answers, sends a SurveyDetail through the chat client, records it in the local cache and
 * pops the page. The toolbar close icon sends a Skipped status without answers, and as a
 * Page_ChatBase the page also drives the chat inactivity state.
 */
using System;
using Acr.UserDialogs;
using AssistanceApp.Services;
using SELLATIA.MobileSDK.Chat;
using SELLATIA.MobileSDK.Chat.Model;
using Xamarin.Forms;
using AssistanceApp.Services.Analytics;

namespace AssistanceApp
{
	public class Page_Survey : Page_ChatBase
	{
		/// <summary>
		/// Replaced in DrawScreen; the rating handler reads this field at tap time, so it walks the
		/// grid that is on screen.
		/// </summary>
		Grid ratingGrid = new Grid();
		Grid numberGrid;
		/// <summary>
		/// Shared by all instances and built once in the static constructor; the number handler
		/// swaps each label between this style and the selected one.
		/// </summary>
		static Style numberLabelStyle;
		static Style numberLabelSelectedStyle;

		TapGestureRecognizer ratingTapRecognizer;
		TapGestureRecognizer numberTapRecognizer;

		Editor entryFeedback;

		/// <summary>
		/// Stored as strings, "1"–"5" for the rating and "1"–"10" for the recommendation. Until the
		/// user taps they stay null, which SubmitSurveyAsync treats as unanswered.
		/// </summary>
		string userRating;
		string userLikelyToRecommand;
		Conversation conversation;
		string surveyId;
		/// <summary>
		/// Starts as Skipped and is overwritten at the start of every submit attempt.
		/// </summary>
		SurveyStatus surveyStatus = SurveyStatus.Skipped;

		static Page_Survey()
		{
			numberLabelStyle = new Style(typeof(Label))
			{
				Setters = {
					new Setter { Property = Label.FontFamilyProperty, Value = "Gotham-Medium" },
					new Setter { Property = Label.FontSizeProperty, Value = 12},
					new Setter { Property = Label.TextColorProperty, Value = Palette._006 },
					new Setter { Property = HeightRequestProperty, Value = 30 },
					new Setter {Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					new Setter {Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center},
					new Setter {Property = BackgroundColorProperty, Value = Palette._001},
				}
			};
			// Inherits font, size, height and alignment from numberLabelStyle and overrides only
			// the background and text colours.
			var labelNumberSelectedStyle = new Style(typeof (Label)) { BasedOn = numberLabelStyle };
			labelNumberSelectedStyle.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Palette._005 });
			labelNumberSelectedStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Palette._001 });

			numberLabelSelectedStyle = labelNumberSelectedStyle;
		}

		/// <summary>
		/// Private; outside code builds the page through the overload that also takes surveyId.
		/// </summary>
		Page_Survey(Conversation conversation)
		{
			this.conversation = conversation;
			NavigationPage.SetHasBackButton(this, false);

			ratingTapRecognizer = new TapGestureRecognizer();
			// Marks images as checked from left to right up to the tapped one, unchecks the rest
			// and uses the checked count as the rating. For example, tapping the third image
			// checks images 1–3, state turns false after image 3, images 4 and 5 are unchecked and
			// userRating becomes "3".
			ratingTapRecognizer.Tapped += (sender, e) =>
			{
				var selectableImage = sender as SelectableImage;
				bool state = true;
				int rating = 0;
				foreach (var item in ratingGrid.Children)
				{
					var image = item as SelectableImage;
					image.Source = state ? AppImages.ICON_SaveLocationChecked : AppImages.ICON_SaveLocationUnchecked;
					if (state)
					{
						rating++;
						state = image != selectableImage;
					}
				}
				userRating = rating.ToString();
			};

			numberTapRecognizer = new TapGestureRecognizer();
			// Highlights only the tapped label and gives the other nine the plain style, so
			// exactly one number looks selected; its text, such as "7", becomes the answer.
			numberTapRecognizer.Tapped += (sender, e) =>
			{
				var selectableLabel = sender as SelectableLabel;
				ShowDebug("Selected button {0} ", selectableLabel.Text);
				foreach (var item in numberGrid.Children)
				{
					item.Style = item == sender as SelectableLabel ? numberLabelSelectedStyle : numberLabelStyle;
				}
				userLikelyToRecommand = selectableLabel.Text;
			};

			// Must run after both recognizers exist, because DrawScreen attaches them to every
			// image and number label it creates.
			DrawScreen();
			SubscribeToLanguageChange();
		}

		public Page_Survey(Conversation conversation, String surveyId) : this(conversation)
		{
			ShowDebug("Survey for conversionID {0} and Survey ID {1}", conversation, surveyId);
			// Set after DrawScreen has run; the controls do not use it, and only SubmitSurveyAsync
			// reads it.
			this.surveyId = surveyId;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void DrawScreen()
		{
			base.DrawScreen();

			Title = Phrases.Phrase_Survey;

			var labelTextStyle = new Style(typeof(Label))
			{
				Setters = {
					new Setter { Property = Label.FontFamilyProperty, Value = "Gotham-Medium" },
					new Setter { Property = Label.FontSizeProperty, Value = 14 },
					new Setter { Property = Label.TextColorProperty, Value = Palette._001 },
				}
			};

			var label = new Label
			{
				Style = labelTextStyle,
				Text = Phrases.Message_ChatExperience
			};


			// Five Auto columns, one for each rating image. Each image's ClassId holds its 1-based
			// position, but the handler counts positions and does not read it.
			ratingGrid = new Grid
			{
				ColumnSpacing = 5,
				Padding = new Thickness(20, 0, 20, 30),
				HorizontalOptions = LayoutOptions.Start,
				RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
					},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
					}
			};

			for (int i = 0; i < 5; i++)
			{
				var ratingImage = new SelectableImage
				{
					HeightRequest = 35,
					ClassId = (i + 1).ToString(),
					Source = AppImages.ICON_SaveLocationUnchecked,
				};
				ratingImage.GestureRecognizers.Add(ratingTapRecognizer);
				ratingGrid.Children.Add(ratingImage, i, 0);
			}

			var recommendLabel = new Label
			{
				Style = labelTextStyle,
				Text = Phrases.Message_ChatRecommend
			};

			// Ten equal Star columns split the width evenly among the numbers 1 to 10.
			numberGrid = new Grid
			{
				ColumnSpacing = 2,
				Padding = 2,
				RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
					},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					}
			};


			// The Star middle column pushes the low-end caption to the left edge and the high-end
			// caption to the right edge, beneath the ends of the number row.
			var recommendationGrid = new Grid
			{
				Padding = 2,
				RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
					},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
					},
				Children =
					{
						{ new Label { Style = labelTextStyle, Text = Phrases.Phrase_NotLikely }, 0, 0 },
						{ new Label { Style = labelTextStyle, Text = Phrases.Phrase_MostLikely }, 2, 0 },
					}
			};

			for (int i = 0; i < 10; i++)
			{
				var numberLabel = new SelectableLabel
				{
					Style = numberLabelStyle,
					ClassId = (i + 1).ToString(),
					Text = (i + 1).ToString(),

				};
				numberLabel.GestureRecognizers.Add(numberTapRecognizer);
				numberGrid.Children.Add(numberLabel, i, 0);
			}

			var labelChatScore = new Label
			{
				Style = labelTextStyle,
				Text = Phrases.Message_ChatScore
			};

			entryFeedback = new Editor()
			{
				BackgroundColor = Palette._001,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 100,
				Margin = new Thickness(0, 10, 0, 0),
				TextColor = Palette._007,
			};

			// At 255 the behavior rejects any edit that would go past the limit, so the submitted
			// feedback never exceeds that length.
			var behavior = new EditorLengthBehavior();
			behavior.MaxLength = 255;
			entryFeedback.Behaviors.Add(behavior);

			var scrollView = new ScrollView
			{
				Content = new StackLayout
				{
					BackgroundColor = Palette._003,
					Padding = 20,
					Spacing = 20,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Children =
					{
						label,
						ratingGrid,
						recommendLabel,
						new StackLayout
						{
							Spacing = 0,
							Children =
							{
								numberGrid,
								recommendationGrid,
								new BoxView { HeightRequest = 20 },
								labelChatScore,
								entryFeedback,
							}
						},
						SaveButton(),
					}
				}
			};

			this.Content = scrollView;
			ToolbarItem toolbarItemClose = new ToolbarItem
			{
				Icon = AppImages.Icon_Close,
			};

			// Closing submits with skip set, so a Skipped status is sent rather than the page
			// simply being left; the task is not awaited.
			toolbarItemClose.Clicked += (sender, e) =>
			{
				SubmitSurveyAsync(true).ConfigureAwait(false);
			};

			// Clearing first keeps a single close item if DrawScreen runs again.
			this.ToolbarItems.Clear();
			this.ToolbarItems.Add(toolbarItemClose);
		}

		View SaveButton()
		{
			// A corner radius of half the 36 height fully rounds the button's ends.
			var button = new CustomButton
			{
				WidthRequest = 100,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 36,
				BorderRadius = 36 / 2,
				BackgroundColor = Palette._005,
				TextColor = Palette._001,
				FontFamily = "Gotham-Book",
				FontSize = 16,
				FontAttributes = FontAttributes.Bold,
				Text = Phrases.Phrase_ChatSubmit
			};
			button.Clicked += (sender, e) =>
			{
				SubmitSurveyAsync(false).ConfigureAwait(false);
			};

			return button;
		}

		async System.Threading.Tasks.Task SubmitSurveyAsync(bool skip)
		{
			// The status and the analytics event are set before the checks below, so an incomplete
			// submit still logs Completed.
			surveyStatus = skip ? SurveyStatus.Skipped : SurveyStatus.Completed;
			Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Chat, $"Survey {surveyStatus.ToName()}");

			// Answers are checked in screen order. The alert for the first missing answer repeats
			// that question's text, and the submit stops there.
			if(!skip)
			{
				if (string.IsNullOrEmpty(userRating))
				{
					await DisplayAlert(Phrases.Phrase_RequireField, Phrases.Message_ChatExperience, Phrases.Phrase_OK);
					return;
				}
				if (string.IsNullOrEmpty(userLikelyToRecommand))
				{
					await DisplayAlert(Phrases.Phrase_RequireField, Phrases.Message_ChatRecommend, Phrases.Phrase_OK);
					return;
				}
				if (string.IsNullOrEmpty(entryFeedback.Text))
				{
					await DisplayAlert(Phrases.Phrase_RequireField, Phrases.Message_ChatScore, Phrases.Phrase_OK);
					return;
				}
			}

			// With no survey ID nothing is sent; the user is told and the page closes, whether the
			// survey was skipped or completed.
			if (string.IsNullOrEmpty(surveyId))
			{
                await DisplayAlert(Phrases.Phrase_RequireField, "Survey link not found", Phrases.Phrase_OK);
				CloseSurvey();
				return;
			}
            
			var surveyDetail = new SurveyDetail()
			{
				ConversationId = conversation.ConversationId,
                SurveyId = surveyId,
				SurveyStatus = surveyStatus,
				ContactForFurtherInfo = "yes",
			};

			// A skipped survey sends only the IDs and the status, leaving rating, recommendation
			// and feedback unset.
			if(!skip)
			{
				surveyDetail.Rating = userRating;
				surveyDetail.LikelyToRecommend = userLikelyToRecommand;
				surveyDetail.Feedback = entryFeedback.Text;
			}

			UserDialogs.Instance.ShowLoading();

			try
			{
				// Only a true result updates the cache and closes the page. A false result only
				// hides the loader in finally, so the survey stays open for another try.
				if (await Service.SELLATIAMobileChatClient.Services.SubmitSurvey(Service.LocalCache.Settings.IndividualID, surveyDetail))
				{
					UserDialogs.Instance.HideLoading();
					Service.LocalCache.UpdateSurvey(conversation.ConversationId, surveyDetail);
					if(!skip)
					{
						// Shown for 2000 ms, and only for completed surveys.
						UserDialogs.Instance.ShowSuccess(Phrases.Message_SurveySubmitted, 2000);
					}
					CloseSurvey();
				}
			}
			catch (SELLATIAMobileException ex)
			{
				// That one error code gets the cannot-connect message; every other SDK error and
				// any other exception get the generic help text.
				if (ex.ErrorCode.Equals("E0001251"))
				{
					await DisplayAlert(null, Phrases.Phrase_UnableToConnectToServer, Phrases.Phrase_OK);
				}
				else
				{
					await DisplayAlert(null, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
				}
			}
			catch (Exception e)
			{
				await DisplayAlert(null, Phrases.Phrase_ErrorHelp, Phrases.Phrase_OK);
				ShowDebug(e.StackTrace);
			}
			finally
			{
				// Runs after success, a false result or an exception, so the loading indicator is
				// hidden whichever path was taken.
				UserDialogs.Instance.HideLoading();
			}
		}

		void CloseSurvey()
		{
			// Pops this page from the navigation stack without awaiting the returned task.
			Navigation.PopAsync();
		}
	}
}
