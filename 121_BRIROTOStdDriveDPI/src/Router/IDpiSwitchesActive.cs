/*
 * Read-only byte that reports a router's switch state, with change notice and Owner.
 */
using System;
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiSwitchesActive
		:
			IReadableValue<Byte>, 
			IChangingValue<Byte>, 
			IChangingValue, IUpdateValue
	{
		IDpiRouter Owner { get; }
	}
}
