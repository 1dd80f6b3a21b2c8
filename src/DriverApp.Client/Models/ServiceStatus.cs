using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Service status model
    /// </summary>
    public class ServiceStatus
    {
        /// <summary>
        /// Initializes a new instance of the ServiceStatus class.
        /// </summary>
        public ServiceStatus() { }

        /// <summary>
        /// Initializes a new instance of the ServiceStatus class.
        /// </summary>
        public ServiceStatus(string status, string name, string version, System.DateTime buildDate, bool debug, string environment, string ip)
        {
            // Values are stored without checking until Validate runs.
            Status = status;
            Name = name;
            Version = version;
            BuildDate = buildDate;
            Debug = debug;
            Environment = environment;
            Ip = ip;
        }

        /// <summary>
        /// Service status
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Service Name
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Service release version
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// UTC timestamp for versioned builds, ISO local timestamp for developer
        /// builds
        /// </summary>
        [JsonProperty(PropertyName = "buildDate")]
        public System.DateTime BuildDate { get; set; }

        /// <summary>
        /// Debug mode
        /// </summary>
        [JsonProperty(PropertyName = "debug")]
        public bool Debug { get; set; }

        /// <summary>
        /// Server runtime environment
        /// </summary>
        [JsonProperty(PropertyName = "environment")]
        public string Environment { get; set; }

        /// <summary>
        /// Container ip
        /// </summary>
        [JsonProperty(PropertyName = "ip")]
        public string Ip { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The five strings are checked in order, and the first null is the one reported. Empty
            // strings pass. BuildDate and Debug are value types and are not checked, so a default
            // DateTime passes.
            if (Status == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Status");
            }
            if (Name == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Name");
            }
            if (Version == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Version");
            }
            if (Environment == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Environment");
            }
            // An Ip that is present but empty passes; only null throws.
            if (Ip == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Ip");
            }
        }
    }
}
