/*
 * Wireless usage error codes; NONE is zero and the default, NOT_FOUND is one.
 */
namespace DorroTec.WirelessService
{
	public enum WirelessUsageErrorCode
	{
		NONE,
		NOT_FOUND,
	}
}
