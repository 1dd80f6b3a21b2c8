using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Error object
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Initializes a new instance of the Error class.
        /// </summary>
        public Error() { }

        /// <summary>
        /// Initializes a new instance of the Error class.
        /// </summary>
        public Error(System.DateTime timestamp, int status, string errorProperty, string exception, string message, string path)
        {
            // Values are stored as given; nothing is checked until Validate.
            Timestamp = timestamp;
            Status = status;
            ErrorProperty = errorProperty;
            Exception = exception;
            Message = message;
            Path = path;
        }

        /// <summary>
        /// UTC timestamp of error
        /// </summary>
        [JsonProperty(PropertyName = "timestamp")]
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// HTTP Status Code
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// Error message category
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        public string ErrorProperty { get; set; }

        /// <summary>
        /// Exception name
        /// </summary>
        [JsonProperty(PropertyName = "exception")]
        public string Exception { get; set; }

        /// <summary>
        /// Human readable error description useful for logging and debugging
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Path to the endpoint that caused the error
        /// </summary>
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Timestamp and Status are value types and are not checked, so a default DateTime or
            // status 0 passes. The four strings are checked in order, and the first null found is
            // the one reported.
            if (ErrorProperty == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "ErrorProperty");
            }
            if (Exception == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Exception");
            }
            if (Message == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Message");
            }
            // Empty strings pass every check here; only null throws.
            if (Path == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Path");
            }
        }
    }
}
