// Stand-in for Mono.Android's Android.App and the v4 support library (Android.Support.V4.App and
// .View): activities, dialogs, fragments and their managers, the fragment tab host and the pager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android
{
	/// <summary>
	/// The platform's own resource ids that the app names.
	/// </summary>
	public static class Resource
	{
		public static class Id
		{
			public const int TabHost = 0x01020012;
		}

		public static class Layout
		{
			public const int SimpleSpinnerItem = 0x01090008;
			public const int SimpleSpinnerDropDownItem = 0x01090009;
		}
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public LaunchMode LaunchMode { get; set; }
	}

	public class Activity : Context
	{
		internal readonly FrameLayout Content;
		internal bool NoHistory;

		public Activity()
		{
			Content = new FrameLayout(this);
		}

		public Intent Intent { get; set; }
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
		public virtual void OnAttachedToWindow() { }

		/// <summary>
		/// This stub always passes a null bundle, unlike Android, which hands OnCreate the saved
		/// state when it recreates an activity.
		/// </summary>
		internal void Create() { OnCreate(null); }
		internal void Resume() { OnResume(); }

		/// <summary>
		/// Here Back finishes the activity on key down, whereas Android's OnKeyDown only starts
		/// tracking the Back key and finishes through OnBackPressed on key up.
		/// </summary>
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode != Keycode.Back)
				return false;
			Finish();
			return true;
		}

		public void SetContentView(int layoutResID)
		{
			Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Content, true);
		}

		public View FindViewById(int id)
		{
			return Content.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public void Finish()
		{
			Device.Current.Finish(this);
		}

		public void RunOnUiThread(Action action)
		{
			Device.Current.Run(action);
		}
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		internal Support.V4.App.DialogFragment Owner;

		public void Dismiss()
		{
			Device.Current.CloseDialog(this);
			if (Owner != null)
				Owner.Dismiss();
		}

		public void Cancel()
		{
			if (Owner != null)
				Owner.OnCancel(this);
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		internal View View;
		internal string PositiveText;
		internal IDialogInterfaceOnClickListener PositiveListener;

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context)
			{
				this.context = context;
			}

			public Builder SetView(View view)
			{
				dialog.View = view;
				return this;
			}

			public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener)
			{
				dialog.PositiveText = context.GetString(textId);
				dialog.PositiveListener = listener;
				return this;
			}

			/// <summary>
			/// Every call returns the same dialog object in this stub, whereas Android's builder
			/// makes a new dialog on each Create.
			/// </summary>
			public AlertDialog Create()
			{
				return dialog;
			}
		}
	}

	/// <summary>
	/// The platform fragment, which only the sample fragments derive from.
	/// </summary>
	public class Fragment : Java.Lang.Object
	{
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}
	}
}

namespace Android.Support.V4.App
{
	using Android.App;
	using View = Android.Views.View;

	public class FragmentActivity : Activity
	{
		FragmentManager manager;

		public FragmentManager SupportFragmentManager
		{
			get { return manager ?? (manager = new FragmentManager(this, null)); }
		}
	}

	public class Fragment : Java.Lang.Object
	{
		FragmentManager child;
		internal int ContainerId;
		internal FragmentManager Manager;

		public FragmentActivity Activity { get; internal set; }
		public Fragment ParentFragment { get; internal set; }
		public View View { get; internal set; }
		public string Tag { get; internal set; }
		public bool IsDetached { get; internal set; }
		public Bundle Arguments { get; set; }

		public FragmentManager ChildFragmentManager
		{
			get { return child ?? (child = new FragmentManager(Activity, this)); }
		}

		internal FragmentManager Children { get { return child; } }

		public static Fragment Instantiate(Context context, string fname, Bundle args)
		{
			Fragment fragment = (Fragment)Activator.CreateInstance(Type.GetType(fname, true));
			fragment.Arguments = args;
			return fragment;
		}

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnSaveInstanceState(Bundle outState) { }

		public string GetString(int resId)
		{
			return Activity.GetString(resId);
		}

		public void StartActivity(Intent intent)
		{
			Activity.StartActivity(intent);
		}
	}

	public class DialogFragment : Fragment
	{
		Dialog dialog;

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog();
		}

		public virtual void OnCancel(IDialogInterface dialog) { }

		public void Show(FragmentManager manager, string tag)
		{
			// Called on the UI thread, this stub adds the fragment and shows the dialog at once,
			// whereas Android's Show commits a transaction that runs later.
			Device.Current.Run(() =>
			{
				manager.AddNow(this, 0, tag);
				dialog = OnCreateDialog(null);
				dialog.Owner = this;
				Device.Current.ShowDialog(Activity, dialog);
			});
		}

		public void Dismiss()
		{
			if (Manager == null)
				return;
			Manager.Remove(this);
			Manager = null;
			if (dialog != null)
				dialog.Dismiss();
		}
	}

	/// <summary>
	/// Runs the fragments' life: committed transactions wait on the UI queue; adding or
	/// attaching makes the fragment's view in its container, detaching or removing takes it out.
	/// </summary>
	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity activity;
		readonly Fragment parent;
		readonly List<Action> pending = new List<Action>();
		internal readonly List<Fragment> Added = new List<Fragment>();

		internal FragmentManager(FragmentActivity activity, Fragment parent)
		{
			this.activity = activity;
			this.parent = parent;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		public Fragment FindFragmentByTag(string tag)
		{
			return Added.FirstOrDefault(f => f.Tag == tag);
		}

		public bool ExecutePendingTransactions()
		{
			List<Action> run;
			lock (pending)
			{
				run = pending.ToList();
				pending.Clear();
			}
			run.ForEach(a => a());
			return run.Count > 0;
		}

		internal void Enqueue(Action transaction)
		{
			lock (pending)
				pending.Add(transaction);
			Device.Current.Post(() => ExecutePendingTransactions());
		}

		ViewGroup Container(int id)
		{
			if (id == 0)
				return null;
			View root = parent == null ? activity.Content : parent.View;
			return root == null ? null : root.FindViewById(id) as ViewGroup;
		}

		internal void AddNow(Fragment fragment, int containerId, string tag)
		{
			fragment.ContainerId = containerId;
			fragment.Tag = tag;
			fragment.Activity = activity;
			fragment.ParentFragment = parent;
			fragment.Manager = this;
			Added.Add(fragment);
			fragment.OnCreate(null);
			CreateView(fragment);
		}

		internal void CreateView(Fragment fragment)
		{
			ViewGroup container = Container(fragment.ContainerId);
			if (fragment.ContainerId != 0 && container == null)
				throw new InvalidOperationException("No view found for id 0x" + fragment.ContainerId.ToString("x") + " for fragment " + fragment.GetType().Name);
			fragment.View = fragment.OnCreateView(activity.LayoutInflater, container, null);
			if (fragment.View != null)
			{
				if (container != null)
					container.AddView(fragment.View);
				fragment.OnViewCreated(fragment.View, null);
			}
			fragment.OnActivityCreated(null);
			if (fragment.Children != null)
				fragment.Children.RestoreViews();
		}

		/// <summary>
		/// Makes again the views of the fragments whose parent's view was made again.
		/// </summary>
		void RestoreViews()
		{
			foreach (Fragment f in Added.ToList())
				if (!f.IsDetached && f.View == null && Container(f.ContainerId) != null)
					CreateView(f);
		}

		internal void DestroyView(Fragment fragment)
		{
			if (fragment.View != null && fragment.View.Parent != null)
				fragment.View.Parent.RemoveView(fragment.View);
			fragment.View = null;
			if (fragment.Children != null)
				fragment.Children.Added.ForEach(f => f.View = null);
		}

		internal void Attach(Fragment fragment)
		{
			if (!fragment.IsDetached)
				return;
			fragment.IsDetached = false;
			CreateView(fragment);
		}

		internal void Detach(Fragment fragment)
		{
			fragment.IsDetached = true;
			DestroyView(fragment);
		}

		internal void Remove(Fragment fragment)
		{
			Added.Remove(fragment);
			DestroyView(fragment);
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly List<Action> ops = new List<Action>();

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			return Add(containerViewId, fragment, null);
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			ops.Add(() => manager.AddNow(fragment, containerViewId, tag));
			return this;
		}

		public FragmentTransaction Attach(Fragment fragment)
		{
			ops.Add(() => manager.Attach(fragment));
			return this;
		}

		public FragmentTransaction Detach(Fragment fragment)
		{
			ops.Add(() => manager.Detach(fragment));
			return this;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			ops.Add(() =>
			{
				manager.Added.Where(f => f.ContainerId == containerViewId).ToList().ForEach(manager.Remove);
				manager.AddNow(fragment, containerViewId, null);
			});
			return this;
		}

		public int Commit()
		{
			// Always returns 0 in this stub, whereas Android returns the back stack entry id, or a
			// negative number when the transaction was not added to the back stack.
			manager.Enqueue(() => ops.ForEach(op => op()));
			return 0;
		}
	}

	/// <summary>
	/// The tab host of the support library: the app switches the fragments itself in its
	/// listener, so the fragment class given with a tab is not used.
	/// </summary>
	public class FragmentTabHost : TabHost
	{
		public FragmentTabHost(Context context) : base(context) { }

		/// <summary>
		/// Ignores both arguments in this stub, whereas on Android Setup prepares the tab host and
		/// keeps the manager that switches the tab fragments.
		/// </summary>
		public void Setup(Context context, FragmentManager manager) { }

		public void AddTab(TabSpec tabSpec, Java.Lang.Class clss, Bundle args)
		{
			AddTab(tabSpec);
		}
	}

	public abstract class FragmentPagerAdapter : Support.V4.View.PagerAdapter
	{
		readonly FragmentManager manager;

		protected FragmentPagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);

		/// <summary>
		/// Adds each page's fragment that the manager does not hold yet into the pager.
		/// </summary>
		internal override void Populate(Support.V4.View.ViewPager pager)
		{
			for (int i = 0; i < Count; i++)
			{
				Fragment fragment = GetItem(i);
				if (!manager.Added.Contains(fragment))
					manager.AddNow(fragment, pager.Id, "android:switcher:" + pager.Id + ":" + i);
			}
		}

		/// <summary>
		/// This stub calls GetItem on every lookup, so GetItem must keep returning the same
		/// fragment for a position; Android calls GetItem only when the manager has no fragment
		/// tagged for that page.
		/// </summary>
		internal override View Page(int position)
		{
			return GetItem(position).View;
		}
	}
}

namespace Android.Support.V4.View
{
	using View = Android.Views.View;
	using ViewGroup = Android.Views.ViewGroup;

	public abstract class PagerAdapter : Java.Lang.Object
	{
		internal ViewPager Pager;

		public abstract int Count { get; }

		public void NotifyDataSetChanged()
		{
			if (Pager != null)
				Populate(Pager);
		}

		internal abstract void Populate(ViewPager pager);
		internal abstract View Page(int position);
	}

	/// <summary>
	/// Holds every page of its adapter; only the current one shows.
	/// </summary>
	public class ViewPager : ViewGroup
	{
		PagerAdapter adapter;

		public ViewPager(Content.Context context) : base(context) { }

		public int CurrentItem { get; set; }

		public PagerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				adapter = value;
				// A null adapter throws here, unlike Android's ViewPager, which accepts null.
				adapter.Pager = this;
				adapter.Populate(this);
			}
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			CurrentItem = item;
		}

		internal override IEnumerable<View> Children(bool shown)
		{
			if (!shown || adapter == null)
				return base.Children(shown);
			View page = CurrentItem < adapter.Count ? adapter.Page(CurrentItem) : null;
			return page == null ? Enumerable.Empty<View>() : new[] { page };
		}
	}
}
