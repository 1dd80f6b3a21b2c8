// Stand-in for Android.Views(.InputMethods): views keeping their state, gestures, the layout inflater, the options menu, the window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum FocusSearchDirection { Up = 33 }

	public class View : Java.Lang.Object
	{
		public View (Context context) { Context = context; }

		public Context Context { get; private set; }

		/// <summary>
		/// Starts at 0 here, whereas Android gives an unset id NO_ID (-1), so FindViewById(0) can
		/// match any view that was never given an id.
		/// </summary>
		public int Id { get; set; }

		public bool Enabled { get; set; } = true;

		public ViewStates Visibility { get; set; }

		public bool Focusable { get; set; }

		public bool FocusableInTouchMode { get; set; }

		internal Android.Graphics.Color? Background;

		public event EventHandler Click;

		public bool HasOnClickListeners { get { return Click != null; } }

		public Android.OS.IBinder WindowToken { get { return new Android.OS.Binder (); } }

		public bool PerformClick ()
		{
			if (Click == null)
				return false;
			Click (this, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Always returns true and ignores Focusable, Enabled and Visibility, whereas Android
		/// returns false for a view that cannot take focus; the direction overload below drops its
		/// argument as well.
		/// </summary>
		public bool RequestFocus ()
		{
			var activity = Context as Android.App.Activity;
			if (activity != null)
				activity.Focus = this;
			return true;
		}

		public bool RequestFocus (FocusSearchDirection direction) { return RequestFocus (); }

		public void SetBackgroundColor (Android.Graphics.Color color) { Background = color; }

		public virtual bool OnTouchEvent (MotionEvent e) { return false; }

		public virtual View FindViewById (int id)
		{
			return Id == id ? this : null;
		}

		public T FindViewById<T> (int id) where T : View
		{
			return (T)FindViewById (id);
		}

		internal virtual IEnumerable<View> Shown { get { yield break; } }

		// One line for the screen: id name, type, text and state.
		internal virtual string Describe ()
		{
			return "";
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View> ();

		public ViewGroup (Context context) : base (context) { }

		public void AddView (View child) { Children.Add (child); }

		public override View FindViewById (int id)
		{
			return base.FindViewById (id) ?? Children.Select (c => c.FindViewById (id)).FirstOrDefault (v => v != null);
		}

		internal override IEnumerable<View> Shown { get { return Children; } }
	}

	public enum MotionEventActions { Down = 0, Up = 1 }

	public class MotionEvent : Java.Lang.Object
	{
		readonly float _x, _y;

		internal MotionEvent (MotionEventActions action, float x, float y, long eventTime)
		{
			Action = action;
			_x = x;
			_y = y;
			EventTime = eventTime;
		}

		public MotionEventActions Action { get; private set; }

		public long EventTime { get; private set; }

		public float GetX () { return _x; }

		public float GetY () { return _y; }
	}

	// Turns a view's touches into flings (a fast stroke) and double taps (two taps within 300 ms).
	public class GestureDetector : Java.Lang.Object
	{
		readonly IOnGestureListener _listener;
		MotionEvent _down, _lastTap;

		public GestureDetector (IOnGestureListener listener) { _listener = listener; }

		public bool OnTouchEvent (MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				var doubleTap = _listener as IOnDoubleTapListener;
				_down = e;
				if (_lastTap != null && e.EventTime - _lastTap.EventTime < 300 && doubleTap != null)
				{
					_lastTap = null;
					return doubleTap.OnDoubleTap (e);
				}
				return _listener.OnDown (e);
			}
			if (_down == null)
				return false;
			float dx = e.GetX () - _down.GetX (), dy = e.GetY () - _down.GetY ();
			// A stroke of 10 or more pixels on either axis becomes a fling at any speed, unlike
			// Android, which also requires a device-dependent minimum fling velocity.
			float seconds = Math.Max (1, e.EventTime - _down.EventTime) / 1000f;
			_lastTap = Math.Abs (dx) < 10 && Math.Abs (dy) < 10 ? e : null;
			return _lastTap == null && _listener.OnFling (_down, e, dx / seconds, dy / seconds);
		}

		public interface IOnGestureListener
		{
			bool OnDown (MotionEvent e);
			bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
		}

		public interface IOnDoubleTapListener
		{
			bool OnDoubleTap (MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
		{
			public virtual bool OnDown (MotionEvent e) { return false; }

			public virtual bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }

			public virtual bool OnDoubleTap (MotionEvent e) { return false; }
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context _context;

		internal LayoutInflater (Context context) { _context = context; }

		public View Inflate (int resource, ViewGroup root)
		{
			return Inflate (resource, root, root != null);
		}

		public View Inflate (int resource, ViewGroup root, bool attachToRoot)
		{
			var name = Runner.Current.ResourceName (resource);
			var xml = Runner.Current.ReadXml ("res/layout/" + name + ".axml") ?? Runner.Current.ReadXml ("res/layout/" + name + ".xml");
			if (xml == null)
				throw new Java.Lang.Exception ("Resources$NotFoundException: layout " + name);
			var view = Build (xml.Root);
			if (root != null && attachToRoot)
			{
				root.AddView (view);
				return root;
			}
			return view;
		}

		View Build (XElement e)
		{
			var view = Runner.Current.CreateView (e.Name.LocalName, _context);
			foreach (var a in e.Attributes ().Where (a => a.Name.NamespaceName.Contains ("android")))
			{
				var value = a.Value;
				// Only id, enabled, text, hint and entries are read; Android's inflater applies
				// every other layout attribute as well.
				switch (a.Name.LocalName)
				{
				case "id": view.Id = Runner.Current.ResourceId ("id", value.Substring (value.IndexOf ('/') + 1)); break;
				case "enabled": view.Enabled = value != "false"; break;
				case "text": case "hint": case "entries": Runner.Current.Apply (view, a.Name.LocalName, value); break;
				}
			}
			var group = view as ViewGroup;
			if (group != null)
				foreach (var child in e.Elements ())
					group.AddView (Build (child));
			return view;
		}
	}

	public interface IMenu
	{
		IMenuItem FindItem (int id);
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		IMenuItem SetEnabled (bool enabled);
		IMenuItem SetTitle (string title);
	}

	class MenuItem : IMenuItem
	{
		internal string Title;
		internal bool Enabled = true;

		public int ItemId { get; internal set; }

		public IMenuItem SetEnabled (bool enabled) { Enabled = enabled; return this; }

		public IMenuItem SetTitle (string title) { Title = title; return this; }
	}

	class Menu : IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem> ();

		public IMenuItem FindItem (int id) { return Items.FirstOrDefault (i => i.ItemId == id); }
	}

	public class MenuInflater : Java.Lang.Object
	{
		internal MenuInflater () { }

		public void Inflate (int menuRes, IMenu menu)
		{
			var name = Runner.Current.ResourceName (menuRes);
			var xml = Runner.Current.ReadXml ("res/menu/" + name + ".xml");
			if (xml == null)
				throw new Java.Lang.Exception ("Resources$NotFoundException: menu " + name);
			// Items inside a submenu are added flat to the same menu here, whereas Android builds
			// a separate submenu for them.
			foreach (var e in xml.Root.Descendants ("item"))
			{
				var item = new MenuItem ();
				foreach (var a in e.Attributes ())
				{
					var value = a.Value;
					switch (a.Name.LocalName)
					{
					case "id": item.ItemId = Runner.Current.ResourceId ("id", value.Substring (value.IndexOf ('/') + 1)); break;
					case "title": item.Title = Runner.Current.Text (value); break;
					case "enabled": item.Enabled = value != "false"; break;
					}
				}
				((Menu)menu).Items.Add (item);
			}
		}
	}

	public class Window : Java.Lang.Object
	{
		internal string Title = "";

		public void SetTitle (string title)
		{
			Title = title;
			Runner.Current.Event ("title", title);
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction { None = 1, Done = 6 }

	public enum HideSoftInputFlags { None = 0, NotAlways = 2 }

	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>
		/// Always returns true and hides nothing, whereas Android returns whether the hide request
		/// was accepted.
		/// </summary>
		public bool HideSoftInputFromWindow (Android.OS.IBinder windowToken, HideSoftInputFlags flags) { return true; }
	}
}
