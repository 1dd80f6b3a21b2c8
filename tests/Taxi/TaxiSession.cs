using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Runtime;
using driverApp;
using TaxiServers;

namespace DriverApp.Tests.Taxi
{
	// The taxi app started on the runner with the TTDS and web API stand-ins on loopback, as the README starts them.
	public class TaxiSession : IDisposable
	{
		/// <summary>
		/// Each session gets its own temporary folder, deleted in Dispose.
		/// </summary>
		protected readonly string Dir = Directory.CreateTempSubdirectory ("taxi").FullName;
		/// <summary>
		/// Recorded because the runner changes the process's working folder; Dispose puts it back.
		/// </summary>
		readonly string _cwd = Directory.GetCurrentDirectory ();
		protected TtdsServer Ttds;
		protected WebApiServer Web;
		protected Runner App;

		protected static string RepoFile (string path)
		{
			var dir = new DirectoryInfo (AppContext.BaseDirectory);
			// Walks up from the test binaries to the folder holding DriverApp.sln. With no such
			// folder, dir becomes null and the loop throws.
			while (!File.Exists (Path.Combine (dir.FullName, "DriverApp.sln")))
				dir = dir.Parent;
			return Path.Combine (dir.FullName, path);
		}

		// Starts the stand-ins and the app; args are more runner options (--pref Key=Value, --paired Name=Address=Port).
		protected void Start (params string[] args)
		{
			string web = Path.Combine (Dir, "web");
			Directory.CreateDirectory (web);
			// The stub files are copied so that editing config.txt below leaves the repository's
			// copy untouched.
			foreach (var f in Directory.GetFiles (RepoFile ("stubs/TaxiServers/web")))
				File.Copy (f, Path.Combine (web, Path.GetFileName (f)));
			Ttds = new TtdsServer (Path.Combine (web, "drivers.txt"));
			Ttds.Start ();
			var config = File.ReadAllLines (Path.Combine (web, "config.txt"));
			// The seventh line of config.txt gets the TTDS port minus one (port 5001 gives
			// "5000"). It is written before WebApiServer reads the folder.
			config[6] = (Ttds.Port - 1).ToString ();
			File.WriteAllLines (Path.Combine (web, "config.txt"), config);
			Web = new WebApiServer (web);
			Web.Start ();
			string url = "http://127.0.0.1:" + Web.Port;
			Launch (new[] { "--addresses", RepoFile ("stubs/Android/addresses.txt"), "--pref", "WebServer=" + url,
				"--pref", "UpdateCheckUrl=" + url + "/store/apps/details?id=driverApp.driverApp",
				"--pref", "UpdateUrl=" + url + "/dl/android/driverApp.test.apk" }.Concat (args));
		}

		// Starts the app with no server running: its web addresses point at a closed port.
		protected void StartOffline (params string[] args)
		{
			Launch (new[] { "--pref", "WebServer=http://127.0.0.1:1", "--pref", "UpdateCheckUrl=http://127.0.0.1:1/" }.Concat (args));
		}

		// Starts the app on the runner with its data folder in Dir/app.
		void Launch (IEnumerable<string> args)
		{
			// The app's data, including its database, lives under Dir/app and goes when Dir is
			// deleted.
			App = Runner.FromArgs (new[] { "--data", Path.Combine (Dir, "app") }.Concat (args).ToArray (), TextWriter.Null);
			App.Start (typeof (MainActivity));
		}

		// An order line (T3) as the dispatch server sends it: 36 fields; [1] id, [4] order time, [16] price, [17] payment,
		// [18..21] pickup and delivery position, [28] ftj flag (3 = Planet line), [29] pass, [30] tur, [32] message, [35] car.
		protected static string Order (string id, string car = "101", long ftj = 0, string pass = "1", string time = "2026-12-10 10:00",
			string price = "250.00", string payment = "1", string text = "Storgatan 1 - Centralen", string message = "0")
		{
			// Unset fields stay empty. The id goes out as "T" + id, and [3] is "55" + id, e.g.
			// Beställningsnr 554711 for 4711.
			var f = Enumerable.Repeat ("", 36).ToArray ();
			f[0] = "T3"; f[1] = "T" + id; f[3] = "55" + id; f[4] = time; f[7] = time; f[8] = "Ring på"; f[9] = "Kund 1";
			f[13] = text; f[15] = "Hämtning"; f[16] = price; f[17] = payment;
			f[18] = "59.3293"; f[19] = "18.0686"; f[20] = "59.3300"; f[21] = "18.0580";
			f[28] = ftj.ToString (); f[29] = pass; f[30] = "1"; f[32] = message; f[35] = car;
			return string.Join (";;", f);
		}

		// Types a line; returns what the app printed meanwhile.
		protected string Run (string line)
		{
			int start = App.Transcript.Length;
			App.Run (line);
			// Only what was printed while this line ran is returned.
			return App.Transcript.Substring (start);
		}

		// Waits until the app has printed text (after the transcript position from), as the app's timer runs.
		protected bool WaitFor (string text, int from = 0, int timeoutMs = 15000)
		{
			var clock = Stopwatch.StartNew ();
			// Searches ordinally from position from. It stops early with false once the app has
			// ended, since nothing more will be printed.
			while (App.Transcript.IndexOf (text, from, StringComparison.Ordinal) < 0)
			{
				if (clock.ElapsedMilliseconds > timeoutMs || App.HasEnded)
					return false;
				Thread.Sleep (100);
			}
			return true;
		}

		// Logs a car and driver of drivers.txt in through the login tab, as a person does; waits unless the password is 9999.
		protected void Login (string password = "1234", string car = "101", string driver = "7")
		{
			Run ("text editTextCar " + car);
			Run ("text editTextDriver " + driver);
			Run ("text editTextPassword " + password);
			Run ("text editTextSystemId 1000123");
			int from = App.Transcript.Length;
			Run ("click buttonAuthenticate");
			// With password 9999 no "Login Ok!" is awaited.
			if (password != "9999" && !WaitFor ("toast: Login Ok!", from))
				throw new TimeoutException ("no login\n" + App.Transcript);
		}

		public virtual void Dispose ()
		{
			// The app is quit before its servers stop.
			if (App != null)
				App.Run ("quit");
			Ttds?.Stop ();
			Web?.Stop ();
			// The working folder is restored before the delete, so Dir is not the process's
			// working folder while it is removed.
			Directory.SetCurrentDirectory (_cwd);
			Directory.Delete (Dir, true);
		}
	}
}
