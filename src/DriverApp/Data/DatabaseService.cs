/*
 * Holds the app's single SQLite async connection, opened by Initialise at the platform provider's
 * path. Database stays null until Initialise runs.
 */
using SQLite;
using DriverApp.Providers;
using DriverApp.Services;

namespace DriverApp.Data
{
    public class DatabaseService : IDatabaseService
    {
        private readonly IPlatformProvider _platformProvider;

        public SQLiteAsyncConnection Database { get; set; }

        public DatabaseService(IPlatformProvider platformProvider)
        {
            _platformProvider = platformProvider;
        }

        public void Initialise()
        {
            Database = new SQLiteAsyncConnection(_platformProvider.DBPath());
        }
    }
}
