using System;
using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;

namespace DorroTec
{
	/// <summary>
	/// Shows current usage of wireless services for the user
	/// </summary>
	public class UsageFragment : Fragment
	{
		private View view;

		/// <summary>
		/// Get the current user being displayed
		/// </summary>
		public User CurrentUser
		{
			get
			{
				return ((ICurrentUser)Activity).CurrentUser;
			}
		}

		/// <summary>
		/// Record the wireless usage for the current user
		/// </summary>
		public WirelessUsage CurrentUsage { get; set; }

		/// <summary>
		/// Page created - inits and returns the view
		/// </summary>
		/// <param name="inflater"></param>
		/// <param name="container"></param>
		/// <param name="savedInstanceState"></param>
		/// <returns></returns>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.usage, container, false);

			return view;
		}

		/// <summary>
		/// View is created - just displays data
		/// </summary>
		/// <param name="view"></param>
		/// <param name="savedInstanceState"></param>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			RefreshData();
		}

		/// <summary>
		/// Refresh the view to show usage
		/// </summary>
		public void RefreshData()
		{
			User user = CurrentUser;
			// With no explicit selection the signed-in number's line is used, and it is then kept.
			if (CurrentUsage == null)
			{
				foreach (WirelessUsage usage in user.WirelessUsages)
				{
					if (usage.PhoneNumber == user.Username)
					{
						CurrentUsage = usage;
						break;
					}
				}
			}

			WirelessUsage useusage = CurrentUsage;

			string name = user.Name;

			TextView tvuser = view.FindViewById<TextView>(Resource.Id.username);
			tvuser.Visibility = string.IsNullOrWhiteSpace(name) ? ViewStates.Gone : ViewStates.Visible;
			tvuser.Text = name;

			view.FindViewById<TextView>(Resource.Id.phonenumber).Text = Util.DisplayedTelephoneNumber(useusage.PhoneNumber);

			DateTime start = user.BillCycleStart;
			// The cycle is one calendar month, so its length in days depends on the month; a cycle
			// from 1 Jan gives 31.
			DateTime end = start.AddMonths(1);
			TimeSpan deltalength = end - start;
			// Days from the cycle start to the time the server processed the usage.
			TimeSpan delta = user.ProcessTime - start;

			// Update the cycle timer
			ProgressBar progbar = view.FindViewById<ProgressBar>(Resource.Id.timer);
			progbar.Max = deltalength.Days;
			progbar.Progress = delta.Days;
			progbar.SecondaryProgress = 0;

			// Show the progress as numbers
			view.FindViewById<TextView>(Resource.Id.timermsg).Text = string.Format(GetString(Resource.String.billcycledates),
				delta.Days, deltalength.Days);

			// Show the end date
			view.FindViewById<TextView>(Resource.Id.endtimermsg).Text = string.Format(GetString(Resource.String.billcycleenddate),
				end.ToShortDateString());

			// Update the voice progress and limit bar
			int xpminutes = useusage.VoiceExtraPeakMinutes;
			Util.UpdateProgressBar(view, Resource.Id.voiceprogress, Resource.Id.voicelimit, Resource.String.minutes,
				useusage.VoicePeakMinutes, useusage.VoiceLimit, xpminutes);

			// Update the extra peak minutes display
			TextView extrapeak = view.FindViewById<TextView>(Resource.Id.voiceextrapeakminutes);
			if (xpminutes > 0)
			{
				extrapeak.Text = string.Format(GetString(Resource.String.voiceextrapeakminutes), xpminutes);
				extrapeak.Visibility = ViewStates.Visible;
			}
			else
			{
				extrapeak.Visibility = ViewStates.Gone;
			}

			// Update the data progress and limit bar - a bit complicated due to extra data MB
			Util.UpdateProgressBar(view, Resource.Id.dataprogress, Resource.Id.datalimit, Resource.String.megabytes,
				useusage.Data + useusage.DataExtra, useusage.DataLimit, useusage.DataExtra);

			// Update the SMS progress bar
			Util.UpdateProgressBar(view, Resource.Id.smsprogress, Resource.Id.smslimit, Resource.String.count,
				useusage.SMS, useusage.SMSLimit, useusage.SMSExtra);
		}
	}
}
