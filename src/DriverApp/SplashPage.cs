/*
 * Start page whose whole content is a single white BoxView.
 */
using Xamarin.Forms;

namespace DriverApp.UI
{
    public class SplashPage : ContentPage
    {
        public SplashPage() : base()
        {
            Content = new BoxView { BackgroundColor = Color.White };
        }
    }
}
