// Example of the cargo driver gateway client: a tour for one van, two reserved slots, an amend, a cancel, the health.
using System;
using System.Collections.Generic;
using DriverApp.Models;

namespace DriverApp.Example
{
    /// <summary>
    /// Runs the gateway operations once against a live gateway and prints each result to the
    /// console.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The arguments are the gateway URL, the dispatcher id and the vehicle id, plus an
        /// optional --keep switch. Exit code 0 means every step finished; 1 means a usage error or
        /// any failure.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: example <gateway url> <dispatcher id> <vehicle id> [--keep]");
                return 1;
            }
            string dispatcherId = args[1], vehicleId = args[2];
            // --keep is found at any position. With it, the cancel and the tour delete are
            // skipped, so the tour and both reservations stay on the gateway.
            bool keep = Array.IndexOf(args, "--keep") >= 0;
            // Today is local midnight, so the shift is 07:00 to 19:00 local time. It is sent as
            // UTC by the client's settings.
            DateTime today = DateTime.Today;
            try
            {
                using (var client = new DeliverySlotsAPI(new Uri(args[0])))
                {
                    var depot = new Location(51.5072, -0.1276) { Name = "Depot, 1 Dock Road" };
                    var shift = new TimeRange(today.AddHours(7), today.AddHours(19));
                    // Check throws on an Error result, so a refused tour stops the run before any
                    // slot is requested.
                    long tourId = Check<CreateTourOKResponse>(client.CreateTour(new TourRequest(vehicleId, dispatcherId, shift, depot))).Id.Value;
                    Console.WriteLine("CreateTour: tour {0} for van {1}", tourId, vehicleId);

                    var ranges = new List<TimeRange>();
                    // Hours 8, 10, 12, 14 and 16 give five two-hour ranges, from 08:00-10:00 to
                    // 16:00-18:00.
                    for (int hour = 8; hour < 18; hour += 2)
                    {
                        ranges.Add(new TimeRange(today.AddHours(hour), today.AddHours(hour + 2)));
                    }
                    var slots = Check<IList<Slot>>(client.GetSlots(dispatcherId, new GetSlotsRequest(ranges, depot, 600)));
                    Console.WriteLine("GetSlots:");
                    foreach (var slot in slots)
                    {
                        // Slot times arrive as UTC, because the client deserializes with UTC
                        // handling, and are shown in local time.
                        Console.WriteLine("  {0:HH:mm}-{1:HH:mm} cost {2}", slot.Start.ToLocalTime(), slot.End.ToLocalTime(), slot.Cost);
                    }

                    var first = new Location(51.5155, -0.0922) { Name = "12 Wood Street" };
                    var second = new Location(51.5033, -0.1196) { Name = "4 York Road" };
                    // The first two slots are booked in the order the gateway returned them. Fewer
                    // than three slots makes an index below throw, which ends in the Failed
                    // message.
                    long firstId = Reserve(client, dispatcherId, slots[0], first);
                    long secondId = Reserve(client, dispatcherId, slots[1], second);
                    ListTours(client, dispatcherId, today);

                    // The second reservation is moved to the third slot's range and keeps its
                    // location.
                    var amend = new ReservationRequest(new TimeRange(slots[2].Start, slots[2].End), second, 600);
                    // Describe reports an Error result instead of throwing, so a refused amend
                    // does not stop the run. Any other result prints done.
                    Console.WriteLine("AmendReservation {0} to {1:HH:mm}: {2}", secondId, slots[2].Start.ToLocalTime(), Describe(client.AmendReservation(secondId, amend)));
                    if (!keep)
                    {
                        // The cancel runs before the tour delete, and the listing between them
                        // shows the tour without the cancelled stop.
                        Console.WriteLine("CancelReservation {0}: {1}", firstId, Describe(client.CancelReservation(firstId)));
                        ListTours(client, dispatcherId, today);
                        Console.WriteLine("DeleteTour {0}: {1}", tourId, Describe(client.DeleteTour(tourId)));
                    }
                    // The final listing runs in both modes, so the effect of deleting or keeping
                    // the tour can be seen.
                    ListTours(client, dispatcherId, today);

                    // Health is not passed through Check. Its operation is typed Status, so a
                    // failing status throws instead of returning an Error.
                    var health = client.Health();
                    Console.WriteLine("Health: {0}, database {1}, routing {2}, service {3} {4} ({5}, built {6:u}) at {7}", health.StatusProperty,
                        health.Database.Status, health.Routing.Status, health.Service.Name, health.Service.Version, health.Service.Environment,
                        health.Service.BuildDate, health.Service.Ip);
                }
                return 0;
            }
            catch (Exception ex)
            {
                // This catches gateway errors raised by Check, HTTP status exceptions, a bad URL
                // and too few slots alike.
                Console.WriteLine("Failed: {0}", ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Books the slot's exact start and end at the given location and returns the new
        /// reservation id.
        /// </summary>
        private static long Reserve(DeliverySlotsAPI client, string dispatcherId, Slot slot, Location location)
        {
            var request = new ReservationRequest(new TimeRange(slot.Start, slot.End), location, 600);
            long id = Check<SetSlotOKResponse>(client.SetSlot(dispatcherId, request)).Id.Value;
            Console.WriteLine("SetSlot {0:HH:mm}-{1:HH:mm} at {2}: reservation {3}", slot.Start.ToLocalTime(), slot.End.ToLocalTime(), location.Name, id);
            return id;
        }

        private static void ListTours(DeliverySlotsAPI client, string dispatcherId, DateTime today)
        {
            // The window runs from local midnight today to local midnight tomorrow.
            var tours = Check<IList<Tour>>(client.ListTours(dispatcherId, today, today.AddDays(1)));
            Console.WriteLine("ListTours {0}: {1} tour(s)", dispatcherId, tours.Count);
            foreach (var tour in tours)
            {
                Console.WriteLine("  tour {0}, van {1}, shift {2:HH:mm}-{3:HH:mm}", tour.Id, tour.VehicleId, tour.Shift.Start.ToLocalTime(), tour.Shift.End.ToLocalTime());
                foreach (var wayPoint in tour.WayPoints)
                {
                    // {2,-6} left-aligns the type in six columns and {3,3} right-aligns the id in
                    // three. A way point without a location prints an empty name.
                    Console.WriteLine("    {0:HH:mm}-{1:HH:mm} {2,-6} {3,3} {4}", wayPoint.TimeSlot.Start.ToLocalTime(), wayPoint.TimeSlot.End.ToLocalTime(),
                        wayPoint.Type, wayPoint.WayPointID, wayPoint.Location == null ? "" : wayPoint.Location.Name);
                }
            }
        }

        /// <summary>The operation's result, or an exception with the gateway's Error.</summary>
        private static T Check<T>(object result)
        {
            var error = result as Error;
            if (error != null)
            {
                throw new InvalidOperationException(string.Format("gateway error {0} {1}: {2}", error.Status, error.ErrorProperty, error.Message));
            }
            // A result that is neither an Error nor a T throws InvalidCastException here.
            return (T)result;
        }

        /// <summary>
        /// Unlike Check, this never throws: it turns any result into a one-line status for
        /// printing.
        /// </summary>
        private static string Describe(object result)
        {
            var error = result as Error;
            return error == null ? "done" : string.Format("error {0}: {1}", error.Status, error.Message);
        }
    }
}
