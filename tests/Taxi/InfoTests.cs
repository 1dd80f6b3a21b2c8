using System.IO;
using driverApp;
using TaxiServers;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// The info tab (zone names from the web API, counts from the dispatch server), the zones and tariffs fetch, the update check and test update.
	[Collection ("taxi start")]
	public class InfoTests : JobSession
	{
		// How often the app fetched the zones and the tariffs whole (mini=True) since the last call.
		string Fetched ()
		{
			int zones = 0, tariffs = 0;
			string request;
			// A 300 ms wait with no request returns null. This drains every request made since the
			// last call.
			while ((request = Web.WaitFor ("GET ", 300)) != null)
			{
				if (request.EndsWith ("&mini=True"))
				{
					zones += request.Contains ("/getzones.php") ? 1 : 0;
					tariffs += request.Contains ("/gettariffs.php") ? 1 : 0;
				}
			}
			return "zones " + zones + ", tariffs " + tariffs;
		}

		void LoginAgain ()
		{
			Run ("tab 0");
			Run ("click buttonAuthenticate");
			Login ();
		}

		[Fact]
		public void ShowsZonesWithTheirNamesAndCounts ()
		{
			Start ();
			Login ();
			Run ("tab 3");
			Run ("select SpinnerTimeScale 6");
			// The app's request has to arrive before the answer is sent.
			Assert.NotNull (Ttds.WaitFor ("05;;101;;90;;1"));
			Ttds.Send ("S5;;12:2:3 bilar;;14:0:1 bil;;21:1:0;;");
			// The names come from the web zones. The counts come from each zone:count:text field
			// of the S5 line.
			Screen ("    0: [12] Centrum | 2 | 3 bilar\n    1: [14] Södermalm | 0 | 1 bil\n    2: [21] Arlanda | 1 | 0\n");
		}

		// Zones are fetched at every login and again when their md5 changed; tariffs whenever theirs is not the zones' md5.
		[Fact]
		public void FetchesZonesWhenTheirMd5ChangedAndTariffsAtEachLogin ()
		{
			Start ();
			Login ();
			Assert.Equal ("zones 2, tariffs 1", Fetched ());
			LoginAgain ();
			Assert.Equal ("zones 1, tariffs 1", Fetched ());
			string path = Path.Combine (Dir, "web", "zones.json");
			// Prefixing every name with "Ny " changes the file, so the zones' md5 changes.
			File.WriteAllText (path, File.ReadAllText (path).Replace ("\"name\":\"", "\"name\":\"Ny "));
			LoginAgain ();
			Assert.Equal ("zones 2, tariffs 1", Fetched ());
		}

		// tariffs.txt on the sdcard can't be written (here a folder of that name): the fetch fails with the error shown
		[Fact]
		public void ATariffsFileThatCantBeWrittenIsAnErrorOfTheFetch ()
		{
			// A folder with the file's name makes the write fail.
			Directory.CreateDirectory (Path.Combine (Dir, "app", "sdcard", "tariffs.txt"));
			Start ();
			Login ();
			// The exception type differs between platforms.
			Assert.Matches ("toast: System\\.(UnauthorizedAccess|IO)Exception: .*tariffs\\.txt", App.Transcript);
		}

		[Fact]
		public void ToastsANewerVersionAndDownloadsTheTestUpdate ()
		{
			Start ();
			Assert.True (WaitFor ("toast: A new version is available on google play 2,00"), App.Transcript);
			Run ("menu action_test_update");
			Assert.True (WaitFor ("exit: 0"), App.Transcript);
			string apk = Path.Combine (Dir, "app", "sdcard", "download", "driverAppTest.apk");
			Assert.Contains ("intent: android.intent.action.VIEW file://" + apk + " type=application/vnd.android.package-archive", App.Transcript);
			Assert.Equal (File.ReadAllBytes (Path.Combine (Dir, "web", "update.apk")), File.ReadAllBytes (apk));
		}

		[Fact]
		public void StaysQuietWhenTheStoreHasTheInstalledVersion ()
		{
			var version = typeof (MainActivity).Assembly.GetName ().Version;
			string folder = Directory.CreateDirectory (Path.Combine (Dir, "store")).FullName;
			// Minor is padded to two digits, so version 2.5 is written as "2.05".
			File.WriteAllText (Path.Combine (folder, "version.txt"), version.Major + "." + version.Minor.ToString ("00"));
			var store = new WebApiServer (folder);
			store.Start ();
			Start ("--pref", "UpdateCheckUrl=http://127.0.0.1:" + store.Port + "/store/apps/details?id=driverApp.driverApp");
			Assert.NotNull (store.WaitFor ("GET /store/apps/details"));
			// For 3000 ms, the whole transcript is watched for the toast.
			Assert.False (WaitFor ("A new version", 0, 3000));
			store.Stop ();
		}
	}
}
