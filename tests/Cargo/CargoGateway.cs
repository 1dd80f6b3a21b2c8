using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DriverApp.Gateway;
using DriverApp.Models;
using FormsStandIn;
using Xunit;

namespace DriverApp.Tests.Cargo
{
    // The gateway stand-in in-process with today's tours: dispatcher d1 has van 7 (two stops) and van 9 (one stop);
    // d2 has van 3 with a morning and an afternoon tour, and van 4 only tomorrow. Starts the app on the Forms host against it.
    public class CargoGateway : IDisposable
    {
        public readonly GatewayServer Server = new GatewayServer();
        public readonly string Url;

        public CargoGateway()
        {
            // Url has to be set first, because the client below is built from it.
            Url = Start(Server);

            var depot = new Location(51.50, -0.10) { Name = "Depot" };
            using (var client = new DeliverySlotsAPI(new Uri(Url)))
            {
                // Tour ids and slot ids are numbered in the order of these calls. Slots 1 to 3 are
                // d1's and slots 4 to 6 are d2's, and the tests expect exactly these numbers.
                client.CreateTour(new TourRequest("7", "d1", Hours(7, 13), depot));
                client.CreateTour(new TourRequest("9", "d1", Hours(13, 19), depot));
                client.SetSlot("d1", new ReservationRequest(Hours(8, 10), new Location(51.52, -0.12) { Name = "12 Wood Street" }, 600));
                client.SetSlot("d1", new ReservationRequest(Hours(10, 12), new Location(51.54, -0.08) { Name = "4 York Road" }, 600));
                client.SetSlot("d1", new ReservationRequest(Hours(14, 16), new Location(51.51, -0.11) { Name = "1 Bank Street" }, 600));

                client.CreateTour(new TourRequest("3", "d2", Hours(7, 12), depot));
                client.CreateTour(new TourRequest("3", "d2", Hours(13, 18), depot));
                // 24 + 7 is seven o'clock tomorrow, so van 4 has no tour today.
                client.CreateTour(new TourRequest("4", "d2", Hours(24 + 7, 24 + 12), depot));
                // The afternoon slot is set before the morning one. Tests still expect the
                // waypoints in shift order, not in the order they were set.
                client.SetSlot("d2", new ReservationRequest(Hours(14, 15), new Location(51.6, -0.2) { Name = "Afternoon" }, 600));
                client.SetSlot("d2", new ReservationRequest(Hours(8, 9), new Location(51.6, -0.2) { Name = "Morning" }, 600));
                client.SetSlot("d2", new ReservationRequest(Hours(24 + 8, 24 + 9), new Location(51.6, -0.2) { Name = "Tomorrow" }, 600));
            }
        }

        // Starts the gateway on a free port of 127.0.0.1; returns its URL.
        public static string Start(GatewayServer server)
        {
            // Port 0 lets the OS choose a free port. The probe is stopped again so that the
            // gateway can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server.Start(port);
            return "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// The hours are relative to local midnight today, so Hours(8, 10) is 08:00 to 10:00 today.
        /// </summary>
        private static TimeRange Hours(int from, int to)
        {
            return new TimeRange(DateTime.Today.AddHours(from), DateTime.Today.AddHours(to));
        }

        // Starts the app with its database in the folder, as the launcher does; scheduleLocation: another gateway URL.
        public FormsHost Start(string folder, string dispatcherId = "d1", string photo = null, string scheduleLocation = null)
        {
            // Each test folder has its own database file, so states never carry over between
            // tests. Only a second Start on the same folder reopens them.
            var host = new FormsHost(new Dictionary<string, object>
            {
                ["ScheduleLocation"] = scheduleLocation ?? Url,
                ["DispatcherId"] = dispatcherId,
                ["DBPath"] = Path.Combine(folder, "DriverApp.db3")
            }, photo);
            host.Create(() => new App());
            host.Start();
            return host;
        }

        // Starts the app, starts the shift and picks the van: the schedule shows.
        public FormsHost StartVan(string folder, string van = "7")
        {
            var host = Start(folder);
            host.Run("tap Start Shift");
            host.Run("tap Van " + van);
            return host;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    // A test class on the gateway, each test with its own app folder.
    public abstract class CargoTests : IClassFixture<CargoGateway>, IDisposable
    {
        protected readonly CargoGateway _gateway;
        /// <summary>
        /// xUnit builds a new instance for every test, so every test gets a new empty temp folder.
        /// </summary>
        protected readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        protected CargoTests(CargoGateway gateway)
        {
            _gateway = gateway;
        }

        public virtual void Dispose()
        {
            // The delete is recursive so that it also removes the app's database file.
            Directory.Delete(_folder, true);
        }
    }
}
