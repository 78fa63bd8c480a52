using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;

using DorroTec.WirelessService;

namespace DorroTec
{
	/// <summary>
	/// Class with common code for fragments that have only one layout view: actual data or an error.
	/// Subscreens can fire a function to load the data if necessary and automatically show either the
	/// data or the error view depending on the return status of the function.
	/// To use, inherit from this class and implement the RefreshData function.
	/// Use LoadData inside OnActivityCreated to load the data once in either sync or async mode.
	/// R.id.error must point to the error display view and R.id.data must point to the
	/// data view.
	/// </summary>
	public abstract class DataFragment : Fragment, ICurrentUser
	{
		/// <summary>
		/// Runs with the current user and reports the outcome; in async mode it runs off the UI
		/// thread.
		/// </summary>
		protected delegate ServiceCallStatus ServiceCall(User user);	// function to get data

		protected View view;										// View pointer
		/// <summary>
		/// True from the start of a load until its data is shown or its error dismissed. A load
		/// under way belongs to this instance, so a re-created one keeps the flag only while the
		/// error dialog is still shown.
		/// </summary>
		protected bool loadstarted = false;							// true if load started

		/// <summary>
		/// Redisplay the data in the Activity
		/// </summary>
		protected abstract void RefreshData();

		/// <summary>
		/// Gets the current user for the supporting activity
		/// </summary>
		public User CurrentUser
		{
			get
			{
				// Call the activity to get the user as defined by the ICurrentUser interface
				return ((ICurrentUser)Activity).CurrentUser;
			}
		}

		public override void OnActivityCreated(Bundle b)
		{
			base.OnActivityCreated(b);

			// The bundle is null on first creation, and then loadstarted keeps its default of
			// false.
			if (b != null)
			{
				loadstarted = b.GetBoolean("loadstarted") && ChildFragmentManager.FindFragmentByTag("error") != null;
			}
		}

		public override void OnSaveInstanceState(Bundle b)
		{
			b.PutBoolean("loadstarted", loadstarted);
			base.OnSaveInstanceState(b);
		}

		/// <summary>
		/// Perform the initial loading of data
		/// </summary>
		/// <param name="action"></param>
		protected void LoadData(ServiceCall action)
		{
			// Start by showing error and hiding data
			view.FindViewById(Resource.Id.error).Visibility = ViewStates.Visible;
			// The error view stays visible until Loaded succeeds, so a failed or pending load
			// never shows half-filled data.
			view.FindViewById(Resource.Id.data).Visibility = ViewStates.Gone;

			// Execute only if not already loaded
			if (!loadstarted)
			{
				// Set before the call so a re-entrant LoadData during a synchronous call does not
				// start it twice.
				loadstarted = true;
				if (Util.AsyncLoading)
				{
					LoadDataAsync(action);
				}
				else
				{
					Loaded(action(CurrentUser));
				}
			}
		}

		/// <summary>
		/// Spawn an asynchronous task to load the data.
		/// </summary>
		protected async void LoadDataAsync(ServiceCall action)
		{
			ServiceCallStatus result = await Task.Run(() => action(CurrentUser));
			// Loaded touches views, so it has to be marshalled back to the UI thread after the
			// background call ends; a fragment no longer in an activity drops the result.
			if (Activity != null)
			{
				Activity.RunOnUiThread(() => Loaded(result));
			}
		}

		/// <summary>
		/// Processes the call to get the data after the data is loaded.
		/// </summary>
		/// <param name="status">the result of the process</param>
		protected void Loaded(ServiceCallStatus status)
		{
			if (status == ServiceCallStatus.OK)
			{
				loadstarted = false;
				view.FindViewById(Resource.Id.error).Visibility = ViewStates.Gone;
				view.FindViewById(Resource.Id.data).Visibility = ViewStates.Visible;
				RefreshData();
			}
			else
			{
				(new ErrorDialogFragment(status)).Show(ChildFragmentManager, "error");
			}
		}

		internal void ErrorDismissed()
		{
			// Clears the flag so the next LoadData call reaches the service again.
			loadstarted = false;
		}
	}
}
