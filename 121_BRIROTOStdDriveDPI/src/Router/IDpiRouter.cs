/*
 * Typed view of a router module. Each network setting or status is its own value object whose
 * Owner points back here, while the descriptor, instance count, text and address limits are plain
 * properties. ForceUpdate refreshes the values, and FireDataRead raises the read event for a
 * single datum.
 */
using System;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Errors;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router 
{
	/// <summary>
    /// Interface definition for communicating with and parsing of the Router Module in the form of a strongly typed object.
    /// </summary> 
	[GuidAttribute("87845762-FB32-44dd-8335-DAC850329735")]
	public interface IDpiRouter 
		: IDpiModuleData, IModuleData, IEventSource
	{
		/// <summary>Raises the data-read event for one value of the router.</summary>
		void FireDataRead(DataChangingDatum datum);

		IDpiNetworkNodeAddress           NetworkNodeAddress   { get; }
		IDpiNetworkStatusBits            NetworkStatus        { get; }
		IDpiGatewayAddress               GatewayAddress       { get; }
		IDpiNetworkMask                  NetworkMask          { get; }
		IDpiBootPEnable                  BootPEnable          { get; }
		/// <summary>
		/// This is a plain flag, unlike DHCPEnable, which is a value object carrying the raw byte
		/// setting.
		/// </summary>
		bool							 DHCPOnly             { get; }
		IDpiDHCPEnable                   DHCPEnable           { get; }
		IDpiSwitchesActive               SwitchesActive       { get; }
		/// <summary>
		/// It has the same enum type as the descriptor argument of the translator's address reads,
		/// and SizeOfNetworkNodeAddress matches their dataSize byte.
		/// </summary>
		DpiNetworkDescriptorOptions      NetworkDescriptor    { get; }
		UInt16                           NumberOfInstances    { get; }
		String                           NetworkText          { get; }
		byte                             SizeOfNetworkNodeAddress { get; }
		DpiRouterNodeAddress             MinNodeAddress       { get; }
		DpiRouterNodeAddress             MaxNodeAddress       { get; }
		void                             ForceUpdate();
		Boolean                          Supported            { get; }
		IDpiParameterInstance            NetAddressConfigParameter { get; }
		IDpiParameterInstance            NetAddressActualParameter { get; }
		/// <summary>
		/// The new modifier hides any member of the same name inherited from the base interfaces,
		/// so access through IDpiRouter yields a NetworkType.
		/// </summary>
		new NetworkType                  Network              { get; }
	}
	
}
