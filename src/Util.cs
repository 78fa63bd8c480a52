/*
 * Shared constants and static helpers: the preference file name, debug switches, sentinel limit
 * values, phone-number display and normalisation, progress-bar filling for usage figures, and
 * UTF-8 base64 conversion for stored preferences. The shared Random instance is used by UserList
 * for key generation.
 */
using System;
using System.Text.RegularExpressions;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Views;

namespace DorroTec
{
    public static class Util
    {
        public const string PREFS_NAME = "CTLWPrefs";

        public const int TestSleepPeriod = 1000;

        /// <summary>
        /// Negative sentinels that UpdateProgressBar recognises as a maximum and shows as text
        /// instead of a bar.
        /// </summary>
        public const int UNLIMITED = -32;
        public const int UNKNOWN = -64;

        // switches for debugging
        public static readonly bool DEV_NUMBER_ENABLED = false;
        /// <summary>
        /// A non-null value replaces the device's line number on both login screens.
        /// </summary>
        public static readonly string DEBUG_PHONE_NUMBER = null;
        public static readonly bool AsyncLoading = true;

        public static readonly System.Random random = new System.Random();

        public static string DisplayedTelephoneNumber(string number)
        {
            if (number == null)
            {
                return "(no number)";
            }

            // Only length and a leading 1 are checked: "15551234567" and "5551234567" both give
            // "(555) 123-4567"; any other length is returned unchanged.
            if (number.Length == 11 && number[0] == '1')
            {
                return String.Format("({0}) {1}-{2}", number.Substring(1, 3), number.Substring(4, 3), number.Substring(7));
            }
            
            if (number.Length == 10)
            {
                return String.Format("({0}) {1}-{2}", number.Substring(0, 3), number.Substring(3, 3), number.Substring(6));
            }

            return number;
        }

        public static string DisplayedTelephoneNumber(long number)
        {
            // The custom format fills digits into the placeholders, e.g. 5551234567 → "(555)
            // 123-4567".
            return number.ToString("(###) ###-####");
        }

        public static string FixPhoneNumber(string phonenumber, bool prefix)
        {
            // Keeps only ASCII digits; prefix true adds a missing leading 1, prefix false removes
            // one leading 1, e.g. "555-123-4567" with prefix true → "15551234567".
            string output = Regex.Replace(phonenumber, @"[^0-9]", "");
            // With no digits left it returns the empty string before output[0] is indexed.
            if (output == String.Empty)
            {
                return output;
            }

            bool startswithone = output[0] == '1';

            if (prefix && !startswithone)
            {
                output = "1" + output;
            }
            else if (!prefix)
            {
                if (startswithone)
                {
                    output = output.Substring(1);
                }
            }
            
            return output;
        }

        /// <summary>
        /// For an UNLIMITED or UNKNOWN max, the label shows the value with the matching text and
        /// the bar is hidden. Otherwise it shows value and max, and the bar shows the percentage:
        /// red when full or extra is positive, green otherwise.
        /// </summary>
        public static void UpdateProgressBar(View view, int textresid, int progressbarresid, int usagestringid, int value, int max, int extra)
        {
            Context context = view.Context;
            TextView used = view.FindViewById<TextView>(textresid);
            ProgressBar pb = view.FindViewById<ProgressBar>(progressbarresid);
            // Cleared on every path so no earlier secondary progress remains.
            pb.SecondaryProgress = 0;

            if (max == Util.UNLIMITED)
            {
                used.Text = String.Format(context.GetString(usagestringid), value, context.GetString(Resource.String.UsageUnlimited));
                pb.Progress = 0;

                pb.Visibility = ViewStates.Gone;
            }
            else if (max == Util.UNKNOWN)
            {
                used.Text = String.Format(context.GetString(usagestringid), value, context.GetString(Resource.String.UsageUnknown));
                pb.Progress = 0;

                pb.Visibility = ViewStates.Gone;
            }
            else
            {
                used.Text = String.Format(context.GetString(usagestringid), value, max);
                int percent = Util.ProgressBarPercent(value, max);
                pb.Visibility = ViewStates.Visible;

                int drawable = (percent == 100 || extra > 0) ? Resource.Drawable.progressbarred : Resource.Drawable.progressbargreen;
                // Context.GetDrawable exists only from Lollipop on, so older versions use
                // Resources.GetDrawable.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    pb.ProgressDrawable = view.Context.GetDrawable(drawable);
                }
                else
                {
                    pb.ProgressDrawable = view.Resources.GetDrawable(drawable);
                }

                pb.Progress = percent;
            }
        }

        /// <summary>
        /// Keeps 0 and 100 for the true ends: positive progress below max shows at least 1 and at
        /// most 99. E.g. 1 of 1000 rounds to 0 → 1; 999 of 1000 rounds to 100 → 99; 250 of 1000 →
        /// 25; any positive progress with max 0 → 100.
        /// </summary>
        public static int ProgressBarPercent(int progress, int max)
        {
            if (progress <= 0)
            {
                return 0;
            }

            if (progress >= max)
            {
                return 100;
            }

            double percent = Math.Round(100.0 * progress / max);
            if (percent == 0)
            {
                return 1;
            }

            if (percent == 100)
            {
                return 99;
            }

            return (int)percent;
        }

        public static string ToBase64(string text)
        {
            // NoWrap keeps the encoded text on one line without inserted line breaks.
            return Base64.EncodeToString(System.Text.Encoding.UTF8.GetBytes(text), Base64Flags.NoWrap);
        }

        public static string FromBase64(string text)
        {
            // Any decode failure yields an empty string instead of an exception, so unreadable
            // stored values load as blank fields.
            try
            {
                byte[] data = Base64.Decode(text, Base64Flags.NoWrap);
                return System.Text.Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
