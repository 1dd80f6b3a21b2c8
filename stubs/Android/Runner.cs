// Stand-in for the Android device hosting the app: activities, UI thread, resources, data folder, Bluetooth, GPS, typed input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Locations;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
	public class Runner
	{
		public static Runner Current { get; private set; }

		readonly TextWriter _out;
		readonly StringBuilder _transcript = new StringBuilder ();
		readonly BlockingCollection<Action> _queue = new BlockingCollection<Action> ();
		readonly List<Activity> _stack = new List<Activity> ();
		readonly List<Dialog> _dialogs = new List<Dialog> ();
		readonly Dictionary<int, string> _names = new Dictionary<int, string> ();
		readonly Dictionary<string, int> _ids = new Dictionary<string, int> ();
		readonly Dictionary<string, string> _files = new Dictionary<string, string> ();
		readonly LocationManager _locationManager = new LocationManager ();
		Thread _ui;

		public readonly List<string> Events = new List<string> ();
		public readonly List<BluetoothDevice> Paired = new List<BluetoothDevice> ();
		public readonly Dictionary<string, string> Preferences = new Dictionary<string, string> ();
		public string AddressFile { get; set; }
		public readonly ManualResetEvent Ended = new ManualResetEvent (false);
		public int ExitCode { get; private set; }
		public string DataDir { get; private set; }
		internal string SdCard { get { return Path.Combine (DataDir, "sdcard"); } }
		internal Assembly AppAssembly { get; private set; }
		internal Type LauncherType { get; private set; }
		internal string PackageName { get { return LauncherType.Namespace + "." + AppAssembly.GetName ().Name; } }
		internal Context AppContext { get; private set; }
		internal readonly Android.Content.Res.Resources Resources = new Android.Content.Res.Resources ();
		internal readonly Android.Content.Res.AssetManager Assets = new Android.Content.Res.AssetManager ();
		internal readonly Dictionary<string, string> Strings = new Dictionary<string, string> ();
		internal readonly Dictionary<string, string[]> Arrays = new Dictionary<string, string[]> ();
		internal readonly List<ILocationListener> LocationListeners = new List<ILocationListener> ();

		public Runner (string dataDir, TextWriter output)
		{
			DataDir = Path.GetFullPath (dataDir);
			_out = output;
		}

		// Options: --data DIR, --pref Key=Value (saved in "DriverApp.preferences"), --paired Name=Address=Port,
		// --addresses FILE (the Geocoder's addresses, a "lat;lon;street;number;town" a line).
		public static Runner FromArgs (string[] args, TextWriter output)
		{
			int i = Array.IndexOf (args, "--data");
			var runner = new Runner (i >= 0 ? args[i + 1] : ".", output);
			for (i = 0; i < args.Length - 1; i++)
			{
				var parts = args[i + 1].Split ('=');
				if (args[i] == "--pref")
					runner.Preferences[parts[0]] = string.Join ("=", parts.Skip (1));
				else if (args[i] == "--paired")
					runner.Paired.Add (new BluetoothDevice (parts[0], parts[1], int.Parse (parts[2])));
				else if (args[i] == "--addresses")
					runner.AddressFile = Path.GetFullPath (args[i + 1]);
			}
			return runner;
		}

		public string Transcript { get { lock (_transcript) return _transcript.ToString (); } }

		public bool HasEnded { get { return Ended.WaitOne (0); } }

		Activity Top { get { return _stack.LastOrDefault (); } }

		// Installs the app (its resources), prepares the data folder, and launches the activity as the launcher does.
		public void Start (Type launcher)
		{
			Current = this;
			Encoding.RegisterProvider (CodePagesEncodingProvider.Instance); // Mono.Android has the code pages (cp1252) built in
			LauncherType = launcher;
			AppAssembly = launcher.Assembly;
			LoadResources ();
			Directory.CreateDirectory (Path.Combine (SdCard, "download"));
			Directory.SetCurrentDirectory (DataDir);
			if (Preferences.Count > 0)
			{
				var file = Path.Combine (DataDir, "shared_prefs", "DriverApp.preferences.xml");
				var values = SharedPreferences.Read (file);
				foreach (var p in Preferences)
					values[p.Key] = p.Value;
				SharedPreferences.Write (file, values);
			}
			AppContext = new Application ();
			_ui = new Thread (Loop) { IsBackground = true, Name = "main" };
			_ui.Start ();
			Call (() => Launch (launcher, null, 0));
		}

		// Runs one typed line on the UI thread; false once the app has ended.
		public bool Run (string line)
		{
			if (!HasEnded)
				Call (() => Command (line.Trim ()));
			return !HasEnded;
		}

		void Call (Action action)
		{
			var done = new ManualResetEvent (false);
			_queue.Add (() => { try { action (); } finally { done.Set (); } });
			WaitHandle.WaitAny (new WaitHandle[] { done, Ended });
		}

		internal void Post (Action action)
		{
			if (Thread.CurrentThread == _ui)
				action ();
			else if (!HasEnded)
				_queue.Add (action);
		}

		void Loop ()
		{
			foreach (var action in _queue.GetConsumingEnumerable ())
			{
				if (HasEnded)
					break;
				try
				{
					action ();
					FinishActivities ();
				}
				catch (Exception e)
				{
					Print ("FATAL EXCEPTION: main\n" + e);
					Exit (1);
				}
			}
		}

		public void Exit (int status)
		{
			if (HasEnded)
				return;
			ExitCode = status;
			Event ("exit", status.ToString ());
			Ended.Set ();
			_queue.Add (() => { });
		}

		void Print (string text)
		{
			lock (_transcript)
			{
				_transcript.AppendLine (text);
				_out.WriteLine (text);
				_out.Flush ();
			}
		}

		internal void Event (string kind, string text)
		{
			lock (Events)
				Events.Add (kind + ": " + text);
			Print (kind + ": " + text);
		}

		// Activities

		void Launch (Type type, Activity caller, int requestCode)
		{
			var activity = (Activity)Activator.CreateInstance (type);
			activity.Caller = caller;
			activity.RequestCode = requestCode;
			// The caller is paused but never stopped, so on return it gets only OnActivityResult
			// and OnResume. On Android a fully covered activity also goes through OnStop,
			// OnRestart and OnStart.
			if (caller != null)
				caller.OnPause ();
			_stack.Add (activity);
			// The saved state is always null, so no state is kept across launches, unlike Android
			// after a recreation.
			activity.OnCreate (null);
			activity.OnStart ();
			activity.OnResume ();
			activity.OnAttachedToWindow ();
			Layout (activity.Content);
			activity.OnCreateOptionsMenu (activity.OptionsMenu);
		}

		static void Layout (View view)
		{
			var pager = view as Android.Support.V4.View.ViewPager;
			if (pager != null)
				pager.Populate ();
			foreach (var child in view == null ? new View[0] : view.Shown.ToArray ())
				Layout (child);
		}

		internal void StartForResult (Activity caller, Intent intent, int requestCode)
		{
			if (intent.ActivityType != null && intent.ActivityType.Assembly == AppAssembly)
			{
				_queue.Add (() => Launch (intent.ActivityType, caller, requestCode));
				return;
			}
			// Activities of other apps are not run here: the intent is logged, and the caller gets
			// Canceled with no data on a later turn of the queue.
			Event ("intent", intent.ToString ());
			_queue.Add (() => caller.OnActivityResult (requestCode, Result.Canceled, null));
		}

		void FinishActivities ()
		{
			var top = Top;
			while (top != null && top.Finishing && !HasEnded)
			{
				_stack.Remove (top);
				_dialogs.Clear ();
				// The finishing activity is stopped and destroyed before its caller's
				// OnActivityResult. Android pauses it, resumes the caller and only then stops and
				// destroys it. Finishing the first activity here also ends the run with exit code
				// 0.
				top.OnPause ();
				top.OnStop ();
				top.OnDestroy ();
				if (top.Caller == null)
				{
					Exit (0);
					return;
				}
				top.Caller.OnActivityResult (top.RequestCode, top.ResultCode, top.ResultData);
				top.Caller.OnResume ();
				top = Top;
			}
		}

		internal Java.Lang.Object GetSystemService (string name)
		{
			switch (name)
			{
			case Context.ConnectivityService: return new Android.Net.ConnectivityManager ();
			case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager ();
			case Context.LocationService: return _locationManager;
			case Context.NotificationService: return new NotificationManager ();
			}
			return null;
		}

		internal void ShowDialog (Dialog dialog)
		{
			_dialogs.Add (dialog);
			var message = dialog is AlertDialog ? Row (((AlertDialog)dialog).Views.FirstOrDefault () as TextView) : "";
			Event ("dialog", (dialog.Describe () + " " + message).Trim ());
		}

		internal void HideDialog (Dialog dialog)
		{
			_dialogs.Remove (dialog);
		}

		static string Row (TextView message)
		{
			return message != null && message.Id == Android.Resource.Id.Message ? message.Describe () : "";
		}

		// Resources: the ids are those of the app's Resource class; the files are embedded in the app as res/... and assets/...

		void LoadResources ()
		{
			var resource = AppAssembly.GetTypes ().First (t => t.Name == "Resource" && !t.IsNested && t.Namespace == LauncherType.Namespace);
			foreach (var kind in resource.GetNestedTypes ())
			{
				foreach (var field in kind.GetFields (BindingFlags.Public | BindingFlags.Static).Where (f => f.IsLiteral))
				{
					var id = (int)field.GetRawConstantValue ();
					_names[id] = field.Name;
					_ids[kind.Name.ToLowerInvariant () + "/" + field.Name] = id;
				}
			}
			foreach (var name in AppAssembly.GetManifestResourceNames ())
				_files[name.Replace ('\\', '/')] = name;
			// Only files directly in res/values/ are read, so qualified folders such as values-fr
			// are never chosen, as Android would for a matching locale.
			foreach (var file in _files.Keys.Where (f => f.StartsWith ("res/values/")).ToList ())
			{
				var root = ReadXml (file).Root;
				foreach (var e in root.Elements ("string"))
					Strings[(string)e.Attribute ("name")] = Unescape (e.Value);
				foreach (var e in root.Elements ("string-array"))
					Arrays[(string)e.Attribute ("name")] = e.Elements ("item").Select (i => Text (Unescape (i.Value))).ToArray ();
			}
		}

		static string Unescape (string s)
		{
			if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"')
				s = s.Substring (1, s.Length - 2);
			return s.Replace ("\\n", "\n").Replace ("\\t", "\t").Replace ("\\'", "'").Replace ("\\\"", "\"").Replace ("\\@", "@").Replace ("\\\\", "\\");
		}

		internal string ResourceName (int id)
		{
			string name;
			if (!_names.TryGetValue (id, out name))
				throw new Java.Lang.Exception (string.Format ("Resources$NotFoundException: Resource ID #0x{0:x}", id));
			return name;
		}

		internal int ResourceId (string kind, string name)
		{
			int id;
			if (!_ids.TryGetValue (kind + "/" + name, out id))
				throw new Java.Lang.Exception ("Resources$NotFoundException: @" + kind + "/" + name);
			return id;
		}

		internal string Text (string value)
		{
			return value.StartsWith ("@string/") ? Resources.GetText (ResourceId ("string", value.Substring (8))) : value;
		}

		internal Stream OpenFile (string path)
		{
			string name;
			return _files.TryGetValue (path, out name) ? AppAssembly.GetManifestResourceStream (name) : null;
		}

		internal bool HasFile (string prefix)
		{
			return _files.Keys.Any (f => f.StartsWith (prefix));
		}

		internal XDocument ReadXml (string path)
		{
			using (var stream = OpenFile (path))
				return stream == null ? null : XDocument.Load (stream);
		}

		internal View CreateView (string element, Context context)
		{
			var type = element == "android.support.v4.view.ViewPager" ? typeof (Android.Support.V4.View.ViewPager)
				: element.Contains (".") ? AppAssembly.GetType (element)
				: new[] { "Android.Widget.", "Android.Webkit.", "Android.Views." }.Select (ns => typeof (View).Assembly.GetType (ns + element)).FirstOrDefault (t => t != null);
			if (type == null || !typeof (View).IsAssignableFrom (type))
				throw new Java.Lang.Exception ("InflateException: Error inflating class " + element);
			return (View)Activator.CreateInstance (type, context);
		}

		internal void Apply (View view, string attribute, string value)
		{
			var text = view as TextView;
			// Only text, hint and entries are applied from layout XML. Every other attribute is
			// ignored, where Android's inflater applies them all.
			if (attribute == "text" && text != null)
				text.Text = Text (value);
			else if (attribute == "hint" && text != null)
				text.Hint = Text (value);
			else if (attribute == "entries" && view is AdapterView)
				((AdapterView)view).SetItems (ArrayAdapter.CreateFromResource (view.Context, ResourceId ("array", value.Substring (value.IndexOf ('/') + 1)), Android.Resource.Layout.SimpleSpinnerItem));
		}

		// A person's input

		void Command (string line)
		{
			var words = line.Split (new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			var top = Top;
			if (words.Length == 0 || top == null)
				return;
			if (words[0] != "screen" && words[0] != "quit")
				top.OnUserInteraction ();
			switch (words[0])
			{
			case "screen": Print (Screen (top)); break;
			case "text": Find<EditText> (words).Let (v => v.Text = Arg (words)); break;
			case "done": Find<TextView> (words).Let (v => v.OnEditorAction (Android.Views.InputMethods.ImeAction.Done)); break;
			case "click": Find<View> (words).Let (v => v.PerformClick ()); break;
			case "select": Find<View> (words).Let (v => Select (v, int.Parse (Arg (words)))); break;
			case "tab": top.ActionBar.SelectTab (top.ActionBar.GetTabAt (int.Parse (words[1]))); break;
			case "menu": Menu (top, words.Length > 1 ? words[1] : null); break;
			case "dialog": DialogButton (line.Substring (6).Trim ()); break;
			case "gps": Gps (double.Parse (words[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse (Arg (words), System.Globalization.CultureInfo.InvariantCulture)); break;
			case "fling": Touch (top, 400, words.Length > 1 && words[1] == "up" ? 100 : 700); break;
			case "doubletap": Touch (top, 400, 400); Touch (top, 400, 400); break;
			case "back": Back (top); break;
			case "quit": Quit (); break;
			default: Print ("commands: screen, text <id> <value>, done <id>, click <id>, select <id> <n>, tab <n>, menu [<id>], dialog <button>, gps <lat> <lon>, fling up|down, doubletap, back, quit"); break;
			}
		}

		static string Arg (string[] words)
		{
			return words.Length > 2 ? words[2] : "";
		}

		T Find<T> (string[] words) where T : View
		{
			int id;
			View view = null;
			if (words.Length > 1 && _ids.TryGetValue ("id/" + words[1], out id))
				view = _dialogs.Count > 0 ? _dialogs.Last ().FindViewById (id) : Top.FindViewById<View> (id);
			if (view == null || !view.Enabled || view.Visibility != ViewStates.Visible || !(view is T))
			{
				Print ("no " + (view == null ? "" : "usable ") + "view " + (words.Length > 1 ? words[1] : ""));
				return null;
			}
			return (T)view;
		}

		static void Select (View view, int position)
		{
			if (view is Spinner)
				((Spinner)view).SetSelection (position);
			else if (view is ListView)
				((ListView)view).PerformItemClick (position);
			else if (view is NumberPicker)
				((NumberPicker)view).Value = position;
		}

		void Menu (Activity top, string idName)
		{
			top.OnMenuOpened (0, top.OptionsMenu);
			var items = top.OptionsMenu.Items;
			if (idName == null)
			{
				Print (string.Join ("\n", items.Select (i => ResourceName (i.ItemId) + " \"" + i.Title + "\"" + (i.Enabled ? "" : " disabled"))));
				return;
			}
			var item = items.FirstOrDefault (i => ResourceName (i.ItemId) == idName);
			if (item == null || !item.Enabled)
				Print ("no usable menu item " + idName);
			else
				top.OnOptionsItemSelected (item);
		}

		void DialogButton (string text)
		{
			var dialog = _dialogs.LastOrDefault () as AlertDialog;
			var button = dialog == null ? null : dialog.Buttons.Values.FirstOrDefault (b => b.Text == text) ?? dialog.Buttons.Values.FirstOrDefault (b => b.Text.StartsWith (text));
			if (button == null)
				Print ("no dialog button " + text);
			else
				button.PerformClick ();
		}

		void Gps (double latitude, double longitude)
		{
			foreach (var listener in LocationListeners.ToList ())
				listener.OnLocationChanged (new Location (LocationManager.GpsProvider) { Latitude = latitude, Longitude = longitude });
		}

		// A stroke of the finger from y0 to y1 in 100 ms on the first web page shown.
		void Touch (Activity top, float y0, float y1)
		{
			var view = Shown (top.Content).OfType<Android.Webkit.WebView> ().FirstOrDefault ();
			if (view == null)
			{
				Print ("no web page shown");
				return;
			}
			long now = Java.Lang.JavaSystem.CurrentTimeMillis ();
			// Only a down and an up event are sent, with none of the move events Android would
			// deliver between them during a real stroke.
			view.OnTouchEvent (new MotionEvent (MotionEventActions.Down, 200, y0, now));
			view.OnTouchEvent (new MotionEvent (MotionEventActions.Up, 200, y1, now + 100));
		}

		static IEnumerable<View> Shown (View view)
		{
			return view == null ? Enumerable.Empty<View> () : new[] { view }.Concat (view.Shown.SelectMany (Shown));
		}

		void Back (Activity top)
		{
			var dialog = _dialogs.LastOrDefault ();
			if (dialog != null && dialog.Cancelable)
				dialog.Dismiss ();
			else if (dialog == null)
				top.OnBackPressed ();
		}

		void Quit ()
		{
			foreach (var activity in _stack.AsEnumerable ().Reverse ().ToList ())
			{
				activity.OnPause ();
				activity.OnStop ();
				activity.OnDestroy ();
			}
			_stack.Clear ();
			Exit (0);
		}

		// What a person sees: title, tabs, the views of the shown tab (id, type, text, state) and the open dialogs.
		string Screen (Activity top)
		{
			var sb = new StringBuilder ();
			sb.AppendLine ("== " + (top.Window.Title != "" ? top.Window.Title : top.GetType ().Name) + " ==");
			var tabs = top.ActionBar.Tabs;
			if (tabs.Count > 0)
				sb.AppendLine ("tabs: " + string.Join (" | ", tabs.Select ((t, i) => i == top.ActionBar.SelectedNavigationIndex ? "[" + t.Text + "]" : t.Text)));
			Walk (top.Content, sb, "");
			foreach (var dialog in _dialogs)
			{
				var alert = dialog as AlertDialog;
				sb.AppendLine (("dialog " + dialog.Describe ()).TrimEnd ());
				foreach (var view in alert == null ? Enumerable.Empty<View> () : alert.Views.Where (v => !alert.Buttons.Values.Contains (v)))
					Walk (view, sb, "  ");
			}
			return sb.ToString ().TrimEnd ();
		}

		void Walk (View view, StringBuilder sb, string indent)
		{
			if (view == null)
				return;
			string name;
			var described = view.Describe ();
			if (!_names.TryGetValue (view.Id, out name))
				name = view.Id == Android.Resource.Id.Message ? "message" : null;
			if (name != null || (described != "" && described != "\"\""))
			{
				var state = (view.Enabled ? "" : " disabled") + (view.Visibility == ViewStates.Visible ? "" : " " + view.Visibility.ToString ().ToLowerInvariant ());
				sb.AppendLine ((indent + (name ?? "-") + " " + view.GetType ().Name + " " + described + state).TrimEnd ());
			}
			foreach (var child in view.Shown)
				Walk (child, sb, indent);
		}
	}

	static class Extensions
	{
		public static void Let<T> (this T value, Action<T> action) where T : class
		{
			if (value != null)
				action (value);
		}
	}
}
