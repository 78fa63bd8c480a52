/*
 * Plain settable holder for a login: user name, password, service type, referral URL and logging
 * flag.
 */
namespace DorroTec.WirelessService
{
	public class LoginInformation
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public ServiceTypes ServiceID { get; set; }
		public string ReferalURL { get; set; }
		public bool logLoginAttempt { get; set; }
	}
}
