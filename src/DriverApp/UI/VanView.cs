/*
 * List cell for one van: a three-column grid holding a van icon, a thin blue divider and the van's
 * name in bold black text. The label binds to ".", so it shows the cell's own binding context,
 * which fits plain string items such as the "Van 3" entries in PickVanViewModel.Vans.
 */
using Xamarin.Forms;


namespace DriverApp.UI
{
    public class VanView : ViewCell
    {
        private Grid _viewLayout;

        public VanView()
        {
            _viewLayout = new Grid();
            // The icon column is 70 units wide and the divider column is 10. The label takes
            // whatever width remains.
            _viewLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });
            _viewLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
            _viewLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _viewLayout.Padding = new Thickness(15, 15, 15, 15);
            _viewLayout.BackgroundColor = Color.Transparent;

            _viewLayout.Children.Add(new Image
            {
                Source = "icon_van.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            }, 0, 0);

            // The 2-unit divider is centred in its 10-unit column and fills the cell's height.
            _viewLayout.Children.Add(new BoxView
            {
                BackgroundColor = ZalradexPalette.Blue,
                WidthRequest = 2,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);

            var vanLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            vanLabel.SetBinding(Label.TextProperty, new Binding("."));
            _viewLayout.Children.Add(vanLabel, 2, 0);

            View = _viewLayout;
        }
    }
}
