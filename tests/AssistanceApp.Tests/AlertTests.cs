using System.IO;
using System.Linq;
using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	public class AlertTests
	{
		const string Anna = "anna.traveller@example-travel.com", AnnaPassword = "Travel2024!";

		/// <summary>The server's record of the phone's install (found by the push token it registered).</summary>
		static AssistanceServer.DeviceRecord Device(string phone)
		{
			string token = "push-" + File.ReadAllText(Path.Combine(phone, "device-id")).Trim();
			lock (Store.Lock)
				return Store.Data.Devices.Single(d => (string)d.Info?["token"] == token);
		}

		[Fact]
		public void AutoEmergencyPopupLeadsToAlertSettingsThatTheServerKeepsThenAlertsListAndDetail()
		{
			string phone = NewPhone();
			string run = RunLoggedIn(phone, Anna, AnnaPassword,
				"tap 2", "location wheninuse", "tap 5", "toggle 6", "sleep", "location always", "resume", "tap 5",
				"toggle 2", "tap 9", "tap 14", "tap 7", "show", "row 8 0", "back", "tap 6");

			// After the terms, the auto emergency popup; "Continue to Settings" opens the alert settings, where
			// auto emergency check-in needs location always: the overlay lists it until it is allowed.
			Assert.Equal("Page_EnableAutoEmergency", Page(After(run, "tap 2")));
			string overlay = After(run, "toggle 6");
			Assert.Equal("Page_Overlay_Findme", Page(overlay));
			Assert.Contains("Set Location Services to use High Accuracy", overlay);
			Assert.DoesNotContain("High Accuracy", After(run, "resume").Split("> tap 5")[0]);
			// Its "Continue" goes back to the settings, the switch left off.
			string settings = After(run, "tap 5");
			Assert.Equal("Page_Settings_PushSettings", Page(settings));
			Assert.Contains("[2] switch on", settings);
			Assert.Contains("[6] switch off", settings);

			// Alerts off: saved on the server for this device.
			Assert.Contains("[2] switch off", After(run, "toggle 2"));
			var saved = Device(phone).NotificationSettings;
			Assert.False(saved.PushNotificationsOptIn);
			Assert.False(saved.LocationFinder);

			// The country's alerts, then one alert: Unread lists it until it is read, All lists it still.
			string list = After(run, "tap 14");
			Assert.Equal("Page_Alerts", Page(list));
			Assert.Contains("Active Alerts for United Kingdom", list);
			Assert.Contains("0: NOTICE | Large demonstration in central London", After(run, "show").Split("> row 8 0")[0]);
			string detail = After(run, "row 8 0");
			Assert.Equal("Page_AlertDetail", Page(detail));
			Assert.Contains("web: Expect road closures around Westminster.", detail);
			Assert.Contains("ListView (0 rows", After(run, "back").Split("> tap 6")[0]);
			Assert.Contains("0: NOTICE | Large demonstration in central London", After(run, "tap 6"));
		}

		[Fact]
		public void AwarenessOverlayThenPushesOpenAlertsTripMessageAndCheckIn()
		{
			string phone = NewPhone();
			// Alerts turned back on without location always: the awareness overlay lists it, then offers the settings.
			string setup = RunLoggedIn(phone, Anna, AnnaPassword, "tap 2", "tap 5", "location wheninuse", "toggle 2", "toggle 2", "tap 6", "answer No", "tap 9");
			string awareness = After(setup, "toggle 2");
			Assert.Equal("Page_Overlay_Awarness", Page(awareness));
			Assert.Contains("Set Location Services to use High Accuracy", awareness);
			Assert.Contains("--- dialog: Alert | Do you want to update your settings to ensure you get location based alerts?", After(setup, "tap 6"));
			Assert.Equal("Page_Settings_PushSettings", Page(After(setup, "answer No")));
			int device = Device(phone).DeviceId;
			string heatwave = "push {\"alert\":\"Heatwave\",\"query\":\"{\\\"category\\\":\\\"alert\\\",\\\"alertId\\\":9002,\\\"alertType\\\":\\\"Extreme:M\\\"}\"}";
			string run = Run(phone,
				"push {\"alert\":\"Rail strike in France\",\"query\":\"9001\"}", "answer View", "back",
				"push {\"alert\":\"Old news\",\"query\":\"9006\"}", "answer View", "back",
				"push {\"alert\":\"Trip update\",\"query\":\"{\\\"category\\\":\\\"traveltracker\\\",\\\"notificationId\\\":\\\"7001\\\",\\\"date\\\":\\\"3 June\\\"}\"}", "answer Close",
				"push {\"alert\":\"Trip message\",\"query\":\"{\\\"category\\\":\\\"traveltracker\\\",\\\"notificationId\\\":\\\"7001\\\",\\\"date\\\":\\\"3 June\\\"}\"}", "answer View", "tap 5",
				"sleep", heatwave, "resume", "back", heatwave,
				"push {\"alert\":\"Incident\",\"query\":\"{\\\"category\\\":\\\"incident_prompted_checkin\\\",\\\"alertId\\\":9005}\"}", "answer Yes", "tap 4", "type 1 Paris", "search 1", "tap 2", "answer OK", "answer 1");

			// A legacy alert push: asked in the foreground, then the alert fetched from the server.
			Assert.Contains("--- dialog: Notification | Rail strike in France", run);
			Assert.Contains("=== Advisory  (Page_AlertDetail)", run);
			Assert.Contains("web: Nationwide rail strikes are expected to disrupt services.", run);
			// One the server no longer has.
			Assert.Contains("\"This alert is no longer available.\"", run);

			// A travel tracker message: "Close" leaves it, "View" shows it with the body the server returns, confirmed.
			Assert.DoesNotContain("Page_PushNotificationDetail", After(run, "answer Close").Split("> push")[0]);
			string message = After(run, "answer View");
			Assert.Contains("=== Notification  (Page_PushNotificationDetail)", message);
			Assert.Contains("\"Rail strikes in France from 3 June: allow extra time for journeys.\"", message);
			lock (Store.Lock)
				Assert.Contains(Store.Data.PushConfirmations, c => (string)c["DeviceId"] == device.ToString() && (long)c["NotificationID"] == 7001);

			// Opened from the tray: straight to the alert.
			Assert.Contains("* notification in the tray: Heatwave", run);
			Assert.Equal("Page_AlertDetail", Page(After(run, "resume")));
			Assert.Contains("Heatwave warning in the south", After(run, "resume"));
			// The same location alert again is not shown twice.
			Assert.DoesNotContain("--- dialog", After(run, heatwave).Split("> push")[0]);

			// A prompted check-in: the map, the check-in sent with the detected position (not a city searched
			// after it) and the alert, then the Find Me offer.
			Assert.Equal("Page_CheckInX", Page(After(run, "answer Yes")));
			Assert.Contains("--- dialog: Alert | You have checked in successfully.", After(run, "tap 2"));
			lock (Store.Lock)
			{
				var checkIn = Store.Data.CheckIns.Last(c => (string)c["deviceId"] == device.ToString());
				Assert.Equal((9005, 4, "51.507400"), ((int)checkIn["alertID"], (int)checkIn["severityId"], (string)checkIn["latitude"]));
			}
			Assert.Contains("Do you want to turn on Auto Emergency Check-In?", After(run, "answer OK"));
			Assert.Equal("Page_Settings_PushSettings", Page(After(run, "answer 1")));
		}
	}
}
