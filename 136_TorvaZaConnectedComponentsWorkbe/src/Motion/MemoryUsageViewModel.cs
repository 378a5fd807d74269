/*
 * Presents a Micro800 controller's memory figures to a WPF view: program/data, temporary-variable,
 * embedded-file, retentive and run-mode-change memory, each as formatted text, chart values,
 * warning flags and tooltips. Every figure is read from one MemoryUsage snapshot produced by
 * Micro800Utility.CalcMicro800MemoryUsage. UpdateMemoryUsageObject replaces that snapshot, and the
 * private MemoryUsage setter then raises change notifications for the bound properties. Refreshes
 * happen at construction, when the bridge manager's post-compile handler runs (queued on the UI
 * dispatcher), and when upload mode changes. The two editable settings, temporary-variable size
 * and RMC reserved space, write into the snapshot, push it back through Micro800Utility when a
 * bridge manager exists, and then recalculate.
 */
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using SELDALOR.RunModeDownload;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SELDALOR.CCWShellUtilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public class MemoryUsageViewModel : CCWViewModelBase
    {
        /// <summary>
        /// Set only by the first constructor. It decides whether the RMC reservation list gets its
        /// extra 16384 entry, and it is copied onto every new snapshot as IsLargeMemory.
        /// </summary>
        private bool isLargeMemoryController;
        /// <summary>
        /// Choices for the RMC reserved space. This is filled by
        /// InitialReservedDataMemoryListForRmc at the end of Init and exposed as is through
        /// ReservedSpaceSize.
        /// </summary>
        private List<uint> reservedDataMemoryList;
        /// <summary>
        /// May be null. When it is null, no post-compile subscription is made and edited settings
        /// are not pushed back through Micro800Utility before recalculation.
        /// </summary>
        private ICCWBridgeManager _ccwBridgeManager;
        /// <summary>
        /// Backing field of the private MemoryUsage property. The retain byte and block getters
        /// read it directly, which gives the same object as the property.
        /// </summary>
        private MemoryUsage memoryUsage;

        /// <summary>
        /// Used when the controller model is given by flag; the base view model is built with its
        /// parameterless constructor.
        /// </summary>
        public MemoryUsageViewModel(ICCWBridgeManager bridgeManager, bool isLargeMemoryModelController = false)
        {
            isLargeMemoryController = isLargeMemoryModelController;
            _ccwBridgeManager = bridgeManager;
            Init();
        }

        /// <summary>
        /// Passes device and connection to the base view model. isLargeMemoryController keeps its
        /// default of false here, so the RMC list gets the four-entry form.
        /// </summary>
        public MemoryUsageViewModel(ICCWBridgeManager bridgeManager, IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            _ccwBridgeManager = bridgeManager;
            Init();
        }

        /// <summary>
        /// Steps run in a fixed order. The command is created first, then the first snapshot is
        /// loaded (raising notifications), then the post-compile handler is attached, and finally
        /// the RMC list is built.
        /// </summary>
        private void Init()
        {
            ExecuteBuildCommand = new RelayCommand(ExecuteBuild);
            UpdateMemoryUsageObject();
            if (_ccwBridgeManager != null)
            {
                // Unsubscribing and then subscribing leaves at most one registration of
                // OnPostCompile, if the manager matches handlers by delegate equality.
                _ccwBridgeManager.Unsubscribe(CCWBridgeManagerConstants.CCWPostCompile, OnPostCompile);
                _ccwBridgeManager.Subscribe(CCWBridgeManagerConstants.CCWPostCompile, OnPostCompile);
            }

            // Runs after the constructor has fixed the large-memory flag, so the list matches the
            // controller model.
            InitialReservedDataMemoryListForRmc();
        }

        /// <summary>
        /// Replaces the whole snapshot rather than updating its fields, so the setter's
        /// notifications fire whenever the new object differs from the old one.
        /// </summary>
        public void UpdateMemoryUsageObject()
        {
            // Dirty monitoring is off while the recalculated snapshot is assigned. The burst of
            // notifications from the setter therefore happens with monitoring disabled, and
            // monitoring is switched back on afterwards.
            SetEnableDirtyMonitor(false);
            MemoryUsage = Micro800Utility.CalcMicro800MemoryUsage();
            SetEnableDirtyMonitor(true);
        }

        #region Properties

        #region Program/Data Memory
        /// <summary>
        /// Total user memory formatted with N0 in the UI culture; for example, 131072 becomes
        /// "131,072" under en-US. No validity check is applied.
        /// </summary>
        public string MaxMemory
        {
            get
            {
                return MemoryUsage.MaxAvailableUserMemory.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// The text getters below share one pattern: when the snapshot marks a figure as not valid,
        /// the localized invalid placeholder is returned instead of a number.
        /// </summary>
        public string MemoryDataUsage
        {
            get
            {
                if (!MemoryUsage.IsMemoryUsageByDataValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.MemoryUsageByData.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string MemoryCodeUsage
        {
            get
            {
                if (!MemoryUsage.IsMemoryUsageByCodeValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.MemoryUsageByCode.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// Code usage counted in steps rather than bytes; it shares the code validity flag.
        /// </summary>
        public string MemoryCodeUsageStep
        {
            get
            {
                if (!MemoryUsage.IsMemoryUsageByCodeValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.MemoryUsageByCodeSteps.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// Needs both the code and the data figures to be valid, since the free amount depends on
        /// both.
        /// </summary>
        public string AvailableMem
        {
            get
            {
                if (!MemoryUsage.IsMemoryUsageByCodeValid || !MemoryUsage.IsMemoryUsageByDataValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.AvailableMemForDataCode.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string AvaliableData
        {
            get
            {
                if (!MemoryUsage.IsMemoryUsageByDataValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.AvaliableMemForData.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string AvaliableCode
        {
            get
            {
                if (!MemoryUsage.IsMemoryUsageByCodeValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.AvaliableMemForCode.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string AvaliableCodeStep
        {
            get
            {
                if (!MemoryUsage.IsMemoryUsageByCodeValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.AvaliableMemForCodeByStep.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// Inserts the formatted data-memory limit into a localized format string, with no validity
        /// check.
        /// </summary>
        public string MemoryDataUsageTooltip
        {
            get
            {
                return string.Format(PresentationAndUIRes.MemoryCtrlDataUsageTooltip, MemoryUsage.MaxAvailableMemoryForData.ToString("N0", CultureInfo.CurrentUICulture));
            }
        }

        /// <summary>
        /// Inserts the bytes-per-step figure into its tooltip text, with no validity check.
        /// </summary>
        public string ProgramDataUsageToolTip
        {
            get
            {
                return string.Format(PresentationAndUIRes.StepByteNumberTooltip, MemoryUsage.StepByteNumber.ToString("N0", CultureInfo.CurrentUICulture));
            }
        }

        /// <summary>
        /// When both code and data exceed their limits, this returns the combined tooltip, which
        /// quotes total user memory instead of the data limit. The code tooltip below follows the
        /// same rule.
        /// </summary>
        public string MemoryDataUsageExceedWarningTooltip
        {
            get
            {
                if (ShowCodeUsageWarning && ShowDataUsageWarning)
                {
                    return DataAndCodeExceedWarningTooltip;
                }
                return string.Format(PresentationAndUIRes.MemoryCtrlDataUsageWarningTooltip, MemoryUsage.MaxAvailableMemoryForData.ToString("N0", CultureInfo.CurrentUICulture));
            }
        }

        /// <summary>
        /// Raw amount by which data use passes its limit. Zero means within the limit, which is
        /// exactly what ShowDataUsageWarning tests.
        /// </summary>
        public uint MemoryDataUsageExceed
        {
            get
            {
                return MemoryUsage.DataExceedMemory;
            }
        }

        public string MemoryCodeUsageExceedWarningTooltip
        {
            get
            {
                if (ShowCodeUsageWarning && ShowDataUsageWarning)
                {
                    return DataAndCodeExceedWarningTooltip;
                }
                return string.Format(PresentationAndUIRes.MemoryCtrlProgramUsageWarningTooltip, MemoryUsage.MaxMemoryForCode.ToString("N0", CultureInfo.CurrentUICulture));
            }
        }

        /// <summary>
        /// Overflow in bytes; the steps variant below is exposed separately, and
        /// ShowCodeUsageWarning looks only at this byte amount.
        /// </summary>
        public uint MemoryCodeUsageExceed
        {
            get
            {
                return MemoryUsage.CodeExceedMemory;
            }
        }

        public uint MemoryCodeUsageExceedStep
        {
            get
            {
                return MemoryUsage.CodeExceedMemoryBySteps;
            }
        }

        /// <summary>
        /// True for any non-zero overflow amount; unlike the text figures, it does not check
        /// IsMemoryUsageByDataValid.
        /// </summary>
        public bool ShowDataUsageWarning
        {
            get
            {
                return MemoryUsage.DataExceedMemory != 0;
            }
        }

        public bool ShowCodeUsageWarning
        {
            get
            {
                return MemoryUsage.CodeExceedMemory != 0;
            }
        }
        #endregion

        #region Embedded File Memory
        /// <summary>
        /// The three embedded-file texts share IsEmbeddedFileUsageValid, so they switch to the
        /// placeholder together.
        /// </summary>
        public string EmbeddedFileAllocatedBytes
        {
            get
            {
                if (!MemoryUsage.IsEmbeddedFileUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.MaxAvailableEmbeddedFileSize.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string EmbeddedFileUsedBytes
        {
            get
            {
                if (!MemoryUsage.IsEmbeddedFileUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.MemoryUsageByEmbeddedFileSize.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string EmbeddedFileFreeBytes
        {
            get
            {
                if (!MemoryUsage.IsEmbeddedFileUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.EmbeddedFileFreeMemorySize.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }
        #endregion

        #region TemporaryVariable Table
        /// <summary>
        /// The only editable figure in this region. The setter does nothing if the value is
        /// unchanged. Otherwise it writes the value into the snapshot, pushes the snapshot through
        /// Micro800Utility when a bridge manager exists, then recalculates.
        /// </summary>
        public uint TempVariableReservedBytes
        {
            get
            {
                return MemoryUsage.TemporaryVariablesSize;
            }

            set
            {
                if (MemoryUsage.TemporaryVariablesSize != value)
                {
                    MemoryUsage.TemporaryVariablesSize = value;
                    if (_ccwBridgeManager != null)
                    {
                        Micro800Utility.SetMicro800MemoryUsage(MemoryUsage);
                    }
                    // The recalculated snapshot replaces the one just edited, so the shown value
                    // comes from CalcMicro800MemoryUsage rather than from the assignment above.
                    UpdateMemoryUsageObject();
                }
            }
        }

        /// <summary>
        /// The three temporary-variable texts share one validity flag, while the reserved size
        /// above stays a raw number shown regardless of validity.
        /// </summary>
        public string TempVariableAllocatedBytes
        {
            get
            {
                if (!MemoryUsage.IsTemporaryVariablesUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.TemporaryVariablesAllocatedBytes.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string TempVariableUsedBytes
        {
            get
            {
                if (!MemoryUsage.IsTemporaryVariablesUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.TemporaryVariablesUsage.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string TempVariableFreeBytes
        {
            get
            {
                if (!MemoryUsage.IsTemporaryVariablesUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.TemporaryVariablesFree.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// False while the figures are not valid. Otherwise it is true when usage exceeds the
        /// allocation; for example, 600 used of 512 allocated raises it.
        /// </summary>
        public bool ShowTempVarUsageWarning
        {
            get
            {
                if (!MemoryUsage.IsTemporaryVariablesUsageValid)
                {
                    return false;
                }
                return MemoryUsage.TemporaryVariablesUsage > MemoryUsage.TemporaryVariablesAllocatedBytes;
            }
        }

        /// <summary>
        /// Same shape as the temporary-variable warning: the figures must be valid and usage must
        /// be above the maximum embedded-file size.
        /// </summary>
        public bool ShowEmbeddedFileSizeUsageWarning
        {
            get
            {
                return MemoryUsage.IsEmbeddedFileUsageValid && MemoryUsage.MemoryUsageByEmbeddedFileSize > MemoryUsage.MaxAvailableEmbeddedFileSize;
            }
        }
        #endregion

        #region RetentiveDataMemory Table
        /// <summary>
        /// Unformatted retentive limit read straight from the snapshot; the formatted allocated,
        /// free and chart values build on it.
        /// </summary>
        public uint RetentiveDataMemoryInBytes
        {

            get
            {
                return MemoryUsage.MaxRententiveDataMemoryInBytes;
            }
        }

        public uint RetentiveDataMemoryInBlocks
        {

            get
            {
                return MemoryUsage.MaxRententiveDataMemoryInBlocks;
            }
        }

        /// <summary>
        /// Returns the limit as text only when retentive figures are valid; otherwise it returns
        /// the invalid placeholder.
        /// </summary>
        public string AllocatedRetentiveDataMemoryInBytes
        {
            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return RetentiveDataMemoryInBytes.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }
        public string AllocatedRetentiveDataMemoryInBlocks
        {
            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return RetentiveDataMemoryInBlocks.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string UsedRetentiveMemoryBytes
        {
            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsageByRetainBytes.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// Raw retained usage in bytes, read through the field; the formatted text, the free amount
        /// and the chart value derive from it.
        /// </summary>
        public uint MemoryUsageByRetainBytes
        {

            get
            {
                return memoryUsage.MemoryUsageByRetainBytes;
            }
        }

        public string UsedRetentiveMemoryBlocks
        {
            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsageByRetainBlocks.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }
        public uint MemoryUsageByRetainBlocks
        {

            get
            {
                return memoryUsage.MemoryUsageByRetainBlocks;
            }
        }

        public string FreeDataMemoryByRetainBytes
        {

            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return FreeRetentiveMemoryInBytes.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }
        /// <summary>
        /// Clamped at zero because the operands are uint. With 100 allocated and 120 used, plain
        /// subtraction would wrap to 4294967276, so the getter returns 0 instead.
        /// </summary>
        public uint FreeRetentiveMemoryInBytes
        {

            get
            {
                if (RetentiveDataMemoryInBytes <= MemoryUsageByRetainBytes)
                {
                    return 0;
                }
                return RetentiveDataMemoryInBytes - MemoryUsageByRetainBytes;
            }
        }

        public string FreeDataMemoryByRetainBlocks
        {

            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return FreeRetentiveMemoryInBlocks.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// Same clamp counted in blocks; for example, 8 allocated and 10 used gives 0.
        /// </summary>
        public uint FreeRetentiveMemoryInBlocks
        {

            get
            {
                if (RetentiveDataMemoryInBlocks <= MemoryUsageByRetainBlocks)
                {
                    return 0;
                }
                return RetentiveDataMemoryInBlocks - MemoryUsageByRetainBlocks;
            }
        }

        /// <summary>
        /// Compares the unformatted byte figures without checking validity.
        /// ShowRetentiveMemoryUsageInvalidWarning below returns false while the figures are not
        /// valid.
        /// </summary>
        public bool ShowRetentiveMemoryUsageWarning
        {
            get
            {
                return RetentiveDataMemoryInBytes < MemoryUsageByRetainBytes;
            }
        }

        public bool ShowRetentiveMemoryUsageBlockWarning
        {
            get
            {
                return RetentiveDataMemoryInBlocks < MemoryUsageByRetainBlocks;
            }
        }

        public bool ShowRetentiveMemoryUsageInvalidWarning
        {
            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return false;
                }
                return MemoryUsageByRetainBytes > RetentiveDataMemoryInBytes;
            }
        }

        /// <summary>
        /// This and the next property are exact opposites: the information icon shows when
        /// retentive figures are not valid, and chart values show otherwise.
        /// </summary>
        public bool ShowInforIconInBarChartForRetentiveMemory
        {
            get
            {
                return !MemoryUsage.IsRetentiveMemoryValid;
            }
        }

        public bool ShowValueInBarChartForRetentiveMemory
        {
            get
            {
                return MemoryUsage.IsRetentiveMemoryValid;
            }
        }

        public bool ShowRetentiveMemoryUsageInvalidBlockWarning
        {
            get
            {
                if (!MemoryUsage.IsRetentiveMemoryValid)
                {
                    return false;
                }
                return MemoryUsageByRetainBlocks > RetentiveDataMemoryInBlocks;
            }
        }

        public bool ShowInforIconInBarChartForRetentiveMemoryBlock
        {
            get
            {
                return !MemoryUsage.IsRetentiveMemoryValid;
            }
        }

        public bool ShowValueInBarChartForRetentiveMemoryBlock
        {
            get
            {
                return MemoryUsage.IsRetentiveMemoryValid;
            }
        }

        /// <summary>
        /// A not-valid state asks for a build first, then an overflow gives the warning; otherwise
        /// there is no tooltip. The block tooltip below uses the same precedence.
        /// </summary>
        public string RententiveMemoryTooltipInBarChart
        {
            get
            {
                if (!ShowValueInBarChartForRetentiveMemory)
                {
                    return PresentationAndUIRes.NeedBuildToCalculateRetentiveMemoryByteTooltip;
                }

                if (ShowRetentiveMemoryUsageWarning)
                {
                    return PresentationAndUIRes.MemoryCtrlRetentiveMemoryWarningTooltip;
                }
                return string.Empty;
            }
        }

        public string RententiveMemoryBlockTooltipInBarChart
        {
            get
            {
                if (!ShowValueInBarChartForRetentiveMemoryBlock)
                {
                    return PresentationAndUIRes.NeedBuildToCalculateRetentiveMemoryBlockTooltip;
                }

                if (ShowRetentiveMemoryUsageBlockWarning)
                {
                    return PresentationAndUIRes.MemoryCtrlRetentiveMemoryBlockWarningTooltip;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Caps the chart value at the limit so the used bar never exceeds full scale. With 1024
        /// allocated and 1500 used the chart shows 1024; with 1024 and 800 it shows 800.
        /// </summary>
        public uint RetentiveMemoryUsedBytesInChart
        {
            get
            {
                if (RetentiveDataMemoryInBytes <= MemoryUsageByRetainBytes)
                {
                    return RetentiveDataMemoryInBytes;
                }
                return MemoryUsageByRetainBytes;
            }
        }

        public uint RetentiveMemoryUsedBlocksInChart
        {
            get
            {
                if (RetentiveDataMemoryInBlocks <= MemoryUsageByRetainBlocks)
                {
                    return RetentiveDataMemoryInBlocks;
                }
                return MemoryUsageByRetainBlocks;
            }
        }
        #endregion

        #region MemoryUsage/Program/Data PieChart
        /// <summary>
        /// The non-short-circuit | evaluates both flags; for bool operands the result is the same
        /// as ||.
        /// </summary>
        public bool ShowUsageWarningInChart
        {
            get
            {
                return ShowDataUsageWarning | ShowCodeUsageWarning;
            }
        }

        /// <summary>
        /// True when either the code or the data figures are not valid; it is the exact inverse of
        /// IsValueShownInPieChart.
        /// </summary>
        public bool ShowUsageInforIconInChart
        {
            get
            {
                return !MemoryUsage.IsMemoryUsageByDataValid || !MemoryUsage.IsMemoryUsageByCodeValid;
            }
        }

        /// <summary>
        /// Caps data usage at the data limit for the chart; for example, a limit of 40000 with
        /// 45000 used charts as 40000.
        /// </summary>
        public uint MemoryDataUsageInChart
        {
            get
            {
                if (MemoryUsage.MaxAvailableMemoryForData <= MemoryUsage.MemoryUsageByData)
                {
                    return MemoryUsage.MaxAvailableMemoryForData;
                }
                return MemoryUsage.MemoryUsageByData;
            }
        }

        /// <summary>
        /// Passed through without a validity check, unlike the AvailableMem text.
        /// </summary>
        public uint AvailableInChart
        {
            get
            {
                return MemoryUsage.AvailableMemForDataCode;
            }
        }

        public uint MemoryCodeUsageInChart
        {
            get
            {
                if (MemoryUsage.MaxMemoryForCode <= MemoryUsage.MemoryUsageByCode)
                {
                    return MemoryUsage.MaxMemoryForCode;
                }
                return MemoryUsage.MemoryUsageByCode;
            }
        }

        public bool IsValueShownInPieChart
        {
            get
            {
                return MemoryUsage.IsMemoryUsageByDataValid && MemoryUsage.IsMemoryUsageByCodeValid;
            }
        }

        /// <summary>
        /// Checks run in this order: not-valid figures first, then the combined overflow, then code
        /// only, then data only; the result is empty when nothing applies. Inside the warning
        /// branch at least one flag is true, so one of the three returns is always taken there.
        /// </summary>
        public string TooltipInPieChart
        {
            get
            {
                if (ShowUsageInforIconInChart)
                {
                    return PresentationAndUIRes.MemoryUsageInvalidTooltip;
                }
               
                if (ShowUsageWarningInChart)
                {
                    if (ShowCodeUsageWarning && ShowDataUsageWarning)
                    {
                        return DataAndCodeExceedWarningTooltip;
                    }

                    if (ShowCodeUsageWarning)
                    {
                        return MemoryCodeUsageExceedWarningTooltip;
                    }

                    if (ShowDataUsageWarning)
                    {
                        return MemoryDataUsageExceedWarningTooltip;
                    }
                }

                return string.Empty;
            }
        }
        #endregion

        #region TemporaryVariable BarChart
        /// <summary>
        /// Caps temporary-variable usage at its allocation for the bar chart.
        /// </summary>
        public uint TempVariableUsedBytesInChart
        {
            get
            {
                if (MemoryUsage.TemporaryVariablesAllocatedBytes <= MemoryUsage.TemporaryVariablesUsage)
                {
                    return MemoryUsage.TemporaryVariablesAllocatedBytes;
                }
                return MemoryUsage.TemporaryVariablesUsage;
            }
        }

        /// <summary>
        /// The free figure comes straight from the snapshot, not from subtracting the capped used
        /// value.
        /// </summary>
        public uint TempVariableFreeBytesInChart
        {
            get
            {
                return MemoryUsage.TemporaryVariablesFree;
            }
        }

        public bool ShowValueInBarChart
        {
            get
            {
                return MemoryUsage.IsTemporaryVariablesUsageValid;
            }
        }

        public bool ShowInforIconInBarChart
        {
            get
            {
                return !MemoryUsage.IsTemporaryVariablesUsageValid;
            }
        }

        /// <summary>
        /// A not-valid state asks for a build first; the overflow tooltip is reached only when the
        /// figures are valid.
        /// </summary>
        public string TooltipInBarChart
        {
            get
            {
                if (ShowInforIconInBarChart)
                {
                    return PresentationAndUIRes.MemoryTempVarNeedBuildTooltip;
                }

                if (ShowTempVarUsageWarning)
                {
                    return PresentationAndUIRes.MemoryTempVarInvalidTooltip;
                }

                return string.Empty;
            }
        }
        #endregion

        #region Embedded File BarChart
        /// <summary>
        /// Caps embedded-file usage at the maximum size for the bar chart.
        /// </summary>
        public uint EmbeddedFilesUsedBytesInChart
        {
            get
            {
                if (MemoryUsage.MaxAvailableEmbeddedFileSize <= MemoryUsage.MemoryUsageByEmbeddedFileSize)
                {
                    return MemoryUsage.MaxAvailableEmbeddedFileSize;
                }
                return MemoryUsage.MemoryUsageByEmbeddedFileSize;
            }
        }

        public uint EmbeddedFilesSizeFreeBytesInChart
        {
            get
            {
                return MemoryUsage.EmbeddedFileFreeMemorySize;
            }
        }

        public bool ShowEmbeddedFileSizeValueInBarChart
        {
            get
            {
                return MemoryUsage.IsEmbeddedFileUsageValid;
            }
        }

        public bool ShowEmbeddedFileSizeInforIconInBarChart
        {
            get
            {
                return !MemoryUsage.IsEmbeddedFileUsageValid;
            }
        }

        public string EmbeddedFileSizeTooltipInBarChart
        {
            get
            {
                if (ShowEmbeddedFileSizeInforIconInBarChart)
                {
                    return PresentationAndUIRes.EmbeddedProjectVarNeedBuildTooltip;
                }

                if (ShowEmbeddedFileSizeUsageWarning)
                {
                    return PresentationAndUIRes.EmbeddedFileWarningTooltip;
                }

                return string.Empty;
            }
        }
        #endregion

        #region RMC BarChart
        /// <summary>
        /// Uses plain ToString rather than N0, so unlike the other figures no group separators are
        /// added.
        /// </summary>
        public string RunModeChangeMaxVarSize
        {
            get
            {
                if (!MemoryUsage.IsRunModeChangeUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.RunModeChangeMaxVariableSize.ToString();
            }
        }

        public string RunModeChangeAllocatedBytes
        {
            get
            {
                if (!MemoryUsage.IsRunModeChangeUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.RunModeChangeAllocationSize.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string RunModeChangeUsedBytes
        {
            get
            {
                if (!MemoryUsage.IsRunModeChangeUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.RunModeChangeDataUsage.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        public string RunModeChangeFreeBytes
        {
            get
            {
                if (!MemoryUsage.IsRunModeChangeUsageValid)
                {
                    return PresentationAndUIRes.MemoryCtrlInvalidValue;
                }
                return MemoryUsage.RunModeChangeFree.ToString("N0", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// False while RMC figures are not valid; otherwise true when data usage exceeds the
        /// allocation.
        /// </summary>
        public bool ShowRunModeChangeUsageWarning
        {
            get
            {
                if (!MemoryUsage.IsRunModeChangeUsageValid)
                {
                    return false;
                }
                return MemoryUsage.RunModeChangeDataUsage > MemoryUsage.RunModeChangeAllocationSize;
            }
        }

        /// <summary>
        /// Caps RMC usage at the allocation so the used part of the chart never exceeds it.
        /// </summary>
        public uint RunModeChangeUsedBytesInChart
        {
            get
            {
                if (MemoryUsage.RunModeChangeAllocationSize <= MemoryUsage.RunModeChangeDataUsage)
                {
                    return MemoryUsage.RunModeChangeAllocationSize;
                }
                return MemoryUsage.RunModeChangeDataUsage;
            }
        }

        public uint RunModeChangeFreeBytesInChart
        {
            get
            {
                return MemoryUsage.RunModeChangeFree;
            }
        }

        /// <summary>
        /// The warning is false whenever figures are not valid, so this flag means valid without
        /// overflow.
        /// </summary>
        public bool ShowValueInRunModeChangeBarChart
        {
            get
            {
                return MemoryUsage.IsRunModeChangeUsageValid && !ShowRunModeChangeUsageWarning;
            }
        }

        /// <summary>
        /// By the same reasoning this reduces to not-valid. When figures are valid but overflowing,
        /// neither values nor icon show, and only the warning tooltip applies.
        /// </summary>
        public bool ShowInforIconInRunModeChangeBarChart
        {
            get
            {
                return (!MemoryUsage.IsRunModeChangeUsageValid) && !ShowRunModeChangeUsageWarning;
            }
        }

        public string TooltipInRunModeChangeBarChart
        {
            get
            {
                if (ShowInforIconInRunModeChangeBarChart)
                {
                    return PresentationAndUIRes.MemoryRMCNeedBuildTooltip;
                }

                if (ShowRunModeChangeUsageWarning)
                {
                    return PresentationAndUIRes.MemoryCtrlRMCExceedMemoryWarningTooltip;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the list instance built in InitialReservedDataMemoryListForRmc itself, not a
        /// copy.
        /// </summary>
        public List<uint> ReservedSpaceSize
        {

            get
            {
                return reservedDataMemoryList;
            }
        }
        
        /// <summary>
        /// Maps between a predefined reservation key and the snapshot's reserved byte size. The
        /// getter looks up the key whose value equals the current size; if none matches,
        /// FirstOrDefault yields a default pair and so the default key.
        /// </summary>
        public RMCReserveSpaceSize SelectedReservedSpaceSizeIndex
        {
            get
            {
                return RmdConst.PredefinedRMCMemoryReservationSize.FirstOrDefault(x => x.Value == MemoryUsage.RunModeChangeReservedSpaceSize).Key;
            }

            set
            {
                // Compared against the key derived from the snapshot, so reselecting the current
                // choice causes no push and no recalculation.
                if (RmdConst.PredefinedRMCMemoryReservationSize.FirstOrDefault(x => x.Value == MemoryUsage.RunModeChangeReservedSpaceSize).Key != value)
                {
                    // The chosen key is turned into its byte size through the predefined table's
                    // indexer before being stored in the snapshot.
                    MemoryUsage.RunModeChangeReservedSpaceSize = RmdConst.PredefinedRMCMemoryReservationSize[value];
                    if (_ccwBridgeManager != null)
                    {
                        // Pushed back only when a bridge manager exists; the recalculation follows
                        // in either case.
                        Micro800Utility.SetMicro800RMCReservedSpace(MemoryUsage);
                    }
                    UpdateMemoryUsageObject();
                }
            }
        }
        #endregion

        /// <summary>
        /// Computed anew from RmdFacade on each read; the snapshot setter only raises its
        /// notification so the view re-reads it.
        /// </summary>
        public bool IsShowingRMCVisualIndicator
        {
            // Passes null as the argument of the device feature check.
            get { return RmdFacade.IsDeveloperEdition() && RmdFacade.IsRmdFeatureExistingInDevice(null); }
        }

        /// <summary>
        /// Created in Init and bound to ExecuteBuild, which starts a build through
        /// DTECommandsUtility.
        /// </summary>
        public ICommand ExecuteBuildCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Shared tooltip for when both code and data overflow; it quotes total user memory rather
        /// than either separate limit.
        /// </summary>
        private string DataAndCodeExceedWarningTooltip
        {
            get
            {
                return string.Format(PresentationAndUIRes.MemoryCtrlMemExceedWarningTooltip, MemoryUsage.MaxAvailableUserMemory.ToString("N0", CultureInfo.CurrentUICulture));
            }
        }

        /// <summary>
        /// Exposes the constructor flag to the view; nothing in this class changes it after
        /// construction.
        /// </summary>
        public bool IsLargeMemoryController
        {
            get
            {
                return isLargeMemoryController;
            }
        }

        /// <summary>
        /// Read from the SuperTDB singleton on each access; it is not tied to the snapshot and is
        /// not refreshed by its setter.
        /// </summary>
        public bool IsRetentiveMemorySupported
        {
            get
            {
               return SuperTDB.Instance.IsRetentiveDataMemorySupported;
            }
        }
        #endregion Properties

        #region Properties which need to trigger PropertyChanged of VM

        /// <summary>
        /// Single source for all the getters above. It is private, so outside code changes it only
        /// through UpdateMemoryUsageObject.
        /// </summary>
        private MemoryUsage MemoryUsage
        {
            get
            {
                return memoryUsage;
            }
            set
            {
                // Notifications fire only when the new value differs from the stored one under the
                // type's != comparison.
                if (value != memoryUsage)
                {
                    memoryUsage = value;
                    // Stamps the new snapshot with the controller flag before any notification, so
                    // bound getters re-read a complete object. The names below are plain strings
                    // that must match property names exactly: a renamed property stops refreshing,
                    // and a new bound property that reads MemoryUsage must be added here.
                    memoryUsage.IsLargeMemory = isLargeMemoryController;
                    //program/data memory
                    NotifyPropertyChanged("MaxMemory");
                    NotifyPropertyChanged("MemoryDataUsage");
                    NotifyPropertyChanged("MemoryCodeUsage");
                    NotifyPropertyChanged("MemoryCodeUsageStep");
                    NotifyPropertyChanged("AvailableMem");
                    NotifyPropertyChanged("AvaliableData");
                    NotifyPropertyChanged("AvaliableCode");
                    NotifyPropertyChanged("AvaliableCodeStep");
                    NotifyPropertyChanged("MemoryDataUsageTooltip");
                    NotifyPropertyChanged("MemoryDataUsageExceedWarningTooltip");
                    NotifyPropertyChanged("MemoryDataUsageExceed");
                    NotifyPropertyChanged("MemoryCodeUsageExceedWarningTooltip");
                    NotifyPropertyChanged("MemoryCodeUsageExceed");
                    NotifyPropertyChanged("MemoryCodeUsageExceedStep");
                    NotifyPropertyChanged("ShowDataUsageWarning");
                    NotifyPropertyChanged("ShowCodeUsageWarning");

                    //Pie chart
                    NotifyPropertyChanged("ShowUsageWarningInChart");
                    NotifyPropertyChanged("ShowUsageInforIconInChart");
                    NotifyPropertyChanged("MemoryDataUsageInChart");
                    NotifyPropertyChanged("AvailableInChart");
                    NotifyPropertyChanged("MemoryCodeUsageInChart");
                    NotifyPropertyChanged("IsValueShownInPieChart");
                    NotifyPropertyChanged("TooltipInPieChart");

                    //Temp variable
                    NotifyPropertyChanged("TempVariableReservedBytes");
                    NotifyPropertyChanged("TempVariableAllocatedBytes");
                    NotifyPropertyChanged("TempVariableUsedBytes");
                    NotifyPropertyChanged("TempVariableFreeBytes");
                    NotifyPropertyChanged("ShowTempVarUsageWarning");

                    //Temp variable chart
                    NotifyPropertyChanged("TempVariableUsedBytesInChart");
                    NotifyPropertyChanged("TempVariableFreeBytesInChart");
                    NotifyPropertyChanged("ShowValueInBarChart");
                    NotifyPropertyChanged("ShowInforIconInBarChart");
                    NotifyPropertyChanged("TooltipInBarChart");

                    //RMC
                    NotifyPropertyChanged("RunModeChangeAllocatedBytes");
                    NotifyPropertyChanged("RunModeChangeUsedBytes");
                    NotifyPropertyChanged("RunModeChangeFreeBytes");
                    NotifyPropertyChanged("ShowRunModeChangeUsageWarning");

                    //RMC Chart
                    NotifyPropertyChanged("RunModeChangeUsedBytesInChart");
                    NotifyPropertyChanged("RunModeChangeFreeBytesInChart");
                    NotifyPropertyChanged("ShowValueInRunModeChangeBarChart");
                    NotifyPropertyChanged("ShowInforIconInRunModeChangeBarChart");
                    NotifyPropertyChanged("TooltipInRunModeChangeBarChart");
                    NotifyPropertyChanged("RunModeChangeMaxVarSize");
                    // Raised so the selector derives its key again from the new reserved size.
                    NotifyPropertyChanged("SelectedReservedSpaceSizeIndex");
                    NotifyPropertyChanged("IsShowingRMCVisualIndicator");

                    //EmbeddedFile memory
                    NotifyPropertyChanged("EmbeddedFileAllocatedBytes");
                    NotifyPropertyChanged("EmbeddedFileUsedBytes");
                    NotifyPropertyChanged("EmbeddedFileFreeBytes");

                    //Embedded File Bar chart
                    NotifyPropertyChanged("EmbeddedFilesUsedBytesInChart");
                    NotifyPropertyChanged("EmbeddedFilesSizeFreeBytesInChart");
                    NotifyPropertyChanged("ShowEmbeddedFileSizeValueInBarChart");
                    NotifyPropertyChanged("ShowEmbeddedFileSizeInforIconInBarChart");
                    NotifyPropertyChanged("EmbeddedFileSizeTooltipInBarChart");

                    //retentive memorytable
                    NotifyPropertyChanged("MemoryUsageByRetainBytes");
                    NotifyPropertyChanged("FreeDataMemoryByRetainBytes");
                    NotifyPropertyChanged("ShowRetentiveMemoryUsageWarning");
                    NotifyPropertyChanged("ShowRetentiveMemoryUsageInvalidWarning");

                    //retentive BarChart
                    NotifyPropertyChanged("ShowInforIconInBarChartForRetentiveMemory");
                    NotifyPropertyChanged("ShowValueInBarChartForRetentiveMemory");
                    NotifyPropertyChanged("RetentiveMemoryUsedBytesInChart");
                    NotifyPropertyChanged("FreeRetentiveMemoryInBytes");
                    NotifyPropertyChanged("UsedRetentiveMemoryBytes");
                    NotifyPropertyChanged("AllocatedRetentiveDataMemoryInBytes");

                    NotifyPropertyChanged("MemoryUsageByRetainBlocks");
                    NotifyPropertyChanged("FreeDataMemoryByRetainBlocks");
                    NotifyPropertyChanged("ShowRetentiveMemoryUsageBlockWarning");
                    NotifyPropertyChanged("ShowRetentiveMemoryUsageInvalidBlockWarning");

                    NotifyPropertyChanged("ShowInforIconInBarChartForRetentiveMemoryBlock");
                    NotifyPropertyChanged("ShowValueInBarChartForRetentiveMemoryBlock");
                    NotifyPropertyChanged("RetentiveMemoryUsedBlocksInChart");
                    NotifyPropertyChanged("FreeRetentiveMemoryInBlocks");
                    NotifyPropertyChanged("UsedRetentiveMemoryBlocks");
                    NotifyPropertyChanged("AllocatedRetentiveDataMemoryInBlocks");

                }
            }
        }
        #endregion

        /// <summary>
        /// Post-compile handler registered in Init; its argument is ignored. The refresh is queued
        /// on the application dispatcher at Normal priority so notifications reach bindings on the
        /// UI thread. The handler returns before the refresh runs.
        /// </summary>
        void OnPostCompile(object unused)
        {
            //post the action to UI queue
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, () =>
            {
                UpdateMemoryUsageObject();
            });

        }

        /// <summary>
        /// Bound through ExecuteBuildCommand; the parameter is ignored.
        /// </summary>
        void ExecuteBuild(object obj)
        {
            DTECommandsUtility.ExecuteBuild();
        }


        /// <summary>
        /// Four choices normally, with 16384 added for large-memory controllers; 0 appears in both
        /// lists.
        /// </summary>
        private void InitialReservedDataMemoryListForRmc()
        {
            if (!isLargeMemoryController)
            {
                reservedDataMemoryList = new List<uint>() { 0, 2048, 4096, 8192 };
            }
            else
            {
                reservedDataMemoryList = new List<uint>() { 0, 2048, 4096, 8192, 16384};
            }
        }

        /// <summary>
        /// Ignores propertyName, so the same error is reported for whichever property is checked.
        /// For example, a data limit of 40000 and a temporary size of 50000 give the error with
        /// "40,000" inserted. At or below the limit it returns null, meaning no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            //Check TemporaryVariablesSize Value
            if (MemoryUsage.TemporaryVariablesSize > MemoryUsage.MaxAvailableMemoryForData)
            {
                return string.Format(PresentationAndUIRes.MemoryCtrlTempVarAllocatedErrorTooltip, MemoryUsage.MaxAvailableMemoryForData.ToString("N0", CultureInfo.CurrentUICulture));
            }
            return null;
        }

        /// <summary>
        /// Detaches the post-compile handler so the bridge manager stops calling into this
        /// instance, then runs the base cleanup.
        /// </summary>
        public override void CleanUp()
        {
            if (_ccwBridgeManager != null)
            {
                _ccwBridgeManager.Unsubscribe(CCWBridgeManagerConstants.CCWPostCompile, OnPostCompile);
            }
            base.CleanUp();
        }

        /// <summary>
        /// While a build is running, this returns right after the base call. Once building stops,
        /// it sets the CCWPostCompile value to null on the bridge manager server.
        /// </summary>
        protected override void OnBuildModeChanged(object sender, EventArgs e)
        {
            base.OnBuildModeChanged(sender, e);
            if (IsBuilding)
            {
                return;
            }
            GetCCWBridgeManagerServer().SetValue(CCWBridgeManagerConstants.CCWPostCompile, null);
        }

        /// <summary>
        /// Virtual, so a derived class can supply a different server; by default the CCWSingleton
        /// instance provides it.
        /// </summary>
        protected virtual ICCWBridgeManagerServer GetCCWBridgeManagerServer()
        {
            return CCWSingleton.Instance.GetCCWBridgeManagerServer();
        }

        /// <summary>
        /// Any change of upload mode, in either direction, triggers a recalculation after the base
        /// handling.
        /// </summary>
        protected override void OnUploadingModeChanged(object sender, EventArgs e)
        {
            base.OnUploadingModeChanged(sender, e);
            UpdateMemoryUsageObject();
        }
    }
}
