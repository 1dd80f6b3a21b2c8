namespace DriverApp.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    
    /// <summary>
    /// Way point of the trip.
    /// </summary>
    public class TripWayPoint
    {
        /// <summary>
        /// Initializes a new instance of the TripWayPoint class.
        /// </summary>
        public TripWayPoint()
        {
        }
    
        /// <summary>
        /// Initializes a new instance of the TripWayPoint class.
        /// </summary>
        /// <param name="wayPointID">Identifier of the waypoint.</param>
        /// <param name="type">Type of the waypoint.</param>
        /// <param name="timeSlot">Time slot for the arrival on the
        /// waypoint.</param>
        /// <param name="location">Location of the waypoint.</param>
        /// <param name="serviceTime">Time for loading or unloading cargo,
        /// in minutes.</param>
        /// <param name="tripToNext">Distance and time to the next
        /// waypoint.</param>
        /// <param name="constraints">Dictionary which contains cargo
        /// identifier and value of the cargo to load or to unload.</param>
        public TripWayPoint(string type, TimeRange timeSlot, long? wayPointID = default(long?), Location location = default(Location), long? serviceTime = default(long?), Trip tripToNext = default(Trip), IDictionary<string, int?> constraints = default(IDictionary<string, int?>))
        {
            // Only type and timeSlot are required; the others default to null. This class does not
            // override Equals, so Tour's uniqueness check compares instances, not values.
            WayPointID = wayPointID;
            Type = type;
            TimeSlot = timeSlot;
            Location = location;
            ServiceTime = serviceTime;
            TripToNext = tripToNext;
            Constraints = constraints;
        }
    
        /// <summary>
        /// Identifier of the waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "wayPointID")]
        public long? WayPointID { get; set; }
    
        /// <summary>
        /// Type of the waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    
        /// <summary>
        /// Time slot for the arrival on the waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "timeSlot")]
        public TimeRange TimeSlot { get; set; }
    
        /// <summary>
        /// Location of the waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "location")]
        public Location Location { get; set; }
    
        /// <summary>
        /// Time for loading or unloading cargo, in minutes.
        /// </summary>
        [JsonProperty(PropertyName = "serviceTime")]
        public long? ServiceTime { get; set; }
    
        /// <summary>
        /// Distance and time to the next waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "tripToNext")]
        public Trip TripToNext { get; set; }
    
        /// <summary>
        /// Dictionary which contains cargo identifier and value of the cargo
        /// to load or to unload.
        /// </summary>
        [JsonProperty(PropertyName = "constraints")]
        public IDictionary<string, int?> Constraints { get; set; }
    
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Type may be any non-null string, including an empty one. Its value is not checked
            // against any list.
            if (Type == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Type");
            }
            if (TimeSlot == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "TimeSlot");
            }
            if (this.TimeSlot != null)
            {
                this.TimeSlot.Validate();
            }
            // Location is optional here, unlike in UnscheduledWayPoint, and is validated only when
            // present.
            if (this.Location != null)
            {
                this.Location.Validate();
            }
            // ServiceTime is nullable, and a null value makes the lifted comparison false. So null
            // passes, as does 0, while -5 throws.
            if (ServiceTime < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "ServiceTime", 0);
            }
            // WayPointID and Constraints are never checked, so null or empty values pass.
            // TripToNext is validated only when set.
            if (this.TripToNext != null)
            {
                this.TripToNext.Validate();
            }
        }
    }
}
