/*
 * Tests drive the app with scripted commands on a phone from NewPhone and check the text
 * transcript that Run returns. Page names the page shown, and After cuts out the output following
 * a command. Reusing one phone across runs carries its saved state into the next start.
 */
using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstLaunchShowsOnboardingThenLoginAndTheNextLaunchGoesStraightToLogin()
		{
			string phone = NewPhone();
			// Each command's output is checked on its own through After, so the onboarding text
			// may appear anywhere while the alerts text must follow "row 1 2".
			string first = Run(phone, "row 1 2", "tap 4");
			Assert.Equal("Page_Loading", Page(first));
			Assert.Contains("KNOW BEFORE YOU GO", first);
			Assert.Contains("GET LOCAL ALERTS", After(first, "row 1 2"));
			Assert.Equal("Page_LoginByEmail", Page(After(first, "tap 4")));

			// A second run on the same phone with no commands shows what the first launch saved.
			string next = Run(phone);
			Assert.DoesNotContain("Page_PreLoginWelcome", next);
			Assert.Contains("=== Page_LoginByEmail", next);
		}

		[Fact]
		public void TheTermsOpenedFromTheLoginPageAreLeftByTheBackArrow()
		{
			string run = Run(NewPhone(), "row 1 2", "tap 4", "tap 10", "back", "up");
			Assert.Equal("Page_Settings_Terms", Page(After(run, "tap 10")));
			// The page swallows the phone's back button.
			Assert.DoesNotContain("===", After(run, "back").Split("> up")[0]);
			Assert.Equal("Page_LoginByEmail", Page(After(run, "up")));
		}

		/// <summary>
		/// A phone left offline starts offline: the saved alerts, the switches that need the network
		/// disabled. Back online, a start from a tapped alert push opens that alert.
		/// </summary>
		[Fact]
		public void AnOfflineStartShowsWhatIsSavedAndAStartFromAnAlertPushOpensIt()
		{
			string phone = NewPhone();
			// Ends with "network off", so the next Run on this phone starts without a connection.
			RunLoggedIn(phone, "anna.traveller@example-travel.com", "Travel2024!", "tap 2", "tap 5", "tap 9", "wait 4", "tap 8", "network off");
			string offline = Run(phone, "tap 3", "tap 9", "tap 1", "row 6 4", "toggle 7", "network on");
			Assert.Contains("No data connection. Showing the data saved on this device, last updated", After(offline, "tap 9"));
			Assert.Contains("0: NOTICE | United Kingdom:Large demonstration in central London", After(offline, "tap 9"));
			Assert.Contains("[7] switch on (disabled)", After(offline, "row 6 4"));
			// The disabled switch at index 7 refuses the toggle instead of changing.
			Assert.Contains("! the switch is disabled", After(offline, "toggle 7"));

			// The outer JSON carries the query as an escaped JSON string holding the alert id
			// 9002.
			string pushed = RunFromPush("{\"alert\":\"Heatwave\",\"query\":\"{\\\"category\\\":\\\"alert\\\",\\\"alertId\\\":9002,\\\"alertType\\\":\\\"Extreme:M\\\"}\"}", phone);
			Assert.Contains("=== Special Advisory  (Page_AlertDetail)", pushed);
			Assert.Contains("Heatwave warning in the south", pushed);
		}
	}
}
