/*
 * Loads today's tours and turns the chosen van's way points into pickups that keep their saved
 * states. LoadPickups first reloads the saved states from the pickup table. It then fetches tours
 * from local midnight to the next midnight from the gateway at ScheduleLocation and groups their
 * way points by vehicle id. BuildPickup must come after it, with SelectedVan set to one of those
 * vehicle ids. SavePickup writes a state both in memory and in the table, and Reset clears both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using DriverApp.Models;
using DriverApp.ViewModels;

namespace DriverApp.Services
{
    // The day's tours from the gateway at ScheduleLocation, and the chosen van's pickups
    public class RoutesService : IRoutesService
    {
        private readonly IPickupTable _pickupTable;
        /// <summary>
        /// Maps each order id to its last saved state. It is filled from the table and updated by
        /// SavePickup.
        /// </summary>
        private readonly Dictionary<string, PickupType> _savedStates = new Dictionary<string, PickupType>();

        public PBSchedule Routes { get; set; } = new PBSchedule();
        public string SelectedVan { get; set; }
        public string ScheduleLocation { get; set; }
        public string DispatcherId { get; set; }
        public ObservableCollection<PickupModel> Pickups { get; set; } = new ObservableCollection<PickupModel>();

        public RoutesService(IPickupTable pickupTable)
        {
            _pickupTable = pickupTable;
        }

        // Reads the states saved in the pickup table
        public async Task Initialise()
        {
            // Clearing first means rows deleted from the table do not survive in memory.
            _savedStates.Clear();
            foreach (var pickup in await _pickupTable.GetPickupsAsync())
                _savedStates[pickup.Pickup.OrderId] = pickup.Pickup.PickupType;
        }

        public async Task LoadPickups()
        {
            await Initialise();

            IList<Tour> tours;
            // A new client is made for each load and disposed once the tours are read.
            using (var api = new DeliverySlotsAPI(new Uri(ScheduleLocation)))
            {
                // If the result is not a tour list, the as cast yields null and the loop below
                // sees an empty list.
                tours = await api.ListToursAsync(DispatcherId, DateTime.Today, DateTime.Today.AddDays(1)) as IList<Tour>;
            }

            // Routes is replaced rather than merged, so tours gone from the gateway disappear.
            // Several tours for one van are joined in the order they were returned.
            Routes = new PBSchedule();
            foreach (var tour in tours ?? new List<Tour>())
            {
                if (!Routes.Vans.ContainsKey(tour.VehicleId))
                    Routes.Vans[tour.VehicleId] = new List<TripWayPoint>();
                Routes.Vans[tour.VehicleId].AddRange(tour.WayPoints);
            }
        }

        public Task BuildPickup()
        {
            Pickups.Clear();
            // An unloaded or unknown SelectedVan throws KeyNotFoundException.
            foreach (var wayPoint in Routes.Vans[SelectedVan])
            {
                var pickup = new Pickup
                {
                    OrderId = wayPoint.WayPointID?.ToString(),
                    Name = wayPoint.Location.Name,
                    Latitude = wayPoint.Location.Latitude,
                    Longitude = wayPoint.Location.Longitude,
                    ArrivalTime = wayPoint.TimeSlot.Start.ToLocalTime().ToString("HH:mm"),
                    DepartureTime = wayPoint.TimeSlot.End.ToLocalTime().ToString("HH:mm")
                };
                // The null check keeps way points without an id out of the lookup, because a null
                // dictionary key would throw.
                if (pickup.OrderId != null && _savedStates.ContainsKey(pickup.OrderId))
                    pickup.PickupType = _savedStates[pickup.OrderId];

                Pickups.Add(new PickupModel(pickup));
            }
            return Task.CompletedTask;
        }

        public void SavePickup(PickupModel pickup)
        {
            // A depot (a way point with no id) has no state
            if (pickup.IsDepot)
                return;
            _savedStates[pickup.Pickup.OrderId] = pickup.Pickup.PickupType;
            // Wait blocks until the row is written, so the state is stored before the method
            // returns.
            _pickupTable.UpsertPickupAsync(pickup).Wait();
        }

        public Task Reset()
        {
            _savedStates.Clear();
            Pickups.Clear();
            // Memory is cleared at once, while the table is cleared by the returned task.
            return _pickupTable.RemoveAllAsync();
        }

        public string BuildEmailSchedule()
        {
            var text = new StringBuilder();
            text.AppendLine($"Schedule of Van {SelectedVan}");
            foreach (var pickup in Pickups)
            {
                var state = pickup.IsDepot ? "" : pickup.Pickup.PickupType.ToString();
                // TrimEnd removes the trailing spaces left when a depot has an empty state.
                text.AppendLine($"{pickup.FormattedTime}  {pickup.DisplayOrderId}  {pickup.Address}  {state}".TrimEnd());
            }
            return text.ToString();
        }
    }
}
