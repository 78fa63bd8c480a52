/*
 * Item states NONE, ACTIVE and INACTIVE, numbered zero to two in that order.
 */
namespace DorroTec.WirelessService
{
	public enum ItemStatus
	{
		NONE,
		ACTIVE,
		INACTIVE,
	}
}
