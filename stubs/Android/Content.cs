// Stand-in for Mono.Android's Android.Content, Android.OS, Android.Net, Android.Util and
// Android.Telephony: intents, bundles, preferences, resources and the plain helpers the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Telephony;
using Android.Views;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		NoHistory = 0x40000000,
		ClearTask = 0x8000,
		NewTask = 0x10000000
	}

	public enum FileCreationMode
	{
		Private = 0
	}

	public class Context : Java.Lang.Object
	{
		public const string TelephonyService = "phone";
		public const string LayoutInflaterService = "layout_inflater";

		public Res.Resources Resources { get { return Device.Current.Resources; } }
		public Context ApplicationContext { get { return Device.Current.Application; } }

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public string GetText(int resId)
		{
			return Resources.GetString(resId);
		}

		public Drawable GetDrawable(int resId)
		{
			return Resources.GetDrawable(resId);
		}

		public object GetSystemService(string name)
		{
			if (name == TelephonyService)
				return new TelephonyManager(Device.Current.Line1Number);
			if (name == LayoutInflaterService)
				return new LayoutInflater(this);
			// Other service names give null in this stub, unlike Android, which returns its other
			// system services.
			return null;
		}

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return Device.Current.Preferences(name);
		}

		public void StartActivity(Intent intent)
		{
			Device.Current.StartActivity(intent);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}
	}

	public class Intent : Java.Lang.Object
	{
		readonly OS.Bundle extras = new OS.Bundle();
		internal Type Component { get; private set; }
		public ActivityFlags Flags { get; set; }

		public Intent(Context context, Type type)
		{
			Component = type;
		}

		/// <summary>
		/// Both arguments are dropped in this stub, unlike Android, which keeps the action and
		/// data; with no component set, starting this intent does nothing here.
		/// </summary>
		public Intent(string action, Net.Uri uri)
		{
		}

		public OS.Bundle Extras { get { return extras.Count == 0 ? null : extras; } }

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent PutExtra(string name, bool value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, int value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, string value) { extras.Put(name, value); return this; }

		public bool GetBooleanExtra(string name, bool defaultValue) { return extras.Get(name, defaultValue); }
		public int GetIntExtra(string name, int defaultValue) { return extras.Get(name, defaultValue); }
		public string GetStringExtra(string name) { return extras.Get<string>(name, null); }
	}

	public interface ISharedPreferences
	{
		bool GetBoolean(string key, bool defValue);
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
	}

	/// <summary>
	/// Preferences kept for the device's life; a null string removes the key, as on a phone.
	/// </summary>
	internal class SharedPreferences : ISharedPreferences
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public bool GetBoolean(string key, bool defValue) { lock (values) return values.ContainsKey(key) ? (bool)values[key] : defValue; }
		public string GetString(string key, string defValue) { lock (values) return values.ContainsKey(key) ? (string)values[key] : defValue; }
		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();

			public Editor(SharedPreferences prefs) { this.prefs = prefs; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }

			public bool Commit()
			{
				lock (prefs.values)
				{
					foreach (var change in changes)
					{
						if (change.Value == null)
							prefs.values.Remove(change.Key);
						else
							prefs.values[change.Key] = change.Value;
					}
				}
				return true;
			}
		}
	}

	public interface IDialogInterface
	{
		void Dismiss();
	}

	public interface IDialogInterfaceOnClickListener
	{
		void OnClick(IDialogInterface dialog, int which);
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified,
		Portrait
	}

	public enum LaunchMode
	{
		Multiple,
		SingleTop
	}
}

namespace Android.Content.Res
{
	/// <summary>
	/// The app's resources, read from its Resource class and its embedded res/ files.
	/// </summary>
	public class Resources
	{
		readonly ResourceTable table;

		internal Resources(ResourceTable table)
		{
			this.table = table;
		}

		public string GetString(int id)
		{
			return table.Value("string", id);
		}

		public Color GetColor(int id)
		{
			return Color.Parse(table.Value("color", id));
		}

		public Drawable GetDrawable(int id)
		{
			return new Drawable(table.Drawable(id));
		}
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal int Count { get { return values.Count; } }
		internal void Put(string key, object value) { values[key] = value; }
		internal T Get<T>(string key, T defaultValue) { return values.ContainsKey(key) && values[key] is T ? (T)values[key] : defaultValue; }

		public void PutBoolean(string key, bool value) { Put(key, value); }
		public void PutInt(string key, int value) { Put(key, value); }
		public void PutString(string key, string value) { Put(key, value); }
		public bool GetBoolean(string key) { return Get(key, false); }
		public int GetInt(string key) { return Get(key, 0); }
		public int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public string GetString(string key) { return Get<string>(key, null); }
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		M = 23
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Always M in this stub, whereas a device reports its own API level.
			/// </summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.M; } }
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri(string text) { this.text = text; }

		public static Uri Parse(string text) { return new Uri(text); }

		public override string ToString() { return text; }
	}
}

namespace Android.Util
{
	[Flags]
	public enum Base64Flags
	{
		Default = 0,
		NoWrap = 2
	}

	public enum ComplexUnitType
	{
		Px,
		Dip
	}

	public static class Base64
	{
		public static string EncodeToString(byte[] input, Base64Flags flags)
		{
			string text = Convert.ToBase64String(input);
			// Without NoWrap this stub only appends one newline, whereas Android's default
			// encoding also breaks the text every 76 characters.
			return (flags & Base64Flags.NoWrap) != 0 ? text : text + "\n";
		}

		public static byte[] Decode(string str, Base64Flags flags)
		{
			return Convert.FromBase64String(str);
		}
	}
}

namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		public string Line1Number { get; private set; }

		internal TelephonyManager(string line1Number)
		{
			Line1Number = line1Number;
		}
	}
}
