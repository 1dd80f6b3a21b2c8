using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Tour initialization success object
    /// </summary>
    public class CreateTourOKResponse
    {
        /// <summary>
        /// Initializes a new instance of the CreateTourOKResponse class.
        /// </summary>
        public CreateTourOKResponse() { }

        /// <summary>
        /// Initializes a new instance of the CreateTourOKResponse class.
        /// </summary>
        public CreateTourOKResponse(long? id = default(long?))
        {
            // Id defaults to null when omitted.
            Id = id;
        }

        /// <summary>
        /// Tour identifier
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
            // Id is nullable, and null < 0 is false, so a missing Id passes. Only negative values
            // throw; 0 is accepted.
            if (Id < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Id", 0);
            }
        }
    }
}
