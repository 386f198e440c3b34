/*
 * Confirms a registration by putting the given email address into a formatted success message,
 * with an OK button that calls App.ShowLoginPage.
 */
using System;

using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace AssistanceApp
{
	public class Page_RegisterSuccess : Page_Base
	{
		public Page_RegisterSuccess (string emailAddress)
		{
			Title = Phrases.Phrase_Register;

            ExtendedLabel lblSuccess = new ExtendedLabel { FontSize = 16, TextColor = Palette._011, FontFamily = "Gotham-Book", AutomationId="lblEmailNotifySuccess"};
            // The email address fills the format placeholder in the phrase; a null address gives
            // an empty slot.
            lblSuccess.Text = string.Format(Phrases.Phrase_ValidRegistration, emailAddress);

			var button = new CustomButton
			{
				Margin = new Thickness (50, 20),
				WidthRequest = 120,
				HeightRequest = 36,
				BorderRadius = 18,
				BackgroundColor = Colors.ButtonDarkBackgroundColor,
				TextColor = Palette._001,
				FontFamily = "Gotham-Book",
				FontSize = 16,
				Text = Phrases.Phrase_OK,
                AutomationId = "btnOK"
            };
			button.Clicked += (object sender, EventArgs e) => {
				App.ShowLoginPage ();
			};



			var layout = new StackLayout { Padding = new Thickness(15), BackgroundColor = Color.White, Children = { lblSuccess, button } };

			Content = layout;

			// Removes the navigation bar back button, so OK is the on-screen way to leave this
			// page.
			NavigationPage.SetHasBackButton(this, false);

		}

		/// <summary>
		/// Returning false leaves the hardware back press unhandled, so the default back navigation
		/// still runs.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return false;
		}

	}
}
