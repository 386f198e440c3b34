// Phone stand-in: the Xamarin.Forms platform that a platform head and its renderers provide (UI thread,
// IPlatformServices, screen info, Appearing/Disappearing, dialogs, web views), without a screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AssistanceApp.Host
{
	/// <summary>
	/// The one UI thread: runs posted work in order, and counts the async void methods still running
	/// on it so the console knows when the app has settled.
	/// </summary>
	public sealed class UiLoop : SynchronizationContext
	{
		readonly BlockingCollection<(Action work, bool quiet)> queue = new BlockingCollection<(Action, bool)>();
		int operations, running;
		long lastWork = Environment.TickCount64;
		public readonly Thread Thread;
		/// <summary>Runs after each piece of work, as a renderer reacts to the changes it made.</summary>
		public event Action AfterWork;
		public event Action<Exception> Error;

		public UiLoop()
		{
			Thread = new Thread(Run) { IsBackground = true, Name = "UI" };
			Thread.Start();
		}

		void Run()
		{
			SetSynchronizationContext(this);
			foreach (var (work, quiet) in queue.GetConsumingEnumerable())
			{
				running = 1;
				try { work(); } catch (Exception e) { Error?.Invoke(e); }
				try { AfterWork?.Invoke(); } catch (Exception e) { Error?.Invoke(e); }
				running = 0;
				if (!quiet)
					lastWork = Environment.TickCount64;
			}
		}

		public void Post(Action work, bool quiet = false) => queue.Add((work, quiet));
		public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
		public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
		public override SynchronizationContext CreateCopy() => this;
		public override void OperationStarted() => Interlocked.Increment(ref operations);
		public override void OperationCompleted() => Interlocked.Decrement(ref operations);

		public bool OnLoop => Thread.CurrentThread == Thread;

		public T Invoke<T>(Func<T> f, bool quiet = false)
		{
			if (OnLoop)
				return f();
			var done = new TaskCompletionSource<T>();
			Post(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } }, quiet);
			return done.Task.GetAwaiter().GetResult();
		}

		public void Invoke(Action a) => Invoke(() => { a(); return 0; });

		/// <summary>Quiet, and no async void method running unless a dialog holds it.</summary>
		public bool Idle(bool waitingForUser) => Quiet && (operations <= 0 || waitingForUser);

		/// <summary>Nothing queued or running for a moment (async work may still be under way).</summary>
		public bool Quiet => queue.Count == 0 && running == 0 && Environment.TickCount64 - lastWork > 150;
	}

	/// <summary>The app's isolated storage (Forms keeps its image cache there): a folder in the phone's data folder.</summary>
	class FolderStore : IIsolatedStorageFile
	{
		readonly string root;
		public FolderStore(string root) => Directory.CreateDirectory(this.root = root);
		string Full(string path) => Path.Combine(root, path);
		public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
	}

	/// <summary>Device.PlatformServices: what Forms asks of the platform.</summary>
	class HeadlessPlatform : IPlatformServices
	{
		readonly UiLoop loop;
		readonly Action<Uri> openUri;

		public HeadlessPlatform(UiLoop loop, Action<Uri> openUri)
		{
			this.loop = loop;
			this.openUri = openUri;
		}

		public bool IsInvokeRequired => !loop.OnLoop;
		public OSAppTheme RequestedTheme => OSAppTheme.Light;
		public string RuntimePlatform => Device.Android;
		public void BeginInvokeOnMainThread(Action action) => loop.Post(action);
		public Ticker CreateTicker() => new LoopTicker(loop);
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
		public string GetMD5Hash(string input) => GetHash(input);
		public Color GetNamedColor(string name) => Color.Default;
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
		public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IsolatedStorage"));
		public void OpenUriAction(Uri uri) => openUri(uri);
		public void QuitApplication() { }
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

		public void StartTimer(TimeSpan interval, Func<bool> callback) =>
			Task.Delay(interval).ContinueWith(_ => loop.Post(() =>
			{
				if (callback())
					StartTimer(interval, callback);
			}));
	}

	/// <summary>Animation clock: 60 signals a second on the UI thread while animations run.</summary>
	class LoopTicker : Ticker
	{
		readonly UiLoop loop;
		Timer timer;
		public LoopTicker(UiLoop loop) => this.loop = loop;
		protected override void EnableTimer() => timer = new Timer(_ => loop.Post(() => SendSignals(16), quiet: true), null, 16, 16);
		protected override void DisableTimer() { timer?.Dispose(); timer = null; }
	}

	/// <summary>Device.Info: a 1080x1920 phone at scale 3, the same screen the XLabs device reports.</summary>
	class HeadlessDeviceInfo : DeviceInfo
	{
		public const double Width = 1080, Height = 1920, Scale = 3;
		public override Size PixelScreenSize => new Size(Width, Height);
		public override Size ScaledScreenSize => new Size(Width / Scale, Height / Scale);
		public override double ScalingFactor => Scale;
	}

	class SystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>Application.Properties store: the app never reads them, so none are kept.</summary>
	class PropertiesStore : IDeserializer
	{
		public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
		public Task SerializePropertiesAsync(IDictionary<string, object> properties) => Task.CompletedTask;
	}

	/// <summary>A question waiting for the user: a message with its choices.</summary>
	public sealed class Dialog
	{
		public string Title, Message;
		public List<string> Choices = new List<string>();
		public Action<string> Choose;

		/// <summary>Chooses the choice named by its text (any case) or by its number from 1; false if none is named.</summary>
		public bool Answer(string answer)
		{
			var choice = Choices.FirstOrDefault(c => string.Equals(c.Trim(), answer.Trim(), StringComparison.OrdinalIgnoreCase));
			if (choice == null && int.TryParse(answer, out var n) && n >= 1 && n <= Choices.Count)
				choice = Choices[n - 1];
			if (choice != null)
				Choose(choice);
			return choice != null;
		}
	}

	/// <summary>
	/// What the renderers do: send Appearing/Disappearing to the pages that become shown or hidden,
	/// mark shown pages platform-enabled, and turn Page dialogs into Dialogs.
	/// </summary>
	public sealed class Renderer
	{
		List<Page> shown = new List<Page>();
		bool reconciling;
		readonly List<Dialog> pageDialogs = new List<Dialog>();
		/// <summary>Dialogs from outside Forms (dialog packages), drawn over the page dialogs.</summary>
		public Func<IEnumerable<Dialog>> OtherDialogs = () => Enumerable.Empty<Dialog>();
		/// <summary>Modal pages drawn over the page beneath, which stays shown (popups).</summary>
		public Func<Page, bool> IsOverlay = page => false;

		/// <summary>The open dialogs, the one on top last.</summary>
		public List<Dialog> Dialogs { get { lock (pageDialogs) return pageDialogs.Concat(OtherDialogs()).ToList(); } }

		public Renderer()
		{
			MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, a) => Open(new Dialog
			{
				Title = a.Title, Message = a.Message, Choices = new[] { a.Accept, a.Cancel }.Where(c => c != null).ToList(),
			}, c => a.SetResult(c == a.Accept)));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, a) => Open(new Dialog
			{
				Title = a.Title, Choices = (a.Buttons ?? Enumerable.Empty<string>()).Append(a.Destruction).Append(a.Cancel).Where(c => c != null).ToList()
			}, a.SetResult));
		}

		void Open(Dialog dialog, Action<string> result)
		{
			dialog.Choose = choice =>
			{
				lock (pageDialogs)
					pageDialogs.Remove(dialog);
				result(choice);
			};
			lock (pageDialogs)
				pageDialogs.Add(dialog);
		}

		/// <summary>
		/// The pages now shown: the top full-screen page (the main page or a modal) down its current
		/// pages, then the overlays above it.
		/// </summary>
		public List<Page> ShownPages()
		{
			var pages = new List<Page>();
			var main = Application.Current?.MainPage;
			var modals = main?.Navigation.ModalStack ?? new List<Page>();
			int bottom = modals.Count;
			while (bottom > 0 && IsOverlay(modals[bottom - 1]))
				bottom--;
			Collect(bottom > 0 ? modals[bottom - 1] : main, pages);
			for (int i = bottom; i < modals.Count; i++)
				Collect(modals[i], pages);
			return pages;
		}

		static void Collect(Page page, List<Page> pages)
		{
			if (page == null)
				return;
			pages.Add(page);
			if (page is FlyoutPage flyout)
			{
				Collect(flyout.Flyout, pages);
				Collect(flyout.Detail, pages);
			}
			else if (page is IPageContainer<Page> container)
				Collect(container.CurrentPage, pages);
		}

		/// <summary>Sends Disappearing to pages no longer shown, then Appearing to newly shown ones.</summary>
		public void Reconcile()
		{
			// A modal pushed or popped from an Appearing handler is left to the next round.
			if (reconciling)
				return;
			reconciling = true;
			try { Rounds(); } finally { reconciling = false; }
		}

		void Rounds()
		{
			for (int round = 0; round < 10; round++)
			{
				var now = ShownPages();
				var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
				var added = now.Where(p => !shown.Contains(p)).ToList();
				shown = now;
				if (gone.Count == 0 && added.Count == 0)
					return;
				foreach (var page in gone)
					((IPageController)page).SendDisappearing();
				foreach (var page in added)
				{
					page.IsPlatformEnabled = true;
					((IPageController)page).SendAppearing();
				}
			}
		}
	}

	/// <summary>What a platform's web view does: shows an HTML source, loads a URL source or a followed link's page.</summary>
	public sealed class WebViews
	{
		/// <summary>The page a web view shows: its source's, or a followed link's.</summary>
		sealed class Shown
		{
			public WebViewSource Source;
			public bool Followed;
			public string Url, Html, Error;
		}

		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		readonly ConditionalWeakTable<WebView, Shown> pages = new ConditionalWeakTable<WebView, Shown>();

		/// <summary>The page's text and its links (a page not loaded yet: its URL and state; loading starts). Runs on the UI thread.</summary>
		public string Text(WebView web, out List<string> links)
		{
			var page = Page(web);
			var html = !page.Followed && web.Source is HtmlWebViewSource source ? source.Html ?? "" : page.Html;
			links = new List<string>();
			if (html == null)
				return string.IsNullOrEmpty(page.Url) ? "" : page.Url + (page.Error == null ? " (loading)" : " (cannot load: " + page.Error + ")");
			foreach (Match link in Regex.Matches(html, "<a\\s[^>]*?href\\s*=\\s*[\"']?([^\"'\\s>]+)", RegexOptions.IgnoreCase))
			{
				var href = WebUtility.HtmlDecode(link.Groups[1].Value);
				links.Add(!Uri.IsWellFormedUriString(href, UriKind.Absolute) && Uri.TryCreate(page.Url, UriKind.Absolute, out var at) ? new Uri(at, href).AbsoluteUri : href);
			}
			return Regex.Replace(Regex.Replace(html, "<(head|script|style)\\b[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " ").Trim();
		}

		/// <summary>Follows link I of the web view. Runs on the UI thread.</summary>
		public void Follow(WebView web, int index)
		{
			Text(web, out var links);
			if (index < 0 || index >= links.Count)
				throw new ArgumentException("no link " + index);
			var url = links[index];
			var source = new UrlWebViewSource { Url = url };
			var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
			((IWebViewController)web).SendNavigating(navigating);
			if (navigating.Cancel)
				return;
			var page = Page(web);
			page.Followed = true;
			Load(page, url, loaded => ((IWebViewController)web).SendNavigated(
				new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, loaded ? WebNavigationResult.Success : WebNavigationResult.Failure)));
		}

		/// <summary>The web view's page; a new source replaces it (a URL source starts loading).</summary>
		Shown Page(WebView web)
		{
			var page = pages.GetOrCreateValue(web);
			if (page.Source != web.Source)
			{
				page.Source = web.Source;
				page.Followed = false;
				Load(page, (web.Source as UrlWebViewSource)?.Url, null);
				if (web.Source is HtmlWebViewSource html)
					page.Url = html.BaseUrl;
			}
			return page;
		}

		/// <summary>Loads the URL's page in the background (the UI thread counts it as running work).</summary>
		void Load(Shown page, string url, Action<bool> loaded)
		{
			page.Url = url;
			page.Html = page.Error = null;
			if (string.IsNullOrEmpty(url))
				return;
			var ui = SynchronizationContext.Current;
			ui.OperationStarted();
			Task.Run(() => http.GetStringAsync(url)).ContinueWith(t => ui.Post(_ =>
			{
				if (page.Url == url)
				{
					page.Html = t.IsFaulted ? null : t.Result;
					page.Error = t.IsFaulted ? t.Exception.GetBaseException().Message : null;
				}
				loaded?.Invoke(!t.IsFaulted);
				ui.OperationCompleted();
			}, null));
		}
	}
}
