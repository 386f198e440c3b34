// An example caller of the SDKs against the server that ASSISTANCE_SERVER names (see the README).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SELLATIA.MobileSDK;
using SELLATIA.MobileSDK.Chat;
using SELLATIA.MobileSDK.Chat.Model;
using SELLATIA.MobileSDK.Model;

namespace Example
{
	public static class Program
	{
		/// <summary>
		/// Arguments: the user's email and password.
		/// </summary>
		public static async Task Main(string[] args)
		{
			// An unset variable yields null, and TrimEnd then throws; trimming the trailing slash
			// keeps the joined paths below from doubling it.
			string server = Environment.GetEnvironmentVariable("ASSISTANCE_SERVER").TrimEnd('/');
			var client = new SELLATIAClient(server + "/mobile/assistance/", server + "/mobile/assistance/", server + "/MasterPortal/default.aspx?membnum={1}&langid={2}&", true);

			// The returned id is sent again as the chat request's DeviceId.
			int deviceId = await client.Session.SetDeviceInfo(0, "Console", "Example", Environment.OSVersion.VersionString, 0, 0, 1, "", "1.0", Guid.NewGuid().ToString("N"));
			Console.WriteLine("Device {0} registered", deviceId);

			// Expects at least two arguments, email then password; fewer throws
			// IndexOutOfRangeException.
			var user = await client.Session.LoginUser(args[0], args[1], "en", "Example", Environment.OSVersion.VersionString, "1.0");
			Console.WriteLine("Logged in: {0} {1}, membership {2}", user.Profile.FirstName, user.Profile.LastName, user.MembershipNumber);

			var countries = new List<Country> { new Country { CountryID = 2 }, new Country { CountryID = 3 } };
			foreach (var alert in await client.Session.GetCountryAlerts(user.MembershipNumber, user.Membership.MembershipType, "en", countries))
			{
				Console.WriteLine("Alert {0} (country {1}): {2}", alert.AlertID, alert.CountryID, alert.Title);
			}

			// Each chat request asks the logged-in session for its current access token.
			var chat = new SELLATIAChatClient(() => client.Session.GetUserAccessToken());
			// With no ConversationId this starts a new conversation and sets the session that the
			// send and polling below depend on.
			await chat.Services.InitiateOrConnectToConversation(new ConversationRequest
			{
				MembershipId = user.MembershipNumber,
				Individual = new Individual { UniversalId = client.IndividualId, FirstName = user.Profile.FirstName, LastName = user.Profile.LastName, Email = user.Email },
				Consent = true,
				DeviceId = deviceId.ToString()
			});
			// Must follow the call above, or CurrentSession throws MissingParameterException.
			await chat.Services.SendChatMessage("Hello, I need assistance", client.IndividualId);
			Console.WriteLine("Chat {0} started; waiting for events (the agent types at the server's console, /end ends the chat)", chat.GetCurrentSessionInfo().ConversationId);

			bool ended = false;
			while (!ended)
			{
				// Polls every two seconds; each poll sends the sequence the previous one returned.
				await Task.Delay(2000);
				foreach (var e in await chat.Services.GetChatEvents(client.IndividualId))
				{
					Console.WriteLine("{0}: {1}", e.EventType, e.Details.ToString(Formatting.None));
					// Once set, ended stays true; the rest of the batch is still printed before
					// the loop stops.
					ended |= e.EventType == ChatEventType.End;
				}
			}
		}
	}
}
