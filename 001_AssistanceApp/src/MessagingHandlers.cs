/*
 * Provides static helpers that put alerts, modal pages and popups on the application's main page,
 * mostly through Device.BeginInvokeOnMainThread. Each page helper wraps its page in a
 * NavigationPage with the shared bar colours and pushes it modally. Several first check
 * TopMostPageType so a page already on top is not opened twice. ShowCheckInPage chains checks on
 * network, user membership, profile and location before opening check-in. Its profile step goes
 * through PromptAndCreateProfile and ShowProfilePage, whose close paths end in ShowFindMeOverlay.
 * Other flows raise MessagingCenter messages such as "NoNetwork", "PromptTurnOnFindMe",
 * "NotificationSettingsPage" and "OpenOverlays" for their subscribers.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Plugin.Permissions;
using AssistanceApp.Enums;

namespace AssistanceApp
{
	public class MessagingHandlers
    {
        public MessagingHandlers()
        {
        }

        public static void ShowAlert_NoLocationServices()
        {
            Device.BeginInvokeOnMainThread(async () => {
                // DisplayAlert returns true only when the Settings button is chosen, which then
                // opens the app's system settings.
                var answer = await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_LocationOff, Phrases.Phrase_Settings, Phrases.Phrase_Cancel);
                if (answer)
                {
                    CrossPermissions.Current.OpenAppSettings();
                }
            });
        }

        public static void ShowAlert_NoNetwork()
        {
            Device.BeginInvokeOnMainThread(async () => {
                await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
            });
        }

        /// <summary>
        /// Returns false in every case, so callers must re-read LocalCache.UserHasProfile to learn
        /// the outcome. A Yes answer only starts the profile page push and does not wait for the
        /// user to finish it.
        /// </summary>
        public static async Task<bool> PromptAndCreateProfile(){

            if (Service.NetworkService.IsConnected()) 
            {
                var answer = await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Confirm, Phrases.Phrase_ProfileCreationConfirmation, Phrases.Phrase_Yes, Phrases.Phrase_No);
                if (answer) 
                {
                    ShowProfilePage(Enums.ProfileSource.Checkin);
                }
            }
            else 
            {
                ShowAlert_NoNetwork();
            }
            return false;
        }

		public static void PromptToTurnOnFindMe(){

			// Users who are not logged in get no prompt at all.
			if (!Service.LocalCache.UserLoggedIn) {
				return;
			}

			Device.BeginInvokeOnMainThread(async () => {
				var answer = await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_OverlayFindMeAlert, Phrases.Phrase_Yes, Phrases.Phrase_No);
				if (answer) {
					// Does not open the settings page itself; it asks a "NotificationSettingsPage"
					// subscriber to do so.
					MessagingCenter.Send(new GenericTaskMessage(), "NotificationSettingsPage");
				}
			});
		}

		public static void ShowAlertDetailPage(int alertId)
		{
			LogManager.ShowDebug("MESSAGE_HANDLERS: Show Alert Detail Page: ");

			var page = new Page_AlertDetail(alertId);

			// The flag is set before the page is pushed, so it is already true while the detail
			// page is open.
			App.isReturnFromAlertDetail = true;
			page.ToolbarItems.Add(new ToolbarItem()
            {
				Icon = AppImages.Icon_Close,
                Command = new Command(() =>
                {

					// Pops whatever modal is on top of the main page, and the pop is not awaited
					// before the log line.
					Application.Current.MainPage.Navigation.PopModalAsync();

					LogManager.ShowDebug("MESSAGE_HANDLERS: Close Alert Detail Page: ");
                })
            });

            var navPage = new NavigationPage(page) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };

            Device.BeginInvokeOnMainThread(async () =>
            {
				await Application.Current.MainPage.Navigation.PushModalAsync(navPage);
           
            });
		}

        /// <summary>
        /// Reads "sourceId" and "alertId" from data. For example, {"sourceId":
        /// (int)CheckInSource.AlertPushNotifcation, "alertId": 42} opens check-in for alert 42 and
        /// arms the Find Me prompt for when it closes.
        /// </summary>
        public static async Task ShowCheckInPage(System.Collections.Generic.Dictionary<string, int> data)
        {
            LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage");
            //If its already open dont re-open it just exit
            if (Application.Current.MainPage.TopMostPageType() == typeof(Page_CheckInX))
            {
                return;
            }

            int sourceId = 0;
            int sourceAlertId = 0;
            // A missing key sets the out value to 0 rather than throwing, but a null dictionary
            // would throw.
            data.TryGetValue("sourceId", out sourceId);
            data.TryGetValue("alertId", out sourceAlertId);

            // Without a connection it raises a "NoNetwork" message instead of calling
            // ShowAlert_NoNetwork directly, and opens nothing.
            if (!Service.NetworkService.IsConnected())
            {
                MessagingCenter.Send(new GenericTaskMessage(), "NoNetwork");
                return;
            }

			//Need to wait for the login to completed
            if (Service.Settings.CurrentUser == null || Service.Settings.CurrentUser.Membership == null)
            {
                // Login fills in CurrentUser and Membership, so a call made before that finishes
                // exits silently.
                LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage - CurrentUser or Membership is null so exiting");
                return;
            }

            if (!Service.Settings.CurrentUser.Membership.LocationTracking)
            {
                LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage - Membership does not have Checkin so exiting");
                return;
            }
            var hasProfile = Service.LocalCache.UserHasProfile;
            if (!hasProfile)
            {
                LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage - user has no profile so prompting");
                await PromptAndCreateProfile();
                // ShowProfilePage pushes on the main thread without being awaited, so this check
                // can run before the user has finished the profile page.
                if (Service.LocalCache.UserHasProfile && !(await Service.LocationService.IsEnabledAsync()))
                {
                    ShowAlert_NoLocationServices();
                }
            }

			hasProfile = Service.LocalCache.UserHasProfile;
			// Stops only when there is neither a profile nor enabled location. A user without a
			// profile but with location on still reaches check-in, as does a user with a profile
			// but location off.
			if (!hasProfile && !await Service.LocationService.IsEnabledAsync())
			{
				return;
			}

			var page = new Page_CheckInX(sourceId, sourceAlertId);
            var navPage = new NavigationPage(page) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };

            //Have to place it afer creating the checkin because it wont trigger after page is created
            if (sourceId == (int)CheckInSource.AlertPushNotifcation)//Came from incident prompted
            {
                LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage - Came from Incident Prompted so we set to prompt for finder on close of checkin");
                // The handler is attached before the push, so closing the check-in modal triggers
                // it.
                page.OnModalClosed += (object sender, EventArgs e) =>
                {
                    // Prompts only while the LocationFinder setting is off, and does so through
                    // the "PromptTurnOnFindMe" message.
                    if (!Service.Settings.LocationFinder)
                    {
                        LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage - Prompt to turn on Location Finder");
						MessagingCenter.Send(new GenericTaskMessage(), "PromptTurnOnFindMe");
                    }
                };
            }

            LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage - Pushing Page");
            Device.BeginInvokeOnMainThread(async () =>
            {
				await Application.Current.MainPage.Navigation.PushModalAsync(navPage);
            });
        }

        public static void ShowNotificationSettingsPage()
        {
			if (Application.Current.MainPage.TopMostPageType() == typeof(Page_Settings_PushSettings))//If its already open dont re-open it just exit
			{
				return;
			}

            LogManager.ShowDebug("Show Location Settings Page: ");

			var page = new Page_Settings_PushSettings(true);

            page.ToolbarItems.Add(new ToolbarItem()
            {
                Text = Phrases.Phrase_Close,
                Command = new Command(() =>
                {
					Application.Current.MainPage.Navigation.PopModalAsync();              
                })
            });

            var navPage = new NavigationPage(page) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };

            Device.BeginInvokeOnMainThread(async () =>
            {
				await Application.Current.MainPage.Navigation.PushModalAsync(navPage);              
            });
        }

		public static void ShowProfilePage(Enums.ProfileSource source = Enums.ProfileSource.Overlay)
        {
            // Unlike the other guards, this one inspects the current tab page rather than
            // MainPage.
            if (App.CurrentTabPage().TopMostPageType() == typeof(Page_Settings_Profile))
            {
                return;
            }

            if (Service.NetworkService.IsConnected())
            {
                LogManager.ShowDebug("Show Profile Page: ");

                var page = new Page_Settings_Profile(source);

                page.ToolbarItems.Add(new ToolbarItem()
                {
                    Text = Phrases.Phrase_Close,
                    Command = new Command(async () =>
                    {
						LogManager.ShowDebug("MessageHandlers: Closed Profile Page from Nav Bar");
						// Closing from the nav bar pops without animation and shows the Find Me
						// overlay with showSettingsAlert false.
						await Application.Current.MainPage.Navigation.PopModalAsync(false);

                        await ShowFindMeOverlay(false);                       
                    }
                    )
                });

                var navPage = new NavigationPage(page) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };
				 
				// Only pages opened from the overlay get this handler, which shows the overlay
				// with showSettingsAlert true. Pages opened from the check-in flow close without
				// it.
				if (source == Enums.ProfileSource.Overlay)
				{
					page.OnModalClosed += async (object sender, EventArgs e) => {
                        LogManager.ShowDebug("MessageHandlers: Closed Profile Page from Button");
                        await ShowFindMeOverlay(true);
					};
				}

				Device.BeginInvokeOnMainThread(async () =>
				{
					await Application.Current.MainPage.Navigation.PushModalAsync(navPage);
				});
            }
            else
            {
                ShowAlert_NoNetwork();
            }
        }

        public static async Task SyncCountryAlerts()
        {
            await Service.LocalCache.SynchronizeCountryAlerts();
            // The completion message is sent only after the sync is awaited; if the sync throws,
            // no message is sent.
            MessagingCenter.Send(new SyncStatusMessage("ALERTS_DETAIL_SYNC_COMPLETED"), "SyncAlertsForAlertDetailCompleted");
            LogManager.ShowDebug("ALERTS_DETAIL_SYNC_COMPLETED: Sync Completed");
        }

		public static void ShowTermsAndConditions()
        {
            LogManager.ShowDebug("Show Terms and Conditions Page: ");

            var page = new Page_Settings_Terms(true, Enums.TCNavigationEnum.NONE, Enums.RegistrationSource.Login);
            
            var navPage = new NavigationPage(page) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };

			// Whether "OpenOverlays" is sent on close depends on HasViewedOverlayAwarness at the
			// time the page opens, not when it closes.
			if (!Service.LocalCache.Settings.HasViewedOverlayAwarness)
			{
				LogManager.ShowDebug("MESSAGE_HANDLERS: ShowCheckinPage - Came from Incident Prompted so we set to prompt for finder on close of checkin");
				page.OnModalClosed += (object sender, EventArgs e) =>
				{
					MessagingCenter.Send(new GenericTaskMessage(), "OpenOverlays");
				};
			}

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(navPage);
            });
        }

        public static async Task ShowAwarenessOverlay(bool showSettingsAlert = false)
        {
            LogManager.ShowDebug("MessageHandlers: ShowFAwarenessOverlay");
            // Uses Rg.Plugins.Popup to push the overlay as an animated popup above the current
            // page rather than as a modal.
            await Application.Current.MainPage.Navigation.PushPopupAsync(new Page_Overlay_Awarness(showSettingsAlert), true);
        }

		public static async Task ShowFindMeOverlay(bool showSettingsAlert = false)
        {
            LogManager.ShowDebug("MessageHandlers: ShowFindMeOverlay");
            // Shows the auto-emergency page as an animated popup. ShowProfilePage's close paths
            // pass false from the nav bar and true from the page's own button.
            await Application.Current.MainPage.Navigation.PushPopupAsync(new Page_EnableAutoEmergency(showSettingsAlert), true);
        }



    }
}
