/*
 * A Xamarin.Forms button with white text on the palette's blue background.
 */
using Xamarin.Forms;

namespace DriverApp.UI
{
    public class ActionButton : Button
    {
        public ActionButton(string text)
        {
            Text = text;
            TextColor = Color.White;
            BackgroundColor = ZalradexPalette.Blue;
        }
    }
}
