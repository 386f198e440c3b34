/*
 * xUnit tests that drive the app's registration, organisation confirmation, password reset, help
 * and error pages through typed console commands, using the AppRun helpers. Steps sends each
 * command and checks that the page it shows is the named one. The tests then check text in the
 * console output (located with After) and the server's Store. They read Store while holding
 * Store.Lock, because the server runs in this process.
 */
using System;
using System.Linq;
using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	/// <summary>Creating an account, confirming the organisation, passwords, help and the error page, from the login page.</summary>
	public class AccountTests
	{
		/// <summary>
		/// Runs the steps ("command" or "command => Page_Class", the page that command must lead to) and
		/// returns the console output.
		/// </summary>
		static string Steps(string server, string phone, params string[] steps)
		{
			// The " => Page" part is only an expectation, so it is cut off before the command
			// reaches the app.
			string output = RunAt(server, phone, steps.Select(s => s.Split(" => ")[0]).ToArray());
			// The console echoes each command it reads after a "\n", so splitting on "\n> " gives
			// one piece per command. Skip(1) drops what was printed before the first echo, which
			// leaves shown[i] as what followed steps[i].
			var shown = output.Split("\n> ").Skip(1).ToArray();
			// Only steps with an expectation are checked. If the app printed fewer echoes than
			// there are steps, the failure message shows the whole output instead of a piece.
			for (int i = 0; i < steps.Length; i++)
				if (steps[i].Contains(" => "))
					Assert.True(i < shown.Length && Page(shown[i]) == steps[i].Split(" => ")[1], steps[i] + " showed:\n" + (i < shown.Length ? shown[i] : output));
			return output;
		}

		/// <summary>From the login page of a new phone: accepts the terms and fills in the registration form.</summary>
		static string[] Register(string first, string email) => new[]
		{
			"row 1 2", "tap 4 => Page_LoginByEmail", "tap 5 => Page_Settings_Terms", "tap 2 => Page_Register",
			"type 4 " + first, "type 7 Newman", "pick 9 5", "type 13 7700900555", "type 16 " + email, "type 18 " + email
		};

		static string NewEmail(string domain) => "new" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@" + domain;

		[Fact]
		public void NewUserRegistersWithTheOrganisationOfTheirDomainSetsAPasswordFromTheResetMailAndLogsIn()
		{
			string phone = NewPhone(), email = NewEmail("example-travel.com");
			string output = Steps(null, phone, Register("Zoe", email).Concat(new[]
			{
				"tap 19 => Page_ConfirmOrganisation", "tap 5 => Page_AccountSuccess", "tap 3 => Page_LoginByEmail",
				"tap 3 => Page_ForgotPassword", "type 1 " + email, "tap 4", "answer 1 => Page_LoginByEmail"
			}).ToArray());
			// After finds the last echo of "tap 19", so only what the form's submit led to is
			// searched.
			Assert.Contains("\"Example Travel Ltd\"", After(output, "tap 19"));
			Assert.Contains("We have sent an email to " + email, output);
			Assert.Contains("We have sent you an email with a link to reset your password.", After(output, "type 1 " + email));
			// The in-process server may change Store while the test reads it, so reads take the
			// same lock.
			lock (Store.Lock)
			{
				var user = Store.User(email);
				Assert.Equal(("11BCPA000001", true), (user.MembershipNumber, user.OrgConfirmationStatus));
				Assert.Equal("Zoe", Store.Data.Profiles.Single(p => p.IndividualId == user.IndividualId).Profile.FirstName);
			}

			// The link in the mail: the user sets a password on the web page, then logs in with it.
			SetPasswordFromMail(email, "Zoe2024!pass");
			// The phone folder keeps the earlier run's state, so this run starts on the login page
			// without the onboarding steps.
			string login = Run(phone, "type 1 " + email, "type 2 Zoe2024!pass", "tap 4");
			// Home, with the Find Me overlay of the membership on top.
			Assert.Equal("Page_EnableAutoEmergency", Page(After(login, "tap 4")));
			lock (Store.Lock)
				Assert.NotNull(Store.User(email).LastLogin);
		}

		[Fact]
		public void UnknownDomainAsksForTheMembershipNumberAndTheWrongOrganisationLeadsToHelp()
		{
			string phone = NewPhone(), email = NewEmail("unknown-co.example");
			string output = Steps(null, phone, Register("Max", email).Concat(new[]
			{
				"tap 19 => Page_EnterYourMID", "type 2 11BCPA000006", "tap 4 => Page_EnterYourMID",
				"tap 9 => Page_UnabletoConfirmOrganisation", "tap 4 => Page_Help", "back => Page_UnabletoConfirmOrganisation",
				"tap 5 => Page_EnterYourMID", "tap 8 => Page_AccountSuccess", "tap 4", "answer 1 => Page_AccountSuccess",
				"tap 5 => Page_Help", "tap 3", "type 6 " + email, "type 7 Max Newman", "type 8 Unknown Co", "tap 10", "answer 1 => Page_LoginByEmail"
			}).ToArray());
			// Typing the number alone already shows its organisation before "tap 4" confirms it.
			Assert.Contains("\"Individual Membership\"", After(output, "type 2 11BCPA000006"));
			Assert.Contains("Email has been sent successfully.", output);
			Assert.Contains("Your request has been sent.", After(output, "tap 10"));
			lock (Store.Lock)
			{
				Assert.Equal(("11BCPA000006", true), (Store.User(email).MembershipNumber, Store.User(email).OrgConfirmationStatus));
				Assert.Equal(2, Store.Outbox.Count(m => m.Contains(email)));
				// Single fails when the address has no help request or more than one.
				var help = Store.Data.HelpRequests.Single(h => (string)h["emailAddress"] == email);
				Assert.Equal((2, "Max Newman", "Unknown Co"), ((int)help["helpType"], (string)help["name"], (string)help["company"]));
			}
		}

		/// <summary>Also one typed over the number whose organisation is shown: "Yes, this is correct" looks it up first.</summary>
		[Fact]
		public void AnUnknownMembershipNumberShowsTheInvalidNumberAlert()
		{
			string email = NewEmail("unknown-co.example");
			string output = Steps(null, NewPhone(), Register("Max", email).Concat(new[] { "tap 19 => Page_EnterYourMID", "type 2 11BCPA999999", "tap 4",
				"answer 1", "type 2 11BCPA000006", "tap 4", "type 2 11BCPA999999", "tap 8" }).ToArray());
			Assert.Contains("--- dialog:  | The Membership number you entered is not valid.", output.Split("> answer 1\n")[0]);
			Assert.Contains("--- dialog:  | The Membership number you entered is not valid.", After(output, "tap 8"));
			// No account may exist after a rejected number.
			lock (Store.Lock)
				Assert.Null(Store.User(email));
		}

		[Fact]
		public void RegistrationNeedsAcceptedTermsShowsEveryFieldErrorAndOffersAPasswordResetForAKnownEmail()
		{
			// After the failed submit, the form's indices differ from those in Register. The
			// confirmation email differs only in case and still reaches the existing-account
			// dialog.
			string output = Steps(null, NewPhone(), "row 1 2", "tap 4", "tap 5 => Page_Settings_Terms", "tap 1 => Page_LoginByEmail",
				"tap 5 => Page_Settings_Terms", "tap 2 => Page_Register",
				"type 7 Bee", "type 13 12ab", "type 16 not-an-email", "type 18 other@example-travel.com", "tap 19 => Page_Register",
				"type 4 Ann", "pick 10 5", "type 15 7700900999", "type 19 anna.traveller@example-travel.com",
				"type 22 ANNA.TRAVELLER@example-travel.com", "tap 24", "answer 2 => Page_ForgotPassword");
			string errors = After(output, "tap 19");
			foreach (string error in new[] { "First name is required.", "Country is required.", "Please enter a valid phone number.",
				"Please enter a valid email address.", "The email does not match, please correct the error." })
				Assert.Contains(error, errors);
			// A last name ("Bee") was typed, so its error must not appear.
			Assert.DoesNotContain("Last name is required.", errors);
			Assert.Contains("anna.traveller@example-travel.com has an existing account with us.", After(output, "tap 24"));
		}

		[Fact]
		public void LoggedInUserIsAskedToConfirmTheOrganisationOrToCompleteTheProfile()
		{
			// An existing user with an unconfirmed organisation is sent to confirm it after
			// logging in.
			Steps(null, NewPhone(), "row 1 2", "tap 4", "type 1 olga@example-travel.com", "type 2 Olga2024!",
				"tap 4 => Page_ConfirmOrganisation", "tap 5 => Page_OrganisationSuccess", "tap 5 => Page_Settings_Terms", "tap 2 => Page_EnableAutoEmergency");
			lock (Store.Lock)
				Assert.True(Store.User("olga@example-travel.com").OrgConfirmationStatus);

			string output = Steps(null, NewPhone(), "row 1 2", "tap 4", "type 1 pete@northwind-energy.com", "type 2 Pete2024!",
				"tap 4 => Page_CreateAnAccountScreen", "tap 2 => Page_Settings_Terms", "tap 2 => Page_Register",
				"type 13 2025550177", "tap 19 => Page_ConfirmOrganisation", "tap 5 => Page_OrganisationSuccess", "tap 5 => Page_MyLocation");
			// There are two "tap 2" steps and After takes the last echo, so this is the
			// registration form, filled with the logged-in email.
			Assert.Contains("Entry \"pete@northwind-energy.com\"", After(output, "tap 2"));
			Assert.Contains("\"Northwind Energy plc\"", After(output, "tap 19"));
			lock (Store.Lock)
				Assert.Equal("2025550177", Store.Data.Profiles.Single(p => p.UserName == "pete@northwind-energy.com").Profile.MobileNumber);
		}

		[Fact]
		public void AServerThatDoesNotAnswerEndsOnTheDefaultErrorPageWhoseOkGoesToLogin()
		{
			string phone = NewPhone();
			// The onboarding runs against the working server first, leaving the phone on the login
			// page. That is why Skip(2) drops Register's first two steps.
			Run(phone, "row 1 2", "tap 4");
			// Nothing is expected to answer on port 1 of the loopback address. "answer 1" closes
			// the resulting dialog before the error page appears.
			Steps("http://127.0.0.1:1", phone, Register("Dee", NewEmail("example-travel.com")).Skip(2).Concat(new[]
			{
				"tap 19", "answer 1 => Page_DefaultError", "tap 2 => Page_LoginByEmail"
			}).ToArray());
		}
	}
}
