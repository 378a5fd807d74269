/*
 * Represents a plug-in module terminal and works out its debounce (input filter) value from
 * whichever function block its terminal is wired to.
 */
using System;

using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class PluginTerminalItemVM : TerminalItemVM
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">IO source</param>
        /// <param name="parent">Parent of plugin terminal item VM</param>
        public PluginTerminalItemVM(IOSource source, VMBase parent)
            : base(parent)
        {
            Source = source;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets debounce value.
        /// </summary>
        public byte DebounceValue
        {
            get
            {
                byte debounceValue = 0;
                // Recomputed on every read: it finds the terminal whose selected item has this
                // item's VMID. A terminal that is unassigned or unconnected yields 0.
                TerminalVMBase terminalVm = EditorVM.TerminalVMList.Find(t => (t.SelectedItem != null) && (t.SelectedItem.VMID == VMID));
                if (terminalVm != null && terminalVm.ConnectedFBVM != null)
                {
                    MuteFunctionBlockVM muteFBVm = terminalVm.ConnectedFBVM as MuteFunctionBlockVM;
                    if (muteFBVm != null)
                    {
                        // For a mute block the value comes from its muting configuration, which is
                        // asked with the terminal itself.
                        debounceValue = muteFBVm.MutingConfigVm.GetInputFilter(terminalVm);
                    }
                    else
                    {
                        SMFParamsConfigVM smfParamsConfigVm = terminalVm.ConnectedFBVM.ParamsConfigVM as SMFParamsConfigVM;
                        // Any other connected block must carry SMF parameters. Otherwise the error
                        // is logged and the getter throws instead of returning a default.
                        if (smfParamsConfigVm == null)
                        {
                            string msg = "The input terminal can be only connected to SMF function block.";
                            Logger.Error(msg);
                            throw new Exception(msg);
                        }

                        debounceValue = smfParamsConfigVm.InputFilter;
                    }
                }

                return debounceValue;
            }
        }

        #endregion
    }
}
