// Stand-in for Android.App: activities (run by the Runner), the action bar with tabs, dialogs, notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	[AttributeUsage (AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
	}

	public enum Result { Canceled = 0, Ok = -1 }

	public class Application : Context
	{
		public static Context Context { get { return Runner.Current.AppContext; } }
	}

	public class Activity : Context
	{
		View _content;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		internal bool Finishing;
		internal Activity Caller;
		internal int RequestCode;
		internal View Focus;
		internal readonly Menu OptionsMenu = new Menu ();

		public ActionBar ActionBar { get; } = new ActionBar ();

		public View CurrentFocus { get { return Focus; } }

		public LayoutInflater LayoutInflater { get { return new LayoutInflater (this); } }

		public MenuInflater MenuInflater { get { return new MenuInflater (); } }

		public Window Window { get; } = new Window ();

		internal View Content { get { return _content; } }

		public T FindViewById<T> (int id) where T : View
		{
			return _content == null ? null : (T)_content.FindViewById (id);
		}

		public void SetContentView (int layoutResID)
		{
			_content = LayoutInflater.Inflate (layoutResID, null);
		}

		public void RunOnUiThread (Action action)
		{
			Runner.Current.Post (action);
		}

		public virtual void StartActivityForResult (Intent intent, int requestCode)
		{
			Runner.Current.StartForResult (this, intent, requestCode);
		}

		public void SetResult (Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void Finish ()
		{
			Finishing = true;
		}

		protected internal virtual void OnCreate (Android.OS.Bundle savedInstanceState) { }

		protected internal virtual void OnStart () { }

		protected internal virtual void OnResume () { }

		protected internal virtual void OnPause () { }

		protected internal virtual void OnStop () { }

		protected internal virtual void OnDestroy () { }

		protected internal virtual void OnActivityResult (int requestCode, Result resultCode, Intent data) { }

		public virtual void OnUserInteraction () { }

		public virtual void OnAttachedToWindow () { }

		public virtual void OnConfigurationChanged (Android.Content.Res.Configuration newConfig) { }

		public virtual bool OnCreateOptionsMenu (IMenu menu) { return true; }

		public virtual bool OnMenuOpened (int featureId, IMenu menu) { return true; }

		public virtual bool OnOptionsItemSelected (IMenuItem item) { return false; }

		public virtual void OnBackPressed ()
		{
			Finish ();
		}
	}

	public enum ActionBarNavigationMode { Standard = 0, Tabs = 2 }

	public class ActionBar : Java.Lang.Object
	{
		internal readonly List<Tab> Tabs = new List<Tab> ();
		Tab _selected;

		public ActionBarNavigationMode NavigationMode { get; set; }

		public int SelectedNavigationIndex { get { return _selected == null ? -1 : Tabs.IndexOf (_selected); } }

		public Tab NewTab () { return new Tab (); }

		public void AddTab (Tab tab)
		{
			Tabs.Add (tab);
			if (_selected == null)
				SelectTab (tab);
		}

		public Tab GetTabAt (int index) { return Tabs[index]; }

		/// <summary>
		/// Only the new tab is told of the change. Android also fires TabUnselected on the previous
		/// tab and TabReselected when the selected tab is chosen again; this stub raises neither.
		/// </summary>
		public void SelectTab (Tab tab)
		{
			if (tab == _selected)
				return;
			_selected = tab;
			tab.RaiseSelected (this);
		}

		public void SetSelectedNavigationItem (int position)
		{
			SelectTab (Tabs[position]);
		}

		public class TabEventArgs : EventArgs { }

		public class Tab : Java.Lang.Object
		{
			internal string Text = "";

			public event EventHandler<TabEventArgs> TabSelected;

			public Tab SetText (string text) { Text = text; return this; }

			/// <summary>
			/// The icon is dropped and nothing is drawn, while Android shows it on the tab.
			/// </summary>
			public Tab SetIcon (int resId) { return this; }

			internal void RaiseSelected (ActionBar bar)
			{
				if (TabSelected != null)
					TabSelected (bar, new TabEventArgs ());
			}
		}
	}

	public enum DialogButtonType { Positive = -1, Negative = -2 }

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs (int which) { Which = which; }

		public int Which { get; private set; }
	}

	public class Dialog : Java.Lang.Object
	{
		internal bool Cancelable = true;

		public bool IsShowing { get; private set; }

		internal virtual IEnumerable<View> Views { get { yield break; } }

		internal virtual string Describe () { return ""; }

		public View FindViewById (int id)
		{
			return Views.Select (v => v.FindViewById (id)).FirstOrDefault (v => v != null);
		}

		public T FindViewById<T> (int id) where T : View
		{
			return (T)FindViewById (id);
		}

		public void Show ()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			Runner.Current.ShowDialog (this);
		}

		/// <summary>
		/// Hide and Dismiss both drop the dialog from the Runner's list. On Android, Hide only
		/// makes the window invisible, and Dismiss alone removes it.
		/// </summary>
		public void Hide ()
		{
			IsShowing = false;
			Runner.Current.HideDialog (this);
		}

		public void Dismiss () { Hide (); }

		public void SetCancelable (bool flag) { Cancelable = flag; }

		/// <summary>
		/// The flag is ignored here, while Android keeps it to decide what a touch outside the
		/// dialog does.
		/// </summary>
		public void SetCanceledOnTouchOutside (bool cancel) { }
	}

	public class AlertDialog : Dialog
	{
		readonly Context _context;
		readonly TextView _message;
		internal string Title = "";
		internal View CustomView;
		internal readonly SortedDictionary<int, Button> Buttons = new SortedDictionary<int, Button> (Comparer<int>.Create ((a, b) => b.CompareTo (a)));

		internal AlertDialog (Context context)
		{
			_context = context;
			_message = new TextView (context) { Id = Android.Resource.Id.Message };
		}

		internal override IEnumerable<View> Views
		{
			get
			{
				if (_message.Text != "") yield return _message;
				if (CustomView != null) yield return CustomView;
				foreach (var button in Buttons.Values) yield return button;
			}
		}

		internal override string Describe ()
		{
			return string.Format ("{0}{1}", Title == "" ? "" : "\"" + Title + "\" ", string.Join (" ", Buttons.Values.Where (b => b.Visibility == ViewStates.Visible).Select (b => "[" + b.Text + "]")));
		}

		public Button GetButton (int whichButton)
		{
			Button button;
			return Buttons.TryGetValue (whichButton, out button) ? button : null;
		}

		public void SetTitle (string title) { Title = title ?? ""; }

		public void SetMessage (string message) { _message.Text = message ?? ""; }

		public void SetButton (string text, EventHandler<DialogClickEventArgs> handler) { AddButton ((int)DialogButtonType.Positive, text, handler); }

		public void SetButton2 (string text, EventHandler<DialogClickEventArgs> handler) { AddButton ((int)DialogButtonType.Negative, text, handler); }

		internal void AddButton (int which, string text, EventHandler<DialogClickEventArgs> handler)
		{
			var button = new Button (_context) { Text = text };
			button.Click += (sender, e) => {
				if (handler != null)
					handler (this, new DialogClickEventArgs (which));
				Dismiss ();
			};
			Buttons[which] = button;
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			string _title, _message;
			View _view;
			readonly List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> _buttons = new List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> ();

			public Builder (Context context) { _context = context; }

			public Builder SetView (View view) { _view = view; return this; }

			public Builder SetMessage (string message) { _message = message; return this; }

			public Builder SetTitle (string title) { _title = title; return this; }

			public Builder SetIcon (int iconId) { return this; }

			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { return SetButton ((int)DialogButtonType.Positive, text, handler); }

			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { return SetButton ((int)DialogButtonType.Negative, text, handler); }

			Builder SetButton (int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_buttons.RemoveAll (b => b.Item1 == which);
				_buttons.Add (Tuple.Create (which, text, handler));
				return this;
			}

			public AlertDialog Create ()
			{
				var dialog = new AlertDialog (_context) { CustomView = _view };
				dialog.SetTitle (_title);
				dialog.SetMessage (_message);
				foreach (var b in _buttons)
					dialog.AddButton (b.Item1, b.Item2, b.Item3);
				return dialog;
			}

			public AlertDialog Show ()
			{
				var dialog = Create ();
				dialog.Show ();
				return dialog;
			}
		}
	}

	public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog (Context context) : base (context) { }

		public bool Indeterminate { get; set; }

		public int Max { get; set; }

		public int Progress { get; set; }

		/// <summary>
		/// Nothing here draws a bar or spinner: the style is dropped and Max and Progress are only
		/// kept, unlike Android's ProgressDialog, which shows them.
		/// </summary>
		public void SetProgressStyle (ProgressDialogStyle style) { }
	}

	public class Notification : Java.Lang.Object
	{
		internal string Title, Text;
	}

	public class NotificationManager : Java.Lang.Object
	{
		/// <summary>
		/// Android posts the notification to the status bar, but this stub only records it as an
		/// event.
		/// </summary>
		public void Notify (int id, Notification notification)
		{
			Runner.Current.Event ("notification", notification.Title + ": " + notification.Text);
		}

		public void CancelAll ()
		{
			Runner.Current.Event ("notification", "(all cancelled)");
		}
	}

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 0x08000000 }

	public class PendingIntent : Java.Lang.Object
	{
		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			// All arguments are ignored and the result wraps no intent, whereas Android's
			// PendingIntent keeps the intent to launch later.
			return new PendingIntent ();
		}
	}
}
