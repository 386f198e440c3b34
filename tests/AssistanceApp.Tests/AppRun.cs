using System;
using System.Diagnostics;
using System.IO;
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

		/// <summary>The first page shown in the text (its class name).</summary>
		public static string Page(string text) => Regex.Match(text, "=== (\\w+)").Groups[1].Value;

		/// <summary>A new, empty data folder: a phone on which the app was never started.</summary>
		public static string NewPhone()
		{
			string folder = Path.Combine(Path.GetTempPath(), "assistance-phone-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Starts the app on the phone stand-in with the given data folder, sends the commands one
		/// by one, then quits; returns everything the console printed.
		/// </summary>
		public static string Run(string phone, params string[] commands)
		{
			_ = server.Value;
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AssistanceApp.Host.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			start.Environment["ASSISTANCE_SERVER"] = Url;
			start.Environment["ASSISTANCE_DATA"] = phone;
			using (var process = Process.Start(start))
			{
				var error = process.StandardError.ReadToEndAsync();
				var output = process.StandardOutput.ReadToEndAsync();
				foreach (string command in commands)
					process.StandardInput.WriteLine(command);
				process.StandardInput.WriteLine("quit");
				if (!process.WaitForExit(180000))
					process.Kill(true);
				return output.Result + error.Result;
			}
		}
	}
}
