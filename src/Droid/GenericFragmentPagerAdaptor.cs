/*
 * Supplies a ViewPager with fragments kept in one list: Count and GetItem read it, while the
 * AddFragment overloads and AddFragmentView append to it, the last wrapping a view-building
 * delegate in a GenericViewPagerFragment. Page positions follow the order of the add calls.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;


namespace driverApp
{
	public class GenericFragmentPagerAdaptor: FragmentPagerAdapter
	{
		List<Android.Support.V4.App.Fragment> _fragmentList = new List<Android.Support.V4.App.Fragment>();
		
		public GenericFragmentPagerAdaptor(Android.Support.V4.App.FragmentManager fm)
			: base(fm)
		{
		}
		
		public override int Count
		{
			get { return _fragmentList.Count; }
		}
		
		public override Android.Support.V4.App.Fragment GetItem (int position)
		{
			// A position outside the list throws ArgumentOutOfRangeException.
			return _fragmentList[position];
		}
		
		public void AddFragment(GenericViewPagerFragment fragment)
		{
			_fragmentList.Add(fragment);
		}
		
		public void AddFragment(Android.Support.V4.App.Fragment fragment)
		{
			_fragmentList.Add(fragment);
		}
		
		public void AddFragmentView(Func<LayoutInflater, ViewGroup, Bundle, View> view)
		{
			_fragmentList.Add(new GenericViewPagerFragment(view));
		}
	}
}
