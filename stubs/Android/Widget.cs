// Stand-in for Mono.Android's Android.Widget and Android.Webkit: the widgets the app's layouts and
// code use, each keeping the state that the app sets and the device shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		Color? shadow;

		public TextView(Context context) : base(context) { }

		public string Text { get; set; } = "";
		public GravityFlags Gravity { get; set; }
		public InputTypes InputType { get; set; }
		public ITransformationMethod TransformationMethod { get; set; }
		public int CurrentTextColor { get; private set; }

		public void SetText(int resid) { Text = Context.GetString(resid); }
		/// <summary>
		/// The size is ignored here; Android's TextView changes its text size.
		/// </summary>
		public void SetTextSize(ComplexUnitType unit, float size) { }
		public void SetTextColor(Color color) { CurrentTextColor = color.ToArgb(); }
		public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
		/// <summary>
		/// Only the colour is kept; Android also draws with the radius and offsets, and a radius of
		/// 0 removes the shadow, which here still shows.
		/// </summary>
		public void SetShadowLayer(float radius, float dx, float dy, Color color) { shadow = color; }

		internal override string State()
		{
			string text = TransformationMethod is PasswordTransformationMethod ? new string('\u2022', Text.Length) : Text;
			return " \"" + text.Replace("\n", "\\n") + "\"" + (shadow == null ? "" : " shadow=" + shadow);
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public class ToggleButton : Button
	{
		public ToggleButton(Context context) : base(context) { }

		public bool Checked { get; set; }

		internal override void PerformClick()
		{
			if (Enabled)
				Checked = !Checked;
			base.PerformClick();
		}

		internal override string State()
		{
			return base.State() + (Checked ? " on" : " off");
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		public void SetImageResource(int resId)
		{
			// The drawable is looked up and dropped; Android's ImageView shows it.
			Context.GetDrawable(resId);
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }

		public int Max { get; set; } = 100;
		public int Progress { get; set; }
		public int SecondaryProgress { get; set; }
		public Drawable ProgressDrawable { get; set; }

		internal override string State()
		{
			return " " + Progress + "/" + Max + (ProgressDrawable == null ? "" : " " + ProgressDrawable.Name);
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
	}

	/// <summary>
	/// A list or spinner over an adapter; a list's rows are its children, made by the adapter.
	/// </summary>
	public class AdapterView : ViewGroup
	{
		ArrayAdapter adapter;

		public AdapterView(Context context) : base(context) { }

		public ArrayAdapter Adapter
		{
			get { return adapter; }
			set
			{
				if (adapter != null)
					adapter.Changed -= Fill;
				adapter = value;
				adapter.Changed += Fill;
				Fill();
			}
		}

		internal virtual void Fill()
		{
		}

		public class ItemClickEventArgs : EventArgs
		{
			/// <summary>
			/// Only the position is kept; the Xamarin event args also give the parent, view and id.
			/// </summary>
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Position = position;
			}

			public int Position { get; private set; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal override void Fill()
		{
			List<View> old = Children(false).ToList();
			RemoveAllViews();
			for (int i = 0; i < Adapter.Count; i++)
				AddView(Adapter.GetView(i, i < old.Count ? old[i] : null, this));
		}

		/// <summary>
		/// Returns true for any row in range even with no ItemClick handler; Android returns false
		/// when no listener is called.
		/// </summary>
		internal bool PerformItemClick(int position)
		{
			List<View> rows = Children(false).ToList();
			if (position < 0 || position >= rows.Count)
				return false;
			if (ItemClick != null)
				ItemClick(this, new ItemClickEventArgs(this, rows[position], position, position));
			return true;
		}
	}

	public class Spinner : AdapterView
	{
		public Spinner(Context context) : base(context) { }

		public int SelectedItemPosition { get; internal set; }

		public Java.Lang.Object SelectedItem
		{
			get { return Adapter == null || Adapter.Count == 0 ? null : Adapter.Item(SelectedItemPosition) as Java.Lang.Object; }
		}

		internal override void Fill()
		{
			SelectedItemPosition = 0;
		}

		internal override string State()
		{
			return Adapter == null || Adapter.Count == 0 ? "" : " \"" + Adapter.Item(SelectedItemPosition) + "\"";
		}
	}

	public class ArrayAdapter : Java.Lang.Object
	{
		readonly Context context;
		readonly int resource;
		readonly List<object> items = new List<object>();
		bool notifyOnChange = true;

		internal event Action Changed;

		public ArrayAdapter(Context context, int textViewResourceId)
		{
			this.context = context;
			this.resource = textViewResourceId;
		}

		public int Count { get { return items.Count; } }

		internal object Item(int position)
		{
			return items[position];
		}

		internal void Replace(IEnumerable collection)
		{
			items.Clear();
			items.AddRange(collection.Cast<object>());
		}

		public void AddAll(ICollection collection)
		{
			items.AddRange(collection.Cast<object>());
			Modified();
		}

		public void Clear()
		{
			items.Clear();
			Modified();
		}

		void Modified()
		{
			if (notifyOnChange)
				NotifyDataSetChanged();
		}

		public void SetNotifyOnChange(bool notifyOnChange)
		{
			this.notifyOnChange = notifyOnChange;
		}

		public void NotifyDataSetChanged()
		{
			notifyOnChange = true;
			if (Changed != null)
				Changed();
		}

		/// <summary>
		/// Ignored here; Android inflates the drop-down rows from this layout.
		/// </summary>
		public void SetDropDownViewResource(int resource)
		{
		}

		/// <summary>
		/// Inflates the row, or takes the recycled one, and shows the item's text in it.
		/// </summary>
		public virtual View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? new LayoutInflater(context).Inflate(resource, parent, false);
			((TextView)view).Text = items[position].ToString();
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId)
		{
			Replace((IEnumerable)objects);
		}
	}

	public enum ToastLength
	{
		Short,
		Long
	}

	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// The duration is ignored, and showing only stores the text on the device.
		/// </summary>
		public static Toast MakeText(Context context, int resId, ToastLength duration)
		{
			return new Toast(context.GetString(resId));
		}

		public void Show()
		{
			Device.Current.Toast = text;
		}
	}

	/// <summary>
	/// Tabs with their indicator views as children; changing the current tab calls the tab's
	/// content factory and the listener.
	/// </summary>
	public class TabHost : FrameLayout
	{
		readonly List<TabSpec> specs = new List<TabSpec>();
		int current = -1;
		IOnTabChangeListener listener;

		public TabHost(Context context) : base(context) { }

		public string CurrentTabTag { get { return current < 0 ? null : specs[current].Tag; } }

		public TabSpec NewTabSpec(string tag)
		{
			return new TabSpec(tag);
		}

		public void AddTab(TabSpec spec)
		{
			specs.Add(spec);
			AddView(spec.Indicator);
			if (current < 0)
				SetCurrentTab(0);
		}

		public void SetCurrentTabByTag(string tag)
		{
			int index = specs.FindIndex(s => s.Tag == tag);
			if (index >= 0)
				SetCurrentTab(index);
		}

		void SetCurrentTab(int index)
		{
			if (index == current)
				return;
			current = index;
			// Android calls the factory once per tab and shows the view it returns; this stub
			// calls it each time the tab becomes current and drops the view.
			if (specs[index].Factory != null)
				specs[index].Factory.CreateTabContent(specs[index].Tag);
			if (listener != null)
				listener.OnTabChanged(specs[index].Tag);
		}

		public void SetOnTabChangedListener(IOnTabChangeListener l)
		{
			listener = l;
		}

		internal override string Mark(View child)
		{
			return current >= 0 && specs[current].Indicator == child ? " *" : "";
		}

		public class TabSpec : Java.Lang.Object
		{
			internal TabSpec(string tag)
			{
				Tag = tag;
			}

			public string Tag { get; private set; }
			internal View Indicator { get; private set; }
			internal ITabContentFactory Factory { get; private set; }

			public TabSpec SetIndicator(View view)
			{
				Indicator = view;
				return this;
			}

			public TabSpec SetContent(ITabContentFactory contentFactory)
			{
				Factory = contentFactory;
				return this;
			}
		}

		public interface IOnTabChangeListener
		{
			void OnTabChanged(string tabId);
		}

		public interface ITabContentFactory
		{
			View CreateTabContent(string tag);
		}
	}
}

namespace Android.Webkit
{
	/// <summary>
	/// Records the URL it is asked to load; a renderer is not rebuilt, so nothing is fetched.
	/// </summary>
	public class WebView : View
	{
		public WebView(Context context) : base(context) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }

		/// <summary>
		/// The client is ignored here; Android routes page navigation through it.
		/// </summary>
		public void SetWebViewClient(WebViewClient client) { }

		public void LoadUrl(string url)
		{
			Url = url;
		}

		internal override string State()
		{
			return " url=" + Url;
		}
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			return false;
		}
	}
}
