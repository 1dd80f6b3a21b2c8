// Stand-in for Android.Support.V4.App and Android.Support.V4.View: fragments, the fragment pager and the ViewPager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
	public class FragmentManager : Java.Lang.Object { }

	public class FragmentActivity : Android.App.Activity
	{
		public FragmentManager SupportFragmentManager { get; } = new FragmentManager ();
	}

	public class Fragment : Java.Lang.Object
	{
		public Android.Views.View View { get; internal set; }

		public virtual Android.Views.View OnCreateView (LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			return null;
		}
	}

	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		/// <summary>
		/// The FragmentManager argument is dropped here, whereas the Support Library adapter adds
		/// and attaches its fragments through that manager in transactions.
		/// </summary>
		protected FragmentPagerAdapter (FragmentManager fm) { }

		public abstract Fragment GetItem (int position);

		internal override Android.Views.View InstantiateItem (ViewGroup container, int position)
		{
			var fragment = GetItem (position);
			if (fragment.View == null)
				fragment.View = fragment.OnCreateView (new LayoutInflater (container.Context), container, null);
			return fragment.View;
		}
	}

	public static class NotificationCompat
	{
		public class Builder : Java.Lang.Object
		{
			readonly Android.App.Notification _notification = new Android.App.Notification ();

			public Builder (Context context) { }

			/// <summary>
			/// SetOngoing, SetContentIntent, SetNumber and SetSmallIcon ignore their arguments in
			/// this stub, so Build gives back only the title and text, unlike the Support Library
			/// builder, which keeps every setting.
			/// </summary>
			public Builder SetOngoing (bool ongoing) { return this; }

			public Builder SetContentIntent (Android.App.PendingIntent intent) { return this; }

			public Builder SetContentTitle (string title) { _notification.Title = title; return this; }

			public Builder SetNumber (int number) { return this; }

			public Builder SetSmallIcon (int icon) { return this; }

			public Builder SetContentText (string text) { _notification.Text = text; return this; }

			public Android.App.Notification Build () { return _notification; }
		}
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		internal abstract Android.Views.View InstantiateItem (ViewGroup container, int position);
	}

	public class ViewPager : ViewGroup
	{
		readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener> ();
		readonly Dictionary<int, Android.Views.View> _pages = new Dictionary<int, Android.Views.View> ();

		public ViewPager (Context context) : base (context) { }

		public PagerAdapter Adapter { get; set; }

		internal int CurrentItem;

		public void AddOnPageChangeListener (IOnPageChangeListener listener) { _listeners.Add (listener); }

		public void SetCurrentItem (int item, bool smoothScroll)
		{
			// An index outside 0..Count-1 is ignored here, while Android's ViewPager clamps it to
			// the first or last page and selects that one; smoothScroll is never read.
			if (Adapter == null || item == CurrentItem || item < 0 || item >= Adapter.Count)
				return;
			CurrentItem = item;
			Populate ();
			foreach (var listener in _listeners.ToList ())
				listener.OnPageSelected (item);
		}

		// Lays out the pages: every page of the adapter is made once and kept.
		internal void Populate ()
		{
			// Android's ViewPager keeps only the pages within its offscreen limit (one on each
			// side by default) and destroys the others.
			for (int i = 0; Adapter != null && i < Adapter.Count; i++)
			{
				if (!_pages.ContainsKey (i))
				{
					_pages[i] = Adapter.InstantiateItem (this, i);
					AddView (_pages[i]);
				}
			}
		}

		internal override IEnumerable<Android.Views.View> Shown
		{
			get
			{
				Android.Views.View page;
				return _pages.TryGetValue (CurrentItem, out page) ? new[] { page } : new Android.Views.View[0];
			}
		}

		public interface IOnPageChangeListener
		{
			void OnPageSelected (int position);
		}

		public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
		{
			public virtual void OnPageSelected (int position) { }
		}
	}
}
