/*
 * Shows the shared tab view model's pickups as pins on a map and frames the map around them each
 * time the page appears. The pins are rebuilt from scratch and numbered from 1. The latitude and
 * longitude ranges then give the centre and radius of the visible region.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System.Collections.Generic;
using CommonServiceLocator;
using DriverApp.ViewModels;

namespace DriverApp.UI
{
    public class StopsMapPage : BasePage<StopsMapViewModel>
    {
        private Map _map;
        private Grid _grid;

        public StopsMapPage()
        {
            _grid = new Grid();
            Icon = "route_icon.png";

            _map = new Map()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _pageStack.Children.Add(_map);

            _grid.Children.Add(_pageStack, 0, 0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Position? currentPosition = null;

            var latPoints = new List<double>();
            var longPoints = new List<double>();

            // Clearing first stops pins from piling up across repeated appearances.
            _map.Pins.Clear();
            var mainTabViewModel = ServiceLocator.Current.GetInstance<MainTabViewModel>();
            var pickupNumber = 0;
            var first = true;
            foreach (var pickup in mainTabViewModel.Pickups)
            {
                pickupNumber++;

                var pin = new Pin()
                {
                    Position = new Position(pickup.Pickup.Latitude, pickup.Pickup.Longitude),
                    Label = "Pickup " + pickupNumber.ToString(),
                    Type = PinType.Place,
                    Address = pickup.Pickup.Name
                };

                if (first)
                {
                    // The first pickup gets a different pin type so that it stands apart from the
                    // rest.
                    pin.Type = PinType.SearchResult;
                    first = false;
                }
    
                _map.Pins.Add(pin);

                if (currentPosition == null)
                {
                    currentPosition = new Position(pickup.Pickup.Latitude, pickup.Pickup.Longitude);
                }
                latPoints.Add(pickup.Pickup.Latitude);
                longPoints.Add(pickup.Pickup.Longitude);
            }

            if (latPoints.Count == 0)
            {
                // With no pickups the map region is left as it is, since Min and Max would throw
                // on empty lists.
                return;
            }

            var min_x = latPoints.Min();
            var max_x = latPoints.Max();
            var min_y = longPoints.Min();
            var max_y = longPoints.Max();

            // The centre is the midpoint of the bounding box, so latitudes 51.0 and 51.2 give
            // 51.1.
            var average_x = (min_x + max_x) / 2;
            var average_y = (min_y + max_y) / 2;

            // The radius is the corner-to-corner distance of the box, so the region spans about
            // twice the box's diagonal. With one pickup, both corners are the same point.
            var distance = DistanceCalculation.GeoCodeCalc.CalcDistance(min_x, min_y, max_x, max_y, DistanceCalculation.GeoCodeCalcMeasurement.Kilometers);

            _map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(average_x, average_y), Distance.FromKilometers(distance)));

        }
    }
}
