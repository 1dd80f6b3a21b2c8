/*
 * Builds the root master-detail page, with a side menu page as the master and a navigation page as
 * the detail.
 */
using Xamarin.Forms;

namespace DriverApp.UI
{
    public class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            masterPage = new SideMenuPage();
            Master = masterPage;
            Detail = new DriverAppNavigation();
            Title = "DriverApp";
        }

        private readonly SideMenuPage masterPage;
    }
}
