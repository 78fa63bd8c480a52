/*
 * Three authentication result states; NONE is zero and therefore the enum's default.
 */
namespace DorroTec.WirelessService
{
	public enum AuthenticateResultStatus
	{
		NONE,
		USER_EXISTS,
		WRONG_PASSWORD,
	}
}
