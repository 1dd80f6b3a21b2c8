/*
 * Colours shared by the UI, such as ActionButton's background.
 */
using Xamarin.Forms;

namespace DriverApp.UI
{
    public static class ZalradexPalette
    {
        public static readonly Color Blue = Color.FromRgb(0, 84, 159);
        public static readonly Color White = Color.White;
    }
}
