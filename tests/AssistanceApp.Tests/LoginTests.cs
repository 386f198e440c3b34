/*
 * Drives the app through its login screens with the AppRun helpers: each test sends commands to a
 * phone folder and checks what was printed after a given command. A phone folder reused in a later
 * Run stands for a relaunch, showing what the app kept. Tests that change shared server state,
 * such as the minimum app version or Ben's password, put it back in a finally block so that later
 * tests see the seeded values.
 */
using System;
using System.Linq;
using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	public class LoginTests
	{
		const string Ben = "ben.walker@northwind-energy.com", BenPassword = "Northwind2024!";

		[Fact]
		public void LoginShowsTheTabsThenExploreSearchGuideAndLogout()
		{
			string phone = NewPhone();
			string run = RunLoggedIn(phone, Ben, BenPassword, "tap 2", "tap 4", "tap 7", "type 2 Ja", "row 4 0", "row 15 0", "link 1 0", "tap 1", "row 6 9");
			Assert.Contains("(Page_Settings_Terms)", After(run, "type 2 " + BenPassword));
			string home = After(run, "tap 2");
			Assert.Contains("(Page_MyLocation)", home);
			Assert.Contains("tab My Location *", home);
			Assert.Contains("tab Search", home);
			Assert.DoesNotContain("tab Chat", home);
			Assert.Contains("Where to?", After(run, "tap 4"));
			Assert.Equal("Page_CountrySearchNew", Page(After(run, "tap 7")));
			string found = After(run, "type 2 Ja");
			Assert.Contains("0: Japan", found);
			// The text before the first "> " is what the search printed before the next command
			// was echoed, so France must be absent from this result list only.
			Assert.DoesNotContain("France", found.Substring(0, found.IndexOf("> ", StringComparison.Ordinal)));
			Assert.Contains("=== Japan  (Page_ExploreDetail)", After(run, "row 4 0"));
			Assert.Contains("Security Overview", After(run, "row 4 0"));
			// The guide section from the server; its close link goes back.
			Assert.Contains("web: Japan (Northwind Energy plc) Security overview The security situation in Japan.", After(run, "row 15 0"));
			Assert.Equal("Page_ExploreDetail", Page(After(run, "link 1 0")));
			Assert.Equal("Page_LoginByEmail", Page(After(run, "row 6 9")));
			Assert.Contains("Entry \"" + Ben + "\"", After(run, "row 6 9"));

			// The next launch knows the phone's country, and the user logged out.
			Assert.DoesNotContain("Page_MyLocation", Run(phone));
			// After the logout the login page keeps Ben's email, so only the password is typed
			// before "tap 4" submits.
			string again = Run(phone, "type 2 " + BenPassword, "tap 4");
			Assert.Contains("=== United Kingdom  (Page_MyLocation)", After(again, "tap 4"));
		}

		[Fact]
		public void RefusedLoginsShowTheirAlerts()
		{
			// "row 1 2" and "tap 4" reach the email login page; each refusal's alert is closed
			// with "answer OK" before the next credentials are typed.
			string run = Run(NewPhone(), "row 1 2", "tap 4",
				"type 1 " + Ben, "type 2 Wrong2024!", "tap 4", "answer OK",
				"type 1 carl@blanktype.example", "type 2 Blank2024!", "tap 4", "answer OK",
				"type 1 dana@deskonly.example", "type 2 Desk2024!", "tap 4", "answer OK");
			Assert.Contains("dialog: Alert | The email address or password is not correct.", After(run, "type 2 Wrong2024!"));
			Assert.Contains("dialog: Alert | Your membership type is not set.", After(run, "type 2 Blank2024!"));
			Assert.Contains("dialog: Alert | Mobile login is not enabled for your membership.", After(run, "type 2 Desk2024!"));
			Assert.DoesNotContain("Page_MyLocation", run);
		}

		[Fact]
		public void AnOldVersionIsToldToUpgrade()
		{
			// A minimum version above the app's own sends the launch to the upgrade page; the
			// store is locked while it is changed.
			lock (Store.Lock)
				Store.S.MinimumAppVersion = "99.0";
			try
			{
				string run = Run(NewPhone(), "row 1 2", "tap 4", "back");
				Assert.Contains("=== Page_ForceUpgrade", After(run, "tap 4"));
				Assert.Contains("button \"Update Now\"", After(run, "tap 4"));
				// No page header is printed after "back", so the upgrade page cannot be left for
				// another page.
				Assert.DoesNotContain("===", After(run, "back"));
			}
			finally
			{
				// Set back to "0.0" so that every other test's app passes the version check.
				lock (Store.Lock)
					Store.S.MinimumAppVersion = "0.0";
			}
		}

		/// <summary>Another phone's "Forgot password?", then the mailed token's web page sets the password.</summary>
		static void SetPasswordElsewhere(string email, string password)
		{
			Assert.Contains("We have sent you an email", Run(NewPhone(), "row 1 2", "tap 4", "tap 3", "type 1 " + email, "tap 4", "answer 1"));
			SetPasswordFromMail(email, password);
		}

		[Fact]
		public void APasswordChangedElsewhereSignsTheUserOut()
		{
			string phone = NewPhone();
			Assert.Contains("Page_MyLocation", After(RunLoggedIn(phone, Ben, BenPassword, "tap 2"), "tap 2"));
			// The change goes through another phone, so this phone still holds its session token
			// from the old password.
			SetPasswordElsewhere(Ben, "Northwind2025!");
			try
			{
				// The session's token is refused on the next call; the old password is refused, the new one logs in.
				string next = Run(phone, "answer 1", "type 2 " + BenPassword, "tap 4", "answer OK", "type 2 Northwind2025!", "tap 4");
				Assert.Contains("Your credentials have changed or your account is no longer active.", next);
				Assert.Equal("Page_LoginByEmail", Page(After(next, "answer 1")));
				Assert.Contains("dialog: Alert | The email address or password is not correct.", After(next, "type 2 " + BenPassword));
				Assert.Equal("Page_MyLocation", Page(After(next, "tap 4")));
			}
			finally
			{
				// Restored the same way, so the other tests' logins with BenPassword still
				// succeed.
				SetPasswordElsewhere(Ben, BenPassword);
			}
		}
	}
}
