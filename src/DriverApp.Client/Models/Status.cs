using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Service status model
    /// </summary>
    public class Status
    {
        /// <summary>
        /// Initializes a new instance of the Status class.
        /// </summary>
        public Status() { }

        /// <summary>
        /// Initializes a new instance of the Status class.
        /// </summary>
        public Status(string statusProperty, DependencyStatus database, DependencyStatus routing, ServiceStatus service)
        {
            // Values are stored without checks until Validate runs.
            StatusProperty = statusProperty;
            Database = database;
            Routing = routing;
            Service = service;
        }

        /// <summary>
        /// Service status
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string StatusProperty { get; set; }

        /// <summary>
        /// Dependency status model
        /// </summary>
        [JsonProperty(PropertyName = "database")]
        public DependencyStatus Database { get; set; }

        /// <summary>
        /// Dependency status model
        /// </summary>
        [JsonProperty(PropertyName = "routing")]
        public DependencyStatus Routing { get; set; }

        /// <summary>
        /// Service status model
        /// </summary>
        [JsonProperty(PropertyName = "service")]
        public ServiceStatus Service { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // All four null checks run before any nested Validate. A missing part is therefore
            // reported before a bad field inside another part, in the order StatusProperty,
            // Database, Routing, Service.
            if (StatusProperty == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "StatusProperty");
            }
            if (Database == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Database");
            }
            if (Routing == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Routing");
            }
            if (Service == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Service");
            }
            // Nested checks run in the order Database, Routing, Service, and the first failure
            // stops validation.
            if (Database != null)
            {
                Database.Validate();
            }
            if (Routing != null)
            {
                Routing.Validate();
            }
            if (Service != null)
            {
                Service.Validate();
            }
        }
    }
}
