/*
 * Reads a customer lookup reply from XML. The base Result parses the common part. ErrorCode is
 * then taken by Enum.TryParse, and Customer is built only when a customer element exists,
 * otherwise staying null. Customer reads AccountID the same way, so missing or unparseable text
 * leaves 0.
 */
using System;
using System.Xml.Linq;

namespace DorroTec.WirelessService
{
	public class GetCustomerResult : Result
	{
		private GetCustomerErrorCode errorCode;

		public GetCustomerErrorCode ErrorCode { get { return this.errorCode; } }
		public Customer Customer { get; private set; }

		public GetCustomerResult( XContainer o ) : base( o )
		{
			var element = o.Element( ServiceClient.ns_cis + "ErrorCode" );
			if ( element != null )
				Enum.TryParse( element.Value, out this.errorCode );
			element = o.Element( ServiceClient.ns_cis + "customer" );
			if ( element != null )
				this.Customer = new Customer( element );
		}
	}

	public class Customer
	{
		private readonly int accountID;
		public int AccountID { get { return this.accountID; } }
		
		public Customer( XContainer o )
		{
			var element = o.Element( ServiceClient.ns_cis + "AccountID" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.accountID );
		}
	}
}
