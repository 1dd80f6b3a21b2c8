using Microsoft.Rest;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DriverApp.Models
{
    /// <summary>
    /// Time slot request model
    /// </summary>
    public class GetSlotsRequest
    {
        /// <summary>
        /// Initializes a new instance of the GetSlotsRequest class.
        /// </summary>
        public GetSlotsRequest() { }

        /// <summary>
        /// Initializes a new instance of the GetSlotsRequest class.
        /// </summary>
        public GetSlotsRequest(System.Collections.Generic.IList<TimeRange> timeSlots, Location toLocation, long serviceTime, System.Collections.Generic.IDictionary<string, int?> constraints = default(System.Collections.Generic.IDictionary<string, int?>))
        {
            // Constraints is optional and stays null when not given.
            TimeSlots = timeSlots;
            ToLocation = toLocation;
            ServiceTime = serviceTime;
            Constraints = constraints;
        }

        /// <summary>
        /// Represents available time slots
        /// </summary>
        [JsonProperty(PropertyName = "timeSlots")]
        public System.Collections.Generic.IList<TimeRange> TimeSlots { get; set; }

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
            // Only a null list is rejected; an empty TimeSlots list passes.
            if (TimeSlots == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "TimeSlots");
            }
            if (ToLocation == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "ToLocation");
            }
            if (TimeSlots != null)
            {
                // Distinct uses default equality, and TimeRange does not override Equals. Two
                // separate instances with the same Start and End count as distinct and pass. Only
                // the same instance listed twice, or more than one null, throws.
                if (TimeSlots.Count != TimeSlots.Distinct().Count())
                {
                    throw new ValidationException(ValidationRules.UniqueItems, "TimeSlots");
                }
                foreach (var element in TimeSlots)
                {
                    // Null entries are allowed in the list and are skipped.
                    if (element != null)
                    {
                        element.Validate();
                    }
                }
            }
            if (ToLocation != null)
            {
                ToLocation.Validate();
            }
            // ServiceTime is in seconds; 0 is accepted and -1 throws.
            if (ServiceTime < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "ServiceTime", 0);
            }
        }
    }
}
