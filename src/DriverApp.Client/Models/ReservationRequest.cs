using Microsoft.Rest;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace DriverApp.Models
{
    /// <summary>
    /// Reservation request model
    /// </summary>
    public class ReservationRequest
    {
        /// <summary>
        /// Initializes a new instance of the ReservationRequest class.
        /// </summary>
        public ReservationRequest() { }

        /// <summary>
        /// Initializes a new instance of the ReservationRequest class.
        /// </summary>
        public ReservationRequest(TimeRange timeSlot, Location toLocation, long serviceTime, System.Collections.Generic.IDictionary<string, int?> constraints = default(System.Collections.Generic.IDictionary<string, int?>))
        {
            // The parameterless constructor leaves TimeSlot and ToLocation null, which Validate
            // rejects.
            TimeSlot = timeSlot;
            ToLocation = toLocation;
            ServiceTime = serviceTime;
            Constraints = constraints;
        }

        /// <summary>
        /// Represents a time range
        /// </summary>
        [JsonProperty(PropertyName = "timeSlot")]
        public TimeRange TimeSlot { get; set; }

        [JsonProperty(PropertyName = "toLocation")]
        public Location ToLocation { get; set; }

        /// <summary>
        /// Estimated time on delivery location in seconds
        /// </summary>
        [JsonProperty(PropertyName = "serviceTime")]
        public long ServiceTime { get; set; }

        /// <summary>
        /// Constraints is never validated; it may be null, and its values may be null.
        /// </summary>
        [JsonProperty(PropertyName = "constraints")]
        public System.Collections.Generic.IDictionary<string, int?> Constraints { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Both required references are checked before any nested Validate runs. A null
            // TimeSlot is reported ahead of a null ToLocation.
            if (TimeSlot == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "TimeSlot");
            }
            if (ToLocation == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "ToLocation");
            }
            if (TimeSlot != null)
            {
                // TimeRange.Validate accepts any Start and End, so this adds no check on the
                // times.
                TimeSlot.Validate();
            }
            if (ToLocation != null)
            {
                ToLocation.Validate();
            }
            // ServiceTime is in seconds and must be at least 0.
            if (ServiceTime < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "ServiceTime", 0);
            }
        }
    }
}
