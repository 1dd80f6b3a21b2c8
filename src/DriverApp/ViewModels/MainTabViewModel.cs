/*
 * Main tab view model that exposes the routes service's Pickups collection directly and starts
 * building pickups on Initialise.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;

using Newtonsoft.Json;
using DriverApp.UI;

using DriverApp.Models;
using DriverApp.Providers;
using DriverApp.Data;
using DriverApp.Services;

namespace DriverApp.ViewModels
{
    public class MainTabViewModel : BaseViewModel
    {
        public IRoutesService _routesService;
        public ObservableCollection<PickupModel> Pickups
        {
            get { return _routesService.Pickups; }
        }

        public MainTabViewModel(IRoutesService routesService)
        {
            _routesService = routesService;
        }


        public void Initialise()
        {
            // The Task from BuildPickup is not awaited, so Initialise returns before the pickups
            // are built.
            _routesService.BuildPickup();
        }
    }
}
