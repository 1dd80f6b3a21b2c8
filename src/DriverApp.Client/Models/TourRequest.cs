namespace DriverApp.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    
    /// <summary>
    /// Description of the trip.
    /// </summary>
    public class TourRequest
    {
        /// <summary>
        /// Initializes a new instance of the TourRequest class.
        /// </summary>
        public TourRequest()
        {
        }
    
        /// <summary>
        /// Initializes a new instance of the TourRequest class.
        /// </summary>
        /// <param name="vehicleId">Vehicle identifier.</param>
        /// <param name="dispatcherId">Dispatcher identifier.</param>
        /// <param name="shift">Shift of the trip.</param>
        /// <param name="capacity">Dictionary which contains cargo identifier
        /// and capacity of transportation.</param>
        public TourRequest(string vehicleId, string dispatcherId, TimeRange shift, Location origin, BreakModel breakTime = default(BreakModel), IDictionary<string, int?> capacity = default(IDictionary<string, int?>))
        {
            // The constructor only stores the arguments, and breakTime and capacity default to
            // null. Capacity is optional here, unlike in Tour, and Validate never inspects it.
            VehicleId = vehicleId;
            DispatcherId = dispatcherId;
            Shift = shift;
            Origin = origin;
            BreakTime = breakTime;
            Capacity = capacity;
        }
    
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
        /// Validate requires this to be non-null and then validates it. Tour carries no matching
        /// Origin field.
        /// </summary>
        [JsonProperty(PropertyName = "origin")]
        public Location Origin { get; set; }
    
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
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The first null among VehicleId, DispatcherId, Shift and Origin throws, so callers
            // see one error at a time. Empty strings pass.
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
            if (Origin == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Origin");
            }
            // Nested checks run in the order Shift, Origin, BreakTime, and only after all required
            // fields are present. BreakTime is validated only when set.
            if (this.Shift != null)
            {
                this.Shift.Validate();
            }
            if (this.Origin != null)
            {
                this.Origin.Validate();
            }
            if (this.BreakTime != null)
            {
                this.BreakTime.Validate();
            }
        }
    }
}
