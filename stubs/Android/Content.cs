// Stand-in for Android.Content(.PM, .Res): context, intents, shared preferences kept in files, the app's resources and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LocationService = "location";
		public const string NotificationService = "notification";

		public Res.Resources Resources { get { return Runner.Current.Resources; } }

		public Res.AssetManager Assets { get { return Runner.Current.Assets; } }

		public PM.PackageManager PackageManager { get { return new PM.PackageManager (); } }

		public string PackageName { get { return Runner.Current.PackageName; } }

		public Context ApplicationContext { get { return Android.App.Application.Context; } }

		public Java.Lang.Object GetSystemService (string name)
		{
			return Runner.Current.GetSystemService (name);
		}

		public string GetText (int resId)
		{
			return Resources.GetText (resId);
		}

		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			return new SharedPreferences (Path.Combine (Runner.Current.DataDir, "shared_prefs", name + ".xml"));
		}

		public virtual void SetTheme (int resid) { }

		/// <summary>
		/// This only logs the intent, so even an activity of the app itself is not launched, unlike
		/// on Android and unlike StartActivityForResult here.
		/// </summary>
		public virtual void StartActivity (Intent intent)
		{
			Runner.Current.Event ("intent", intent.ToString ());
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryDefault = "android.intent.category.DEFAULT";

		internal Type ActivityType;
		string _action, _type, _component;
		Android.Net.Uri _data;
		readonly List<string> _categories = new List<string> ();
		ActivityFlags _flags;

		public Intent () { }

		public Intent (string action) { _action = action; }

		public Intent (string action, Android.Net.Uri uri) { _action = action; _data = uri; }

		public Intent (Context context, Type type) { ActivityType = type; }

		public Android.OS.Bundle Extras { get; private set; }

		public Intent SetFlags (ActivityFlags flags) { _flags = flags; return this; }

		public Intent AddFlags (ActivityFlags flags) { _flags |= flags; return this; }

		public Intent PutExtras (Android.OS.Bundle extras)
		{
			foreach (var pair in extras.Values)
				Bundle ().Values[pair.Key] = pair.Value;
			return this;
		}

		public Intent PutExtra (string name, string value) { Bundle ().PutString (name, value); return this; }

		public Intent AddCategory (string category) { _categories.Add (category); return this; }

		public Intent SetAction (string action) { _action = action; return this; }

		public Intent SetType (string type) { _type = type; return this; }

		public Intent SetComponent (ComponentName component) { _component = component.ToString (); return this; }

		public Intent SetDataAndType (Android.Net.Uri data, string type) { _data = data; _type = type; return this; }

		Android.OS.Bundle Bundle ()
		{
			return Extras ?? (Extras = new Android.OS.Bundle ());
		}

		public override string ToString ()
		{
			var parts = new List<string> ();
			if (_action != null) parts.Add (_action);
			if (ActivityType != null) parts.Add (ActivityType.FullName);
			if (_data != null) parts.Add (_data.ToString ());
			if (_type != null) parts.Add ("type=" + _type);
			if (_component != null) parts.Add (_component);
			parts.AddRange (_categories);
			if (_flags != 0) parts.Add ("flags=" + _flags);
			if (Extras != null) parts.AddRange (Extras.Values.Select (p => p.Key + "=" + p.Value));
			return string.Join (" ", parts);
		}
	}

	public class ComponentName : Java.Lang.Object
	{
		readonly string _name;

		public ComponentName (string pkg, string cls) { _name = pkg + "/" + cls; }

		public override string ToString () { return _name; }
	}

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000, PreviousIsTop = 0x01000000 }

	public enum FileCreationMode { Private = 0 }

	public interface ISharedPreferences
	{
		bool Contains (string key);
		string GetString (string key, string defValue);
		long GetLong (string key, long defValue);
		int GetInt (string key, int defValue);
		bool GetBoolean (string key, bool defValue);
		ISharedPreferencesEditor Edit ();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString (string key, string value);
		ISharedPreferencesEditor PutLong (string key, long value);
		ISharedPreferencesEditor PutInt (string key, int value);
		ISharedPreferencesEditor PutBoolean (string key, bool value);
		bool Commit ();
	}

	// Values are kept as text in <data>/shared_prefs/<name>.xml: <map><entry name="key">value</entry></map>.
	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		static readonly object Lock = new object ();
		readonly string _file;
		readonly Dictionary<string, string> _edits = new Dictionary<string, string> ();

		public SharedPreferences (string file) { _file = file; }

		internal static Dictionary<string, string> Read (string file)
		{
			lock (Lock)
			{
				if (!File.Exists (file))
					return new Dictionary<string, string> ();
				return XDocument.Load (file).Root.Elements ("entry").ToDictionary (e => (string)e.Attribute ("name"), e => e.Value);
			}
		}

		internal static void Write (string file, Dictionary<string, string> values)
		{
			lock (Lock)
			{
				Directory.CreateDirectory (Path.GetDirectoryName (file));
				new XElement ("map", values.Select (p => new XElement ("entry", new XAttribute ("name", p.Key), p.Value))).Save (file);
			}
		}

		/// <summary>
		/// The file is read again on every lookup, whereas Android keeps the values in memory after
		/// the first load.
		/// </summary>
		string Get (string key)
		{
			string value;
			return Read (_file).TryGetValue (key, out value) ? value : null;
		}

		public bool Contains (string key) { return Get (key) != null; }

		public string GetString (string key, string defValue) { return Get (key) ?? defValue; }

		/// <summary>
		/// Every value is kept as text and parsed on read, so a key put as a string can be read
		/// with GetInt. Android throws ClassCastException when the stored type differs.
		/// </summary>
		public long GetLong (string key, long defValue) { var v = Get (key); return v != null ? long.Parse (v) : defValue; }

		public int GetInt (string key, int defValue) { var v = Get (key); return v != null ? int.Parse (v) : defValue; }

		public bool GetBoolean (string key, bool defValue) { var v = Get (key); return v != null ? bool.Parse (v) : defValue; }

		public ISharedPreferencesEditor Edit () { return new SharedPreferences (_file); }

		ISharedPreferencesEditor Put (string key, object value)
		{
			_edits[key] = value == null ? null : Convert.ToString (value, System.Globalization.CultureInfo.InvariantCulture);
			return this;
		}

		public ISharedPreferencesEditor PutString (string key, string value) { return Put (key, value); }

		public ISharedPreferencesEditor PutLong (string key, long value) { return Put (key, value); }

		public ISharedPreferencesEditor PutInt (string key, int value) { return Put (key, value); }

		public ISharedPreferencesEditor PutBoolean (string key, bool value) { return Put (key, value); }

		public bool Commit ()
		{
			lock (Lock)
			{
				var values = Read (_file);
				foreach (var edit in _edits)
				{
					if (edit.Value == null)
						values.Remove (edit.Key);
					else
						values[edit.Key] = edit.Value;
				}
				Write (_file, values);
			}
			return true;
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

	public enum LaunchMode { Multiple = 0, SingleInstance = 3 }

	public enum PackageInfoFlags { None = 0 }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName;
	}

	public class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			// Android throws PackageManager.NameNotFoundException; here it is a plain
			// Java.Lang.Exception that carries that name in its message.
			if (packageName != Runner.Current.PackageName)
				throw new Java.Lang.Exception ("NameNotFoundException: " + packageName);
			var version = Runner.Current.AppAssembly.GetName ().Version;
			return new PackageInfo { VersionName = version.Major + "." + version.Minor };
		}

		// Only the app itself is installed on the stand-in device.
		public Intent GetLaunchIntentForPackage (string packageName)
		{
			return packageName == Runner.Current.PackageName ? new Intent (Android.App.Application.Context, Runner.Current.LauncherType) : null;
		}
	}
}

namespace Android.Content.Res
{
	public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

	public class Configuration : Java.Lang.Object
	{
		/// <summary>
		/// Orientation is always Landscape, and a new Configuration is made on each read, where
		/// Android reports the device's current state.
		/// </summary>
		public Orientation Orientation = Orientation.Landscape;

		public Java.Util.Locale Locale { get { return Java.Util.Locale.Default; } }
	}

	public class Resources : Java.Lang.Object
	{
		public Configuration Configuration { get { return new Configuration (); } }

		public Android.Util.DisplayMetrics DisplayMetrics { get { return new Android.Util.DisplayMetrics (); } }

		public string GetText (int id)
		{
			string text;
			if (!Runner.Current.Strings.TryGetValue (Runner.Current.ResourceName (id), out text))
				throw new Java.Lang.Exception (string.Format ("Resources$NotFoundException: String resource ID #0x{0:x}", id));
			return text;
		}

		internal string[] GetStringArray (int id)
		{
			string[] items;
			if (!Runner.Current.Arrays.TryGetValue (Runner.Current.ResourceName (id), out items))
				throw new Java.Lang.Exception (string.Format ("Resources$NotFoundException: Array resource ID #0x{0:x}", id));
			return items;
		}
	}

	public class AssetManager : Java.Lang.Object
	{
		public Stream Open (string fileName)
		{
			var stream = Runner.Current.OpenFile ("assets/" + fileName);
			if (stream == null)
				throw new Java.Lang.Exception ("FileNotFoundException: " + fileName);
			return stream;
		}
	}
}
