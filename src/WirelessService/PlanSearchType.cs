/*
 * Plan search kinds; NONE is the zero default and LINEID is one.
 */
namespace DorroTec.WirelessService
{
	public enum PlanSearchType
	{
		NONE,
		LINEID,
	}
}
