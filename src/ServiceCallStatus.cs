/*
 * Shared types: status values for service calls, access to the current user, and two interfaces
 * that take a WirelessUsage together with an updatepage flag.
 */
using Android.Widget;
using Android.Views;
using Android.App;
using DorroTec.WirelessService;

namespace DorroTec
{
	public enum ServiceCallStatus
	{
		None,
		OK,
		Invalid,
		NetworkError,
		ServerError
	}
	
	public interface ICurrentUser
	{
		User CurrentUser { get; }
	}
	
	public interface IUsageContainer
	{
		void SetWirelessUsage( WirelessUsage wu, bool updatepage );
	}
	
	public interface IUsagePagerAdapter
	{
		void SetWirelessUsage( WirelessUsage wu, bool updatepage );
	}
}
