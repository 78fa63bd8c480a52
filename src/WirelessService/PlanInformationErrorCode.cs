/*
 * Plan information error codes; NONE is zero and the default, NOT_FOUND is one.
 */
namespace DorroTec.WirelessService
{
	public enum PlanInformationErrorCode
	{
		NONE,
		NOT_FOUND,
	}
}
