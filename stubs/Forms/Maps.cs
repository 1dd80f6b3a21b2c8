// Stand-in for Xamarin.Forms.Maps: a map view that keeps its pins and the region it was moved to.
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Here VisibleRegion changes at once, whereas in Xamarin.Forms MoveToRegion only asks the
        /// platform map to move, and VisibleRegion follows once the map reports its new region.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }

    public class Pin
    {
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
    }

    public enum PinType { Place, SearchResult }

    public struct Position
    {
        public double Latitude { get; }
        public double Longitude { get; }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public struct Distance
    {
        public double Meters { get; }

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Kilometers
        {
            get { return Meters / 1000; }
        }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers * 1000);
        }
    }

    public class MapSpan
    {
        public Position Center { get; }
        public Distance Radius { get; }

        public MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }
}
