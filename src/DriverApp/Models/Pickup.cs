using SQLite;

namespace DriverApp.Models
{
    // One stop of the van's schedule, a row of the pickup table
    public class Pickup
    {
        /// <summary>
        /// The primary key is what lets upserts replace an existing row, so there is one row per
        /// order.
        /// </summary>
        [PrimaryKey]
        public string OrderId { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// The times are stored as text and are not parsed here.
        /// </summary>
        public string ArrivalTime { get; set; }
        public string DepartureTime { get; set; }
        public PickupType PickupType { get; set; }
    }
}
