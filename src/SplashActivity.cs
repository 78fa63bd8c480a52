/*
 * Chooses the first screen after launch: if preferences say the password was saved, it opens
 * LoggingInActivity with an autologin flag, otherwise LoginActivity.
 */
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace DorroTec
{
	[Activity(MainLauncher = true, Theme="@style/Theme.Splash", NoHistory=true, ScreenOrientation=ScreenOrientation.Portrait)]
	public class SplashActivity : Activity
	{
		Thread thread = null;
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			if(Util.AsyncLoading)
			{
				thread = new Thread(SplashDone);
				thread.Start();
			}
			else
			{
				SplashDone();
			}
		}

		private void SplashDone()
		{
			// Only the background path waits three seconds, because this method runs on that
			// thread and so sees it alive; the direct call from OnCreate sees thread still null.
			if(thread != null && thread.IsAlive)
				Thread.Sleep(3000);

			ISharedPreferences pref = GetSharedPreferences(Util.PREFS_NAME, FileCreationMode.Private);

			if(pref.GetBoolean("SavePassword", false))
			{
				Intent intent = new Intent(this, typeof(LoggingInActivity));
				intent.PutExtra("autologin", true);
				StartActivity(intent);
			}
			else
			{
				StartActivity(typeof(LoginActivity));
			}
		}
	}
}
