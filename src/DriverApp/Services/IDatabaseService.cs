/*
 * Exposes a settable async SQLite connection and a parameterless Initialise method.
 */
using SQLite;

namespace DriverApp.Services
{
    public interface IDatabaseService
    {
        SQLiteAsyncConnection Database { get; set; }
        void Initialise();
    }
}
