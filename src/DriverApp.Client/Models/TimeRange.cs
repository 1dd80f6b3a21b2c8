using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Represents a time range
    /// </summary>
    public class TimeRange
    {
        /// <summary>
        /// Initializes a new instance of the TimeRange class.
        /// </summary>
        public TimeRange() { }

        /// <summary>
        /// Initializes a new instance of the TimeRange class.
        /// </summary>
        public TimeRange(System.DateTime start, System.DateTime end)
        {
            // Start and End are stored as given; End may precede Start.
            Start = start;
            End = end;
        }

        /// <summary>
        /// Neither bound is checked, so a default DateTime is accepted.
        /// </summary>
        [JsonProperty(PropertyName = "start")]
        public System.DateTime Start { get; set; }

        /// <summary>
        /// End is not compared with Start anywhere in this type's Validate.
        /// </summary>
        [JsonProperty(PropertyName = "end")]
        public System.DateTime End { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
        }
    }
}
