/*
 * Builds and maintains the terminal list the editor shows: embedded terminals 0–21, sixteen
 * GuardLogic plugin inputs, and the terminals of any safety plugin module in slot 0 or 1. The
 * constructor fills TerminalItemList from the safety configuration's IOConfig, then reads the
 * serial-port com driver attribute and subscribes to plugin module added and removed events. Those
 * handlers rebuild one source's terminals, re-sort them into ioList_ and raise IOListChangedEvent.
 * The Inputs, Outputs and multifunction list properties each set a filter on the shared ioList_
 * and copy the result into a new grouped view. Cleanup unsubscribes from the plugin configuration
 * and drops listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;
using TORLELIX.ServicesProvider;

namespace TORLELIX.SLE.ViewModel
{
    public class IOListVM : VMBase
    {
        #region Class Data Members

        /// <summary>
        /// Master list of terminal view models, changed in place by plugin add and remove and
        /// searched by FindTerminalByNumber and GetTerminalsByType; the filtered lists see changes
        /// only after ioList_ is rebuilt from it.
        /// </summary>
        public List<TerminalItemVM> TerminalItemList;
        /// <summary>
        /// Snapshot of TerminalItemList sorted by Source; each filtered-list getter replaces its
        /// Filter, so the last getter called leaves its filter in place.
        /// </summary>
        ListCollectionView ioList_;

        #region IOInfoChange

        /// <summary>
        /// Raised by RefreshList after a plugin module is added or removed; Cleanup sets it to
        /// null.
        /// </summary>
        public event EventHandler IOListChangedEvent;

        ICIPObject SerialPortObject { get; set; }

        /// <summary>
        /// True only when the Ethernet feature is supported and slot 0 holds an Ethernet module;
        /// InputsIOFilter reads it to decide whether GuardLogic inputs are shown.
        /// </summary>
        bool IsENETConfigured { get; set; }

        #endregion IOInfoChange
        #endregion Class Data Members

        #region Property
        public ICIPAttribute SerialPortComDriverAttr {get ; private set; }

        /// <summary>
        /// Looked up from the service provider on every access; the as-cast yields null if the
        /// service is missing or of another type.
        /// </summary>
        static IDeviceDataManager BELMEMEXDataMgr
        {
            get
            {                
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager;
            }
        }

        /// <summary>
        /// Null whenever the data manager cannot be resolved, so callers must check before use.
        /// </summary>
        private static IDeviceConfiguration BELMEMEXActiveDeviceConfig
        {
            get
            {
                if (BELMEMEXDataMgr != null)
                {
                    return BELMEMEXDataMgr.ActiveDeviceConfiguration;
                }
                return null;
            }
        }
        #endregion
        #region Constructor

        public IOListVM(VMBase parent)
            : base(parent)
        {
            // Runs before SerialPortComDriverAttr is read, so building the list does not depend on
            // the serial port attribute.
            InitializeIOsList();

            if (BELMEMEXActiveDeviceConfig != null)
            {
                // SerialPortComDriverAttr stays null when there is no active device configuration
                // or no serial port object.
                SerialPortObject = BELMEMEXActiveDeviceConfig.GetCIPObj(CIPDefConsts.CIP_SerialPortObj) as ICIPObject;
                if (SerialPortObject != null)
                {
                    SerialPortComDriverAttr = SerialPortObject.GetInstanceAttribute(SerialPortConstants.ComDriverId);
                }
            }

            if (BELMEMEXActivePluginConfig != null)
            {
                BELMEMEXActivePluginConfig.ModuleRemovedEvent += BELMEMEXActivePluginConfig_ModuleRemoved;
                BELMEMEXActivePluginConfig.ModuleAddedEvent += BELMEMEXActivePluginConfig_ModuleAdded;
                // Only reached when a plugin configuration exists; otherwise IsENETConfigured
                // keeps its default of false.
                UpdateENETConfigureStatus();
            }
        }
        protected override void Cleanup()
        {
            base.Cleanup();
            if (BELMEMEXActivePluginConfig != null)
            {
                BELMEMEXActivePluginConfig.ModuleRemovedEvent -= BELMEMEXActivePluginConfig_ModuleRemoved;
                BELMEMEXActivePluginConfig.ModuleAddedEvent -= BELMEMEXActivePluginConfig_ModuleAdded;
            }

            // Setting the event to null drops every subscriber at once.
            IOListChangedEvent = null;
        }

        #endregion Constructor
        #region Event Handlers
        private void BELMEMEXActivePluginConfig_ModuleRemoved(object sender, PluginEventArgs e)
        {
            var slotIndex = e.SlotIndex;  
            // The Ethernet status is recomputed first because the removed module may have been the
            // slot 0 Ethernet module.
            UpdateENETConfigureStatus();
            // Throws for any slot other than 0 or 1, so removal from another slot never reaches
            // the terminal list.
            var source = ConvertSlotNumberToIOSource(slotIndex);
            RemovePluginTerminals(source);
            RefreshList();
        }
        private void BELMEMEXActivePluginConfig_ModuleAdded(object sender, PluginEventArgs e)
        {
            var slotIndex = e.SlotIndex;
            UpdateENETConfigureStatus();
            var ioSource = ConvertSlotNumberToIOSource(slotIndex);

            // When the slot reports no module, no terminals are added and the list is not
            // refreshed, although the Ethernet status has already been updated.
            IModule module = BELMEMEXActivePluginConfig.GetModule(slotIndex);
            if (module != null)
            {
                AddPluginTerminals(ioSource, module);
                RefreshList();
            }
        }

        void RefreshList()
        {
            // OrderBy is a stable sort, so terminals within one Source keep insertion order, for
            // example a plugin's inputs 0 to n before its outputs 0 to m.
            ioList_ = new ListCollectionView(TerminalItemList.OrderBy(w => w.Source).ToList());
            OnIOListChanged();
        }

        void OnIOListChanged()
        {
            if (IOListChangedEvent != null)
            {
                IOListChangedEvent(this, EventArgs.Empty);
            }
        }
        #endregion Event Handlers

        void AddPluginTerminals(IOSource source, IModule module)
        {
            // Clearing the source first means adding a module to an occupied slot replaces its
            // terminals instead of duplicating them.
            RemovePluginTerminals(source);
            if (module != null)
            {
                /*
                * For Plugin, the terminal's attributes can be input or output according to plugin config setting.
                */

                //In
                for (byte i = 0; i < module.ModuleIOInfo.UsableInputInfo.TerminalNumber; i++)
                {
                    // Terminals are numbered from 0 within each direction, so a module with 4
                    // usable inputs and 2 usable outputs adds Input 0–3 and Output 0–1 under the
                    // same source.
                    TerminalItemList.Add (new PluginTerminalItemVM(source, this)
                        {
                            Number = i,
                            Type = IOPinType.Input,
                        });
                }

                //Out
                for (byte i = 0; i < module.ModuleIOInfo.UsableOutputInfo.TerminalNumber; i++)
                {
                    TerminalItemList.Add(new PluginTerminalItemVM(source, this)
                        {
                            Number = i,                            
                            Type = IOPinType.Output,
                        });
                }
            }
        }
        void RemovePluginTerminals(IOSource source)
        {
            // FindAll returns a separate list, so removing from TerminalItemList inside ForEach
            // does not alter the collection being enumerated.
            TerminalItemList.FindAll(t => t.Source == source).ForEach(
                t =>
                {
                    TerminalItemList.Remove(t);
                });
        }
        /// <summary>
        /// Slot 0 maps to SafetyPlugin1 and slot 1 to SafetyPlugin2; any other slot number throws.
        /// </summary>
        IOSource ConvertSlotNumberToIOSource(int slotNumber)
        {
            IOSource source;
            switch (slotNumber)
            {
                case 0:
                    source = IOSource.SafetyPlugin1;
                    break;
                case 1:
                    source = IOSource.SafetyPlugin2;
                    break;
                default:
                    throw new Exception(string.Format("UnSupported Slot Number:{0}", slotNumber));
            }
            return source;
        }
        /// <summary>
        /// Returns the raw Type byte, which callers cast to EmbededTerminalType; a terminal missing
        /// from the configuration is logged and thrown, which aborts InitializeIOsList.
        /// </summary>
        byte GetIOTerminalType(IIOConfiguration ioConfig, int terminalNumber)
        {            
            IOParams ioParams = ioConfig.GetTerminalParam(terminalNumber);
            if (ioParams == null)
            {
                var errorInfo =
                    string.Format(
                        "The I/O terminal {0} cannot be found in the I/O configuration file.",
                        terminalNumber);
                Logger.ErrorFormat(errorInfo);
                throw new Exception(errorInfo);
            }
            return ioParams.Type;
        }

        void InitializeIOsList()
        {
            // The list is created before the early return, so TerminalItemList is never null after
            // construction.
            TerminalItemList = new List<TerminalItemVM>();

            IIOConfiguration ioConfig = null;
            if (EditorVM != null && EditorVM.SafetyConfigDataModel != null)
            {
                ioConfig = EditorVM.SafetyConfigDataModel.IOConfig;
            }
            else
            {
                // Without the safety configuration data model the list is left empty.
                Logger.Error("Failed to initialize the I/O list because cannot get safety configure data model");
                return;
            }

            //Embedded Inputs
            //No.0-11 is always fixed failsafe inputs
            for (byte inputNo = 0; inputNo < 12; inputNo++)
            {
                // Terminals 0–11 are created as Input pins whose ConfiguredType comes from the I/O
                // configuration.
                var configuredType = GetIOTerminalType(ioConfig, inputNo);
                TerminalItemList.Add(new EmbeddedTerminalItemVM(EmbededTerminalType.Fixed, this)
                {
                    Number = inputNo,                    
                    Type = IOPinType.Input,
                    ConfiguredType = (EmbededTerminalType)configuredType,
                });
            }

            //No.12-17 can be configured as fixed failsafe input or general purpose input
            for (byte inputNo = 12; inputNo < 18; inputNo++)
            {
                var configuredType = GetIOTerminalType(ioConfig, inputNo);
                // Terminals 12–17 get the Multifunction type, which makes them the items returned
                // by MultipleFunctionalTerminalsList.
                TerminalItemList.Add(new EmbeddedTerminalItemVM(EmbededTerminalType.Fixed, this)
                {
                    Number = inputNo,
                    Type = IOPinType.Multifunction,
                    ConfiguredType = (EmbededTerminalType)configuredType,
                });
            }

            //No.18-21 can be configured as fixed failsafe output or general purpose output
            for (byte outputNo = 18; outputNo < 22; outputNo++)
            {
                var configuredType = GetIOTerminalType(ioConfig, outputNo);
                // Terminals 18–21 are Output pins constructed with MAT as their terminal type.
                TerminalItemList.Add(new EmbeddedTerminalItemVM(EmbededTerminalType.MAT, this)
                {
                    Number = outputNo,                    
                    Type = IOPinType.Output,
                    ConfiguredType = (EmbededTerminalType)configuredType,
                });
            }

            //GuardLogic plugin inputs
            for (byte inputNo = 0; inputNo < 16; inputNo++)
            {
                // All sixteen GuardLogic inputs are always added; whether they appear in
                // InputsList is decided later by InputsIOFilter.
                TerminalItemList.Add(new TerminalItemVM(this)
                    {
                        Number = inputNo,
                        Source = IOSource.GuardLogicPlugin,
                        Type = IOPinType.Input,
                    }
                );
            }

            //Add the terminals for the selected plugin
            for (int slotIndex = 0; slotIndex < BELMEMEXActiveDeviceMetaData.SlotCount; ++slotIndex)
            {
                // Empty slots are skipped, so only installed modules contribute plugin terminals.
                IModule module = BELMEMEXActivePluginConfig.GetModule(slotIndex);
                if (module == null)
                {
                    continue;
                }

                var ioSource = ConvertSlotNumberToIOSource(slotIndex);
                AddPluginTerminals(ioSource, module);
            }

            // Uses the same Source ordering as RefreshList, so the initial list and later
            // refreshed lists sort alike.
            ioList_ = new ListCollectionView(TerminalItemList.OrderBy(w => w.Source).ToList());
        }

        #region InputsIOList
        /// <summary>
        /// Keeps Input and Multifunction terminals; GuardLogic inputs pass only when the serial
        /// driver is SLEMultidrop or Ethernet is configured, so with another driver and no Ethernet
        /// module all sixteen are hidden.
        /// </summary>
        bool InputsIOFilter(object item)
        {
            TerminalItemVM t = item as TerminalItemVM;

            if (t.Type == IOPinType.Output)
            {
                return false;
            }

            // The attribute is read once per item evaluated, so a driver change shows up the next
            // time InputsList is built.
            var serialPortCommDriver = (SerialPortValueConstants.eDriver)SerialPortComDriverAttr.DataType.RealValue;

            bool isSerialPort = serialPortCommDriver == SerialPortValueConstants.eDriver.SLEMultidrop;

            if (t.Source == IOSource.GuardLogicPlugin && !isSerialPort && !IsENETConfigured)
            {
                return false;
            }

            return true;
        }
        #endregion InputsIOList

        #region OutputsIOList
        bool OutputIOFilter(object item)
        {
            TerminalItemVM t = item as TerminalItemVM;
            // Keeps everything that is not an Input, so Multifunction terminals 12–17 appear in
            // both the input and output lists.
            return t.Type != IOPinType.Input;
        }
        #endregion OutputsIOList

        #region MultipleFunctionalTerminalsList
        bool MultiFunctionIOFilter(object item)
        {
            TerminalItemVM t = item as TerminalItemVM;
            return t.Type == IOPinType.Multifunction;
        }
        #endregion MultipleFunctionalTerminalsList

        #region Get Filtered Lists
        public ListCollectionView InputsList
        {
            // Each access builds a new view instance, so bindings get a fresh snapshot rather than
            // a live list.
            get { return RefreshListByFilter(InputsIOFilter); }
        }
        public ListCollectionView OutputsList
        {
            get { return RefreshListByFilter(OutputIOFilter); }
        }
        public ListCollectionView MultipleFunctionalTerminalsList
        {
            get { return RefreshListByFilter(MultiFunctionIOFilter); }
        }
        /// <summary>
        /// Applies the filter to the shared ioList_, copies the filtered items into a list and
        /// wraps it in a new view grouped by CategoryName; the returned view carries no filter of
        /// its own.
        /// </summary>
        ListCollectionView RefreshListByFilter(Predicate<object> filter)
        {
            ioList_.Filter = filter;
            return new ListCollectionView(ioList_.Cast<TerminalItemVM>().ToList())
            {
                GroupDescriptions =
                {
                    new PropertyGroupDescription("CategoryName"),
                }
            };
        }

        #endregion Get Filtered Lists

        public TerminalItemVM FindTerminalByNumber(IOSource source, IOPinType ioType,byte terminalNumber)
        {
            // Returns the first terminal matching source, type and number, or null when none
            // matches.
            var terminal = TerminalItemList.Find(e => e.Source == source && e.Type == ioType && e.Number == terminalNumber);            
            return terminal;
        }
        public List<TerminalItemVM> GetTerminalsByType(IOPinType type)
        {
            // Returns a new list, so callers may modify it without changing TerminalItemList.
            var pinList = TerminalItemList.FindAll(t => t.Type == type);
            return pinList;
        }
        /// <summary>
        /// For each multifunction pin configured as testSourceType, checks the blocks sharing its
        /// test source; if the first has Type 5 the pin counts as used for safety mats, and more
        /// than one such block throws. Available is only ever set true here, and only when the pin
        /// is assigned, neither flag holds and it is not selectedItem.
        /// </summary>
        public void UpdateItemStatusForTestSource(EmbededTerminalType testSourceType, EmbeddedTerminalItemVM selectedItem, bool isAssignedForSafetyMats)
        {
            // The cast holds because the multifunction terminals are created as
            // EmbeddedTerminalItemVM.
            foreach (EmbeddedTerminalItemVM pin in MultipleFunctionalTerminalsList)
            {
                if (pin.ConfiguredType == testSourceType)
                {
                    var fBVMList = pin.EditorVM.GetFBVMListUsingSameTestSource(pin);
                    bool usedForSafetyMats = false;
                    if (fBVMList.Count > 0 && fBVMList[0].Type == 5)
                    {
                        if (fBVMList.Count > 1)
                        {
                            var errorInfo = string.Format("The terminal:{0} is used for test source of multiple Safety Mats.", pin.Number);
                            Logger.Error(errorInfo);
                            throw new Exception(errorInfo);
                        }

                        usedForSafetyMats = true;
                    }

                    if (pin.Type == IOPinType.Multifunction && pin.AssignedCount > 0 &&
                        !isAssignedForSafetyMats && !usedForSafetyMats && (pin != selectedItem))
                    {
                        pin.Available = true;
                    }                    
                }
            }
        }

        /// <summary>
        /// Sets Available to the inverse of being assigned: AssignedCount 0 gives true, any
        /// positive count gives false.
        /// </summary>
        public void UpdateItemStatusForInputOrOutput()
        {
            foreach (EmbeddedTerminalItemVM pin in MultipleFunctionalTerminalsList)
            {
                if (pin.AssignedCount > 0)
                {
                    pin.Available = false;
                }
                else
                {
                    pin.Available = true;
                }                
            }
        }

        /// <summary>
        /// Only slot 0 is checked for an Ethernet module, and the result is always false when the
        /// feature is not supported.
        /// </summary>
        void UpdateENETConfigureStatus()
	    {
            if (!FeatureMatrixHelper.IsEthernetFeatureSupported)
            {
		        IsENETConfigured = false;
                return;
            }
	        IModule module = BELMEMEXActivePluginConfig.GetModule(0);
		    IsENETConfigured = (module != null && ModuleUtil.IsEthernetModule(module)) ;
	    }
    }
}
