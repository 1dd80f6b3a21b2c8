/*
 * Login screen showing a logo, a centred label bound to the view model's Version, and a Start
 * Shift button.
 */
using Xamarin.Forms;
using DriverApp.ViewModels;

namespace DriverApp.UI
{
    public class LoginPage : BasePage<LoginViewModel>
    {
        public LoginPage()
        {
            _pageStack.Padding = 20;
            _pageStack.Children.Add(new Image { Source = "zalradex_logo.png" });

            var versionLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            versionLabel.SetBinding(Label.TextProperty, "Version");
            _pageStack.Children.Add(versionLabel);

            // The button replaces Application.Current.MainPage rather than pushing a page, so no
            // back navigation leads here.
            _pageStack.Children.Add(new ActionButton("Start Shift")
            {
                Command = new Command(() => Application.Current.MainPage = new PickVanPage())
            });
        }
    }
}
