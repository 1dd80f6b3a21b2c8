namespace DriverApp.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    
    /// <summary>
    /// Unscheduled way point.
    /// </summary>
    public class UnscheduledWayPoint
    {
        /// <summary>
        /// Initializes a new instance of the UnscheduledWayPoint class.
        /// </summary>
        public UnscheduledWayPoint()
        {
        }
    
        /// <summary>
        /// Initializes a new instance of the UnscheduledWayPoint class.
        /// </summary>
        /// <param name="id">Identifier of the waypoint.</param>
        /// <param name="slot">Time slot for the arrival on the
        /// waypoint.</param>
        /// <param name="location">Location of the waypoint.</param>
        /// <param name="serviceTime">Time for loading or unloading cargo,
        /// in minutes.</param>
        /// <param name="constraints">Dictionary which contains cargo
        /// identifier and value of the cargo to load or to unload.</param>
        public UnscheduledWayPoint(long id, TimeRange slot, Location location, long serviceTime, IDictionary<string, int?> constraints)
        {
            // Id and ServiceTime are non-nullable, so when a JSON payload omits them they stay 0,
            // which passes the ServiceTime check.
            Id = id;
            Slot = slot;
            Location = location;
            ServiceTime = serviceTime;
            Constraints = constraints;
        }
    
        /// <summary>
        /// Identifier of the waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }
    
        /// <summary>
        /// Time slot for the arrival on the waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "slot")]
        public TimeRange Slot { get; set; }
    
        /// <summary>
        /// Location of the waypoint.
        /// </summary>
        [JsonProperty(PropertyName = "location")]
        public Location Location { get; set; }
    
        /// <summary>
        /// Time for loading or unloading cargo, in minutes.
        /// </summary>
        [JsonProperty(PropertyName = "serviceTime")]
        public long ServiceTime { get; set; }
    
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
            // This is stricter than TripWayPoint: Slot, Location and Constraints are all required,
            // and the first null one throws. An empty Constraints dictionary still passes.
            if (Slot == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Slot");
            }
            if (Location == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Location");
            }
            if (Constraints == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Constraints");
            }
            // Slot is validated before Location, and both before ServiceTime, so a nested error is
            // reported ahead of a negative ServiceTime.
            if (this.Slot != null)
            {
                this.Slot.Validate();
            }
            if (this.Location != null)
            {
                this.Location.Validate();
            }
            // The minimum is inclusive: 0 passes and -1 throws. Id is never checked, so 0 or
            // negative identifiers pass.
            if (ServiceTime < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "ServiceTime", 0);
            }
        }
    }
}
