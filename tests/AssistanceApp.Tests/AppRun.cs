using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using AssistanceServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AssistanceApp.Tests
{
	/// <summary>
	/// Starts the replacement server once for the test run, on a free loopback port, points the
	/// SDKs at it (ASSISTANCE_SERVER), and runs the app on the phone stand-in from its start.
	/// </summary>
	public static class AppRun
	{
		static readonly Lazy<WebApplication> server = new Lazy<WebApplication>(() =>
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Url = "http://127.0.0.1:" + port;
			Environment.SetEnvironmentVariable("ASSISTANCE_SERVER", Url);
			var app = Program.Build(new[] { "--urls", Url }, TextWriter.Null);
			app.StartAsync().GetAwaiter().GetResult();
			return app;
		});

		public static string Url { get; private set; }

		/// <summary>Starts the server (once) and returns its address; ASSISTANCE_SERVER is set from then on.</summary>
		public static string Start()
		{
			_ = server.Value;
			return Url;
		}

		public static Store Store => server.Value.Services.GetRequiredService<Store>();

		/// <summary>Types a line at the server's console as the chat agent.</summary>
		public static void Agent(string line)
		{
			lock (Store.Lock)
				server.Value.Services.GetRequiredService<Chat>().AgentLine(line);
		}

		/// <summary>What the console printed after the given command was echoed (its last echo).</summary>
		public static string After(string output, string command)
		{
			int at = output.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
			Assert.True(at >= 0, "no command " + command + " in:\n" + output);
			return output.Substring(at + command.Length + 3);
		}

		/// <summary>The first page shown in the text (its class name, which follows the title in brackets when the page has one).</summary>
		public static string Page(string text)
		{
			var m = Regex.Match(text, "=== (?:[^\\n]*\\((\\w+)\\)$|(\\w+))", RegexOptions.Multiline);
			return m.Groups[1].Value + m.Groups[2].Value;
		}

		/// <summary>A new, empty data folder: a phone on which the app was never started.</summary>
		public static string NewPhone()
		{
			string folder = Path.Combine(Path.GetTempPath(), "assistance-phone-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Runs the onboarding and logs in by email on the given phone (a new one from NewPhone), then sends
		/// the commands; returns the console output (After(output, "tap 4") is what the login led to).
		/// </summary>
		public static string RunLoggedIn(string phone, string email, string password, params string[] commands)
		{
			var all = new System.Collections.Generic.List<string> { "row 1 2", "tap 4", "type 1 " + email, "type 2 " + password, "tap 4" };
			all.AddRange(commands);
			return Run(phone, all.ToArray());
		}

		/// <summary>The link in the user's last reset mail: the web page sets the password with its token.</summary>
		public static void SetPasswordFromMail(string email, string password)
		{
			string token;
			lock (Store.Lock)
				token = Regex.Match(Store.Outbox.Last(m => m.Contains(email)), "Reset your password with reset token (\\w+)").Groups[1].Value;
			using (var http = new System.Net.Http.HttpClient())
			{
				var body = new System.Net.Http.StringContent("{\"resetToken\":\"" + token + "\",\"plain\":\"" + password + "\"}", System.Text.Encoding.UTF8, "application/json");
				Assert.Contains("\"OK\"", http.PostAsync(Url + "/mobile/assistance/setPassword", body).Result.Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>Runs the app on the phone with the commands, then quits; returns everything the console printed.</summary>
		public static string Run(string phone, params string[] commands) => RunAt(null, phone, commands);

		/// <summary>Like Run, with the app pointed at the given server address instead.</summary>
		public static string RunAt(string serverUrl, string phone, params string[] commands) => Launch(serverUrl, phone, new string[0], commands);

		/// <summary>Like Run, the app started from a tapped notification with the given payload (the stand-in's --push).</summary>
		public static string RunFromPush(string push, string phone, params string[] commands) => Launch(null, phone, new[] { "--push", push }, commands);

		static string Launch(string serverUrl, string phone, string[] options, string[] commands)
		{
			_ = server.Value;
			var start = new ProcessStartInfo("dotnet", options.Prepend(Path.Combine(AppContext.BaseDirectory, "AssistanceApp.Host.dll")))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			start.Environment["ASSISTANCE_SERVER"] = serverUrl ?? Url;
			start.Environment["ASSISTANCE_DATA"] = phone;
			using (var process = Process.Start(start))
			{
				var error = process.StandardError.ReadToEndAsync();
				var output = new System.Text.StringBuilder();
				process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
				process.BeginOutputReadLine();
				foreach (string command in commands)
					if (command.StartsWith("@"))
						AgentWhenSettled(process, output, command.Substring(1));
					else
						process.StandardInput.WriteLine(command);
				process.StandardInput.WriteLine("quit");
				if (!process.WaitForExit(180000))
					process.Kill(true);
				process.WaitForExit();
				return output + error.Result;
			}
		}

		/// <summary>
		/// A command "@LINE" types LINE as the chat agent once the app has settled (the host echoes a
		/// command only when it reads it), then leaves the app's polling (every 2 s) time to fetch it.
		/// </summary>
		static void AgentWhenSettled(Process process, System.Text.StringBuilder output, string line)
		{
			int Shows() { lock (output) return Regex.Matches(output.ToString(), "^> show$", RegexOptions.Multiline).Count; }
			int shows = Shows();
			process.StandardInput.WriteLine("show");
			for (var until = DateTime.UtcNow.AddSeconds(60); Shows() == shows && DateTime.UtcNow < until;)
				System.Threading.Thread.Sleep(100);
			Agent(line);
			System.Threading.Thread.Sleep(3000);
		}
	}
}
