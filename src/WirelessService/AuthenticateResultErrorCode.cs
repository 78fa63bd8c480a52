/*
 * Error codes an authentication result can carry; NONE is the default value.
 */
namespace DorroTec.WirelessService
{
	public enum AuthenticateResultErrorCode
	{
		NONE,
		UNKNOWN, 
		UNATHORIZED_WS_ACCESS,
		NETWORK_ERROR, 
		USERNAME_NOT_FOUND,
	}
}
