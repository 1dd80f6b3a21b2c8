using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Service success object containing a unique identifier for the reservation
    /// </summary>
    public class SetSlotOKResponse
    {
        /// <summary>
        /// Initializes a new instance of the SetSlotOKResponse class.
        /// </summary>
        public SetSlotOKResponse() { }

        /// <summary>
        /// Initializes a new instance of the SetSlotOKResponse class.
        /// </summary>
        public SetSlotOKResponse(long? id = default(long?))
        {
            // Id defaults to null when omitted.
            Id = id;
        }

        /// <summary>
        /// Reservation identifier
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long? Id { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The lifted comparison is false for null, so a missing Id passes. Only negative
            // values throw, and 0 is accepted.
            if (Id < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Id", 0);
            }
        }
    }
}
