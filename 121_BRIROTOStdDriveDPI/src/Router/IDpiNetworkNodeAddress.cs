/*
 * Router node address as a DpiRouterNodeAddress that can be read, written and watched for change;
 * Owner returns the router that holds it.
 */
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiNetworkNodeAddress
		: 
			IReadableValue<DpiRouterNodeAddress>, 
			IChangingValue<DpiRouterNodeAddress>, 
			IWritableValue<DpiRouterNodeAddress>, 
			IConfigValue, 
			IChangingValue, IUpdateValue
	{
		IDpiRouter Owner { get; }
	}
}
