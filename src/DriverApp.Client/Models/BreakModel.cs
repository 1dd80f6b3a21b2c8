using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Tour object break model
    /// </summary>
    public class BreakModel
    {
        /// <summary>
        /// Initializes a new instance of the BreakModel class.
        /// </summary>
        public BreakModel() { }

        /// <summary>
        /// Initializes a new instance of the BreakModel class.
        /// </summary>
        public BreakModel(TimeRange slot, long duration)
        {
            // The parameterless constructor leaves Slot null and Duration 0, so such objects fail
            // Validate until both are set.
            Slot = slot;
            Duration = duration;
        }

        /// <summary>
        /// Represents a time range
        /// </summary>
        [JsonProperty(PropertyName = "slot")]
        public TimeRange Slot { get; set; }

        /// <summary>
        /// Break duration in seconds
        /// </summary>
        [JsonProperty(PropertyName = "duration")]
        public long Duration { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Slot is checked for null before its own Validate, so the nested call never runs on
            // null.
            if (Slot == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Slot");
            }
            if (Slot != null)
            {
                Slot.Validate();
            }
            // Duration is in seconds and must be at least 1. For example, 0 throws and 1 passes.
            if (Duration < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Duration", 1);
            }
        }
    }
}
