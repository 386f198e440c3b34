/*
 * Shows a settings page with two switches: location-based alerts and an automatic emergency
 * check-in that runs on the location finder. Each time the page appears it fetches the server's
 * notification settings and sets the switches from them, the device's push permission and whether
 * location access is "always". Each user toggle goes through a network check and, if needed, a
 * permission or profile overlay, then sends both switch values to the server and caches them
 * locally. Handlers are detached whenever code changes a switch, so only real user toggles start a
 * save.
 */
using System;
using System.Threading.Tasks;
using SELLATIA.MobileSDK.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using static AssistanceApp.Service;
namespace AssistanceApp
{
	public class Page_Settings_PushSettings : Page_Base
	{
		Switch switchLBA;
		Switch switchTravelAlerts;
		Switch switchMedicalAlerts;
		Switch switchLocationFinder;
		Switch switchLocationFinderHome;
		/// <summary>
		/// Static flag that is true from OnAppearing until OnDisappearing, so other code can tell
		/// whether this page is on screen.
		/// </summary>
		public static bool IsRunning { get; set; } = false;
		public Page_Settings_PushSettings(bool isModal)
			: base(Phrases.Phrase_PushSettings)
		{
			DrawScreen(isModal);
		}
		/// <summary>
		/// Subscribes to the "AppResume" message only while visible, then refreshes the settings
		/// without awaiting, so the page draws first.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			IsRunning = true;
			MessagingCenter.Subscribe<GenericTaskMessage>(this, "AppResume", AppResume);
			TaskErrorHandler.FireAndForgetSafeAsync(RefreshNotificationSettings());
		}
		protected override void OnDisappearing()
		{
			// Keeps the alerts switch's last state in the local cache, which DrawScreen reads back
			// as the starting value next time the page is built.
			Service.LocalCache.Settings.LocationBasedAlerts = switchLBA.IsToggled;
			MessagingCenter.Unsubscribe<GenericTaskMessage>(this, "AppResume");
			IsRunning = false;
			base.OnDisappearing();
		}
		private void AppResume(GenericTaskMessage obj)
		{
			// Resuming the app refreshes the switches only on iOS; on other platforms only
			// OnAppearing refreshes them.
			if (Device.RuntimePlatform == Device.iOS)
			{
				TaskErrorHandler.FireAndForgetSafeAsync(RefreshNotificationSettings());
			}
		}
		private async Task RefreshNotificationSettings()
		{
			// When offline, both switches are disabled and nothing is fetched, so no handlers get
			// attached on this pass and the switches keep their cached values.
			if (!Service.NetworkService.IsConnected())
			{
				switchLBA.IsEnabled = false;
				switchLocationFinder.IsEnabled = false;
			}
			else
			{
				switchLBA.IsEnabled = true;
				switchLocationFinder.IsEnabled = true;
				await GetNotificationSettings();
			}
		}

		/// <summary>
		/// Holds the settings last fetched from the server, or the values last sent in
		/// updateNotificationSettings, which replaces them before the server answers; null means
		/// the fetch failed.
		/// </summary>
		public NotificationSettings NotificationSettings { get; set; }
		/// <summary>
		/// Builds the layout. The switches start from the locally cached values until RefreshUI
		/// replaces them. The emergency check-in section is shown only if the membership has
		/// FindMeEnabled. isModal decides whether the scroll view is the page content directly or
		/// is wrapped with the floating button.
		/// </summary>
		private void DrawScreen(bool isModal)
		{
			ShowNavBar(true);
			var alertsHeaderLabel = new Label { Text = Phrases.Phrase_HeaderPushNotify, VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = Palette._009, FontFamily = "Gotham-Bold", FontSize = 18 };
			this.switchLBA = new Switch { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = Service.LocalCache.Settings.LocationBasedAlerts };
			// The requirement text differs by platform, high-accuracy location on Android and
			// "always" location elsewhere, and tapping it opens the device's location settings.
			var overlayReqv = new OverlayRequirementView(
				Device.RuntimePlatform == Device.Android ? Phrases.Phrase_DetailPushNotify_LocationHighAccu : Phrases.Phrase_DetailPushNotify_LocationAlways,
				Phrases.Phrase_AppSettings);
			overlayReqv.SetLayout(false, Palette._009, Palette._009, "Gotham-BookItalic", 14);
			overlayReqv.Tapped += (sender, e) => { Service.OpenLocationSettings(); };

			var awarenessModeHeaderStack = new StackLayout
			{
				Padding = new Thickness(0, 10, 0, 0),
				VerticalOptions = LayoutOptions.Start,
				Orientation = StackOrientation.Horizontal,
				Children = {
					alertsHeaderLabel,
					this.switchLBA
				}
			};
			var alertsContentLabel = new Label { Text = Phrases.Phrase_DetailPushNotify, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Palette._009, FontFamily = "Gotham-Book", FontSize = 14 };
			var awarenessModeStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(20, 10, 10, 10),
				Orientation = StackOrientation.Vertical,
				Children = {
					awarenessModeHeaderStack,
					alertsContentLabel,
					overlayReqv
				}
			};

			var switchLabel2 = new Label { Text = Phrases.Phrase_AutoEmergencyCheckIn, VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = Palette._009, FontFamily = "Gotham-Bold", FontSize = 18 };			
			switchLocationFinder = new Switch { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = Service.LocalCache.Settings.LocationFinder, ClassId = "FindMeTravel", Margin = new Thickness(0, 10, 0, 0) };

			var autoEmergencyModeHeaderStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = {
					switchLabel2,
					switchLocationFinder
				}
			};

			var label2 = new Label { Text = Phrases.Phrase_AutoEmergencyDisplayLineFirst, HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = Palette._009, FontFamily = "Gotham-Book", FontSize = 14 };
			var label3 = new Label { Text = Phrases.Phrase_AutoEmergencyDisplayLineThird, HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(0, 10, 0, 0), TextColor = Palette._009, FontFamily = "Gotham-Book", FontSize = 14 };
			var autoEmergencyModeStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(20, 0, 10, 10),
				IsVisible = Service.LocalCache.CurrentUser.Membership.FindMeEnabled,
				Orientation = StackOrientation.Vertical,
				Children = {
					autoEmergencyModeHeaderStack,
					label2,
					label3,
					PageFooter()
				}
			};

			StackLayout stack = new StackLayout { Children = { awarenessModeStack, Separator(4), autoEmergencyModeStack } };
			var contentView = new ScrollView { BackgroundColor = Palette._001, Content = stack };

			if (isModal)
			{
				Content = contentView;
			}
			else
			{
				Content = SetFloatingButton(contentView, false);
			}
		}
		/// <summary>
		/// Returns a web view holding the terms and privacy phrases as links whose custom-scheme
		/// URLs are intercepted in Navigating, so tapping one opens an in-app modal instead of
		/// loading a page.
		/// </summary>
		WebView PageFooter()
		{
			string body = $"<!DOCTYPE html><html><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>" +
			$"<body style=\"margin: 0; padding: 0\"><span style=\"font-size:14px; font-family:SanFranciscoText-Regular\">" +
			$"<i><p style=\"color:#5c5353\" >{Phrases.Phrase_TermsAndConditions}&nbsp;&nbsp;&nbsp;&nbsp;{Phrases.Phrase_PrivacyPolicy}</p></i>" +
			"</body></html>";
			string termsUrl = "assisstanceapp://terms";
			string privacyUrl = "assisstanceapp://privacy";
			// Wraps the first case-insensitive match of the phrase in an anchor. For example, with
			// idx 200, a 40-character link and a 20-character phrase, the link fills 200 to 239,
			// the phrase moves to 240 to 259, and "</a></b>" goes in at 260.
			var idx = body.IndexOf(Phrases.Phrase_TermsAndConditions, StringComparison.OrdinalIgnoreCase);
			if (idx >= 0)
			{
				var link = string.Format("<b><a href={0} style=\"color:#5c5353;\">", termsUrl);
				body = body.Insert(idx, link);
				body = body.Insert(idx + link.Length + Phrases.Phrase_TermsAndConditions.Length, "</a></b>");
			}
			// The privacy phrase is searched for only after the terms insertion, so its index
			// already reflects the longer body.
			idx = body.IndexOf(Phrases.Phrase_PrivacyPolicy, StringComparison.OrdinalIgnoreCase);
			if (idx >= 0)
			{
				var link = string.Format("<b><a href={0} style=\"color:#5c5353;\">", privacyUrl);
				body = body.Insert(idx, link);
				body = body.Insert(idx + link.Length + Phrases.Phrase_PrivacyPolicy.Length, "</a></b>");
			}
			WebView webBodyTerms = new WebView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 125,
				Source = new HtmlWebViewSource { Html = body }
			};
			webBodyTerms.Navigating += (sender, e) =>
			{
				// Matching the custom URL cancels the web view's own navigation and pushes a modal
				// navigation page with a close button instead.
				if (e.Url == termsUrl)
				{
					// Cancel the Navigation
					e.Cancel = true;
					var termsPage = new Page_Settings_Terms();
					termsPage.ToolbarItems.Add(new ToolbarItem
					{
						Icon = AppImages.Icon_Close,
						Command = new Command(async () =>
						{
							// Pops only when a modal is on the stack, so pressing close has no
							// effect if nothing modal is showing.
							if (termsPage.Navigation.ModalStack.Count > 0)
							{
								await termsPage.Navigation.PopModalAsync();
							}
						})
					});
					var termsPageNav = new NavigationPage(termsPage) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };
					// On Android, when the modal closes, the footer web view steps back if it has
					// any history.
					if (Device.RuntimePlatform == Device.Android)
					{
						termsPageNav.Disappearing += (sender1, e1) =>
						{
							if (webBodyTerms.CanGoBack)
							{
								webBodyTerms.GoBack();
							}
						};
					}
					Navigation.PushModalAsync(termsPageNav);
				}
				else if (e.Url == privacyUrl)
				{
					// Cancel the Navigation
					e.Cancel = true;
					var privacyPage = new Page_WebBrowser("https://www.assistance-provider.example/privacy");
					privacyPage.ToolbarItems.Add(new ToolbarItem
					{
						Icon = AppImages.Icon_Close,
						Command = new Command(async () =>
						{
							if (privacyPage.Navigation.ModalStack.Count > 0)
							{
								await privacyPage.Navigation.PopModalAsync();
							}
						})
					});
					var privacyNavPage = new NavigationPage(privacyPage) { BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };
					if (Device.RuntimePlatform == Device.Android)
					{
						privacyNavPage.Disappearing += (sender1, e1) =>
						{
							if (webBodyTerms.CanGoBack)
							{
								webBodyTerms.GoBack();
							}
						};
					}
					Navigation.PushModalAsync(privacyNavPage);
				}
			};
			return webBodyTerms;
		}
		/// <summary>
		/// Sets the switches from the fetched settings. When none are held, both default to on, but
		/// only if the device allows them. The alerts switch is forced off whenever device push is
		/// disabled. The location finder is forced off unless location access is "always". The
		/// early returns still reach finally, so the handlers are reattached in every case.
		/// </summary>
		private async Task RefreshUI()
		{
			try
			{
				TurnOffHandlers();
				if (NotificationSettings != null)
				{
					if (!Service.IsDevicePushEnabled())
					{
						switchLBA.IsToggled = false;
					}
					else
					{
						switchLBA.IsToggled = NotificationSettings.PushNotificationsOptIn;
					}
					if (!await Service.LocationService.IsAppLocationAlwaysEnabledAsync())
					{
						// have to have permission set to always to allow this feature
						switchLocationFinder.IsToggled = false;
						return;
					}
					switchLocationFinder.IsToggled = NotificationSettings.LocationFinder;
				}
				else
				{
					if (!Service.IsDevicePushEnabled())
					{
						switchLBA.IsToggled = false;
					}
					else
					{
						switchLBA.IsToggled = true;
					}
					if (!await Service.LocationService.IsAppLocationAlwaysEnabledAsync())
					{
						// have to have permission set to always to allow this feature
						switchLocationFinder.IsToggled = false;
						return;
					}
					switchLocationFinder.IsToggled = true;
				}
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "Page_PushSettings_RefresUI", null);
			}
			finally
			{
				TurnOnHandlers();
			}

		}
		/// <summary>
		/// Removing before adding keeps each handler attached exactly once. A removal that finds
		/// nothing does nothing, and a TurnOff then TurnOn pair leaves a single subscription
		/// whatever the previous state.
		/// </summary>
		private void TurnOffHandlers()
		{
			this.switchLBA.Toggled -= this.SwitchLBA_Toggled;
			switchLocationFinder.Toggled -= this.SwitchLocationFinder_Toggled;
		}
		private void TurnOnHandlers()
		{
			this.switchLBA.Toggled += this.SwitchLBA_Toggled;
			switchLocationFinder.Toggled += this.SwitchLocationFinder_Toggled;
		}
		/// <summary>
		/// Returns false only when the alerts switch is on, the awareness overlay was needed, and
		/// device push is still disabled right after awaiting the overlay. In that case the switch
		/// is turned back off without raising a save.
		/// </summary>
		private async Task<bool> SetLocationAlertsSection()
		{
			if (switchLBA.IsToggled && ShouldShowAwarnessOverlay())
			{
				await ShowAwarenessOverlay();
				if(!Service.IsDevicePushEnabled())
				{
					// User chose not to enable push notifications
					TurnOffHandlers();
					this.switchLBA.IsToggled = false;
					TurnOnHandlers();
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns false whenever the find-me overlay was needed: the overlay is shown and the
		/// switch is always turned back off, so nothing is saved until the requirements are met.
		/// </summary>
		private async Task<bool> SetLocationFinderSection()
		{
			if (switchLocationFinder.IsToggled)
			{
				if (await ShouldShowFindMeOverlay())
				{
					await ShowFindMeOverlay();
					// User needs to complete profile first
					TurnOffHandlers();
					this.switchLocationFinder.IsToggled = false;
					TurnOnHandlers();
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Event handlers cannot await, so the async work runs fire-and-forget through the shared
		/// error handler.
		/// </summary>
		private void SwitchLBA_Toggled(object sender, ToggledEventArgs e)
		{
			TaskErrorHandler.FireAndForgetSafeAsync(this.LBAToggledAsync(e.Value));
		}
		private async Task LBAToggledAsync(bool isToggled)
		{
			// Offline, the user sees the alert first and the switch is reverted afterwards, with
			// handlers detached so the revert is not treated as another toggle.
			if (!Service.NetworkService.IsConnected())
			{
				// Turn the switch off
				await this.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
				TurnOffHandlers();
				switchLBA.IsToggled = false;
				TurnOnHandlers();

				LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: SwitchLBA Toggled back to {0} because no network", this.switchLBA.IsToggled ? "On" : "Off");
				return;
			}
			LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: SwitchLBA Toggled {0}", isToggled ? "On" : "Off");

			// Saves only when the overlay check passes. Turning the switch off always passes,
			// because the overlay is considered only for the on state.
			if (await SetLocationAlertsSection())
			{
				await updateNotificationSettings();
			}
		}
		private void SwitchAlertOptions_Toggled(object sender, ToggledEventArgs e)
		{
			var sw = sender as Switch;
			TaskErrorHandler.FireAndForgetSafeAsync(AlertOptionsToggledAsync(sw));
		}
		private async Task AlertOptionsToggledAsync(Switch s)
		{
			// Here the switch is reverted before the alert is shown, and its result from
			// SetLocationAlertsSection is ignored, so the save runs even after that check fails.
			if (!Service.NetworkService.IsConnected())
			{
				// Turn the switch off
				TurnOffHandlers();
				s.IsToggled = false;
				TurnOnHandlers();
				await this.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
				return;
			}
			if (s.IsToggled)
			{
				await SetLocationAlertsSection();
			}
			await updateNotificationSettings();
		}
		private void SwitchLocationFinder_Toggled(object sender, ToggledEventArgs e)
		{
			TaskErrorHandler.FireAndForgetSafeAsync(LocationFinderToggledAsync(e.Value));
		}
		private async Task LocationFinderToggledAsync(bool isToggled)
		{
			if (!Service.NetworkService.IsConnected())
			{
				//if no network then turn toggle off
				await this.DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_WifiOff, Phrases.Phrase_OK);
				TurnOffHandlers();
				switchLocationFinder.IsToggled = false;
				TurnOnHandlers();
				LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: Switch AEC Toggled back to {0} because no network", this.switchLocationFinder.IsToggled ? "On" : "Off");
				return;
			}
			LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: Switch AEC Toggled {0}", isToggled ? "On" : "Off");

			if (await SetLocationFinderSection())
			{
				await updateNotificationSettings();
			}
		}
		/// <summary>
		/// Stores the home flag in the local cache right away, then runs the find-me check, which
		/// may switch the location finder off.
		/// </summary>
		private void SwitchFindmeHome_Toggled(object sender, ToggledEventArgs e)
		{
			Service.LocalCache.Settings.LocationFinderHome = e.Value;
			LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: Location FinderHome Settings Saved");
			TaskErrorHandler.FireAndForgetSafeAsync(SetLocationFinderSection());
		}
		/// <summary>
		/// On Android the explanation is shown in a separate alert and the action sheet gets no
		/// title; elsewhere the text becomes the action sheet title. Cancel or dismissal opens
		/// neither page.
		/// </summary>
		private async Task ShowRegisterPrompt()
		{
			string overlayText = $"{Phrases.Phrase_RegisterToAccessFeature}\n\n({Phrases.Phrase_AccessingAppViaMembership})";
			if (Device.RuntimePlatform == Device.Android)
			{
				await DisplayAlert(null, overlayText, Phrases.Phrase_OK);
				overlayText = null;
			}
			string actionResponse = await DisplayActionSheet(overlayText, Phrases.Phrase_Cancel, null, new string[] { Phrases.Phrase_RegisterCreatePassword, Phrases.Phrase_LoginWithPassword });
			if (actionResponse == Phrases.Phrase_LoginWithPassword)
			{
				App.ShowLoginPage();
			}
			else if (actionResponse == Phrases.Phrase_RegisterCreatePassword)
			{
				App.ShowRegisterPage(Enums.RegistrationSource.Settings);
			}
		}
		/// <summary>
		/// The overlay is skipped while one is already open. Otherwise it is needed if either
		/// device push or location is off.
		/// </summary>
		private bool ShouldShowAwarnessOverlay()
		{
			//user is already viewing the awarness overlay so no need to open another one
			if (Page_Overlay_Awarness.IsRunning)
			{
				return false;
			}
			
			//user hasnt enabled push notifications
			if(!Service.IsDevicePushEnabled())
			{
				return true;
			}
			if(!Service.IsLocationEnabled())
			{
				return true;
			}
			return false;
		}
		private async Task ShowAwarenessOverlay()
		{
			var overlay = new Page_Overlay_Awarness(true);
			await Navigation.PushPopupAsync(overlay, true);
		}
		/// <summary>
		/// The checks run in order and stop at the first unmet need: an incomplete profile,
		/// location access that is not "always", and, only on Android, device push being disabled.
		/// False also comes back when the enable page is already running.
		/// </summary>
		private async Task<bool> ShouldShowFindMeOverlay()
		{
			if (Page_EnableAutoEmergency.IsRunning)
			{
				return false;
			}
			if (!Service.LocalCache.UserHasCompletedProfile)
			{
				return true;
			}
			if (!await Service.LocationService.IsAppLocationAlwaysEnabledAsync())
			{
				return true;
			}
			if (Device.RuntimePlatform == Device.Android && !Service.IsDevicePushEnabled())
			{
				return true;
			}
			return false;
		}
		private async Task ShowFindMeOverlay()
		{
			var overlay = new Page_Overlay_Findme(false);
			await Navigation.PushPopupAsync(overlay, true);
		}
		/// <summary>
		/// Offline, it sends a "NoNetwork" message and leaves the switches and their handlers
		/// alone. Online, the fetched settings replace the held ones before RefreshUI reads them.
		/// </summary>
		private async Task GetNotificationSettings()
		{
			try
			{
				if (Service.NetworkService.IsConnected())
				{
					this.NotificationSettings = await Service.SELLATIAMobileClient.Session.GetNotificationSettings();
					await this.RefreshUI();
				}
				else
				{
					MessagingCenter.Send(new GenericTaskMessage {}, "NoNetwork");
				}
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, this.PageName + "GetNotificationSettings", null);
				// Clearing the settings makes any later RefreshUI use the defaults for the null
				// case.
				NotificationSettings = null;
				// The switches keep their cached values, but toggling them still saves.
				TurnOffHandlers();
				TurnOnHandlers();
				await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_NotificationGetSettingsFailed, Phrases.Phrase_OK);
			}
		}
		/// <summary>
		/// Sends both switch values to the server as one settings object. Offline, it reverts the
		/// switches through RefreshUI to the held settings, or to the defaults when none are held.
		/// </summary>
		private async Task updateNotificationSettings()
		{
			try
			{
				LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: Saving Settings");
				if (!Service.NetworkService.IsConnected())
				{
					MessagingCenter.Send(new GenericTaskMessage { }, "NoNetwork");
					await this.RefreshUI();
					return;
				}
				// HomeCountry falls back to 0 when the user has no profile, and the home-country
				// skip, medical and security flags are always sent as false.
				NotificationSettings = new NotificationSettings
				{
					HomeCountry = Service.LocalCache.UserHasProfile ? Service.LocalCache.Settings.CurrentUser.Profile.CountryOfResidence : 0,
					SkipHomeCountry = false,
					SendMedical = false,
					SendSecurity = false,
					PushNotificationsOptIn = switchLBA.IsToggled,
					LocationFinder = switchLocationFinder.IsToggled
				};
				// The local cache is updated only when the server reports success; a false result
				// only logs a debug line.
				if (await Service.SELLATIAMobileClient.Session.UpdateNotificationSettings(
				NotificationSettings.PushNotificationsOptIn,
				NotificationSettings.HomeCountry,
				NotificationSettings.SkipHomeCountry,
				NotificationSettings.SendMedical,
				NotificationSettings.SendSecurity,
				NotificationSettings.LocationFinder,
				false
				))
				{
				    Service.LocalCache.Settings.LocationBasedAlerts = NotificationSettings.PushNotificationsOptIn;
				    Service.LocalCache.Settings.LocationFinder = NotificationSettings.LocationFinder;
				    LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: Settings Saved");
				}
				else
				{
					LogManager.ShowDebug("PAGE_SETTINGS_NOTIFICATION: Settings Not Saved");
				}
                // Now we will set permission to let SDK to do the job.
                await Service.LocationService.SetLBAEnabledAsync(switchLBA.IsToggled);
            }
            catch (Exception ex)
			{
				// An exception skips the location service update and shows a failure alert,
				// leaving the switches as the user set them.
				LogManager.LogException(ex, this.PageName + " Error Saving Settings", null);
				await DisplayAlert(Phrases.Phrase_Alert, Phrases.Phrase_NotificationSettingFailed, Phrases.Phrase_OK);
			}
		}
	}
}
