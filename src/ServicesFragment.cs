using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;

using DorroTec.WirelessService;

namespace DorroTec
{
	/// <summary>
	/// Displays current plan and features purchased for the user
	/// </summary>
	public class ServicesFragment : DataFragment
	{
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle b)
		{
			view = inflater.Inflate(Resource.Layout.services, container, false);
			return view;
		}

		public override void OnActivityCreated(Bundle b)
		{
			base.OnActivityCreated(b);
			// The plan is cached on the user, so it is fetched only once per user; later views
			// reuse it.
			if (CurrentUser.Plan == null)
			{
				LoadData(ServiceCaller.GetPlanInfo);
			}
			else
			{
				Loaded(ServiceCallStatus.OK);
			}
		}

		protected override void RefreshData()
		{
			TextView plan = view.FindViewById<TextView>(Resource.Id.plandesc);
			View emptyplan = view.FindViewById(Resource.Id.emptyplan);
			View showplan = view.FindViewById(Resource.Id.showplan);
			TextView features = view.FindViewById<TextView>(Resource.Id.features);

			UserPlan userplan = null;
			User user = CurrentUser;
			if (user != null)
			{
				userplan = user.Plan;
			}

			if (userplan == null)
			{
				emptyplan.Visibility = ViewStates.Visible;
				showplan.Visibility = ViewStates.Gone;
			}
			else
			{
				emptyplan.Visibility = ViewStates.Gone;
				showplan.Visibility = ViewStates.Visible;

				// Index 0 is used for every description list; any shorter list falls back to "?"
				// or is skipped.
				int langindex = 0;			// assume descriptions will be in this language
				string[] list = userplan.PlanInfo.DescriptionList;
				// With no list, the single Description is used instead.
				if (list == null)
				{
					plan.Text = userplan.PlanInfo.Description;
				}
				else
				{
					plan.Text = list.Length > langindex ? list[langindex] : "?";
				}

				List<string> featuredescriptions = new List<string>();
				if (userplan.Features != null)
				{
					foreach (WirelessService.FeatureInfo info in userplan.Features)
					{
						// Only active features are listed; others are left out.
						if (info.Status == ItemStatus.ACTIVE)
						{
							list = info.DescriptionList;
							// A feature with no description has no list, and is skipped.
							if (list != null && list.Length > langindex)
							{
								featuredescriptions.Add(list[langindex]);
							}
						}
					}
				}
				// One feature per line, or a fixed message when none are active.
				features.Text = (featuredescriptions.Count == 0) ? GetString(Resource.String.noservices)
					: string.Join("\n", featuredescriptions);
			}
		}

		/// <summary>
		/// make a display message describing the usage and limits
		/// </summary>
		/// <param name="value">number in use</param>
		/// <param name="limitfmtstring">the format string to use for limits</param>
		/// <param name="valfmtstring">the format string to use for values</param>
		public string LimitFormat(int value, int limitfmtstring, int valfmtstring)
		{
			string valuedesc;

			// Util.UNKNOWN and Util.UNLIMITED are the markers ParseLimit returns for an unreadable
			// limit and "unlimited".
			switch (value)
			{
				case Util.UNKNOWN:			// expand out the not_applicable case
					valuedesc = GetString(Resource.String.NA);
					break;
				case Util.UNLIMITED:
					valuedesc = GetString(Resource.String.unlimited);
					break;
				default:
					valuedesc = string.Format(GetString(valfmtstring), value);
					break;
			}
			return string.Format(GetString(limitfmtstring), valuedesc);
		}
	}
}
