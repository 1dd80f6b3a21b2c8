using Microsoft.Rest;
using Newtonsoft.Json;
using System.Linq;

namespace DriverApp.Models
{
    /// <summary>
    /// Time slot object
    /// </summary>
    public class Slot
    {
        /// <summary>
        /// Initializes a new instance of the Slot class.
        /// </summary>
        public Slot() { }

        /// <summary>
        /// Initializes a new instance of the Slot class.
        /// </summary>
        public Slot(System.DateTime start, System.DateTime end, int cost)
        {
            // Start, End and Cost are stored without checks.
            Start = start;
            End = end;
            Cost = cost;
        }

        /// <summary>
        /// Time slot start timestamp in UTC
        /// </summary>
        [JsonProperty(PropertyName = "start")]
        public System.DateTime Start { get; set; }

        /// <summary>
        /// Time slot end timestamp in UTC
        /// </summary>
        [JsonProperty(PropertyName = "end")]
        public System.DateTime End { get; set; }

        /// <summary>
        /// Slot cost from 0 to 2
        /// </summary>
        [JsonProperty(PropertyName = "cost")]
        public int Cost { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Validate enforces only Cost >= 0, so -1 throws. Start and End are not compared with
            // each other.
            if (Cost < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Cost", 0);
            }
        }
    }
}
