/*
 * Drives the app on the Forms host against the shared CargoGateway fixture, whose tours give
 * dispatcher d1 vans 7 and 9 today, and give dispatcher d2 van 3 today and van 4 only tomorrow.
 * Each test starts the app in its own temporary folder and runs UI commands. It then checks the
 * text of Screen() and the errors the host collected; the last test calls the routes service
 * directly instead of tapping. The xUnit "cargo" collection keeps these tests from running in
 * parallel with other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AndroidHUD;
using CommonServiceLocator;
using DriverApp.Services;
using Xunit;

namespace DriverApp.Tests.Cargo
{
    // From the login page to Pick Van, with the vans of the day's tours from the gateway, and on to the main page.
    [Collection("cargo")]
    public class PickVanTests : CargoTests
    {
        public PickVanTests(CargoGateway gateway) : base(gateway)
        {
        }

        public override void Dispose()
        {
            // One gateway serves every test in the class, so a probe left on Log would keep
            // catching output from later tests.
            _gateway.Server.Log = null;
            base.Dispose();
        }

        // The gateway's log is written while the app waits for the tours: the HUD's message then.
        private class HudProbe : TextWriter
        {
            public string Seen;
            public override Encoding Encoding => Encoding.UTF8;
            /// <summary>
            /// TextWriter routes its other Write overloads through Write(char), so any log output
            /// lands here; the ?? keeps only the first non-null HUD status seen.
            /// </summary>
            public override void Write(char value) => Seen = Seen ?? AndHUD.Shared.Status;
        }

        [Fact]
        public void StartShiftLoadsTheVansAndAVanOpensTheMainPageWithTheMenu()
        {
            var probe = new HudProbe();
            // The probe is set before the app starts so that the gateway's first log line, written
            // while the tour request is in flight, samples the HUD.
            _gateway.Server.Log = probe;
            var host = _gateway.Start(_folder);

            host.Run("tap Start Shift");
            // "Loading" proves the overlay was up while the gateway handled the tour request.
            Assert.Equal("Loading", probe.Seen);
            Assert.Equal(new[] { "page PickVanPage: Pick Van", "  row 0: icon_van.png | Van 7", "  row 1: icon_van.png | Van 9" },
                host.Screen().Split(Environment.NewLine));

            host.Run("tap Van 9");
            host.Run("menu");
            var screen = host.Screen();
            Assert.StartsWith("page MainPage: DriverApp" + Environment.NewLine + "menu SideMenuPage: Menu", screen);
            Assert.Contains("row 0: End Shift", screen);
            Assert.Contains("row 1: Email Schedule", screen);
            Assert.Contains("row 1: icon_clock | 14:00 - 16:00 | Order Id : 3 | 1 Bank Street", screen);
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void WithNoToursForTheDayPickVanShowsNoVans()
        {
            // The fixture has no tours for "nobody", so the page shows its title line and no rows.
            var host = _gateway.Start(_folder, "nobody");

            host.Run("tap Start Shift");

            Assert.Equal("page PickVanPage: Pick Van", host.Screen());
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void AGatewayThatCantBeReachedTakesTheLoadingOverlayAwayAndShowsTheError()
        {
            var host = _gateway.Start(_folder, scheduleLocation: "http://127.0.0.1:1");

            host.Run("tap Start Shift");

            Assert.Null(AndHUD.Shared.Status);
            Assert.IsType<System.Net.Http.HttpRequestException>(Assert.Single(host.Errors));
        }

        [Fact]
        public async Task LoadPickupsKeysTodaysWayPointsByVehicleInShiftOrder()
        {
            _gateway.Start(_folder, "d2");
            var routes = ServiceLocator.Current.GetInstance<IRoutesService>();

            await routes.LoadPickups();

            // Van 4's only tour is tomorrow, so only van 3 becomes a key.
            Assert.Equal(new[] { "3" }, routes.Routes.Vans.Keys);
            // The fixture sets the Afternoon slot before the Morning one, so the Morning waypoint
            // coming first shows that the order follows the tours, not the order the slots were
            // added.
            Assert.Equal(new long?[] { null, 5, null, null, 4, null }, routes.Routes.Vans["3"].Select(w => w.WayPointID));
        }
    }
}
