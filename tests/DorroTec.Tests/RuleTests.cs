/*
 * Calls the pieces behind the screens directly: Util's number, percent and Base64 helpers;
 * ServiceCaller's login, usage and plan calls against the test service; the XML result parsers,
 * fed hand-made elements; UserList's session table; and BorderedArrayAdapter's row backgrounds.
 * xUnit builds a new instance for every test, so the constructor starts the service on App.Port
 * before each one, including before tests that stop it.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Android.Runtime;
using Android.Views;
using DorroTec.WirelessService;
using Xunit;

namespace DorroTec.Tests
{
	/// <summary>
	/// The rules the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		public RuleTests()
		{
			// the service's URL is set before the client first reads it
			App.Service.Start(App.Port);
		}

		[Fact]
		public void UtilShowsAndFixesNumbers()
		{
			Assert.Equal("(no number)", Util.DisplayedTelephoneNumber(null));
			Assert.Equal("(555) 123-0001", Util.DisplayedTelephoneNumber("15551230001"));
			Assert.Equal("(555) 123-0001", Util.DisplayedTelephoneNumber("5551230001"));
			// An eleven-digit number that does not start with 1 is returned unchanged rather than
			// formatted.
			Assert.Equal("25551230001", Util.DisplayedTelephoneNumber("25551230001"));
			Assert.Equal("(555) 123-0001", Util.DisplayedTelephoneNumber(5551230001L));

			// Only the digits are kept, and the leading 1 is dropped or added as the flag asks;
			// input with no digits gives an empty string.
			Assert.Equal("5551230001", Util.FixPhoneNumber("1 (555) 123-0001", false));
			Assert.Equal("15551230001", Util.FixPhoneNumber("555-123-0001", true));
			Assert.Equal("15551230001", Util.FixPhoneNumber("15551230001", true));
			Assert.Equal("", Util.FixPhoneNumber("n/a", true));
		}

		[Fact]
		public void UtilProgressPercentKeepsEndsForFullAndEmpty()
		{
			// Results stay within 0..100, and these cases pin the ends: a tiny nonzero share shows
			// 1 rather than 0, and 999 of 1000 shows 99 rather than 100, while 120 of 500 gives
			// 24.
			Assert.Equal(0, Util.ProgressBarPercent(0, 100));
			Assert.Equal(0, Util.ProgressBarPercent(-5, 100));
			Assert.Equal(100, Util.ProgressBarPercent(100, 100));
			Assert.Equal(100, Util.ProgressBarPercent(310, 300));
			Assert.Equal(1, Util.ProgressBarPercent(1, 1000));
			Assert.Equal(99, Util.ProgressBarPercent(999, 1000));
			Assert.Equal(24, Util.ProgressBarPercent(120, 500));
		}

		[Fact]
		public void UtilBase64RoundTrips()
		{
			Assert.Equal("MTIzNA==", Util.ToBase64("1234"));
			Assert.Equal("1234", Util.FromBase64(Util.ToBase64("1234")));
			// Input that cannot be decoded gives an empty string instead of throwing.
			Assert.Equal("", Util.FromBase64("not base64!"));
		}

		[Fact]
		public void LoginStripsTheLeadingOneAndTakesTheFirstWirelessAccount()
		{
			App.Start();
			User user;
			// The leading 1 is stripped from the stored username, and the account id comes from
			// the first wireless account.
			Assert.Equal(ServiceCallStatus.OK, ServiceCaller.LoginUser("15551230001", "1234", out user));
			Assert.Equal("5551230001", user.Username);
			Assert.Equal(1001, user.AccountId);

			// This login ends up with account id 0, yet usage still loads for its own number.
			Assert.Equal(ServiceCallStatus.OK, ServiceCaller.LoginUser("5551230003", "5678", out user));
			Assert.Equal(0, user.AccountId);
			Assert.Equal(ServiceCallStatus.OK, ServiceCaller.GetWirelessUsage(user));
			Assert.Equal("5551230003", user.WirelessUsage.PhoneNumber);

			// A wrong password gives Invalid and leaves user null.
			Assert.Equal(ServiceCallStatus.Invalid, ServiceCaller.LoginUser("5551230001", "0000", out user));
			Assert.Null(user);
		}

		[Fact]
		public void UsageParsesLimitsAndPlanNeedsTheSignedInLine()
		{
			App.Start();
			var user = new User("5551230001") { AccountId = 1001 };
			Assert.Equal(ServiceCallStatus.OK, ServiceCaller.GetPlanInfo(user));
			// GetPlanInfo lists every line of the account and keeps the signed-in line's usage
			// separately in WirelessUsage.
			Assert.Equal(new[] { "5551230002", "5551230001" }, user.PhoneNumbers);
			WirelessUsage other = user.WirelessUsages[0], own = user.WirelessUsage;
			Assert.Equal(Util.UNLIMITED, other.VoiceLimit);
			Assert.Equal(Util.UNKNOWN, other.DataLimit);
			Assert.Equal(100, other.SMSLimit);
			Assert.Equal(500, own.DataLimit);
			Assert.Equal(120, own.VoicePeakMinutes);
			Assert.Equal("English plan", user.Plan.PlanInfo.DescriptionList[0]);
			Assert.Equal(3, user.Plan.Features.Count());

			// Another line of the same account gets no plan, although the call still reports OK.
			user = new User("5551230002") { AccountId = 1001 };
			Assert.Equal(ServiceCallStatus.OK, ServiceCaller.GetPlanInfo(user));
			Assert.Null(user.Plan);

			// Numbers the service does not know give Invalid for both calls.
			Assert.Equal(ServiceCallStatus.Invalid, ServiceCaller.GetWirelessUsage(new User("5550000000")));
			Assert.Equal(ServiceCallStatus.Invalid, ServiceCaller.GetPlanInfo(new User("5550000000") { AccountId = 1001 }));
		}

		[Fact]
		public void WebExceptionsCountAsNetworkOnlyForNameAndSendFailures()
		{
			// Only name-resolution and send failures map to NetworkError; a failed connect, as
			// happens when the service is stopped, maps to ServerError.
			Assert.Equal(ServiceCallStatus.NetworkError, ServiceCaller.WebExceptionError(new WebException("", WebExceptionStatus.NameResolutionFailure)));
			Assert.Equal(ServiceCallStatus.NetworkError, ServiceCaller.WebExceptionError(new WebException("", WebExceptionStatus.SendFailure)));
			Assert.Equal(ServiceCallStatus.ServerError, ServiceCaller.WebExceptionError(new WebException("", WebExceptionStatus.ConnectFailure)));
			App.Start();
			App.Service.Stop();
			User user;
			Assert.Equal(ServiceCallStatus.ServerError, ServiceCaller.LoginUser("5551230001", "1234", out user));
			Assert.Null(user);
		}

		/// <summary>
		/// Wraps a fragment in a root element that declares the service's namespace as default and
		/// the i and s prefixes, so the parsers see elements as the service sends them.
		/// </summary>
		static XElement Result(string xml)
		{
			return XElement.Parse("<r xmlns='" + ServiceClient.ns_cis + "' xmlns:i='" + ServiceClient.ns_i + "' xmlns:s='" + ServiceClient.ns_array + "'>" + xml + "</r>");
		}

		[Fact]
		public void ResultsKeepDefaultsForNilAndMissingElements()
		{
			// An unparseable value, a nil element or a missing element each leave the property at
			// its default (false, NONE, null or DateTime.MinValue); a nil attribute other than
			// true is not treated as nil.
			var auth = new AuthenticateResult(Result("<IsSuccessful>yes</IsSuccessful>"));
			Assert.False(auth.IsSuccessful);
			Assert.Equal(AuthenticateResultStatus.NONE, auth.Status);
			Assert.Null(auth.InetInfo);

			var plan = new PlanInformationResult(Result("<IsSuccessful>true</IsSuccessful><Plan i:nil='true'/><features i:nil='true'/>"));
			Assert.True(plan.IsSuccessful);
			Assert.Null(plan.Plan);
			Assert.Null(plan.Features);
			Assert.NotNull(new PlanInformationResult(Result("<Plan i:nil='maybe'><Description>A | B</Description></Plan>")).Plan);

			var usage = new WirelessUsageResult(Result("<PhoneNumbers i:nil='true'/>"));
			Assert.Equal(DateTime.MinValue, usage.ProcessTime);
			Assert.Null(usage.GroupsInfo);
			Assert.Null(usage.PhoneNumbers);

			// A GroupId that is not a number gives null, while the string array next to it still
			// parses.
			var group = new WirelessGroupInfo(Result("<GroupId>x</GroupId><PhoneNumbers><s:string>5551230001</s:string></PhoneNumbers>"));
			Assert.Null(group.GroupId);
			Assert.Equal(new[] { "5551230001" }, group.PhoneNumbers);
			Assert.Null(group.PhoneNumbersInfo);
			Assert.Null(new PhoneInfo(Result("")).VoiceLimit);

			// An unrecognised service id falls back to NONE.
			Assert.Equal(ServiceTypes.NONE, new InternetInfo(Result("<ServiceId>OTHER</ServiceId>")).ServiceId);
		}

		[Fact]
		public void UserListKeepsOneLoginPerUser()
		{
			// Adding the same username again drops the first id and returns a new nonzero one;
			// removing an id a second time does not throw.
			int first = UserList.AddLoggedInUser(new User("5551230001"));
			var again = new User("5551230001");
			int second = UserList.AddLoggedInUser(again);
			Assert.NotEqual(0, second);
			Assert.Null(UserList.GetLoggedInUser(first));
			Assert.Same(again, UserList.GetLoggedInUser(second));
			UserList.RemoveLoggedInUser(second);
			Assert.Null(UserList.GetLoggedInUser(second));
			UserList.RemoveLoggedInUser(second);
		}

		[Fact]
		public void BorderedAdapterClosesASingleRow()
		{
			Device device = App.Start();
			var single = new BorderedArrayAdapter<string>(device.Top, Resource.Layout.listitem, new[] { "only" });
			// A single row gets the disabled background, while three rows get top, plain and
			// bottom backgrounds in order.
			Assert.Equal("list_background_disabled", single.GetView(0, null, null).Background);
			var three = new BorderedArrayAdapter<string>(device.Top, Resource.Layout.listitem, new[] { "a", "b", "c" });
			View recycled = three.GetView(0, null, null);
			Assert.Equal("list_background_top", recycled.Background);
			// The recycled view passed back in is reused, so after the last call it holds the
			// third item's text.
			Assert.Equal("list_background", three.GetView(1, recycled, null).Background);
			Assert.Equal("list_background_bottom", three.GetView(2, recycled, null).Background);
			Assert.Equal("c", ((Android.Widget.TextView)recycled).Text);
		}
	}
}
