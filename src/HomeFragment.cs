using System;
using System.Collections.Generic;

using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;

namespace DorroTec
{
	public class HomeFragment : Fragment
	{
		/// <summary>
		/// Menu items that are being displayed
		/// </summary>
		private class HomeMenuDisplayItem
		{
			/// <summary>
			/// Both ids are resources resolved only when the row is drawn.
			/// </summary>
			public int textresource { get; private set; }		// resource id of the resource text
			public int drawableresource { get; private set; }	// resource id of the icon to display
			public Action clickfunction;						// what to call when this one is clicked

			public HomeMenuDisplayItem(int textid, int drawableid, Action click)
			{
				textresource = textid;
				drawableresource = drawableid;
				clickfunction = click;
			}
		}

		/// <summary>
		/// Adapter to display menu items to the user
		/// </summary>
		private class DisplayItemAdapter : BorderedArrayAdapter<HomeMenuDisplayItem>
		{
			private readonly IList<HomeMenuDisplayItem> displayitems;
			private LayoutInflater inflater;

			public DisplayItemAdapter(Context context, int textViewResourceId, IList<HomeMenuDisplayItem> objects)
				: base(context, textViewResourceId, objects)
			{
				// A separate reference is kept so CallClickFunction can look items up by list
				// position.
				displayitems = objects;
				inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				// Inflates only when there is no recycled row; recycled rows are reused and
				// refilled below.
				if (convertView == null)
				{
					convertView = inflater.Inflate(Resource.Layout.homemenu, null);
				}
				HomeMenuDisplayItem item = displayitems[position];
				if (item != null)
				{
					TextView text = convertView.FindViewById<TextView>(Resource.Id.description);
					text.SetText(item.textresource);
					ImageView img = convertView.FindViewById<ImageView>(Resource.Id.image);
					img.SetImageResource(item.drawableresource);
				}
				// Applies the border after filling the row, because a recycled row may carry
				// another position's background.
				SetBorder(convertView, position);
				return convertView;
			}

			public void CallClickFunction(int position)
			{
				// Positions come straight from the ListView, so they match the order of the items
				// array.
				displayitems[position].clickfunction();
			}
		}

		/// <summary>
		/// Get the user from the parent fragment
		/// </summary>
		public User CurrentUser
		{
			get
			{
				MainActivity main = Activity as MainActivity;
				if (main != null)
				{
					return main.CurrentUser;
				}
				// Null when hosted outside MainActivity; the phone number then shows as empty.
				return null;
			}
		}

		/// <summary>
		/// Called when the main layout is created - required by Android to return the view
		/// </summary>
		/// <param name="inflater"></param>
		/// <param name="container"></param>
		/// <param name="savedInstanceState"></param>
		/// <returns></returns>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.home, container, false);
			ListView menu = view.FindViewById<ListView>(Resource.Id.homemenu);
			// The order here is the on-screen order and also the order that click positions index
			// into.
			HomeMenuDisplayItem[] items =
				{
					new HomeMenuDisplayItem(Resource.String.usagetitle, Resource.Drawable.usage, () => SelectTab(MainActivity.TAB_USAGE)),
					new HomeMenuDisplayItem(Resource.String.servicestitle, Resource.Drawable.services, () => SelectTab(MainActivity.TAB_SERVICES)),
					new HomeMenuDisplayItem(Resource.String.livechat, Resource.Drawable.chat, () => StartContactActivity(true)),
					new HomeMenuDisplayItem(Resource.String.schedulelivechat, Resource.Drawable.calendar, () => StartContactActivity(false))
				};
			DisplayItemAdapter adapter = new DisplayItemAdapter(view.Context, Resource.Layout.listitem, items);
			menu.Adapter = adapter;
			// The lambda captures this adapter, so clicks always go to the items built in this
			// call.
			menu.ItemClick += (object s, AdapterView.ItemClickEventArgs e) => { adapter.CallClickFunction(e.Position); };

			TextView phonenumber = view.FindViewById<TextView>(Resource.Id.homephonenumber);
			// The view is checked for null, so layouts without the phone number view still work.
			if (phonenumber != null)
			{
				User user = CurrentUser;
				phonenumber.Text = user == null ? string.Empty : Util.DisplayedTelephoneNumber(user.Username);
			}
			return view;
		}

		#region Click Functions
		/// <summary>
		/// Start the ContactActivity with the telephone number and user
		/// </summary>
		/// <param name="chat">true if to start chat</param>
		private void StartContactActivity(bool chat)
		{
			// This cast assumes MainActivity with a signed-in user, unlike SelectTab, which checks
			// for null.
			MainActivity main = Activity as MainActivity;
			Intent intent = new Intent(main, typeof(ContactActivity));
			intent.PutExtra("AccountID", main.CurrentUser.AccountId);
			intent.PutExtra("PhoneNumber", main.CurrentPhone);
			// Selects between starting a chat now and scheduling one.
			intent.PutExtra("LiveChat", chat);
			StartActivity(intent);
		}

		/// <summary>
		/// Called when the user clicks on a tab button
		/// </summary>
		/// <param name="tab">name of the tab to select</param>
		private void SelectTab(string tab)
		{
			MainActivity main = Activity as MainActivity;
			if (main != null)
			{
				main.SelectTab(tab);
			}
		}

		private void BrowserPage(string url)
		{
			Intent intent = new Intent("android.intent.action.VIEW", Android.Net.Uri.Parse(url));
			StartActivity(intent);
		}
		#endregion
	}
}
