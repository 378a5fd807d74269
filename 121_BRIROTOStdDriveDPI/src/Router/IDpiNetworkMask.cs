/*
 * Router network mask as a readable, writable, change-notifying DpiRouterNodeAddress, tied to its
 * router through Owner.
 */
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiNetworkMask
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
