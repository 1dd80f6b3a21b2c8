/*
 * Tests call the DeliverySlotsAPI client against a GatewayServer that CargoGateway.Start brings
 * up, using the address it returns. Each test changes state through the client and reads it back
 * through ListTours for one fixed UTC day, so reservations are checked as waypoints of the tour.
 * Successful changes return null, while an unknown id comes back as an Error carrying its status
 * and path. An invalid body throws ValidationException, and a status the call does not model
 * throws HttpOperationException. Dispose disposes the client and stops the server; xUnit makes a
 * new instance for each test, so each test gets its own server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DriverApp;
using DriverApp.Gateway;
using DriverApp.Models;
using DriverApp.Tests.Cargo;
using Microsoft.Rest;
using Xunit;

namespace DriverApp.Tests.Client
{
    // Each client call reaches its route on the gateway stand-in with the body's values, and its typed result comes back.
    public class DeliverySlotsAPITests : IDisposable
    {
        /// <summary>
        /// Every time is an offset from this UTC midnight, so the values sent and the values read
        /// back compare exactly.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 10, 0, 0, 0, DateTimeKind.Utc);
        private readonly GatewayServer _server = new GatewayServer();
        private readonly DeliverySlotsAPI _client;
        private readonly Location _depot = new Location(51.5, -0.1) { Name = "Depot" };

        public DeliverySlotsAPITests()
        {
            _client = new DeliverySlotsAPI(new Uri(CargoGateway.Start(_server)));
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Stop();
        }

        /// <summary>
        /// For example, Hours(8, 12) gives 08:00 to 12:00 on Day.
        /// </summary>
        private static TimeRange Hours(int from, int to)
        {
            return new TimeRange(Day.AddHours(from), Day.AddHours(to));
        }

        /// <summary>
        /// Covers all 24 hours of Day for dispatcher d1; the result is cast to a list of tours.
        /// </summary>
        private IList<Tour> Tours()
        {
            return (IList<Tour>)_client.ListTours("d1", Day, Day.AddHours(24));
        }

        [Fact]
        public void Tours_AreCreatedListedAmendedAndDeleted()
        {
            // The create result is cast to its OK response type to read the new tour's id.
            long id = ((CreateTourOKResponse)_client.CreateTour(new TourRequest("7", "d1", Hours(8, 12), _depot))).Id.Value;
            var tour = Tours().Single();
            // Comparing object arrays checks five fields in one assert; the id is cast to long to
            // match.
            Assert.Equal(new object[] { id, "7", "d1", Day.AddHours(8), "Depot" },
                new object[] { (long)tour.Id, tour.VehicleId, tour.DispatcherId, tour.Shift.Start, tour.WayPoints[0].Location.Name });

            // An amend that succeeds returns null and replaces the vehicle and the shift.
            Assert.Null(_client.AmendTour(id, new TourRequest("9", "d1", Hours(13, 17), _depot)));
            tour = Tours().Single();
            Assert.Equal(new object[] { "9", Day.AddHours(17) }, new object[] { tour.VehicleId, tour.Shift.End });

            Assert.Null(_client.DeleteTour(id));
            Assert.Empty(Tours());
        }

        [Fact]
        public void Slots_AreOfferedReservedAmendedAndCancelled()
        {
            _client.CreateTour(new TourRequest("7", "d1", Hours(8, 12), _depot));
            // Asking for the 9 to 10 window from the depot gives a single slot starting at 09:00.
            var slots = (IList<Slot>)_client.GetSlots("d1", new GetSlotsRequest(new List<TimeRange> { Hours(9, 10) }, _depot, 0));
            Assert.Equal(Day.AddHours(9), slots.Single().Start);

            var request = new ReservationRequest(Hours(9, 10), new Location(51.6, -0.2) { Name = "First" }, 600);
            // The reservation's id becomes the WayPointID of the new stop on the tour.
            long id = ((SetSlotOKResponse)_client.SetSlot("d1", request)).Id.Value;
            var stop = Tours().Single().WayPoints.Single(w => w.WayPointID == id);
            Assert.Equal(new object[] { "First", Day.AddHours(9) }, new object[] { stop.Location.Name, stop.TimeSlot.Start });

            Assert.Null(_client.AmendReservation(id, new ReservationRequest(Hours(11, 12), new Location(1, 2) { Name = "Moved" }, 0)));
            stop = Tours().Single().WayPoints.Single(w => w.WayPointID == id);
            Assert.Equal(new object[] { "Moved", Day.AddHours(11) }, new object[] { stop.Location.Name, stop.TimeSlot.Start });

            // Cancelling removes the stop but leaves the tour, so Single still finds it.
            Assert.Null(_client.CancelReservation(id));
            Assert.DoesNotContain(Tours().Single().WayPoints, w => w.WayPointID == id);
        }

        [Fact]
        public void Health_ComesBackTyped()
        {
            var health = _client.Health();
            // Validate throws if the typed result lacks a required value.
            health.Validate();
            Assert.NotNull(health.Service);
        }

        [Fact]
        public void Errors_InvalidBodyUnknownIdAndUnexpectedStatus()
        {
            // A latitude of 100 is out of range, so the client's model validation throws with
            // Latitude as its target.
            var tour = new TourRequest("7", "d1", Hours(8, 12), new Location(100, 0));
            var invalid = Assert.Throws<ValidationException>(() => _client.CreateTour(tour));
            Assert.Equal("Latitude", invalid.Target);

            // Id 42 does not exist, so the call returns an Error with 404 and the path it asked
            // for.
            var notFound = (Error)_client.DeleteTour(42);
            Assert.Equal(new object[] { 404, "/tours/42" }, new object[] { notFound.Status, notFound.Path });
            Assert.Equal(404, _client.CancelReservation(42).Status);

            // The leading slash replaces the base path, so Health asks for /nowhere/health, which
            // gets a 404 that Health does not model.
            _client.BaseUri = new Uri(_client.BaseUri, "/nowhere/");
            var unexpected = Assert.Throws<HttpOperationException>(() => _client.Health());
            Assert.Equal(HttpStatusCode.NotFound, unexpected.Response.StatusCode);
            Assert.EndsWith("/nowhere/health", unexpected.Request.RequestUri.ToString());
        }
    }
}
