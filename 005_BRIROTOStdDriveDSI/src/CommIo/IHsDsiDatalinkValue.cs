/*
 * One datalink value of a host I/O class, read as DatalinkValueInfo and written as a ushort, with
 * lookups of legal values, full value info and the matching parameter.
 */
using System.Collections.Generic;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.CommIo
{
	public interface IHsDsiDatalinkValue : IReadableValue<DatalinkValueInfo>, IWritableValue<ushort>
	{

		IHsDsiHostIoClass Owner
		{
			get;
		}

		List<DatalinkValueInfo> GetLegalValues();
		DatalinkValueInfo GetFullValue(ushort value);
		DatalinkValueInfo GetFullValue(int value);

		IDsiParameterItem Parameter
		{
			get;
		}

		IDsiParameterItem GetParameter(ushort datalinkValue);

		bool IsToDriveDatalink
		{
			get;
		}

	} 
} 
