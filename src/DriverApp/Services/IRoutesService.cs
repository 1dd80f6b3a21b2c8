/*
 * Route state shared by several view models: the PBSchedule, the chosen van, the schedule location
 * and the pickups collection. It also offers async load, build and reset steps, a synchronous
 * single-pickup save and the text for the emailed schedule.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DriverApp.Models;
using DriverApp.ViewModels;

namespace DriverApp.Services
{
    public interface IRoutesService
    {
        Task Initialise();

        PBSchedule Routes { get; set; }

        string SelectedVan { get; set; }

        string ScheduleLocation { get; set; }
        
        ObservableCollection<PickupModel> Pickups { get; set; }

        void SavePickup(PickupModel pickup);

        Task LoadPickups();

        Task BuildPickup();

        Task Reset();

        string BuildEmailSchedule();
    }
}
