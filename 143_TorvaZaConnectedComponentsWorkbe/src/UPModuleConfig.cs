/*
 * Holds the module ID, vendor ID and revision stored for one plug-in module, writes and reads them
 * as three 16-bit values, and finds the module description they refer to. GetUPModule searches in
 * order: the SuperTDB catalog, then the I/O module manager taken from the application's service
 * provider, and finally a placeholder with the unknown-module name. FormatUPModule turns a manager
 * module into a UPModule, or into a UPIOModule with channel counts and default configuration when
 * its ID is an I/O module ID.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
	using System;
	using System.ComponentModel;
	using SELDALOR.Micro800.Globalization;
	using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
	using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
	using TorvaZa.ConnectedComponentsWorkbench.Utilities;

	[Serializable]
	public class UPModuleConfig : IPacketElement
	{
		private ushort moduleID_;

		[TypeConverter( typeof( HexTypeConverter ) )]
		public ushort ModuleID
		{
			get
			{
				return moduleID_;
			}
			set
			{
				// Only a real change runs the logic below; assigning UInt16.MaxValue also clears
				// VendorID and Revision to 0.
				if( moduleID_ != value )
				{
					moduleID_ = value;
					if( moduleID_ == UInt16.MaxValue )
					{
						this.VendorID = 0;
						this.Revision = 0;
					}
				}
			}
		}

		[TypeConverter( typeof( HexTypeConverter ) )]
		public ushort VendorID { get; set; }

		[TypeConverter( typeof( HexTypeConverter ) )]
		public ushort Revision { get; set; }

		/// <summary>
		/// The lookup runs on every read. It returns null when ModuleID is not a plug-in module ID,
		/// or when the module found is not a UPModule, because of the as cast.
		/// </summary>
		public virtual IUPModule UPModule
		{
			get
			{
				var upModule = GetUPModule( VendorID, ModuleID, Revision ) as UPModule;
				return upModule;
			}
		}

		#region Private operations

		/// <summary>
		/// Asks the I/O module manager for the module; its error message is discarded, and null is
		/// returned when nothing is found.
		/// </summary>
		private static IUPModule GetUPModuleObjFromMsp(ushort vendorID, ushort upIOPhysicalID, ushort revision)
		{
			IUPModule upModule = null;
			string strErrMsg = string.Empty;
			var ioModule = GetIOModule(vendorID, upIOPhysicalID, revision, out strErrMsg);
			if (ioModule != null)
			{
				upModule = FormatUPModule(ioModule);
			}
			return upModule;
		}

		/// <summary>
		/// Returns null when SuperTDB does not support the triple. When the module is supported but
		/// fails IsValidUPModuleForFWOS, a placeholder is returned, which ends the caller's search.
		/// </summary>
		private static IUPModule GetUPModuleObjFromSuperTdb(ushort vendorID, ushort upIOPhysicalID, ushort revision)
		{
			IUPModule upModule = null;
 
    		if (SuperTDB.Instance.IsSupportedUPM(vendorID, upIOPhysicalID, revision) == true)
			{
				if (SuperTDB.Instance.IsValidUPModuleForFWOS(vendorID, upIOPhysicalID, revision) == true)
				{
					upModule = SuperTDB.Instance.GetUPModule(vendorID, upIOPhysicalID, revision);
				}
				else
				{
					upModule = CreateUnknownUPModule(vendorID, upIOPhysicalID, revision);
				}
			}

			return upModule;
		}

		/// <summary>
		/// The placeholder is a UPIOModule for I/O module IDs and a plain UPModule for any other
		/// ID.
		/// </summary>
		private static IUPModule CreateUnknownUPModule( ushort vendorID, ushort upPhysicalID, ushort revision )
		{
			if(PPICDConstants.IsUPIO(upPhysicalID))
			{
				return CreateUnknownUPModule<UPIOModule>( vendorID, upPhysicalID, revision );
			}

			return CreateUnknownUPModule<UPModule>( vendorID, upPhysicalID, revision );
		}

		/// <summary>
		/// Builds a module with the unknown-module name from resources, the given IDs and revision,
		/// and firmware revision 0.1; it never returns null.
		/// </summary>
		private static IUPModule CreateUnknownUPModule<T>( ushort vendorID, ushort upPhysicalID, ushort revision )
			where T : UPModule, new()
		{
			T result = new T();
			result.Name = PresentationAndUIRes.UPM2080Unknown;
			result.PhysicalID = upPhysicalID;
			result.VendorID = vendorID;
			result.ModuleRev = revision;
			result.FWOSRevision = new MajorMinorRevision( "0.1" );

			return result;
		}
		#endregion Private operations

		#region Public operations

		/// <summary>
		/// Writes ModuleID, VendorID and Revision in that order; FromPacket reads them back in the
		/// same order.
		/// </summary>
		public void ToPacket(OptimusWriter writer)
		{
			writer.Add(ModuleID);
			writer.Add(VendorID);
			writer.Add(Revision);
		}

		public void FromPacket(OptimusReader reader)
		{
			// ModuleID is set first, so when it becomes UInt16.MaxValue, the clearing done by its
			// setter is overwritten by the vendor and revision read next.
			ModuleID = reader.ReadUInt16();
			VendorID = reader.ReadUInt16();
			Revision = reader.ReadUInt16();
		}

		#endregion

		#region System.Object Overrides

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// Equality depends only on the three stored values.
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as UPModuleConfig;
			if (other == null)
			{
				return false;
			}

			return
				this.ModuleID == other.ModuleID &&
				this.VendorID == other.VendorID &&
				this.Revision == other.Revision;
		}
		#endregion

		/// <summary>
		/// Fetches the module keeper from the application's service provider on every call; errMsg
		/// carries the manager's message back to the caller.
		/// </summary>
		public static SELDALOR.IOFramework.IIOModule GetIOModule( ushort vendorID, ushort upIOPhysicalID, ushort revision, out string errMsg )
		{
			var ioModuleKeeper = CCWSingletons.CCWSingleton.Instance.GetServiceProvider( CCWSingletons.CCWSingleton.Provider_IOModuleKeeper ) as SELDALOR.IOFramework.IModuleKeeper;
			var ioModuleMgr = ioModuleKeeper.IOModuleMgr;

			var module = ioModuleMgr.GetIOModule( vendorID, upIOPhysicalID, revision, out errMsg );

			return module;
		}

		/// <summary>
		/// Finds a module by product type, product code and series revision instead of by the
		/// plug-in ID, and passes null as the manager's first argument.
		/// </summary>
		public static SELDALOR.IOFramework.IIOModule GetIOModule( ushort venderID, ushort productType, ushort productCode, ushort seriesRevision )
		{
			var ioModuleKeeper = CCWSingletons.CCWSingleton.Instance.GetServiceProvider( CCWSingletons.CCWSingleton.Provider_IOModuleKeeper ) as SELDALOR.IOFramework.IModuleKeeper;
			var ioModuleMgr = ioModuleKeeper.IOModuleMgr;

			var module = ioModuleMgr.GetIOModule(null, venderID, productType, productCode, seriesRevision );

			return module;
		}

		public static UPModule FormatUPModule( SELDALOR.IOFramework.IIOModule module )
		{
			if( module == null )
			{
				throw new ArgumentNullException( "Parameter of module is null!" );
			}
			// The module's plug-in ID decides the class: I/O module IDs get a UPIOModule.
			var moduleID = module.UpModuleID.Value;

			UPModule upModule = null;
			if( PPICDConstants.IsUPIO( moduleID ) )
			{
				upModule = new UPIOModule();
			}
			else
			{
				upModule = new UPModule();
			}
			upModule.Name = module.CatalogName;
			upModule.VendorID = module.VendorID;
			upModule.ProductType = module.ProductType;
			upModule.ProductCode = module.ProductCode;
			upModule.ModuleRev = module.ModuleRevision;
			upModule.PhysicalID = moduleID;
			// Only the major and minor parts of the minimum firmware version are kept.
			upModule.FWOSRevision = new MajorMinorRevision((ushort)module.MinFWOSVersion.MajorRevision,(ushort)module.MinFWOSVersion.MinorRevision);

			if (upModule is UPIOModule)
			{
				UPIOModule iomodule = upModule as UPIOModule;
				iomodule.NumInputChan = module.InputDataCount;
				iomodule.NumOutputChan = module.OutputDataCount;
				iomodule.NumInputConfigChan = module.NumOfInputs;
				iomodule.NumOutputConfigChan = module.NumOfOutputs;
				iomodule.NumOfConfigByte = module.NumOfConfigData;
				// The default configuration bytes are fetched by a fixed configuration item key
				// and copied into a new list.
				iomodule.DefConfData = new System.Collections.Generic.List<byte>((byte[])module.DataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED"));

				iomodule.UISupport = module.UISupport;
				// The type is analog when the Category value has the bit worth 4 set, and digital
				// otherwise.
				iomodule.Type = ((int)(module.Category) & 4) != 0 ? eUPIOAnalogDigital.Analog : eUPIOAnalogDigital.Digital;
			}

			return upModule;
		}

		/// <summary>
		/// Returns null only for IDs that fail IsUPModule. For any other ID, the search ends at
		/// worst with a placeholder, so a module is always returned.
		/// </summary>
		public static IUPModule GetUPModule(ushort vendorID, ushort upIOPhysicalID, ushort revision)
		{
			if(PPICDConstants.IsUPModule(upIOPhysicalID) == false)
			{
				return null;
			}
			IUPModule resUPMod = GetUPModuleObjFromSuperTdb( vendorID, upIOPhysicalID, revision );
			if(resUPMod != null)
			{
				return resUPMod;
			}
			resUPMod = GetUPModuleObjFromMsp( vendorID, upIOPhysicalID, revision );
			if (resUPMod != null)
			{
				return resUPMod;
			}
			resUPMod = CreateUnknownUPModule( vendorID, upIOPhysicalID, revision );
			return resUPMod;
		}
	}
}
