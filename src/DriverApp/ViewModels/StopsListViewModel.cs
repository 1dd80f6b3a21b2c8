/*
 * Drives the action popup on the stop list. ChoosePickup ignores the depot; for any other stop it
 * stores the pickup, copies its Name into Address and opens the popup. The missed and completed
 * commands then close the popup, set the matching state on SelectedPickup and save it through the
 * routes service. ChoosePickup must therefore run before either command.
 */
using System.Windows.Input;
using Xamarin.Forms;

using Newtonsoft.Json;
using DriverApp.UI;

using DriverApp.Models;
using DriverApp.Providers;
using DriverApp.Data;
using DriverApp.Services;

namespace DriverApp.ViewModels
{
    public class StopsListViewModel : BaseViewModel
    {
        private readonly IRoutesService _routeService;

        private bool _showPopup;
        public bool ShowPopup
        {
            get { return _showPopup; }
            set
            {
                _showPopup = value;
                NotifyPropertyChanged("ShowPopup");
            }
        }

        private string _address;
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                NotifyPropertyChanged("Address");
            }
        }

        /// <summary>
        /// Set only by ChoosePickup and kept after the popup closes, so it holds the last stop that
        /// was chosen.
        /// </summary>
        public PickupModel SelectedPickup { get; set; }
        public ICommand PickupMissedCommand { get; set; }
        public ICommand PickupCompletedCommand { get; set; }

        public StopsListViewModel(IRoutesService routeService)
        {
            _routeService = routeService;

            this.Title = "Schedule";

            PickupMissedCommand = new Command(obj =>
            {
                PickupMissed();
            });

            PickupCompletedCommand = new Command(obj =>
            {
                PickupCompleted();
            });
        }

        private void PickupMissed()
        {
            SetState(PickupType.PickupMissed);
        }

        private void PickupCompleted()
        {
            SetState(PickupType.PickupCompleted);
        }

        private void SetState(PickupType pickupType)
        {
            // Closes the popup first, then sets the state, which refreshes the pickup's icon, then
            // saves. If no stop has been chosen yet, SelectedPickup is null and the call on it
            // throws.
            ShowPopup = false;
            SelectedPickup.SetState(pickupType);

            _routeService.SavePickup(SelectedPickup);
        }


        public void ChoosePickup(PickupModel pickupModel)
        {
            // Depot entries never open the popup and never become SelectedPickup.
            if (!pickupModel.IsDepot)
            {
                SelectedPickup = pickupModel;
                Address = pickupModel.Pickup.Name;
                ShowPopup = true;
            }
        }
    }
}
