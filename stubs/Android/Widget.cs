// Stand-in for Android.Widget: toasts, text views, buttons, spinners and lists with their adapters, layouts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		readonly string _text;

		Toast (string text) { _text = text; }

		/// <summary>
		/// The duration and context are ignored; Show only records the text as an event, with no
		/// timed display as on Android.
		/// </summary>
		public static Toast MakeText (Context context, string text, ToastLength duration)
		{
			return new Toast (text);
		}

		public void Show ()
		{
			Runner.Current.Event ("toast", _text);
		}
	}

	public class LinearLayout : ViewGroup { public LinearLayout (Context context) : base (context) { } }

	public class FrameLayout : ViewGroup { public FrameLayout (Context context) : base (context) { } }

	public class RelativeLayout : ViewGroup { public RelativeLayout (Context context) : base (context) { } }

	public class ScrollView : FrameLayout { public ScrollView (Context context) : base (context) { } }

	public class TextView : View
	{
		string _text = "";

		public TextView (Context context) : base (context) { }

		public string Text { get { return _text; } set { _text = value ?? ""; } }

		internal string Hint = "";

		public float TextSize { get; set; } = 14;

		/// <summary>
		/// Empty body: the typeface and style are dropped, whereas Android redraws the text in the
		/// given font.
		/// </summary>
		public void SetTypeface (Android.Graphics.Typeface tf, Android.Graphics.TypefaceStyle style) { }

		/// <summary>
		/// The unit is ignored and the size is stored as given, whereas Android converts it to
		/// pixels, so TextSize there reads back in pixels.
		/// </summary>
		public void SetTextSize (Android.Util.ComplexUnitType unit, float size) { TextSize = size; }

		public event EventHandler<EditorActionEventArgs> EditorAction;

		internal bool OnEditorAction (Android.Views.InputMethods.ImeAction action)
		{
			var e = new EditorActionEventArgs (action);
			if (EditorAction != null)
				EditorAction (this, e);
			return e.Handled;
		}

		internal override string Describe ()
		{
			return "\"" + Text.Replace ("\n", "\\n") + "\"" + (Text == "" && Hint != "" ? " hint=\"" + Hint + "\"" : "");
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs (Android.Views.InputMethods.ImeAction actionId) { ActionId = actionId; }

			public Android.Views.InputMethods.ImeAction ActionId { get; private set; }

			public bool Handled { get; set; }
		}
	}

	public class EditText : TextView { public EditText (Context context) : base (context) { Focusable = true; } }

	public class Button : TextView { public Button (Context context) : base (context) { } }

	public class NumberPicker : View
	{
		int _value;

		public NumberPicker (Context context) : base (context) { }

		public int MinValue { get; set; }

		public int MaxValue { get; set; }

		public int Value { get { return _value; } set { _value = Math.Max (MinValue, Math.Min (MaxValue, value)); } }

		internal override string Describe () { return string.Format ("{0} ({1}..{2})", Value, MinValue, MaxValue); }
	}

	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem (int position);
		long GetItemId (int position);
		View GetView (int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter { }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem (int position);

		public abstract long GetItemId (int position);

		public abstract View GetView (int position, View convertView, ViewGroup parent);

		// The lists read their adapter whenever they are shown, so they are always up to date.
		public void NotifyDataSetChanged () { }
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem (int position) { return new Java.Lang.Object (this[position]); }
	}

	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		readonly Context _context;
		readonly int _resource;
		readonly T[] _objects;

		public ArrayAdapter (Context context, int textViewResourceId, T[] objects)
		{
			_context = context;
			_resource = textViewResourceId;
			_objects = objects;
		}

		public override T this[int position] { get { return _objects[position]; } }

		public override int Count { get { return _objects.Length; } }

		public override long GetItemId (int position) { return position; }

		/// <summary>
		/// The layout is dropped here, whereas Android inflates it for each row of the spinner's
		/// drop-down list.
		/// </summary>
		public void SetDropDownViewResource (int resource) { }

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var view = convertView as TextView;
			if (view == null)
				view = _resource >= 0x7f000000 ? (TextView)new LayoutInflater (_context).Inflate (_resource, parent, false) : new TextView (_context);
			view.Text = Convert.ToString (_objects[position]);
			return view;
		}
	}

	public class ArrayAdapter : ArrayAdapter<string>
	{
		ArrayAdapter (Context context, int resource, string[] objects) : base (context, resource, objects) { }

		public static ArrayAdapter CreateFromResource (Context context, int textArrayResId, int textViewResId)
		{
			return new ArrayAdapter (context, textViewResId, context.Resources.GetStringArray (textArrayResId));
		}
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView (Context context) : base (context) { }

		internal IAdapter Items;

		public int SelectedItemPosition { get; internal set; } = -1;

		public long SelectedItemId { get { return SelectedItemPosition < 0 ? long.MinValue : Items.GetItemId (SelectedItemPosition); } }

		public Java.Lang.Object GetItemAtPosition (int position) { return Items == null ? null : Items.GetItem (position); }

		internal IEnumerable<string> Rows ()
		{
			for (int i = 0; Items != null && i < Items.Count; i++)
				yield return string.Join (" | ", Texts (Items.GetView (i, null, this)).Where (t => t != "")).Replace ("\n", " ");
		}

		static IEnumerable<string> Texts (View v)
		{
			var text = v as TextView;
			var group = v as ViewGroup;
			return text != null ? new[] { text.Text } : group != null ? group.Children.SelectMany (Texts) : Enumerable.Empty<string> ();
		}

		internal void SetItems (IAdapter adapter)
		{
			Items = adapter;
			SelectedItemPosition = adapter != null && adapter.Count > 0 ? 0 : -1;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs (int position) { Position = position; }

			public int Position { get; private set; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs (int position) { Position = position; }

			public int Position { get; private set; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView (Context context) : base (context) { }

		public IListAdapter Adapter { get { return Items as IListAdapter; } set { SetItems (value); } }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal void PerformItemClick (int position)
		{
			if (ItemClick != null)
				ItemClick (this, new ItemClickEventArgs (position));
		}

		internal override string Describe ()
		{
			return string.Concat (Rows ().Select ((r, i) => "\n    " + i + ": " + r));
		}
	}

	public class Spinner : AdapterView
	{
		public Spinner (Context context) : base (context) { }

		public ISpinnerAdapter Adapter { get { return Items as ISpinnerAdapter; } set { SetItems (value); } }

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public void SetSelection (int position)
		{
			if (position == SelectedItemPosition || Items == null || position < 0 || position >= Items.Count)
				return;
			SelectedItemPosition = position;
			if (ItemSelected != null)
				ItemSelected (this, new ItemSelectedEventArgs (position));
		}

		internal override string Describe ()
		{
			return "sel=" + SelectedItemPosition + " [" + string.Join (" | ", Rows ()) + "]";
		}
	}
}
