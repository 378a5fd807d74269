using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using TORLELIX.SLE.Interfaces;
using TORLELIX.ServicesProvider;
using TORLELIX.Utility;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// Describes one function block type: its identity, terminals, icons, display names and the
    /// blocks it binds to. Clone gives an independent copy for each use.
    /// </summary>
    [Serializable]
    class FunctionBlock : IFunctionBlock
    {
        #region private field
        //Resource ID
        private string resourceId_;
        //Short name resource id
        private string shortResourceId_;
        private string categoryResourceId_;
        private string thumbnailsIconFile_;
        private string functionIconFileName_;
        // All kind of binding function blocks
        private List<IFunctionBlock> bindingFunctionBlocks_;
        #endregion

        #region public property
        /// <summary>
        /// The name of the function block. It's used for function locator.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Firmware type
        /// </summary>
        public byte FirmwareType
        {
            get;
            set;
        }

        /// <summary>
        /// Alternative firmware types
        /// </summary>
        public byte[] AlternativeFirmwareTypes
        {
            get;
            set;
        }

        /// <summary>
        /// Unique ID
        /// </summary>
        public byte UniqueId
        {
            get;
            set;
        }

        /// <summary>
        /// If it's true then the block will be shown in toolbox
        /// </summary>
        public bool ShowInToolbox
        {
            get;
            set;
        }

        /// <summary>
        /// Default alias prefix
        /// </summary>
        public string DefaultAliasPrefix
        {
            get;
            set;
        }

        /// <summary>
        /// If a function block can be connected manually
        /// </summary>
        public bool AllowManualConnect
        {
            get;
            set;
        }

        /// <summary>
        /// Function block category
        /// </summary>
        public FunctionBlockCategory Category
        {
            get;
            set;
        }

        /// <summary>
        /// Target count
        /// </summary>
        public byte FunctionTargetCount
        {
            get;
            set;
        }

        /// <summary>
        /// Inputs type
        /// </summary>
        public InputsType InputsType
        {
            get;
            set;
        }

        /// <summary>
        /// Resource ID
        /// </summary>
        public string ResourceId
        {
            get
            {
                return resourceId_;
            }
            set
            {
                this.resourceId_ = value;

                // Setting the resource ID also refreshes the displayed name, so the two stay in
                // step; the name is only looked up here.
                this.DisplayedName = SLEResourceHelper.GetString(resourceId_);
            }
        }

        /// <summary>
        /// Short name id
        /// </summary>
        public string ShortNameResourceId
        {
            get
            {
                return shortResourceId_;
            }
            set
            {
                shortResourceId_ = value;

                // The short name is derived from its resource ID on every set.
                ShortName = SLEResourceHelper.GetString(shortResourceId_);
            }
        }

        /// <summary>
        /// A short name
        /// </summary>
        public string ShortName
        {
            get;
            private set;
        }

        /// <summary>
        /// Category resource id
        /// </summary>
        public string CategoryResourceId
        {
            get
            {
                return categoryResourceId_;
            }
            set
            {
                categoryResourceId_ = value;

                // The category name is derived from its resource ID on every set.
                CategoryName = SLEResourceHelper.GetString(categoryResourceId_);
            }
        }

        /// <summary>
        /// Category Name
        /// </summary>
        public string CategoryName
        {
            get;
            private set;
        }

        /// <summary>
        /// Thumbnails icon image
        /// </summary>
        public string ThumbnailsIconFileName
        {
            get
            {
                return thumbnailsIconFile_;
            }
            set
            {
                // The image is reloaded only when the file name changes. The null test forces a
                // load on the first assignment even when the new name equals the current one.
                if (!thumbnailsIconFile_.EqualsOrdinal(value) || thumbnailsIconFile_ == null)
                {
                    thumbnailsIconFile_ = value;

                    ThumbnailsIcon = SLEResourceHelper.GetImage(thumbnailsIconFile_);
                }
            }
        }

        /// <summary>
        /// Function icon image
        /// </summary>
        public string FunctionIconFileName
        {
            get
            {
                return functionIconFileName_;
            }
            set
            {
                // Same rule as the thumbnail: reload only on a changed name, or when no name was
                // set yet.
                if (!functionIconFileName_.EqualsOrdinal(value) || functionIconFileName_ == null)
                {
                    functionIconFileName_ = value;

                    FunctionIcon = SLEResourceHelper.GetImage(functionIconFileName_);
                }
            }
        }

        /// <summary>
        /// Function block icon image
        /// </summary>
        public Bitmap FunctionIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Displayed name
        /// </summary>
        public string DisplayedName
        {
            get;
            private set;
        }

        /// <summary>
        /// Thumbnails icon image
        /// </summary>
        public Bitmap ThumbnailsIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// Function block group
        /// </summary>
        public SafetyFunctionLane GroupTag
        {
            get;
            set;
        }

        /// <summary>
        /// Category ID
        /// </summary>
        public Guid CategoryId
        {
            get;
            private set;
        }

        /// <summary>
        /// The count of input terminal.
        /// </summary>
        public int InputCount
        {
            get;
            private set;
        }

        /// <summary>
        /// The types of input terminal.
        /// </summary>
        public string InputTerminalTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// The labels of input terminal.
        /// </summary>
        public string InputPinLabels
        {
            get;
            private set;
        }

        /// <summary>
        /// Pulse testing types
        /// </summary>
        public PulseTestingType PulseTestingTypes
        {
            get;
            set;
        }

        /// <summary>
        /// Default pulse testing type
        /// </summary>
        public PulseTestingType DefaultPulseTestingType
        {
            get;
            set;
        }

        /// <summary>
        /// The count of output terminal
        /// </summary>
        public int OutputCount
        {
            get;
            private set;
        }

        /// <summary>
        /// The property view UI which will be used to construct UI at runtime.
        /// </summary>
        public string ParamsEditorDesc
        {
            get;
            private set;
        }

        public string ViewModelDesc
        {
            get;
            set;
        }

        public string F1String
        {
            get;
            set;
        }

        /// <summary>
        /// Binding function blocks
        /// </summary>
        public List<IFunctionBlock> BindingFunctionBlocks
        {

            get
            {
                // The list is built once, on first access, from BindingFunctionBlockItems; items
                // added later are not reflected. A definition lookup that returns null is added as
                // is.
                if (bindingFunctionBlocks_ == null)
                {
                    bindingFunctionBlocks_ = new List<IFunctionBlock>();

                    ISafetyFunctionDefinition def;
                    IFunctionBlock block;

                    foreach (var item in BindingFunctionBlockItems)
                    {
                        // Definitions are taken for the firmware revision of the device that is
                        // active at first access.
                        def = SLEDataMgr.GetSafetyFunctionDefs(BELMEMEXDataMgr.ActiveDeviceMetaData.BelmemexFWRevision);
                        block = def.GetFunctionBlockDefinition(item.GroupTag, item.Id);
                        bindingFunctionBlocks_.Add(block);
                    }
                }

                return bindingFunctionBlocks_;
            }
        }

        public string ViewModelArguments
        {
            get;
            set;
        }

        public MuteType? MutingType
        {
            get;
            set;
        }

        public OverrideOptions? OverrideStatus
        {
            get;
            set;
        }
        #endregion

        #region Property
        /// <summary>
        /// Binding functino block items
        /// </summary>
        public List<BindingFunctionBlockItem> BindingFunctionBlockItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Get a SLE service
        /// </summary>
        private static ISLEDataManager SLEDataMgr
        {
            get
            {
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
            }
        }

        /// <summary>
        /// Get DataManager
        /// </summary>
        private static TORLELIX.ModelInterface.IDeviceDataManager BELMEMEXDataMgr
        {
            get
            {
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(TORLELIX.ModelInterface.IDeviceDataManager)) as TORLELIX.ModelInterface.IDeviceDataManager;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Category id</param>
        /// <param name="name">Category name</param>
        /// <param name="inputCount">input count</param>
        /// <param name="outputCount">output count</param>
        /// <param name="propertiesUI">Properties UI </param>
        public FunctionBlock(Guid id, string name, int inputCount, int outputCount, string propertiesUI)
            : this(id, name, inputCount, null, null, outputCount, propertiesUI, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Category id</param>
        /// <param name="name">Category name</param>
        /// <param name="inputCount">input count</param>
        /// <param name="inputTypes">input types separated by ','</param>
        /// <param name="inputLables">input lables separated by '/'</param>
        /// <param name="outputCount">output count</param>
        /// <param name="propertiesUI">Properties UI </param>
         public FunctionBlock(Guid id, string name, int inputCount, string inputTypes, string inputLables, int outputCount, string propertiesUI, string vmDesc)
            :this(id, name, inputCount, inputTypes, inputLables, outputCount, propertiesUI, vmDesc, null)
        {
        }

         /// <summary>
         /// Constructor
         /// </summary>
         /// <param name="id">Category id</param>
         /// <param name="name">Category name</param>
         /// <param name="inputCount">input count</param>
         /// <param name="inputTypes">input types separated by ','</param>
         /// <param name="inputLables">input lables separated by '/'</param>
         /// <param name="outputCount">output count</param>
         /// <param name="propertiesUI">Properties UI </param>
         public FunctionBlock(Guid id, string name, int inputCount, string inputTypes, string inputLables, int outputCount,
                              string propertiesUI, string vmDesc, string vmArgs)
        {
            // Input types are split by ',' and labels by '/'; both may be null when the shorter
            // constructors are used.
            this.InputCount = inputCount;
            this.InputTerminalTypes = inputTypes;
            this.InputPinLabels = inputLables;

            this.OutputCount = outputCount;

            this.ParamsEditorDesc = propertiesUI;
            this.ViewModelDesc = vmDesc;
            this.ViewModelArguments = vmArgs;
            this.CategoryId = id;
            this.Name = name;
            // Starts empty so that callers can add binding items without a null check.
            BindingFunctionBlockItems = new List<BindingFunctionBlockItem>();

            MutingType = null;
            OverrideStatus = null;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="right"></param>
        private FunctionBlock(FunctionBlock right)
        {
            // Icon file names are set through the properties, so the copy loads its own Bitmap
            // instances instead of sharing the source's.
            this.GroupTag = right.GroupTag;
            this.ThumbnailsIconFileName = right.ThumbnailsIconFileName;
            this.FunctionIconFileName = right.FunctionIconFileName;
            this.CategoryId = right.CategoryId;
            this.Name = right.Name;
            // Setting ResourceId again also recomputes DisplayedName for the copy.
            this.ResourceId = right.ResourceId;

            this.FirmwareType = right.FirmwareType;
            this.UniqueId = right.UniqueId;
            this.Category = right.Category;
            this.InputsType = right.InputsType;
            this.ShowInToolbox = right.ShowInToolbox;
            this.DefaultAliasPrefix = right.DefaultAliasPrefix;
            this.F1String = right.F1String;
            this.AllowManualConnect = right.AllowManualConnect;
            this.FunctionTargetCount = right.FunctionTargetCount;
            if (right.AlternativeFirmwareTypes != null)
            {
                // The alternative firmware types are copied into a new array, so changing the
                // clone's array does not change the source's.
                int count = right.AlternativeFirmwareTypes.Count();
                this.AlternativeFirmwareTypes = new byte[count];
                Buffer.BlockCopy(right.AlternativeFirmwareTypes, 0, this.AlternativeFirmwareTypes, 0, count);
            }
            else
            {
                this.AlternativeFirmwareTypes = null;
            }
            this.ShortNameResourceId = right.ShortNameResourceId;
            this.CategoryResourceId = right.CategoryResourceId;
            this.InputCount = right.InputCount;
            this.InputTerminalTypes = right.InputTerminalTypes;
            this.PulseTestingTypes = right.PulseTestingTypes;
            this.DefaultPulseTestingType = right.DefaultPulseTestingType;
            this.InputPinLabels = right.InputPinLabels;
            this.OutputCount = right.OutputCount;
            this.ParamsEditorDesc = right.ParamsEditorDesc;
            this.ViewModelDesc = right.ViewModelDesc;
            this.ViewModelArguments = right.ViewModelArguments;

            // A new list is made, so adding or removing items on the clone does not affect the
            // source; the items themselves are the same objects.
            BindingFunctionBlockItems = new List<BindingFunctionBlockItem>();
            BindingFunctionBlockItems.AddRange(right.BindingFunctionBlockItems);
            MutingType = right.MutingType;
            OverrideStatus = right.OverrideStatus;
        }
        #endregion

        #region Method
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public IFunctionBlock Clone()
        {
            // The bound block list is not copied; the clone builds its own on first access.
            return new FunctionBlock(this);
        }
        #endregion
    }

}
