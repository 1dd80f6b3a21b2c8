/*
 * Defines a list cell that shows one van as a single grid row: bold name, driver and number plate
 * labels, bound to the cell's item by the property names Name, Driver and NumberPlate. The
 * constructor builds the grid, binds each label, places it in its column and sets the grid as the
 * cell's view. The styled labels come from field initializers, which run before the constructor
 * body.
 */
using Xamarin.Forms;
using DriverApp.ViewModels;

namespace DriverApp.UI
{
    public class VanView : ViewCell
    {
        public VanView()
        {
            _gridLayout = new Grid();
            // The first two columns size to their content, and the star column takes whatever
            // width is left, so the number plate gets the remaining row space.
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            _nameLabel.SetBinding(Label.TextProperty, "Name");
            _gridLayout.Children.Add(_nameLabel, 0, 0);

            // The format string puts a vertical bar after the bound driver value, so a driver
            // value X shows as X|.
            _driverLabel.SetBinding(Label.TextProperty, "Driver", stringFormat: "{0}|");
            _driverLabel.Text += "|";
            _gridLayout.Children.Add(_driverLabel, 1, 0);

            _numberPlateLabel.SetBinding(Label.TextProperty, "NumberPlate");
            _gridLayout.Children.Add(_numberPlateLabel, 2, 0);

            View = _gridLayout;
        }

        private Grid _gridLayout = new Grid();
        private Label _nameLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
        private Label _driverLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center
            };
        private Label _numberPlateLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
    }
}
