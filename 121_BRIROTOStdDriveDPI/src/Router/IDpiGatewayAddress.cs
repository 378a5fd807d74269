/*
 * Router gateway address as a DpiRouterNodeAddress that can be read, written and watched for
 * change, with Owner pointing to its router.
 */
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiGatewayAddress
		: 
			IReadableValue<DpiRouterNodeAddress>, 
			IChangingValue<DpiRouterNodeAddress>, 
			IWritableValue<DpiRouterNodeAddress>, 
			IConfigValue, 
			IChangingValue, 
			IUpdateValue
	{
		IDpiRouter Owner { get; }
	}
}
