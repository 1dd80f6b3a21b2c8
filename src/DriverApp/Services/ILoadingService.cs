/*
 * Shows and hides a loading indicator; Show's message defaults to "Loading".
 */
namespace DriverApp.Services
{
    public interface ILoadingService
    {
        void Show(string message = "Loading");
        void Hide();
    }
}
