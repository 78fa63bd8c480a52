/*
 * Customer lookup error codes with a single member, NONE, the zero and default value.
 */
namespace DorroTec.WirelessService
{
	public enum GetCustomerErrorCode
	{
		NONE,
	}
}
