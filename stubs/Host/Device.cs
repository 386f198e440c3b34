// Phone stand-in: the device services the platform heads registered for the shared code, and the
// jobs the heads ran for it (sync, chat polling, store, push notifications).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AssistanceApp.Services;
using AssistanceApp.Services.Analytics;
using AssistanceApp.Services.Push;
using Newtonsoft.Json;
using Plugin.PushNotification;
using Xamarin.Forms;

namespace AssistanceApp.Host
{
	/// <summary>What a platform head sets up before LoadApplication.</summary>
	public static class Head
	{
		public static Phone Phone { get; private set; }
		public static readonly DeviceServices Services = new DeviceServices();
		static CancellationTokenSource sync, polling;
		static readonly List<Dictionary<string, object>> tray = new List<Dictionary<string, object>>();

		public static void Install(Phone phone)
		{
			Phone = phone;
			Services.DataFolder = phone.DataFolder;
			DependencyService.RegisterSingleton<IDevice>(Services);
			DependencyService.RegisterSingleton<ILocalize>(Services);
			DependencyService.RegisterSingleton<IAppService>(Services);
			DependencyService.RegisterSingleton<IBaseUrl>(Services);
			DependencyService.RegisterSingleton<ILocalDB>(Services);
			DependencyService.RegisterSingleton<IKeyboardHelper>(Services);
			DependencyService.RegisterSingleton<IISOSLocationService>(Services);
			DependencyService.RegisterSingleton<ILocalNotificationService>(Services);
			DependencyService.RegisterSingleton<IFileUploadService>(Services);
			DependencyService.RegisterSingleton<IAnalyticsImplementation>(new NoAnalytics());
			XLabs.Ioc.Resolver.SetResolver(new XLabs.Ioc.SimpleContainer()
				.Register<XLabs.Platform.Device.IDevice>(Services.XDevice)
				.Register<ILocalNotificationService>(Services));

			// Dialogs, spinner and toasts of the dialog package, and popups over the page beneath.
			var dialogs = UserDialogs.Instance;
			phone.Renderer.OtherDialogs = () => dialogs.Dialog is PendingDialog d
				? new[] { new Dialog { Title = d.Title, Message = d.Message, Choices = d.Buttons.ToList(), Choose = dialogs.Answer } }
				: Enumerable.Empty<Dialog>();
			phone.Renderer.IsOverlay = page => page is Rg.Plugins.Popup.Pages.PopupPage;
			phone.Screen.Banners = () => new[] { dialogs.LoadingTitle != null ? "loading " + dialogs.LoadingTitle : null, dialogs.Toast == null ? null : dialogs.ToastKind + ": " + dialogs.Toast }.Where(b => b != null);

			// The jobs the heads ran for the shared code.
			MessagingCenter.Subscribe<StartSyncTaskMessage>(Services, "StartSyncData", _ =>
			{
				sync?.Cancel();
				sync = new CancellationTokenSource();
				var token = sync.Token;
				Task.Run(() => Service.LocalCache.RunSync(token));
			});
			MessagingCenter.Subscribe<StartChatPollingTaskMessage>(Services, "StartChatPolling", _ =>
			{
				polling = new CancellationTokenSource();
				var token = polling.Token;
				Task.Run(() => ChatService.Instance.PollServiceForChatEvents(token));
			});
			MessagingCenter.Subscribe<StopChatPollingTaskMessage>(Services, "StopChatPolling", _ => polling?.Cancel());
			MessagingCenter.Subscribe<GenericTaskMessage>(Services, "RateAppOnStore", _ => phone.Note("opened the store page to rate the app"));

			// The push service's token for this install, reported to the app when it registers.
			CrossPushNotification.Current.Token = "push-" + Services.DeviceId;
			CrossPushNotification.Current.OnTokenRefresh += PushNotificationService.OnTokenRefresh;
			phone.Commands["push"] = Push;
			// "network off" or "on"; kept in the data folder, so the next start is offline too.
			var network = Path.Combine(phone.DataFolder, "network");
			Action<string> connect = state => Services.XDevice.Network.Status = state == "off"
				? XLabs.Platform.Services.NetworkStatus.NotReachable : XLabs.Platform.Services.NetworkStatus.ReachableViaWiFiNetwork;
			connect(File.Exists(network) ? File.ReadAllText(network).Trim() : "on");
			phone.Commands["network"] = state =>
			{
				File.WriteAllText(network, state);
				connect(state);
			};
			// "location wheninuse" (or always, denied): what the user allowed in the phone's settings.
			phone.Commands["location"] = allowed =>
			{
				var status = Enum.Parse<Plugin.Vismo.Permissions.PermissionStatus>(allowed, true);
				Plugin.Vismo.VismoPlugin.Current.Permission = status;
				lock (Plugin.Permissions.CrossPermissions.Current.Statuses)
					Plugin.Permissions.CrossPermissions.Current.Statuses[Plugin.Permissions.Abstractions.Permission.LocationAlways] = status == Plugin.Vismo.Permissions.PermissionStatus.Always
						? Plugin.Permissions.Abstractions.PermissionStatus.Granted : Plugin.Permissions.Abstractions.PermissionStatus.Denied;
			};
			// "file PATH" is the photo or video the user takes or picks next (none: the user cancels).
			phone.Commands["file"] = path => Plugin.Media.CrossMedia.Current.NextFile = Path.GetFullPath(path);
			phone.Commands["resume"] = rest => phone.Loop.Invoke(() =>
			{
				phone.App.SendResume();
				// The notifications that came while asleep: the user opens them from the tray.
				foreach (var data in tray.ToList())
					Hand(PushNotificationType.Background, data);
				tray.Clear();
			});
			// The phone has a location fix, in London.
			Plugin.Vismo.VismoPlugin.Current.Position = new Plugin.Vismo.Location.DeviceLocation { Latitude = 51.5074, Longitude = -0.1278, CountryCode = "GB", HasValidPosition = true };
			// Each report of the location SDK is handed to the app, which reads the position again.
			Plugin.Vismo.VismoPlugin.Current.Reported += () => phone.Loop.Post(() => _ = Service.LocationService.RefreshLocation(), quiet: true);
			// "move LATITUDE LONGITUDE COUNTRYCODE" takes the phone there.
			phone.Commands["move"] = where =>
			{
				var at = where.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Plugin.Vismo.VismoPlugin.Current.MoveTo(new Plugin.Vismo.Location.DeviceLocation { Latitude = double.Parse(at[0], CultureInfo.InvariantCulture),
					Longitude = double.Parse(at[1], CultureInfo.InvariantCulture), CountryCode = at[2].ToUpperInvariant(), HasValidPosition = true });
			};
			App.AppLaunchState = "Launched";
		}

		/// <summary>A start from a tapped notification: what a head sets before it loads the app.</summary>
		public static void OpenedFrom(string json)
		{
			new PushNotificationService().NotificationPayload = json;
			App.processingPushNotification = true;
		}

		/// <summary>Hands a notification to the app; the console waits for its handling (short of a dialog) to end.</summary>
		static void Hand(PushNotificationType type, Dictionary<string, object> data)
		{
			Phone.Loop.OperationStarted();
			new PushNotificationService().OnNotificationReceived(type, new Plugin.PushNotification.Abstractions.PushNotificationDataEventArgs(data))
				.ContinueWith(t =>
				{
					if (t.IsFaulted)
						Phone.Note("push failed: " + t.Exception.GetBaseException());
					Phone.Loop.OperationCompleted();
				});
		}

		/// <summary>A push arrives: handed to the app in the foreground, else kept in the tray until resume.</summary>
		static void Push(string json)
		{
			var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
			Phone.Loop.Invoke(() =>
			{
				if (App.InForeground)
					Hand(PushNotificationType.Foreground, data);
				else
				{
					tray.Add(data);
					Phone.Note("notification in the tray: " + (data.TryGetValue("alert", out var alert) ? alert : json));
				}
			});
		}
	}

	/// <summary>The device services of the app's own interfaces.</summary>
	public sealed class DeviceServices : IDevice, ILocalize, IAppService, IBaseUrl, ILocalDB, IKeyboardHelper, IISOSLocationService,
		ILocalNotificationService, IFileUploadService
	{
		public string DataFolder;
		/// <summary>The XLabs device; its firmware stays an Android version number (the PIN page parses it).</summary>
		public readonly XLabs.Platform.Device.PhoneDevice XDevice = new XLabs.Platform.Device.PhoneDevice { Name = Environment.MachineName };
		SQLite.Net.SQLiteConnection db;

		/// <summary>A random id made on first use and kept in the data folder, as an install keeps its id.</summary>
		public string DeviceId
		{
			get
			{
				var file = Path.Combine(DataFolder, "device-id");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}

		public CultureInfo CurrentCulture { get => CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture; set => CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = value; }
		public CultureInfo CurrentUICulture { get => CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture; set => CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = value; }
		/// <summary>The phone's language: the process culture (LANG), English when it has none.</summary>
		public CultureInfo GetCurrentCultureInfo() => CurrentUICulture.Name == "" ? new CultureInfo("en-US") : CurrentUICulture;
		public void SetLocale(CultureInfo ci) { CurrentCulture = ci; CurrentUICulture = ci; }

		public string Version => typeof(App).Assembly.GetName().Version.ToString(4);
		public bool IsBackgrounded => !App.InForeground;
		public bool IsNotificationEnabled => true;
		public bool IsLocationEnabled => true;
		public string BackgroundRefreshStatus => "Available";
		public CultureInfo Locale => GetCurrentCultureInfo();
		public string LocaleString => Locale.Name;
		public string Country => Locale.Name.Contains('-') ? new RegionInfo(Locale.Name).TwoLetterISORegionName : "US";
		public string Language => Locale.TwoLetterISOLanguageName;
		public string ConvertUTCToLocalTimeZone(DateTime inputDateTime) => DateTime.SpecifyKind(inputDateTime, DateTimeKind.Utc).ToLocalTime().ToString("g", Locale);
		public string DeviceVersion => Environment.OSVersion.VersionString;
		public void OpenLocationSettings() => Head.Phone.Note("opened the location settings");

		public string MapHtmlPath => Path.Combine(DataFolder, "map.html");
		/// <summary>The page the alert detail web view shows, with the alert's HTML body in place of [[ALERT_DETAIL]].</summary>
		public string AlertDetailHTML => "<html><head><meta name=\"viewport\" content=\"width=device-width\"/></head><body>[[ALERT_DETAIL]]</body></html>";

		/// <summary>The app's database file in the data folder, made from the shipped database on first use.</summary>
		public SQLite.Net.SQLiteConnection GetDB()
		{
			return db ?? (db = AppDatabase.Open(Path.Combine(DataFolder, "AssistanceApp.db3")));
		}

		public void HideKeyboard() { }

		public Task<IPosition> GetPositionAsync() => Task.FromResult<IPosition>(null);
		public bool IsDeviceLocationEnabled() => true;
		public bool IsAppLocationEnabled() => true;
		public bool IsAppLocationAlwaysEnabled() => true;

		public string NotificationContentTitleKey { get; set; } = "title";
		public string NotificationContentTextKey { get; set; } = "text";
		public string NotificationContentDataKey { get; set; } = "data";
		public void Show(string title, string message, string category = "default", Dictionary<string, string> metaData = null, DateTime? when = null) =>
			Head.Phone.Note("notification (" + category + "): " + title + " | " + message);

		public void UploadFileToServerAsync(string accessToken, string universalId, string conversationID, string fileName, string filePath, Func<string> onSuccess, Func<string> onFailure)
		{
			Task.Run(async () =>
			{
				using (var stream = File.OpenRead(filePath))
					await Service.SELLATIAMobileChatClient.Services.UploadFile(universalId, conversationID, fileName, stream);
			}).ContinueWith(t => Device.BeginInvokeOnMainThread(() =>
			{
				if (t.IsFaulted)
					Head.Phone.Note("upload failed: " + t.Exception.GetBaseException().Message);
				(t.IsFaulted ? onFailure : onSuccess)();
			}));
		}
	}

	/// <summary>Analytics backend: there is no analytics service here.</summary>
	public sealed class NoAnalytics : IAnalyticsImplementation
	{
		public void Initialize(string userId) { }
		public void SendEvent(string eventName) { }
		public void SendEvent(string eventName, string eventLabel) { }
		public void SendEvent(string eventName, string eventLabel, string eventValue) { }
		public void SendEvent(string eventName, Dictionary<string, object> parameters) { }
		public void SetUserProperty(string propertyName, string propertyValue) { }
		public void LogScreenView(string screenName) { }
		public void LogScreenView(string screenName, string parameterName, string parameterValue) { }
		public void LogException(string message) { }
	}
}
