/*
 * Login view model titled "Login" that builds the version text from the platform provider.
 */
using System;

using Microsoft.Rest;

using DriverApp.Providers;

using Xamarin.Forms;
using DriverApp.UI;

namespace DriverApp.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IPlatformProvider _platformProvider;

        public LoginViewModel(IPlatformProvider platformProvider)
        {
            _platformProvider = platformProvider;
            this.Title = "Login";
        }

        public string Version
        {
            get
            {
                // Recomputed on each read; for example, version 1.2 with build 45 gives "Version
                // 1.2 (45)".
                return string.Format("Version {0} ({1})", _platformProvider.AppVersion(), _platformProvider.AppBuild());
            }
        }
    }
}
