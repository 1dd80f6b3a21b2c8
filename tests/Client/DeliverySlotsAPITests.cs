using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DriverApp;
using DriverApp.Gateway;
using DriverApp.Models;
using Microsoft.Rest;
using Xunit;

namespace DriverApp.Tests.Client
{
    public class DeliverySlotsAPITests : IDisposable
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 10, 0, 0, 0, DateTimeKind.Utc);
        private readonly GatewayServer _server = new GatewayServer();
        private readonly DeliverySlotsAPI _client;
        private readonly Location _depot = new Location(51.5, -0.1) { Name = "Depot" };

        public DeliverySlotsAPITests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server.Start(port);
            _client = new DeliverySlotsAPI(new Uri("http://127.0.0.1:" + port));
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Stop();
        }

        private static TimeRange Hours(int from, int to)
        {
            return new TimeRange(Day.AddHours(from), Day.AddHours(to));
        }

        private long CreateTour(string vehicleId, int from, int to)
        {
            return ((CreateTourOKResponse)_client.CreateTour(new TourRequest(vehicleId, "d1", Hours(from, to), _depot))).Id.Value;
        }

        private long Reserve(int from, int to, string name)
        {
            var request = new ReservationRequest(Hours(from, to), new Location(51.6, -0.2) { Name = name }, 600);
            return ((SetSlotOKResponse)_client.SetSlot("d1", request)).Id.Value;
        }

        private IList<Tour> Tours(int from = 0, int to = 24)
        {
            return (IList<Tour>)_client.ListTours("d1", Day.AddHours(from), Day.AddHours(to));
        }

        [Fact]
        public void Tours_AreCreatedListedAmendedAndDeleted()
        {
            long id = CreateTour("7", 8, 12);
            var tour = Tours().Single();
            Assert.Equal(new object[] { id, "7", "d1", Day.AddHours(8) }, new object[] { (long)tour.Id, tour.VehicleId, tour.DispatcherId, tour.Shift.Start });
            Assert.All(tour.WayPoints, w => Assert.Equal(new object[] { "depot", null, "Depot" }, new object[] { w.Type, w.WayPointID, w.Location.Name }));
            Assert.Equal(new[] { Day.AddHours(8), Day.AddHours(12) }, tour.WayPoints.Select(w => w.TimeSlot.Start));
            Assert.Empty(Tours(12, 24));

            Assert.Null(_client.AmendTour(id, new TourRequest("9", "d1", Hours(13, 17), _depot)));
            tour = Tours(12, 24).Single();
            Assert.Equal(new object[] { "9", Day.AddHours(17) }, new object[] { tour.VehicleId, tour.WayPoints.Last().TimeSlot.Start });

            Assert.Null(_client.DeleteTour(id));
            Assert.Empty(Tours());
        }

        [Fact]
        public void Slots_AreOfferedInsideShiftsCheapestFirst_AndReservedInTimeOrder()
        {
            CreateTour("7", 8, 12);
            long late = Reserve(10, 11, "Late");
            long early = Reserve(9, 10, "Early");
            var wayPoints = Tours().Single().WayPoints;
            Assert.Equal(new object[] { null, early, late, null }, wayPoints.Select(w => (object)w.WayPointID));
            Assert.Equal(new object[] { "pickup", "Early", Day.AddHours(9), 10L }, new object[] { wayPoints[1].Type, wayPoints[1].Location.Name, wayPoints[1].TimeSlot.Start, wayPoints[1].ServiceTime });

            Reserve(10, 11, "Again");
            var request = new GetSlotsRequest(new List<TimeRange> { Hours(10, 11), Hours(9, 10), Hours(11, 12), Hours(12, 13) }, _depot, 0);
            var slots = (IList<Slot>)_client.GetSlots("d1", request);
            Assert.Equal(new[] { "11:0", "9:1", "10:2" }, slots.Select(s => s.Start.Hour + ":" + s.Cost));

            var error = (Error)_client.SetSlot("d1", new ReservationRequest(Hours(12, 13), _depot, 0));
            Assert.Equal(400, error.Status);
        }

        [Fact]
        public void Reservations_AreAmendedAndCancelled()
        {
            CreateTour("7", 8, 12);
            long first = Reserve(9, 10, "First");
            long second = Reserve(10, 11, "Second");
            Assert.Null(_client.AmendReservation(first, new ReservationRequest(Hours(11, 12), new Location(1, 2) { Name = "Moved" }, 0)));
            var wayPoints = Tours().Single().WayPoints;
            Assert.Equal(new object[] { second, first }, new object[] { wayPoints[1].WayPointID, wayPoints[2].WayPointID });
            Assert.Equal("Moved", wayPoints[2].Location.Name);

            Assert.Equal(400, _client.AmendReservation(first, new ReservationRequest(Hours(12, 13), _depot, 0)).Status);
            Assert.Equal(first, Tours().Single().WayPoints[2].WayPointID);

            Assert.Null(_client.CancelReservation(second));
            Assert.Equal(new long?[] { null, first, null }, Tours().Single().WayPoints.Select(w => w.WayPointID));
        }

        [Fact]
        public void Health_ReportsUp()
        {
            var health = _client.Health();
            health.Validate();
            Assert.Equal(new[] { "UP", "UP", "127.0.0.1" }, new[] { health.StatusProperty, health.Service.Status, health.Service.Ip });
        }

        [Fact]
        public void Errors_InvalidBodyUnknownIdAndUnexpectedStatus()
        {
            var tour = new TourRequest("7", "d1", Hours(8, 12), new Location(100, 0));
            var invalid = Assert.Throws<ValidationException>(() => _client.CreateTour(tour));
            Assert.Equal("Latitude", invalid.Target);
            Assert.Equal(0, _server.Requests);

            var notFound = (Error)_client.DeleteTour(42);
            Assert.Equal(new object[] { 404, "/tours/42" }, new object[] { notFound.Status, notFound.Path });
            Assert.Equal(404, _client.CancelReservation(42).Status);

            _client.BaseUri = new Uri(_client.BaseUri, "/nowhere/");
            var unexpected = Assert.Throws<HttpOperationException>(() => _client.Health());
            Assert.Equal(HttpStatusCode.NotFound, unexpected.Response.StatusCode);
            Assert.EndsWith("/nowhere/health", unexpected.Request.RequestUri.ToString());
        }
    }
}
