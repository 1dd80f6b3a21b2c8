// Stand-in for Android.OS, Android.Util, Android.Graphics, Android.Runtime, the platform Android.Resource ids and import-only namespaces.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.OS
{
	public interface IBinder { }

	public class Binder : Java.Lang.Object, IBinder { }

	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object> ();

		public void PutInt (string key, int value) { Values[key] = value; }

		public void PutString (string key, string value) { Values[key] = value; }

		public string GetString (string key)
		{
			object value;
			return Values.TryGetValue (key, out value) ? value as string : null;
		}
	}

	public static class Environment
	{
		public static Java.IO.File ExternalStorageDirectory
		{
			// A folder under the Runner's data directory stands for the device's external storage.
			get { return new Java.IO.File (Android.Runtime.Runner.Current.SdCard); }
		}
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static int Info (string tag, string msg) { return Write ("I", tag, msg); }

		public static int Error (string tag, string msg) { return Write ("E", tag, msg); }

		static int Write (string level, string tag, string msg)
		{
			// Writes to standard error and returns 0, where Android's Log returns the number of
			// bytes written.
			Console.Error.WriteLine ("{0}/{1}: {2}", level, tag, msg);
			return 0;
		}
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// These are fixed values of 1280 by 800 pixels at 160 dpi, not the real screen's.
		/// </summary>
		public int WidthPixels = 1280;
		public int HeightPixels = 800;
		public float Xdpi = 160;
		public float Ydpi = 160;
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
}

namespace Android.Graphics
{
	public struct Color
	{
		public byte A, R, G, B;

		public Color (int r, int g, int b) { A = 255; R = (byte)r; G = (byte)g; B = (byte)b; }

		public static Color White { get { return new Color (255, 255, 255); } }
		public static Color Black { get { return new Color (0, 0, 0); } }
		public static Color LightYellow { get { return new Color (255, 255, 224); } }
		public static Color LightGreen { get { return new Color (144, 238, 144); } }
		public static Color Orange { get { return new Color (255, 165, 0); } }
		public static Color Red { get { return new Color (255, 0, 0); } }
		public static Color Yellow { get { return new Color (255, 255, 0); } }
		public static Color Green { get { return new Color (0, 128, 0); } }
		public static Color DarkSeaGreen { get { return new Color (143, 188, 143); } }
		public static Color OrangeRed { get { return new Color (255, 69, 0); } }
		public static Color Blue { get { return new Color (0, 0, 255); } }

		public static bool operator == (Color a, Color b) { return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B; }

		public static bool operator != (Color a, Color b) { return !(a == b); }

		public override bool Equals (object o) { return o is Color && (Color)o == this; }

		public override int GetHashCode () { return (A << 24) | (R << 16) | (G << 8) | B; }

		public override string ToString () { return string.Format ("#{0:X2}{1:X2}{2:X2}", R, G, B); }
	}

	public enum TypefaceStyle { Normal = 0, Bold = 1 }

	public class Typeface : Java.Lang.Object
	{
		public static Typeface CreateFromAsset (Android.Content.Res.AssetManager mgr, string path)
		{
			// Only checks that the asset opens; the returned Typeface holds no font, unlike
			// Android's.
			using (mgr.Open (path))
				return new Typeface ();
		}
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues () { }
	}
}

namespace Android
{
	public static class Resource
	{
		public static class Style { public const int ThemeHolo = 0x01000001; }

		public static class Layout
		{
			public const int SimpleSpinnerItem = 0x01000002;
			public const int SimpleSpinnerDropDownItem = 0x01000003;
		}

		public static class Id { public const int Message = 0x01000004; }
	}
}

namespace Android.Preferences { public static class PreferenceManager { } }

namespace Android.Database { public interface ICursor { } }

namespace Android.Database.Sqlite { public class SQLiteDatabase { } }

namespace Android.Net.Http { public class AndroidHttpClient { } }

namespace System.IO
{
	public static class AndroidExtensions
	{
		public static bool IsDataAvailable (this Stream stream)
		{
			var net = stream as System.Net.Sockets.NetworkStream;
			return net != null ? net.DataAvailable : stream.CanSeek && stream.Position < stream.Length;
		}
	}
}
