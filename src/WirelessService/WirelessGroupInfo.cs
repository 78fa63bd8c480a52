/*
 * Maps a wireless group reply from XML to read-only data: the group id, the extra voice, data and
 * SMS amounts, the group's phone numbers, and a PhoneInfo per line. Each field is read only when
 * its element exists, and numbers and flags go through TryParse straight into the field, so absent
 * or unparseable values become 0 or false. GroupId instead stays null unless its text parses.
 * PhoneNumbers is turned into an array through ServiceCaller.ToArray, while PhoneNumbersInfo is a
 * deferred query that builds fresh PhoneInfo objects on each enumeration.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace DorroTec.WirelessService
{
	public class WirelessGroupInfo
	{
		/// <summary>
		/// Null means there was no parsable GroupId, while the other counts fall back to 0.
		/// </summary>
		private readonly int? groupId;
		private readonly int voiceExtraPeakMinutes;
		private readonly int extraDataMB;
		private readonly int extraSMSNumber;
		public int? GroupId { get { return this.groupId; } }
		public int VoiceExtraPeakMinutes { get { return this.voiceExtraPeakMinutes; } }
		public int ExtraDataMB { get { return this.extraDataMB; } }
		public int ExtraSMSNumber { get { return this.extraSMSNumber; } }
		public IEnumerable<PhoneInfo> PhoneNumbersInfo { get; private set; }
		public string[] PhoneNumbers { get; private set; }
		
		public WirelessGroupInfo( XContainer o )
		{
			{
				var element = o.Element( ServiceClient.ns_cis + "GroupId" );
				if ( element != null &&
				     element.Value != null )
				{
					int id;
					// Assigned only on success, so text such as "abc", or a value above
					// Int32.MaxValue, leaves the id null rather than 0.
					if ( Int32.TryParse( element.Value, out id ) )
						this.groupId = id;
				}
			}

			var extraElement = o.Element( ServiceClient.ns_cis + "VoiceExtraPeakMinutes" );
			if ( extraElement != null )
				Int32.TryParse( extraElement.Value, out this.voiceExtraPeakMinutes );
			extraElement = o.Element(  ServiceClient.ns_cis + "ExtraDataMB" );
			if ( extraElement != null )
				Int32.TryParse( extraElement.Value, out this.extraDataMB );
			extraElement = o.Element(  ServiceClient.ns_cis + "ExtraSMSNumber" );
			if ( extraElement != null )
				Int32.TryParse( extraElement.Value, out this.extraSMSNumber );

			var phoneNumbersElement = o.Element( ServiceClient.ns_cis + "PhoneNumbers" );
			if ( !ServiceClient.IsNullElement( phoneNumbersElement ) )
			{
				// Collects every "string" element in the ns_array namespace at any depth under
				// PhoneNumbers, in document order.
				var numbers = phoneNumbersElement.Descendants( ServiceClient.ns_array + "string" ).Select( phonenumber => phonenumber.Value );
				this.PhoneNumbers = ServiceCaller.ToArray( numbers );
			}

			phoneNumbersElement = o.Element( ServiceClient.ns_cis + "PhoneNumbersInfo" );
			// Only presence is tested here. An absent element leaves the property null, and an
			// element with no PhoneInfo children gives an empty sequence.
			if ( phoneNumbersElement != null )
				this.PhoneNumbersInfo = phoneNumbersElement.Descendants( ServiceClient.ns_cis + "PhoneInfo" ).Select( phoneinfo => new PhoneInfo( phoneinfo ) );
		}
	}
	
	/// <summary>
	/// Usage figures for one line. Counts and flags are parsed with TryParse, while the four limits
	/// are kept as the raw element text rather than as numbers.
	/// </summary>
	public class PhoneInfo
	{
		private readonly int lineId;
		private readonly string phoneNumber;
		private readonly bool inFamily;
		private readonly long voiceMinutes;
		private readonly long voicePeakMinutes;
		private readonly int smsNumber;
		private readonly int unitsTotal;
		private readonly int dataMB;
		private readonly string voiceLimit;
		private readonly string smsLimit;
		private readonly string unitsLimit;
		private readonly string dataLimit;
		private readonly bool premiumSMS;
		private readonly int premiumServices;
		public int LineId { get { return this.lineId; } }
		public string PhoneNumber { get { return this.phoneNumber; } }
		public bool InFamily { get { return this.inFamily; } }
		public long VoiceMinutes { get { return this.voiceMinutes; } }
		public long VoicePeakMinutes { get { return this.voicePeakMinutes; } }
		public string VoiceLimit { get { return voiceLimit; } }
		public int SMSNumber { get { return this.smsNumber; } }
		public string SMSLimit { get { return smsLimit; } }
		public int DataMB { get { return this.dataMB; } }
		public string DataLimit { get { return dataLimit; } }
		public int UnitsTotal { get { return this.unitsTotal; } }
		public string UnitsLimit { get { return unitsLimit; } }
		public bool PremiumSMS { get { return premiumSMS; } }
		public int PremiumServices { get { return premiumServices; } }
		
		public PhoneInfo( XContainer o )
		{
			var element = o.Element( ServiceClient.ns_cis + "LineId" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.lineId );
			element = o.Element( ServiceClient.ns_cis + "PhoneNumber" );
			if ( element != null )
				this.phoneNumber = element.Value;
			// Boolean.TryParse accepts "true" or "false" in any letter case and with surrounding
			// whitespace; "1" or "0" fail and leave false.
			element = o.Element( ServiceClient.ns_cis + "InFamily" );
			if ( element != null )
				Boolean.TryParse( element.Value, out this.inFamily );
			
			// The voice minute totals are long, so a value such as 3000000000 parses here but
			// would fail in the int fields.
			element = o.Element( ServiceClient.ns_cis + "VoiceMinutes" );
			if ( element != null )
				Int64.TryParse( element.Value, out this.voiceMinutes );
			element = o.Element( ServiceClient.ns_cis + "VoicePeakMinutes" );
			if ( element != null )
				Int64.TryParse( element.Value, out this.voicePeakMinutes );
			element = o.Element( ServiceClient.ns_cis + "VoiceLimit" );
			if ( element != null )
				voiceLimit = element.Value;
			
			element = o.Element( ServiceClient.ns_cis + "SMSNumber" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.smsNumber );
			element = o.Element( ServiceClient.ns_cis + "SMSLimit" );
			if ( element != null )
				smsLimit = element.Value;

			// unitsTotal and unitsLimit are filled from the MinutesAndTextMessages and
			// MinutesAndTextLimit elements.
			element = o.Element( ServiceClient.ns_cis + "MinutesAndTextMessages" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.unitsTotal );
			element = o.Element( ServiceClient.ns_cis + "MinutesAndTextLimit" );
			if ( element != null )
				unitsLimit = element.Value;
			
			element = o.Element( ServiceClient.ns_cis + "DataMB" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.dataMB );
			element = o.Element( ServiceClient.ns_cis + "DataLimit" );
			if ( element != null )
				dataLimit = element.Value;

			element = o.Element( ServiceClient.ns_cis + "PremiumSMS" );
			if ( element != null )
				Boolean.TryParse( element.Value, out this.premiumSMS );
			element = o.Element( ServiceClient.ns_cis + "PremiumServices" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.premiumServices );
		}
	}
}
