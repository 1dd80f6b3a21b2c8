/*
 * Builds a navigation page whose root is a tabbed page holding the stops list and the stops map,
 * and remembers the latest instance in MainNav.
 */
using Xamarin.Forms;
using CommonServiceLocator;
using DriverApp.ViewModels;

namespace DriverApp.UI
{
    // The main page's detail: the schedule and the route in tabs
    public class DriverAppNavigation : NavigationPage
    {
        public static DriverAppNavigation MainNav { get; private set; }

        /// <summary>
        /// CreateTabs must be static because it runs as the base constructor's argument, before
        /// this instance exists.
        /// </summary>
        public DriverAppNavigation() : base(CreateTabs())
        {
            MainNav = this;
        }

        private static Page CreateTabs()
        {
            ServiceLocator.Current.GetInstance<MainTabViewModel>().Initialise();

            var tabs = new TabbedPage { Title = "DriverApp" };
            tabs.Children.Add(new StopsListPage());
            tabs.Children.Add(new StopsMapPage());
            return tabs;
        }
    }
}
