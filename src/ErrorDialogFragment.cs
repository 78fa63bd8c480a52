using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace DorroTec
{
	/// <summary>
	/// Shows why a service call failed; OK returns the user home or, during login, back to the
	/// login screen.
	/// </summary>
	public class ErrorDialogFragment : DialogFragment, IDialogInterfaceOnClickListener
	{
		private ServiceCallStatus status;				//why the error happened

		/// <summary>
		/// Default constructor for Android to use
		/// </summary>
		public ErrorDialogFragment()
		{
			// Android re-creates the fragment through this constructor; status is then restored
			// from the saved bundle in OnCreateDialog.
			status = ServiceCallStatus.None;
		}

		/// <summary>
		/// Build the object with the specified error type
		/// </summary>
		/// <param name="status"></param>
		public ErrorDialogFragment(ServiceCallStatus status)
		{
			this.status = status;
		}

		/// <summary>
		/// Create the dialog view - required by Android
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public override Dialog OnCreateDialog(Bundle b)
		{
			if (b != null)
			{
				// The saved status overrides the constructor value, so the message survives
				// re-creation.
				status = (ServiceCallStatus)b.GetInt("status");
			}

			// Build the dialog itself
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
			View dialogview = Activity.LayoutInflater.Inflate(Resource.Layout.errordialog, null);

			// Associate the right error message
			TextView txtmessage = dialogview.FindViewById<TextView>(Resource.Id.message);
			// Only network errors change the text; every other status keeps the message from the
			// layout.
			if (status == ServiceCallStatus.NetworkError)
			{
				txtmessage.Text = GetString(Resource.String.networkerror);
			}

			// Set the dialog parameters
			builder.SetView(dialogview).SetPositiveButton(Resource.String.errorconclusion, this);

			return builder.Create();
		}

		public override void OnSaveInstanceState(Bundle b)
		{
			b.PutInt("status", (int)status);
			base.OnSaveInstanceState(b);
		}

		/// <summary>
		/// Called when the user clicks the OK button
		/// </summary>
		/// <param name="dialog">The dialog interface</param>
		/// <param name="which">not used</param>
		public void OnClick(IDialogInterface dialog, int which)
		{
			// Hide the dialog
			Dismiss();

			// Determine what the activity is and inform the activity
			// that the error dialog should be closed
			if (Activity is MainActivity)
			{
				MainActivity main = (MainActivity)Activity;
				main.ErrorDismissed();
				// Leaving the failed tab for home keeps a failing fragment from immediately
				// retrying.
				main.SelectTab(MainActivity.TAB_HOME);
			}
			else if (Activity is LoggingInActivity)
			{
				// If login has failed, just return to the login screen
				StartActivity(new Intent(Activity, typeof(LoginActivity)));
			}
		}

		/// <summary>
		/// Called when the user backs out of the dialog: it goes on as OK does, so a failed tab
		/// does not wait for a load that never comes
		/// </summary>
		/// <param name="dialog">The dialog interface</param>
		public override void OnCancel(IDialogInterface dialog)
		{
			OnClick(dialog, 0);
		}
	}
}
