/*
 * Builds a horizontal row of an alert icon and a label whose highlight text is drawn in a second
 * color, and raises Tapped when the row is tapped. The constructor sets the initial look, and
 * SetLayout can later hide the icon and restyle the label.
 */
using System;
using Xamarin.Forms;

namespace AssistanceApp
{
	public class OverlayRequirementView : ContentView
	{
		Image requirementIcon;
		OverlayRequirementLabel requirementLbl;
		public event EventHandler Tapped;

		public OverlayRequirementView(string mainText, string textToUnderline)
		{
			requirementIcon = new Image 
			{ 
				HeightRequest = 26,
				WidthRequest = 30,
				Source = AppImages.OverlayAlert
			};

			requirementLbl = new OverlayRequirementLabel
			{
				Text = mainText,
				HighlightText = textToUnderline,
				TextColor = Color.White,
				HighlightTextColor = Palette._005,
				FontFamily = "Gotham-Book",
				FontSize = 19
			};

			var tapRecognizer = new TapGestureRecognizer();
			// The recognizer is attached to the whole StackLayout, so a tap on either the icon or
			// the label raises Tapped with this view as sender.
			tapRecognizer.Tapped += (sender, e) =>
			{
				Tapped?.Invoke(this, new EventArgs());
			};

			Content = new StackLayout 
			{ 
				Orientation = StackOrientation.Horizontal, 
				Children = { requirementIcon, requirementLbl },
				GestureRecognizers = 
				{
					tapRecognizer
				}
			};
		}

		public void SetLayout(bool shouldShowImage, Color textColor, Color highlightTextColor, string fontFamily, double fontSize)
		{
			if (requirementIcon != null)
			{
				requirementIcon.IsVisible = shouldShowImage;
			}

			if (requirementLbl != null)
			{
				requirementLbl.TextColor = textColor;
				requirementLbl.HighlightTextColor = highlightTextColor;
				requirementLbl.FontFamily = fontFamily;
				requirementLbl.FontSize = fontSize;
			}
		}
	}
}
