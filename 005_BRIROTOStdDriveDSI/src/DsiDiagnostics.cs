using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.Cip.Basic;
using BRIROTO.StdDrive.DSI.Properties;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// DSI Diagnostic.  Implements IDsiDiagnostics and is read only.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "To Be Determined: Review code")]
    internal class DsiDiagnostics : DsiParameters, IDsiDiagnostics, IComparableModuleData
    {
        /// <summary>
        /// Reference to logger
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Static MELVIZA Data
        //======================================================================
        //         Static MELVIZA Data
        //======================================================================
        /// <summary>
        /// The guid for this type.
        /// </summary>
        internal const String IDsiDiagnosticsGuid = "6f5b71d4-2707-4bb0-b8f4-e34180d2217f";

        /// <summary>
        /// Version1
        /// </summary>
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected static readonly Version Version1 = new Version(1, 0);
        #endregion

        #region Construction
        //======================================================================
        //         Construction
        //======================================================================
        /// <summary>
        /// Constructor
        /// </summary>
        public DsiDiagnostics()
            : base(new Guid(IDsiDiagnosticsGuid))
        {
            // The diagnostic-typed list backs the public Parameters property, and the read-only
            // wrapper is built over it.
            m_parameters = new SortedList<UInt16, IDsiDiagnosticItem>();
            m_roParameters = new ReadOnlySortedList<UInt16, IDsiDiagnosticItem>(m_parameters);

            // A second list holds the same items typed as IDsiParameterItem for the IDsiParameters
            // interface. Both lists are filled together in InitializeDsi.
            m_params = new SortedList<UInt16, IDsiParameterItem>();
            m_roParams = new ReadOnlySortedList<UInt16, IDsiParameterItem>(m_params);
        }

        /// <summary>
        /// This explicit implementation serves IDsiParameters callers. The public Parameters
        /// property hides the base one with the diagnostic-typed view.
        /// </summary>
        ReadOnlySortedList<UInt16, IDsiParameterItem> IDsiParameters.Parameters
        {
            get { return m_roParams; }
        }

        protected override CacheableObject CloneWithoutData()
        {
            // The clone starts with empty lists; its parameters come from its own initialization.
            return new DsiDiagnostics();
        }

        #endregion

        #region IDsiParameters Members

        private SortedList<UInt16, IDsiDiagnosticItem> m_parameters;
        private ReadOnlySortedList<UInt16, IDsiDiagnosticItem> m_roParameters;

        private SortedList<UInt16, IDsiParameterItem> m_params;
        private ReadOnlySortedList<UInt16, IDsiParameterItem> m_roParams;

        #region IDsiDiagnostics Members

        /// <summary>
        /// The Parameters on the device.
        /// </summary>
        /// <value></value>
        public new ReadOnlySortedList<UInt16, IDsiDiagnosticItem> Parameters
        {
            [DebuggerStepThrough]
            get { return m_roParameters; }
        }

        #endregion

        #region Load & Upload

        #region DefinitionLoadRatio
        /// <summary>
        /// A non zero ratio used to determine how much of a LongTask's 
        /// proportion is related to the amount of data being read into the
        /// module when the module is loaded from the Definition Stream. 
        /// </summary>
        /// <value></value>
        public override UInt32 DefinitionLoadRatio { [DebuggerStepThrough] get { return 300; } }
        #endregion

        #region ConfigLoadRatio
        /// <summary>
        /// A ratio used to determine how much of a LongTask's proportion
        /// is related to the amount of device Configuration Data being read 
        /// into the device when the module is loaded from the Configuration Stream.  
        /// This should only be non-zero if the module supports DownloadConfigData.
        /// </summary>
        /// <value></value>
        public override UInt32 ConfigLoadRatio { [DebuggerStepThrough] get { return 0; } }
        #endregion

        #region NonConfigLoadRatio
        /// <summary>
        /// A ratio used to determine how much of a LongTask's proportion
        /// is related to the amount of non-configuration Data being read 
        /// into the device when the module is loaded from the Configuration Stream.  
        /// This should only be non-zero if the module supports
        /// UploadNonConfigData and the module will be loaded from the Config
        /// Stream (VersionSent != Version0).
        /// </summary>
        /// <value></value>
        public override UInt32 NonConfigLoadRatio
        {
            // This is zero when the module was initialized to Version0, because it will then not
            // be loaded from the configuration stream.
            [DebuggerStepThrough]
            get { return (InitResult.InitializedTo == Math2.Version0) ? 0u : 100u; }
        }
        #endregion

        #region UploadConfigData
        /// <summary>
        /// Upload any application Configuration Data (non-calculated constants)
        /// from the module to the device.
        /// </summary>
        /// <param name="taskData"></param>
        /// <param name="options">
        /// The option for whether non-configuration data should be uploaded.
        /// </param>
        public override ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options)
        {
            // Without the NonConfigData option nothing is read. Progress is reported as complete
            // and the call succeeds.
            if (!EnumHelper.IsBitSetUInt32(options, DsiUploadDataOptions.NonConfigData))
            {
                taskData.ProgressTask.UpdateCompletion(1, String.Empty);
                return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            }

            // When Parameters is empty, the loop never runs, so the division by a zero count never
            // happens. With 4 items, progress is reported as 0, 0.25, 0.5 and 0.75, then 1 after
            // the loop.
            double totalCount = Parameters.Count;
            double soFarCount = 0;
            foreach (IDsiDiagnosticItem item in Parameters.Values)
            {
                taskData.ProgressTask.UpdateCompletion(soFarCount / totalCount, String.Format(CultureInfo.CurrentCulture, UploadingPar(), item.Number));

                ResponseMessage<KindredData<DsiInternalValue>> response = taskData.TryTask<KindredData<DsiInternalValue>>(() => item.InternalValue.SynchronousRead(MessagePriority.OperatorInitiated));
                // The first failed read stops the upload and returns its response. Values read
                // earlier stay in place.
                if (!response.ResultInfo.IsSuccess)
                    return response;

                soFarCount++;
            }
            taskData.ProgressTask.UpdateCompletion(1, String.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        #endregion

        #region DownloadConfigData
        /// <summary>
        /// Download any application configuration and non-configuration data
        /// from the device to the module.
        /// </summary>
        /// <param name="taskData"></param>
        public override ResponseMessage DownloadConfigData(LongTaskData taskData)
        {
            // Nothing is downloaded. Progress is set to complete so the long task still finishes.
            taskData.ProgressTask.UpdateCompletion(1, String.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        #endregion

        #region SaveConfigData
        /// <summary>
        /// Saves only configuration data.
        /// </summary>
        /// <param name="options"></param>
        /// <returns>Always null; there is no configuration data to save.</returns>
        public override MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            // Callers receive null because this module has no configuration data to save.
            return null;
        }

        /// <summary>
        /// Loads from an MelvizaModuleDataStore.
        /// </summary>
        /// <param name="loadObject">The object to load from.</param>
        /// <param name="options">The load options.</param>
        public override void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            // Setting the version stamp does NOT belong in here.  By the time we
            // get to this function it is too late to confirm that the load succeeded.
        }
        #endregion

        #endregion

        #region Initialization

        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom)
        {
            // An out parameter must be assigned before any of the early returns below.
            didInitializeFrom = InitializeFrom.CannotInitialize;

            // A device in boot mode is left unloaded: this reports success, and didInitializeFrom
            // stays CannotInitialize. No support bits are read, and both parameter lists stay
            // empty.
            if (EnumHelper.IsBitSetUInt16(DeviceInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.BootMode))
                return ResultInfo.GetSuccessResult();

            // The support bits are read fresh from the device at opening, not taken from the last
            // cached read used above.
            IDsiDeviceInfo info = this.Owner.Data_GetValue<IDsiDeviceInfo>();
            ResponseMessage <KindredData<DsiSupportBits>> supportResponse =
                UpdateValue.OpeningRead<DsiSupportBits>(info.SupportBits, MessagePriority.OperatorInitiated);

            if (!supportResponse.ResultInfo.IsSuccess) return supportResponse.ResultInfo;

            // A drive without the Diagnostics support bit is not an error. Initialization
            // succeeds, but it reports CannotInitialize and loads no parameters, so Compare and
            // UploadConfigData then see an empty list.
            if(!EnumHelper.IsBitSetUInt16(supportResponse.ResponseData.Value_Data, DsiSupportBits.Diagnostics))
            {
                didInitializeFrom = InitializeFrom.CannotInitialize;
                return ResultInfo.GetSuccessResult();
            }

            // The base class loads the definitions and language data; this class only copies the
            // result into its typed lists.
            ResultInfo result = base.InitializeDsi(dbObject, langObject, loadNode, progressTask,dbCanInitFrom, langCanInitFrom, out didInitializeFrom);
            if (result.IsSuccess)
            {
                // Both typed lists are filled from the base list only after the base load
                // succeeds. On failure they stay empty. The cast relies on CreateItem below
                // producing DsiDiagnosticItem instances. SortedList.Add throws on a key that is
                // already present.
                foreach (KeyValuePair<UInt16, IDsiParameterItem> item in base.Parameters)
                {
                    m_parameters.Add(item.Key, (IDsiDiagnosticItem)item.Value);
                    m_params.Add(item.Key, item.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Formatted string that is called while setting up.
        /// This is not redundant with similar strings because
        /// this is overridden by derived classes.
        /// </summary>
        /// <returns>formatted string that represents setting up</returns>
        protected override string SettingUpPar()
        {
            return Resources.SettingUpDiagnostic;
        }

        /// <summary>
        /// Formatted string that is called while uploading.
        /// This is not redundant with similar strings because
        /// this is overridden by derived classes.
        /// </summary>
        /// <returns>formatted string that represents uploading</returns>
        protected override string UploadingPar()
        {
            return Resources.UploadingDiagnostic;
        }

        /// <summary>
        /// Creates the default item.  This is overridden so comparisons to a null value are removed
        /// and item creation is simplified to the specialized class.
        /// </summary>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="definitionData">The definition data.</param>
        /// <param name="langaugeData">The langauge data.</param>
        /// <returns>a newly created item</returns>
        protected override ResultInfo CreateItem(DsiParameters owner, UInt16 parameterNumber, DsiParameterItemDefinitionDataV2 definitionData, DsiParameterItemLanguageDataV2 langaugeData, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom, out DsiParameterItem parItem)
        {
            // Every item is created as a diagnostic item. This is what makes the cast in
            // InitializeDsi hold.
            return DsiDiagnosticItem.Create(owner, parameterNumber, definitionData, langaugeData, progressTask, canInitializeFrom, out didInitializeFrom, out parItem);
        }

        #endregion

        #region Compare

        /// <summary>
        /// True if comparison to target is supported, otherwise false.
        /// </summary>
        public bool CanCompare { get { return true; } }

        /// <summary>
        /// This header is a fixed string, unlike the other column names, which come from resources.
        /// </summary>
        private const String ReadOnlyHeader = "ReadOnly";

        /// <summary>
        /// Comparison to another module.
        /// </summary>
        /// <param name="target">Reference the other module.</param>
        /// <returns>DataSet containing comparison.</returns>
        public DataSet Compare(Module target)
        {
            DataSet retval = new DataSet(Resources.Parameters);

            // A null target produces a single table listing every source parameter.
            bool hasTarget = !object.ReferenceEquals(target, null);

            ModuleDataTable sourceData
                = new ModuleDataTable(
                    Resources.TableSourceData,
                    CompareTableType.SourceModuleData);

            DataColumn ParameterIDColumn = new DataColumn(Resources.ParameterID, typeof(int));
            DataColumn NameColumn = new DataColumn(Resources.Name, typeof(String));
            DataColumn ValueColumn = new DataColumn(Resources.Value, typeof(String));
            DataColumn UnitsColumn = new DataColumn(Resources.Units, typeof(String));
            DataColumn InternalValueColumn = new DataColumn(Resources.InternalValue, typeof(String));
            DataColumn DefaultColumn = new DataColumn(Resources.Default, typeof(String));
            DataColumn MinColumn = new DataColumn(Resources.Min, typeof(String));
            DataColumn MaxColumn = new DataColumn(Resources.Max, typeof(String));
            DataColumn ReadOnlyColumn = new DataColumn(ReadOnlyHeader, typeof(bool));

            sourceData.Columns.Add(ParameterIDColumn);
            sourceData.Columns.Add(NameColumn);
            sourceData.Columns.Add(ValueColumn);
            sourceData.Columns.Add(UnitsColumn);
            sourceData.Columns.Add(InternalValueColumn);
            sourceData.Columns.Add(DefaultColumn);
            sourceData.Columns.Add(MinColumn);
            sourceData.Columns.Add(MaxColumn);
            sourceData.Columns.Add(ReadOnlyColumn);

            // Working copies are made so the Remove calls below never change m_parameters.
            SortedList<UInt16, IDsiDiagnosticItem> source = new SortedList<UInt16, IDsiDiagnosticItem>(m_parameters);
            SortedList<UInt16, IDsiDiagnosticItem> target_list = new SortedList<UInt16, IDsiDiagnosticItem>();

            IList<UInt16> numbers = new List<UInt16>(source.Keys);
            if (hasTarget)
            {
                IDsiDiagnostics dsiTarget;

                target.Data_TryGetValue(out dsiTarget);

                // If the target module has no diagnostics data, the result is a DataSet with no
                // tables at all.
                if (object.ReferenceEquals(dsiTarget, null))
                    return retval;

                foreach (UInt16 num in dsiTarget.Parameters.Keys)
                    target_list.Add(num, dsiTarget.Parameters[num]);

                ModuleDataTable targetData
                    = new ModuleDataTable(
                        Resources.TableTargetData,
                        CompareTableType.TargetModuleData);

                DataColumn ParameterIDTargetColumn = new DataColumn(Resources.ParameterID, typeof(int));
                DataColumn NameTargetColumn = new DataColumn(Resources.Name, typeof(String));
                DataColumn ValueTargetColumn = new DataColumn(Resources.Value, typeof(String));
                DataColumn UnitsTargetColumn = new DataColumn(Resources.Units, typeof(String));
                DataColumn InternalValueTargetColumn = new DataColumn(Resources.InternalValue, typeof(String));
                DataColumn DefaultTargetColumn = new DataColumn(Resources.Default, typeof(String));
                DataColumn MinTargetColumn = new DataColumn(Resources.Min, typeof(String));
                DataColumn MaxTargetColumn = new DataColumn(Resources.Max, typeof(String));
                DataColumn ReadOnlyTargetColumn = new DataColumn(ReadOnlyHeader, typeof(bool));

                targetData.Columns.Add(ParameterIDTargetColumn);
                targetData.Columns.Add(NameTargetColumn);
                targetData.Columns.Add(ValueTargetColumn);
                targetData.Columns.Add(UnitsTargetColumn);
                targetData.Columns.Add(InternalValueTargetColumn);
                targetData.Columns.Add(DefaultTargetColumn);
                targetData.Columns.Add(MinTargetColumn);
                targetData.Columns.Add(MaxTargetColumn);
                targetData.Columns.Add(ReadOnlyTargetColumn);

                SortedList<UInt16, ValuePair<DataRow, DataRow>> rowsList = new SortedList<UInt16, ValuePair<DataRow, DataRow>>();

                IList<UInt16> target_numbers = new List<UInt16>(target_list.Keys);
                foreach (ushort number in numbers)
                {
                    DataRow sourceRow = sourceData.NewRow();
                    DataRow targetRow = targetData.NewRow();

                    IDsiDiagnosticItem sourceItem = source[number];
                    // The ParameterID column is typed int. The DataRow converts the assigned
                    // number string to that type.
                    sourceRow[Resources.ParameterID] = sourceItem.Number.ToString();
                    sourceRow[Resources.Name] = sourceItem.Name;
                    sourceRow[Resources.Value] = sourceItem.ScaledValue.LastRead.Value_String;
                    sourceRow[Resources.Units] = sourceItem.Units;
                    sourceRow[Resources.InternalValue] = sourceItem.InternalValue.LastRead.Value_String;
                    sourceRow[Resources.Default] = sourceItem.DefaultScaledData.Value_String;
                    sourceRow[Resources.Min] = sourceItem.MinimumScaledData.Value_String;
                    sourceRow[Resources.Max] = sourceItem.MaximumScaledData.Value_String;
                    sourceRow[ReadOnlyHeader] = sourceItem.Descriptor.ReadOnly;

                    // The target row always gets the parameter number, even when the target has no
                    // such parameter. This keeps the two tables row-aligned by number, with the
                    // other target cells left empty.
                    targetRow[Resources.ParameterID] = sourceItem.Number;

                    if (target_numbers.Contains(number))
                    {
                        IDsiDiagnosticItem targetItem = target_list[number];

                        // A pair of rows is kept only when the internal or the scaled value
                        // differs. Parameters with equal values are dropped from both working
                        // lists, so they appear in neither table.
                        if (sourceItem.InternalValue.LastRead.Value_Data != targetItem.InternalValue.LastRead.Value_Data
                            || sourceItem.ScaledValue.LastRead.Value_Data != targetItem.ScaledValue.LastRead.Value_Data)
                        {
                            targetRow[Resources.Name] = targetItem.Name;
                            targetRow[Resources.Value] = targetItem.ScaledValue.LastRead.Value_String;
                            targetRow[Resources.Units] = targetItem.Units;
                            targetRow[Resources.InternalValue] = targetItem.InternalValue.LastRead.Value_String;
                            targetRow[Resources.Default] = targetItem.DefaultScaledData.Value_String;
                            targetRow[Resources.Min] = targetItem.MinimumScaledData.Value_String;
                            targetRow[Resources.Max] = targetItem.MaximumScaledData.Value_String;
                            targetRow[ReadOnlyHeader] = targetItem.Descriptor.ReadOnly;
                        }
                        else
                        {
                            // The continue skips the row-pair creation below, so equal parameters
                            // produce no rows.
                            source.Remove(number);
                            target_list.Remove(number);
                            continue;
                        }
                        // Matched numbers are removed from target_list, so the second loop sees
                        // only parameters that exist in the target alone.
                        target_list.Remove(number);
                    }
                    source.Remove(number);
                    // Source parameters missing from the target still produce a pair, with a
                    // target row holding only the number.
                    rowsList.Add(number, new ValuePair<DataRow, DataRow>(sourceRow, targetRow));
                }

                // After the first loop, only the target's extra parameters remain. The list is
                // copied because target_list is changed inside the loop.
                target_numbers = new List<UInt16>(target_list.Keys);
                foreach (ushort targetNumber in target_numbers)
                {
                    DataRow sourceRow = sourceData.NewRow();
                    DataRow targetRow = targetData.NewRow();

                    IDsiDiagnosticItem targetItem = target_list[targetNumber];
                    // This mirrors the source-only case: the source row carries only the number,
                    // so the pair still lines up.
                    sourceRow[Resources.ParameterID] = targetItem.Number;

                    targetRow[Resources.ParameterID] = targetItem.Number.ToString();
                    targetRow[Resources.Name] = targetItem.Name;
                    targetRow[Resources.Value] = targetItem.ScaledValue.LastRead.Value_String;
                    targetRow[Resources.Units] = targetItem.Units;
                    targetRow[Resources.InternalValue] = targetItem.InternalValue.LastRead.Value_String;
                    targetRow[Resources.Default] = targetItem.DefaultScaledData.Value_String;
                    targetRow[Resources.Min] = targetItem.MinimumScaledData.Value_String;
                    targetRow[Resources.Max] = targetItem.MaximumScaledData.Value_String;
                    targetRow[ReadOnlyHeader] = targetItem.Descriptor.ReadOnly;

                    target_list.Remove(targetNumber);
                    rowsList.Add(targetNumber, new ValuePair<DataRow, DataRow>(sourceRow, targetRow));
                }

                // rowsList is keyed by parameter number, so both tables are filled in ascending
                // number order. Each source row is added together with its target row, so row
                // index N refers to the same parameter in both tables. The number keys are unique
                // because target-only numbers were never in the source.
                foreach (KeyValuePair<UInt16, ValuePair<DataRow, DataRow>> kvp in rowsList)
                {
                    sourceData.Rows.Add(kvp.Value.Value1);
                    targetData.Rows.Add(kvp.Value.Value2);
                }

                // Both tables are added only when a target with diagnostics exists.
                retval.Tables.Add(sourceData);
                retval.Tables.Add(targetData);
            }
            else
            {
                // The values in the array must follow the column order added above.
                foreach (UInt16 number in numbers)
                {
                    IDsiDiagnosticItem sourceItem = source[number];
                    sourceData.Rows.Add(new Object[]
                    {
                        sourceItem.Number.ToString(),
                        sourceItem.Name,
                        sourceItem.ScaledValue.LastRead.Value_String,
                        sourceItem.Units,
                        sourceItem.InternalValue.LastRead.Value_String,
                        sourceItem.DefaultScaledData.Value_String,
                        sourceItem.MinimumScaledData.Value_String,
                        sourceItem.MaximumScaledData.Value_String,
                        sourceItem.Descriptor.ReadOnly
                    });
                    source.Remove(number);
                }

                retval.Tables.Add(sourceData);
            }

            return retval;
        }
        #endregion
    }

    #endregion
}
