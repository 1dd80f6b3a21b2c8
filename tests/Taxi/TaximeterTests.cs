/*
 * Drives the app against a simulated taximeter and checks what each side sees. The first two tests
 * pair the app with a started DigitaxSimulator, run a login, a trip and a shift close through UI
 * commands, and read the meter's commands and the server's lines. The third test drives a CommTax
 * object straight over a loopback socket and compares every frame byte for byte. The simulator has
 * to start before the app, because the pairing argument carries its port.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using driverApp;
using TaxiServers;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// The Digitax F1 jobs (printer type 2), with the taximeter simulator paired to the app as the README pairs it.
	[Collection ("taxi start")]
	public class TaximeterTests : JobSession
	{
		const string Address = "00:11:22:33:44:66";
		readonly DigitaxSimulator _meter = new DigitaxSimulator ();

		/// <summary>
		/// Starts the simulator first so its port exists, then starts the app paired with it under
		/// PrinterId=2; any extra arguments come after these.
		/// </summary>
		void StartWithMeter (params string[] args)
		{
			_meter.Start ();
			Start (new[] { "--pref", "PrinterId=2", "--paired", "F1=" + Address + "=" + _meter.Port }.Concat (args).ToArray ());
		}

		/// <summary>
		/// Stop is only called when the simulator reports a port above zero; the CommTax test never
		/// starts it.
		/// </summary>
		public override void Dispose ()
		{
			base.Dispose ();
			if (_meter.Port > 0)
				_meter.Stop ();
		}

		/// <summary>
		/// Returns what the simulator's WaitFor returns for the first line with this prefix within
		/// 15 seconds; the tests read null as nothing having arrived.
		/// </summary>
		string Meter (string prefix)
		{
			return _meter.WaitFor (prefix, 15000);
		}

		[Fact]
		public void PicksTheMeterAtStartShowsItsStateAndClosesTheShiftAtLogout ()
		{
			// The paired meter is listed as entry 0, and selecting it makes the app send RG; the
			// display shows "oFF" until login and "LEdIG" after it.
			StartWithMeter ();
			Assert.Contains ("0: F1 " + Address, Run ("screen"));
			Run ("select paired_devices 0");
			Assert.NotNull (Meter ("RG"));
			Screen ("schedule_digital_clock TextView \"oFF\"");
			Login ();
			Assert.Equal ("OT driver 7", Meter ("OT"));
			Screen ("schedule_digital_clock TextView \"LEdIG\"");

			Run ("tab 0");
			Assert.Contains ("dialog: \"Loggga ut\" [Ja] [Nej] \"Vill du avsluta körpasset?\"", Run ("click buttonAuthenticate"));
			Run ("dialog Ja");
			Assert.NotNull (Meter ("CS"));
		}

		[Fact]
		public void TripSendsTheTariffTakesTheMetersFareAndTheShiftGoesToTheServer ()
		{
			// Tariff spinner index 1 reaches the meter as tariff 2 and shows as " t2" on the
			// display.
			StartWithMeter ("--pref", "SerialAdress=" + Address);
			Login ();
			AcceptOrder ("88000123");
			Run ("click buttonStartEnd");
			Run ("select spinnerDialogTariffType 1");
			Run ("dialog Start");
			Assert.Equal ("BT tariff 2", Meter ("BT"));
			Assert.NotNull (Ttds.WaitFor ("T2;;101;;88000123;;", 15000));
			Assert.Matches ("schedule_digital_clock TextView \"\\d+\\.\\d\\d t2\"", Screen (" t2\""));

			Run ("click buttonStartEnd");
			// The fare comes from the meter, so only its range is checked: at least the start fee,
			// which the simulator keeps in cents, and at most 100.
			string price = Regex.Match (Run ("screen"), "textViewDialogPrice EditText \"([0-9.]+)\"").Groups[1].Value;
			Assert.InRange (double.Parse (price, CultureInfo.InvariantCulture), DigitaxSimulator.StartFee / 100.0, 100);
			Run ("select spinnerDialogPaymentType 1");
			Run ("dialog Klar");
			// Closing the trip sends these four commands in this order; payment spinner index 1 is
			// sent as payment 2.
			Assert.NotNull (Meter ("SV 05 id 88000123"));
			Assert.NotNull (Meter ("KP stop"));
			Assert.NotNull (Meter ("SV 0c payment 2"));
			Assert.NotNull (Meter ("KP return"));
			Assert.Contains (";;" + price + ";;2;;", Ttds.WaitFor ("T2;;101;;88000123;;;;", 15000));

			Run ("tab 0");
			Run ("click buttonEmpty");
			string k1 = Ttds.WaitFor ("K1;;101;;1;;", 15000);
			Assert.EndsWith (";;ENG18;;3", k1);
			// Field 3 of the K1 line is the shift, sent as zlib-compressed base64.
			byte[] shift = Unzip (k1.Split (";;")[3]);
			// the trip: receipt, booking id, fare, tariff, payment; then the app's F0 01
			Assert.Equal (88000123u, BitConverter.ToUInt32 (shift, shift.Length - 12));
			// The fare is checked here in the same cents as the start fee.
			Assert.InRange (BitConverter.ToUInt32 (shift, shift.Length - 8), (uint)DigitaxSimulator.StartFee, 10000u);
			Assert.Equal (new byte[] { 2, 2, 0xF0, 0x01 }, shift.Skip (shift.Length - 4));
			// The meter's shift is cleared only after the K1 line has gone to the server.
			Assert.NotNull (Meter ("SV 0a clear shift"));
		}

		/// <summary>
		/// Decodes base64, then inflates it as a zlib stream into a byte array.
		/// </summary>
		static byte[] Unzip (string base64)
		{
			using (var zlib = new ZLibStream (new MemoryStream (Convert.FromBase64String (base64)), CompressionMode.Decompress))
			using (var data = new MemoryStream ())
			{
				zlib.CopyTo (data);
				return data.ToArray ();
			}
		}

		// CommTax against a bare link: the frames it writes (hex, CRC from STX on) and the replies it reads.
		[Fact]
		public void CommTaxFramesCommandsAndParsesTheMetersReplies ()
		{
			// Port 0 gets a free port, which the app is given as the paired meter's address.
			var listener = new TcpListener (IPAddress.Loopback, 0);
			listener.Start ();
			Start ("--paired", "F1=" + Address + "=" + ((IPEndPoint)listener.LocalEndpoint).Port);
			var tax = new CommTax ();
			tax.Connect (Address);
			using (var link = listener.AcceptTcpClient ().GetStream ())
			{
				// A frame that never arrives fails the test after 10 seconds instead of blocking
				// it.
				link.ReadTimeout = 10000;
				tax.SendBookingID (88000001);
				// A null reply means the meter only acknowledges the command and sends no data
				// back.
				Exchange (link, "020001005356010501C63E0552", null);
				tax.SendPaymentType (7);
				Exchange (link, "020001005356010C0292", null);
				tax.SendKey (4, true);
				Exchange (link, "020001004B5001820E", null);
				// a fixed price in whole cents: 19.99 is 1999 (CF 07 00 00)
				tax.SendFixedPrice (19.99);
				Exchange (link, "020001004254013ECF0700006A", null);

				tax.Send ("RB");
				Exchange (link, "02000100524201B5", "020001005342013231000F3030303031323530303030303030303063");
				Assert.Equal (new[] { 2, 1, 99, 1250 }, new[] { tax.f1_rb.status, tax.f1_rb.counting_mode, tax.f1_rb.tariff, tax.f1_rb.fare });

				// a meter that is not ENG18/ENG01 is asked for its sub-version
				tax.Send ("RG");
				Exchange (link, "02000100524701B2", "02000100534701414243313233202020200C000000313030303030303030303030303030"
					+ "30535745303132362D31322D31302031303A30303A30308D");
				Assert.Equal (12, tax.f1_rg.driver);
				Assert.Equal ("SWE01", tax.f1_rg.country_version);
				// while the sub-version request waits, another SV command is queued behind it
				Assert.Equal (1, tax.SendPaymentType (2));
				Exchange (link, "020001005356010E2F", "02000100535601053F");
				// The reply to the sub-version request sets this field, and only after that is the
				// queued payment frame written.
				Assert.Equal ("5", tax._strTaximeterSubVersion);
				Exchange (link, "020001005356010C0292", null);

				// the shift: no polling meanwhile; its data, zipped with F0 01, once the meter ends with EOT
				tax.SendGetShift (0);
				// Send returns 0, and nothing goes on the link, while the shift is being read.
				Assert.Equal (0, tax.Send ("RB"));
				string sq = "00000000000000000000000C0000002A00000000000000000000000700000009000000";
				Exchange (link, "02000100535601090062", "02000100535101" + sq + "BB");
				var clock = Stopwatch.StartNew ();
				// The shift is built after the link exchange ends, so the test polls for up to 10
				// seconds until it is no longer empty.
				while (tax._strBase64Shift == "" && clock.ElapsedMilliseconds < 10000)
					Thread.Sleep (50);
				Assert.Equal (42, tax._lShiftId);
				Assert.Equal (Convert.FromHexString (sq + "F001"), Unzip (tax._strBase64Shift));
			}
			// The client is closed before the listener is stopped.
			tax.Close ();
			listener.Stop ();
		}

		// Takes the app's frame and ACKs it (the app answers EOT); then sends the meter's reply, which the app ACKs, and EOT.
		static void Exchange (NetworkStream link, string frame, string reply)
		{
			var got = new StringBuilder ();
			int b;
			// Collects every byte up to ETX (3), so the check covers SOH and STX and leaves ETX
			// out.
			while ((b = link.ReadByte ()) != 3)
				got.Append ((char)b);
			Assert.Equal ("\x01\x02" + frame, got.ToString ());
			// ACK (6), after which the app has to close with EOT (4).
			link.WriteByte (6);
			Assert.Equal (4, link.ReadByte ());
			if (reply == null)
				return;
			byte[] bytes = Encoding.ASCII.GetBytes ("\x01\x02" + reply + "\x03");
			link.Write (bytes, 0, bytes.Length);
			// The app has to ACK the reply before the meter's EOT.
			Assert.Equal (6, link.ReadByte ());
			link.WriteByte (4);
		}
	}
}
