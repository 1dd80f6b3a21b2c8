// Stand-in for the Xamarin.Forms platform host: runs the app's UI on one thread, prints the screen and takes a user's taps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Acr.XamForms.SignaturePad;
using AndroidHUD;
using Plugin.DeviceInfo;
using Plugin.Media;
using Plugin.Share;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace FormsStandIn
{
    public class FormsHost
    {
        private static TextWriter _out = Console.Out;
        private readonly UiThread _ui = new UiThread();

        public Application App { get; private set; }
        public ShareSheet ShareSheet { get; } = new ShareSheet();
        public Camera Camera { get; } = new Camera();
        public List<Exception> Errors { get; } = new List<Exception>();

        // The device as the app finds it: saved properties, the camera's picture, the installed version.
        public FormsHost(IDictionary<string, object> settings = null, string photo = null, string appVersion = null, string appBuild = null)
        {
            Application.Given = settings ?? new Dictionary<string, object>();
            Application.Current = null;
            Camera.PhotoPath = photo;
            CrossMedia.Current = Camera;
            CrossShare.Current = ShareSheet;
            CrossDeviceInfo.Current = new DeviceInfo { AppVersion = appVersion, AppBuild = appBuild };
            AndHUD.Shared.Dismiss();
        }

        internal static void Print(string text)
        {
            _out.WriteLine(text);
        }

        // Creates the app and shows its first page, as the launcher does; returns what it printed.
        public string Create(Func<Application> create)
        {
            return Do(() => App = create());
        }

        // Starts the created app (OnStart); returns what it printed.
        public string Start()
        {
            return Do(App.SendStart);
        }

        // Runs one command line (screen, tap <text>, row <n>, menu, tab <n>, back) and returns what it printed.
        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "screen":
                    return Do(() => Print(Screen()));
                case "tap":
                    return Do(() => Act(Tap(arg), "nothing to tap shows " + arg));
                case "row":
                    return Do(() => Act(Row(int.Parse(arg)), "no row " + arg));
                case "menu":
                    return Do(() => Act(Menu(), "no menu"));
                case "tab":
                    return Do(() => Act(Tab(int.Parse(arg)), "no tab " + arg));
                case "back":
                    return Do(() => Act(Back(), "nothing to go back to"));
                default:
                    return "unknown command: " + line + Environment.NewLine;
            }
        }

        // What the screen shows: the pages (title, tabs), their views' texts in order, list rows, the HUD.
        public string Screen()
        {
            var lines = new List<string>();
            var masters = App.Shown.OfType<MasterDetailPage>().Where(m => m.IsPresented).Select(m => m.Master).ToList();
            foreach (var page in App.Shown)
            {
                lines.Add((masters.Contains(page) ? "menu " : "page ") + page.GetType().Name + ": " + page.Title);
                var tabs = page as TabbedPage;
                if (tabs != null)
                    lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(p => p == tabs.CurrentPage ? "*" + p.Title + "*" : p.Title)));
                var content = page as ContentPage;
                if (content != null)
                    lines.AddRange(Lines(content.Content).Select(l => "  " + l));
            }
            if (AndHUD.Shared.Status != null)
                lines.Add("hud: " + AndHUD.Shared.Status);
            return string.Join(Environment.NewLine, lines);
        }

        private string Do(Action action)
        {
            var printed = new StringWriter();
            var previous = SynchronizationContext.Current;
            _out = printed;
            SynchronizationContext.SetSynchronizationContext(_ui);
            try
            {
                _ui.Invoke(action, Errors);
                _ui.Drain(Errors);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                _out = Console.Out;
            }
            return printed.ToString();
        }

        private static void Act(Action action, string otherwise)
        {
            if (action == null)
                Print(otherwise);
            else
                action();
        }

        private IEnumerable<Element> Contents
        {
            get { return App.Shown.OfType<ContentPage>().Select(p => p.Content); }
        }

        private static IEnumerable<string> Lines(Element e)
        {
            if (e == null || e is VisualElement && !((VisualElement)e).IsVisible)
                return new string[0];
            if (e is Label)
                return string.IsNullOrEmpty(((Label)e).Text) ? new string[0] : new[] { ((Label)e).Text };
            if (e is Button)
                return new[] { "[" + ((Button)e).Text + "]" };
            if (e is Image)
                return ((Image)e).Source == null ? new string[0] : new[] { Name(((Image)e).Source) };
            if (e is SignaturePadView)
                return new[] { "(signature pad)" };
            if (e is Map)
                return MapLines((Map)e);
            if (e is ListView)
            {
                var list = (ListView)e;
                return Lines(list.Header as Element)
                    .Concat(list.Cells.Select((c, n) => "row " + n + ": " + string.Join(" | ", Lines(c))));
            }
            return e.LogicalChildren.SelectMany(Lines);
        }

        private static string Name(ImageSource source)
        {
            var stream = source as StreamImageSource;
            if (stream == null)
                return ((FileImageSource)source).File;
            if (stream.Loaded == null)
                using (var s = stream.Stream())
                {
                    var copy = new MemoryStream();
                    s.CopyTo(copy);
                    stream.Loaded = copy.Length;
                }
            return "picture of " + stream.Loaded + " bytes";
        }

        private static IEnumerable<string> MapLines(Map map)
        {
            var c = CultureInfo.InvariantCulture;
            yield return "map: " + map.Pins.Count + " pins";
            foreach (var pin in map.Pins)
                yield return string.Format(c, "pin {0} ({1}): {2} at {3:0.#####}, {4:0.#####}", pin.Label, pin.Type, pin.Address, pin.Position.Latitude, pin.Position.Longitude);
            if (map.VisibleRegion != null)
                yield return string.Format(c, "region: {0:0.#####}, {1:0.#####} radius {2:0.##} km", map.VisibleRegion.Center.Latitude,
                    map.VisibleRegion.Center.Longitude, map.VisibleRegion.Radius.Kilometers);
        }

        private Action Tap(string text)
        {
            return Contents.Select(c => Tap(c, text)).FirstOrDefault(a => a != null);
        }

        private static Action Tap(Element e, string text)
        {
            if (e == null || e is VisualElement && !((VisualElement)e).IsVisible)
                return null;
            var button = e as Button;
            if (button != null && button.Text == text)
                return button.SendClicked;
            var list = e as ListView;
            if (list != null)
            {
                var row = list.Cells.ToList().FindIndex(c => Lines(c).Contains(text));
                return row < 0 ? null : () => list.SelectedItem = list.Items[row];
            }
            return e.LogicalChildren.Select(c => Tap(c, text)).FirstOrDefault(a => a != null);
        }

        private Action Row(int row)
        {
            var list = Contents.SelectMany(Visible).OfType<ListView>().FirstOrDefault();
            return list == null || row >= list.Items.Count ? null : () => list.SelectedItem = list.Items[row];
        }

        private static IEnumerable<Element> Visible(Element e)
        {
            if (e == null || e is VisualElement && !((VisualElement)e).IsVisible)
                return new Element[0];
            return new[] { e }.Concat(e.LogicalChildren.SelectMany(Visible));
        }

        private Action Menu()
        {
            var page = App.Shown.OfType<MasterDetailPage>().FirstOrDefault();
            return page == null ? null : () => page.IsPresented = !page.IsPresented;
        }

        private Action Tab(int tab)
        {
            var page = App.Shown.OfType<TabbedPage>().LastOrDefault();
            return page == null || tab >= page.Children.Count ? null : () => page.CurrentPage = page.Children[tab];
        }

        private Action Back()
        {
            if (App.Modals.Count > 0)
                return () => App.Proxy.PopModalAsync();
            var nav = App.Shown.OfType<NavigationPage>().LastOrDefault(n => n.Stack.Count > 1);
            if (nav != null)
                return () => nav.PopAsync();
            var menu = App.Shown.OfType<MasterDetailPage>().FirstOrDefault(m => m.IsPresented);
            return menu == null ? null : () => menu.IsPresented = false;
        }

        // The runner: --set Key=Value, --data DIR, --photo FILE, --app-version V, --app-build B; then commands from input until quit.
        public static int Main(string[] args, Func<Application> create)
        {
            var settings = new Dictionary<string, object>();
            string data = null, photo = null, version = null, build = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--set":
                        var pair = value.Split(new[] { '=' }, 2);
                        settings[pair[0]] = pair.Length > 1 ? pair[1] : "";
                        break;
                    case "--data":
                        data = value;
                        break;
                    case "--photo":
                        photo = Path.GetFullPath(value);
                        break;
                    case "--app-version":
                        version = value;
                        break;
                    case "--app-build":
                        build = value;
                        break;
                    default:
                        Console.Error.WriteLine("usage: [--set Key=Value]... [--data DIR] [--photo FILE] [--app-version V] [--app-build B]");
                        return 2;
                }
            }
            if (data != null)
            {
                // the app's own folder on the device: its working and personal folder
                Directory.CreateDirectory(data);
                Directory.SetCurrentDirectory(data);
                Environment.SetEnvironmentVariable("HOME", Directory.GetCurrentDirectory());
            }
            var host = new FormsHost(settings, photo, version, build);
            Console.Write(host.Create(create));
            Console.Write(host.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                if (line.Trim().Length > 0)
                    Console.Write(host.Run(line));
            return 0;
        }
    }

    // The UI thread: work posted to it runs in order on the caller's thread; each command waits until the app is idle.
    internal class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _operations;

        /// <summary>
        /// The base SynchronizationContext hands posted work to the thread pool, but work posted
        /// here waits in the queue until Drain runs it on the thread that called Do.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        /// <summary>
        /// The base OperationStarted and OperationCompleted do nothing; counting them here lets
        /// Drain keep waiting while an async void method that captured this context has not
        /// finished.
        /// </summary>
        public override void OperationStarted()
        {
            Interlocked.Increment(ref _operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
        }

        /// <summary>
        /// The base class returns a new SynchronizationContext from CreateCopy; returning this
        /// instance keeps every copy posting into the same queue.
        /// </summary>
        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void Invoke(Action action, List<Exception> errors)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                errors.Add(e);
                FormsHost.Print("error: " + e.GetType().Name + ": " + e.Message);
            }
        }

        public void Drain(List<Exception> errors)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline)
            {
                Action next;
                if (_queue.TryTake(out next, Volatile.Read(ref _operations) > 0 ? 200 : 50))
                    Invoke(next, errors);
                else if (Volatile.Read(ref _operations) == 0)
                    return;
            }
            FormsHost.Print("error: the app is still busy");
        }
    }
}
