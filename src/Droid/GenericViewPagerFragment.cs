/*
 * A fragment whose view comes from a delegate given at construction; OnCreateView passes its
 * inflater, container and saved state to the delegate and returns what it builds.
 */
using System;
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
	public class GenericViewPagerFragment : Android.Support.V4.App.Fragment
	{
		Func<LayoutInflater, ViewGroup, Bundle, View> _view;
		
		public GenericViewPagerFragment (Func<LayoutInflater, ViewGroup, Bundle, View> view)
		{
			_view = view;
		}
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
			// Whatever the delegate returns, null included, becomes the fragment's view.
			return _view (inflater, container, savedInstanceState);
		}
	}
}
