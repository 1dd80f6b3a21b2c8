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
	}
}
