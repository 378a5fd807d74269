using System;
using System.Linq;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// View Model for Output type function.
    /// </summary>
    public abstract class SOFParamsConfigVMBase : FBParamsConfigVMBase
    {
        #region Constructors

        /// <summary>
        /// Defaults to two output configurations with the feedback input shown; subclasses may
        /// lower the count.
        /// </summary>
        public SOFParamsConfigVMBase(FunctionBlockVM parent)
            : base(parent)
        {
            SofParams = new SOFParams();
            OutputConfigDefaultCount = 2;
            FeedbackInputVisible = DefaultUiItemVisible;
        }
        #endregion Constructors

        #region Private Constants
        /// <summary>
        /// This is default UI item visible.
        /// </summary>
        private const bool DefaultUiItemVisible = true;

        #endregion Private Constants

        #region Public Properties

        /// <summary>
        /// Gets or sets the visibility of feedback input in the input pin group.
        /// </summary>
        public bool FeedbackInputVisible { get; set; }

        /// <summary>
        /// Gets the OutputConfigDefaultCount.
        /// </summary>
        public int OutputConfigDefaultCount { get; protected set; }
        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Gets or sets the SofParams.
        /// </summary>
        protected SOFParams SofParams { get; set; }

        #endregion Protected Properties

        #region Public Configuration Parameters

        /// <summary>
        /// Gets or sets the 3rd parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param2
        {
            get { return SofParams.Param2; }
            set
            {
                if (SofParams.Param2 != value)
                {
                    SofParams.Param2 = value;
                    OnPropertyChanged("Param2");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 2nd parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param1
        {
            get { return SofParams.Param1; }
            set
            {
                if (SofParams.Param1 != value)
                {
                    SofParams.Param1 = value;
                    OnPropertyChanged("Param1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 1st parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param0
        {
            get { return SofParams.Param0; }
            set
            {
                if (SofParams.Param0 != value)
                {
                    SofParams.Param0 = value;
                    OnPropertyChanged("Param0");
                }
            }
        }
        #endregion Public Configuration Parameters

        #region Methods
        /// <summary>
        /// Collect the parameters from the respective properites for the specific 
        /// SOF Configuration parameters.
        /// </summary>
        protected virtual void CollectParameters()
        {
        }

        /// <summary>
        /// Gets the configuration data as SOFParams object.
        /// </summary>
        /// <returns>the gotten data.</returns>
        public override SafetyParams GetConfigData()
        {
            // Subclasses fill Param0 to Param2 here before the type is stamped and the shared
            // SofParams instance is returned.
            CollectParameters();
            SofParams.Type = FunctionBlockVm.Type;

            return SofParams;
        }

        /// <summary>
        /// Assigns the input safetyParams to this configuration view model.
        /// </summary>
        /// <param name="safetyParams">the input SafetyParams object.</param>
        public override void SetConfigData(SafetyParams safetyParams)
        {
            SOFParams sofParams = safetyParams as SOFParams;
            if (sofParams != null)
            {
                // The type is applied before the params so that AssignParameters sees the block
                // type being loaded.
                FunctionBlockVm.Type = sofParams.Type;
                Param2 = sofParams.Param2;
                Param1 = sofParams.Param1;
                Param0 = sofParams.Param0;

                // Runs only when the cast succeeds; null or other param types change nothing.
                AssignParameters();
            }
        }

        /// <summary>
        /// Updates the default arguments for the FunctionBlockVM, it is only being used in the Clipboard.
        /// </summary>
        public override void UpdateArguments(string newArguments)
        {
            // Only the first flag is used; an empty result restores the default visibility.
            var con = ConvertUtil.ConvertStringToBools(newArguments, true);
            if (con.Count > 0)
            {
                FeedbackInputVisible = con[0];
            }
            else
            {
                FeedbackInputVisible = DefaultUiItemVisible;
            }
        }

        /// <summary>
        /// Assigns the configurable parameters.
        /// </summary>
        protected virtual void AssignParameters()
        {
        }

        #endregion  Methods
    }


    /// <summary>
    /// Mute lamp output. Param1 holds the mute function instance id, Param2 its override id or 255,
    /// and Param0 states whether override is used. 255 in all three means no mute is selected.
    /// </summary>
    public class MuteLampConfigVM : SOFParamsConfigVMBase
    {
        #region Constructors

        public MuteLampConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
            // These writes go to the new SofParams and the base constructor has already run, so
            // they land on a fresh object.
            Param2 = 255;
            Param1 = 255;
            Param0 = 255;

            // MutingFunctionsList is rebuilt from the editor on every get, so it is read once
            // here. When mutes exist, the first item is preselected.
            var list = MutingFunctionsList;
            if (list.Count > 0)
            {
                SelectedMuting = list.GetItemAt(0) as FunctionBlockItemVm;
            }
        }
        #endregion Constructors

        #region Private Members

        private FunctionBlockItemVm selectedMuting_;


        private static readonly byte Param0ValueNotUseOverride = 0;
        private static readonly byte Param0ValueUseOverride = 1;

        #endregion Constructors

        #region Private Methods
        /// <summary>
        /// Collect the parameters from the respective properites for the specific 
        /// SOF Configuration parameters.
        /// </summary>
        protected override void CollectParameters()
        {
            if (SelectedMuting == null)
            {
                // 255 marks the lamp as unassigned, and AssignParameters reads Param1 == 255 back
                // as no selection.
                Param2 = 255;
                Param1 = 255;
                Param0 = 255;
                Logger.Debug("The Mute Lamp function is not configured.");
            }
            else
            {
                MuteFunctionBlockVM mutingFunction = SelectedMuting.FunctionBlockVm as MuteFunctionBlockVM;
                // Fails with a NullReferenceException when the selected item does not wrap a
                // MuteFunctionBlockVM.
                Param1 = (byte)mutingFunction.InstanceID;
                if (mutingFunction.MutingConfigVm.IsOverrideEnabled)
                {
                    // The override id is the mute id plus 2, the same offset used by
                    // LLAORWithMuteParamsConfigVM. For a mute at 10 Param2 is 12, and a mute at
                    // 254 wraps to 0.
                    Param2 = (byte)(Param1 + 2);
                    Param0 = Param0ValueUseOverride;
                }
                else
                {
                    Param2 = 255;
                    Param0 = Param0ValueNotUseOverride;
                }
            }
        }

        /// <summary>
        /// Assigns the configurable parameters.
        /// </summary>
        protected override void AssignParameters()
        {
            // Param1 must already be loaded, since SetConfigData assigns the params before calling
            // this.
            if (Param1 == 255)
            {
                SelectedMuting = null;
            }
            else
            {
                byte muteInstanceId = Param1;
                // The mute function is looked up in Lane0 only.
                FunctionBlockVM funcBlockVmmVm = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.Lane0, muteInstanceId);
                MuteFunctionBlockVM mutingFBVm = funcBlockVmmVm as MuteFunctionBlockVM;
                // A stored id that does not resolve to a mute function aborts loading with an
                // exception instead of leaving the lamp unassigned.
                if (mutingFBVm == null)
                {
                    var error = string.Format("Cannot find Mute function with instance id {0}", muteInstanceId);
                    Logger.Debug(error);
                    throw new Exception(error);
                }
                SelectedMuting = new FunctionBlockItemVm(mutingFBVm, TORLELIX.SLE.Globalization.SafetyLogicEditorVMRes.ConfiguredMuteGroupTitle);
            }
        }

        #endregion Private methods

        #region Public properties

        /// <summary>
        /// Gets the list of all muting FBs.
        /// </summary>
        public System.Windows.Data.ListCollectionView MutingFunctionsList
        {
            // Each read queries the editor and regroups the list around the current selection, so
            // bindings see the latest mutes.
            get
            {
                var mutingList = EditorVM.FindMutingList();
                return GetGroupedFunctionList(SelectedMuting, mutingList, TORLELIX.SLE.Globalization.SafetyLogicEditorVMRes.ConfiguredMuteGroupTitle);
            }
        }

        /// <summary>
        /// Gets or sets the selected muting FB.
        /// </summary>
        public FunctionBlockItemVm SelectedMuting
        {
            get
            {
                return this.selectedMuting_;
            }
            set
            {
                // The check uses reference equality, so an equal but new item still resubscribes
                // and marks the model dirty.
                if (!ReferenceEquals(this.selectedMuting_, value))
                {
                    if (this.selectedMuting_ != null)
                    {
                        // Unhooks from the old mute so that deleting it no longer clears this
                        // selection.
                        this.selectedMuting_.FunctionBlockVm.DeleteEvent -= new DeleteEventHandler(MutingFunctionBlock_DeleteEvent);
                    }
                    this.selectedMuting_ = value;

                    if (this.selectedMuting_ != null)
                    {
                        // Removing before adding keeps the handler from being registered twice
                        // when the same block is selected again.
                        this.selectedMuting_.FunctionBlockVm.DeleteEvent -= new DeleteEventHandler(MutingFunctionBlock_DeleteEvent);
                        this.selectedMuting_.FunctionBlockVm.DeleteEvent += new DeleteEventHandler(MutingFunctionBlock_DeleteEvent);
                    }

                    OnPropertyChangedAndTriggerDirty("SelectedMuting");
                }
            }
        }

        /// <summary>
        /// This method is executed when deleting the Muting FB.
        /// </summary>
        /// <param name="sender">The delete event sender.</param>
        private void MutingFunctionBlock_DeleteEvent(VMBase sender)
        {
            // Deleting the selected mute clears the selection, and CollectParameters then writes
            // 255 to all params.
            SelectedMuting = null;
        }
    
        #endregion Properties
    }

    public class MuteLampConfigVmV7 : MuteLampConfigVM
    {
        public MuteLampConfigVmV7(FunctionBlockVM parent)
            : base(parent)
        {
            // Same behaviour as the base, with a single default output configuration.
            OutputConfigDefaultCount = 1;
        }
    }
}
