/*
 * Service kinds NONE, WIRELESS and INTERNET, numbered zero to two, held by
 * LoginInformation.ServiceID.
 */
namespace DorroTec.WirelessService
{
	public enum ServiceTypes
	{
		NONE,
		WIRELESS,
		INTERNET,
	}
}
