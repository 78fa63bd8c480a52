/*
 * Plan types, holding only NONE, which is zero and the default.
 */
namespace DorroTec.WirelessService
{
	public enum PlanType
	{
		NONE,
	}
}
