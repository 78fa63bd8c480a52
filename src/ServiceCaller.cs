using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Collections.Generic;
using System.Linq;

using DorroTec.WirelessService;

namespace DorroTec
{
	public static class ServiceCaller
	{
		public static ServiceClient Service { get { return service; } }
		private static ServiceClient service;

		/// <summary>
		/// Static constructor to initialize the service system
		/// </summary>
		static ServiceCaller()
		{
			service = new MonoServiceClient();
		}

		/// <summary>
		/// Returns the error enum based on why the exception happened
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		internal static ServiceCallStatus WebExceptionError(WebException e)
		{
			// Only name resolution and send failures count as network problems; every other
			// WebException status is reported as a server error.
			if ((e.Status == WebExceptionStatus.NameResolutionFailure) || (e.Status == WebExceptionStatus.SendFailure))
			{
				return ServiceCallStatus.NetworkError;
			}
			return ServiceCallStatus.ServerError;
		}

		#region Service Calls
		/// <summary>
		/// Call the authentication service and get the user
		/// </summary>
		/// <param name="phone">the phone number for auth</param>
		/// <param name="password">the current password</param>
		/// <param name="user">returns with the user placed. May be empty</param>
		/// <returns>operation status - OK if the authentication passed and for the right service</returns>
		internal static ServiceCallStatus LoginUser(string phone, string password, out User user)
		{
			// Strip leading 1 (like from the contacts)
			if (phone.Length == 11 && phone[0] == '1')
			{
				phone = phone.Substring(1);
			}

			LoginInformation logininfo = new LoginInformation
			{
				Username = phone,
				Password = password,
				ServiceID = ServiceTypes.WIRELESS
			};
			user = null;

			AuthenticateResult auth;
			try
			{
				auth = service.Authenticate(logininfo);
			}
			catch (WebException e)
			{
				return WebExceptionError(e);
			}

			if (auth.Status != AuthenticateResultStatus.USER_EXISTS)
			{
				return ServiceCallStatus.Invalid;
			}

			// The username is the phone number after stripping, which later matching against usage
			// phone numbers depends on.
			user = new User(phone);

			// Store the account id - note that it may be 0 in test mode
			user.AccountId = 0;
			if (auth.InetInfo != null)
			{
				foreach (InternetInfo info in auth.InetInfo)
				{
					// The first entry whose service is NONE or WIRELESS wins; later matches are
					// ignored.
					if (info.ServiceId == ServiceTypes.NONE || info.ServiceId == ServiceTypes.WIRELESS)
					{
						user.AccountId = info.AccountId;
						break;
					}
				}
			}

			return ServiceCallStatus.OK;
		}

		/// <summary>
		/// Call the usage service to get the initial information
		/// </summary>
		/// <param name="user">User object to fill in</param>
		/// <returns>operation status</returns>
		internal static ServiceCallStatus GetWirelessUsage(User user)
		{
			WirelessUsageResult result;
			try
			{

				// With no account id the search is by phone number; a username that does not parse
				// gives 0.
				if (user.AccountId == 0)
				{
					long phonenumber;
					long.TryParse(user.Username, out phonenumber);
					result = service.WirelessUsage(phonenumber, WirelessSearchType.PHONENUMBER);
				}
				else
				{
					result = service.WirelessUsage(user.AccountId, WirelessSearchType.ACCOUNTID);
				}
			}
			catch (WebException e)
			{
				return WebExceptionError(e);
			}

			if (!result.IsSuccessful)
			{
				return ServiceCallStatus.Invalid;
			}

			// Set the current information
			string name = result.FirstName + " " + result.LastName;
			// Trim drops the joining space when the first or last name is empty.
			user.Name = name.Trim();

			List<WirelessUsage> wul = new List<WirelessUsage>();
			List<string> phones = new List<string>();
			user.ProcessTime = result.ProcessTime;
			user.BillCycleStart = result.BillCycleStartDate;
			foreach (WirelessGroupInfo info in result.GroupsInfo)
			{
				if (info.PhoneNumbersInfo != null)
				{
					PhoneInfo[] phoneinfos = info.PhoneNumbersInfo.ToArray();
					foreach (PhoneInfo phoneinfo in phoneinfos)
					{
						WirelessUsage phoneusage = new WirelessUsage
						{
							PhoneNumber = phoneinfo.PhoneNumber,

							VoiceMinutes = (int)phoneinfo.VoiceMinutes,
							VoicePeakMinutes = (int)phoneinfo.VoicePeakMinutes,
							VoiceExtraPeakMinutes = info.VoiceExtraPeakMinutes,
							VoiceLimit = ParseLimit(phoneinfo.VoiceLimit),

							Data = phoneinfo.DataMB,
							DataExtra = info.ExtraDataMB,
							DataLimit = ParseLimit(phoneinfo.DataLimit),

							SMS = phoneinfo.SMSNumber,
							SMSExtra = info.ExtraSMSNumber,
							SMSLimit = ParseLimit(phoneinfo.SMSLimit),

							LineId = phoneinfo.LineId,
							PhoneNumbers = info.PhoneNumbers
						};
						// The line that matches the signed-in number becomes the user's default
						// usage; if none matches it stays as it was.
						if (phoneusage.PhoneNumber == user.Username)
						{
							user.WirelessUsage = phoneusage;
						}
						wul.Add(phoneusage);
						phones.Add(phoneusage.PhoneNumber);
					}
				}
			}
			// Both lists are replaced whole, so stale lines from a previous load do not remain.
			user.PhoneNumbers = phones;
			user.WirelessUsages = wul;

			// With no line of the signed-in number, the usage and plan screens have none to show.
			return user.WirelessUsage == null ? ServiceCallStatus.Invalid : ServiceCallStatus.OK;
		}

		/// <summary>
		/// Copies the items of a sequence into a new array
		/// </summary>
		/// <typeparam name="T">the type of the items</typeparam>
		/// <param name="items">the items to copy</param>
		/// <returns>array holding the items</returns>
		public static T[] ToArray<T>(this IEnumerable<T> items)
		{
			return new List<T>(items).ToArray();
		}

		/// <summary>
		/// Fills in the plan information in the user object.  This assumes that the User Usage information
		/// is already filled in (processed by GetWirelessUsage).
		/// </summary>
		/// <param name="user">User object to fill in</param>
		/// <returns>operation status</returns>
		internal static ServiceCallStatus GetPlanInfo(User user)
		{
			// The plan lookup needs the line id, so usage is loaded first if it is missing.
			if (user.WirelessUsage == null)
			{
				ServiceCallStatus status = GetWirelessUsage(user);
				if (status != ServiceCallStatus.OK)
				{
					return status;
				}
			}

			PlanInformationResult planresult;
			try
			{
				planresult = service.PlanInformation(PlanSearchType.LINEID, user.WirelessUsage.LineId,
					ServiceTypes.WIRELESS);
			}
			catch (WebException e)
			{
				return WebExceptionError(e);
			}

			if (!planresult.IsSuccessful)
			{
				return ServiceCallStatus.Invalid;
			}

			// A successful call with no plan leaves user.Plan null, which ServicesFragment shows
			// as the empty-plan view.
			if (planresult.Plan != null)
			{
				user.Plan = new UserPlan(planresult.Plan, planresult.Features);
			}

			return ServiceCallStatus.OK;
		}
		#endregion

		/// <summary>
		/// Maps "unlimited" to Util.UNLIMITED and text without a leading integer to Util.UNKNOWN;
		/// otherwise the leading number is used, so "500MB" gives 500.
		/// </summary>
		private static int ParseLimit(string limit)
		{
			if (limit == "unlimited")
			{
				return Util.UNLIMITED;
			}

			int val;
			Match match = new Regex(@"^(-?\d+)").Match(limit);
			if (!match.Success || !int.TryParse(match.Value, out val))
			{

				return Util.UNKNOWN;
			}

			return val;
		}
	}
}
