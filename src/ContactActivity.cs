/*
 * Shows a contact screen that hosts either a web-based live chat or a ticket form, chosen by the
 * LiveChat intent extra. ContactActivity reads the account id and phone number from its intent and
 * puts ContactFragment into the ContactUsFrame container. The fragment checks the notes, sends a
 * ticket through ServiceCaller.Service using those two activity fields, and reports the outcome
 * through ContactActivity.ContactSent. That call swaps the form for ContactSentFragment, which
 * shows a success or failure view and closes the activity from its back button.
 */
using System;
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Support.V4.App;
using Android.Content;
using Java.Lang;

namespace DorroTec
{
	/// <summary>
	/// Spinner item for the ticket form. The adapter shows each item by its ToString, so name is
	/// the label the user sees and id is the value TicketSend receives.
	/// </summary>
	public class TicketType : Java.Lang.Object
	{
		public string name;
		public int id;

		public TicketType( int id, string name )
		{
			this.id = id;
			this.name = name;
		}

		public override string ToString( )
		{
			return this.name;
		}
	}
	
	public class ContactFragment : Android.Support.V4.App.Fragment
	{
		// Android re-creates the fragment through the default constructor, so the activity is
		// read when needed.
		private ContactActivity contactivity { get { return (ContactActivity)this.Activity; } }
		public ContactFragment( )
		{
		}
		
		public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState )
		{
			var v = inflater.Inflate( Resource.Layout.ContactForm, container, false );

			// These ids go to the service unchanged; only the names appear in the spinner.
			var tickettypes = new TicketType[ ] { new TicketType( 57, "General Question" ), new TicketType( 58, "Billing" ), new TicketType( 59, "Support" ) };

			var tickettypeAdapter = new ArrayAdapter<TicketType>( contactivity, Android.Resource.Layout.SimpleSpinnerItem, tickettypes );
			tickettypeAdapter.SetDropDownViewResource( Android.Resource.Layout.SimpleSpinnerDropDownItem );
			var tickettype = v.FindViewById<Spinner>( Resource.Id.TicketTypes );
			tickettype.Adapter = tickettypeAdapter;

			var contactsendbutton = v.FindViewById<Button>( Resource.Id.ContactSendButton );
			contactsendbutton.Click += this.SendButton_Click;

			return v;
		}

		/// <summary>
		/// Checks the notes, sends the ticket and hands the outcome to the activity. A thrown
		/// exception or a missing selected type also ends on the failure screen rather than leaving
		/// the form up.
		/// </summary>
		private void SendButton_Click( object sender, EventArgs e )
		{
			var senderButton = sender as Button;
			var descriptionText = View.FindViewById<EditText>( Resource.Id.ContactNotes );
			// Empty or whitespace-only notes show the hint and return before the button is
			// disabled, so the user can correct the text and tap again.
			if ( string.IsNullOrWhiteSpace( descriptionText.Text ) )
			{
				this.View.FindViewById<TextView>( Resource.Id.DescHint ).Visibility = ViewStates.Visible;
				return;
			}
			// The button is never re-enabled, because after this handler the form is replaced by
			// ContactSentFragment.
			if ( senderButton != null )
				senderButton.Enabled = false;
			var tickettype = View.FindViewById<Spinner>( Resource.Id.TicketTypes );
			var selectedtype = tickettype.SelectedItem as TicketType;

			bool success = false;
			try
			{
				// With no selection, success stays false and no ticket is sent.
				if ( selectedtype != null )
				{
					success = this.TicketSend( selectedtype.id, descriptionText.Text );
				}
			}
			catch ( System.Exception )
			{
				success = false;
			}

			this.contactivity.ContactSent( success );
		}
		
		/// <summary>
		/// Creates the ticket for the activity's account id and phone on the calling thread. Only
		/// IsSuccessful of the reply is used; anything else in it is dropped.
		/// </summary>
		private bool TicketSend( int tickettype, string note )
		{
			var s = ServiceCaller.Service;

			var r = s.TicketSave( tickettype, 10, "From Sample Carrier App", note, this.contactivity.accountid, 0, 0, DateTime.Now.AddDays( 1 ), WirelessService.ServiceTypes.WIRELESS, WirelessService.TicketStatus.NEW, this.contactivity.phone );
			
			return r.IsSuccessful;
		}
	}
	
	[Activity]
	public class ContactActivity : FragmentActivity
	{
		public int accountid;
		public string phone;
		private WebView webview;

		protected override void OnCreate( Bundle savedInstanceState )
		{
			base.OnCreate( savedInstanceState );
			SetContentView( Resource.Layout.ContactUs );
			// Missing extras leave accountid at 0 and phone null, and TicketSend passes both on as
			// they are.
			this.accountid = Intent.GetIntExtra( "AccountID", 0 );
			this.phone = Intent.GetStringExtra( "PhoneNumber" );
			var backbutton = FindViewById<Button>( Resource.Id.ContactBackButton );
			backbutton.Click += (sender, e) => {
				this.Finish();
			};
			var contactframe = FindViewById<FrameLayout>( Resource.Id.ContactUsFrame );
			var islivechat = this.Intent.GetBooleanExtra( "LiveChat", false );
				
			// The live chat path never adds the ticket form, so ContactSent is not reached from
			// it.
			if ( islivechat )
			{
				this.webview = new WebView( this );
				this.webview.LayoutParameters = new ViewGroup.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent );
				this.webview.SetWebViewClient( new ContactWebClient( ) );
				this.webview.Settings.JavaScriptEnabled = true;
				
				var t = FindViewById<TextView>( Resource.Id.ContactTitle );
				t.Text = "Live Chat";
				
				contactframe.AddView( this.webview );
				webview.LoadUrl( "http://www.sample-carrier.example/livechat.html" );
			}
			else if ( savedInstanceState == null )
			{
				// Runs only on a first start. After re-creation the fragment manager restores
				// whichever fragment was in the frame, and adding another here would stack a
				// second form over it.
				var tx = SupportFragmentManager.BeginTransaction();
				var contactFragment = new ContactFragment( );
				tx.Add( Resource.Id.ContactUsFrame, contactFragment );
				tx.Commit();				
			}
		}

		public class ContactWebClient : WebViewClient 
		{ 
			/// <summary>
			/// Loading the URL in this view and returning true keeps every followed link inside the
			/// chat view instead of handing it to another app.
			/// </summary>
			public override bool ShouldOverrideUrlLoading( WebView view, string url )
			{
				view.LoadUrl( url );
				return true;
			}
		}
		
		/// <summary>
		/// Replace removes the form from ContactUsFrame so that only the result view stays.
		/// ContactFragment calls this after each send attempt.
		/// </summary>
		public void ContactSent( bool success )
		{
			var cf = new ContactSentFragment( success );
			SupportFragmentManager.BeginTransaction().Replace( Resource.Id.ContactUsFrame, cf ).Commit();
		}
	}
	
	public class ContactSentFragment : Android.Support.V4.App.Fragment
	{
		// As for ContactFragment: a re-created fragment reads the activity and keeps the outcome
		// in its arguments.
		private ContactActivity contactivity { get { return (ContactActivity)this.Activity; } }
		/// <summary>
		/// Relies on the Arguments set by the bool constructor; the framework hands the same bundle
		/// back to a re-created instance.
		/// </summary>
		private bool success { get { return this.Arguments.GetBoolean( "success" ); } }

		public ContactSentFragment( )
		{
		}
		
		public ContactSentFragment( bool isSuccess )
		{
			this.Arguments = new Bundle( );
			this.Arguments.PutBoolean( "success", isSuccess );
		}
		
		public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState )
		{
			var v = inflater.Inflate( Resource.Layout.ContactSent, container, false );

			// Exactly one of the two result views is made visible, picked from the stored outcome.
			var showid = success ? Resource.Id.TicketSuccess : Resource.Id.TicketFail;

			v.FindViewById( showid ).Visibility = ViewStates.Visible;

			var backbutton = v.FindViewById<Button>( Resource.Id.ContactSentBackButton );

			// Back finishes the whole activity rather than returning to the form.
			backbutton.Click += ( s, o ) => {
				this.contactivity.Finish();
			};

			return v;
		}
	}
}
