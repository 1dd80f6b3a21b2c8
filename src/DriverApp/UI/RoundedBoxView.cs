/*
 * Extends BoxView with a settable integer corner radius property.
 */
using Xamarin.Forms;

namespace DriverApp.UI
{
    public class RoundedBoxView : BoxView
    {
        public int CornerRadius { get; set; }

        public RoundedBoxView()
        {

        }
    }
}
