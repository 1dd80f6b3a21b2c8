// Stand-in for the Java.* bindings of Mono.Android: Java.Lang, Java.Util, Java.IO.
using System;

namespace Java.Lang
{
	public class Object
	{
		readonly object _value;

		public Object () { }

		internal Object (object value) { _value = value; }

		public override string ToString ()
		{
			return _value != null ? _value.ToString () : base.ToString ();
		}
	}

	public class Exception : System.Exception
	{
		public Exception () { }

		public Exception (string message) : base (message) { }

		public void PrintStackTrace ()
		{
			Console.Error.WriteLine (this);
		}
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis ()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		}

		public static void Exit (int status)
		{
			// This ends only the Runner, with this status, instead of the whole process as Java's
			// System.exit does.
			Android.Runtime.Runner.Current.Exit (status);
		}
	}
}

namespace Java.Util
{
	public class UUID : Java.Lang.Object
	{
		readonly Guid _guid;

		UUID (Guid guid) { _guid = guid; }

		public static UUID FromString (string uuid)
		{
			return new UUID (Guid.Parse (uuid));
		}

		public override string ToString ()
		{
			return _guid.ToString ();
		}
	}

	public class Locale : Java.Lang.Object
	{
		public static Locale Default { get { return new Locale (); } }

		public override string ToString ()
		{
			return System.Globalization.CultureInfo.CurrentCulture.Name.Replace ('-', '_');
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string _path;

		public File (string path) { _path = path; }

		public string AbsolutePath { get { return System.IO.Path.GetFullPath (_path); } }

		public override string ToString ()
		{
			return _path;
		}
	}
}
