/*
 * Represents one embedded terminal whose type the editor can change, and turns that choice into
 * the IOParams passed on. The configured type starts as the default given at construction and
 * falls back to it when every assigned contact is removed. ConfiguredParams also substitutes the
 * default when the type is NONE, and adds an input filter read from the function block wired to
 * the terminal, found through EditorVM. The static type checks decide which lookup applies, and
 * reading ConfiguredParams throws when the wiring does not match the kind of block it expects.
 */
using System;
using TORLELIX.Logger;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using TORLELIX.Utility;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// The embedded terminal.
    /// </summary>
    public class EmbeddedTerminalItemVM : TerminalItemVM
    {
        #region Members

        private EmbededTerminalType configuredType_;

        #endregion
        #region Constructor

        /// <summary>
        /// Sets both the current and the default type from defaultType; the default is kept apart
        /// so later resets (zero assigned contacts, or NONE in ConfiguredParams) can return to it.
        /// </summary>
        public EmbeddedTerminalItemVM(EmbededTerminalType defaultType, VMBase parent)
            : base(parent)
        {
            // Hardcode source type here.
            Source = IOSource.Embedded;

            // The type could be changed by the users through editor.
            ConfiguredType = defaultType;
            DefaultConfiguredType = defaultType;
        }

        #endregion

        public EmbededTerminalType ConfiguredType
        {
            get => configuredType_;

            set
            {
                if (configuredType_ != value)
                {
                    configuredType_ = value;
                }
            }
        }

        public IOParams ConfiguredParams
        {
            get
            {
                // Stays 0 unless a matching block supplies a filter, e.g. for a safety input with
                // no connected block, or a test output whose first source user is not a Mat.
                byte filter = 0;

                if (IsSafetyInputType(ConfiguredType))
                {
                    var terminalVM = EditorVM.TerminalVMList.Find(t => t.SelectedItem != null && t.SelectedItem.VMID == VMID);

                    if (terminalVM != null && terminalVM.ConnectedFBVM != null)
                    {
                        // Get connected function block's filter if a terminal and a function block connected
                        var muteFbVM = terminalVM.ConnectedFBVM as MuteFunctionBlockVM;
                        // A muting block keeps per-terminal filters in its muting config, so the
                        // terminal entry is passed in; any other connected block must carry SMF
                        // params or the getter throws.
                        if (muteFbVM != null)
                        {
                            filter = muteFbVM.MutingConfigVm.GetInputFilter(terminalVM);
                        }
                        else
                        {
                            var paramsConfigVM = terminalVM.ConnectedFBVM.ParamsConfigVM as SMFParamsConfigVM;
                            if (paramsConfigVM == null)
                            {
                                var error = "The input terminal can be only connected to SMF function block.";
                                Logger.Error(error);
                                throw new Exception(error);
                            }

                            filter = paramsConfigVM.InputFilter;
                        }
                    }
                }
                else if (IsTestOutputType(ConfiguredType))
                {
                    // Get connected test source FB when the terminal used for some Mat(s)'s test source
                    var testFBVM = EditorVM.GetFBVMListUsingSameTestSource(this);
                    // Only used when the first block sharing this test source is a Mat; an empty
                    // list or a non-Mat first block leaves the filter at 0.
                    if (testFBVM.Count > 0 && testFBVM[0].Type == FbType.Mat)
                    {
                        // Currently doesn't allow to connect same terminal as test sources for different Mat(s)
                        if (testFBVM.Count > 1)
                        {
                            // A Mat-led test source shared by more than one block throws instead
                            // of choosing one filter.
                            var error = $"The terminal:{Number} is used for test source of multiple Safety Mats.";
                            Logger.Error(error);
                            throw new Exception(error);
                        }

                        var paramsConfigVM = testFBVM[0].ParamsConfigVM as SMFParamsConfigVM;
                        if (paramsConfigVM == null)
                        {
                            var error = "The input terminal can be only connected to SMF function block.";
                            Logger.Error(error);
                            throw new Exception(error);
                        }

                        filter = paramsConfigVM.InputFilter;
                    }
                }

                // Set the configured type back to the default type if user chose "None" type.
                var configuredType = ConfiguredType;
                // Exact comparison with NONE; the field keeps NONE, and only the returned params
                // use the default.
                if (ConfiguredType == EmbededTerminalType.NONE)
                {
                    configuredType = DefaultConfiguredType;
                }

                // The type's numeric value is cast to byte, so ConfiguredType NONE with default D
                // yields IOParams((byte)D, filter).
                return new IOParams((byte)configuredType, filter);
            }
        }

        /// <summary>
        /// True when any bit of EStop or SafetyStop is present, so a combined flag value containing
        /// either counts as a safety input.
        /// </summary>
        public static bool IsSafetyInputType(EmbededTerminalType type)
        {
            if ((type & EmbededTerminalType.EStop) != 0 ||
                (type & EmbededTerminalType.SafetyStop) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike IsSafetyInputType, each test flag must be fully present: a value holding only
        /// some bits of Test12 does not match that case, though it may still match Test1.
        /// </summary>
        public static bool IsTestOutputType(EmbededTerminalType type)
        {
            if ((type & EmbededTerminalType.Test1) == EmbededTerminalType.Test1 ||
                (type & EmbededTerminalType.Test12) == EmbededTerminalType.Test12 ||
                (type & EmbededTerminalType.Test1234) == EmbededTerminalType.Test1234)
            {
                return true;
            }

            return false;
        }

        private EmbededTerminalType DefaultConfiguredType { get; set; }

        public override int AssignedCount
        {
            get => assignedCount_;

            protected set
            {
                // The base setter runs first so assignedCount_ already holds the new count when
                // checked; e.g. removing the last contact sets 0 and restores the default type.
                base.AssignedCount = value;
                // Set the configured type back to the default type if all assigned contacts removed.
                if (assignedCount_ == 0)
                {
                    ConfiguredType = DefaultConfiguredType;
                }
            }
        }
    }
}
