using System.Collections.Generic;

namespace DriverApp.Models
{
    // The day's way points of each van, by vehicle id
    public class PBSchedule
    {
        /// <summary>
        /// The property is get-only, but the dictionary is filled and changed in place.
        /// </summary>
        public Dictionary<string, List<TripWayPoint>> Vans { get; } = new Dictionary<string, List<TripWayPoint>>();
    }
}
