using DistanceCalculation;
using DriverApp.Models;
using DriverApp.ViewModels;
using Xunit;

namespace DriverApp.Tests.Cargo
{
    // What a schedule row shows of a pickup, and the distance that sizes the route's region.
    public class PickupModelTests
    {
        [Theory]
        [InlineData("08:00", "10:00", "08:00 - 10:00")]
        [InlineData("08:00", "", "08:00")]
        [InlineData(null, "10:00", "10:00")]
        public void FormattedTimeShowsTheTimesThereAre(string arrival, string departure, string shown)
        {
            Assert.Equal(shown, new PickupModel(new Pickup { ArrivalTime = arrival, DepartureTime = departure }).FormattedTime);
        }

        [Theory]
        [InlineData(null, PickupType.PickupCompleted, "Depot", "icon_van")]
        [InlineData("12", PickupType.PickupWaiting, "Order Id : 12", "icon_clock")]
        [InlineData("12", PickupType.PickupCompleted, "Order Id : 12", "icon_tick_green")]
        [InlineData("12", PickupType.PickupMissed, "Order Id : 12", "icon_cross_red")]
        public void DepotAndStopsShowTheirOrderAndIcon(string orderId, PickupType type, string order, string icon)
        {
            var model = new PickupModel(new Pickup { OrderId = orderId, PickupType = type });

            Assert.Equal(order, model.DisplayOrderId);
            Assert.Equal(icon, model.PickupTypeImage);
        }

        [Theory]
        [InlineData(51.5074, -0.1278, 48.8566, 2.3522, 343.56)]
        [InlineData(0, 0, 0, 180, 20015.09)]
        [InlineData(51.5, -0.1, 51.5, -0.1, 0)]
        public void GreatCircleDistanceInKilometers(double lat1, double lng1, double lat2, double lng2, double km)
        {
            Assert.Equal(km, GeoCodeCalc.CalcDistance(lat1, lng1, lat2, lng2, GeoCodeCalcMeasurement.Kilometers), 2);
        }
    }
}
