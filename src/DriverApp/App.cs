using Xamarin.Forms;
using DriverApp.Configuration;
using DriverApp.UI;

namespace DriverApp
{
    // The app's start: the splash while the container is built, then the login page
    public class App : Application
    {
        public App()
        {
            // The splash page stays up until OnStart has built the container.
            MainPage = new SplashPage();
        }

        protected override void OnStart()
        {
            // The container and database must be ready before the login page is created.
            IoC.Initialise();
            MainPage = new LoginPage();
        }
    }
}
