/*
 * Shows a logging-in screen for one phone number, runs the login service call once the window is
 * attached, then opens the main screen or returns to the login screen. OnCreate resolves the
 * username from the intent, or for auto-login from the device number, and in that case copies the
 * stored password into its own intent. DoLogin can therefore read the password the same way on
 * both paths. OnAttachedToWindow starts DoLogin once, on a worker thread when Util.AsyncLoading is
 * set, and the loadstarted flag is saved and restored across recreation. Failures and cancel start
 * LoginActivity with a loginerror extra.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Widget;
using Android.Views;
using Android.Support.V4.App;
using System.Threading;

namespace DorroTec
{
    /// <summary>
    /// NoHistory keeps this screen off the back stack once the user moves to the next activity.
    /// </summary>
    [Activity(Label = "Logging In", NoHistory = true)]
    public class LoggingInActivity : FragmentActivity
    {
        /// <summary>
        /// Guards against a second login start; it is persisted in instance state so a recreated
        /// activity does not repeat the service call.
        /// </summary>
        bool loadstarted = false;
        string loginusername;
        /// <summary>
        /// Assigned only on the async path, so cancel_Click must check it for null before aborting.
        /// </summary>
        Thread loginthread;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LoggingIn);

            this.loginusername = null;

            // Auto-login takes the number from the debug setting or the telephony service and the
            // password from preferences; an undecodable stored password becomes an empty string,
            // which DoLogin rejects.
            if (Intent.GetBooleanExtra("autologin", false))
            {
                ISharedPreferences prefs = GetSharedPreferences(Util.PREFS_NAME, FileCreationMode.Private);

                this.loginusername = GetAutoLoginPhoneNumber(prefs);
                // Writing the decoded password into this activity's own intent lets DoLogin read
                // the same "password" extra on both paths.
                Intent.PutExtra("password", Util.FromBase64(prefs.GetString("StoredPassword", "")));
            }
            else
            {
                this.loginusername = Intent.GetStringExtra("username");
            }

            // The device may report no line number, leaving the username null; the user is sent
            // back with the error flag and this activity finishes before any login starts.
            if (this.loginusername == null)
            {
                this.GenerateLoginError();
                this.Finish();
                return;
            }

            TextView loggingin = FindViewById<TextView>(Resource.Id.LoggingInText);
            TextView username = FindViewById<TextView>(Resource.Id.LoggingInUsername);

            loggingin.Text = this.Resources.GetString(Resource.String.LoggingIn);
            username.Text = Util.DisplayedTelephoneNumber(loginusername);

            FindViewById<ImageButton>(Resource.Id.LoggingInCancel).Click += this.cancel_Click;
        }

        public override void OnAttachedToWindow()
        {
            if (!loadstarted)
            {
                loadstarted = true;

                // With AsyncLoading off, DoLogin runs on the UI thread and the screen is
                // unresponsive until the service call returns.
                if (Util.AsyncLoading)
                {
                    loginthread = new Thread(this.DoLogin);
                    loginthread.Start();
                }
                else
                {
                    this.DoLogin();
                }
            }
        }

        protected override void OnRestoreInstanceState(Bundle b)
        {
            base.OnRestoreInstanceState(b);
            // Restoring the flag means a recreated activity whose login had already begun does not
            // start another one in OnAttachedToWindow.
            this.loadstarted = b.GetBoolean("loadstarted");
        }

        protected override void OnSaveInstanceState(Bundle b)
        {
            b.PutBoolean("loadstarted", this.loadstarted);
            base.OnSaveInstanceState(b);
        }

        private string GetAutoLoginPhoneNumber(ISharedPreferences prefs)
        {
            // A non-null debug number always replaces the device's line number, which can itself
            // be null.
            if (Util.DEBUG_PHONE_NUMBER != null)
            {
                return Util.DEBUG_PHONE_NUMBER;
            }

            TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
            return telephonyManager.Line1Number;
        }

        /// <summary>
        /// On the async path this runs on the worker thread; only the error dialog is posted
        /// through RunOnUiThread, while the other outcomes call StartActivity from whichever thread
        /// runs this.
        /// </summary>
        void DoLogin()
        {
            User user = null;

            string password = Intent.GetStringExtra("password");

            // A null username or blank password skips the service call entirely and returns to the
            // login screen with the error flag.
            if (this.loginusername == null || String.IsNullOrWhiteSpace(password))
            {
                this.GenerateLoginError();
                return;
            }

            ServiceCallStatus status = ServiceCaller.LoginUser(this.loginusername, password, out user);
            // Server or network failures keep this screen and show an error dialog built from the
            // status instead of returning to the login screen.
            if (status == ServiceCallStatus.ServerError || status == ServiceCallStatus.NetworkError)
            {
                this.RunOnUiThread(() => new ErrorDialogFragment(status).Show(this.SupportFragmentManager, "error"));
            }
            else if (status == ServiceCallStatus.Invalid || user == null)
            {
                // Invalid credentials, or any other status that produced no user, count as an
                // ordinary login error.
                GenerateLoginError();
            }
            else
            {
                Intent newintent = new Intent(this, typeof(MainActivity));
                // The User is registered in UserList, and only the integer key it returns travels
                // in the intent, not the object itself.
                newintent.PutExtra("user", UserList.AddLoggedInUser(user));
                this.StartActivity(newintent);
            }
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            // The thread exists only when AsyncLoading is set and may already have finished.
            if (loginthread != null && loginthread.IsAlive)
            {
                loginthread.Abort();
            }

            // Passes the canceled-message resource so LoginActivity shows that text instead of its
            // default error message.
            this.GenerateLoginError(Resource.String.LoginCanceledMessage);
        }

        private void GenerateLoginError()
        {
            Intent intent = new Intent(this, typeof(LoginActivity));
            intent.PutExtra("loginerror", true);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Same as the other overload, plus a string resource id that LoginActivity puts in its
        /// message view.
        /// </summary>
        private void GenerateLoginError(int messageresid)
        {
            Intent intent = new Intent(this, typeof(LoginActivity));
            intent.PutExtra("loginerror", true);
            intent.PutExtra("loginerrormessage", messageresid);
            this.StartActivity(intent);
        }
    }
}
