// Stand-in for the Android phone that runs the app (Android.Runtime.Device): it loads the app,
// keeps the activity stack, the UI thread's queue, preferences, dialogs and toasts, and takes the
// commands of Device.exe and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DorroTec.Tests")]

namespace Android.Runtime
{
	public class Device
	{
		internal static Device Current;

		readonly Assembly app;
		readonly Thread ui;
		readonly Queue<Action> queue = new Queue<Action>();
		readonly AutoResetEvent posted = new AutoResetEvent(false);
		readonly List<Activity> stack = new List<Activity>();
		readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
		Activity dialogActivity;
		AlertDialog dialog;

		internal readonly ResourceTable Table;
		internal readonly Content.Res.Resources Resources;
		internal readonly Context Application = new Context();
		internal string Toast;

		public Device(Assembly app)
		{
			this.app = app;
			ui = Thread.CurrentThread;
			Current = this;
			Table = new ResourceTable(app);
			Resources = new Content.Res.Resources(Table);
		}

		/// <summary>
		/// The SIM's number, as TelephonyManager.Line1Number gives it.
		/// </summary>
		public string Line1Number { get; set; }

		public Activity Top { get { return stack.LastOrDefault(); } }

		internal ISharedPreferences Preferences(string name)
		{
			lock (preferences)
			{
				if (!preferences.ContainsKey(name))
					preferences[name] = new SharedPreferences();
				return preferences[name];
			}
		}

		internal void Post(Action action)
		{
			lock (queue)
				queue.Enqueue(action);
			posted.Set();
		}

		/// <summary>
		/// Runs the action now on the UI thread, or posts it there from another thread.
		/// </summary>
		internal void Run(Action action)
		{
			if (Thread.CurrentThread == ui)
				action();
			else
				Post(action);
		}

		/// <summary>
		/// Runs what is waiting on the UI queue.
		/// </summary>
		public void RunQueue()
		{
			while (true)
			{
				Action action;
				lock (queue)
				{
					if (queue.Count == 0)
						return;
					action = queue.Dequeue();
				}
				action();
			}
		}

		/// <summary>
		/// Starts the activity marked as the main launcher, as a tap on the app's icon.
		/// </summary>
		public void Launch()
		{
			Type launcher = app.GetTypes().First(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
			StartActivity(new Intent(Application, launcher));
			RunQueue();
		}

		internal void StartActivity(Intent intent)
		{
			if (Thread.CurrentThread != ui)
			{
				Post(() => StartActivity(intent));
				return;
			}
			if (intent.Component == null)
				return;
			ActivityAttribute attribute = intent.Component.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
			// Starting an activity clears the recorded toast here, whereas on Android a toast
			// stays up for its own duration across activity changes.
			Toast = null;
			// As on Android, ClearTask clears the task only together with NewTask.
			if ((intent.Flags & (ActivityFlags.ClearTask | ActivityFlags.NewTask)) == (ActivityFlags.ClearTask | ActivityFlags.NewTask))
				stack.Clear();
			Activity top = Top;
			// The running top activity gets no new intent here, whereas Android hands it the
			// intent through OnNewIntent.
			if (top != null && top.GetType() == intent.Component && attribute.LaunchMode == LaunchMode.SingleTop)
				return;
			if (top != null && top.NoHistory)
				stack.Remove(top);

			Activity activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			activity.NoHistory = attribute.NoHistory || (intent.Flags & ActivityFlags.NoHistory) != 0;
			stack.Add(activity);
			activity.Create();
			if (!stack.Contains(activity))
				return;
			activity.Resume();
			activity.OnAttachedToWindow();
		}

		internal void Finish(Activity activity)
		{
			bool top = activity == Top;
			stack.Remove(activity);
			if (top && Top != null)
				Top.Resume();
		}

		internal void ShowDialog(Activity activity, Dialog shown)
		{
			dialogActivity = activity;
			dialog = shown as AlertDialog;
		}

		internal void CloseDialog(Dialog closed)
		{
			if (dialog == closed)
				dialog = null;
		}

		AlertDialog Dialog { get { return dialog != null && dialogActivity == Top ? dialog : null; } }

		/// <summary>
		/// The views on screen, depth first: the dialog's over the top activity's.
		/// </summary>
		IEnumerable<View> Shown()
		{
			var roots = new List<View>();
			if (Dialog != null && Dialog.View != null)
				roots.Add(Dialog.View);
			if (Top != null)
				roots.Add(Top.Content);
			return roots.SelectMany(Shown);
		}

		static IEnumerable<View> Shown(View view)
		{
			if (view.Visibility != ViewStates.Visible)
				yield break;
			yield return view;
			foreach (View child in view.Children(true))
				foreach (View v in Shown(child))
					yield return v;
		}

		T Find<T>(string id) where T : View
		{
			RunQueue();
			return Shown().OfType<T>().FirstOrDefault(v => v.Id != 0 && Table.Name(v.Id) == id);
		}

		/// <summary>
		/// Each command returns false when it names no such view.
		/// </summary>
		public bool Tap(string id)
		{
			return Act(Find<View>(id), v => v.PerformClick());
		}

		public bool Type(string id, string text)
		{
			return Act(Find<TextView>(id), v => v.Text = text);
		}

		public bool Item(string id, int n)
		{
			ListView list = Find<ListView>(id);
			bool clicked = list != null && list.PerformItemClick(n);
			RunQueue();
			return clicked;
		}

		public bool Pick(string id, int n)
		{
			Spinner spinner = Find<Spinner>(id);
			bool picked = spinner != null && n >= 0 && n < spinner.Adapter.Count;
			if (picked)
				spinner.SelectedItemPosition = n;
			return picked;
		}

		public bool Tab(string tag)
		{
			return Act(Shown().OfType<TabHost>().FirstOrDefault(), v => v.SetCurrentTabByTag(tag));
		}

		public bool Page(int n)
		{
			return Act(Shown().OfType<ViewPager>().FirstOrDefault(), v => v.CurrentItem = n);
		}

		public bool Ok()
		{
			AlertDialog shown = Dialog;
			if (shown == null || shown.PositiveListener == null)
				return false;
			shown.PositiveListener.OnClick(shown, -1);
			shown.Dismiss();
			RunQueue();
			return true;
		}

		public void Back()
		{
			RunQueue();
			if (Dialog != null)
				Dialog.Cancel();
			else if (Top != null)
				Top.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
			RunQueue();
		}

		bool Act<T>(T view, Action<T> action) where T : View
		{
			if (view == null)
				return false;
			action(view);
			RunQueue();
			return true;
		}

		/// <summary>
		/// Runs the app until a view with that id shows, or the top activity is of that class.
		/// </summary>
		public bool Wait(string name, int seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (true)
			{
				RunQueue();
				if ((Top != null && Top.GetType().Name == name) || Find<View>(name) != null)
					return true;
				if (DateTime.Now > end)
					return false;
				posted.WaitOne(20);
			}
		}

		public string Screen()
		{
			RunQueue();
			var screen = new StringBuilder();
			screen.AppendLine(Top == null ? "[closed]" : "[" + Top.GetType().Name + "]");
			if (Top != null)
				foreach (View child in Top.Content.Children(true))
					Print(screen, child, 0);
			if (Dialog != null)
			{
				screen.AppendLine("[dialog]");
				if (Dialog.View != null)
					Print(screen, Dialog.View, 0);
				if (Dialog.PositiveText != null)
					screen.AppendLine("button \"" + Dialog.PositiveText + "\"");
			}
			if (Toast != null)
				screen.AppendLine("[toast] \"" + Toast + "\"");
			return screen.ToString();
		}

		static void Print(StringBuilder screen, View view, int depth, string mark = "")
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			screen.Append(' ', depth * 2).AppendLine(view.Describe() + mark);
			var group = view as ViewGroup;
			foreach (View child in view.Children(true))
				Print(screen, child, depth + 1, group.Mark(child));
		}
	}

	/// <summary>
	/// The app's Resource class (id -> kind and name) and its embedded res/ files.
	/// </summary>
	internal class ResourceTable
	{
		readonly Assembly app;
		readonly Dictionary<int, KeyValuePair<string, string>> names = new Dictionary<int, KeyValuePair<string, string>>();
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public ResourceTable(Assembly app)
		{
			this.app = app;
			Type resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
			foreach (Type kind in resource.GetNestedTypes())
				foreach (FieldInfo field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
					names[(int)field.GetValue(null)] = new KeyValuePair<string, string>(kind.Name.ToLowerInvariant(), field.Name);
			foreach (string file in app.GetManifestResourceNames().Where(n => n.StartsWith("values/")))
				foreach (XElement value in Xml(file).Root.Elements())
					values[value.Name.LocalName + "/" + (string)value.Attribute("name")] = value.Value.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
		}

		XDocument Xml(string file)
		{
			using (Stream stream = app.GetManifestResourceStream(file))
				return stream == null ? null : XDocument.Load(stream);
		}

		KeyValuePair<string, string> Entry(string kind, int id)
		{
			KeyValuePair<string, string> entry;
			// Unknown or wrong-kind ids throw KeyNotFoundException in this stub, where Android
			// throws Resources.NotFoundException.
			if (!names.TryGetValue(id, out entry) || entry.Key != kind)
				throw new KeyNotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + kind);
			return entry;
		}

		public int Id(string kind, string name)
		{
			return names.First(n => n.Value.Key == kind && n.Value.Value == name).Key;
		}

		public int AndroidId(string name)
		{
			return (int)typeof(Android.Resource.Id).GetFields().First(f => f.Name.ToLowerInvariant() == name).GetValue(null);
		}

		public string Name(int id)
		{
			KeyValuePair<string, string> entry;
			return names.TryGetValue(id, out entry) ? entry.Value : typeof(Android.Resource.Id).GetFields().First(f => (int)f.GetValue(null) == id).Name.ToLowerInvariant();
		}

		public string Value(string kind, int id)
		{
			string key = kind + "/" + Entry(kind, id).Value;
			if (!values.ContainsKey(key))
				throw new KeyNotFoundException("Resource ID #0x" + id.ToString("x") + " has no value");
			return values[key];
		}

		public XDocument Layout(int id)
		{
			return Xml("layout/" + Entry("layout", id).Value + ".xml");
		}

		public string Drawable(int id)
		{
			string name = Entry("drawable", id).Value;
			if (Xml("drawable/" + name + ".xml") == null)
				throw new KeyNotFoundException("Resource ID #0x" + id.ToString("x") + " has no drawable");
			return name;
		}
	}
}
