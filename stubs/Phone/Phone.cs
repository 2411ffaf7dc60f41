// Stand-in for the phone: the Xamarin.Forms platform that Android would be. It runs the app's main
// thread, sends pages Appearing/Disappearing as they are shown, answers DisplayAlert, prints the
// screen as text and takes typed commands: tap TEXT, type TEXT, scroll, refresh, push.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneStandIn
{
	public class Phone : IPlatformServices
	{
		public static Phone Current { get; private set; }
		public static string DataFolder { get; private set; }

		public TextWriter Screen { get; }
		public bool Closed { get; private set; }

		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly MainThreadContext context;
		readonly Thread mainThread = Thread.CurrentThread;
		readonly List<AlertArguments> dialogs = new List<AlertArguments>();
		readonly List<KeyValuePair<string, Action>> targets = new List<KeyValuePair<string, Action>>();
		List<Page> shown = new List<Page>();
		Application app;

		/// <summary>
		/// Does what Forms.Init does on a phone: makes this the platform, on the calling thread.
		/// </summary>
		public Phone(string dataFolder, TextWriter screen)
		{
			if (Current != null)
				MessagingCenter.Unsubscribe<Page, AlertArguments>(Current, Page.AlertSignalName);
			Current = this;
			DataFolder = dataFolder;
			Directory.CreateDirectory(dataFolder);
			Screen = screen;
			context = new MainThreadContext(this);
			Device.PlatformServices = this;
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => dialogs.Add(alert));
		}

		/// <summary>
		/// Starts the app, as LoadApplication does, and prints its first screen.
		/// </summary>
		public string Start(Application application)
		{
			app = application;
			return OnMainThread(() => {
				app.SendStart();
				return Show();
			});
		}

		/// <summary>
		/// Runs one typed command and prints the screen that follows.
		/// </summary>
		public string Do(string command)
		{
			if (Closed)
				return "";
			string verb = command.Trim().Split(' ')[0];
			string text = command.Trim().Substring(verb.Length).Trim();
			Screen.WriteLine("> " + command.Trim());
			return OnMainThread(() => RunCommand(verb, text));
		}

		string RunCommand(string verb, string text)
		{
			RunSafely(() => {
				switch (verb) {
				case "tap":
					Tap(text);
					break;
				case "type":
					First<SearchBar>().Text = text;
					break;
				case "scroll":
					var list = First<ListView>();
					foreach (Cell cell in Cells(list).ToList())
						((IListViewController)list).SendCellAppearing(cell);
					break;
				case "refresh":
					((IListViewController)First<ListView>()).SendRefreshing();
					break;
				case "push":
					CrossFirebasePushNotification.Current.Deliver(new Dictionary<string, object>());
					break;
				default:
					Screen.WriteLine("commands: tap TEXT, type TEXT, scroll, refresh, push");
					break;
				}
			});
			return Show();
		}

		/// <summary>
		/// The calling thread is the app's main thread while the phone works on it.
		/// </summary>
		string OnMainThread(Func<string> work)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try {
				return work();
			} finally {
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		string Show()
		{
			Settle();
			if (Closed)
				return "";
			string screen = string.Join("\n", Render());
			Screen.WriteLine(screen);
			Screen.WriteLine(new string('-', 40));
			return screen;
		}

		/// <summary>
		/// Runs the main thread's work until the app has nothing under way and its loading overlay
		/// is down, as a user waits before reading the screen.
		/// </summary>
		void Settle()
		{
			var started = DateTime.UtcNow;
			while (!Closed) {
				Sync();
				if (queue.TryTake(out Action action, 20)) {
					RunSafely(action);
					continue;
				}
				// An open dialog waits for the user, so the app is as settled as it gets.
				double waited = (DateTime.UtcNow - started).TotalSeconds;
				if (dialogs.Count == 0 && (context.Pending > 0 ? waited < 30 : UserDialogs.Instance.IsLoading && waited < 5))
					continue;
				break;
			}
		}

		void RunSafely(Action action)
		{
			try {
				action();
			} catch (Exception e) {
				Screen.WriteLine("The app stopped: " + e.Message);
				Closed = true;
			}
		}

		/// <summary>
		/// Sends Disappearing to pages that left the screen and Appearing to those now on it.
		/// </summary>
		void Sync()
		{
			if (app?.MainPage == null || Closed)
				return;
			var chain = new List<Page>();
			var modals = app.MainPage.Navigation.ModalStack;
			for (Page page = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
				chain.Add(page);
			foreach (Page gone in shown.Except(chain).Reverse())
				((IPageController)gone).SendDisappearing();
			var arrived = chain.Except(shown).ToList();
			shown = chain;
			foreach (Page page in arrived)
				((IVisualElementController)page).IsPlatformEnabled = true;
			foreach (Page page in arrived)
				((IPageController)page).SendAppearing();
		}

		List<string> Render()
		{
			targets.Clear();
			var lines = new List<string>();
			if (shown.Count == 0)
				return lines;
			if (shown[0] is TabbedPage tabs) {
				lines.Add(string.Join(" | ", tabs.Children.Select(tab => tab == tabs.CurrentPage ? "*" + tab.Title + "*" : tab.Title)));
				foreach (Page tab in tabs.Children)
					targets.Add(new KeyValuePair<string, Action>(tab.Title, () => tabs.CurrentPage = tab));
			}
			lines.AddRange(Render(shown[shown.Count - 1]));
			if (UserDialogs.Instance.IsLoading)
				lines.Add("( loading " + UserDialogs.Instance.LoadingTitle + ")");
			if (dialogs.Count > 0) {
				AlertArguments alert = dialogs[0];
				targets.Clear();
				lines.Add($"+-- {alert.Title} --\n| {alert.Message}\n+-- " + (alert.Accept == null ? "" : $"[{alert.Accept}] ") + $"[{alert.Cancel}]");
				if (alert.Accept != null)
					targets.Add(new KeyValuePair<string, Action>(alert.Accept, () => Answer(alert, true)));
				targets.Add(new KeyValuePair<string, Action>(alert.Cancel, () => Answer(alert, false)));
			}
			return lines;
		}

		IEnumerable<string> Render(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return Enumerable.Empty<string>();
			switch (element) {
			case ContentPage page:
				return Render(page.Content);
			case ContentView view:
				return Tappable(view, Render(view.Content));
			case Label label:
				return Tappable(label, Line(label.FontAttributes, label.Text));
			case Button button:
				targets.Add(new KeyValuePair<string, Action>(button.Text, ((IButtonController)button).SendClicked));
				return Line(button.FontAttributes, "[" + button.Text + "]");
			case SearchBar search:
				return new[] { $"search: [{search.Text}]" };
			case Image image:
				return new[] { "image: " + (image.Source as UriImageSource)?.Uri };
			case WebView web:
				return new[] { Regex.Replace(Regex.Replace((web.Source as HtmlWebViewSource)?.Html ?? "", "<style.*?</style>|<[^>]*>", "", RegexOptions.Singleline), @"\s*\n\s*", "\n").Trim() };
			case ListView list:
				var rows = new List<string>();
				foreach (Cell cell in Cells(list)) {
					string row = "- " + string.Join(" | ", Render(((ViewCell)cell).View));
					object item = cell.BindingContext;
					targets.Add(new KeyValuePair<string, Action>(row, () => ((IListViewController)list).NotifyRowTapped(list.TemplatedItems.GetGlobalIndexOfItem(item), cell)));
					rows.Add(row);
				}
				return rows;
			case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
				return Tappable(stack, new[] { string.Join("  ", stack.Children.SelectMany(Render)) }.Where(line => line != ""));
			case Layout<View> layout:
				return Tappable(layout, layout.Children.SelectMany(Render).ToList());
			}
			return Enumerable.Empty<string>();
		}

		static IEnumerable<string> Line(FontAttributes font, string text)
		{
			if (string.IsNullOrEmpty(text))
				return Enumerable.Empty<string>();
			return new[] { font.HasFlag(FontAttributes.Bold) ? "*" + text + "*" : text };
		}

		IEnumerable<string> Tappable(View view, IEnumerable<string> lines)
		{
			var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			if (tap == null)
				return lines;
			string text = string.Join(" ", lines);
			targets.Add(new KeyValuePair<string, Action>(text, () => tap.SendTapped(view)));
			return new[] { "[" + text + "]" };
		}

		static IEnumerable<Cell> Cells(ListView list)
		{
			var items = list.TemplatedItems;
			for (int i = 0; i < items.Count; i++)
				yield return items[i];
		}

		T First<T>() where T : Element
		{
			return shown.Count == 0 ? null : Descendants(shown[shown.Count - 1]).OfType<T>().FirstOrDefault(e => !(e is VisualElement v) || v.IsVisible);
		}

		static IEnumerable<Element> Descendants(Element element)
		{
			yield return element;
			foreach (Element child in ((IElementController)element).LogicalChildren)
				foreach (Element descendant in Descendants(child))
					yield return descendant;
		}

		void Tap(string text)
		{
			Render();
			var target = targets.FirstOrDefault(t => string.Equals(t.Key, text, StringComparison.OrdinalIgnoreCase));
			if (target.Value == null)
				target = targets.FirstOrDefault(t => t.Key != null && t.Key.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
			if (target.Value == null)
				Screen.WriteLine("nothing to tap holds: " + text);
			else
				target.Value();
		}

		void Answer(AlertArguments alert, bool result)
		{
			dialogs.Remove(alert);
			alert.SetResult(result);
		}

		// IPlatformServices: what Xamarin.Forms asks of its platform.

		public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

		public string RuntimePlatform => Device.Android;

		/// <summary>
		/// Always Unspecified here, whereas the Android platform reports Light or Dark from the
		/// device's night mode setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

		public void BeginInvokeOnMainThread(Action action)
		{
			queue.Add(action);
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		/// <summary>
		/// Every named size is 14 here, whereas the Android platform gives a different size for
		/// each NamedSize.
		/// </summary>
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			return 14;
		}

		public Color GetNamedColor(string name)
		{
			return Color.Default;
		}

		/// <summary>
		/// A fixed 100 by 20 for every view, whereas the Android platform measures the native view
		/// within the given width and height constraints.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			return new SizeRequest(new Size(100, 20));
		}

		public void QuitApplication()
		{
			Closed = true;
			Screen.WriteLine("The app has closed.");
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => BeginInvokeOnMainThread(() => {
				if (!callback())
					timer.Dispose();
			}), null, interval, interval);
		}

		/// <summary>
		/// Throws here, whereas the Android platform returns a ticker that drives Forms animations,
		/// so any animation call stops the app.
		/// </summary>
		public Ticker CreateTicker() => throw new NotSupportedException("The text phone does not animate.");
		/// <summary>
		/// Throws here, whereas the Android platform returns a hash of the input string.
		/// </summary>
		public string GetHash(string input) => throw new NotSupportedException();
		/// <summary>
		/// Throws here, whereas the Android platform returns the MD5 hash of the input string.
		/// </summary>
		public string GetMD5Hash(string input) => throw new NotSupportedException();
		/// <summary>
		/// Throws here, whereas the Android platform downloads the stream from the URI.
		/// </summary>
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();
		/// <summary>
		/// Throws here, whereas the Android platform hands the URI to another app to open.
		/// </summary>
		public void OpenUriAction(Uri uri) => throw new NotSupportedException();

		/// <summary>
		/// The app's own storage, in its data folder; Forms keeps its image cache there.
		/// </summary>
		class AppStorage : IIsolatedStorageFile
		{
			static string Full(string path) => Path.Combine(DataFolder, path);

			public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path)));
			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
		}

		class SystemResources : ISystemResourcesProvider
		{
			/// <summary>
			/// Always an empty dictionary here, whereas the Android provider fills it with the
			/// system text styles that Device.Styles names.
			/// </summary>
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		/// <summary>
		/// The main thread's queue; it counts async void methods under way, so Settle can wait for
		/// them.
		/// </summary>
		class MainThreadContext : SynchronizationContext
		{
			readonly Phone phone;
			int pending;

			public MainThreadContext(Phone phone)
			{
				this.phone = phone;
			}

			public int Pending => pending;

			public override void Post(SendOrPostCallback callback, object state) => phone.queue.Add(() => callback(state));
			public override void OperationStarted() => Interlocked.Increment(ref pending);
			public override void OperationCompleted() => Interlocked.Decrement(ref pending);
			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
