/*
 * Translates between the selected reset mode and the function block's Type number in both
 * directions: ManualReset matches 3 and AutoReset matches 4. UpdateFunctionType writes Type from
 * the mode, and UpdateConfigureMode reads Type back into the mode.
 */
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface;
using TORLELIX.Logger;
using TORLELIX.Utility;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using TORLELIX.ServicesProvider;

namespace TORLELIX.SLE.ViewModel
{
    public class OnDelayConfigVM : SOFParamsConfigVM
    {
        public OnDelayConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
        }

        protected override void UpdateFunctionType()
        {
            // With no mode selected, Type is left unchanged; the default value only stands in for
            // the switch and is not used then.
            ResetConfigMode? selctedConfigMode = SelectedConfigMode;
            ResetConfigMode curConfigMode = selctedConfigMode ?? default(ResetConfigMode);

            if (selctedConfigMode.HasValue)
            {
                switch (curConfigMode)
                {
                    case ResetConfigMode.ManualReset:
                        FunctionBlockVm.Type = 3;
                        break;

                    case ResetConfigMode.AutoReset:
                        FunctionBlockVm.Type = 4;
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void UpdateConfigureMode()
        {
            // Any Type other than 3 or 4 leaves SelectedConfigMode as it was.
            switch (FunctionBlockVm.Type)
            {
                case 3:
                    SelectedConfigMode = ResetConfigMode.ManualReset;
                    break;

                case 4:
                    SelectedConfigMode = ResetConfigMode.AutoReset;
                    break;

                default:
                    break;
            }
        }
    }
}
