using System.Linq;
using TaxiServers;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// The Bluetooth printer jobs, with the printer simulator paired to the app as the README pairs it; car 880 has the test menu.
	[Collection ("taxi start")]
	public class PrinterTests : JobSession
	{
		readonly PrinterSimulator _printer = new PrinterSimulator ();

		void StartLoggedIn ()
		{
			_printer.Start ();
			// PrinterId 1 is "Bluetooth-skrivare" in the printer spinner. The paired address
			// reaches the simulator through its TCP port.
			Start ("--pref", "PrinterId=1", "--paired", "WOOSIM=00:11:22:33:44:55=" + _printer.Port);
			// Car 880 and driver 12 are the values the receipt must print.
			Login ("5678", "880", "12");
		}

		public override void Dispose ()
		{
			// The app is quit before its printer goes away.
			base.Dispose ();
			_printer.Stop ();
		}

		// The printer picked when a receipt is asked for prints the booking shown; the receipt prints with the next click.
		[Fact]
		public void PicksThePrinterAndPrintsTheBookingThenAReceipt ()
		{
			StartLoggedIn ();
			SendOrder (Order ("8801", car: "880"));
			Run ("dialog Klar");
			Run ("click buttonPrint");
			Assert.Contains ("editTextPrice EditText \"250\"", Run ("screen"));
			Run ("click buttonSaveReceipt");
			Assert.Contains ("paired_devices ListView \n    0: WOOSIM 00:11:22:33:44:55", Run ("screen"));
			Run ("select paired_devices 0");
			// The booking print follows the pick asynchronously, hence the 15 s wait.
			string booking = _printer.WaitFor ("Id:", 15000);
			Assert.Contains ("8801", booking);
			Assert.Contains ("Storgatan 1 - Centralen", booking);
			// The booking text's <b> markup is stripped before printing.
			Assert.DoesNotContain ("<b>", booking);

			Run ("click buttonPrint");
			Run ("text editTextPrice 320");
			Assert.Contains ("toast: Printing done", Run ("click buttonSaveReceipt"));
			string receipt = _printer.WaitFor ("KVITTO - Egenavgift");
			Assert.Contains ("Bil   : 880\r\nPass  : 1\r\nFörare: 12\r\n\r\nEgenavgift: 320 SEK\r\n", receipt);
			Assert.EndsWith ("Taxi Stand-in AB\r\nOrg.no: 556000-0000\r\n\r\n\r\n", receipt);
		}

		[Fact]
		public void TestMenuPicksThePrinterThenShowsItsStatus ()
		{
			StartLoggedIn ();
			Run ("tab 0");
			Assert.Contains ("== DeviceListActivity ==", Run ("menu action_test_digitax") + Run ("screen"));
			Run ("select paired_devices 0");
			// The toast carries the simulator's status text followed by the 0x03 byte as received.
			Assert.Contains ("toast: " + PrinterSimulator.Status + "\x03", Run ("menu action_test_digitax"));
			Assert.NotNull (_printer.WaitFor ("ESC M D"));
		}
	}
}
