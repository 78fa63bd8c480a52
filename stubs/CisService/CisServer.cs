// Stand-in for the carrier's SOAP service (CIS), which can't be had here: answers the app's four
// operations from a data file (accounts.xml), over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace CisService
{
	public class Ticket
	{
		public int Number { get; set; }
		public int TypeId { get; set; }
		public string Subject { get; set; }
		public string Note { get; set; }
		public int AccountId { get; set; }
		public string PhoneNumber { get; set; }
	}

	public class CisServer
	{
		static readonly XNamespace ns_s = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace ns_tem = "http://tempuri.org/";
		static readonly XNamespace ns_cis = "http://schemas.datacontract.org/2004/07/CISWS";
		static readonly XNamespace ns_i = "http://www.w3.org/2001/XMLSchema-instance";
		static readonly XNamespace ns_array = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
		const string actionPrefix = "http://tempuri.org/IService/";

		HttpListener listener;

		public XDocument Data { get; set; }
		public List<Ticket> Tickets { get; private set; }
		public Action<string> Log { get; set; }

		public CisServer(string dataFile)
		{
			Data = XDocument.Load(dataFile);
			Tickets = new List<Ticket>();
			Log = Console.WriteLine;
		}

		public void Start(int port)
		{
			Stop();
			var l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:" + port + "/cis/");
			l.Start();
			listener = l;
			var thread = new Thread(() => Serve(l));
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			if(listener != null)
			{
				listener.Close();
				listener = null;
			}
		}

		void Serve(HttpListener l)
		{
			while(true)
			{
				HttpListenerContext context;
				try
				{
					context = l.GetContext();
				}
				catch(Exception)	// the listener was closed
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch(Exception e)	// the client went away
				{
					Log("Error " + e.Message.Replace("\n", " "));
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			// one connection a call, so a stopped server leaves none open behind it
			response.KeepAlive = false;
			if(context.Request.Url.AbsolutePath != "/cis/Service.svc")
			{
				Log("404 " + context.Request.Url.AbsolutePath);
				response.StatusCode = 404;
				response.Close();
				return;
			}
			string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
			string name = action.StartsWith(actionPrefix) ? action.Substring(actionPrefix.Length) : action;
			object[] content;
			try
			{
				if(context.Request.HttpMethod != "POST")
					throw new InvalidDataException("not a POST");
				Func<XElement, object[]> operation;
				switch(name)
				{
					case "Authenticate": operation = Authenticate; break;
					case "WirelessUsage": operation = WirelessUsage; break;
					case "PlanInformation": operation = PlanInformation; break;
					case "TicketSave": operation = TicketSave; break;
					default: throw new InvalidDataException("unknown action \"" + action + "\"");
				}
				XElement body = XDocument.Load(context.Request.InputStream).Root.Element(ns_s + "Body");
				XElement op = body == null ? null : body.Element(ns_tem + name);
				if(op == null)
					throw new InvalidDataException("no " + name + " in the body");
				content = operation(op);
			}
			catch(Exception e)
			{
				Log("500 " + (name == "" ? "-" : name) + ": " + e.Message.Replace("\n", " "));
				response.StatusCode = 500;
				response.Close();
				return;
			}
			var envelope = new XElement(ns_s + "Envelope",
				new XAttribute(XNamespace.Xmlns + "s", ns_s),
				new XElement(ns_s + "Body",
					new XElement(ns_tem + (name + "Response"),
						new XElement(ns_tem + (name + "Result"),
							new XAttribute(XNamespace.Xmlns + "a", ns_cis),
							new XAttribute(XNamespace.Xmlns + "i", ns_i),
							content))));
			byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
			response.ContentType = "text/xml; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		object[] Authenticate(XElement op)
		{
			XElement info = op.Element(ns_tem + "LoginInfo");
			string username = Need(info, ns_cis + "Username");
			string password = Need(info, ns_cis + "Password");
			XElement account = AccountOf(Line(username));
			string status = account == null ? "NONE" : (string)account.Attribute("Password") == password ? "USER_EXISTS" : "WRONG_PASSWORD";
			string error = account == null ? "USERNAME_NOT_FOUND" : "NONE";
			Log("Authenticate " + username + " " + (account == null ? error : status));
			if(status != "USER_EXISTS")
				return new object[] { C("ErrorCode", error), Nil("InetInfo"), C("IsSuccessful", false), C("Status", status) };
			return new object[]
			{
				C("ErrorCode", error),
				C("InetInfo", account.Elements("InetInfo").Select(i => C("InternetInfo",
					C("AccountId", (string)i.Attribute("AccountId")),
					C("FirstName", (string)account.Attribute("FirstName")),
					C("LastName", (string)account.Attribute("LastName")),
					C("ServiceId", (string)i.Attribute("ServiceId")),
					C("Username", (string)i.Attribute("Username")),
					C("isActive", (string)i.Attribute("isActive"))))),
				C("IsSuccessful", true),
				C("Status", status)
			};
		}

		object[] WirelessUsage(XElement op)
		{
			string type = Need(op, ns_tem + "SearchType");
			string data = Number(op, ns_tem + "SearchData").ToString();
			XElement account = null;
			if(type == "ACCOUNTID")
				account = Data.Root.Elements("Account").FirstOrDefault(a => (string)a.Attribute("Id") == data);
			else if(type == "PHONENUMBER")
				account = AccountOf(Line(data));
			Log("WirelessUsage " + type + " " + data + (account == null ? " NOT_FOUND" : " OK account=" + (string)account.Attribute("Id")));
			if(account == null)
				return new object[] { C("ErrorCode", "NOT_FOUND"), C("IsSuccessful", false) };
			DateTime now = DateTime.Now;
			int day = (int)account.Attribute("CycleStartDay");
			DateTime start = CycleStart(now.Year, now.Month, day);
			if(start > now)
				start = CycleStart(now.AddMonths(-1).Year, now.AddMonths(-1).Month, day);
			return new object[]
			{
				C("BillCycleStartDate", Date(start)),
				C("ErrorCode", "NONE"),
				C("FirstName", (string)account.Attribute("FirstName")),
				C("GroupsInfo", account.Elements("Group").Select(g => C("WirelessGroupInfo",
					Copy(g, "ExtraDataMB", "ExtraSMSNumber", "GroupId"),
					Strings("PhoneNumbers", g.Elements("Line")),
					C("PhoneNumbersInfo", g.Elements("Line").Select(l => C("PhoneInfo",
						Copy(l, "DataLimit", "DataMB", "LineId", "PhoneNumber", "SMSLimit", "SMSNumber", "VoiceLimit", "VoiceMinutes", "VoicePeakMinutes")))),
					Copy(g, "VoiceExtraPeakMinutes")))),
				C("IsSuccessful", true),
				C("LastName", (string)account.Attribute("LastName")),
				Strings("PhoneNumbers", account.Descendants("Line")),
				C("ProcessTime", Date(now))
			};
		}

		object[] PlanInformation(XElement op)
		{
			string type = Need(op, ns_tem + "planSearchType");
			string data = Number(op, ns_tem + "planSearchData").ToString();
			XElement line = type != "LINEID" ? null : Data.Root.Descendants("Line").FirstOrDefault(l => (string)l.Attribute("LineId") == data);
			XElement plan = line == null ? null : line.Element("Plan");
			Log("PlanInformation " + type + " " + data + (line == null ? " NOT_FOUND" : " OK plan=" + (plan == null ? "nil" : "\"" + (string)plan.Attribute("Description") + "\"")));
			if(line == null)
				return new object[] { C("ErrorCode", "NOT_FOUND"), C("IsSuccessful", false) };
			return new object[]
			{
				C("AccountId", (string)AccountOf(line).Attribute("Id")),
				C("ErrorCode", "NONE"),
				C("IsSuccessful", true),
				C("LineId", data),
				plan == null ? Nil("Plan") : C("Plan", Copy(plan, "Description", "ProductId", "ServiceType", "TermPrice")),
				plan == null ? Nil("features") : C("features", plan.Elements("Feature").Select(f => C("FeatureInfo", Copy(f, "Description", "Status"))))
			};
		}

		object[] TicketSave(XElement op)
		{
			var ticket = new Ticket
			{
				TypeId = (int)Number(op, ns_tem + "tickettypeid"),
				Subject = Need(op, ns_tem + "subject"),
				Note = Need(op, ns_tem + "note"),
				AccountId = (int)Number(op, ns_tem + "accountid"),
				PhoneNumber = Need(op, ns_tem + "PhoneNumber")
			};
			bool known = Data.Root.Elements("Account").Any(a => (string)a.Attribute("Id") == ticket.AccountId.ToString()) || Line(ticket.PhoneNumber) != null;
			if(known)
			{
				lock(Tickets)
				{
					ticket.Number = Tickets.Count + 1;
					Tickets.Add(ticket);
				}
			}
			Log("TicketSave " + (known ? ticket.Number.ToString() : "NOT_FOUND") + " type=" + ticket.TypeId + " account=" + ticket.AccountId + " phone=" + ticket.PhoneNumber + " note=\"" + ticket.Note.Replace("\r", "").Replace("\n", "\\n") + "\"");
			if(!known)
				return new object[] { C("ErrorCode", "NOT_FOUND"), C("IsSuccessful", false) };
			return new object[] { C("ErrorCode", "NONE"), C("IsSuccessful", true), C("SaveTicketNumber", ticket.Number) };
		}

		XElement Line(string number)
		{
			return Data.Root.Descendants("Line").FirstOrDefault(l => (string)l.Attribute("PhoneNumber") == number);
		}

		static XElement AccountOf(XElement line)
		{
			return line == null ? null : line.Ancestors("Account").FirstOrDefault();
		}

		static DateTime CycleStart(int year, int month, int day)
		{
			return new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month)));
		}

		static string Date(DateTime d)
		{
			return XmlConvert.ToString(d, XmlDateTimeSerializationMode.Local);
		}

		static string Need(XElement e, XName name)
		{
			XElement child = e == null ? null : e.Element(name);
			if(child == null)
				throw new InvalidDataException("missing " + name.LocalName);
			return child.Value;
		}

		static long Number(XElement e, XName name)
		{
			long n;
			if(!long.TryParse(Need(e, name), out n))
				throw new InvalidDataException("bad " + name.LocalName);
			return n;
		}

		static XElement C(string name, params object[] content)
		{
			return new XElement(ns_cis + name, content);
		}

		static XElement Nil(string name)
		{
			return new XElement(ns_cis + name, new XAttribute(ns_i + "nil", "true"));
		}

		// The attributes as elements; one the data leaves out is left out of the answer too.
		static IEnumerable<XElement> Copy(XElement from, params string[] names)
		{
			return names.Where(n => from.Attribute(n) != null).Select(n => C(n, (string)from.Attribute(n)));
		}

		static XElement Strings(string name, IEnumerable<XElement> lines)
		{
			return new XElement(ns_cis + name, new XAttribute(XNamespace.Xmlns + "b", ns_array),
				lines.Select(l => new XElement(ns_array + "string", (string)l.Attribute("PhoneNumber"))));
		}
	}
}
