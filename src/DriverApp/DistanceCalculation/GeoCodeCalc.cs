/*
 * Computes the great-circle distance in kilometers between two points given in degrees of latitude
 * and longitude, using the haversine formula with an Earth radius of 6371 km.
 */
using System;

namespace DistanceCalculation
{
    public enum GeoCodeCalcMeasurement
    {
        Kilometers
    }

    public static class GeoCodeCalc
    {
        public const double EarthRadiusInKilometers = 6371.0;

        // Great-circle distance between two points (haversine formula)
        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement measurement)
        {
            var dLat = ToRadian(lat2 - lat1);
            var dLng = ToRadian(lng2 - lng1);
            var h = Math.Pow(Math.Sin(dLat / 2), 2)
                + Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) * Math.Pow(Math.Sin(dLng / 2), 2);

            // Clamping to 1 stops rounding from pushing Asin out of its domain for near-antipodal
            // points. For example, one degree of longitude on the equator gives 6371 × π / 180 ≈
            // 111.19 km.
            return EarthRadiusInKilometers * 2 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        private static double ToRadian(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
