using System.Linq;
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
			Assert.NotNull (Ttds.WaitFor ("D1;;101;;7;;1234"));
			Assert.Contains ("textViewStatus TextView \"Anna Andersson", Run ("screen"));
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
			Assert.Equal ("54;;101;;1234;;-1;;1;;0;;5932930;;1806860;;1.0|A;;0;;0;;7;;", Ttds.WaitFor ("54;;"));
		}
	}
}
