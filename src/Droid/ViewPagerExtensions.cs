/*
 * Builds an action-bar tab with text and icon that, once selected, moves the pager to the bar's
 * selected index.
 */
using Android.Support.V4.View;
using Android.App;
using Android.Content;

namespace driverApp
{
	public static class ViewPagerExtensions
	{
		public static ActionBar.Tab GetViewPageTab (this ViewPager viewPager, ActionBar actionBar, string name, int resid)
		{
			ActionBar.Tab tab = actionBar.NewTab ();
			tab.SetText (name);
			tab.SetIcon (resid);
			tab.TabSelected += (o, e) => {
				// false switches the page without smooth scrolling.
				viewPager.SetCurrentItem (actionBar.SelectedNavigationIndex, false);
			};
			return tab;
		}
	}
}
