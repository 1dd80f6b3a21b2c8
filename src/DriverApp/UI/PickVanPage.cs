/*
 * Shows the vans bound from the view model's Vans collection. When one is tapped, the page records
 * it on the routes service and makes the main page the application root.
 */
using System;
using Xamarin.Forms;
using DriverApp.ViewModels;
using Plugin.DeviceInfo;
using DriverApp.Configuration;
using CommonServiceLocator;
using DriverApp.Services;

namespace DriverApp.UI
{
    public class PickVanPage : BasePage<PickVanViewModel>
    {
        public PickVanPage()
        {
            var vansList = new ListView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 70,
                ItemTemplate = new DataTemplate(typeof(VanView)),
                BackgroundColor = Color.Transparent
            };
            vansList.SetBinding(ListView.ItemsSourceProperty, "Vans");
            vansList.SeparatorColor = Color.Transparent;

            vansList.ItemSelected += Vans_ItemSelected;
            _pageStack.Children.Add(vansList);
            Content = _pageStack;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The view model reloads its data each time the page appears, after the base handling
            // has run.
            await _viewModel.Initialise();
        }

        void Vans_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Switch the routes service to the right van
            var routesService = ServiceLocator.Current.GetInstance<IRoutesService>();
            var vanName = e.SelectedItem.ToString();
            // The first four characters of the item's string form are dropped, so a nine-character
            // string keeps its last five. A string shorter than four characters makes Substring
            // throw.
            routesService.SelectedVan = vanName.Substring(4);

            // Go to the main page here
            Xamarin.Forms.Application.Current.MainPage = new MainPage();
        }
    }
}
