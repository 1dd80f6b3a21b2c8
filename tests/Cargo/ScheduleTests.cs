/*
 * Tests drive the cargo app through a host that the shared gateway fixture starts on the test's
 * folder, typing commands and reading the rendered screen back as text. Most tests start a van
 * session with StartVan and then check the schedule rows, the outcome popup, the route map, the
 * side menu actions or the collection info modal. States set in the popup are kept in the folder,
 * so a second StartVan on the same folder shows them again, while End Shift clears them.
 */
using System;
using System.IO;
using System.Linq;
using DriverApp.UI;
using Xunit;

namespace DriverApp.Tests.Cargo
{
    // The chosen van's schedule, its popup and states, the route map, the side menu and the collection info.
    [Collection("cargo")]
    public class ScheduleTests : CargoTests
    {
        public ScheduleTests(CargoGateway gateway) : base(gateway)
        {
        }

        /// <summary>
        /// Keeps only the schedule row lines of the rendered screen, in screen order, so index 1 is
        /// the line for row 1 when the rows are listed from 0.
        /// </summary>
        private static string[] Rows(FormsStandIn.FormsHost host)
        {
            return host.Screen().Split(Environment.NewLine).Where(l => l.StartsWith("  row ")).ToArray();
        }

        [Fact]
        public void ScheduleListsTheDepotAndTheStops()
        {
            var host = _gateway.StartVan(_folder);

            // The depot opens and closes the day with zero-length windows, and the order stops in
            // between show the clock icon until a state is set.
            Assert.Equal(new[]
            {
                "  row 0: icon_van | 07:00 - 07:00 | Depot | Depot",
                "  row 1: icon_clock | 08:00 - 10:00 | Order Id : 1 | 12 Wood Street",
                "  row 2: icon_clock | 10:00 - 12:00 | Order Id : 2 | 4 York Road",
                "  row 3: icon_van | 13:00 - 13:00 | Depot | Depot"
            }, Rows(host));
            Assert.Contains("tabs: *Schedule* | Route", host.Screen());
        }

        [Fact]
        public void PopupSetsTheStatesWhichSurviveARestart()
        {
            var host = _gateway.StartVan(_folder);

            // The depot row opens no popup; only the order row below it does.
            host.Run("row 0");
            Assert.DoesNotContain("How did it go ?", host.Screen());
            host.Run("row 1");
            // The popup shows its question with the stop's address on the next line.
            Assert.Contains("  How did it go ?" + Environment.NewLine + "  12 Wood Street", host.Screen());
            host.Run("tap Completed");
            Assert.DoesNotContain("How did it go ?", host.Screen());
            // Completed closes the popup and turns that row's icon into the green tick.
            Assert.StartsWith("  row 1: icon_tick_green |", Rows(host)[1]);
            host.Run("row 2");
            host.Run("tap No pickup");

            // A new start on the same folder has to read the states set above back from storage.
            host = _gateway.StartVan(_folder);
            var rows = Rows(host);
            Assert.StartsWith("  row 1: icon_tick_green |", rows[1]);
            Assert.StartsWith("  row 2: icon_cross_red |", rows[2]);
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void RouteShowsAPinPerStopAndCentresTheRegionOnThem()
        {
            var host = _gateway.StartVan(_folder);

            host.Run("tab 1");
            // shown again after the schedule tab: the same pins, not twice as many
            host.Run("tab 0");
            host.Run("tab 1");

            // The region's centre is the midpoint of the pins: latitudes 51.5 to 51.54 give 51.52,
            // longitudes -0.12 to -0.08 give -0.1.
            Assert.Equal(new[]
            {
                "  map: 4 pins",
                "  pin Pickup 1 (SearchResult): Depot at 51.5, -0.1",
                "  pin Pickup 2 (Place): 12 Wood Street at 51.52, -0.12",
                "  pin Pickup 3 (Place): 4 York Road at 51.54, -0.08",
                "  pin Pickup 4 (Place): Depot at 51.5, -0.1",
                "  region: 51.52, -0.1 radius 5.24 km"
            }, host.Screen().Split(Environment.NewLine).SkipWhile(l => !l.StartsWith("  map:")));
        }

        [Fact]
        public void EmailScheduleSharesTheStopsWithTheirStates()
        {
            var host = _gateway.StartVan(_folder);
            host.Run("row 1");
            host.Run("tap Completed");

            host.Run("menu");
            host.Run("tap Email Schedule");

            // Single also checks that the menu action shared exactly one item.
            var shared = host.ShareSheet.Shared.Single();
            Assert.Equal("Schedule", shared.Title);
            // Only order stops carry a state name, and the text ends with a newline, which leaves
            // the last, empty element after the split.
            Assert.Equal(new[]
            {
                "Schedule of Van 7",
                "07:00 - 07:00  Depot  Depot",
                "08:00 - 10:00  Order Id : 1  12 Wood Street  PickupCompleted",
                "10:00 - 12:00  Order Id : 2  4 York Road  PickupWaiting",
                "13:00 - 13:00  Depot  Depot",
                ""
            }, shared.Text.Split(Environment.NewLine));
        }

        [Fact]
        public void EndShiftGoesBackToLoginAndClearsTheStates()
        {
            var host = _gateway.StartVan(_folder);
            host.Run("row 1");
            host.Run("tap Completed");

            host.Run("menu");
            host.Run("tap End Shift");
            Assert.StartsWith("page LoginPage: Login", host.Screen());

            host = _gateway.StartVan(_folder);
            // After End Shift a fresh start shows the clock icon again, so the Completed state was
            // removed.
            Assert.StartsWith("  row 1: icon_clock |", Rows(host)[1]);
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void CollectInfoShowsThePhotoAndCompletedClosesTheModal()
        {
            var photo = Path.Combine(_folder, "photo.jpg");
            // 1234 zero bytes, so the screen can report the picture's size.
            File.WriteAllBytes(photo, new byte[1234]);
            var host = _gateway.Start(_folder, photo: photo);
            host.Run("tap Start Shift");
            host.Run("tap Van 7");

            // The modal is pushed straight onto the main navigation rather than reached through a
            // menu.
            DriverAppNavigation.MainNav.Navigation.PushModalAsync(new CollectInfoPage());
            Assert.StartsWith("page CollectInfoPage: Collection Info", host.Screen());
            host.Run("tap Take Photo");
            Assert.Contains("  picture of 1234 bytes", host.Screen());

            host.Run("tap Completed");
            // Completed pops the modal, leaving the main page on top.
            Assert.StartsWith("page MainPage: DriverApp", host.Screen());
            Assert.Empty(host.Errors);
        }
    }
}
