using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	/// <summary>What the phone does over time and what a finger does in web views and search bars.</summary>
	public class PhoneTests
	{
		const string Anna = "anna.traveller@example-travel.com", AnnaPassword = "Travel2024!";

		/// <summary>The countries come with the first sync, after the first report: a later report brings the phone's country, a move the new one.</summary>
		[Fact]
		public void TheLocationReportsBringTheCountryOfTheFirstSessionThenAMoveBringsTheNewOne()
		{
			string run = RunLoggedIn(NewPhone(), "ben.walker@northwind-energy.com", "Northwind2024!",
				"tap 2", "wait 4", "tap 4", "tap 2", "move 48.8566 2.3522 FR", "tap 4", "tap 2");
			Assert.Contains("=== United Kingdom  (Page_MyLocation)", After(run, "wait 4").Split("> move")[0]);
			Assert.Contains("=== France  (Page_MyLocation)", After(run, "tap 2"));
		}

		[Fact]
		public void ThePushSettingsPrivacyLinkOpensTheBrowserPage()
		{
			string run = RunLoggedIn(NewPhone(), Anna, AnnaPassword, "tap 2", "tap 5", "link 1 1");
			Assert.Contains("(links: 0 assisstanceapp://terms, 1 assisstanceapp://privacy)", After(run, "tap 5"));
			Assert.Equal("Page_WebBrowser", Page(After(run, "link 1 1")));
			Assert.Contains("web: https://www.assistance-provider.example/privacy (cannot load:", After(run, "link 1 1"));
		}

		/// <summary>A check-in at a searched city sends the city's position, also when the phone reported its own in between.</summary>
		[Fact]
		public void ACheckInAtASearchedCityKeepsItsPosition()
		{
			string run = RunLoggedIn(NewPhone(), Anna, AnnaPassword, "tap 2", "tap 5", "tap 9",
				"push {\"alert\":\"Please check in\"}", "answer 1", "type 1 Paris", "search 1", "wait 4", "tap 2");
			Assert.Contains("--- dialog: Alert | You have checked in successfully.", After(run, "tap 2"));
			lock (Store.Lock)
				Assert.Contains(Store.Data.CheckIns, c => (string)c["latitude"] == "48.856600" && (string)c["longitude"] == "2.352200");
		}
	}
}
