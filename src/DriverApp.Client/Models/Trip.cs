namespace DriverApp.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// Distance and travel time of one leg from a waypoint to the next. Both values must be zero or
    /// greater.
    /// </summary>
    public class Trip
    {
        /// <summary>
        /// Initializes a new instance of the Trip class.
        /// </summary>
        public Trip()
        {
        }
    
        /// <summary>
        /// Initializes a new instance of the Trip class.
        /// </summary>
        public Trip(int distance, int time)
        {
            Distance = distance;
            Time = time;
        }
    
        /// <summary>
        /// Distance to the next wayPoint along the travel route, in meters.
        /// </summary>
        [JsonProperty(PropertyName = "distance")]
        public int Distance { get; set; }
    
        /// <summary>
        /// Estimated travel time to the next wayPoint along the travel route, in
        /// minutes.
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public int Time { get; set; }
    
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The minimum is inclusive: 0 passes and -1 throws. Distance is checked first, so when
            // both values are negative only Distance is reported.
            if (Distance < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Distance", 0);
            }
            if (Time < 0)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Time", 0);
            }
        }
    }
}
