/*
 * Login screen that shows the device's phone number, takes a numeric password and starts
 * LoggingInActivity with username and password as intent extras. The number comes from the debug
 * setting or the telephony service; when the developer-number box is enabled, a non-empty entry
 * there replaces it. The save-password choice is stored in shared preferences. When it is on, the
 * password is also stored base64-encoded, and both the password and any entered developer number
 * are refilled on the next start. When started with the loginerror extra, it reveals the error
 * message, optionally replaced by the resource named in loginerrormessage.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Widget;
using Android.Views;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Method;

namespace DorroTec
{
    /// <summary>
    /// NoHistory drops this screen once the user leaves it; SingleTop reuses an instance already on
    /// top instead of stacking a new one.
    /// </summary>
    [Activity(NoHistory = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class LoginActivity : Activity
    {
        /// <summary>
        /// Read once in OnCreate and used as the login username unless a developer number overrides
        /// it; it may be null.
        /// </summary>
        string number;
        /// <summary>
        /// Created once at the end of OnCreate and reused on every tap of the info text.
        /// </summary>
        Toast showinfotoast;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Login);

            if (Util.DEBUG_PHONE_NUMBER != null)
            {
                number = Util.DEBUG_PHONE_NUMBER;
            }
            else
            {
                TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
                number = telephonyManager.Line1Number;
            }

            View devnumbox = FindViewById(Resource.Id.LoginDevNumberBox);
            TextView devnumber = FindViewById<TextView>(Resource.Id.LoginDevNumberEditText);

            if (Util.DEV_NUMBER_ENABLED)
            {
                devnumbox.Visibility = ViewStates.Visible;
            }
            else
            {
                devnumbox.Visibility = ViewStates.Gone;
            }

            FindViewById<TextView>(Resource.Id.LoginPhoneNumberTextView).Text = Util.DisplayedTelephoneNumber(number);

            EditText password = FindViewById<EditText>(Resource.Id.LoginPasswordEditText);
            // Numeric keyboard plus the password transformation, so entered digits are masked.
            password.InputType = InputTypes.ClassNumber;
            password.TransformationMethod = PasswordTransformationMethod.Instance;

            ISharedPreferences prefs = this.GetSharedPreferences(Util.PREFS_NAME, FileCreationMode.Private);

            bool savepassword = prefs.GetBoolean("SavePassword", false);
            ToggleButton savepasswordtoggle = FindViewById<ToggleButton>(Resource.Id.LoginSavePasswordToggle);
            savepasswordtoggle.Checked = savepassword;

            // Fields are refilled only when saving was chosen; FromBase64 turns unreadable stored
            // data into an empty field.
            if (savepassword)
            {
                devnumber.Text = Util.FromBase64(prefs.GetString("StoredDevNumber", ""));
                password.Text = Util.FromBase64(prefs.GetString("StoredPassword", ""));
            }

            bool showloginerror = this.Intent.GetBooleanExtra("loginerror", false);
            if (showloginerror)
            {
                TextView loginerrormsg = this.FindViewById<TextView>(Resource.Id.LoginMessage);

                int messageid = this.Intent.GetIntExtra("loginerrormessage", -1);
                // A value of -1 means no custom message, so the layout's own text stays.
                if (messageid != -1)
                {
                    loginerrormsg.Text = this.GetText(messageid);
                }

                loginerrormsg.Visibility = ViewStates.Visible;
            }

            FindViewById<Button>(Resource.Id.LoginButton).Click += this.login_Click;
            FindViewById(Resource.Id.SavePasswordInfoText).Click += savepasswordinfo_Click;
            savepasswordtoggle.Click += toggle_Click;

            // Invoked once by hand so the toggle's shadow matches its restored checked state
            // before any click.
            toggle_Click(savepasswordtoggle, null);
            showinfotoast = Toast.MakeText(this, Resource.String.SavePasswordInfo, ToastLength.Short);
        }

        private void savepasswordinfo_Click(object sender, EventArgs e)
        {
            showinfotoast.Show();
        }

        private void login_Click(object sender, EventArgs e)
        {
            var password = this.FindViewById<TextView>(Resource.Id.LoginPasswordEditText).Text;

            string overridenumber = null;
            if (Util.DEV_NUMBER_ENABLED)
            {
                TextView devnumber = this.FindViewById<TextView>(Resource.Id.LoginDevNumberEditText);
                // With prefix false, FixPhoneNumber keeps digits and drops one leading 1, e.g. "+1
                // (555) 123-4567" → "15551234567" → "5551234567"; an entry with no digits gives an
                // empty string and is ignored.
                string fixedphonenumber = Util.FixPhoneNumber(devnumber.Text, false);

                if (fixedphonenumber != String.Empty)
                {
                    overridenumber = fixedphonenumber;
                }
            }

            ISharedPreferences prefs = this.GetSharedPreferences(Util.PREFS_NAME, FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();

            bool savepassword = this.FindViewById<ToggleButton>(Resource.Id.LoginSavePasswordToggle).Checked;

            editor.PutBoolean("SavePassword", savepassword);
            // The developer number is written only when one was entered, so an empty box leaves
            // the previously stored value in place.
            if (overridenumber != null)
            {
                editor.PutString("StoredDevNumber", Util.ToBase64(overridenumber));
            }

            if (savepassword)
            {
                editor.PutString("StoredPassword", Util.ToBase64(password));
            }
            else
            {
                // Putting null removes the stored password from the preferences.
                editor.PutString("StoredPassword", null);
            }

            // Commit writes synchronously, so the preferences are saved before the next activity
            // starts.
            editor.Commit();

            //Must stash this and call on the main thread because otherwise Line1Number returns null here.
            Intent intent = new Intent(this, typeof(LoggingInActivity));
            // The developer entry wins; otherwise the device number is sent, and if that is null
            // LoggingInActivity returns here with the error flag.
            intent.PutExtra("username", overridenumber ?? this.number);
            intent.PutExtra("password", password);
            this.StartActivity(intent);
        }

        private void toggle_Click(object sender, EventArgs e)
        {
            ToggleButton sp = (ToggleButton)sender;
            // Light shadow when checked, dark when not; sender must be the ToggleButton, which
            // holds for both the click handler and the manual call in OnCreate.
            sp.SetShadowLayer(1, 1, 1, this.Resources.GetColor(sp.Checked ? Resource.Color.LightShadow : Resource.Color.DarkShadow));
        }
    }
}
