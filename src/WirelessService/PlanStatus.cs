/*
 * Plan states where NONE is the zero default and ACTIVE is one.
 */
namespace DorroTec.WirelessService
{
	public enum PlanStatus
	{
		NONE,
		ACTIVE,
	}
}
