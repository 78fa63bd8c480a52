/*
 * Holds one account entry read from an InternetInfo element: credentials, active flag, names,
 * service type and account id, each taken from a child element in the data-contract namespace.
 */
using System;
using System.Xml.Linq;

namespace DorroTec.WirelessService
{
	public class InternetInfo
	{
		string username;
		public string Username { get { return username; } }
		string password;
		public string Password { get { return password; } }
		bool _isActive;
		public bool isActive { get { return _isActive; } }
		string firstName;
		public string FirstName { get { return firstName; } }
		string lastName;
		public string LastName { get { return lastName; } }
		ServiceTypes serviceId;
		public ServiceTypes ServiceId { get { return serviceId; } }
		int accountId;
		public int AccountId { get { return accountId; } }

		public InternetInfo(XContainer o)
		{
			XElement username = o.Element(ServiceClient.ns_cis + "Username");
			if(username != null)
				this.username = username.Value;
			XElement password = o.Element(ServiceClient.ns_cis + "Password");
			if(password != null)
				this.password = password.Value;
			// Matched by the exact name "isActive"; a missing element or text that bool.TryParse
			// rejects leaves the flag false.
			XElement isActive = o.Element(ServiceClient.ns_cis + "isActive");
			if(isActive != null)
				bool.TryParse(isActive.Value, out this._isActive);
			XElement firstName = o.Element(ServiceClient.ns_cis + "FirstName");
			if(firstName != null)
				this.firstName = firstName.Value;
			XElement lastName = o.Element(ServiceClient.ns_cis + "LastName");
			if(lastName != null)
				this.lastName = lastName.Value;
			XElement serviceId = o.Element(ServiceClient.ns_cis + "ServiceId");
			// On a failed parse Enum.TryParse sets serviceId to the enum's default value.
			if(serviceId != null)
				Enum.TryParse(serviceId.Value, out this.serviceId);
			XElement accountId = o.Element(ServiceClient.ns_cis + "AccountId");
			// An absent or non-numeric AccountId leaves 0, so 0 cannot be told apart from a
			// missing value.
			if(accountId != null)
				int.TryParse(accountId.Value, out this.accountId);
		}
	}
}
