/*
 * Ticket save error codes; NONE is zero and the default, NOT_FOUND is one.
 */
namespace DorroTec.WirelessService
{
	public enum TicketSaveResultErrorCode
	{
		NONE,
		NOT_FOUND,
	}
}
