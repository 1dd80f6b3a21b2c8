// Stand-in for Android.Webkit, Android.Bluetooth (loopback TCP), Android.Locations (one "gps" provider), Android.Media, Android.Net.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool BuiltInZoomControls { get; set; }

		public bool JavaScriptEnabled { get; set; }

		public int TextZoom { get; set; } = 100;

		/// <summary>
		/// Ignored in this stub; on Android this switches the WebView's zoom support.
		/// </summary>
		public void SetSupportZoom (bool support) { }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished (WebView view, string url) { }
	}

	public class WebView : View
	{
		WebViewClient _client = new WebViewClient ();
		string _html = "";

		public WebView (Context context) : base (context) { }

		public WebSettings Settings { get; } = new WebSettings ();

		public float Scale { get; private set; } = 1;

		internal bool AtBottom;

		public void SetWebViewClient (WebViewClient client) { _client = client; }

		public void SetInitialScale (int scaleInPercent) { Scale = scaleInPercent > 0 ? scaleInPercent / 100f : 1; }

		public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			_html = data ?? "";
			AtBottom = false;
			// Calls OnPageFinished synchronously before returning, unlike Android, where the page
			// loads asynchronously and the callback comes later.
			_client.OnPageFinished (this, baseUrl);
		}

		/// <summary>
		/// Neither call scrolls here: PageUp ignores top and PageDown only records bottom. On
		/// Android they move by half a page or to the end and report whether anything scrolled.
		/// </summary>
		public bool PageUp (bool top) { AtBottom = false; return true; }

		public bool PageDown (bool bottom) { AtBottom = bottom; return true; }

		// What a person reads on the page: the body's text without scripts, tags or entities.
		internal override string Describe ()
		{
			var text = Regex.Replace (_html, "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			text = Regex.Replace (text, "<br\\s*/?>|</(tr|p|div|footer|h\\d)>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace (text, "</t[dh]>", " ", RegexOptions.IgnoreCase);
			text = System.Net.WebUtility.HtmlDecode (Regex.Replace (Regex.Replace (text, "<!DOCTYPE[^>]*>|\r|\n(?=\n)", ""), "<[^>]*>", ""));
			var lines = text.Split ('\n').Select (l => l.Trim ()).Where (l => l != "");
			return string.Concat (lines.Select (l => "\n    " + l)) + (Background.HasValue ? "\n    (background " + Background + ")" : "");
		}
	}
}

namespace Android.Bluetooth
{
	public class BluetoothAdapter : Java.Lang.Object
	{
		public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

		/// <summary>
		/// Gives a new adapter on every read and never null, unlike Android, which gives one shared
		/// adapter or null without Bluetooth hardware.
		/// </summary>
		public static BluetoothAdapter DefaultAdapter { get { return new BluetoothAdapter (); } }

		/// <summary>
		/// Always true in this stub; on Android it reflects whether Bluetooth is switched on.
		/// </summary>
		public bool IsEnabled { get { return true; } }

		public ICollection<BluetoothDevice> BondedDevices { get { return Runner.Current.Paired.ToList (); } }

		public BluetoothDevice GetRemoteDevice (string address)
		{
			// Accepts any address string, unlike Android, which throws IllegalArgumentException
			// for a malformed one.
			return Runner.Current.Paired.FirstOrDefault (d => d.Address == address) ?? new BluetoothDevice (null, address, 0);
		}
	}

	public class BluetoothDevice : Java.Lang.Object
	{
		internal readonly int Port;

		internal BluetoothDevice (string name, string address, int port)
		{
			Name = name;
			Address = address;
			Port = port;
		}

		public string Name { get; private set; }

		public string Address { get; private set; }

		public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord (Java.Util.UUID uuid) { return new BluetoothSocket (this); }

		public BluetoothSocket CreateRfcommSocketToServiceRecord (Java.Util.UUID uuid) { return new BluetoothSocket (this); }
	}

	// An RFCOMM link to a paired device: a TCP connection to 127.0.0.1:<the device's port>.
	public class BluetoothSocket : Java.Lang.Object
	{
		readonly BluetoothDevice _device;
		TcpClient _client;
		RfcommStream _stream;

		internal BluetoothSocket (BluetoothDevice device) { _device = device; }

		public Stream InputStream { get { return Stream (); } }

		public Stream OutputStream { get { return Stream (); } }

		Stream Stream ()
		{
			if (_client == null)
				throw new Java.Lang.Exception ("IOException: socket not connected");
			return _stream ?? (_stream = new RfcommStream (_client.Client));
		}

		// As on Android, a read on a link that the device has closed throws IOException rather than returning 0.
		class RfcommStream : NetworkStream
		{
			public RfcommStream (Socket socket) : base (socket, false) { }

			public override int Read (byte[] buffer, int offset, int count) { return Closed (base.Read (buffer, offset, count), count); }

			public override int EndRead (IAsyncResult asyncResult) { return Closed (base.EndRead (asyncResult), 1); }

			static int Closed (int n, int count)
			{
				if (n == 0 && count > 0)
					throw new IOException ("bt socket closed, read return: -1");
				return n;
			}
		}

		public void Connect ()
		{
			try
			{
				if (_device.Port <= 0)
					throw new SocketException ((int)SocketError.HostNotFound);
				_client = new TcpClient ("127.0.0.1", _device.Port);
			}
			catch (SocketException e)
			{
				// Throws Java.Lang.Exception with an IOException message, where Android throws
				// Java.IO.IOException, so a handler catching only IOException misses it here.
				throw new Java.Lang.Exception ("IOException: read failed, socket might closed or timeout (" + e.Message + ")");
			}
		}

		public void Close ()
		{
			if (_client != null)
				_client.Close ();
			_client = null;
			_stream = null;
		}
	}
}

namespace Android.Locations
{
	public enum Accuracy { Fine = 1, Coarse = 2 }

	public enum Power { NoRequirement = 0 }

	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
		public Power PowerRequirement { get; set; }
		public bool AltitudeRequired { get; set; }
		public bool BearingRequired { get; set; }
		public bool SpeedRequired { get; set; }
		public bool CostAllowed { get; set; }
	}

	public class Location : Java.Lang.Object
	{
		public Location (string provider) { Provider = provider; }

		public string Provider { get; private set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public float Speed { get; set; }
		public float Bearing { get; set; }
	}

	public interface ILocationListener
	{
		void OnLocationChanged (Location location);
		void OnProviderDisabled (string provider);
		void OnProviderEnabled (string provider);
		void OnStatusChanged (string provider, Availability status, Android.OS.Bundle extras);
	}

	public class GpsStatus : Java.Lang.Object { }

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		/// <summary>
		/// Returns gps whatever the criteria or enabledOnly, whereas Android filters providers by
		/// both.
		/// </summary>
		public IList<string> GetProviders (Criteria criteria, bool enabledOnly) { return new List<string> { GpsProvider }; }

		public void RequestLocationUpdates (string provider, long minTime, float minDistance, ILocationListener listener)
		{
			// minTime, minDistance and provider are ignored here; Android honours them when
			// delivering updates.
			Runner.Current.LocationListeners.Add (listener);
		}

		public void RemoveUpdates (ILocationListener listener)
		{
			Runner.Current.LocationListeners.Remove (listener);
		}

		public GpsStatus GetGpsStatus (GpsStatus status) { return status ?? new GpsStatus (); }
	}

	public class Address : Java.Lang.Object
	{
		public string Thoroughfare { get; set; }
		public string SubThoroughfare { get; set; }
		public string Locality { get; set; }
	}

	// Finds the addresses nearest the position in the runner's address list; none when it was given no list.
	public class Geocoder : Java.Lang.Object
	{
		public Geocoder (Context context) { }

		public IList<Address> GetFromLocation (double latitude, double longitude, int maxResults)
		{
			string file = Runner.Current.AddressFile;
			if (file == null)
				return new List<Address> ();
			double scale = Math.Cos (latitude * Math.PI / 180);
			return File.ReadAllLines (file).Select (line => line.Split (';')).Where (f => f.Length == 5)
				.OrderBy (f => Math.Pow (double.Parse (f[0], CultureInfo.InvariantCulture) - latitude, 2)
					+ Math.Pow ((double.Parse (f[1], CultureInfo.InvariantCulture) - longitude) * scale, 2))
				.Take (maxResults).Select (f => new Address { Thoroughfare = f[2], SubThoroughfare = f[3], Locality = f[4] }).ToList ();
		}
	}
}

namespace Android.Media
{
	// The device has no speaker: a sound is only checked to exist.
	public class MediaPlayer : Java.Lang.Object
	{
		public static MediaPlayer Create (Context context, int resid)
		{
			var name = Runner.Current.ResourceName (resid);
			return Runner.Current.HasFile ("res/raw/" + name + ".") ? new MediaPlayer () : null;
		}

		/// <summary>
		/// Plays nothing, unlike Android.
		/// </summary>
		public void Start () { }
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _uri;

		Uri (string uri) { _uri = uri; }

		public static Uri Parse (string uriString) { return new Uri (uriString); }

		public static Uri FromFile (Java.IO.File file) { return new Uri ("file://" + file.AbsolutePath); }

		public override string ToString () { return _uri; }
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInterface Interface;

		public bool IsConnected { get { return Interface.OperationalStatus == OperationalStatus.Up; } }

		public string TypeName { get { return Interface.NetworkInterfaceType.ToString ().ToUpperInvariant (); } }

		public string ExtraInfo { get { return Interface.Name; } }
	}

	// The host's own network: the first interface that is up and is not the loopback.
	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo
		{
			get
			{
				var nic = NetworkInterface.GetAllNetworkInterfaces ().FirstOrDefault (n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
				return nic == null ? null : new NetworkInfo { Interface = nic };
			}
		}
	}
}
