/*
 * Shows and hides the shared AndHUD progress indicator, with Loading as the default message.
 */
using AndroidHUD;

namespace DriverApp.Services
{
    public class LoadingService : ILoadingService
    {
        public void Show(string message = "Loading")
        {
            AndHUD.Shared.Show(null, message);
        }

        public void Hide()
        {
            AndHUD.Shared.Dismiss();
        }
    }
}
