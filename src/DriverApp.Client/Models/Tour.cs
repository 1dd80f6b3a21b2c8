namespace DriverApp.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// Description of the trip.
    /// </summary>
    public class Tour
    {
        /// <summary>
        /// Initializes a new instance of the Tour class.
        /// </summary>
        public Tour()
        {
        }
    
        /// <summary>
        /// Initializes a new instance of the Tour class.
        /// </summary>
        /// <param name="id">Tour identifier.</param>
        /// <param name="vehicleId">Vehicle identifier.</param>
        /// <param name="dispatcherId">Dispatcher identifier.</param>
        /// <param name="shift">Shift of the trip.</param>
        /// <param name="capacity">Dictionary which contains cargo identifier
        /// and capacity of transportation.</param>
        /// <param name="wayPoints">List of the way points on the trip.</param>
        /// <param name="version">Version of the material. It is updated each
        /// time the material changes.</param>
        public Tour(int id, string vehicleId, string dispatcherId, TimeRange shift, IDictionary<string, int?> capacity, IList<TripWayPoint> wayPoints, long version, BreakModel breakTime = default(BreakModel))
        {
            // The constructor only stores its arguments and checks nothing. breakTime defaults to
            // null and stays optional, so call Validate before sending.
            Id = id;
            VehicleId = vehicleId;
            DispatcherId = dispatcherId;
            Shift = shift;
            BreakTime = breakTime;
            Capacity = capacity;
            WayPoints = wayPoints;
            Version = version;
        }
    
        /// <summary>
        /// Tour identifier.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
    
        /// <summary>
        /// Vehicle identifier.
        /// </summary>
        [JsonProperty(PropertyName = "vehicleId")]
        public string VehicleId { get; set; }
    
        /// <summary>
        /// Dispatcher identifier.
        /// </summary>
        [JsonProperty(PropertyName = "dispatcherId")]
        public string DispatcherId { get; set; }
    
        /// <summary>
        /// Shift of the trip.
        /// </summary>
        [JsonProperty(PropertyName = "shift")]
        public TimeRange Shift { get; set; }
    
        /// <summary>
        /// Time of the break.
        /// </summary>
        [JsonProperty(PropertyName = "breakTime")]
        public BreakModel BreakTime { get; set; }
    
        /// <summary>
        /// Dictionary which contains cargo identifier and capacity of
        /// transportation.
        /// </summary>
        [JsonProperty(PropertyName = "capacity")]
        public IDictionary<string, int?> Capacity { get; set; }
    
        /// <summary>
        /// List of the way points on the trip.
        /// </summary>
        [JsonProperty(PropertyName = "wayPoints")]
        public IList<TripWayPoint> WayPoints { get; set; }
    
        /// <summary>
        /// Version of the material. It is updated each time the material
        /// changes.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public long Version { get; set; }
    
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Required fields are checked in this order, and the first null one throws, so only
            // one error is reported at a time. An empty string passes, and neither Version nor the
            // contents of Capacity are ever checked.
            if (VehicleId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "VehicleId");
            }
            if (DispatcherId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "DispatcherId");
            }
            if (Shift == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Shift");
            }
            if (Capacity == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Capacity");
            }
            if (WayPoints == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "WayPoints");
            }
            // Nested objects are validated only after every required field is non-null, so a
            // missing field is reported before any nested error.
            if (this.Shift != null)
            {
                this.Shift.Validate();
            }
            if (this.BreakTime != null)
            {
                this.BreakTime.Validate();
            }
            if (this.WayPoints != null)
            {
                // At least two waypoints are required; a list of one throws MinItems with the
                // limit 2.
                if (this.WayPoints.Count < 2)
                {
                    throw new ValidationException(ValidationRules.MinItems, "WayPoints", 2);
                }
                // Distinct uses default equality, and TripWayPoint does not override Equals, so
                // only the same instance listed twice fails here. Two separate objects with equal
                // values pass, while two null entries count as duplicates.
                if (this.WayPoints.Count != this.WayPoints.Distinct().Count())
                {
                    throw new ValidationException(ValidationRules.UniqueItems, "WayPoints");
                }
                foreach (var element in this.WayPoints)
                {
                    // A null entry is skipped rather than rejected, so a single null waypoint
                    // passes validation.
                    if (element != null)
                    {
                        element.Validate();
                    }
                }
            }
        }
    }
}
