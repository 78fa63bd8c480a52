/*
 * Base for the parsed service replies: a missing or unparsable IsSuccessful reads as false, and a
 * missing Message as null.
 */
using System.Xml.Linq;

namespace DorroTec.WirelessService
{
	public abstract class Result
	{
		protected bool isSuccessful;
		public bool IsSuccessful { get { return isSuccessful; } }
		protected string message;
		public string Message { get { return message; } }

		public Result(XContainer o)
		{
			XElement isSuccessful = o.Element(ServiceClient.ns_cis + "IsSuccessful");
			if(isSuccessful != null)
				bool.TryParse(isSuccessful.Value, out this.isSuccessful);
			XElement message = o.Element(ServiceClient.ns_cis + "Message");
			if(message != null)
				this.message = message.Value;
		}
	}
}
