/*
 * Builds the side menu: a logo header above a list of menu entries bound from the view model's
 * Menus collection. Tapping an entry runs that entry's command. MenuItemView is the row template
 * and shows each entry's Title as a bold label.
 */
using Xamarin.Forms;
using DriverApp.ViewModels;
using CommonServiceLocator;

namespace DriverApp.UI
{
    public class SideMenuPage : BasePage<SideMenuViewModel>
    {
        public ListView MenuList { get; private set; }

        public SideMenuPage()
        {
            Title = "Menu";
            Icon = "marque";
            BackgroundColor = ZalradexPalette.White;
            // Adds 30 units of space above the header and the list.
            _pageStack.Padding = new Thickness(0, 30, 0, 0);

            AddMenuItems();

        }

        private void AddMenuItems()
        {
            var dataTemplate = new DataTemplate(typeof(MenuItemView));

            var header = new StackLayout
            {
                Padding = 10
            };

            header.Children.Add(new Image()
                { 
                Source = "zalradex_logo.png"
                });

            // Rows are fixed at 45 units, and the logo stack is set as the list's header.
            MenuList = new ListView
            {
                RowHeight = 45,
                Header = header,
                ItemTemplate = dataTemplate,
                BackgroundColor = Color.Transparent,
                SeparatorColor = Color.Transparent
            };
            MenuList.SetBinding(ListView.ItemsSourceProperty, new Binding("Menus"));

            // The selected item is cast to the menu item model, and its Command runs with a null
            // parameter. An item of any other type makes the cast throw.
            MenuList.ItemSelected += (sender, e) => ((DriverApp.Models.MenuItem)e.SelectedItem).Command.Execute(null);

            _pageStack.Children.Add(MenuList);
        }
    }

    public class MenuItemView : ViewCell
    {
        private StackLayout _viewLayout;

        public MenuItemView()
        {

            _viewLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 5, 5),
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal
            };

            var title = new Label
            {
                TextColor = Color.Black,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            title.SetBinding(Label.TextProperty, "Title");
            _viewLayout.Children.Add(title);

            View = _viewLayout;
        }
    }
}
