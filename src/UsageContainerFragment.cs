using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using Android.Support.V4.View;

namespace DorroTec
{
	public class PhoneNumberDisplayItem
	{
		public string FormatNumber { get; private set; }
		public WirelessUsage WirelessUsage { get; private set; }

		/// <summary>
		/// Constructor sets the formatted number and usage
		/// </summary>
		/// <param name="usage"></param>
		public PhoneNumberDisplayItem(WirelessUsage usage)
		{
			// Formatted once here; ToString returns it, and that is what ArrayAdapter shows in the
			// list.
			FormatNumber = Util.DisplayedTelephoneNumber(usage.PhoneNumber);
			WirelessUsage = usage;
		}

		/// <summary>
		/// String version is the formatted telephone number
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return FormatNumber;
		}
	}

	public class UsageContainerFragment : DataFragment, IUsageContainer
	{
		ViewPager pager;										// View for the view pager object
		UsagePagerAdapter pageradapter;							// Page adapter

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle b)
		{
			view = inflater.Inflate(Resource.Layout.usagecontainer, container, false);
			return view;
		}

		public override void OnActivityCreated(Bundle b)
		{
			base.OnActivityCreated(b);
			if (CurrentUser.WirelessUsage == null)
			{
				LoadData(ServiceCaller.GetWirelessUsage);
			}
			else
			{
				Loaded(ServiceCallStatus.OK);
			}
		}

		/// <summary>
		/// Called to refresh data once it's loaded
		/// </summary>
		protected override void RefreshData()
		{
			pager = view.FindViewById<ViewPager>(Resource.Id.data);
			// The adapter is reused across refreshes and only re-pointed at the new pager.
			if (pageradapter == null)
			{
				pageradapter = new UsagePagerAdapter(Activity, ChildFragmentManager, pager, CurrentUser);
			}
			else
			{
				pageradapter.viewpager = pager;
			}
			pager.Adapter = pageradapter;
		}

		public void SetWirelessUsage(WirelessUsage wu, bool updatepage)
		{
			((MainActivity)Activity).CurrentPhone = wu.PhoneNumber;
			pageradapter.SetWirelessUsage(wu, updatepage);
		}

		public bool KeyBack()
		{
			// Until the usage is shown there is no pager to go back in.
			return pageradapter != null && pageradapter.KeyBack();
		}
	}

	/// <summary>
	/// Show the phone select fragment and the usage pager fragment
	/// </summary>
	public class PhoneSelectFragment : Fragment
	{
		private List<PhoneNumberDisplayItem> displaynumbers;		// numbers being displayed
		private ArrayAdapter displayadapter;						// array adapter to display phone numbers

		public User CurrentUser
		{
			get
			{
				return ((ICurrentUser)Activity).CurrentUser;
			}
		}

		private IUsageContainer Parent
		{
			get
			{
				// Either parent fragment or activity must implement IUsageContainer
				return (IUsageContainer)ParentFragment ?? (IUsageContainer)Activity;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			View layout = inflater.Inflate(Resource.Layout.phoneselect, container, false);
			ListView phonelist = layout.FindViewById<ListView>(Resource.Id.phonelist);
			phonelist.ItemClick += phonelist_ItemClick;
			displaynumbers = new List<PhoneNumberDisplayItem>();
			displayadapter = new BorderedArrayAdapter<PhoneNumberDisplayItem>(layout.Context,
				Resource.Layout.listitem);
			// Notifications are off so the Clear and AddAll below cause one redraw, fired by
			// NotifyDataSetChanged.
			displayadapter.SetNotifyOnChange(false);
			phonelist.Adapter = displayadapter;
			RefreshData();
			return layout;
		}

		private void RefreshData()
		{
			User user = CurrentUser;

			displayadapter.Clear();
			List<PhoneNumberDisplayItem> tempnumbers = new List<PhoneNumberDisplayItem>();
			foreach (WirelessUsage usage in user.WirelessUsages)
			{
				tempnumbers.Add(new PhoneNumberDisplayItem(usage));
			}
			// Lines are sorted by phone number with an ordinal string comparison.
			tempnumbers.Sort((PhoneNumberDisplayItem a, PhoneNumberDisplayItem b) => a.WirelessUsage.PhoneNumber
				.CompareTo(b.WirelessUsage.PhoneNumber));

			string current = ((MainActivity)Activity).CurrentPhone;
			// Find returns null when CurrentPhone matches no line, and the next line needs a
			// match.
			PhoneNumberDisplayItem item = tempnumbers.Find((PhoneNumberDisplayItem x)
				=> x.WirelessUsage.PhoneNumber == current);
			WirelessUsage wirelessUsage = item.WirelessUsage;

			// The selection is pushed to the parent without turning the page.
			Parent.SetWirelessUsage(wirelessUsage, false);

			displayadapter.AddAll(tempnumbers);
			// The list is replaced together with the adapter contents so click positions keep
			// matching the sorted order.
			displaynumbers = tempnumbers;
			displayadapter.NotifyDataSetChanged();
		}

		/// <summary>
		/// Called when an item in the list is clicked.  Switch phone numbers here
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void phonelist_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			PhoneNumberDisplayItem item = displaynumbers[e.Position];
			Parent.SetWirelessUsage(item.WirelessUsage, true);
		}
	}
}
