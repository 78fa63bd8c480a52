// Stand-in for Mono.Android's Android.Views, Android.Graphics and Android.Text: real view objects
// built from the app's layouts, with only the members that the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	[Flags]
	public enum GravityFlags
	{
		Center = 17
	}

	public enum Keycode
	{
		Back = 4
	}

	public enum KeyEventActions
	{
		Down,
		Up
	}

	public class KeyEvent : Java.Lang.Object
	{
		/// <summary>
		/// The action and key code are dropped here; Android's KeyEvent keeps both.
		/// </summary>
		public KeyEvent(KeyEventActions action, Keycode code)
		{
		}
	}

	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; private set; }
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Content.Res.Resources Resources { get { return Context.Resources; } }
		internal ViewGroup Parent { get; set; }
		internal string Background { get; private set; }

		public event EventHandler Click;

		internal virtual void PerformClick()
		{
			if (Enabled && Click != null)
				Click(this, EventArgs.Empty);
		}

		public void SetBackgroundResource(int resid)
		{
			Background = Device.Current.Resources.GetDrawable(resid).Name;
		}

		/// <summary>
		/// These three do nothing here; Android applies the minimum size and padding during layout.
		/// </summary>
		public void SetMinimumWidth(int width) { }
		public void SetMinimumHeight(int height) { }
		public void SetPadding(int left, int top, int right, int bottom) { }

		public View FindViewById(int id)
		{
			return Tree().FirstOrDefault(v => v.Id == id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		/// <summary>
		/// This view and all below it, depth first.
		/// </summary>
		internal IEnumerable<View> Tree()
		{
			yield return this;
			foreach (View child in Children(false))
				foreach (View v in child.Tree())
					yield return v;
		}

		/// <summary>
		/// The children; shown only: those on screen.
		/// </summary>
		internal virtual IEnumerable<View> Children(bool shown)
		{
			return Enumerable.Empty<View>();
		}

		/// <summary>
		/// One line of the screen: class, id, then text and state.
		/// </summary>
		internal virtual string Describe()
		{
			string line = GetType().Name;
			if (Id != 0)
				line += " #" + Device.Current.Table.Name(Id);
			return line + State() + (Background == null ? "" : " bg=" + Background);
		}

		internal virtual string State()
		{
			return "";
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public void AddView(View child)
		{
			// A view that already has a parent is moved here; Android throws instead and asks for
			// removeView on the old parent first.
			if (child.Parent != null)
				child.Parent.RemoveView(child);
			children.Add(child);
			child.Parent = this;
		}

		public void RemoveView(View child)
		{
			children.Remove(child);
			child.Parent = null;
		}

		internal void RemoveAllViews()
		{
			foreach (View child in children.ToList())
				RemoveView(child);
		}

		internal override IEnumerable<View> Children(bool shown)
		{
			return children;
		}

		/// <summary>
		/// What follows a child's line on the screen.
		/// </summary>
		internal virtual string Mark(View child)
		{
			return "";
		}

		public class LayoutParams
		{
			public const int MatchParent = -1;

			/// <summary>
			/// Width and height are dropped here; Android keeps them in the width and height
			/// fields.
			/// </summary>
			public LayoutParams(int width, int height) { }
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		public LayoutInflater(Context context)
		{
			this.context = context;
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			View view = resource == Android.Resource.Layout.SimpleSpinnerItem || resource == Android.Resource.Layout.SimpleSpinnerDropDownItem
				? new Widget.TextView(context) : Build(Device.Current.Table.Layout(resource).Root);
			if (root == null || !attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}

		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

		View Build(XElement element)
		{
			string name = element.Name.LocalName.Split('.').Last();
			Type type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(View).IsAssignableFrom(t));
			if (type == null)
				throw new InvalidOperationException("Binary XML file: error inflating class " + element.Name.LocalName);
			View view = (View)Activator.CreateInstance(type, context);
			ResourceTable table = Device.Current.Table;

			// Only id, visibility, text and src are read here; Android applies every attribute of
			// the element, such as sizes and layout.
			string id = (string)element.Attribute(android + "id");
			if (id != null)
				view.Id = id.StartsWith("@android:id/") ? table.AndroidId(id.Substring(12)) : table.Id("id", id.Substring(id.IndexOf('/') + 1));
			string visibility = (string)element.Attribute(android + "visibility");
			if (visibility != null)
				view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
			string text = (string)element.Attribute(android + "text");
			if (text != null)
				((Widget.TextView)view).Text = text.StartsWith("@string/") ? context.GetString(table.Id("string", text.Substring(8))) : text;
			string src = (string)element.Attribute(android + "src");
			if (src != null)
				((Widget.ImageView)view).SetImageResource(table.Id("drawable", src.Substring(src.IndexOf('/') + 1)));

			foreach (XElement child in element.Elements())
				((ViewGroup)view).AddView(Build(child));
			return view;
		}
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		readonly uint argb;

		public Color(uint argb)
		{
			this.argb = argb;
		}

		public static Color Red { get { return new Color(0xFFFF0000); } }
		public static Color Blue { get { return new Color(0xFF0000FF); } }
		public static Color White { get { return new Color(0xFFFFFFFF); } }

		public int ToArgb()
		{
			return unchecked((int)argb);
		}

		internal static Color Parse(string text)
		{
			// Takes hex only, as #RRGGBB (made opaque) or #AARRGGBB; Android's parseColor also
			// takes colour names.
			uint value = Convert.ToUInt32(text.TrimStart('#'), 16);
			return new Color(text.Length == 7 ? value | 0xFF000000 : value);
		}

		public override string ToString()
		{
			return "#" + argb.ToString("X8");
		}
	}
}

namespace Android.Graphics.Drawables
{
	/// <summary>
	/// A drawable that knows the name of its resource; nothing is drawn.
	/// </summary>
	public class Drawable : Java.Lang.Object
	{
		internal string Name { get; private set; }

		internal Drawable(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Always -1 here; Android gives a bitmap drawable its own size.
		/// </summary>
		public int IntrinsicWidth { get { return -1; } }
		public int IntrinsicHeight { get { return -1; } }

		public void SetBounds(int left, int top, int right, int bottom) { }
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		ClassNumber = 2
	}
}

namespace Android.Text.Method
{
	public interface ITransformationMethod
	{
	}

	public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
	}
}
