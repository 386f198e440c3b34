using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static AssistanceApp.Tests.AppRun;

namespace AssistanceApp.Tests
{
	public class ChatTests
	{
		const string Email = "anna.traveller@example-travel.com", Password = "Travel2024!";

		/// <summary>After the login: the terms, the auto check-in offer, then the chat tab's gates (password, security answer, a new PIN twice).</summary>
		static string ToChatHome(string phone, params string[] commands) => RunLoggedIn(phone, Email, Password, new[] { "tap 2", "tap 5", "back",
			"tap 4", "type 3 Travel2024!", "tap 5", "type 3 Rex", "tap 5", "type 2 1234", "answer 1", "type 2 2580", "type 2 2580" }.Concat(commands).ToArray());

		/// <summary>
		/// The chat tab's gates (password, security answer, new PIN), a new chat with consent, the
		/// agent's answer through polling, the end of the chat and, back on the chat list, its survey;
		/// on the next launch the PIN gate and the security question changed behind it; after 20 idle
		/// minutes, the PIN on resume over an open page, and the answered survey not offered again.
		/// </summary>
		[Fact]
		public void ChatFromTheGatesThroughTheAgentsAnswerToTheSurvey()
		{
			string conversation = "CONV-" + (1001 + Store.Data.Conversations.Count);
			string push = "push {\"alert\":\"How did we do?\",\"query\":\"{\\\"category\\\":\\\"chatsurvey\\\",\\\"conversationId\\\":\\\"" + conversation
				+ "\\\",\\\"surveyId\\\":\\\"SURVEY-" + conversation + "-1\\\"}\"}";
			string phone = NewPhone();
			string output = ToChatHome(phone, "tap 6", "tap 4", "type 8 I lost my passport", "tap 9",
				"@Hello Anna, I can help with that.", "show", "@/end", "show", "back", push, "answer 1",
				"tap 11", "tap 22", "type 26 Quick and kind", "tap 27", "back");

			Assert.Equal("Page_ChatLogin", Page(After(output, "type 3 Travel2024!")));
			Assert.Contains("What was the name of your first pet?", After(output, "type 3 Rex"));
			Assert.Contains("should not contain 4 consecutive numbers", After(output, "type 2 1234"));
			Assert.Contains("=== Chat  (Page_ChatHome)", After(output, "type 2 1234"));
			Assert.Equal("Popup_ChatConsent", Page(After(output, "tap 6")));
			Assert.Contains("Thank you for chatting", After(output, "type 8 I lost my passport"));
			Assert.Contains("Me | I lost my passport", After(output, "tap 9"));
			Assert.Contains("You are now chatting with Alex", output);
			Assert.Contains("Alex | Hello Anna, I can help with that.", output);
			Assert.Contains("Chat session ended by Agent", output);
			Assert.Equal("Page_Survey", Page(After(output, "tap 11")));
			var chat = Store.Data.Conversations.Single(c => c.ConversationId == conversation);
			Assert.Equal("I lost my passport", chat.Subject);

			// Next launch: the chat tab asks for the PIN; its "Change Security Question" takes the PIN,
			// then the question and the answer twice.
			string next = Run(phone, "tap 4", "tap 5", "type 2 2580", "type 5 Rex", "type 7 Rex", "tap 8", "answer 1");
			Assert.Contains("Enter Security PIN", After(next, "tap 4"));
			Assert.Equal("Page_SecurityQuestion", Page(After(next, "type 2 2580")));
			Assert.Contains("Your security question has been changed.", After(next, "answer 1"));

			// 20 idle minutes (the time the chat pages stored on leaving, set back), an alert open: the
			// agent's message, opened from the tray on resume, asks for the PIN, then shows the chat,
			// whose answered survey is not offered again; the server keeps the answers.
			string settings = System.IO.Path.Combine(phone, "Settings.json");
			var values = JObject.Parse(System.IO.File.ReadAllText(settings));
			values["Chat_InactivityStartTime"] = JsonConvert.SerializeObject(System.DateTime.UtcNow.AddMinutes(-20));
			System.IO.File.WriteAllText(settings, values.ToString());
			string later = Run(phone, "push {\"alert\":\"Rail strike in France\",\"query\":\"9001\"}", "answer View", "sleep",
				"push {\"alert\":\"Alex wrote\",\"query\":\"{\\\"category\\\":\\\"chatmessage\\\",\\\"conversationId\\\":\\\"" + conversation + "\\\"}\"}", "resume", "type 2 2580");
			Assert.Contains("Enter Security PIN", After(later, "resume"));
			Assert.Contains("(Page_Chat)", After(later, "type 2 2580"));
			Assert.DoesNotContain("Page_Survey", After(later, "type 2 2580"));
			var survey = chat.Surveys.Single();
			Assert.Equal((SELLATIA.MobileSDK.Chat.Model.SurveyStatus.Completed, "5", "10", "Quick and kind"), (survey.SurveyStatus, survey.Rating, survey.LikelyToRecommend, survey.Feedback));
		}

		/// <summary>In a chat, the camera button's "Pick Image" sends the picked photo: the server keeps it, the app says so.</summary>
		[Fact]
		public void APickedPhotoIsSentIntoTheChat()
		{
			string phone = NewPhone(), photo = System.IO.Path.Combine(phone, "police-report.jpg");
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes("a photo of the police report");
			System.IO.File.WriteAllBytes(photo, bytes);
			string output = ToChatHome(phone, "tap 6", "tap 4", "type 8 My wallet was stolen", "tap 9",
				"@Please send me the police report.", "file " + photo, "tap 7", "answer Pick Image", "answer Send");

			Assert.Contains("Selected file: police-report.jpg", After(output, "answer Pick Image"));
			Assert.Contains("police-report.jpg has been transferred.", After(output, "answer Send"));
			Assert.DoesNotContain("[cmd]", output);
			lock (Store.Lock)
				Assert.Equal(bytes, Store.Data.Conversations.Single(c => c.Subject == "My wallet was stolen").Files["police-report.jpg"]);
		}
	}
}
