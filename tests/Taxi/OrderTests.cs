using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using driverApp;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// A logged-in session that takes orders from the TTDS stand-in.
	public abstract class JobSession : TaxiSession
	{
		protected JobSession ()
		{
			// Cleared for each test so that GetAcceptId sees only the ids parsed in that test,
			// e.g. 4720 and 4721.
			BookingRepository.ClearAcceptLists ();
		}

		// Types "screen" until the app shows text (the app's timer takes one server line a second); returns the screen.
		protected string Screen (string text)
		{
			var clock = Stopwatch.StartNew ();
			string screen;
			// Gives up after 10 s and lets Assert.Contains fail, showing the last screen read.
			while (!(screen = Run ("screen")).Contains (text) && clock.ElapsedMilliseconds < 10000)
				Thread.Sleep (100);
			Assert.Contains (text, screen);
			return screen;
		}

		// The dispatch server sends an order; returns the transcript position before it.
		protected int SendOrder (string line)
		{
			// Taken before sending, so a "Ny order" dialog left from an earlier order cannot
			// satisfy the wait.
			int from = App.Transcript.Length;
			Ttds.Send (line);
			Assert.True (WaitFor ("dialog: \"Ny order\"", from), App.Transcript);
			return from;
		}

		protected void AcceptOrder (string id, long ftj = 0, string pass = "1", string time = "2026-12-10 10:00")
		{
			// The default car 101 is the car Login uses, so the order is taken rather than
			// refused.
			SendOrder (Order (id, ftj: ftj, pass: pass, time: time));
			Run ("dialog Klar");
			Assert.Equal ("02;;101;;" + id + ";;0;;7", Ttds.WaitFor ("02;;"));
		}
	}

	[Collection ("taxi start")]
	public class OrderTests : JobSession
	{
		[Fact]
		public void AcceptedOrderIsConfirmedAndShown ()
		{
			Start ();
			Login ();
			SendOrder (Order ("4711"));
			string screen = Run ("screen");
			Assert.Contains ("dialog \"Ny order\" [Klar] [Neka", screen);
			Assert.Contains ("acceptOrderIdViev TextView \"4711\"", screen);
			// The search starts at acceptOrderTextViev so the address must appear in the dialog's
			// text view, not just anywhere on screen.
			Assert.Contains ("Storgatan 1 - Centralen", screen.Substring (screen.IndexOf ("acceptOrderTextViev")));

			Assert.Contains ("toast: Accepterad", Run ("dialog Klar"));
			Assert.Equal ("02;;101;;4711;;0;;7", Ttds.WaitFor ("02;;"));
			screen = Run ("screen");
			Assert.Contains ("    Id 4711\n", screen);
			Assert.Contains ("    Ej påbörjad\n", screen);
			Assert.DoesNotContain ("dialog", screen);
		}

		// six lines that arrive in one read are all taken; an order line of 29 fields (no pass, tur or message) is an order
		[Fact]
		public void TakesEveryLineOfAReadAndOrderLinesOf29Fields ()
		{
			Start ();
			Login ();
			// Five S1 lines and the order go out CRLF-joined in one send, so all six arrive in a
			// single read.
			SendOrder (string.Join ("\r\n", Enumerable.Repeat ("S1;;101;;0;;0", 5)) + "\r\n" + Order ("4715"));
			Run ("dialog Klar");
			Assert.Equal ("02;;101;;4715;;0;;7", Ttds.WaitFor ("02;;"));

			// Keeping 29 fields drops [29] pass and everything after it.
			SendOrder (string.Join (";;", Order ("4716").Split (";;").Take (29)));
			Run ("dialog Klar");
			Assert.Equal ("02;;101;;4716;;0;;7", Ttds.WaitFor ("02;;"));
		}

		[Fact]
		public void DeclinedOrderIsDeleted ()
		{
			Start ();
			Login ();
			SendOrder (Order ("4713"));
			Assert.Contains ("toast: Nekad", Run ("dialog Neka"));
			Assert.Equal ("0X;;101;;4713;;0;;7", Ttds.WaitFor ("0X;;"));
			Assert.DoesNotContain ("Id 4713", Run ("screen"));
			// No booking may remain for pass 1 on the order's date.
			Assert.Empty (BookingRepository.RetrieveBookings ("1", "2026-12-10"));
		}

		[Fact]
		public void UnansweredOrderIsDeclinedWhenTheAcceptTimeFromT0HasPassed ()
		{
			Start ();
			Login ();
			Ttds.Send ("T0;;101;;0;;0;;2;;0;;5000");
			// The C1 reply echoes T0's last field, 5000. The order is sent only after it so that
			// T0's accept time is in force.
			Assert.Equal ("C1;;101;;5000;;;;", Ttds.WaitFor ("C1;;"));
			int from = SendOrder (Order ("4712"));
			Assert.True (WaitFor ("toast: Nekad", from, 6000), App.Transcript);
			Assert.Equal ("0X;;101;;4712;;0;;7", Ttds.WaitFor ("0X;;"));
		}

		[Fact]
		public void OrderForAnotherCarIsRefused ()
		{
			Start ();
			Login ();
			Ttds.Send (Order ("4714", car: "102"));
			Assert.Equal ("0Y;;101;;4714", Ttds.WaitFor ("0Y;;"));
			Assert.Empty (BookingRepository.RetrieveBookings ("1", "2026-12-10"));
			// Only the transcript after login is checked, so dialogs shown before it do not count.
			Assert.DoesNotContain ("dialog", App.Transcript.Substring (App.Transcript.IndexOf ("Login Ok!")));
		}

		[Fact]
		public void ParseOrderPutsEachFieldInItsPlace ()
		{
			Start ();
			var f = Order ("4720", price: "x").Split (";;");
			// Prefix D and id D4720 are still parsed to 4720, the price "x" becomes 0.0, and an
			// empty car field is parsed with the car passed in.
			f[0] = "D3"; f[1] = "D4720"; f[35] = "";
			Assert.Equal (4720, BookingRepository.ParseOrder (string.Join (";;", f), "101"));
			var b = BookingRepository.CurrentBookings.Single ();
			Assert.Equal (new object[] { "4720", "1", "2026-12-10 10:00", 59.3293, 18.0686, 59.33, 18.058, 0.0, 1L, 0L, 1L, 0L },
				new object[] { b.Id, b.PassId, b.Date, b.Lat, b.Lon, b.DestLat, b.DestLon, b.Price, b.PaymentId, b.Ftj_flag, b.Tur, b.Message });
			Assert.Equal ("Id:\r\n<b>4720</b>\r\nBeställningsnr:\r\n<b>554720</b>\r\nOrdertid:\r\n<b>2026-12-10 10:00</b>\r\n" +
				"Uppdaterad:\r\n<b>2026-12-10 10:00</b>\r\nKommentar:\r\n<b>Ring på</b>\r\nKommentar 2:\r\n<b>Kund 1</b>\r\n" +
				"Turtext:\r\n<b>Hämtning</b>\r\nFlera på samma tur:\r\n<b>Storgatan 1 - Centralen</b>\r\n", b.Text);

			// a Planet line (ftj 3) shows its trip text, '#' a new line, and keeps no position
			Assert.Equal (4721, BookingRepository.ParseOrder (Order ("4721", ftj: 3, pass: "2", text: "Nod 1#Nod 2"), "101"));
			b = BookingRepository.CurrentBookings.Single ();
			Assert.Equal (new object[] { "Nod 1\r\nNod 2", 0.0, 3L }, new object[] { b.Text, b.Lat, b.Ftj_flag });

			// Both parsed ids are listed in the order they were parsed.
			Assert.Equal (new long[] { 4720, 4721 }, BookingRepository.GetAcceptId ());
		}
	}
}
