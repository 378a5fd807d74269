/*
 * Read-only router capability flags: there is no writable contract, only reading and change
 * notice, plus Owner.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiNetworkDescriptorBits
		: 
			IReadableValue<DpiNetworkDescriptorOptions>,
			IChangingValue<DpiNetworkDescriptorOptions>, 
			IChangingValue, IUpdateValue
	{
		IDpiRouter Owner { get; }
	}
}
