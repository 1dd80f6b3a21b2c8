using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Dependency status model
    /// </summary>
    public class DependencyStatus
    {
        /// <summary>
        /// Initializes a new instance of the DependencyStatus class.
        /// </summary>
        public DependencyStatus() { }

        /// <summary>
        /// Initializes a new instance of the DependencyStatus class.
        /// </summary>
        public DependencyStatus(string status, string host)
        {
            // The constructor stores values without checking; call Validate to enforce the
            // non-null rules.
            Status = status;
            Host = host;
        }

        /// <summary>
        /// Service status
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Dependency hostname
        /// </summary>
        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Only null is rejected, so empty strings pass. Status is checked first, so when both
            // are null the exception names Status.
            if (Status == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Status");
            }
            if (Host == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Host");
            }
        }
    }
}
