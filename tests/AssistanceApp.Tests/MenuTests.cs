using System;
using System.Linq;
using System.Text;
using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	public class MenuTests
	{
		/// <summary>
		/// Logs Anna in on a new phone, past the first overlays (terms: Accept; auto emergency check-in:
		/// Continue; alert settings: Close), then sends the commands.
		/// </summary>
		static string Anna(params string[] commands) =>
			RunLoggedIn(NewPhone(), "anna.traveller@example-travel.com", "Travel2024!", new[] { "tap 2", "tap 5", "tap 9" }.Concat(commands).ToArray());

		/// <summary>What was printed after each sending of the command, up to the next command, in order.</summary>
		static string[] Steps(string output, string command) =>
			output.Split("\n> ").Where(s => s.StartsWith(command + "\n")).Select(s => s.Substring(command.Length + 1)).ToArray();

		[Fact]
		public void TheHamburgerMenuOpensTheMembersPagesWithTheSyncedContent()
		{
			string run = Anna("tap 1", "row 7 0", "row 6 10",
				"tap 1", "row 6 7", "tap 20", "back",
				"tap 1", "row 6 8", "back",
				"tap 1", "tap 9", "back",
				"tap 1", "row 6 6", "row 8 2", "answer Call", "back",
				"tap 1", "row 6 3", "tap 9", "back", "network off", "tap 1", "row 6 3");

			// Company resources: the membership block and the custom links, which open in the browser.
			string menu = Steps(run, "tap 1")[0];
			Assert.Contains("menu (open)", menu);
			Assert.Contains("Membership Number: 11BCPA000001", menu);
			Assert.Contains("0: Travel policy", menu);
			Assert.Contains("* opened https://intranet.example-travel.com/travelpolicy", After(run, "row 7 0"));
			Assert.Contains("* opened the store page to rate the app", After(run, "row 6 10"));

			// Technical support sends the debug log as feedback.
			Assert.Contains("(Page_TechnicalSupport)", After(run, "row 6 7"));
			lock (Store.Lock)
			{
				var debug = Store.Data.Feedback.Last(f => ((string)f["comments"]).Contains("Start Debug Info Here"));
				string log = Encoding.UTF8.GetString(Convert.FromBase64String(((string)debug["comments"]).Split('\n')[1].Trim()));
				Assert.Contains("Logged In User anna.traveller@example-travel.com", log);
				Assert.Equal("11BCPA000001", (string)debug["membershipNumber"]);
			}

			Assert.Contains("web: 24/7 medical and security assistance", After(run, "row 6 8"));
			// (the first "tap 9" closed the alert settings)
			Assert.Contains("web: What we collect", Steps(run, "tap 9")[1]);

			// The assistance centres come from the sync; a tap asks, then dials.
			string centres = After(run, "row 6 6");
			Assert.Contains("3: Philadelphia | +1 215 555 0100", centres);
			Assert.Contains("--- dialog:  | +33 1 99 00 01 00", After(run, "row 8 2"));
			Assert.Contains("* opened tel:+33199000100", After(run, "answer Call"));

			// The itinerary's completed trips: departures only.
			string trips = Steps(run, "tap 9")[2];
			Assert.Contains("Example Air EA301", trips);
			Assert.DoesNotContain("Hotel Exemple", trips);
			// Offline, it says its trips are the ones saved on the phone, and when they were.
			Assert.Matches("\"No network connection\\. Please check your connection and try again\\. Showing the data saved on this device, last updated [^\"]*"
				+ DateTime.Now.Year + "[^\"]*\\.\"", Steps(run, "row 6 3")[1]);
		}

		[Fact]
		public void FeedbackChecksItsFieldsThenSendsAndOfflineItSaysSo()
		{
			string run = Anna("tap 1", "row 6 9", "tap 9", "answer OK",
				"type 8 Lovely app", "type 7 not-an-email", "tap 9", "answer OK",
				"type 7 anna@home.example", "tap 9", "answer OK",
				"network off", "type 8 Offline words", "tap 9");

			var submits = Steps(run, "tap 9").Skip(1).ToArray();
			Assert.Contains("--- dialog: Alert | Please enter your feedback.", submits[0]);
			Assert.Contains("--- dialog: Alert | Please enter a valid email address.", submits[1]);
			Assert.Contains("--- dialog: Alert | Thank you for your feedback.", submits[2]);
			Assert.Contains("--- dialog: Alert | No network connection.", submits[3]);
			lock (Store.Lock)
			{
				var sent = Store.Data.Feedback.Where(f => (string)f["emailAddress"] == "anna@home.example").ToList();
				Assert.Single(sent);
				Assert.Equal("Lovely app", (string)sent[0]["comments"]);
			}
		}

		[Fact]
		public void ChangingTheAppLanguageRedrawsTheMenuInIt()
		{
			string run = Anna("tap 1", "row 6 5", "pick 10 2", "back", "tap 1");

			Assert.Contains("picker \"\": Default (English)", After(run, "row 6 5"));
			string menu = After(run, "back");
			Assert.Contains("Numero de membre: 11BCPA000001", menu);
			Assert.Contains("Mon profil", menu);
			Assert.Contains("Langue de l'application", menu);
		}

		/// <summary>French keeps the English texts it has no translation for (the dial still asks), and English comes back whole.</summary>
		[Fact]
		public void FrenchThenEnglishAgainShowEveryTextAndTheDialStillAsks()
		{
			string run = Anna("tap 1", "row 6 5", "pick 10 2", "back", "tap 1", "row 6 6", "row 8 2", "answer Cancel",
				"tap 1", "row 6 5", "pick 10 1", "back", "tap 1");

			string[] menus = Steps(run, "tap 1");
			Assert.Contains("Mon profil", menus[1]);
			Assert.Contains("9: Feedback", menus[1]);
			Assert.Contains("answer: 1 Call / 2 Cancel", After(run, "row 8 2"));
			Assert.Contains("Membership Number: 11BCPA000001", menus[3]);
			Assert.Contains("2: My Profile", menus[3]);
		}

		/// <summary>The itinerary's search runs over every segment, the trip headers (which name no supplier) too, and finds the rail leg or the flight by its number.</summary>
		[Fact]
		public void ItinerarySearchFindsTheTripsByRailOrFlightNumber()
		{
			string run = Anna("tap 1", "row 6 3", "tap 9", "type 6 rail", "type 6 EA301");

			string rail = Steps(run, "type 6 rail")[0], flight = After(run, "type 6 EA301");
			Assert.Contains("ListView (1 rows", rail);
			Assert.Contains("| Example Rail |", rail);
			Assert.Contains("ListView (1 rows", flight);
			Assert.Contains("| Example Air EA301 |", flight);
		}

		[Fact]
		public void TheAppStartsInThePhonesLanguageWhenItHasItElseSaysSo()
		{
			string lang = Environment.GetEnvironmentVariable("LANG");
			try
			{
				Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
				Assert.Contains("\"Mot de passe oublie?\" (tap)", After(Run(NewPhone(), "row 1 2", "tap 4"), "tap 4"));
				Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
				string german = RunLoggedIn(NewPhone(), "ben.walker@northwind-energy.com", "Northwind2024!");
				Assert.Contains("--- dialog: Alert | Your phone language is not supported yet, so the app is shown in English.", After(german, "tap 4"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("LANG", lang);
			}
		}

		[Fact]
		public void WithoutChatTheSettingsTabLeadsToClinicsHelpAndProfileAndTheCallTabDials()
		{
			string run = RunLoggedIn(NewPhone(), "ben.walker@northwind-energy.com", "Northwind2024!",
				"tap 2", "tap 5",
				"row 6 4", "row 7 1", "back", "back",
				"row 6 5", "row 20 0", "back", "back",
				"row 6 0", "type 19 2025550199", "tap 23", "answer OK",
				"wait 4", "tap 3", "answer Call");

			Assert.Contains("=== Settings  (Page_Settings)", After(run, "tap 5"));
			Assert.Contains("1: Kenya | , | Nairobi", After(run, "row 6 4"));
			Assert.Contains("(Page_ClinicDetail)", After(run, "row 7 1"));
			Assert.Contains("web: https://www.assistance.example/help-centre", After(run, "row 20 0"));
			Assert.Contains("--- dialog: Alert | Your profile has been updated.", After(run, "tap 23"));
			// By then the phone has reported its position again, after the first sync brought the countries.
			Assert.Contains("* opened tel:+442079460100", After(run, "answer Call"));
			// The location tracking opt-in follows the membership, which tracks.
			lock (Store.Lock)
			{
				var profile = Store.Data.Profiles.Single(p => p.IndividualId == "500002").Profile;
				Assert.Equal(("2025550199", true), (profile.MobileNumber, profile.OptInToLocationTracking));
			}
		}
	}
}
