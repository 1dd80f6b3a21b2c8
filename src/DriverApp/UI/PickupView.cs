/*
 * Defines the list cell for one pickup as a single grid row: an icon, the time, a thin vertical
 * bar, and a two-line block with the order id and the address. Each element is bound by property
 * name to the cell's item (PickupTypeImage, FormattedTime, DisplayOrderId, Address) and placed in
 * its column. The grid then becomes the cell's view.
 */
using Xamarin.Forms;
using DriverApp.ViewModels;
using DistanceCalculation;

namespace DriverApp.UI
{
    public class PickupView : ViewCell
    {
        public PickupView()
        {


            var linearRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };

            _viewLayout = new Grid();
            // Three fixed columns of 40, 70 and 10 units hold the icon, the time and the bar. The
            // star column gives the address block all the remaining width.
            _viewLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            _viewLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });
            _viewLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
            _viewLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _viewLayout.Padding = new Thickness(10, 5, 5, 5);
            _viewLayout.BackgroundColor = Color.Transparent;

            //// icon
            var icon = new Image()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20
            };
            // The icon is fixed at 20 by 20 and centred in its 40-unit column.
            icon.SetBinding(Image.SourceProperty, "PickupTypeImage");
            _viewLayout.Children.Add(icon, 0, 0);

            var time = new StackLayout();

            var timeString = new Label
            {
                TextColor = Color.Black,
                FontSize = 17,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
            };
            timeString.SetBinding(Label.TextProperty, "FormattedTime");

            time.Children.Add(timeString);

            time.Spacing = 0;

            _viewLayout.Children.Add(time, 1, 0);


            // A blue bar 2 units wide, centred in the 10-unit column and stretched to the row
            // height, separates the time from the address.
            var stick = new BoxView()
            {
                BackgroundColor = ZalradexPalette.Blue,
                WidthRequest = 2,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };

            _viewLayout.Children.Add(stick, 2, 0);

            var address = new StackLayout();

            // The order id sits above the address in a stack with zero spacing, so the two lines
            // touch. The order id is bold and the address is not.
            var orderIdString = new Label
            {
                TextColor = Color.Black,
                FontSize = 15,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
            };
            orderIdString.SetBinding(Label.TextProperty, "DisplayOrderId");

            address.Children.Add(orderIdString);

            var addressString = new Label
            {
                TextColor = Color.Black,
                FontSize = 15,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            addressString.SetBinding(Label.TextProperty, "Address");

            address.Children.Add(addressString);

            address.Spacing = 0;

            _viewLayout.Children.Add(address, 3, 0);
            View = _viewLayout;
        }
        private Grid _viewLayout;
    }
}
