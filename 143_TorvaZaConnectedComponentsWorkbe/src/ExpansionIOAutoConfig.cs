/*
 * Holds the expansion module list reported by the controller and reconciles the project's
 * expansion I/O configuration with it. FromPacket reads a file size and an object count, then that
 * many 4-byte structure elements followed by that many 24-byte configuration elements, so entry i
 * of both arrays describes the same module. SyncWithExpansionIOConfig must run after FromPacket.
 * It fetches the shared ExpansionIOConfig through DeviceInfo.Instance, deletes configured modules
 * the controller did not report, then adds reported modules the project lacks, and returns whether
 * anything changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.BridgedObjects.Micro820.BuildEngine.Micro820.Export;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeVersion("1.0")]
    public class ExpansionIOAutoConfig : CIPFile
    {
        public ExpansionIOAutoConfig()
            : base(333, 0)
        {
            // The arrays stay null until FromPacket runs; SyncWithExpansionIOConfig indexes them
            // up to NumberOfObjects, which is 0 here.
            FileSize = 0;
            NumberOfObjects = 0;
            IOObjectAutoStructureElements = null;
            ExpansionIOAutoStructureElements = null;
        }

        public UInt16 NumberOfObjects { get; set; }
        public IOObjectStructureElement[] IOObjectAutoStructureElements { get; set; }
        public ExpansionIOAutoConfigurationStructureElement[] ExpansionIOAutoStructureElements { get; set; }       

        public override Guid GetGuid() { return SuperTDBConstants.GUID_ExpansionIOAutoConfig; }

        public override void FromPacket( ICIPServiceCommand cmd, byte[] data )
        {
            if( data == null ) 
            {
                throw new ArgumentNullException ( "IOAutoConfig.FromPacket(byte[] data" );
            }
            // Empty input is rejected before any read, so a zero-length packet never yields a
            // zero-object configuration.
            if ( data.Length <= 0 ) 
            {
                throw new ArgumentException ( "IOAutoConfig.FromPacket(byte[] data");
            }

            MemoryStream stream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(stream);
        
            // The layout is 4 header bytes + N*4 + N*24, e.g. N = 2 needs 60 bytes; a shorter
            // buffer runs the reader out of data partway through.
            FileSize = reader.ReadUInt16();
            NumberOfObjects = reader.ReadUInt16();
        
            IOObjectAutoStructureElements = new IOObjectStructureElement[NumberOfObjects];
            for (int i = 0; i < NumberOfObjects; ++i)
            {
                // The type and index passed here are placeholders that FromPacket overwrites; the
                // fixup table is not used when reading.
                IOObjectAutoStructureElements[i] = new IOObjectStructureElement(null, IOObjectStructureElement.eIOType.Expansion, 0);
                IOObjectAutoStructureElements[i].FromPacket(reader);
            }
        
            // This array is read only after the first one is complete, because the packet stores
            // all structure elements before all configuration elements.
            ExpansionIOAutoStructureElements = new ExpansionIOAutoConfigurationStructureElement[NumberOfObjects];
            for (int i = 0; i < NumberOfObjects; ++i)
            {
                ExpansionIOAutoStructureElements[i] = new ExpansionIOAutoConfigurationStructureElement();
                ExpansionIOAutoStructureElements[i].FromPacket(reader);
            }
        }

        /// <summary>
        /// Override from CIPFileObject.GetUploadDownloadInfo
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Only upload is supported; download and any other type return null.
            if (uploadDownloadType == eUploadDownload.Upload)
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 26);

            return null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            
            bool eq = false;

            if (base.Equals(obj))
            {
                ExpansionIOAutoConfig other = obj as ExpansionIOAutoConfig;
                if (other != null)
                {
                    // Equal only when base equality, the object counts and both arrays, element by
                    // element, all agree.
                    eq = NumberOfObjects == other.NumberOfObjects &&
                        Utility.ArrayCompare(IOObjectAutoStructureElements, other.IOObjectAutoStructureElements) &&
                        Utility.ArrayCompare(ExpansionIOAutoStructureElements, other.ExpansionIOAutoStructureElements);
                }                
            }
            return eq;        	
		}

        /// <summary>
        /// Pass 1 matches each configured module against reported entries on vendor, product type,
        /// product code, series revision and module number. Pass 2 does the reverse. Returns true
        /// when at least one module was deleted or added.
        /// </summary>
        public bool SyncWithExpansionIOConfig()
        {
            bool bSync = false;

            // Modules to delete are gathered first and removed only after enumeration of
            // ExpansionIOConfigs finishes, so the collection is not changed while it is being
            // walked.
            IList<IOObjectExpansion> missList = new List<IOObjectExpansion>();
            ExpansionIOConfig expansionIOconfig = DeviceInfo.Instance.FindObject<ExpansionIOConfig>(SuperTDBConstants.GUID_ExpansionIOConfig);

            foreach (IOObject obj in expansionIOconfig.ExpansionIOConfigs)
            {
                IOObjectExpansion expansionModule = obj as IOObjectExpansion;
                ExpansionIOConfigElement config = expansionModule.GetConfigElement() as ExpansionIOConfigElement;
                bool match = false;
                for (int i = 0; i < this.NumberOfObjects; ++i)
                {
                    ExpansionIOAutoConfigurationStructureElement el = this.ExpansionIOAutoStructureElements[i];
                    IOObjectStructureElement ioEl = this.IOObjectAutoStructureElements[i];
                    // Terminator entries are excluded, so they can neither keep a configured
                    // module nor be added as one.
                    if(ioEl.IOObjectType!=(UInt16)IOObjectStructureElement.eIOType.ExpansionTerminator)
                        if (config.VendorID == el.VendorID &&
                            config.ProductType == el.ProductType &&
                            config.ProductCode == el.ProductCode &&
                            config.SeriesRev == el.SeriesRevision &&
                            config.ModuleID == el.ModuleNumber
                            )
                        {
                            match = true;
                            break;
                        }
                }
                if (!match)
                {
                    missList.Add(expansionModule);
                }
            }

            foreach (IOObjectExpansion miss in missList)
            {
                // Deletion is keyed by the slot ID of the unmatched module.
                expansionIOconfig.DeleteExpansionIOModule((UInt32)miss.GetSlotID());
                bSync = true;
            }

            // Additions are also deferred, so each reported entry is compared with the
            // configuration as it stands after deletions, not with modules added in this pass.
            IList<IDictionary<string, object>> moduleConfigs = new List<IDictionary<string, object>>();
            for (int i = 0; i < this.NumberOfObjects; ++i)
            {
                ExpansionIOAutoConfigurationStructureElement el = this.ExpansionIOAutoStructureElements[i];
                IOObjectStructureElement ioEl = this.IOObjectAutoStructureElements[i];
                if(ioEl.IOObjectType!=(UInt16)IOObjectStructureElement.eIOType.ExpansionTerminator)
                {
                    bool match = false;
                    foreach (IOObject obj in expansionIOconfig.ExpansionIOConfigs)
                    {
                        // An entry with ModuleNumber 0 never matches any configured module, so it
                        // is always queued for addition.
                        if (el.ModuleNumber != 0)
                        {
                            ExpansionIOConfigElement config = obj.GetConfigElement() as ExpansionIOConfigElement;
                            if (el.VendorID == config.VendorID &&
                                el.ProductType == config.ProductType &&
                                el.ProductCode == config.ProductCode &&
                                el.SeriesRevision == config.SeriesRev &&
                                el.ModuleNumber == config.ModuleID
                                )
                            {
                                match = true;
                                break;
                            }
                        }
                    }
                    if (!match)
                    {
                        SELDALOR.IOFramework.IModuleKeeper moduleKeeper = (SELDALOR.IOFramework.IModuleKeeper)CCWSingletons.CCWSingleton.Instance.GetServiceProvider(CCWSingletons.CCWSingleton.Provider_IOModuleKeeper);
                        var iomodulemgr = moduleKeeper.IOModuleMgr;
                        // Looks the module up through the module keeper's IOModuleMgr by its
                        // identity fields; a hit yields fully formatted configuration data for the
                        // slot derived from ModuleNumber.
                        SELDALOR.IOFramework.IIOModule module = iomodulemgr.GetIOModule(null, el.VendorID, el.ProductType, el.ProductCode, el.SeriesRevision);
                        if (module != null)
                        {
                            UInt32 slotid = ExpansionIOConfig.GetSlotID(el.ModuleNumber);
                            IDictionary<string, object> moduleConfigData = expansionIOconfig.FormatExpasnionIOConfigData(module, slotid);
                            moduleConfigs.Add(moduleConfigData);
                        }
                        else
                        {
                            // No module found: a minimal description is built from the reported
                            // fields, with a zero-filled Data buffer of two bytes per word, e.g.
                            // NumberOfWord 4 gives 8 bytes.
                            IDictionary<string, object> moduleConfigData = new Dictionary<string, object>();
                            moduleConfigData.Add("ModuleID", el.ModuleNumber);
                            moduleConfigData.Add("NumberOfOutputChannels", el.NumberOfOutputChannel);
                            moduleConfigData.Add("NumberOfInputChannels", el.NumberOfInputChannel);
                            moduleConfigData.Add("VendorID", el.VendorID);
                            moduleConfigData.Add("ProductType", el.ProductType);
                            moduleConfigData.Add("ProductCode", el.ProductCode);
                            moduleConfigData.Add("SeriesRev", el.SeriesRevision);
                            moduleConfigData.Add("SizeOfIOData", el.NumberOfWord);
                            moduleConfigData.Add("Data", new Byte[el.NumberOfWord * 2]);
                            moduleConfigs.Add(moduleConfigData);
                        }
                    }
                }
            }       
            
            foreach (IDictionary<string, object> config in moduleConfigs)
            {
                // Each added module sets the change flag, so the result is true if either pass
                // changed the configuration.
                expansionIOconfig.AddExpansionModule(config);
                bSync = true;
            }

            return bSync;
        }
    }
}
