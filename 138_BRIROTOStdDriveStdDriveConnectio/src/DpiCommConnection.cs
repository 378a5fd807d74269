/*
 * Builds a module identifier for a drive reached over a communication link. Initialize stores the
 * connection, and each read step hands it to a new translator, so Initialize must run before
 * CreateSampleId. CreateSampleId reads the processor type. Depending on that type, it either reads
 * the ports and asks for an ID, or reads the brand and builds a DpiId from it. A failed read
 * returns its ResultInfo wrapped in the response.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.StdDrive.StdDriveConnections
{
	public class DpiCommConnection : CommIdCreator
	{
		/// <summary>
		/// Set only by Initialize and used by every translator created here; a clone leaves it null
		/// until Initialize is called on the clone.
		/// </summary>
		private BRIROTO.Comm.CommConnection m_commConnection;

		// ============================================================================
		public DpiCommConnection()
		{
		}

		// ============================================================================

		// Overridable
		public override Guid PrimaryConnectionType
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return typeof(BRIROTO.Comm.Message.DpiMessage).GUID; }
		}

		// ============================================================================
		public override ResponseMessage<ModuleId> CreateSampleId()
		{
			DsiNodeDpiTranslator dpiTrans = new DsiNodeDpiTranslator();
			dpiTrans.Initialize(m_commConnection, null, null);
			ResponseMessage<RaStdDrvProcessorTypes> responseProType = dpiTrans.GetProcessorType();
			if (!responseProType.ResultInfo.IsSuccess)
				return new BRIROTO.BasicObjects.ResponseMessage<ModuleId>(responseProType);

			// The processor type decides the path: the first group goes through port lookup, the
			// second through a brand read.
			switch (responseProType.ResponseData)
			{
				case RaStdDrvProcessorTypes.C24: 
				case RaStdDrvProcessorTypes.L30E: 
				case RaStdDrvProcessorTypes.Unknown153: 
					return CreateDsiId();
					
				case RaStdDrvProcessorTypes.AT3: 
				case RaStdDrvProcessorTypes.AT10: 
				case RaStdDrvProcessorTypes.T60HP:
				case RaStdDrvProcessorTypes.L20HP:
					return CreateDpiId();

				case RaStdDrvProcessorTypes.Unknown108:
				case RaStdDrvProcessorTypes.Unknown127:
				case RaStdDrvProcessorTypes.Unknown135:
				// The listed Unknown types and any value not named above fall through to a generic
				// error response.
				default:
					return new BRIROTO.BasicObjects.ResponseMessage<ModuleId>(new ResultInfo(new ResultInfoErrorText()));
			}
		}

		// ============================================================================
		protected override InitialIdCreator CloneWithoutData()
		{
			// No connection is copied, so the clone needs its own Initialize call.
			DpiCommConnection clone = new DpiCommConnection();
			return clone;
		}

		// ============================================================================
		public override void Initialize(BRIROTO.Comm.CommConnection comm)
		{
			m_commConnection = comm;
		}

		// ============================================================================
		private ResponseMessage<ModuleId> CreateDpiId()
		{
			DpiNodeDpiTranslator trans = new DpiNodeDpiTranslator();
			trans.Initialize(m_commConnection, null, null);
			ResponseMessage<RaStdDrvBrandCode> readBrand = trans.ReadBrand(0, false);
			if (!readBrand.ResultInfo.IsSuccess)
			{
				return new BRIROTO.BasicObjects.ResponseMessage<ModuleId>(readBrand.ResultInfo);
			}

			// The brand is the only field read from the drive; the version, manufacturer and model
			// values are fixed.
			return new ResponseMessage<ModuleId>(
				new DpiId(
					ElnoVan.Math2.Version0, //protocolVer
					readBrand.ResponseData,
					1,
					0, //mfgID
					0, // Drive model
					ElnoVan.Math2.Version0
				), 
				DateTime.UtcNow);
		}

		// ============================================================================
		private ResponseMessage<ModuleId> CreateDsiId()
		{
			DsiNodeDpiTranslator trans = new DsiNodeDpiTranslator();
			trans.Initialize(m_commConnection, null, null);

			ResponseMessage<System.Collections.Generic.List<byte>> ports = trans.GetPorts();
			if (!ports.ResultInfo.IsSuccess)
				return new ResponseMessage<ModuleId>(ports);

			ResponseMessage<ModuleId> hostId;

			// Port 5 is used when listed, otherwise port 0; for example, ports {0, 2, 5} lead to
			// GetID(5).
			if (ports.ResponseData.Contains(5))
				hostId = trans.GetID(5);
			else
				hostId = trans.GetID(0);

			// Both branches return hostId, so a failed lookup reaches the caller unchanged.
			if (!hostId.ResultInfo.IsSuccess)
			{
				return hostId;
			}

			return hostId;
		}
    }
}
