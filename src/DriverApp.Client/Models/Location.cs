using Microsoft.Rest;
using Newtonsoft.Json;

namespace DriverApp.Models
{
    /// <summary>
    /// Location object
    /// </summary>
    public class Location
    {
        /// <summary>
        /// Initializes a new instance of the Location class.
        /// </summary>
        public Location() { }

        /// <summary>
        /// Initializes a new instance of the Location class.
        /// </summary>
        public Location(double latitude, double longitude)
        {
            // Name is not set by this constructor and stays null.
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Latitude in decimal degrees
        /// </summary>
        [JsonProperty(PropertyName = "latitude")]
        public double Latitude { get; set; }

        /// <summary>
        /// Name is not validated and may be null.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Longitude in decimal degrees
        /// </summary>
        [JsonProperty(PropertyName = "longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The bounds are inclusive: 90 and -90 pass, while 90.5 throws. A NaN coordinate
            // compares false on every check, so it passes all four.
            if (Latitude > 90)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "Latitude", 90);
            }
            if (Latitude < -90)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Latitude", -90);
            }
            // Longitude is checked only after Latitude passes; 180 and -180 are accepted.
            if (Longitude > 180)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "Longitude", 180);
            }
            if (Longitude < -180)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Longitude", -180);
            }
        }
    }
}
