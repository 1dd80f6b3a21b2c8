/*
 * Defines the taxi start collection with parallel runs turned off, and tests the app started with
 * no server: the login tab and its check for missing fields, the menu toggles and actions, and
 * quitting with Back or Exit. Each test starts with StartOffline, so the first event is the
 * network toast.
 */
using System.Linq;
using driverApp;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// The runner sets the process's working folder (where the app's database lands): run alone.
	[CollectionDefinition ("taxi start", DisableParallelization = true)]
	public class TaxiStartCollection { }

	// The taxi app started as a person starts it, on the Android stand-in's runner, with no server running.
	[Collection ("taxi start")]
	public class StartTests : TaxiSession
	{
		[Fact]
		public void ShowsTheLoginTabAndLogsInOnlyWithEveryField ()
		{
			StartOffline ();
			// The first event is the network toast, naming a network or reporting that there is
			// none.
			Assert.Matches ("^toast: (Nätverk: .+|Inget nätverk!)$", App.Events[0]);

			string screen = Run ("screen");
			Assert.Contains ("tabs: [Start] | Bokning | Historik", screen);
			foreach (var field in new[] { "editTextCar", "editTextDriver", "editTextPassword", "editTextSystemId" })
				Assert.Contains (field + " EditText \"\"", screen);
			Assert.Contains ("spinnerPrinter Spinner sel=0 [Ingen | Bluetooth-skrivare | Digitax F1]", screen);
			Assert.Contains ("buttonAuthenticate Button \"Login\"", screen);
			Assert.Contains ("buttonEmpty Button", screen);

			Run ("text editTextCar 880");
			Run ("text editTextDriver 12");
			Run ("text editTextSystemId 1234567");
			// Without a password the login stops with Uppgifter saknas, and the button and the
			// typed fields stay as they were.
			Assert.Contains ("toast: Uppgifter saknas!", Run ("click buttonAuthenticate"));
			screen = Run ("screen");
			Assert.Contains ("buttonAuthenticate Button \"Login\"\n", screen);
			Assert.Contains ("editTextCar EditText \"880\"\n", screen);
		}

		[Fact]
		public void MenuWorksOfflineAndExitQuits ()
		{
			// The preferences preset the car and the system id before the app starts.
			StartOffline ("--pref", "Car=880", "--pref", "SystemId=1234567");
			Run ("menu action_show_clock");
			Run ("menu action_show_dark");
			string menu = Run ("menu");
			Assert.Contains ("action_show_clock \"Dölj klocka\"", menu);
			Assert.Contains ("action_show_dark \"Ljus bakgrund\"", menu);

			// A preset system id is shown disabled until the parameters menu makes it editable.
			Assert.Contains ("editTextSystemId EditText \"1234567\" disabled", Run ("tab 0") + Run ("screen"));
			string screen = Run ("menu parameters") + Run ("screen");
			Assert.Contains ("tabs: [Start]", screen);
			Assert.Contains ("editTextSystemId EditText \"1234567\"\n", screen);

			BookingRepository.Insert (new Booking { Id = "8801", PassId = "7", Date = "2026-12-10 10:00", Text = "x", StartDate = "", EndDate = "" });
			Assert.Single (BookingRepository.RetrieveHistoryList ());
			Assert.Contains ("dialog: \"Rensa historik\" [Ja] [Nej]", Run ("menu clear_history"));
			// Answering Ja in the confirm dialog clears the history that the insert above created.
			Assert.Contains ("toast: Historiken är rensad", Run ("dialog Ja"));
			Assert.Empty (BookingRepository.RetrieveHistoryList ());

			Run ("menu exit");
			Assert.True (App.HasEnded);
			// Exit ends the app, and its last event is an exit code of 0.
			Assert.Equal ("exit: 0", App.Events.Last ());
		}

		[Fact]
		public void TwoBacksWithinTwoSecondsQuit ()
		{
			StartOffline ();
			Run ("tab 2");
			// The first Back from tab 2 returns to the Start tab and shows the toast instead of
			// quitting.
			Assert.Contains ("toast: Tryck bakåt igen för att avsluta", Run ("back") + Run ("screen"));
			Assert.Contains ("tabs: [Start]", App.Transcript);
			Assert.False (App.HasEnded);
			Run ("back");
			// A second Back right after the first one ends the app.
			Assert.True (App.HasEnded);
		}
	}
}
