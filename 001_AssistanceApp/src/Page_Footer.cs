/*
 * Builds the small terms-of-service footer as one horizontal row: the lead-in sentence, an
 * underlined link, and an extra trailing label that is only shown for Korean. All three labels
 * share the same font size and colour. Tapping the link records an analytics UI event and then
 * pushes the terms page onto the navigation stack.
 */
using System;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace AssistanceApp
{
	public class Page_Footer : ContentView
	{
		ExtendedLabel lblTermsOfServiceLink;
		Label lblTermsPart1;
		Label lblTermsPart2;

		public Page_Footer()
		{
			lblTermsPart1 = new Label
			{
				FontFamily = "Gotham-Medium",
				FontSize = 10,
				TextColor = Palette._001,
				Text = Phrases.Phrase_LoginTOS
			};

			// Starts out hidden and only receives text in the Korean branch. In every other
			// language it stays empty and invisible, so the row shows just the sentence and the
			// link.
			lblTermsPart2 = new Label
			{
				FontFamily = "Gotham-Medium",
				FontSize = 10,
				TextColor = Palette._001,
				IsVisible = false
			};

			// For Korean the phrase is cut at "SOS" so the link sits mid-sentence; this assumes
			// "SOS" occurs once with text on both sides, otherwise termsParts[1] throws IndexOutOfRange.
			if (Service.LocalCache.Settings.CurrentInterfaceLanguage == Constants.LOCALE_KOREA)
			{
				lblTermsPart2.IsVisible = true;
				string[] sep = { "SOS" };
				var termsParts = lblTermsPart1.Text.Split(sep, StringSplitOptions.RemoveEmptyEntries);
				// Split drops the separator, so "SOS" is added back to the first half. This keeps
				// the full wording when the link is placed between the two halves.
				lblTermsPart1.Text = termsParts[0] + "SOS";
				lblTermsPart2.Text = termsParts[1];
			}
			else
			{
				lblTermsPart2.IsVisible = false;
			}

			lblTermsOfServiceLink = new ExtendedLabel
			{
				Text = Phrases.Phrase_TermsAndConditions,
				FontFamily = "Gotham-Book",
				FontSize = 10,
				IsUnderline = true,
				TextColor = Palette._001
			};

			// The link is an ExtendedLabel, so it is made clickable by attaching a tap gesture
			// that runs the handler below.
			lblTermsOfServiceLink.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() => lblTermsOfServiceLink_Clicked()),
			});
				
			var termsofService = new StackLayout
			{
				Padding = new Thickness(0, 5, 0, 16),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					lblTermsPart1,
					lblTermsOfServiceLink,
					lblTermsPart2
				}

			};

			Content = termsofService;
		}

		void lblTermsOfServiceLink_Clicked()
		{
			Service.AnalyticsService.Track_App_Event(Services.Analytics.EventCategory.CATEGORY_UIAction, "Footer Terms Link");
			// PushAsync is not awaited. It relies on this view being hosted inside a page that has
			// a navigation stack.
			Navigation.PushAsync(new Page_Settings_Terms());
		}
	}
}
