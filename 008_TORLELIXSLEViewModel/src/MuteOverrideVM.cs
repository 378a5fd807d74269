/*
 * Configures the override inputs of a mute function block, using the test-source settings it
 * inherits. It reads the mute type and override option from the muting configuration view model it
 * is given, and it offers every inputs type from the base list except the single-input one. Each
 * time the function skin is refreshed, it looks up a muting block definition by mute type,
 * override option and selected inputs type, and applies that definition to the owning function
 * block.
 */
using System.Collections.Generic;

using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface.Common;

namespace TORLELIX.SLE.ViewModel
{
    public class MuteOverrideVM : TestSrcsWithAdvSettingsVM
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The SMF function block VM</param>
        /// <param name="mutingVm">The muting configuration VM</param>
        public MuteOverrideVM(SMFFunctionBlockVM parent, MutingConfigVM mutingVm)
            : base(parent)
        {
            MutingConfigVm = mutingVm;

            // override the parameter2 default value for mute override generate warning check
            SmfParams.Param2 = byte.MaxValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the MutingConfigVM
        /// </summary>
        private MutingConfigVM MutingConfigVm { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// update inputstype list
        /// </summary>
        protected override void UpdateInputsTypeList()
        {
            // Starts from the list the base method produces, then removes at most one entry from
            // it.
            base.UpdateInputsTypeList();
            ListItem<InputsType> removeItem = null;
            foreach (ListItem<InputsType> item in this.InputsTypeList)
            {
                if (item.EnumItemValue == InputsType.OneInput)
                {
                    // Only the match is remembered here, so the collection is not changed while
                    // the foreach is still enumerating it; the removal happens after the loop.
                    removeItem = item;
                    break;
                }
            }

            if (removeItem != null)
            {
                InputsTypeList.Remove(removeItem);
            }

            // Raised even when nothing was removed, so bindings always re-read the list.
            OnPropertyChanged("InputsTypeList");
        }

        /// <summary>
        /// Update Function Skin
        /// </summary>
        protected override void UpdateFunctionSkin()
        {
            if (this.SleDataMgr != null)
            {
                IFunctionBlock block;
                MuteType? muteType = this.MutingConfigVm.SelectedMuteType;
                if (muteType != null)
                {
                    InputsType? inputsType = this.SelectedInputsType;
                    // Nothing happens while the mute type or the inputs type is unset. A null
                    // definition from the lookup leaves the current definition in place.
                    if (inputsType != null && this.MutingConfigVm != null)
                    {
                        block = this.SleDataMgr.GetSafetyFunctionDefs(BELMEMEXActiveDeviceMetaData.FunctionBlockDefinitionFileName).GetMutingDefinition(
                            (MuteType)this.MutingConfigVm.SelectedMuteType, this.MutingConfigVm.SelectedOverrideOption, (InputsType)this.SelectedInputsType);
                        if (block != null)
                        {
                            this.FunctionBlockVm.UpdateDefinition(block);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
