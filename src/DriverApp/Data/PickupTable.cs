/*
 * Keeps the pickup states in SQLite through the shared connection, with OrderId as the row key.
 * Rows are wrapped in PickupModel on read and unwrapped on write. Every member reads Database at
 * the time of the call, so DatabaseService.Initialise must run first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using DriverApp.Models;
using DriverApp.Services;
using DriverApp.ViewModels;

namespace DriverApp.Data
{
    // The pickups whose state was set, kept across restarts
    public class PickupTable : IPickupTable, IDatabaseTableInitialiser
    {
        private readonly IDatabaseService _databaseService;

        private SQLiteAsyncConnection Database => _databaseService.Database;

        public PickupTable(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public void Initialise()
        {
            CreateTable();
        }

        public void CreateTable()
        {
            // Wait blocks until the table exists, so later reads and writes never race its
            // creation.
            Database.CreateTableAsync<Pickup>().Wait();
        }

        public async Task<ObservableCollection<PickupModel>> GetPickupsAsync()
        {
            var pickups = await Database.Table<Pickup>().ToListAsync().ConfigureAwait(false);
            return new ObservableCollection<PickupModel>(pickups.Select(p => new PickupModel(p)));
        }

        public Task UpsertPickupAsync(PickupModel pickup)
        {
            // The OrderId primary key makes this an upsert: a pickup saved twice leaves one row
            // holding its latest state.
            return Database.InsertOrReplaceAsync(pickup.Pickup);
        }

        public Task RemovePickupAsync(PickupModel pickup)
        {
            return Database.DeleteAsync(pickup.Pickup);
        }

        public Task RemoveAllAsync()
        {
            return Database.DeleteAllAsync<Pickup>();
        }

        public Task SaveList(IList<PickupModel> pickups)
        {
            // OR REPLACE upserts each row, so a repeated OrderId in the list keeps the last one.
            return Database.InsertAllAsync(pickups.Select(p => p.Pickup), "OR REPLACE");
        }
    }
}
