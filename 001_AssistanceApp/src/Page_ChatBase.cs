/*
 * Base page for chat screens that sets a flag in the local cache while a chat page is showing and
 * stores a UTC timestamp when one disappears. ChatInactivityProcess later compares that timestamp
 * with the current time. After 20 or more minutes it can switch back to the previous tab and start
 * PIN verification when the app is resuming; otherwise it clears the timestamp.
 */
using System;
using Acr.UserDialogs;
using AssistanceApp.Services;
using Xamarin.Forms;
using AssistanceApp.Enums;

namespace AssistanceApp
{
	public class Page_ChatBase : Page_Base
	{
		public Page_ChatBase() : base()
		{

		}

		public Page_ChatBase(string pageTitle) : base(pageTitle)
		{

		}

		protected override void OnAppearing()
		{
			Service.LocalCache.CurrentlyInChat = true;
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			Service.LocalCache.CurrentlyInChat = false;
			base.OnDisappearing();
			// Runs after the flag is cleared, so leaving any chat page starts the inactivity
			// clock.
			ChatInactivityStart();
		}

		public static void ChatInactivityProcess()
		{
			DateTime dateTimeNow = DateTime.UtcNow;
			DateTime dateTimeStop = Service.LocalCache.Settings.ChatInactivityStartTime;

			// DateTime.MinValue means no inactivity period is pending, so a cleared timestamp
			// skips all checks.
			if (Service.LocalCache.Settings.ChatInactivityStartTime.Date != DateTime.MinValue.Date)
			{
				// The cast truncates: 19.9 minutes counts as 19 and clears the timestamp. At 20 or
				// more the timestamp is kept, so later calls still see the timeout.
				if ((int)dateTimeNow.Subtract(dateTimeStop).TotalMinutes >= 20)
				{
					if (App.changeTabFrom == ChangeTabSource.PINVerification || App.changeTabFrom == ChangeTabSource.Notification)
					{
						App.changeTabFrom = ChangeTabSource.NoAction;
					}
					if (App.isResume)
					{
						App.isResume = false;
						App.tabbedHome.CurrentPage = App.previousTab;
						TaskErrorHandler.FireAndForgetSafeAsync(App.PINVerificationPopUp());
					}
				}
				else
				{
					Service.LocalCache.Settings.ChatInactivityStartTime = DateTime.MinValue;
				}
			}
		}

		public static void ChatInactivityStart()
		{
			Service.LocalCache.Settings.ChatInactivityStartTime = DateTime.UtcNow;
		}
	}
}
