/*
 * Read-only router status flags with change notice and an Owner link.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiNetworkStatusBits
		: 
			IReadableValue<DpiNetworkStatusOptions>,
			IChangingValue<DpiNetworkStatusOptions>,			 
			IChangingValue, IUpdateValue
	{
		IDpiRouter Owner { get; }
	}
}
