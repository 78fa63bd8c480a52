/*
 * Builds an authentication reply from one response element. The base Result reads success and
 * message, then Status, ErrorCode and the InternetInfo entries under InetInfo are read from the
 * same element.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace DorroTec.WirelessService
{
	public class AuthenticateResult : Result
	{
		AuthenticateResultErrorCode errorcode;
		public AuthenticateResultErrorCode ErrorCode { get { return errorcode; } }
		AuthenticateResultStatus status;
		public AuthenticateResultStatus Status { get { return status; } }
		readonly InternetInfo[] inetInfo;
		public InternetInfo[] InetInfo { get { return inetInfo; } }

		public AuthenticateResult(XContainer o) : base(o)
		{
			XElement status = o.Element(ServiceClient.ns_cis + "Status");
			if(status != null)
				Enum.TryParse(status.Value, out this.status);
			XElement errorcode = o.Element(ServiceClient.ns_cis + "ErrorCode");
			if(errorcode != null)
				Enum.TryParse(errorcode.Value, out this.errorcode);
			XElement inetInfo = o.Element(ServiceClient.ns_cis + "InetInfo");
			if(inetInfo != null)
			{
				var inetinfoList = inetInfo.Descendants(ServiceClient.ns_cis + "InternetInfo").Select(inetinfo => new InternetInfo(inetinfo));
				this.inetInfo = ServiceCaller.ToArray(inetinfoList);
			}
		}
	}
}
