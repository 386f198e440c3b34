// Phone stand-in: the entry point. Sets up the headless Forms platform, starts the app as a platform
// head does, and runs the console commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AssistanceApp.Host
{
	public sealed class Phone
	{
		public readonly UiLoop Loop = new UiLoop();
		public Renderer Renderer { get; private set; }
		public Screen Screen { get; private set; }
		public Application App { get; private set; }
		public string DataFolder { get; }
		/// <summary>The screen as last printed.</summary>
		public string LastScreen { get; private set; } = "";
		/// <summary>Commands added by the device part.</summary>
		public readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>();
		readonly TextWriter output = Console.Out;
		readonly object printing = new object();
		Timer watcher;
		int errorsNoted;

		public Phone()
		{
			DataFolder = Path.GetFullPath(Environment.GetEnvironmentVariable("ASSISTANCE_DATA")
				?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AssistanceApp"));
			// Everything that keeps files under LocalApplicationData (settings, secure storage) follows.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
			Directory.CreateDirectory(DataFolder);
			Loop.Error += e => Note("ERROR " + e);
			Loop.Invoke(() =>
			{
				Device.PlatformServices = new HeadlessPlatform(Loop, uri => Note("opened " + uri));
				Device.Info = new HeadlessDeviceInfo();
				DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
				DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
				Renderer = new Renderer();
				Screen = new Screen(Renderer);
			});
			Loop.AfterWork += Renderer.Reconcile;
		}

		/// <summary>Prints a line that is not a screen.</summary>
		public void Note(string line)
		{
			lock (printing)
				output.WriteLine("* " + line);
		}

		/// <summary>Starts the app on the UI thread as a platform head does; a push payload starts it from that notification.</summary>
		public void Start(string push = null)
		{
			Loop.Invoke(() =>
			{
				Head.Install(this);
				if (push != null)
					Head.OpenedFrom(push);
				App = new App();
				Application.Current = App;
				// As a platform's PushModalAsync and PopModalAsync do, the pages covered and uncovered get
				// Disappearing and Appearing before the call returns.
				App.ModalPushed += (s, e) => Renderer.Reconcile();
				App.ModalPopped += (s, e) => Renderer.Reconcile();
				// A new main page drops the old modals, as a platform's new navigation model does.
				App.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == nameof(Application.MainPage))
						((List<Page>)App.NavigationProxy.ModalStack).Clear();
				};
				App.SendStart();
				// The first page is drawn before it is sent Appearing (the splash).
				lock (printing)
					output.WriteLine(LastScreen = Screen.Render());
			});
			watcher = new Timer(_ => PrintIfChanged(false), null, 250, 250);
			Settle();
		}

		/// <summary>
		/// Waits until the app is idle (or waits for an answer), then prints the screen if it changed.
		/// Drawing the screen can start work (a web view loads its page), which it also waits for.
		/// </summary>
		public void Settle()
		{
			var until = DateTime.UtcNow.AddSeconds(30);
			do
			{
				while (!Loop.Idle(Renderer.Dialogs.Count > 0) && DateTime.UtcNow < until)
					Thread.Sleep(20);
				Loop.Invoke(Screen.Render, quiet: true);
			}
			while (!Loop.Idle(Renderer.Dialogs.Count > 0) && DateTime.UtcNow < until);
			PrintIfChanged(true);
		}

		void PrintIfChanged(bool settled)
		{
			lock (printing)
			{
				NoteErrors();
				if (!settled && !Loop.Quiet)
					return;
				var screen = Loop.Invoke(Screen.Render);
				if (screen != LastScreen)
					output.WriteLine(LastScreen = screen);
			}
		}

		/// <summary>Prints each error the app reported (to the crash reporter) since the last call.</summary>
		void NoteErrors()
		{
			var errors = Microsoft.AppCenter.Crashes.Crashes.Errors;
			lock (errors)
				for (; errorsNoted < errors.Count; errorsNoted++)
				{
					var e = errors[errorsNoted];
					var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
					Note("error " + e.GetType().Name + ": " + e.Message + (at == null ? "" : " " + at));
				}
		}

		/// <summary>Runs one console command, then waits for the app to settle.</summary>
		public void Send(string command)
		{
			var parts = (command ?? "").Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return;
			var verb = parts[0].ToLowerInvariant();
			try
			{
				if (Commands.TryGetValue(verb, out var extra))
					extra(command.Trim().Substring(parts[0].Length).Trim());
				else if (verb == "show")
					lock (printing)
						output.WriteLine(LastScreen = Loop.Invoke(Screen.Render));
				else if (verb == "sleep")
					Loop.Invoke(App.SendSleep);
				else if (verb == "wait")
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)));
				else
					Loop.Invoke(() => Screen.Do(verb, parts.Skip(1).ToArray()));
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is JsonException)
			{
				Note("! " + e.Message);
			}
			if (verb != "show")
				Settle();
		}

		public void Stop() => watcher?.Dispose();

		public static int Main(string[] args)
		{
			var phone = new Phone();
			int push = Array.IndexOf(args, "--push");
			phone.Start(push >= 0 && push + 1 < args.Length ? args[push + 1] : null);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (Console.IsInputRedirected)
					Console.WriteLine("> " + line);
				if (line.Trim() == "quit")
					break;
				phone.Send(line);
			}
			phone.Stop();
			return 0;
		}
	}
}
