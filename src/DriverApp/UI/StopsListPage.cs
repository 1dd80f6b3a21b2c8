/*
 * Builds the stops list page: a list of pickups with a confirmation popup laid over it in the same
 * grid cell. The list takes its binding context from the MainTabViewModel in the service locator
 * and reads Pickups from it. The popup has no context of its own, so ShowPopup, Address and the
 * two button commands resolve against whatever context it inherits from the page. Selecting a
 * pickup hands it to the page's view model through ChoosePickup.
 */
using Xamarin.Forms;
using DriverApp.ViewModels;
using CommonServiceLocator;
using DriverApp.Configuration;
using Autofac;
using DriverApp.Services;

namespace DriverApp.UI
{
    public class StopsListPage : BasePage<StopsListViewModel>
    {
        public StopsListPage()
        {
            Icon = "list_icon.png";
            var grid = new Grid();
            var dataTemplate = new DataTemplate(typeof(PickupView));

            var pickupList = new ListView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 70,
                ItemTemplate = dataTemplate,
                BackgroundColor = Color.Transparent,
                BindingContext = ServiceLocator.Current.GetInstance<MainTabViewModel>(),
                SeparatorColor = Color.Transparent
            };
            pickupList.SetBinding(ListView.ItemsSourceProperty, new Binding("Pickups"));
            // The selected item is cast to PickupModel, so the list's items must be of that type.
            pickupList.ItemSelected += (sender, e) => _viewModel.ChoosePickup((PickupModel)e.SelectedItem);

            grid.Children.Add(pickupList, 0, 0);

            popup = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            popup.SetBinding(StackLayout.IsVisibleProperty, new Binding("ShowPopup"));

            var popupStack = new StackLayout()
            {
                HeightRequest = 140,
                BackgroundColor = ZalradexPalette.Blue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var page = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10
            };
            page.Children.Add(new Label() { Text = "How did it go ?", TextColor = Color.White });
            var addressLabel = new Label()
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White
                };
            addressLabel.SetBinding(Label.TextProperty, new Binding("Address"));
            page.Children.Add(addressLabel);

            var linearRow = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 0, 20, 0)
            };
            var noPickupBtn = new Button()
                {
                    Text = "No pickup",
                    BackgroundColor = Color.White,
                    TextColor = Color.Red,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
            // The buttons get their commands by binding, so each button's action and enabled state
            // follow the command on the inherited context.
            noPickupBtn.SetBinding(
                Button.CommandProperty,
                "PickupMissedCommand");
            linearRow.Children.Add(noPickupBtn);
            // An empty box view 50 units wide spaces the two buttons apart.
            linearRow.Children.Add(new BoxView()
                {
                    WidthRequest = 50
                });
            var completedBtn = new Button()
                {
                    Text = "Completed",
                    BackgroundColor = Color.White,
                    TextColor = Color.Green,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
            completedBtn.SetBinding(
                Button.CommandProperty,
                "PickupCompletedCommand");
            linearRow.Children.Add(completedBtn);
            page.Children.Add(linearRow);


            popupStack.Children.Add(page);
            // Two expanding empty box views, one above and one below the 140-unit panel, take
            // equal shares of the spare height, which centres the panel vertically over the list.
            popup.Children.Add(
                new BoxView()
                {
                    VerticalOptions = LayoutOptions.StartAndExpand
                });
            popup.Children.Add(popupStack);
            popup.Children.Add(
                new BoxView()
                {
                    VerticalOptions = LayoutOptions.EndAndExpand
                });

            // The popup is added to the same cell after the list, so when visible it is drawn on
            // top of the list.
            grid.Children.Add(popup, 0, 0);
            Content = grid;
        }

        private StackLayout popup;
    }
}
