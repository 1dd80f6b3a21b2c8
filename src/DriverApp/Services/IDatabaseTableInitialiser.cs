/*
 * Contract with one parameterless Initialise method that returns nothing.
 */
namespace DriverApp.Services
{
    public interface IDatabaseTableInitialiser
    {
        void Initialise();
    }
}
