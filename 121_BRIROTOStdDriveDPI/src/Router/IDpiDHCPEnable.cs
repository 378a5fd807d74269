/*
 * Router DHCP setting held as a raw byte rather than an enum; it is readable, writable and
 * change-notifying, and Owner gives its router.
 */
using System;
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiDHCPEnable
		:
			IReadableValue<Byte>, 
			IChangingValue<Byte>, 
			IWritableValue<Byte>, 
			IConfigValue, 
			IChangingValue, IUpdateValue
	{
		IDpiRouter Owner { get; }
	}
}
