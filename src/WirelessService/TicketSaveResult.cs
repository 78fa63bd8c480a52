/*
 * Reads a ticket save reply from XML on top of the common Result parsing: an ErrorCode enum and
 * two ticket numbers. Each value is read only when its element exists, and through TryParse, so
 * absent or unparseable values leave the zero value.
 */
using System;
using System.Xml.Linq;

namespace DorroTec.WirelessService
{
	
	public class TicketSaveResult : Result
	{
		private readonly TicketSaveResultErrorCode errorCode;
		
		private readonly int getTicketNumber;
		
		private readonly int saveTicketNumber;
		
		public TicketSaveResultErrorCode ErrorCode { get { return this.errorCode; } }
		public int GetTicketNumber { get { return this.getTicketNumber; } }
		public int SaveTicketNumber { get { return this.saveTicketNumber; } }
		
		public TicketSaveResult( XContainer o ) : base( o )
		{
			var element = o.Element( ServiceClient.ns_cis + "ErrorCode" );
			if ( element != null )
				Enum.TryParse( element.Value, out this.errorCode );
			
			element = o.Element( ServiceClient.ns_cis + "GetTicketNumber" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.getTicketNumber );
			
			element = o.Element( ServiceClient.ns_cis + "SaveTicketNumber" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.saveTicketNumber );
		}
	}
}
