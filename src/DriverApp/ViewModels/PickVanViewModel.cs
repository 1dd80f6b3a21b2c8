/*
 * Fills Vans for the pick-van screen. Initialise shows the loading indicator, clears the list and
 * loads pickups through the routes service. It then adds one "Van {key}" entry for each key of
 * Routes.Vans.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using Newtonsoft.Json;
using DriverApp.UI;

using DriverApp.Models;
using DriverApp.Providers;
using DriverApp.Data;
using DriverApp.Services;
using System.Threading.Tasks;

namespace DriverApp.ViewModels
{
    public class PickVanViewModel : BaseViewModel
    {
        private readonly IRoutesService _routesService;
        private readonly ILoadingService _loadingService;

        public ObservableCollection<string> Vans { get; set; }


        public PickVanViewModel(IRoutesService routesService, ILoadingService loadingService)
        {
            _routesService = routesService;
            _loadingService = loadingService;

            this.Title = "Pick Van";
            this.Vans = new ObservableCollection<string>();
        }


        public async Task Initialise()
        {
            _loadingService.Show("Loading");
            Vans.Clear();
            try
            {

            await _routesService.LoadPickups();

            // Routes is read only after LoadPickups completes; key 3 becomes the entry "Van 3".
            foreach (var v in _routesService.Routes.Vans.Keys)
            {
                Vans.Add($"Van {v}");
            }

            }
            finally
            {
                // Runs in finally, so the indicator is hidden even when loading or listing throws.
                _loadingService.Hide();
            }
        }
    }
}
