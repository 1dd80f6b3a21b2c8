/*
 * Map tab view model that only sets its title to "Route".
 */
using Xamarin.Forms;

using Newtonsoft.Json;
using DriverApp.UI;

using DriverApp.Models;
using DriverApp.Providers;
using DriverApp.Data;

namespace DriverApp.ViewModels
{
    public class StopsMapViewModel : BaseViewModel
    {
        public StopsMapViewModel()
        {
            this.Title = "Route";
        }
    }
}
