using System;
using System.IO;
using System.Linq;
using driverApp;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// Lines from the dispatch server: messages (V2), withdrawn orders (TX) and soft busy (S1).
	[Collection ("taxi start")]
	public class MessageTests : JobSession
	{
		[Fact]
		public void ShowsAMessageAndAsksToConfirmANodeMessage ()
		{
			Start ();
			Login ();
			Run ("tab 1");
			Ttds.Send ("V2;;T609;;1052;;2026-12-10 10:15:00__Till alla bilar__Halka på Essingeleden");
			Screen ("    Till alla bilar\n    Halka på Essingeleden\n");
			// The id is stored without its T.
			Assert.Contains ("<entry name=\"LastMessageId\">609</entry>", File.ReadAllText (Path.Combine (Dir, "app", "shared_prefs", "DriverApp.preferences.xml")));

			int from = App.Transcript.Length;
			Ttds.Send ("V2;;610;;1052;;2026-12-10 10:20:00__3 PLA__Hämta vid entré");
			// The same kind of line without the T asks for a new order.
			Assert.True (WaitFor ("dialog: \"Ny order\" [OK]", from), App.Transcript);
			// The parts separated by "__" show on three lines.
			Assert.Contains ("acceptOrderTextViev TextView \"2026-12-10 10:20:00\\n3 PLA\\nHämta vid entré\"", Run ("screen").Replace ("\r", ""));
			Run ("dialog OK");
			Assert.Contains (DateTime.Now.ToString ("yyyy-MM-dd") + " Pass: 3 Antal Noder: 1", Run ("tab 2") + Run ("screen"));
		}

		[Fact]
		public void DeletesAWithdrawnOrder ()
		{
			Start ();
			Login ();
			AcceptOrder ("1002");
			int from = App.Transcript.Length;
			Ttds.Send ("TX;;1002");
			Assert.True (WaitFor ("dialog: \"Order borttagen\" [Ok]", from), App.Transcript);
			// The dialog names the withdrawn order by its id.
			Assert.Contains ("\"Id:\\n1002\\nBeställningsnr:\\n551002\\n", App.Transcript.Replace ("\r", ""));
			Assert.Contains ("toast: Order borttagen", Run ("dialog Ok"));
			Assert.Empty (BookingRepository.RetrieveHistoryList ());
		}

		// a node message keeps the T of its id; the orders of its pass are still found by number
		[Fact]
		public void DeletesAWithdrawnOrderBehindANodeMessage ()
		{
			Start ();
			Login ();
			// 23:59 keeps the order within today's pass.
			AcceptOrder ("1004", pass: "3", time: DateTime.Now.ToString ("yyyy-MM-dd") + " 23:59");
			int from = App.Transcript.Length;
			Ttds.Send ("V2;;T614;;1052;;" + DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss") + "__3 PLA__Hämta vid entré");
			Assert.True (WaitFor ("dialog: \"Ny order\" [OK]", from), App.Transcript);
			Run ("dialog OK");

			from = App.Transcript.Length;
			Ttds.Send ("TX;;1004");
			Assert.True (WaitFor ("dialog: \"Order borttagen\" [Ok]", from), App.Transcript);
			// Only the node message of pass 3 is left.
			Assert.Equal (new[] { "T614" }, BookingRepository.CurrentBookings.Select (b => b.Id));
		}

		// a line that the app can't read (a message without its date) stops no later line
		[Fact]
		public void LinesAfterAnUnreadableOneAreStillTaken ()
		{
			Start ();
			Login ();
			Ttds.Send ("V2;;615;;1052;;Hej");
			// The order after the unreadable line still has to arrive.
			SendOrder (Order ("1006"));
		}

		[Fact]
		public void SoftBusyOnlyWhileFreeAndSentAsFree ()
		{
			Start ();
			Login ();
			// Every line already queued is drained, so the heartbeat waited for below comes after
			// S1.
			while (Ttds.WaitFor ("", 0) != null)
			{
			}
			Ttds.Send ("S1;;101;;0;;1");
			Screen ("schedule_digital_clock TextView \"Mjukt upptagen\"");
			// While soft busy, the heartbeat starts the same way a free car's heartbeat does.
			Assert.StartsWith ("54;;101;;1234;;-1;;1;;", Ttds.WaitFor ("54;;"));
			Ttds.Send ("S1;;101;;0;;0");
			Screen ("schedule_digital_clock TextView \"Ledig\"");
		}

		// V2 lines: fewer than four fields are no message; a message with no node is shown once and stored nowhere;
		// "Start"/"Slut" and corrections (traffic 9997/9998) belong to the pass of the last order, a correction a minute after it.
		[Fact]
		public void MessageFieldRules ()
		{
			Start ();
			bool accept = false;
			// A line with three fields is not a message and gives 0.
			Assert.Equal (0, BookingRepository.ParseMessage ("V2;;611;;1052", ref accept));
			Assert.Equal (611, BookingRepository.ParseMessage ("V2;;T611;;1052;;2026-12-10 10:15:00__Till alla bilar", ref accept));
			// A T id is shown but not stored, so the history stays empty.
			Assert.False (accept);
			Assert.Contains ("Till alla bilar", BookingRepository.GetCurrentBookingText ());
			Assert.Empty (BookingRepository.RetrieveHistoryList ());

			// The order 30 minutes ago becomes the last order, which the correction and Slut refer
			// to.
			string time = DateTime.Now.AddMinutes (-30).ToString ("yyyy-MM-dd HH:mm");
			Assert.Equal (1005, BookingRepository.ParseOrder (Order ("1005", pass: "4", time: time), "101"));
			Assert.Equal (612, BookingRepository.ParseMessage ("V2;;612;;9998;;2026-12-10 10:16:00__Korrigering av pris__300 kr", ref accept));
			Assert.True (accept);
			accept = false;
			Assert.Equal (613, BookingRepository.ParseMessage ("V2;;613;;1052;;2026-12-10 10:17:00__Slut__Tack", ref accept));
			Assert.True (accept);
			// The first 10 characters are the yyyy-MM-dd date.
			var pass = BookingRepository.RetrieveBookings ("4", time.Substring (0, 10));
			Assert.Equal ("1005 612", pass[0].Id + " " + pass[1].Id);
			// The correction is dated a minute after the order: an order at 09:30 gives 09:31.
			Assert.Equal (DateTime.Parse (time).AddMinutes (1).ToString ("yyyy-MM-dd HH:mm"), pass[1].Date);
			pass = BookingRepository.RetrieveBookings ("4", DateTime.Now.ToString ("yyyy-MM-dd"));
			// Slut is stored under today's date as the pass's last row, with Ftj_flag 999.
			Assert.Equal ("613 999", pass[pass.Count - 1].Id + " " + pass[pass.Count - 1].Ftj_flag);
		}
	}
}
