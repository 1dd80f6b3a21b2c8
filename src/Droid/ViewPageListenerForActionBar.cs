/*
 * Keeps an action bar's selected tab in step with the pager's page and remembers the last page
 * applied, which GetTab returns.
 */
using Android.Support.V4.View;
using Android.App;

namespace driverApp
{
	public class ViewPageListenerForActionBar : ViewPager.SimpleOnPageChangeListener
	{
		ActionBar _bar;
		int _pos;
		
		public ViewPageListenerForActionBar (ActionBar bar)
		{
			_bar = bar;
		}
		
		public override void OnPageSelected (int position)
		{
			try
			{
				// If this throws, the exception is swallowed and _pos keeps its old value.
				_bar.SetSelectedNavigationItem (position);
				_pos = position;
			}
			catch
			{
			}
		}
		
		public int GetTab ()
		{
			return _pos;
		}
	}
}
