/*
 * Drives the app end to end through a Device handle that App.Start or App.LogIn hands back,
 * reading each screen as text and matching fragments of it: the activity name in brackets, #ids,
 * quoted texts, backgrounds and progress values. Each test starts from App.Start or App.LogIn,
 * then taps, types, picks list items and presses Back, using WaitScreen wherever a step goes
 * through the service before the next screen appears. Service outages are staged with
 * App.Service.Stop and Start. A TcpListener on App.Port that accepts a connection but never
 * answers holds a call open, so a cancel or Back can land while the app is still waiting.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Android.Runtime;
using Android.Widget;
using Xunit;

namespace DorroTec.Tests
{
	/// <summary>
	/// One test a job of the app, run on the device as a user runs it.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void LaunchShowsTheSplashThenTheLoginScreen()
		{
			// The Device returned by App.Start is discarded here; a new Device over the assembly
			// that holds SplashActivity performs the launch that is timed below.
			App.Start();
			var device = new Device(typeof(SplashActivity).Assembly);
			// The clock starts just before Launch, so the range check measures from launch to the
			// login screen; the 2500 ms floor shows the splash is held on screen rather than
			// skipped.
			var clock = Stopwatch.StartNew();
			device.Launch();
			Assert.StartsWith("[SplashActivity]", device.Screen());
			Assert.True(device.Wait("LoginActivity"));
			Assert.InRange(clock.ElapsedMilliseconds, 2500, 10000);
			// With no number known yet, the login screen shows the same placeholder that
			// Util.DisplayedTelephoneNumber returns for null.
			Assert.Contains("\"(no number)\"", device.Screen());
		}

		[Fact]
		public void LaunchWithASavedPasswordLogsInByItself()
		{
			Device device = App.Start();
			// Turning the toggle on before logging in is what lets the second launch skip the
			// login screen.
			device.Tap("LoginSavePasswordToggle");
			App.LogIn(device, "1234");
			device.WaitScreen("MainActivity");
			// The first main activity is kept so that NotSame below proves the relaunch built a
			// new top activity rather than reusing this one.
			var first = device.Top;
			device.Launch();
			// Waiting for homemenu after Launch, with no login step in between, shows that the
			// saved password carried the app straight to the home content.
			string screen = device.WaitScreen("homemenu");
			Assert.NotSame(first, device.Top);
			Assert.Contains("\"(555) 123-0001\"", screen);
		}

		[Fact]
		public void LoginScreenShowsTheNumberTheToggleAndTheInfo()
		{
			Device device = App.Start();
			string screen = device.Screen();
			Assert.Contains("TextView #LoginPhoneNumberTextView \"(555) 123-0001\"", screen);
			Assert.Contains("#LoginSavePasswordToggle \"Save password\" shadow=#FF202020 off", screen);
			Assert.DoesNotContain("LoginMessage", screen);
			// The input type is checked on the real view because it does not appear in the screen
			// text.
			var password = device.Top.FindViewById<EditText>(Resource.Id.LoginPasswordEditText);
			Assert.Equal(Android.Text.InputTypes.ClassNumber, password.InputType);

			// The password is typed first and the toggle is tapped last, so the same screen shows
			// the four masked digits, the toast from the info text and the toggle's "on" state
			// with its lighter shadow.
			device.Type("LoginPasswordEditText", "1234");
			device.Tap("SavePasswordInfoText");
			device.Tap("LoginSavePasswordToggle");
			screen = device.Screen();
			Assert.Contains("EditText #LoginPasswordEditText \"••••\"", screen);
			Assert.Contains("shadow=#FFE0E0E0 on", screen);
			Assert.Contains("[toast] \"Your password is kept on this phone", screen);

			// the saved password is filled in again on the next login screen
			device.Tap("LoginButton");
			device.WaitScreen("MainActivity");
			device.Tap("HomeLogoutButton");
			screen = device.WaitScreen("LoginActivity");
			Assert.Contains("\"••••\"", screen);
			Assert.Contains("shadow=#FFE0E0E0 on", screen);
		}

		[Fact]
		public void LogInShowsTheMainScreenOnHome()
		{
			Device device = App.Start();
			App.LogIn(device, "1234");
			// Right after LogIn the logging-in screen shows the formatted number; the main screen
			// is awaited only after this check.
			Assert.Contains("TextView #LoggingInUsername \"(555) 123-0001\"", device.Screen());
			string screen = device.WaitScreen("homemenu");
			Assert.StartsWith("[MainActivity]", screen);
			Assert.Contains("TextView #homephonenumber \"(555) 123-0001\"", screen);
			Assert.Contains("TextView \"Home\" bg=whitetab *", screen);
		}

		[Fact]
		public void LogInRefusedGoesBackToTheLoginScreenWithTheError()
		{
			// The three refusals are a wrong password, an unknown number and an empty password;
			// each gets a fresh app with that number filled in and must end on login with the same
			// message.
			foreach (var attempt in new[] { new[] { "5551230001", "9999" }, new[] { "5559999999", "1234" }, new[] { "5551230001", "" } })
			{
				Device device = App.Start(attempt[0]);
				App.LogIn(device, attempt[1]);
				string screen = device.WaitScreen("LoginMessage");
				Assert.StartsWith("[LoginActivity]", screen);
				Assert.Contains("#LoginMessage \"The phone number or password is not correct.\"", screen);
			}
		}

		[Fact]
		public void LogInWithTheServiceDownShowsTheErrorDialog()
		{
			Device device = App.Start();
			// Stopping the service after the app has started makes the login call itself fail, and
			// that failure is reported as a dialog rather than as LoginMessage.
			App.Service.Stop();
			App.LogIn(device, "1234");
			string screen = device.WaitScreen("message");
			// Carriage returns are removed so that the match across the newline holds whatever
			// line ending the screen text uses.
			Assert.Contains("[dialog]\nTextView #message \"The service could not be reached.", screen.Replace("\r", ""));
			Assert.Contains("button \"OK\"", screen);
			Assert.True(device.Ok());
			Assert.StartsWith("[LoginActivity]", device.Screen());
		}

		[Fact]
		public void CancelWhileTheServiceHasNotAnsweredGoesBackToLogin()
		{
			Device device = App.Start();
			App.Service.Stop();
			// This listener takes the service's port after the service is stopped. It accepts the
			// app's connection but never replies, which keeps the logging-in screen up so Cancel
			// can be tapped while the call is in flight.
			var silent = new TcpListener(IPAddress.Loopback, App.Port);
			silent.Start();
			try
			{
				App.LogIn(device, "1234");
				var accepted = silent.AcceptTcpClientAsync();
				// The app gets up to 10 seconds to connect; once the connection is accepted, the
				// login call is known to be waiting for an answer.
				Assert.True(accepted.Wait(10000));
				// The accepted client stays open until the checks are done, so the call is still
				// waiting when Cancel is tapped.
				using (TcpClient caller = accepted.Result)
				{
					Assert.StartsWith("[LoggingInActivity]", device.Screen());
					Assert.True(device.Tap("LoggingInCancel"));
					string screen = device.Screen();
					Assert.StartsWith("[LoginActivity]", screen);
					Assert.Contains("#LoginMessage \"Login canceled.\"", screen);
				}
			}
			finally
			{
				// Stopping the listener in finally frees the port even when an assertion fails, so
				// later tests can start the service on it.
				silent.Stop();
			}
		}

		[Fact]
		public void TabsChangeTheBannerAndTheBackKeyGoesHome()
		{
			Device device = App.LogIn();
			Assert.DoesNotContain("HomeBackButton", device.Screen());
			Assert.Contains("#BannerTitle \"Home\"", device.Screen());

			// Any tab other than Home adds a Back button to the banner, and tapping that button
			// returns to the Home tab.
			device.Tab(MainActivity.TAB_SERVICES);
			string screen = device.WaitScreen("plandesc");
			Assert.Contains("#BannerTitle \"My Services\"", screen);
			Assert.Contains("Button #HomeBackButton \"Back\"", screen);
			device.Tap("HomeBackButton");
			Assert.Contains("TextView \"Home\" bg=whitetab *", device.Screen());

			device.Tab(MainActivity.TAB_USAGE);
			device.WaitScreen("phonelist");
			Assert.Contains("#BannerTitle \"My Usage\"", device.Screen());
			// Opening the first line of the usage list shows its page. Each Back then steps out
			// one level: to the list, then to home, and finally it closes the app.
			device.Item("phonelist", 0);
			Assert.Contains("#voiceprogress", device.Screen());
			device.Back();
			Assert.Contains("#phonelist", device.Screen());
			device.Back();
			Assert.Contains("#homemenu", device.Screen());
			device.Back();
			Assert.Equal("[closed]", device.Screen().Trim());
		}

		[Fact]
		public void HomeMenuRowsOpenTheirTabs()
		{
			Device device = App.LogIn();
			// Rows are matched together with their indentation, so each row's background (top,
			// plain, bottom) is tied to its own text.
			string screen = device.Screen().Replace("\r", "");
			Assert.Contains("LinearLayout bg=list_background_top\n          ImageView #image\n          TextView #description \"Usage\"", screen);
			Assert.Contains("bg=list_background\n          ImageView #image\n          TextView #description \"Services\"", screen);
			Assert.Contains("bg=list_background\n          ImageView #image\n          TextView #description \"Live Chat\"", screen);
			Assert.Contains("bg=list_background_bottom\n          ImageView #image\n          TextView #description \"Schedule Live Chat\"", screen);

			// Rows 0 and 1 open the Usage and Services tabs, and each of these is then shown as
			// the white, starred tab.
			device.Item("homemenu", 0);
			Assert.Contains("TextView \"Usage\" bg=whitetab *", device.WaitScreen("phonelist"));
			device.Back();
			device.Item("homemenu", 1);
			Assert.Contains("TextView \"Services\" bg=whitetab *", device.WaitScreen("plandesc"));
		}

		[Fact]
		public void UsageListsTheLinesSortedAndShowsTheOneTapped()
		{
			Device device = App.LogIn();
			device.Tab(MainActivity.TAB_USAGE);
			string screen = device.WaitScreen("phonelist").Replace("\r", "");
			// Both lines of the account are listed in number order, the first with the top
			// background and the last with the bottom one.
			Assert.Contains("TextView \"(555) 123-0001\" bg=list_background_top\n          TextView \"(555) 123-0002\" bg=list_background_bottom", screen);

			// The second line has an unlimited voice limit and an unknown data limit, so only the
			// text remains for those and their bars are absent; its SMS bar is full and red.
			device.Item("phonelist", 1);
			screen = device.Screen();
			Assert.Contains("#username \"Ann Smith\"", screen);
			Assert.Contains("#phonenumber \"(555) 123-0002\"", screen);
			Assert.Contains("#voiceprogress \"75 of unlimited minutes\"", screen);
			Assert.Contains("#dataprogress \"40 of unknown MB\"", screen);
			Assert.DoesNotContain("#voicelimit", screen);
			Assert.DoesNotContain("#datalimit", screen);
			Assert.Contains("ProgressBar #smslimit 100/100 progressbarred", screen);

			device.Back();
			device.Item("phonelist", 0);
			screen = device.Screen();
			Assert.Contains("#phonenumber \"(555) 123-0001\"", screen);
			// Bar values are percents from Util.ProgressBarPercent and stay green below full; this
			// line has no extra peak minutes, so that row is absent.
			Assert.Contains("ProgressBar #voicelimit 24/100 progressbargreen", screen);
			Assert.Contains("ProgressBar #datalimit 40/100 progressbargreen", screen);
			Assert.DoesNotContain("#voiceextrapeakminutes", screen);
		}

		[Fact]
		public void UsageOfASingleLineShowsItsPageAtOnce()
		{
			// The account behind this login has a single line, so the Usage tab skips the list and
			// opens that line's page directly.
			Device device = App.LogIn("5551230003", "5678");
			device.Tab(MainActivity.TAB_USAGE);
			string screen = device.WaitScreen("voiceprogress");
			Assert.DoesNotContain("phonelist", screen);
			Assert.Contains("#username \"Bob Jones\"", screen);
			// The timer's maximum is the length of the current cycle, 28 to 31 days, which depends
			// on today's date; that is why it is matched by pattern rather than by a fixed number.
			Assert.Matches("ProgressBar #timer (\\d+)/(2[89]|3[01])\n", screen.Replace("\r", ""));
			Assert.Matches("#timermsg \"Day \\d+ of (2[89]|3[01])\"", screen);
			Assert.Contains("#endtimermsg \"Cycle ends ", screen);
			Assert.Contains("#voiceprogress \"300 of 300 minutes\"", screen);
			// Voice used up to its full 300 minutes gives a full red bar, and the extra peak
			// minutes row appears.
			Assert.Contains("ProgressBar #voicelimit 100/100 progressbarred", screen);
			Assert.Contains("#voiceextrapeakminutes \"15 extra peak minutes\"", screen);
			Assert.Contains("ProgressBar #datalimit 1/100 progressbargreen", screen);
		}

		[Fact]
		public void ServicesShowThePlanAndItsActiveFeatures()
		{
			Device device = App.LogIn();
			device.Tab(MainActivity.TAB_SERVICES);
			string screen = device.WaitScreen("plandesc");
			Assert.Contains("#plandesc \"English plan\"", screen);
			// The doubled backslash means the expected text holds a literal backslash-n between
			// the two feature names.
			Assert.Contains("#features \"Voicemail\\nCaller ID\"", screen);
			Assert.DoesNotContain("emptyplan", screen);

			device = App.LogIn("5551230003", "5678");
			// An ACTIVE feature with no other data is added to plan 101 in the service's data; the
			// Services tab must still report that no services are active.
			App.Service.Data.Descendants("Plan").Single(p => (string)p.Attribute("ProductId") == "101")
				.Add(new XElement("Feature", new XAttribute("Status", "ACTIVE")));
			device.Tab(MainActivity.TAB_SERVICES);
			Assert.Contains("#features \"No services are active.\"", device.WaitScreen("plandesc"));

			// This line has no plan of its own, so the empty-plan view shows instead of plandesc,
			// both on the first visit and after leaving the tab and coming back.
			device = App.LogIn("5551230002", "1234");
			device.Tab(MainActivity.TAB_SERVICES);
			screen = device.WaitScreen("emptyplan");
			Assert.DoesNotContain("plandesc", screen);
			device.Tab(MainActivity.TAB_HOME);
			device.Tab(MainActivity.TAB_SERVICES);
			device.WaitScreen("emptyplan");
		}

		[Fact]
		public void AFailedCallInATabShowsTheDialogAndLoadsAgainLater()
		{
			Device device = App.LogIn();
			// With the service stopped, each tab's load fails: the tab shows Loading... under the
			// error dialog, and dismissing the dialog with OK or Back returns to Home.
			App.Service.Stop();
			device.Tab(MainActivity.TAB_USAGE);
			string screen = device.WaitScreen("message");
			Assert.Contains("TextView #error \"Loading...\"", screen);
			Assert.Contains("[dialog]", screen);
			device.Ok();
			Assert.Contains("TextView \"Home\" bg=whitetab *", device.Screen());
			device.Tab(MainActivity.TAB_SERVICES);
			device.WaitScreen("message");
			device.Back();
			Assert.Contains("TextView \"Home\" bg=whitetab *", device.Screen());

			// Once the service is back, the same tabs load without a dialog, so a failed load is
			// tried again on the next visit.
			App.Service.Start(App.Port);
			device.Tab(MainActivity.TAB_USAGE);
			Assert.DoesNotContain("[dialog]", device.WaitScreen("phonelist"));
			device.Tab(MainActivity.TAB_SERVICES);
			device.WaitScreen("plandesc");

			device = App.LogIn();
			App.Service.Stop();
			var silent = new TcpListener(IPAddress.Loopback, App.Port);
			silent.Start();
			try
			{
				// Usage is opened while the silent listener holds the call; Back then returns to
				// Home before any answer arrives.
				device.Tab(MainActivity.TAB_USAGE);
				var accepted = silent.AcceptTcpClientAsync();
				Assert.True(accepted.Wait(10000));
				using (accepted.Result)
				{
					device.Back();
					Assert.Contains("TextView \"Home\" bg=whitetab *", device.Screen());
				}
				// Once the held connection has been closed, opening Usage again ends in the error
				// dialog rather than waiting forever.
				device.Tab(MainActivity.TAB_USAGE);
				device.WaitScreen("message");
				device.Ok();
			}
			finally
			{
				silent.Stop();
			}
		}

		[Fact]
		public void ATicketIsSentToTheService()
		{
			Device device = App.LogIn();
			// Row 3 of the home menu opens the ticket form, with its first ticket type
			// preselected.
			device.Item("homemenu", 3);
			string screen = device.WaitScreen("TicketTypes");
			Assert.Contains("#ContactTitle \"Schedule Live Chat\"", screen);
			Assert.Contains("Spinner #TicketTypes \"General Question\"", screen);

			// Sending without notes shows the description hint and nothing reaches the service.
			device.Tap("ContactSendButton");
			Assert.Contains("#DescHint", device.Screen());
			Assert.Empty(App.Service.Tickets);

			// Item 1 of the type spinner carries type id 58; the ticket also records the account
			// and the bare ten-digit number of the logged-in line.
			device.Pick("TicketTypes", 1);
			device.Type("ContactNotes", "Please call me");
			device.Tap("ContactSendButton");
			screen = device.Screen();
			Assert.Contains("#TicketSuccess", screen);
			Assert.DoesNotContain("#TicketFail", screen);
			var ticket = App.Service.Tickets.Single();
			Assert.Equal(58, ticket.TypeId);
			Assert.Equal("Please call me", ticket.Note);
			Assert.Equal(1001, ticket.AccountId);
			Assert.Equal("5551230001", ticket.PhoneNumber);

			device.Tap("ContactSentBackButton");
			Assert.StartsWith("[MainActivity]", device.Screen());

			// Removing the first account from the service data makes the next send fail: the fail
			// view shows and the ticket count stays at one.
			App.Service.Data.Root.Elements("Account").First().Remove();
			device.Item("homemenu", 3);
			device.WaitScreen("TicketTypes");
			device.Type("ContactNotes", "Again");
			device.Tap("ContactSendButton");
			Assert.Contains("#TicketFail", device.Screen());
			Assert.Single(App.Service.Tickets);
			device.Tap("ContactBackButton");
			Assert.StartsWith("[MainActivity]", device.Screen());
		}

		[Fact]
		public void LiveChatOpensTheChatPage()
		{
			Device device = App.LogIn();
			device.Item("homemenu", 2);
			string screen = device.Screen();
			Assert.Contains("#ContactTitle \"Live Chat\"", screen);
			// The chat page is a WebView loading a fixed address.
			Assert.Contains("WebView url=http://www.sample-carrier.example/livechat.html", screen);
			device.Tap("ContactBackButton");
			Assert.StartsWith("[MainActivity]", device.Screen());
		}

		[Fact]
		public void LogoutAndASessionOpenedElsewhereGoBackToLogin()
		{
			Device device = App.LogIn();
			// The main activity is kept so that the user key in its intent can be looked up after
			// logout.
			var main = (MainActivity)device.Top;
			device.Tap("HomeLogoutButton");
			Assert.StartsWith("[LoginActivity]", device.Screen());
			// Logout removes the UserList entry that the main screen was opened with; Back from
			// login then closes the app.
			Assert.Null(UserList.GetLoggedInUser(main.Intent.Extras.GetInt("user")));
			device.Back();
			Assert.Equal("[closed]", device.Screen().Trim());

			// The same number is logged in again after a relaunch, which replaces its earlier
			// UserList entry; pressing Back then lands on login with the other-device message.
			device = App.LogIn();
			device.Launch();
			device.WaitScreen("LoginActivity");
			App.LogIn(device, "1234");
			device.WaitScreen("homemenu");
			device.Back();
			string screen = device.Screen();
			Assert.StartsWith("[LoginActivity]", screen);
			Assert.Contains("#LoginMessage \"Your session was opened on another device. Please log in again.\"", screen);
		}

		[Fact]
		public void SampleFragmentsFillTheSampleLayout()
		{
			Device device = App.Start();
			// Both sample fragments inflate their views directly through the activity's inflater,
			// with no container and no saved state.
			var inflater = device.Top.LayoutInflater;
			var a = new FragmentA().OnCreateView(inflater, null, null).FindViewById<TextView>(Resource.Id.sampletext);
			var b = new FragmentB().OnCreateView(inflater, null, null).FindViewById<TextView>(Resource.Id.sampletext);
			Assert.Equal("Hello I am a fragment", a.Text);
			Assert.Equal(Android.Graphics.Color.Red.ToArgb(), a.CurrentTextColor);
			Assert.Equal("Sentence fragment.", b.Text);
			Assert.Equal(Android.Graphics.Color.Blue.ToArgb(), b.CurrentTextColor);
		}
	}
}
