/*
 * Checks how the app reports bookings, street pickups and breaks to the server, and what it shows
 * on screen. Each test starts the app, logs in and clicks through the UI. It then matches the T2,
 * T3 and status 54 lines the server receives, and the screen text that follows. Date matches the
 * "yyyy-MM-dd HH:mm" times inside those lines.
 */
using System;
using System.Text.RegularExpressions;
using driverApp;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	[Collection ("taxi start")]
	public class TripTests : JobSession
	{
		const string Date = @"\d{4}-\d\d-\d\d \d\d:\d\d";

		[Fact]
		public void StartingTheBookedTripSendsItsStartAndTurnsTheCarBusy ()
		{
			Start ();
			Login ();
			AcceptOrder ("4711");
			string dialog = Run ("click buttonStartEnd") + Run ("screen");
			Assert.Contains ("acceptOrderIdViev TextView \"4711\"", dialog);
			Assert.Contains ("textViewDialogPrice EditText \"250\"", dialog);

			Run ("dialog Start");
			// The start line holds the start time and the booked price of 250; the status line
			// that follows carries 2, shown on screen as Upptagen.
			Assert.Matches ("^T2;;101;;4711;;;;" + Date + ";;;;250;;1;;0;;1$", Ttds.WaitFor ("T2;;"));
			Assert.StartsWith ("54;;101;;1234;;-1;;2;;", Ttds.WaitFor ("54;;"));
			string screen = Screen ("schedule_digital_clock TextView \"Upptagen\"");
			Assert.Contains ("    Påbörjad\n    (background #FFFFE0)", screen);
			Assert.Contains ("buttonStartEnd Button \"Avsluta resa\"", screen);
		}

		[Fact]
		public void EndingTheTripSendsPriceAndPaymentAndRefusesAnInvoiceWithoutPrice ()
		{
			Start ();
			Login ();
			AcceptOrder ("4711");
			Run ("click buttonStartEnd");
			Run ("dialog Start");
			// The start time is saved so the end line can be checked to carry the same value.
			string start = Regex.Match (Ttds.WaitFor ("T2;;"), Date).Value;

			Run ("click buttonStartEnd");
			Run ("text textViewDialogPrice 0");
			Run ("select spinnerDialogPaymentType 1");
			// Payment index 1 is an invoice, so a price of 0 shows a toast and leaves the dialog
			// open.
			string refused = Run ("dialog Klar");
			Assert.Contains ("toast: Pris måste anges på fakturabokningar!", refused);
			Assert.Contains ("dialog: [Klar] [Avbryt] \"Avsluta resa\"", refused);

			Run ("text textViewDialogPrice 300.5");
			Run ("select spinnerDialogPaymentType 1");
			Run ("dialog Klar");
			// Index 1 is sent as payment 2 here, and status 1 follows.
			Assert.Matches ("^T2;;101;;4711;;;;" + start + ";;" + Date + ";;300.5;;2;;0;;1$", Ttds.WaitFor ("T2;;"));
			Assert.StartsWith ("54;;101;;1234;;-1;;1;;", Ttds.WaitFor ("54;;"));
			string screen = Screen ("schedule_digital_clock TextView \"Ledig\"");
			Assert.Contains ("    Pris/Exkl. moms 300.5/Faktura\n    Slut\n    (background #90EE90)", screen);
			Assert.Contains ("buttonStartEnd Button \"Resan är avslutad\"", screen);
		}

		[Fact]
		public void StreetPickupTakesCustomerAndCarTypeFromT0AndCaAndX3RenumbersIt ()
		{
			Start ();
			// The position is set before the pickup, and the address in T3 contains these
			// coordinates.
			Run ("gps 59.3293 18.0686");
			Login ();
			Ttds.Send ("CA;;Kund AB;;0;;0;;0;;0;;3;;0;;0");
			Ttds.Send ("T0;;101;;0;;0;;10;;0;;5000");
			// The app answers the T0 job with C1 and its customer number 5000, which the pickup
			// dialog then fills in.
			Assert.Equal ("C1;;101;;5000;;;;", Ttds.WaitFor ("C1;;"));

			Run ("doubletap");
			Run ("click buttonStartStreet");
			Assert.Contains ("textViewDialogCustomerNo EditText \"5000\"", Run ("screen"));
			Run ("text textViewDialogPrice 120");
			Assert.Contains ("toast: Gatupphämtning startad", Run ("dialog Start"));
			string line = Ttds.WaitFor ("T3;;");
			// A new trip is sent with NY in place of an id, and the id the app made up is captured
			// in group 1.
			var m = Regex.Match (line, "^T3;;101;;NY;;" + Date + @";;Kund på Gatan;;Gustav Adolfs torg_18_Stockholm_59.3293_18.0686;;;;;;120;;1;;5000;;;;99;;;;(\d+);;;;;;0;;0;;0;;0;;0;;3;;$");
			Assert.True (m.Success, line);
			Assert.Equal ("10100001", m.Groups[1].Value);
			Assert.Contains ("    Id: 10100001\n", Screen ("Upptagen"));

			// X3 maps the app's id to the server's, which changes both the screen and the single
			// booking stored for today.
			Ttds.Send ("X3;;2000555;;10100001");
			Assert.Contains ("    Påbörjad\n", Screen ("    Id: 2000555\n"));
			Assert.Equal ("2000555", Assert.Single (BookingRepository.RetrieveBookings ("0", DateTime.Now.ToString ("yyyy-MM-dd"))).Id);
		}

		[Fact]
		public void BreakIsSentAsStatusThreeAndEndedAsFree ()
		{
			Start ();
			Login ();
			Run ("doubletap");
			Run ("click buttonBreak");
			// A break goes out as status 3 and ending it as status 1, with "Rast" and then "Ledig"
			// on the display.
			Assert.NotNull (Ttds.WaitFor ("54;;101;;1234;;-1;;3;;"));
			Screen ("schedule_digital_clock TextView \"Rast\"");

			Assert.Contains ("buttonBreak Button \"Avsluta rast\"", Run ("doubletap") + Run ("screen"));
			Run ("click buttonBreak");
			Assert.NotNull (Ttds.WaitFor ("54;;101;;1234;;-1;;1;;"));
			Screen ("schedule_digital_clock TextView \"Ledig\"");
		}
	}
}
