/*
 * Defines the three pickup states and wraps a Pickup record with display properties for list
 * cells. A pickup with a null or empty OrderId counts as the depot; for it, the order label reads
 * "Depot", the icon is the van and the location text is empty. SetState writes the new state into
 * the wrapped Pickup and then raises PropertyChanged for PickupTypeImage so bound icons refresh.
 */
using DriverApp.Models;
using DriverApp.ViewModels;
using SQLite;

namespace DriverApp.Models
{
    public enum PickupType
    {
        PickupWaiting,
        PickupCompleted,
        PickupMissed
    }
}

namespace DriverApp.ViewModels
{
    public class PickupModel : PropertyChangedBase
    {
        public Pickup Pickup { get; set; }

        public PickupModel(Pickup pickup)
        {
            Pickup = pickup;
        }

        public bool IsDepot => string.IsNullOrEmpty(Pickup.OrderId);

        public string FormattedLocation
        {
            get
            {
                if (string.IsNullOrEmpty(Pickup.OrderId))
                    return "";

                return $"{Pickup.Latitude} {Pickup.Longitude}";
            }
        }

        public string FormattedTime
        {
            get
            {
                // Shows whichever time exists, or both as "arrival - departure"; for example,
                // "09:00:00" and "09:15:00" give "09:00:00 - 09:15:00". If both times are missing,
                // the result is an empty string.
                if (string.IsNullOrEmpty(Pickup.DepartureTime))
                    return $"{Pickup.ArrivalTime}";
                if (string.IsNullOrEmpty(Pickup.ArrivalTime))
                    return $"{Pickup.DepartureTime}";

                return $"{Pickup.ArrivalTime} - {Pickup.DepartureTime}";
            }

        }

        public string DisplayOrderId
        {
            get
            {
                if (IsDepot)
                    return $"Depot";

                return "Order Id : " + Pickup.OrderId;
            }
        }

        public string Address { get => Pickup.Name; }

        public string PickupTypeImage
        {
            get
            {
                if (IsDepot)
                    return "icon_van";

                // Any state outside the three listed gives an empty image name.
                switch (Pickup.PickupType)
                {
                    case PickupType.PickupWaiting:
                        return "icon_clock";
                    case PickupType.PickupMissed:
                        return "icon_cross_red";
                    case PickupType.PickupCompleted:
                        return "icon_tick_green";
                    default:
                        return "";
                }
            }
        }

        public string ArrivalTime
        {
            get
            {
                // Expects at least five characters and keeps the first five, so "09:15:00" becomes
                // "09:15".
                if (!string.IsNullOrEmpty(Pickup.ArrivalTime))
                    return Pickup.ArrivalTime.Substring(0, 5);

                return string.Empty;
            }
        }

        public string DepartureTime
        {
            get
            {
                // Uses the same five-character cut as ArrivalTime.
                if (!string.IsNullOrEmpty(Pickup.DepartureTime))
                    return Pickup.DepartureTime.Substring(0, 5);

                return string.Empty;
            }
        }

        // Method for setting state on Pickup
        public void SetState(PickupType pickupType)
        {
            Pickup.PickupType = pickupType;
            // Only PickupTypeImage is announced; other bound properties do not refresh here.
            NotifyPropertyChanged("PickupTypeImage");
        }
    }
}
