/*
 * Builds the side menu's two items, End Shift and Email Schedule. Each item's Command ignores its
 * parameter and runs a private handler. End Shift resets the routes service and replaces the app's
 * main page with a new LoginPage. Email Schedule passes the text built by the routes service to
 * the injected IShare.
 */
using System.Collections.Generic;

using Xamarin.Forms;

using Newtonsoft.Json;
using DriverApp.UI;

using DriverApp.Models;
using DriverApp.Providers;
using DriverApp.Data;
using Plugin.Share;
using Plugin.Share.Abstractions;
using DriverApp.Services;
using MenuItem = DriverApp.Models.MenuItem;

namespace DriverApp.ViewModels
{
    public class SideMenuViewModel : BaseViewModel
    {
        private readonly IRoutesService _routeService;

        private readonly IShare _share;
        private readonly List<MenuItem> menus;
        public List<MenuItem> Menus { get => menus; }

        public SideMenuViewModel(IShare share, IRoutesService routeService)
        {
            _share = share;
            _routeService = routeService;

            menus = new List<MenuItem>();

            menus.Add(new MenuItem { Title = "End Shift", Icon = "nav_profile.svg", Command = new Command(obj =>
            {
                EndShift();
            }) });

            menus.Add(new MenuItem { Title = "Email Schedule", Icon = "nav_profile.svg", Command = new Command(obj =>
                {
                    EmailSchedule();
                }) });
        }

        private void EndShift()
        {
            // Reset returns a Task that is not awaited, so the login page appears before the reset
            // finishes.
            _routeService.Reset();
            Application.Current.MainPage = new LoginPage();
        }

        private void EmailSchedule()
        {
            var text = _routeService.BuildEmailSchedule();
            // The shared message carries the title "Schedule".
            _share.Share(new ShareMessage { Text = text , Title = "Schedule" });
        }
    }
}
