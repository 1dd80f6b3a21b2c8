/*
 * Tests accept orders through AcceptOrder, press the booking tab's buttons and dialogs, and check
 * the TTDS lines and VIEW intents that result, as well as browsing and the history tab.
 */
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// The booking tab's jobs: Planet's next node and node navigation, navigation to pickup or delivery, browsing, history.
	[Collection ("taxi start")]
	public class NavigationTests : JobSession
	{
		[Fact]
		public void PlanetLineAsksForTheNextNodeAndNavigatesToTheNodeThatTheServerLocates ()
		{
			Start ();
			Login ();
			// An ftj flag of 3 makes this a Planet line, so Start/End asks the server for the next
			// node and disables its button.
			AcceptOrder ("1001", ftj: 3, pass: "2");
			Run ("click buttonStartEnd");
			Assert.NotNull (Ttds.WaitFor ("PL;;101;;4000"));
			Assert.Contains ("buttonStartEnd Button \"Nästa nod\" disabled", Run ("screen"));

			// Navigate offers a node picker from 1 to 50.
			Assert.Contains ("numberPickerNodeId NumberPicker 1 (1..50)", Run ("click buttonNavigate") + Run ("screen"));
			Run ("select numberPickerNodeId 5");
			Run ("dialog Navigera");
			// Choosing node 5 sends 5020 with the order id and the node.
			Assert.NotNull (Ttds.WaitFor ("PL;;101;;5020;;1001;;5"));
			int from = App.Transcript.Length;
			Ttds.Send ("PX;;59.3400;;18.0500");
			// The server's PX position opens navigation with trailing zeros dropped, so 59.3400
			// becomes 59.34.
			Assert.True (WaitFor ("intent: android.intent.action.VIEW google.navigation:q=59.34,18.05", from), App.Transcript);

			Run ("gps 59.3 18.1");
			Run ("click buttonNavigate");
			// The Google button opens a geo intent at the typed position.
			Assert.Contains ("intent: android.intent.action.VIEW geo:59.3,18.1", Run ("click buttonNavigateGoogle"));
		}

		[Fact]
		public void OrderNavigatesToPickupOrDeliveryAndTheMenuAsksForTheNextNode ()
		{
			Start ();
			Login ();
			AcceptOrder ("1002");
			Assert.Contains ("dialog: \"Navigera\" [Till lämning] [Till hämtning]", Run ("click buttonNavigate"));
			// Pickup uses the order's fields 18 and 19.
			Assert.Contains ("intent: android.intent.action.VIEW google.navigation:q=59.3293,18.0686", Run ("dialog Till hämtning"));
			Run ("click buttonNavigate");
			// Delivery uses fields 20 and 21, and 59.3300,18.0580 is printed as 59.33,18.058.
			Assert.Contains ("intent: android.intent.action.VIEW google.navigation:q=59.33,18.058", Run ("dialog Till lämning"));

			// After a double tap, Start/End sends the next-node request for an ordinary order as
			// well.
			Run ("doubletap");
			Run ("click buttonStartEnd");
			Assert.NotNull (Ttds.WaitFor ("PL;;101;;4000"));
		}

		[Fact]
		public void BrowsesThePassWithButtonsAndFlingsAndFindsItInTheHistory ()
		{
			Start ();
			Login ();
			// 1001 goes into pass 2, while the other three use the default pass 1.
			AcceptOrder ("1001", pass: "2", time: "2026-12-10 09:00");
			AcceptOrder ("1002", time: "2026-12-10 11:00");
			AcceptOrder ("1003", time: "2026-12-10 12:00");
			AcceptOrder ("1004", time: "2026-12-10 13:00");
			Run ("tab 1");
			Run ("click buttonBack");
			Run ("click buttonBack");
			Assert.Contains ("Id 1002", Run ("screen"));
			// 1002 is the first booking of pass 1, so one more Back stays on it.
			Assert.Contains ("Id 1002", Run ("click buttonBack") + Run ("screen"));
			Assert.Contains ("Id 1003", Run ("click buttonForward") + Run ("screen"));
			Assert.Contains ("Id 1004", Run ("fling down") + Run ("screen"));
			// 1004 is the last booking, so a second fling down stays on it.
			Assert.Contains ("Id 1004", Run ("fling down") + Run ("screen"));
			Assert.Contains ("Id 1003", Run ("fling up") + Run ("screen"));

			Run ("tab 2");
			string screen = Run ("select listViewHistory 1") + Run ("screen");
			// Pass 2 is listed first, and selecting pass 1 lists its bookings with 1004 at the top
			// and 1002 at index 2.
			Assert.Contains ("0: 2026-12-10 Pass: 2 Antal Noder: 1\n    1: 2026-12-10 Pass: 1 Antal Noder: 3", screen);
			Assert.Contains ("0: Id:1004 Beställningsnr:551004 Ordertid:2026-12-10 13:00", screen);
			Assert.Contains ("2: Id:1002 ", screen);
			screen = Run ("select listViewHistoryBookings 2") + Run ("screen");
			// Choosing a booking in the history switches to the Bokning tab and shows it.
			Assert.Contains ("tabs: Start | [Bokning]", screen);
			Assert.Contains ("Id 1002", screen);
		}
	}
}
