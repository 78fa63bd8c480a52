/*
 * Turns a plan information reply from XML into read-only objects. PlanInformationResult reads the
 * line's identifiers, begin date and status. It then builds a PlanInformation from the Plan
 * element and a FeatureInfo for each FeatureInfo element under features. FeatureInfo reuses
 * PlanInformation's parsing and adds a Status. Each scalar is parsed by a TryParse that writes
 * straight into its field, so a missing element or unparseable text leaves 0, DateTime.MinValue or
 * the enum's zero value.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace DorroTec.WirelessService
{
	public class PlanInformationResult : Result
	{
		private PlanInformationErrorCode errorCode;
		private int accountId;
		private int lineId;
		private int packageId;
		private int planId;
		private readonly DateTime beginDate;
		private PlanStatus planStatus;
		private readonly PlanInformation plan;
		private readonly IEnumerable<FeatureInfo> features;
		public PlanInformationErrorCode ErrorCode { get { return this.errorCode; } }
		public DateTime BeginDate { get { return this.beginDate; } }
		public int AccountId { get { return this.accountId; } }
		public int LineId { get { return this.lineId; } }
		public int PackageId { get { return this.packageId; } }
		public int PlanId { get { return this.planId; } }
		public PlanStatus PlanStatus { get { return this.planStatus; } }
		public PlanInformation Plan { get { return this.plan; } }
		public IEnumerable<FeatureInfo> Features { get { return this.features; } }

		public PlanInformationResult( XContainer o ) : base( o )
		{
			var element = o.Element( ServiceClient.ns_cis + "ErrorCode" );
			if ( element != null )
				Enum.TryParse( element.Value, out this.errorCode );
			element = o.Element( ServiceClient.ns_cis + "AccountId" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.accountId );

			// DateTime.TryParse here uses the current culture's date formats.
			element = o.Element( ServiceClient.ns_cis + "BeginDate" );
			if ( element != null )
				DateTime.TryParse( element.Value, out this.beginDate );
			element = o.Element( ServiceClient.ns_cis + "LineId" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.lineId );
			element = o.Element( ServiceClient.ns_cis + "PackageId" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.packageId );
			element = o.Element( ServiceClient.ns_cis + "PlanId" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.planId );
			// Looked up as "planStatus", with a lower-case first letter unlike the other names;
			// XML element names are case-sensitive.
			element = o.Element( ServiceClient.ns_cis + "planStatus" );
			if ( element != null )
				Enum.TryParse( element.Value, out this.planStatus );
			
			element = o.Element( ServiceClient.ns_cis + "Plan" );
			// When ServiceClient.IsNullElement reports the element as null, Plan stays null;
			// features below is handled the same way.
			if ( !ServiceClient.IsNullElement( element ) )
				this.plan = new PlanInformation( element );

			element = o.Element( ServiceClient.ns_cis + "features" );
			// This is a deferred query: the Select runs each time Features is enumerated and
			// builds new FeatureInfo objects from the retained XML. Descendants also matches
			// FeatureInfo elements nested at any depth.
			if ( !ServiceClient.IsNullElement( element ) )
				this.features = element.Descendants( ServiceClient.ns_cis + "FeatureInfo" ).Select( feature => new FeatureInfo( feature ) );
		}
	}

	/// <summary>
	/// Plan or feature details. FeatureInfo uses the same constructor, so both read the same
	/// element names.
	/// </summary>
	public class PlanInformation
	{
		private readonly string description;
		private readonly string[] descriptionList;
		private readonly int productId;
		private readonly decimal termPrice;
		private PlanType planType;
		private ServiceTypes serviceType;
		public string Description { get { return this.description; } }
		public string[] DescriptionList { get { return this.descriptionList; } }
		public int ProductId { get { return this.productId; } }
		public decimal TermPrice { get { return this.termPrice; } }
		public PlanType PlanType { get { return this.planType; } }
		public ServiceTypes ServiceType { get { return this.serviceType; } }
		public PlanInformation( XContainer o )
		{
			var element = o.Element( ServiceClient.ns_cis + "Description" );
			if ( element != null )
			{
				this.description = element.Value;
				// Splits on a space-pipe-space sequence: "A | B | C" gives ["A", "B", "C"], while
				// "A|B" stays a single item. Without a Description element, both fields remain
				// null.
				this.descriptionList = System.Text.RegularExpressions.Regex.Split( this.description, " \\| " );
			}
			element = o.Element( ServiceClient.ns_cis + "ProductId" );
			if ( element != null )
				Int32.TryParse( element.Value, out this.productId );
			// Decimal.TryParse uses the current culture, so the decimal separator in the text has
			// to match that culture.
			element = o.Element( ServiceClient.ns_cis + "TermPrice" );
			if ( element != null )
				Decimal.TryParse( element.Value, out this.termPrice );
			element = o.Element( ServiceClient.ns_cis + "PlanType" );
			if ( element != null )
				Enum.TryParse( element.Value, out this.planType );
			element = o.Element( ServiceClient.ns_cis + "ServiceType" );
			if ( element != null )
				Enum.TryParse( element.Value, out this.serviceType );
		}
	}

	/// <summary>
	/// Feature entry: the PlanInformation fields read from the same element, plus Status, which is
	/// parsed after the base constructor has run.
	/// </summary>
	public class FeatureInfo : PlanInformation
	{
		private ItemStatus status;
		public ItemStatus Status { get { return this.status; } }
		public FeatureInfo( XContainer o )
			: base( o )
		{
			var element = o.Element( ServiceClient.ns_cis + "Status" );
			if ( element != null )
				Enum.TryParse( element.Value, out this.status );
		}
	}
}
