/*
 * Routes incoming push notifications to handlers by category and decides, for location-based
 * alerts, whether to show an alert, start a check-in prompt or report the device as found.
 * OnNotificationReceived serializes the push data into the persisted NotificationPayload setting.
 * ProcessNotification then reads that setting back, picks a category and hands off to
 * ProcessPushCategory. Handlers branch on NotificationType, which ProcessNotification sets first:
 * foreground pushes get an in-app popup, other pushes go straight to a page through
 * MessagingCenter. A static semaphore lets only one location-based alert be processed at a time.
 * Settings.RecentAlertsReceived records alert ids that were handled so that repeats are skipped.
 */
using SELLATIA.MobileSDK.Model;
using SELLATIA.MobileSDK.Model.PushNotifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using XLabs.Forms.Controls;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Geolocation;
using AssistanceApp.Enums;
using AssistanceApp.Helpers;
using AssistanceApp.Services.Analytics;
using SELLATIA.MobileSDK.EnumTypes;
using Plugin.PushNotification;
using Plugin.Vismo;
using Plugin.Vismo.Abstractions;
using Xamarin.Forms;
using GeocoderPosition = System.Collections.Generic.IEnumerable<XLabs.Platform.Services.Geolocation.Position>;

namespace AssistanceApp.Services.Push
{
	/// <summary>
	/// Inherits the shared members used throughout, such as Settings, Service and LogManager, from
	/// AppServiceBase. Per-push state lives in NotificationType and in the persisted
	/// NotificationPayload, so one instance handles one push at a time.
	/// </summary>
	public class PushNotificationService : AppServiceBase
	{
		/// <summary>
		/// Static with one slot, so location-based alerts are serialized across every instance of
		/// this service. Both ProcessLocationBasedAlert and ProcessNewLocationBasedAlert wait on
		/// it, so they also exclude each other. Each successful WaitAsync must be matched by
		/// exactly one Release.
		/// </summary>
		public static SemaphoreSlim SemaphoreSlimProcessLocationBasedAlert = new SemaphoreSlim(1, 1);

		#region CONSTRUCTOR
		public PushNotificationService()
		{
			
		}
		#endregion

		#region METHODS

	    /// <summary>
	    /// Entry point for a stored push. It reads the payload from settings, not from an argument,
	    /// so NotificationPayload must be written before this is called, as OnNotificationReceived
	    /// does.
	    /// </summary>
	    public async Task ProcessNotification(PushNotificationType notificationType)
	    {
	        // Stored before anything else because every handler further down reads
	        // NotificationType to choose between a popup and direct navigation.
	        NotificationType = notificationType;

	        LogManager.ShowDebug("PROCESS_NOTIFICATION - Type : {0}", notificationType.ToName());

	        // Newtonsoft.Json returns null for an empty or whitespace string. That is the case
	        // once the payload has been cleared, so a second call with nothing stored ends at the
	        // check below.
	        var payload = Newtonsoft.Json.JsonConvert.DeserializeObject<PushNotificationPayload>(NotificationPayload);

	        // Returning here skips the clearing step at the end of the method.
	        if (payload == null)
	            return;

	        // The query string from the payload. Its presence, and the category parameter read
	        // from it, decide the route below.
	        var hasQuery = !string.IsNullOrEmpty(payload.query);
	        var category = payload.GetQueryParamValue("category");

	        LogManager.ShowDebug("PROCESS_NOTIFICATION - Category: {0}", category);

	        // A payload without any query is treated as a travel tracker prompted check-in, even
	        // if a category could have been parsed.
	        if (!hasQuery)
	            category = NotificationCategory.tt_prompted_checkin;

	        // A payload that has a query but no category parameter falls back to the legacy alert
	        // path, which expects the query to be a bare integer alert id.
	        if (string.IsNullOrEmpty(category))
	            category = NotificationCategory.legacyalert;

	        await ProcessPushCategory(category, payload);

	        // The stored payload is cleared only after processing finishes without an exception.
	        // If a handler throws, the old payload stays in settings and the next
	        // OnNotificationOpened processes it again.
	        NotificationPayload = "";
	    }

	    /// <summary>
	    /// Dispatches on the category string. Unknown categories end up in ProcessOtherAlert, which
	    /// shows only a popup in the foreground and otherwise does nothing.
	    /// </summary>
	    public async Task ProcessPushCategory(string notificationCategory,
	        PushNotificationPayload payload)
	    {
	        LogManager.ShowDebug("PROCESS_PUSH_CATEGORY - Notification Category {0}", notificationCategory);
            // Computed once from NotificationType. Handlers that take this flag show a confirm
            // dialog first in the foreground and act directly otherwise.
            var showPopup = NotificationType == PushNotificationType.Foreground;

            switch (notificationCategory)
            {
                case NotificationCategory.otheralert:
                    await ProcessOtherAlert(payload.alert, showPopup);
                    break;
                case NotificationCategory.chatmessage:
                    await ShowPromptedChat(payload, true, showPopup);
                    break;
                case NotificationCategory.traveltracker:
                    await ProcessTTMessageNotification(payload, showPopup);
                    break;
                case NotificationCategory.tt_prompted_checkin:
                    await ProcessTTPromptedCheckin(payload.alert, showPopup);
                    break;
                case NotificationCategory.chatsurvey:
                    await ShowPromptedChat(payload, false, showPopup);
                    break;
                case NotificationCategory.alert:
                    await ProcessNewLocationBasedAlert(payload);
                    break;
                case NotificationCategory.location_alert_click:
                    ShowAlertDetailPage(payload);
                    break;
                case NotificationCategory.legacyalert:
                    await ProcessLegacyAlert(payload, showPopup);
                    break;
                // Incident check-ins parse the query as NotificationData JSON, not as a plain id,
                // so the query for these categories must be that JSON shape.
                case NotificationCategory.incident_prompted_checkin:
                    // prompt if need checkin
                    var notificationData = NotificationData.FromJSON(payload.query);
                    await ProcessPromptedCheckInIfEnabled(notificationData);
                    break;
                // This handler is synchronous and is not awaited. Any popup it starts is queued on
                // the main thread after this returns.
                case NotificationCategory.incident_automatic_checkin:
                    var notificationData2 = NotificationData.FromJSON(payload.query);
                    ProcessAutoCheckInIfEnabled(notificationData2);
                    break;
                default:
                    await ProcessOtherAlert(payload.alert, showPopup);
                    break;
            }
	    }

		#region PUBLIC

		/// <summary>
		/// Used when the user taps a notification. The push is processed as Background, so handlers
		/// navigate without a confirm popup.
		/// </summary>
		public async Task OnNotificationOpened()
		{
			LogManager.ShowDebug("PUSH_SERVICE_ON_NOTIFICATION_OPENED");

			await ProcessNotification(PushNotificationType.Background);
		}

		/// <summary>
		/// Wraps the main-thread dialog in a TaskCompletionSource so that callers on any thread can
		/// await the user's choice. The result is true when the first (OK) button is pressed. Empty
		/// button texts are replaced with the View and Close phrases.
		/// </summary>
		public Task<bool> DisplayInAppPushNotification(string message, string buttonOkText = "", string buttonCancelText = "")
		{
			LogManager.ShowDebug("DISPLAY_IN_APP_PUSH: {0}", message);

			// The dialog runs inside BeginInvokeOnMainThread, which returns at once, so the
			// returned task completes only when the user dismisses the dialog.
			var tcs = new TaskCompletionSource<bool>();

			Device.BeginInvokeOnMainThread(async () =>
			{
				var clickedOk = await Application.Current.MainPage.DisplayAlert(Phrases.Phrase_Notification, message, string.IsNullOrEmpty(buttonOkText) ? Phrases.Phrase_View : buttonOkText,
                    string.IsNullOrEmpty(buttonCancelText) ? Phrases.Phrase_Close : buttonCancelText);

				// Resetting this flag before SetResult means it is already false when the awaiting
				// caller resumes.
				App.processingPushNotification = false;

				tcs.SetResult(clickedOk);

				LogManager.ShowDebug("DISPLAY_IN_APP_PUSH: Clicked Ok? {0}", clickedOk.ToString());
			});

			return tcs.Task;
		}


        /// <summary>
        /// Shows a local notification with an empty title. metaData is handed to the local
        /// notification service unchanged, and callers use it to carry a query that routes the tap
        /// later.
        /// </summary>
        public void SendLocalNotification(string message, string category = "default", Dictionary<string, string> metaData = null, DateTime? when = null)
		{
		    LocalNotifications.Show("", message, category, metaData, when);

			LogManager.ShowDebug("SENT_LOCAL_NOTIFICATION: {0}", message);
		}

	    /// <summary>
	    /// Full location-based alert flow: it takes the lock, skips repeats, decides whether the
	    /// device is in the impact area or should fall back to a country-wide alert, then notifies
	    /// the user, confirms receipt with ConfirmPush and releases the lock. After the lock is
	    /// released it may start a prompted check-in.
	    /// </summary>
	    public async Task ProcessLocationBasedAlert(PushNotificationPayload payload)
	    {
            // Parsing happens before the lock and outside the try, so a FromJSON exception leaves
            // this method without touching the semaphore.
            var notificationData = NotificationData.FromJSON(payload.query);
            var alertId = notificationData.AlertId;

	        LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT - ID : {0}", alertId);

	        LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Available Spots {0}",
	            SemaphoreSlimProcessLocationBasedAlert.CurrentCount);
	        // CurrentCount is read only to choose a log message. Another caller may take the slot
	        // between this read and WaitAsync.
	        if (SemaphoreSlimProcessLocationBasedAlert.CurrentCount == 1)
	        {
	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Locking Alert ID {0}", alertId);
	        }
	        else
	        {
	            LogManager.ShowDebug(
	                "PROCESS_LOCATION_BASED_ALERT: Waiting on release of lock to process {0}", alertId);
	        }

	        // Taken outside the try, so the Release in finally pairs only with a wait that
	        // actually succeeded.
	        await SemaphoreSlimProcessLocationBasedAlert.WaitAsync();

	        LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Have Lock - Processing alert id {0}", alertId);
            // Set to true when the exact impact area check cannot be used. The alert is then
            // treated as country-wide, auto check-in is skipped, and Find Me is reported as false.
            var fallbackToCountryWide = false;
            // A local copy so that the value reported to ConfirmPush can be forced to false on
            // fallback or error without changing the setting.
            var userHasFindMe = UserHasFindMe;
	        // Tells finally whether ConfirmPush has already been called, or must not be called. It
	        // is set for repeat alerts and after the foreground path confirms.
	        var alreadyReceived = false;

	        try
	        {
                var severityServiceType = notificationData.AlertType;

	            // Splits at the last colon into severity and service type. For example,
	            // "LocationFinder:M" gives AlertType "LocationFinder" and ServiceType "M". A value
	            // with no colon is left as it is, with ServiceType unchanged.
	            if (severityServiceType.Contains(":"))
	            {
                    var serPos = severityServiceType.LastIndexOf(':');
                    notificationData.AlertType = severityServiceType.Substring(0, serPos);
                    notificationData.ServiceType = severityServiceType.Substring(serPos + 1);
	            }

                // Repeat alerts return here. alreadyReceived stops finally from confirming again,
                // but the lock is still released.
                if (AlreadyReceivedAlert(notificationData.AlertId))
                {
                    LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Alert ID {0} was already received. Exiting",
                        notificationData.AlertId);
                    alreadyReceived = true;
                    return;
                }

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Notification Type: {0}",
                    NotificationType.ToName());

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App iOSOutOfMemoryNotification: {0}",
                    App.iOSOutOfMemoryNotification ? "Yes" : "No");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App ProcessBackgroundPushNotification: {0}",
                    App.ProcessBackgroundPushNotification ? "Yes" : "No");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App ProcessAndroidBackgroundPushNotification: {0}",
                    App.ProcessAndroidBackgroundPushNotification ? "Yes" : "No");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Location Based Alerts turned {0}",
                    Settings.LocationBasedAlerts ? "On" : "Off");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Location Based Medical Alerts turned {0}",
                    Settings.PushMedical ? "On" : "Off");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Location Based Travel Alerts turned {0}",
                    Settings.PushTravel ? "On" : "Off");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Find me turned {0}",
                    UserHasFindMe ? "On" : "Off");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Find me turned {0} for home country",
                    UserHasFindMeHomeCountry ? "On" : "Off");

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User's home country is {0}",
                    Service.Settings.CountryOfResidence);

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Alert Type is: {0}", notificationData.AlertType);

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Alert Service Type is: {0}",
                    notificationData.ServiceType);

                // Computed here for the log trail. The find-me decision itself is made again
                // inside ProcessAutoCheckInIfEnabled and ProcessPromptedCheckInIfEnabled.
                var userShouldBeFound = UserShouldBeFound(notificationData);

                // Decided before the location check. It only controls whether the user sees a
                // notification; ConfirmPush in finally still runs when it is false.
                var userShouldGetAlert = UserShouldGetAlert(notificationData);

                // With location services off the impact area cannot be checked, so the status is
                // set to CouldNotDetermine and the alert falls back to country-wide.
                var locationServicesEnabled = await Service.LocationService.IsEnabledAsync();

                if (!locationServicesEnabled)
                {
                    LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: No Location Services so will show Country Alert");
                    notificationData.ImpactAreaStatus = NotificationData.FoundStatus.CouldNotDetermine;
                    fallbackToCountryWide = true;
                }
                else
                {
                    // check if location always is enabled
                    var alwaysEnabled = await Service.LocationService.IsAppLocationAlwaysEnabledAsync();

                    // Location that is only granted while in use is not enough for a background
                    // push, but a foreground push still runs the area check.
                    if (!alwaysEnabled && !ForegroundPush)
                    {
                        // don't have always enabled so show country wide
                        LogManager.ShowDebug("PROCESS_LOCATION_: No Location Services so will show Country Alert");
                        fallbackToCountryWide = true;
                    }
                    else
                    {
                        LogManager.ShowDebug("PROCESS_LOCATION_: Always is enabled, so check location");
                        // do the enhanced check
                        await notificationData.SetImpactAreaStatus();

                        // Even after SetImpactAreaStatus runs, an undetermined result falls back
                        // to country-wide instead of dropping the alert.
                        if (notificationData.ImpactAreaStatus ==
                            NotificationData.FoundStatus.CouldNotDetermine)
                        {
                            // fallback to the country check
                            LogManager.ShowDebug("PROCESS_LOCATION_: Could not determine if in the impact ares due to error. Showing country wide alert");
                            fallbackToCountryWide = true;
                        }
                    }
                }

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: PushNotification Type {0}",
                    NotificationType.ToName());

                // Out of the radius and not country-wide: the method returns, finally still
                // confirms the push with IsInImpactArea false, and the trailing prompted check-in
                // is skipped because of the return.
                if (!notificationData.IsInImpactArea && !fallbackToCountryWide)
                {
                    LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Device is not in alert radius");
                    return;
                }

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Device is in alert radius or is country wide");

	            // Automatic check-in only applies when the exact area check placed the device
	            // inside. Country-wide alerts instead report Find Me as false.
	            if (!fallbackToCountryWide)
	            {
	                ProcessAutoCheckInIfEnabled(notificationData);
	            }
	            else
	            {
	                userHasFindMe = false;
	            }

                // Background: a local notification is posted whose query holds category
                // location_alert_click and the alertId, the shape ShowAlertDetailPage reads when
                // that notification is later processed. Foreground: the push is confirmed first
                // and then the popup is shown.
                if (userShouldGetAlert)
                {
                    // Check if App is not in foreground
                    if (NotificationType != PushNotificationType.Foreground)
                    {
                        LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App in background or terminated so showing local notification");
                        // Send Local notification since push will not normally do it in
                        var payloadJSON = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
                        {
                            {
                                "category",
                                NotificationCategory.location_alert_click
                            },
                            {
                                "alertId",
                                notificationData.AlertId.ToString()
                            }
                        });

                        var dict = new Dictionary<string, string>
                        {
                            {
                                "query",
                                payloadJSON
                            }
                        };

                        SendLocalNotification(notificationData.AlertMessage, NotificationCategory.location_alert_click,
                            dict);

                        LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Sent Local Notification {0}",
                            notificationData.AlertMessage);
                    }
                    else
                    {
                        LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App in Foreground so showing Alert PopUp");
                        // else show popup
                        await ConfirmPush(notificationData.AlertId, notificationData.PushId, notificationData.IsInImpactArea, userHasFindMe);
                        alreadyReceived = true;
                        var clickedOk = await DisplayInAppPushNotification(notificationData.AlertMessage, "");

                        if (clickedOk)
                        {
                            MessagingCenter.Send(new AlertNotificationClickTask(notificationData.AlertId),
                                "AlertDetailsPage");
                        }
                    }
                }
	        }
	        catch (Exception ex)
	        {
                // After an error, Find Me is reported as false. The exception is swallowed, so
                // execution carries on past finally to the trailing check-in step.
                LogManager.LogException(ex, "PROCESS_LOCATION_BASED_ALERT : Exception");
                userHasFindMe = false;
	        }
	        finally
	        {
	            // Runs for every exit except a repeat alert or a foreground confirmation. That
	            // includes out-of-radius returns, background local notifications, users who should
	            // not get the alert, and caught errors.
	            if (!alreadyReceived)
	            {
	                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT - Confirming - User has find me: {0}",
	                    userHasFindMe.ToString());
	                await ConfirmPush(notificationData.AlertId, notificationData.PushId, notificationData.IsInImpactArea, userHasFindMe);
	            }

                // Released even when ConfirmPush above fails, because ConfirmPush catches its own
                // exceptions.
                SemaphoreSlimProcessLocationBasedAlert.Release();
	            LogManager.ShowDebug(
	                "PROCESS_LOCATION_BASED_ALERT: Released Lock on alert {0}, Available Spots {1}", alertId,
	                SemaphoreSlimProcessLocationBasedAlert.CurrentCount);
	        }

	        // Runs after the lock is released, so a waiting check-in prompt does not block the
	        // next alert. The early returns in the try leave the method, so only the full path
	        // reaches this.
	        if (!fallbackToCountryWide)
	        {
	            await ProcessPromptedCheckInIfEnabled(notificationData);
	        }
	    }

	    /// <summary>
	    /// Lighter alert flow used for the alert category: it skips repeats and then either opens
	    /// the alert details page or shows a popup. It does no impact area check and no
	    /// ConfirmPush; it only records the id in recents.
	    /// </summary>
	    public async Task ProcessNewLocationBasedAlert(PushNotificationPayload payload)
	    {
	        var alertId = 0;
	        var alreadyReceived = false;
	        // Set only after WaitAsync returns, so finally never releases a slot this call did not
	        // take. For example, a FromJSON failure leaves it false.
	        var lockTaken = false;
	        try
	        {
	            // Parsing happens inside the try. If it throws, alertId is still 0 when finally
	            // runs.
	            var notificationData = NotificationData.FromJSON(payload.query);
	            alertId = notificationData.AlertId;

	            LogManager.ShowDebug("NEW_PROCESS_LOCATION_BASED_ALERT - ID : {0}", alertId);

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Available Spots {0}",
                    SemaphoreSlimProcessLocationBasedAlert.CurrentCount);
	            if (SemaphoreSlimProcessLocationBasedAlert.CurrentCount == 1)
	            {
	                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Locking Alert ID {0}", alertId);
	            }
	            else
	            {
	                LogManager.ShowDebug(
	                    "PROCESS_LOCATION_BASED_ALERT: Waiting on release of lock to process {0}", alertId);
	            }

	            // Same single slot as ProcessLocationBasedAlert, so the two flows never run at the
	            // same time.
	            await SemaphoreSlimProcessLocationBasedAlert.WaitAsync();
	            lockTaken = true;

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Have Lock - Processing alert id {0}",
                    alertId);

	            // The repeat check comes before the type split here. That order matters only for
	            // the logging, since the split does not change AlertId.
	            if (AlreadyReceivedAlert(notificationData.AlertId))
	            {
	                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Alert ID {0} was already received. Exiting",
	                    notificationData.AlertId);
	                alreadyReceived = true;
	                return;
	            }

	            // Same last-colon split as in ProcessLocationBasedAlert, here used only to make
	            // the log lines below readable.
	            var severityServiceType = notificationData.AlertType;

	            if (severityServiceType.Contains(":"))
	            {
	                var serPos = severityServiceType.LastIndexOf(':');
	                notificationData.AlertType = severityServiceType.Substring(0, serPos);
	                notificationData.ServiceType = severityServiceType.Substring(serPos + 1);
	            }

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Notification Type: {0}",
	                NotificationType.ToName());

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App iOSOutOfMemoryNotification: {0}",
                    App.iOSOutOfMemoryNotification ? "Yes" : "No");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App ProcessBackgroundPushNotification: {0}",
                    App.ProcessBackgroundPushNotification ? "Yes" : "No");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App ProcessAndroidBackgroundPushNotification: {0}",
                    App.ProcessAndroidBackgroundPushNotification ? "Yes" : "No");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Location Based Alerts turned {0}",
                    Settings.LocationBasedAlerts ? "On" : "Off");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Location Based Medical Alerts turned {0}",
                    Settings.PushMedical ? "On" : "Off");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Location Based Travel Alerts turned {0}",
                    Settings.PushTravel ? "On" : "Off");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Find me turned {0}",
	                UserHasFindMe ? "On" : "Off");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User Has Find me turned {0} for home country",
	                UserHasFindMeHomeCountry ? "On" : "Off");

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: User's home country is {0}",
	                Service.Settings.CountryOfResidence);

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Alert Type is: {0}", notificationData.AlertType);

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: Alert Service Type is: {0}",
	                notificationData.ServiceType);

                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: PushNotification Type {0}",
	                NotificationType.ToName());

	            // A background or terminated app goes straight to the details page through
	            // MessagingCenter, with no popup and no local notification.
	            if (NotificationType != PushNotificationType.Foreground)
	            {
	                LogManager.ShowDebug(
	                    "PROCESS_LOCATION_BASED_ALERT: App was in background or terminated showing alert details page");
	                MessagingCenter.Send(new AlertNotificationClickTask(notificationData.AlertId),
	                    "AlertDetailsPage");
	                return;
	            }

	            // A foreground push arriving after iOS ended the app for memory is stashed in
	            // App.PushInfoDict as a Type and PushAlertId pair, to be shown later. The flag is
	            // cleared so the next push takes the normal path.
	            if (App.iOSOutOfMemoryNotification)
	            {
	                LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App was terminated save alert id and show details later");

                    App.PushInfoDict = new Dictionary<string, string>();

                    App.PushInfoDict.Add("Type", NotificationCategory.alert);

                    App.PushInfoDict.Add("PushAlertId", notificationData.AlertId.ToString());

                    App.iOSOutOfMemoryNotification = false;

                    return;
	            }

	            LogManager.ShowDebug("PROCESS_LOCATION_BASED_ALERT: App in Foreground so showing Alert PopUp");

	            // Empty button text means the View and Close phrases are used, and only View opens
	            // the details page.
	            var clickedOk = await DisplayInAppPushNotification(notificationData.AlertMessage, "");

	            if (clickedOk)
	            {
	                MessagingCenter.Send(new AlertNotificationClickTask(notificationData.AlertId),
	                    "AlertDetailsPage");
	            }
	        }
	        catch (Exception ex)
	        {
	            LogManager.LogException(ex, "PROCESS_LOCATION_BASED_ALERT : Exception");
	        }
	        finally
	        {
	            // Even the error path records the id. If parsing failed, this adds 0, and 0 then
	            // counts as received in AlreadyReceivedAlert.
	            if (!alreadyReceived)
	            {
	                AddAlertToRecents(alertId);
	            }

	            if (lockTaken)
	                SemaphoreSlimProcessLocationBasedAlert.Release();
	            LogManager.ShowDebug(
	                "PROCESS_LOCATION_BASED_ALERT: Released Lock on alert {0}, Available Spots {1}", alertId,
	                SemaphoreSlimProcessLocationBasedAlert.CurrentCount);
	        }
	    }

	    /// <summary>
	    /// Records the alert locally first, then reports receipt, whether the device was in the
	    /// region, and Find Me to the location service. Errors from either step are logged and
	    /// swallowed, so callers in finally blocks carry on.
	    /// </summary>
	    private async Task ConfirmPush(int alertId, string pushId, bool inRegion, bool userHasFindMe)
	    {
	        try
	        {
	            // Recorded before the network call, so a failed confirmation still marks the alert
	            // as received.
	            AddAlertToRecents(alertId);

	            await Service.LocationService.ConfirmPush(Settings.DeviceId, pushId, inRegion, userHasFindMe);

	            LogManager.ShowDebug("CONFIRM_PUSH: Confirmation Completed", false);
	        }
	        catch (Exception ex)
	        {
	            LogManager.LogException(ex, "CONFIRM_PUSH");
	        }
	    }

	    /// <summary>
	    /// Sends the "you were found" notice when the alert is a LocationFinder severity, the user
	    /// should be found, and Find Me is on. A missing AlertType defaults to LocationFinder, so
	    /// alerts without a type are treated as find-me alerts.
	    /// </summary>
	    private void ProcessAutoCheckInIfEnabled(NotificationData notificationData)
        {
            LogManager.ShowDebug("PROCESS_AUTO_CHECKIN");

            try
            {
                // The default is written back into notificationData, so later steps that share the
                // object see LocationFinder too.
                if (string.IsNullOrEmpty(notificationData.AlertType))
                {
                    LogManager.ShowDebug("PROCESS_AUTO_CHECKIN: AlertType is Null or Empty");
                    notificationData.AlertType = "LocationFinder";
                }

                var severityServiceType = notificationData.AlertType;

                if (severityServiceType.Contains(":"))
                {
                    var serPos = severityServiceType.LastIndexOf(':');
                    notificationData.AlertType = severityServiceType.Substring(0, serPos);
                    notificationData.ServiceType = severityServiceType.Substring(serPos + 1);
                }

                LogManager.ShowDebug("PROCESS_AUTO_CHECKIN: AlertType - {0}",
                    notificationData.AlertType);

                LogManager.ShowDebug("PROCESS_AUTO_CHECKIN: ServiceType - {0}",
                    notificationData.ServiceType);

                // The notification below is sent only when the user should be found.
                if (!UserShouldBeFound(notificationData))
                    return;

                // UserHasFindMe is checked again here after UserShouldBeFound because
                // UserShouldBeFound checks membership flags but not the LocationFinder setting.
                if (!UserHasFindMe)
                {
                    LogManager.ShowDebug("PROCESS_AUTO_CHECKIN: User does not have Find Me");
                    return;
                }

                LogManager.ShowDebug("PROCESS_AUTO_CHECKIN: Notifying user");

                SendAutomaticCheckinNotification(notificationData.AlertId);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "PROCESS_AUTO_CHECKIN");
            }
	    }

	    /// <summary>
	    /// The counterpart of ProcessAutoCheckInIfEnabled. It prompts for a check-in unless the
	    /// user has Find Me and should be found, so for a given alert either automatic or prompted
	    /// check-in applies. A missing AlertType defaults to LocationFinder here as well.
	    /// </summary>
	    private async Task ProcessPromptedCheckInIfEnabled(NotificationData notificationData)
	    {
	        LogManager.ShowDebug("PROCESS_PROMPT_TO_CHECK_IN");

            if (string.IsNullOrEmpty(notificationData.AlertType))
            {
                LogManager.ShowDebug("PROCESS_PROMPT_TO_CHECK_IN: AlertType is Null or Empty");
	            notificationData.AlertType = "LocationFinder";
            }

            var severityServiceType = notificationData.AlertType;

            if (severityServiceType.Contains(":"))
            {
                var serPos = severityServiceType.LastIndexOf(':');
                notificationData.AlertType = severityServiceType.Substring(0, serPos);
                notificationData.ServiceType = severityServiceType.Substring(serPos + 1);
            }

            LogManager.ShowDebug("PROCESS_PROMPT_TO_CHECK_IN: AlertType - {0}",
                notificationData.AlertType);

            LogManager.ShowDebug("PROCESS_PROMPT_TO_CHECK_IN: ServiceType - {0}",
	            notificationData.ServiceType);

	        // When this is false, for example for a non-LocationFinder alert type, the user is
	        // prompted even if Find Me is on.
	        var userShouldBeFound = UserShouldBeFound(notificationData);

	        // Both conditions must hold to skip the prompt. For example, Find Me on but in the
	        // home country without home Find Me makes UserShouldBeFound false, so the prompt is
	        // shown.
	        if (UserHasFindMe && userShouldBeFound)
	        {
	            LogManager.ShowDebug("PROCESS_PROMPT_TO_CHECK_IN: User has Find Me");
	            return;
	        }

            // Reached only when the user is not found automatically.
            LogManager.ShowDebug("PROCESS_PROMPT_TO_CHECK_IN: PROMPTED CHECK IN - User does not have Find Me - So Prompted Checkin");

	        // Yields for 5 milliseconds before the prompt logic runs.
	        await Task.Delay(5);
            ShowPromptedIncidentCheckinNotification(notificationData.AlertId);
        }

	    /// <summary>
	    /// Decides whether the user sees a location-based alert. It requires a membership, the
	    /// service tier matching ServiceType ("M" needs MedicalInfo, "S" needs TravelInfo), the
	    /// global location alert switch, and the matching per-type push switch. Other ServiceType
	    /// values pass the type checks.
	    /// </summary>
	    public bool UserShouldGetAlert(NotificationData notificationData)
        {
            LogManager.ShowDebug("SHOULD_USER_GET_ALERT: Checking");

            // Check if the alert is null exit
            if (notificationData == null)
            {
                LogManager.ShowDebug("SHOULD_USER_GET_ALERT: Notification Data is null so exiting");
                return false;
            }

            // User is not a member if no membership
            if (Settings.CurrentUser == null || Settings.CurrentUser.Membership == null)
            {
                LogManager.ShowDebug("SHOULD_USER_GET_ALERT: CurrentUser or Membership is null so exiting");
                return false;
            }

            // Example: ServiceType "M" with MedicalInfo true, LocationBasedAlerts true and
            // PushMedical false passes this check but fails the per-type switch below, so the
            // result is false.
            if (notificationData.ServiceType == "M" && !Settings.CurrentUser.Membership.MedicalInfo)
            {
                LogManager.ShowDebug("SHOULD_USER_GET_ALERT: User Membership doesn't have medical enabled");
                return false;
            }

            if (notificationData.ServiceType == "S" && !Settings.CurrentUser.Membership.TravelInfo)
            {
                LogManager.ShowDebug("SHOULD_USER_GET_ALERT: User Membership doesn't have Security enabled");
                return false;
            }

            // if user has no Location Based Alert then exit
            if (!Settings.LocationBasedAlerts)
            {
                LogManager.ShowDebug("SHOULD_USER_GET_ALERT: User doesn't have Location Based Alerts enabled");
                return false;
            }

            // Membership flags are checked before user settings, so the log line shows which of
            // the two blocked the alert.
            if ((notificationData.ServiceType == "M" && !Settings.PushMedical) ||
                (notificationData.ServiceType == "S" && !Settings.PushTravel))
            {
                LogManager.ShowDebug("SHOULD_USER_GET_ALERT: User doesn't have appropriate Medical or Security enabled");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether the user may be located automatically. The checks run in this order:
        /// LocationFinder alert type, home country rule, membership with location tracking and Find
        /// Me, matching service tier, and an IndividualID. The first failing check returns false.
        /// </summary>
        public bool UserShouldBeFound(NotificationData notificationData)
        {
            LogManager.ShowDebug("SHOULD_USER_BE_FOUND");

            // Check if the alert is null exit
            if (notificationData == null)
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: Notification Data is null so exiting");
                return false;
            }

            // An exact, case-sensitive match. Any alert type other than LocationFinder, including
            // an empty one, returns false here.
            if (notificationData.AlertType != "LocationFinder")
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: Not A LocationFinder severity so exiting");
                return false;
            }

            // UserIsInHomeCountry is evaluated only for LocationFinder alerts. Find Me abroad
            // needs nothing extra, but inside the home country it also needs the home setting.
            if (UserIsInHomeCountry && !UserHasFindMeHomeCountry)
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: User is in Home Country and doesn't have it enabled so exiting");
                return false;
            }

            // User is not a member if no membership
            if (Settings.CurrentUser == null || Settings.CurrentUser.Membership == null)
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: CurrentUser or Membership is null so exiting");
                return false;
            }

            if (!Settings.CurrentUser.Membership.LocationTracking)
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: User Membership has no location tracking so exiting");
                return false;
            }

            if (!Settings.CurrentUser.Membership.FindMeEnabled)
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: User Membership has no Find Me so exiting");
                return false;
            }

            if (notificationData.ServiceType == "M" && !Settings.CurrentUser.Membership.MedicalInfo)
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: User Membership has no Medical tracking so exiting");
                return false;
            }

            if (notificationData.ServiceType == "S" && !Settings.CurrentUser.Membership.TravelInfo)
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: User Membership has no Security tracking so exiting");
                return false;
            }

            // A user without an IndividualID has no profile to attach a location to, so they are
            // never found.
            if (string.IsNullOrEmpty(Settings.IndividualID))
            {
                LogManager.ShowDebug("SHOULD_USER_BE_FOUND: User has no profile for account so exiting");

                return false;
            }

            LogManager.ShowDebug("SHOULD_USER_BE_FOUND: User should be found");

            return true;
        }

        /// <summary>
        /// Travel tracker check-in: in the foreground the popup's OK button is labelled Check In
        /// and must be pressed, otherwise the check-in page opens directly. Source and alert ids
        /// are both 0.
        /// </summary>
        public async Task ProcessTTPromptedCheckin(string alertMessage, bool showPopup = true)
        {
            if (showPopup)
            {
                var clicked = await DisplayInAppPushNotification(alertMessage, Phrases.Phrase_CheckIn);
                if (!clicked)
                    return;
            }

            ShowCheckInPage(0, 0);
        }

	    /// <summary>
	    /// Legacy alerts carry a bare integer id as the whole query. A query such as "category=x"
	    /// fails TryParse and the push is ignored.
	    /// </summary>
	    public async Task ProcessLegacyAlert(PushNotificationPayload payload, bool showPopup = true)
	    {
            LogManager.ShowDebug("PROCESS_LEGACY_ALERT: Alert notification query: {0}",
                payload.query);

	        int alertId = 0;

	        if (!int.TryParse(payload.query, out alertId))
	        {
                LogManager.ShowDebug("PROCESS_LEGACY_ALERT: Not a Valid Alert notification query: {0}",
                    payload.query);
                return;
	        }

	        await ProcessLegacyAlert(alertId, payload.alert, showPopup);
	    }

	    /// <summary>
	    /// Overload that takes an already parsed id. It opens the alert details page directly, or
	    /// after the user presses View in the foreground.
	    /// </summary>
	    public async Task ProcessLegacyAlert(int alertId, string alertMessage, bool showPopup = true)
        {
            if (showPopup)
            {
                var clicked = await DisplayInAppPushNotification(alertMessage);
                if (!clicked)
                    return;
            }
            
            MessagingCenter.Send(new AlertNotificationClickTask(alertId), "AlertDetailsPage");
        }

        /// <summary>
        /// Only shows a popup in the foreground; the user's choice is not used and nothing happens
        /// in the background.
        /// </summary>
        public async Task ProcessOtherAlert(string alertMessage, bool showPopup = true)
        {
            if (showPopup)
            {
                await DisplayInAppPushNotification(alertMessage);
            }
        }

        /// <summary>
        /// Opens a modal details page for a travel tracker message, preceded in the foreground by a
        /// popup that must be confirmed. A Close toolbar item pops the modal again.
        /// </summary>
        public async Task ProcessTTMessageNotification(PushNotificationPayload payload, bool showPopup = true)
        {
            LogManager.ShowDebug("PROCESS_TT_NOTIFICATION_ALERT: ", payload.query);

            if (showPopup)
            {
                var clicked = await DisplayInAppPushNotification(payload.alert);
                if (!clicked)
                    return;
            }

            LogManager.ShowDebug("PROCESS_TT_NOTIFICATION_ALERT: CLICKED ");

            Service.AnalyticsService.Track_App_Event(EventCategory.CATEGORY_Background, "Push Notification Clicked", "Travel Tracker");

            // The page receives the whole payload, so any field it shows comes from the push
            // itself.
            var detailPage = new Page_PushNotificationDetail(payload);

            detailPage.ToolbarItems.Add(new ToolbarItem()
            {
                Text = Phrases.Phrase_Close,
                Command = new Command(() =>
                {
                    Application.Current.MainPage.Navigation.PopModalAsync();
                })
            });
            
            var navPage = new NavigationPage(detailPage){ BarTextColor = Palette._001, BarBackgroundColor = Palette._004 };

            // show travel tracker / trip detail page
            await Task.Delay(200);
            // Pushed on the main thread after a 200 ms delay. The method returns before the modal
            // is on screen.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(navPage);
            });
        }

        /// <summary>
        /// Foreground pushes get a yes or no dialog that leads to the check-in page. Background
        /// pushes open the check-in page directly. A foreground push after an iOS memory
        /// termination is stashed in App.PushInfoDict for later.
        /// </summary>
        public void ShowPromptedIncidentCheckinNotification(int sourceAlertId)
        {
            LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_PROMPTED: for alert {0} ", sourceAlertId);

            // The source id passed to the check-in page is the numeric value of
            // CheckInSource.AlertPushNotifcation, so the page can tell the check-in came from an
            // alert push.
            if (NotificationType != PushNotificationType.Foreground)
            {
                LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_PROMPTED: App in background - show checkin page ");
                ShowCheckInPage((int)CheckInSource.AlertPushNotifcation, sourceAlertId);
            }
            else if (App.iOSOutOfMemoryNotification)
            {
                // The stash has the same Type and PushAlertId shape as in
                // ProcessNewLocationBasedAlert, with the incident_prompted_checkin type.
                LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_AUTOMATED: App was terminated save alert id and show details later");

                App.PushInfoDict = new Dictionary<string, string>();

                App.PushInfoDict.Add("Type", NotificationCategory.incident_prompted_checkin);

                App.PushInfoDict.Add("PushAlertId", sourceAlertId.ToString());

                App.iOSOutOfMemoryNotification = false;
            }
            else
            {
                LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_PROMPTED: App in foreground - show popup ");

                Device.BeginInvokeOnMainThread(async () =>
                {
                    var clicked =
                        await
                            Application.Current.MainPage.DisplayAlert("", Phrases.Phrase_FindMePromptCheckInPOPUP,
                                Phrases.Phrase_Yes,
                                Phrases.Phrase_No);

                    if (clicked)
                    {
                        LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_PROMPTED: App in foreground - show checkin page ");

                        ShowCheckInPage((int)CheckInSource.AlertPushNotifcation, sourceAlertId);
                    }
                });
            }

            // Reset on every branch. In the foreground it happens before the queued dialog is
            // answered, because BeginInvokeOnMainThread does not wait.
            App.processingPushNotification = false;
        }

        /// <summary>
        /// Tells the user they were found. Background pushes open the alert details page, a
        /// foreground push after an iOS memory termination is stashed, and other foreground pushes
        /// get an OK dialog.
        /// </summary>
        public void SendAutomaticCheckinNotification(int sourceAlertId)
        {
            LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_AUTOMATED");

            // This branch and the stash branch return early, so App.processingPushNotification is
            // reset only on the dialog path at the end.
            if (NotificationType != PushNotificationType.Foreground)
            {
                LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_AUTOMATED: App was in background or terminated showing alert details page");
                MessagingCenter.Send(new AlertNotificationClickTask(sourceAlertId),
                    "AlertDetailsPage");
                return;
            }

            // Stashed as incident_automatic_checkin, so the deferred handler can tell it apart
            // from a prompted check-in.
            if (App.iOSOutOfMemoryNotification)
            {
                LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_AUTOMATED: App was terminated save alert id and show details later");

                App.PushInfoDict = new Dictionary<string, string>();

                App.PushInfoDict.Add("Type", NotificationCategory.incident_automatic_checkin);

                App.PushInfoDict.Add("PushAlertId", sourceAlertId.ToString());

                App.iOSOutOfMemoryNotification = false;

                return;
            }

            LogManager.ShowDebug("PROCESS_INCIDENT_CHECKIN_AUTOMATED: App in foreground - show popup that they were found");

            Device.BeginInvokeOnMainThread(async () =>
            {
                await
                    Application.Current.MainPage.DisplayAlert("", Phrases.Phrase_FindMeFound,
                        Phrases.Phrase_OK);
            });

            // Reset right after queuing the dialog, not after the user dismisses it.
            App.processingPushNotification = false;
        }

        /// <summary>
        /// Target of local notifications posted by ProcessLocationBasedAlert. The alertId query
        /// parameter must parse as an integer, otherwise nothing is shown.
        /// </summary>
        public void ShowAlertDetailPage(PushNotificationPayload payload)
	    {
            var alertId = 0;

            if (!int.TryParse(payload.GetQueryParamValue("alertId"), out alertId))
            {
                LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: ShowAlertDetailPage - Not a Valid Alert ID - query: {0}",
                    payload.query);
                return;
            }

            LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: ShowAlertDetailPage Alert ID {0}", alertId);

            MessagingCenter.Send(new AlertNotificationClickTask(alertId),
                "AlertDetailsPage");
        }

        /// <summary>
        /// Sends both ids to the check-in page as a dictionary with the keys sourceId and alertId.
        /// ProcessTTPromptedCheckin passes 0 for both; alert pushes pass the CheckInSource value
        /// and the alert id.
        /// </summary>
        public void ShowCheckInPage(int sourceId, int alertId = 0)
        {
            LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: ShowCheckInPage: Type: {0}, AlertId {1} ", sourceId, alertId);
            var checkInTaskDictionary = new Dictionary<string, int>();

            checkInTaskDictionary.Add ("sourceId", sourceId);
            checkInTaskDictionary.Add ("alertId", alertId);

            // show checkin page
            MessagingCenter.Send(new CheckInTaskMessage(checkInTaskDictionary), "CheckInPage");
        }

	    /// <summary>
	    /// Delegates to App.ShowPromptedChat. isTypeMessage is true for chat messages and false for
	    /// chat surveys.
	    /// </summary>
	    public async Task ShowPromptedChat(PushNotificationPayload payload, bool isTypeMessage, bool showPopup = true)
	    {
            await App.ShowPromptedChat(payload, isTypeMessage, showPopup);
	    }

	    /// <summary>
	    /// Only passes the payload to the debug log; no page or popup is shown.
	    /// </summary>
	    public void ShowChatMessage(string payload)
	    {
	        LogManager.ShowDebug("Chat Message", payload);
	    }

        /// <summary>
        /// Receiving side of a push: it fills in empty alert and badge entries, serializes the data
        /// into the persisted payload, and processes it with the given type.
        /// </summary>
        public async Task OnNotificationReceived(PushNotificationType notificationType, Plugin.PushNotification.Abstractions.PushNotificationDataEventArgs e)
		{
			// The alert key is added because ProcessPushCategory hands payload.alert to popups.
			// Adding it also changes e.Data itself, so later readers of the same event args see
			// the new keys.
			LogManager.ShowDebug("PUSH_MANAGER_ON_NOTIFICATION_RECEIVED");

            // set Alert if not exists
            if (!e.Data.ContainsKey("alert"))
                e.Data.Add("alert", "");

            if (!e.Data.ContainsKey("badge"))
                e.Data.Add("badge", "");

            // Stored through the NotificationPayload setter, which persists it.
            // ProcessNotification then reads it back from settings and does not use this local
            // value.
            var payloadData = Newtonsoft.Json.JsonConvert.SerializeObject(e.Data);

		    NotificationPayload = payloadData;

		    await ProcessNotification(notificationType);
		}

		/// <summary>
		/// Static handler for a new push token. The server always receives a value: the token when
		/// a user is logged in, or an empty string when not. Both calls are fire-and-forget, so
		/// this handler returns before the server replies.
		/// </summary>
		public static void OnTokenRefresh(object source, Plugin.PushNotification.Abstractions.PushNotificationTokenEventArgs e)
		{
			LogManager.ShowDebug("PUSH_SERVICE_ON_TOKENREFRESH: Device Registered - Token : {0}", e.Token);

            if (Service.LocalCache.UserLoggedIn)
            {
                TaskErrorHandler.FireAndForgetSafeAsync(Service.LocationService.SetPushTokenAsync(e.Token));
            }
            else
            {
                TaskErrorHandler.FireAndForgetSafeAsync(Service.LocationService.SetPushTokenAsync(string.Empty));
            }

			// Only a changed token is saved and triggers a new device id registration. An
			// unchanged token stops after the server update above.
			if (e.Token != Service.Settings.PushToken)
			{
				LogManager.ShowDebug("PUSH_SERVICE_ON_TOKENREFRESH: Token changed - Token : {0}", e.Token);

			    Service.Settings.PushToken = e.Token;

				// rerun the configure device id on the server to pass new token to server
				Task.Run(async () =>
				{
                    // Runs on the thread pool and is not awaited, so the token setting is already
                    // saved when the registration starts.
                    await Service.LocalCache.SetDeviceId(true);
				});

                return;
            }

            LogManager.ShowDebug("PUSH_SERVICE_ON_TOKENREFRESH: Push Token has not changed ");
        }

		public static void OnNotificationDeleted (object source, Plugin.PushNotification.Abstractions.PushNotificationDataEventArgs e)
		{
			LogManager.ShowDebug("PUSH_SERVICE_ON_NOTIFICATION_DELETED");
		}

		public static void OnNotificationError(object source, Plugin.PushNotification.Abstractions.PushNotificationErrorEventArgs e)
		{
			LogManager.ShowDebug("PUSH_SERVICE_ON_NOTIFICATION_ERROR: {0}", e.Message);
		}

        /// <summary>
        /// Unregisters from the push plugin, tells the server to clear the token with an empty
        /// string (fire-and-forget), then empties the stored token. The next OnTokenRefresh will
        /// therefore see any token as changed.
        /// </summary>
        public static void ClearPushToken()
        {
            LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: Clearing Push Tokens for Device: {0}", Service.SELLATIAMobileClient.DeviceId);
			// clear all the tokens
			Plugin.PushNotification.CrossPushNotification.Current.UnregisterForPushNotifications();

            TaskErrorHandler.FireAndForgetSafeAsync(Service.LocationService.SetPushTokenAsync(string.Empty));

            Service.Settings.PushToken = string.Empty;
        }

		/// <summary>
		/// Asks the push plugin to register. The resulting token arrives later through
		/// OnTokenRefresh.
		/// </summary>
		public static void RegisterForPushNotifications()
		{
            LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: Register Push Tokens for Device: {0}", Service.SELLATIAMobileClient.DeviceId);
			Plugin.PushNotification.CrossPushNotification.Current.RegisterForPushNotifications();
		}

        /// <summary>
        /// Decompresses the string with the app's helper, then deserializes the JSON into regions.
        /// The decompressed text is logged after parsing, so a JSON error skips the log line and
        /// propagates to the caller.
        /// </summary>
        public static List<SELLATIA.MobileSDK.Model.Region> GetRegionsFromCompressedString(string compressedRegions)
        {
            var decompressed = Helpers.Utilities.DecompressString(compressedRegions);

            var listRegions = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SELLATIA.MobileSDK.Model.Region>>(decompressed);

            LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: Decompress Regions: {0}", decompressed);

            return listRegions;
        }

        #endregion

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Reads the global Find Me setting. It is not tied to membership; UserShouldBeFound checks
        /// the membership flags separately.
        /// </summary>
        public bool UserHasFindMe
        {
            get
            {
                return Settings.LocationFinder;
            }
        }

        /// <summary>
        /// True only when both the general and the home country Find Me settings are on.
        /// </summary>
        public bool UserHasFindMeHomeCountry
        {
            get
            {
                return (Settings.LocationFinder && Settings.LocationFinderHome);
            }
        }

        /// <summary>
        /// Compares the residence country with the current physical country code, ignoring case. A
        /// missing IndividualID returns false. Any exception while reading or comparing, such as a
        /// missing value, is logged and also returns false.
        /// </summary>
        public bool UserIsInHomeCountry
        {
            get
            {
                LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE - Entering UserIsInHomeCountry");

                try
                {
                    if (string.IsNullOrEmpty(Service.Settings.IndividualID))
                    {
                        LogManager.ShowDebug(
                            "PUSH_NOTIFICATION_SERVICE - UserIsInHomeCountry - Has no profile so returning false");

                        return false;
                    }

                    LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE - UserIsInHomeCountry - Home Country {0}, Physical Country {1}",
                        Settings.CountryOfResidence,
                        Settings.CurrentLocation.PhysicalCountryCode);

                    // Example: residence "GB" and physical "gb" compare equal after
                    // ToLowerInvariant, so this returns true.
                    return Settings.CountryOfResidence.ToLowerInvariant() ==
                           Settings.CurrentLocation.PhysicalCountryCode.ToLowerInvariant();
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex, "PUSH_NOTIFICATION_SERVICE - UserIsInHomeCountry");
                }

                return false;
            }
        }

        /// <summary>
        /// Shorthand for NotificationType being Foreground. It lets ProcessLocationBasedAlert run
        /// the area check without always-on location.
        /// </summary>
        public bool ForegroundPush
        {
            get
            {
                return (NotificationType == PushNotificationType.Foreground);
            }
        }

        /// <summary>
        /// Backed by the cross-platform settings store under push_payload, so the payload survives
        /// while the app moves between background and foreground. Reading an unset key returns an
        /// empty string.
        /// </summary>
        public string NotificationPayload
		{
			get 
			{
				var src = Plugin.Settings.CrossSettings.Current;
				return src.GetValueOrDefault<string>(SettingsKey_Payload, string.Empty);
			}
			set 
			{
				var src = Plugin.Settings.CrossSettings.Current;
				src.AddOrUpdateValue<string>(SettingsKey_Payload, value);
			}
		}

		/// <summary>
		/// The settings key shared by the getter and the setter.
		/// </summary>
		private const string SettingsKey_Payload = "push_payload";


        /// <summary>
        /// Set by ProcessNotification on each push and read by nearly every handler. It is not
        /// persisted, unlike NotificationPayload.
        /// </summary>
        public PushNotificationType NotificationType { get; set; }
   
        #endregion

        #region SERVICES

        /// <summary>
        /// Resolved from the XLabs IoC container on every access, so a platform implementation must
        /// be registered before SendLocalNotification is called.
        /// </summary>
        public ILocalNotificationService LocalNotifications
		{
			get { return Resolver.Resolve<ILocalNotificationService>(); }
		}
        #endregion

        #region ALERT SYNC CALL METHODS

	    /// <summary>
	    /// Records an id in Settings.RecentAlertsReceived for repeat detection. Duplicates are
	    /// ignored, and only the 20 highest ids are kept. Because Find returns 0 when no item
	    /// matches, id 0 always counts as already present and is never added.
	    /// </summary>
	    public void AddAlertToRecents(int alertId)
	    {
	        // The list is read from and written back to settings, so the update lasts across runs.
	        LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: AddAlertToRecents: Adding AlertId : {0}", alertId);

            // check if already there. if so return
	        if (Service.Settings.RecentAlertsReceived.Find(x => x == alertId) == alertId)
	        {
                LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE: AddAlertToRecents: Alert Already added to recents: AlertId : {0}", alertId);
	            return;
	        }

	        // add it to recents
	        var recentAlerts = Service.Settings.RecentAlertsReceived;
	        // Example of the trim below: with 20 stored ids from 101 to 120, adding 50 sorts it
	        // last and Take(20) drops it straight away, while adding 130 drops 101.
	        recentAlerts.Add(alertId);

            // order ids by descending and take last 20 to clean up
	        Service.Settings.RecentAlertsReceived = recentAlerts.OrderByDescending(x => x).Take(20).ToList();
	    }

	    /// <summary>
	    /// True when the id is in the recent list. For 0 this is always true, because Find returns
	    /// 0 when nothing matches, which equals the id being searched.
	    /// </summary>
	    public bool AlreadyReceivedAlert(int alertId)
	    {
            LogManager.ShowDebug("PUSH_NOTIFICATION_SERVICE AlreadyReceivedAlert: Checking for AlertId : {0}", alertId);

	        return Service.Settings.RecentAlertsReceived.Find(x => x == alertId) == alertId;
	    }

        #endregion
    }

}
