/*
 * Parses a usage reply: after the base reads success and message, it reads an error code, two
 * dates, the subscriber's names, group entries and phone numbers from the same element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DorroTec.WirelessService
{
	public class WirelessUsageResult : Result
	{
		WirelessUsageErrorCode errorCode;
		public WirelessUsageErrorCode ErrorCode { get { return errorCode; } }
		readonly DateTime billCycleStartDate;
		public DateTime BillCycleStartDate { get { return billCycleStartDate; } }
		public string FirstName { get; private set; }
		public string LastName { get; private set; }
		readonly DateTime processTime;
		public DateTime ProcessTime { get { return processTime; } }
		public IEnumerable<WirelessGroupInfo> GroupsInfo { get; private set; }
		public string[] PhoneNumbers { get; private set; }

		public WirelessUsageResult(XContainer o) : base(o)
		{
			XElement errorCode = o.Element(ServiceClient.ns_cis + "ErrorCode");
			if(errorCode != null)
				Enum.TryParse(errorCode.Value, out this.errorCode);
			XElement billCycleStartDate = o.Element(ServiceClient.ns_cis + "BillCycleStartDate");
			if(billCycleStartDate != null)
				DateTime.TryParse(billCycleStartDate.Value, out this.billCycleStartDate);
			XElement processTime = o.Element(ServiceClient.ns_cis + "ProcessTime");
			if(processTime != null)
				DateTime.TryParse(processTime.Value, out this.processTime);
			XElement firstName = o.Element(ServiceClient.ns_cis + "FirstName");
			if(firstName != null)
				this.FirstName = firstName.Value;
			XElement lastName = o.Element(ServiceClient.ns_cis + "LastName");
			if(lastName != null)
				this.LastName = lastName.Value;
			XElement groupsInfo = o.Element(ServiceClient.ns_cis + "GroupsInfo");
			// GroupsInfo is a deferred query: WirelessGroupInfo objects are built anew each time
			// it is enumerated, and it stays null when the GroupsInfo element is absent.
			if(groupsInfo != null)
				this.GroupsInfo =
					from groupinfo in groupsInfo.Descendants(ServiceClient.ns_cis + "WirelessGroupInfo")
						select new WirelessGroupInfo(groupinfo);
			XElement phonenumbers = o.Element(ServiceClient.ns_cis + "PhoneNumbers");
			// A missing PhoneNumbers element, or one marked xsi:nil, leaves PhoneNumbers null;
			// otherwise each array string child gives one number, in document order.
			if(!ServiceClient.IsNullElement(phonenumbers))
			{
				var numbers = phonenumbers.Descendants(ServiceClient.ns_array + "string").Select(phonenumber => phonenumber.Value);
				this.PhoneNumbers = ServiceCaller.ToArray(numbers);
			}
		}
	}
}
