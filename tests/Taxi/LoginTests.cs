/*
 * Tests log in against the TTDS server that TaxiSession.Start runs and check what the app shows,
 * and they also test TTDSSocket on a bare TcpListener. Login sends a D1 line with the car, the
 * driver and the password, and the server's answer decides which toast appears. With the password
 * 9999 the server refuses, so Login does not wait and the test waits for the refusal itself.
 * Transcript positions are taken before each action so that WaitFor only searches newer text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using driverApp;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	[Collection ("taxi start")]
	public class LoginTests : TaxiSession
	{
		[Fact]
		public void LogsInAgainstTheDispatchServer ()
		{
			Start ();
			Login ();
			// The fields are the car, the driver and the password that Login types by default.
			Assert.NotNull (Ttds.WaitFor ("D1;;101;;7;;1234"));
			Assert.Contains ("textViewStatus TextView \"Anna Andersson", Run ("screen"));
		}

		// a login config of 12 lines (no pre-booking line 22) still gives the server's address;
		// a D1 answer with no driver name logs in all the same
		[Fact]
		public void LogsInOnAShortConfigAndAD1WithoutName ()
		{
			Start ();
			string config = Path.Combine (Dir, "web", "config.txt");
			File.WriteAllLines (config, File.ReadAllLines (config).Take (12));
			int from = App.Transcript.Length;
			Login ("9999");
			Assert.NotNull (Ttds.WaitFor ("D1;;101;;7;;9999"));
			// The server first refuses 9999; a D1 answer that only carries 5 then logs in with no
			// driver name.
			Assert.True (WaitFor ("toast: Inloggningen nekades", from), App.Transcript);
			Ttds.Send ("D1;;5");
			Assert.True (WaitFor ("toast: Login Ok!", from), App.Transcript);
		}

		// The dispatch link (TTDSSocket on a bare listener): a connection that the server closed is noticed by the reader,
		// so the next line goes on a new one; a line whose write fails (a reset that no read has seen yet) is sent again.
		[Fact]
		public void DispatchLinkConnectsAgainAfterACloseOrAReset ()
		{
			// Code-page encodings are not available on .NET Core until they are registered.
			Encoding.RegisterProvider (CodePagesEncodingProvider.Instance);
			var listener = new TcpListener (IPAddress.Loopback, 0);
			listener.Start ();
			// Port 0 lets the system pick a free port.
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			var sock = new TTDSSocket ();
			sock.Connect ("127.0.0.1", port);
			sock.BeginReading ();

			// The server accepts and closes at once, so the reader sees the stream end and clears
			// _bConnected.
			listener.AcceptTcpClient ().Close ();
			Assert.True (Until (() => !sock._bConnected));
			sock.WriteString ("05;;101;;90;;1");
			Assert.Equal ("05;;101;;90;;1", Line (listener.AcceptTcpClient ()));

			sock.Close ();
			sock.Connect ("127.0.0.1", port);
			// The reset gets 200 ms to arrive before the write; no read has seen it, so the write
			// fails and the line is sent again on a new connection.
			Reset (listener.AcceptTcpClient ());
			Thread.Sleep (200);
			sock.WriteString ("54;;101");
			Assert.Equal ("54;;101", Line (listener.AcceptTcpClient ()));
			sock.Close ();
			listener.Stop ();
		}

		/// <summary>
		/// Polls every 50 ms for up to 5 s and checks once more at the end, so a condition that
		/// turns true at the deadline still counts.
		/// </summary>
		static bool Until (Func<bool> condition)
		{
			var clock = Stopwatch.StartNew ();
			while (!condition () && clock.ElapsedMilliseconds < 5000)
				Thread.Sleep (50);
			return condition ();
		}

		static string Line (TcpClient client)
		{
			// A missing line fails after 5 s instead of hanging the test.
			client.ReceiveTimeout = 5000;
			return new StreamReader (client.GetStream ()).ReadLine ();
		}

		static void Reset (TcpClient client)
		{
			// Linger on with a zero timeout makes Close send a reset instead of a normal close.
			client.LingerState = new LingerOption (true, 0);
			client.Close ();
		}

		[Fact]
		public void RefusedLoginLeavesTheCarLoggedOut ()
		{
			Start ();
			int from = App.Transcript.Length;
			Login ("9999");
			Assert.NotNull (Ttds.WaitFor ("D1;;101;;7;;9999"));
			Assert.True (WaitFor ("toast: Inloggningen nekades", from), App.Transcript);
			string screen = Run ("screen");
			// After the refusal the Start tab stays selected and the clock label still reads
			// Inloggning.
			Assert.Contains ("tabs: [Start] | Bokning | Historik\n", screen);
			Assert.Contains ("schedule_digital_clock TextView \"Inloggning\"", screen);
			Assert.DoesNotContain ("Login Ok!", App.Transcript);
		}

		[Fact]
		public void LogoutClosesTheConnectionAndClearsDriverAndPassword ()
		{
			Start ();
			Login ();
			Run ("tab 0");
			Assert.Contains ("toast: Utloggad!", Run ("click buttonAuthenticate"));
			// The server notes the dropped connection as (closed).
			Assert.NotNull (Ttds.WaitFor ("(closed)"));
			string screen = Run ("screen");
			Assert.Contains ("editTextDriver EditText \"\"", screen);
			Assert.Contains ("editTextPassword EditText \"\"", screen);
			Assert.Contains ("schedule_digital_clock TextView \"Inloggning\"", screen);
		}

		[Fact]
		public void HeartbeatCarriesStatusAndThePositionTypedIn ()
		{
			Start ();
			Run ("gps 59.3293 18.0686");
			Login ();
			// The typed position is sent scaled by 100000: 59.3293 becomes 5932930 and 18.0686
			// becomes 1806860.
			Assert.Equal ("54;;101;;1234;;-1;;1;;0;;5932930;;1806860;;1.0|A;;0;;0;;7;;", Ttds.WaitFor ("54;;"));
		}
	}
}
