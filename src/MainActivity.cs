/*
 * Hosts the signed-in user's main screen with home, usage and services tabs, and sends the user to
 * LoginActivity when no logged-in user is found for the key passed in the intent. OnCreate checks
 * the user, then registers each tab through AddTab, which records a TabInfo per tag. The
 * FragmentTabHost shows the indicators, while OnTabChanged itself detaches the previous tab's
 * fragment and creates or re-attaches the selected one in the container view. The open tab's tag
 * is saved with the instance state and restored in OnCreate. Back presses go through KeyBack,
 * which steps back toward the home tab before the default handling applies.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Support.V4.App;
using Android.Support.V4.View;

namespace DorroTec
{
	[Activity( Label = "@string/HomeLabel" )]
	public class MainActivity: FragmentActivity, TabHost.IOnTabChangeListener, ICurrentUser
	{
		public const string TAB_HOME     = "tabhome";
		public const string TAB_USAGE    = "tabusage";
		public const string TAB_SERVICES = "tabservices";
		
		private FragmentTabHost tabhost;
		/// <summary>
		/// Maps each tab tag to its TabInfo. AddTab fills it, and OnTabChanged, KeyBack and
		/// ErrorDismissed read it.
		/// </summary>
		private Dictionary<string, TabInfo> tabs;
		/// <summary>
		/// TabInfo whose fragment is attached now, or null before the first switch. OnTabChanged
		/// compares against it so that re-selecting the same tab changes no fragments.
		/// </summary>
		private TabInfo lasttab;

		/// <summary>
		/// Key read from the "user" extra. OnResume uses it again to look up the session, and
		/// Logout_Click uses it to remove the session.
		/// </summary>
		protected int currentUserKey;
		public User CurrentUser { get; private set; }
		public string CurrentPhone { get; set; }
		
		/// <summary>
		/// Called when the activity is first created.
		/// </summary>
		protected override void OnCreate( Bundle savedInstanceState )
		{
			base.OnCreate( savedInstanceState );

			var intentextras = this.Intent.Extras;
			
			if ( intentextras != null )
			{
				// A missing "user" extra yields key 0, which is then looked up like any other key.
				currentUserKey = this.Intent.Extras.GetInt( "user", 0 );
				CurrentUser = UserList.GetLoggedInUser( currentUserKey );
			}
			
			// Runs before SetContentView, so no layout or tab is built when no user is logged in.
			if ( CurrentUser == null )
			{
				this.StartActivity( new Intent( this, typeof( LoginActivity ) ) );
				this.Finish();
				return;
			}

			this.SetContentView( Resource.Layout.Main );

			
			var logoutbutton = this.FindViewById<Button>(Resource.Id.HomeLogoutButton);
			logoutbutton.Click += Logout_Click;
			var backbutton = this.FindViewById<Button>(Resource.Id.HomeBackButton);
			backbutton.Click += (object s, EventArgs e) => {
				this.KeyBack();
			};

			// Must exist before the first AddTab, because adding a tab can already fire
			// OnTabChanged, which reads this dictionary.
			this.tabs = new Dictionary<string, TabInfo>();

			// Use FragmentTabHost instead -- http://developer.android.com/reference/android/support/v4/app/FragmentTabHost.html
			this.tabhost = this.FindViewById<FragmentTabHost> ( Android.Resource.Id.TabHost );
			this.tabhost.Setup ( this, this.SupportFragmentManager );
			// The listener is set before any tab is added, so the tab host's selection of the
			// first added tab can already run OnTabChanged and attach the home fragment.
			this.tabhost.SetOnTabChangedListener( this );

			var tabspec = this.tabhost.NewTabSpec( TAB_HOME ).SetIndicator( TabTextView( Resource.String.Home, Resource.Drawable.Home ) );
			this.AddTab( tabspec, typeof( HomeFragment ), null );
			tabspec = this.tabhost.NewTabSpec( TAB_USAGE ).SetIndicator( TabTextView( Resource.String.Usage, Resource.Drawable.Usage ) );
			this.AddTab( tabspec, typeof( UsageContainerFragment ), null );
			tabspec = this.tabhost.NewTabSpec( TAB_SERVICES ).SetIndicator( TabTextView( Resource.String.Services, Resource.Drawable.Services ) );
			this.AddTab( tabspec, typeof( ServicesFragment ), null );
		
			// Saved state wins over the intent: after re-creation the tab the user had open is
			// reopened; otherwise the intent's "tab" extra picks the starting tab.
			if ( savedInstanceState != null || intentextras != null )
			{
				var tabtag = savedInstanceState != null ? savedInstanceState.GetString( "tab" ) : null;
				if ( tabtag != null )
				{
					this.tabhost.SetCurrentTabByTag( tabtag );
				}
				else
				{
					if ( intentextras != null )
						this.tabhost.SetCurrentTabByTag( intentextras.GetString( "tab" ) );
				}
			}
			
			CurrentPhone = CurrentUser.Username;
		}
		
		/// <summary>
		/// Registers one tab. The TabInfo goes into tabs before the spec is added to tabhost,
		/// because adding can trigger OnTabChanged, which looks the tag up there. Args is handed to
		/// the fragment when TabInfo.Instantiate creates it.
		/// </summary>
		private void AddTab( TabHost.TabSpec spec, Type type, Bundle args )
		{

			// The tab host gets an empty placeholder view as its content. The visible fragment
			// lives in Resource.Id.container and is managed by OnTabChanged.
			spec.SetContent( new DummyTabFactory( this ) );
			var tag = spec.Tag;

			var info = new TabInfo( type, args );
			
			// After re-creation, the fragment manager has already restored a fragment added under
			// this tag, so the TabInfo adopts that one instead of creating a second.
			var fragment = this.SupportFragmentManager.FindFragmentByTag( tag );
			info.fragment = fragment;
			
			// A restored fragment that is still attached is detached here, so that OnTabChanged
			// attaches only the selected tab's fragment. ExecutePendingTransactions applies the
			// detach before the next tab is registered.
			if ( fragment != null && !fragment.IsDetached )
			{
				Android.Support.V4.App.FragmentTransaction ft = this.SupportFragmentManager.BeginTransaction();
				ft.Detach( fragment );
				ft.Commit();
				this.SupportFragmentManager.ExecutePendingTransactions();
			}
			
			// Dictionary.Add throws on a repeated tag, so each tag can be registered only once.
			this.tabs.Add(tag, info);
			this.tabhost.AddTab( spec, Java.Lang.Class.FromType( typeof( Android.Support.V4.App.Fragment ) ), null );
		}

		protected override void OnSaveInstanceState( Bundle outState )
		{
			// OnCreate reads this back to reopen the same tab.
			outState.PutString( "tab", this.tabhost.CurrentTabTag );
			base.OnSaveInstanceState( outState );
		}
		
		/// <summary>
		/// Supplies empty zero-size views as tab content, since OnTabChanged swaps the real content
		/// itself.
		/// </summary>
		public class DummyTabFactory : Java.Lang.Object, TabHost.ITabContentFactory
		{
			private readonly Android.Content.Context mContext;
			
			public DummyTabFactory ( Android.Content.Context context )
			{
				this.mContext = context;
			}
			
			public View CreateTabContent( string tag )
			{
				var v = new View( mContext );
				v.SetMinimumWidth( 0 );
				v.SetMinimumHeight( 0 );
				return v;
			}
		}
		
		/// <summary>
		/// Builds a tab indicator: centred white 14dp text on the whitetab background, with the
		/// bgresid drawable drawn above the label.
		/// </summary>
		private TextView TabTextView( int labelresid, int bgresid )
		{
			var tv = new TextView( this.ApplicationContext );
			tv.SetTextSize( ComplexUnitType.Dip, 14f );
			tv.SetTextColor( Color.White );
			tv.Gravity = GravityFlags.Center;
			tv.SetPadding( 4, 4, 4, 4 );

			tv.SetBackgroundResource( Resource.Drawable.whitetab );

			Drawable draw;
			// Context.GetDrawable(int) exists only from Lollipop on; older versions fall back to
			// Resources.GetDrawable.
			if ( Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop )
				draw = GetDrawable( bgresid );
			else
				draw = Resources.GetDrawable( bgresid );
				
			// SetCompoundDrawables uses the drawable's current bounds, so without this call the
			// icon would be drawn at zero size.
			draw.SetBounds( 0, 0, draw.IntrinsicWidth, draw.IntrinsicHeight );
			tv.SetCompoundDrawables( null, draw, null, null );
			tv.Text = GetString( labelresid );
			return tv;
		}

		/// <summary>
		/// Switches fragments only when the TabInfo changes. The previous fragment is detached,
		/// keeping its state, and the new one is created on its first visit or re-attached later.
		/// An unknown tag gives a null TabInfo, which detaches the current fragment and attaches
		/// nothing.
		/// </summary>
		public void OnTabChanged( string tag )
		{
			var tabinfo = this.tabs.ContainsKey( tag ) ? this.tabs[ tag ] : null;

			if ( this.lasttab != tabinfo )
			{
				var ft = this.SupportFragmentManager.BeginTransaction();

				if ( this.lasttab != null && this.lasttab.fragment != null )
				{
					ft.Detach( this.lasttab.fragment );
				}
				if ( tabinfo != null)
				{
					if ( tabinfo.fragment == null )
					{
						tabinfo.fragment = tabinfo.Instantiate( this );
						// Added under the tab tag, so AddTab can find it with FindFragmentByTag
						// after the activity is re-created.
						ft.Add( Resource.Id.container, tabinfo.fragment, tag );
					}
					else 
					{
						ft.Attach( tabinfo.fragment );
					}
				}
				
				this.lasttab = tabinfo;
				ft.Commit();
				// Runs the transaction now rather than later, so the new fragment is attached by
				// the time this method returns.
				this.SupportFragmentManager.ExecutePendingTransactions();
			}
			
			// The title and back button are updated on every call, even when no fragment changed.
			// An unknown tag leaves titleid at 0, which clears the title.
			var titleid = 0;
			switch ( tag )
			{
				case TAB_HOME:
					titleid = Resource.String.HomeLabel;
					break;
				case TAB_USAGE:
					titleid = Resource.String.UsageLabel;
					break;
				case TAB_SERVICES:
					titleid = Resource.String.ServicesLabel;
					break;
			}
			
			FindViewById<TextView>( Resource.Id.BannerTitle ).Text = titleid == 0 ? string.Empty : GetString( titleid );

			var back = FindViewById<Button>( Resource.Id.HomeBackButton );

			// Home is the root tab, so it hides the back button.
			back.Visibility = tag == TAB_HOME ? ViewStates.Invisible : ViewStates.Visible;
		}
		
		/// <summary>
		/// Only Back is intercepted. When KeyBack returns false, which happens on the home tab, the
		/// default key handling runs.
		/// </summary>
		public override bool OnKeyDown( Keycode keyCode, KeyEvent e )
		{
		    if (keyCode == Keycode.Back && KeyBack())
		        return true;
		    else 
		        return base.OnKeyDown( keyCode, e );
		}
		
		/// <summary>
		/// Returns whether the press was consumed. On Services, it selects Home and returns true.
		/// On Usage, the container fragment first gets to step back within itself, and Home is
		/// selected only when that fragment returns false. On Home, it returns false.
		/// </summary>
		private bool KeyBack()
		{
			switch ( this.tabhost.CurrentTabTag )
			{
				case MainActivity.TAB_USAGE:
					// The cast relies on the usage tab having been registered with
					// UsageContainerFragment as its TabInfo type.
					var ucf = (UsageContainerFragment)this.tabs[ this.tabhost.CurrentTabTag ].fragment;
					if ( !ucf.KeyBack() )
						this.tabhost.SetCurrentTabByTag( MainActivity.TAB_HOME );

					return true;
				
				case MainActivity.TAB_HOME:
					return false;

				default:
					break;
			}
			this.tabhost.SetCurrentTabByTag( MainActivity.TAB_HOME );
			return true;
		}

		internal void SelectTab( string tab )
		{
			this.tabhost.SetCurrentTabByTag( tab );
		}

		protected void Logout_Click( object sender, EventArgs e )
		{
			// Removes the session for this key before the login screen is started.
			UserList.RemoveLoggedInUser( this.currentUserKey );
			var login = new Intent( this, typeof( LoginActivity ) );
			// NewTask together with ClearTask drops every activity in the task, so Back cannot
			// return here. NoHistory keeps the login screen itself out of the stack once the user
			// leaves it.
			login.AddFlags( ActivityFlags.NewTask | ActivityFlags.ClearTask );
			login.AddFlags( ActivityFlags.NoHistory );
			// if CurrentUser is ever set to null, that means
			// the user has logged out from another place (settings)
			if ( this.CurrentUser == null )
			{
				login.PutExtra( "loginerror", true );
				login.PutExtra( "loginerrormessage", Resource.String.LoginErrorMessageLoggedOut );
			}
			this.StartActivity( login );
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Re-read on every resume, so a logout done in another screen is noticed when the user
			// returns.
			this.CurrentUser = UserList.GetLoggedInUser( this.currentUserKey );

			// It is possible to get to this activity while we're logged out
			// If for some reason, the current user from GetLoggedInUser returns null
			// it needs to exit out the activity and kick them back to the login page.
			// If the user gets there inadvertently, app error happens.
			if ( this.CurrentUser == null )
			{
				Intent login = new Intent( this, typeof( LoginActivity ) );
				login.PutExtra( "loginerror", true );
				login.PutExtra( "loginerrormessage", Resource.String.LoginErrorMessageSessionOpenElsewhere );
				this.StartActivity( login );
				this.Finish();
			}
		}

		/// <summary>
		/// Forwards the dismissal only when the current tab's fragment is a DataFragment; other
		/// fragments ignore it.
		/// </summary>
		internal void ErrorDismissed()
		{
			var df = this.tabs[ this.tabhost.CurrentTabTag ].fragment as DataFragment;
			if ( df != null )
				df.ErrorDismissed();
		}

		/// <summary>
		/// Record for one tab: the fragment type and the arguments to build it with, plus the
		/// fragment once it is created or found after re-creation.
		/// </summary>
		public class TabInfo
		{
			public Type type;
			public Bundle args;
			public Android.Support.V4.App.Fragment fragment { get; set; }

			public TabInfo( Type type, Bundle args )
			{
				this.type = type;
				this.args = args;
				this.fragment = null;
			}

			/// <summary>
			/// Creates the fragment from the Java class name of type, passing args. It keeps the
			/// fragment so that later switches re-attach it instead of creating a new one.
			/// </summary>
			public Android.Support.V4.App.Fragment Instantiate( FragmentActivity activity )
			{
				this.fragment = Android.Support.V4.App.Fragment.Instantiate( activity, Java.Lang.Class.FromType( this.type ).Name, this.args );

				return this.fragment;
			}
		}
	}
}
