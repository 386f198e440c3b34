/*
 * Shows the app's settings as a single table section of navigation rows, with a Logout toolbar
 * button. The whole table is rebuilt each time the page appears. Which rows are included depends
 * on flags read from Service.LocalCache at that moment: profile creation, push membership,
 * assistance-centre calling and China restriction. Most rows navigate through
 * NavigateToPageCommand, passing a page type as the parameter. The Profile and Push rows call
 * NavigateToPage directly. Rate App does not navigate at all; it only raises OnRateApp, so it
 * depends on whoever subscribes to that event.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using Plugin.PushNotification;

namespace AssistanceApp
{
	/// <summary>
	/// DESCRIPTION:
	/// This class defines a Page which inherits the
	/// characteristics of the Page_Base class.  
	/// This permits us to use it as a Xamarin Page object.
	/// </summary>
	public class Page_Settings : Page_Base
	{
		#region "EVENTS"
		public event EventHandler OnRateApp;
		public event EventHandler OnSendFeedback;
		#endregion

		public Page_Settings() : base ()
		{
		}

		/// <summary>
		/// We OnAppearing() the Page
		/// </summary>
		protected override void OnAppearing()
		{
			// The screen is drawn before base.OnAppearing. Returning to this page therefore shows
			// rows that match the current cache state, for example after the language or
			// membership has changed.
			DrawScreen();
			base.OnAppearing();
		}

		/// <summary>
		/// DESCRIPTION:
		/// This function creates our master content view and all of it's child controls.
		/// </summary>
		protected override void DrawScreen()
		{
			#region "NavBarToolbarItems - Navigation Bar and Menu"
			Title = Phrases.Phrase_Settings;
			// DrawScreen runs on every appearance. Without this Clear, each return to the page
			// would add another Logout button.
			ToolbarItems.Clear();

			var LogoutToolbarItem = new ToolbarItem
			{
				Text = Phrases.Phrase_Logout
			};

			LogoutToolbarItem.Clicked += (sender, e) =>
			{
				LogManager.ShowDebug(string.Format("SETTINGS_PAGE Logout - Forwarding to Login Page"));
				App.ShowLoginPage();
			};

			ToolbarItems.Add(LogoutToolbarItem);
			#endregion

			#region "SECTION_00 - List of disclosure buttons
			var viewProfile = new TextCell { Text = Phrases.Phrase_Profile, StyleId = "disclosure" };
			viewProfile.Tapped +=
				delegate
				{
					NavigateToPage(new Page_Settings_Profile());
				};

			var pushSettings = new TextCell { Text = Phrases.Phrase_PushSettings, StyleId = "disclosure" };
			pushSettings.Tapped += (sender, e) =>
			{
				OpenPushSettings();
			};

			// The page is passed as a Type rather than an instance, so no page object is created
			// until the row is actually tapped.
			var sendFeedback = new TextCell
			{
				Text = Phrases.Phrase_Feedback,
				StyleId = "disclosure",
				Command = NavigateToPageCommand,
				CommandParameter = typeof(Page_Settings_Feedback)
			};

			var viewHelpCenter = new TextCell
			{
				Text = Phrases.Phrase_HelpCenter,
				StyleId = "disclosure",
				Command = NavigateToPageCommand,
				CommandParameter = typeof(Page_Settings_HelpCenter)
			};

			var syncDevice = new TextCell
			{
				Text = Phrases.Phrase_SyncDevice,
				StyleId = "disclosure",
				Command = NavigateToPageCommand, 
				CommandParameter = typeof(Page_Settings_SyncDevice)
			};

			var rateApp = new TextCell
			{
				Text = Phrases.Phrase_RateApp,
				StyleId = "disclosure",
			};

			rateApp.Tapped += (sender, e) =>
			{
				// The null-conditional call means that tapping Rate App does nothing if no handler
				// is attached to OnRateApp.
				OnRateApp?.Invoke(this, new EventArgs());
			};

			var viewMemberBenefits = new TextCell
			{
				Text = Phrases.Phrase_MemberBenefits,
				StyleId = "disclosure",
				Command = NavigateToPageCommand, 
				CommandParameter = typeof(Page_Settings_MemberBenefits)
			};

			var viewLanguageSettings = new TextCell
			{
				Text = Phrases.Phrase_Language,
				StyleId = "disclosure",
				Command = NavigateToPageCommand,
				CommandParameter = typeof(Page_Settings_Language)
			};

			var viewAssistanceCenters = new TextCell
			{
				Text = Phrases.Phrase_AssistanceCenters, 
				StyleId = "disclosure",
				Command = NavigateToPageCommand, 
				CommandParameter = typeof(Page_Settings_AssistanceCenters)
			};

			var viewOurClinics = new TextCell
			{
				Text = Phrases.Phrase_Clinics,
				StyleId = "disclosure",
				Command = NavigateToPageCommand,
				CommandParameter = typeof(Page_OurClinics)
			};

			var viewTermsAndConditions = new TextCell
			{
				Text = Phrases.Phrase_TermsAndConditions,
				StyleId = "disclosure",
				Command = NavigateToPageCommand,
				CommandParameter = typeof(Page_Settings_Terms)
			};

			var viewPrivacyPolicy = new TextCell
			{
				Text = Phrases.Phrase_PrivacyPolicy,
				StyleId = "disclosure",
				Command = NavigateToPageCommand,
				CommandParameter = typeof(Page_Settings_Privacy)
			};

			// Rows are added in a fixed order, and only the conditional rows can be missing. For
			// example, a user with no push membership who cannot create a profile sees Language as
			// the first row.
			TableSection settingsTableSection = new TableSection();
			if (Service.LocalCache.UserCanCreateProfile){
				settingsTableSection.Add(viewProfile);
			}
			if (Service.LocalCache.CurrentUser.Membership.PushNotifications)
			{
				settingsTableSection.Add(pushSettings);
			}
			settingsTableSection.Add(viewLanguageSettings);
			if (Service.LocalCache.CurrentLocationAllowsCallingAssistanceCenter)
			{
				settingsTableSection.Add(viewAssistanceCenters);
			}
			settingsTableSection.Add(viewOurClinics);
			settingsTableSection.Add(viewHelpCenter);
			settingsTableSection.Add(syncDevice);
			// When China restriction is on, Rate App is shown only on Android. When it is off, the
			// row is shown on every platform.
			if (Service.LocalCache.Settings.IsChinaRestricted)
			{
				if (Device.RuntimePlatform == "Android")
				{
					settingsTableSection.Add(rateApp);
				}
			}
			else
			{
				settingsTableSection.Add(rateApp);
			}
			settingsTableSection.Add(viewMemberBenefits);
			settingsTableSection.Add(sendFeedback);
			settingsTableSection.Add(viewTermsAndConditions);
			settingsTableSection.Add(viewPrivacyPolicy);

			// TableIntent.Settings asks the platform to render the table in its settings-list
			// style.
			var menuTableView = new TableView
			{
				BackgroundColor = Palette._001,
				Intent = TableIntent.Settings,
				Root = new TableRoot 
												{
													settingsTableSection	
												}
			};
			Content = menuTableView;
			#endregion
		}


		public void OpenPushSettings()
		{
			//Check push settings
			if (!Service.LocalCache.CurrentUser.Membership.PushNotifications)
			{
				return;
			}
				
			NavigateToPage(new Page_Settings_PushSettings(false));
		}
	}
}
