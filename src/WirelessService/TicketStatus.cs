/*
 * Ticket states where NONE is the zero default and NEW is one.
 */
namespace DorroTec.WirelessService
{
	public enum TicketStatus
	{
		NONE,
		NEW,
	}
}
