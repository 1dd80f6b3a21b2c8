/*
 * Storage contract for PickupModel items: create the table, read them all as an observable
 * collection, upsert or remove one, remove all, or save a whole list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DriverApp.Services
{
    public interface IPickupTable
    {
        void CreateTable();

        Task<ObservableCollection<ViewModels.PickupModel>> GetPickupsAsync();
        Task UpsertPickupAsync(ViewModels.PickupModel pickup);
        Task RemovePickupAsync(ViewModels.PickupModel pickup);
        Task RemoveAllAsync();
        Task SaveList(IList<ViewModels.PickupModel> pickups);
    }
}
