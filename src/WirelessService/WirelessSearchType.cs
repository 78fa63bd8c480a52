/*
 * Wireless search keys NONE, PHONENUMBER and ACCOUNTID, numbered zero to two.
 */
namespace DorroTec.WirelessService
{
	public enum WirelessSearchType
	{
		NONE,
		PHONENUMBER,
		ACCOUNTID,
	}
}
