/*
 * Sends SOAP calls over HTTP and turns the replies into Result objects. Each operation builds its
 * body as XML, and DoRequest sets the SOAPAction and content-type headers, wraps the body in an
 * envelope, posts it, and picks out the reply element named after the result type. That type's
 * one-argument constructor does the parsing; MonoServiceClient changes only how the envelope
 * becomes text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DorroTec.WirelessService
{
	[System.ComponentModel.DesignerCategoryAttribute("")]
	public class ServiceClient : WebClient
	{
		/// <summary>
		/// Read once when the class is first used; without CIS_SERVICE_URL the fixed address
		/// applies.
		/// </summary>
		static readonly string serviceUrl = Environment.GetEnvironmentVariable("CIS_SERVICE_URL") ?? "https://www.service.example/cis/Service.svc";

		//Namespaces for upload xml
		public static readonly XNamespace ns_s = "http://schemas.xmlsoap.org/soap/envelope/";
		public static readonly XNamespace ns_tem = "http://tempuri.org/";
		/// <summary>
		/// Every request field and every Result type's child lookup uses this namespace.
		/// </summary>
		public static readonly XNamespace ns_cis = "http://schemas.datacontract.org/2004/07/CISWS";
		public static readonly XNamespace ns_i = "http://www.w3.org/2001/XMLSchema-instance";
		public static readonly XNamespace ns_array = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
		static readonly XNamespace ns_custom = "CustomHeader";

		public ServiceClient()
		{
			Encoding = Encoding.UTF8;
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			request.ContentType = "text/xml";
			return request;
		}

		/// <summary>
		/// True for a missing element or one with xsi:nil="true"; a nil value that bool.TryParse
		/// rejects counts as not nil.
		/// </summary>
		public static bool IsNullElement(XElement e)
		{
			if(e == null)
				return true;
			bool ret = false;
			XAttribute nil = e.Attribute(ns_i + "nil");
			if(nil != null)
				bool.TryParse(nil.Value, out ret);
			return ret;
		}

		/// <summary>
		/// Binds prefix a to ns_cis on the body so its fields serialize with that prefix; the
		/// header carries username and password elements in the CustomHeader namespace.
		/// </summary>
		private XDocument CreateSoapEnvelope(XElement contents)
		{
			contents.SetAttributeValue(XNamespace.Xmlns + "a", ns_cis);

			return new XDocument(
				new XElement(ns_s + "Envelope",
					new XAttribute(XNamespace.Xmlns + "s", ns_s),
					new XElement(ns_s + "Header",
						new XAttribute(XNamespace.Xmlns + "c", ns_custom),
						new XElement(ns_custom + "username", "YOUR_SERVICE_USERNAME"),
						new XElement(ns_custom + "password", "YOUR_SERVICE_PASSWORD")
					),
					new XElement(ns_s + "Body", contents)
				)
			);
		}

		protected virtual string XMLToString(XDocument doc)	//mono override
		{
			return doc.ToString(SaveOptions.DisableFormatting);
		}

		protected T DoRequest<T>(string servicename, XElement body) where T:Result
		{
			Headers["SOAPAction"] = "http://tempuri.org/IService/" + servicename;
			Headers["Content-Type"] = "text/xml; charset=utf-8";
			string doc = XMLToString(CreateSoapEnvelope(body));
			string result = UploadString(serviceUrl, doc);
			XDocument xmldoc = XDocument.Load(new StringReader(result));
			// The reply element is the result type's name in the tempuri namespace, e.g.
			// AuthenticateResult, found at any depth; if absent, null is returned, so callers
			// check for null as well as IsSuccessful.
			XElement response = xmldoc.Descendants(ns_tem + typeof(T).Name).FirstOrDefault();//Authenticate Result
			if(response != null)
				return (T)Activator.CreateInstance(typeof(T), response);
			return null;
		}

		public AuthenticateResult Authenticate(LoginInformation info)
		{
			var authenticate = new XElement(ns_tem +"Authenticate",
				new XElement(ns_tem + "LoginInfo",
					new XElement(ns_cis + "Password", info.Password),
					new XElement(ns_cis + "ReferalURL", info.ReferalURL),
					new XElement(ns_cis + "ServiceID", info.ServiceID),
					new XElement(ns_cis + "Username", info.Username),
					new XElement(ns_cis + "logLoginAttempt", info.logLoginAttempt)
				)
			);

			return DoRequest<AuthenticateResult>("Authenticate", authenticate);
		}

		public WirelessUsageResult WirelessUsage(long searchdata, WirelessSearchType searchtype)
		{
			XElement wirelessUsage = new XElement(ns_tem + "WirelessUsage",
				new XElement(ns_tem + "SearchData", searchdata),
				new XElement(ns_tem + "SearchType", searchtype)
			);

			return DoRequest<WirelessUsageResult>("WirelessUsage", wirelessUsage);
		}

		public PlanInformationResult PlanInformation(PlanSearchType searchtype, string searchdata, ServiceTypes serviceId)
		{
			XElement planInformation = new XElement(ns_tem + "PlanInformation",
				new XElement(ns_tem + "planSearchType", searchtype),
				new XElement(ns_tem + "planSearchData", searchdata),
				new XElement(ns_tem + "serviceId", serviceId)
			);

			return DoRequest<PlanInformationResult>("PlanInformation", planInformation);
		}

		public PlanInformationResult PlanInformation(PlanSearchType searchtype, long searchdata, ServiceTypes serviceId)
		{
			// Passes the number as decimal text, e.g. 5551234 becomes "5551234".
			return PlanInformation(searchtype, searchdata.ToString(), serviceId);
		}

		public TicketSaveResult TicketSave(int tickettypeid, int ticketsubtypeid, string subject, string note, int accountid, int packageId, int originaluserid, DateTime ReminderDate, ServiceTypes ServiceId, TicketStatus Tstatus, string PhoneNumber)
		{
			// LINQ to XML writes DateTime values in XML date format and enums by member name.
			XElement ticketSave = new XElement(ns_tem + "TicketSave",
				new XElement(ns_tem + "tickettypeid", tickettypeid),
				new XElement(ns_tem + "ticketsubtypeid", ticketsubtypeid),
				new XElement(ns_tem + "subject", subject),
				new XElement(ns_tem + "note", note),
				new XElement(ns_tem + "accountid", accountid),
				new XElement(ns_tem + "packageId", packageId),
				new XElement(ns_tem + "originaluserid", originaluserid),
				new XElement(ns_tem + "ReminderDate", ReminderDate),

				new XElement(ns_tem + "ServiceId", ServiceId),
				new XElement(ns_tem + "Tstatus", Tstatus),
				new XElement(ns_tem + "PhoneNumber", PhoneNumber)
			);

			return DoRequest<TicketSaveResult>("TicketSave", ticketSave);
		}
	}

	public class MonoServiceClient : ServiceClient
	{
		/// <summary>
		/// Produces compact text with no XML declaration.
		/// </summary>
		protected override string XMLToString(XDocument doc)
		{
			StringBuilder sb = new StringBuilder();
			var settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.Indent = false;
			settings.Encoding = Encoding.UTF8;
			// Disposing the writer flushes it before the builder is read.
			using (XmlWriter writer = XmlWriter.Create(sb, settings))
				doc.Save(writer);
			return sb.ToString();
		}
	}
}
