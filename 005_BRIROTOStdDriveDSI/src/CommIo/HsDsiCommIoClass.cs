/*
 * Binds a DSI communication I/O module to the host I/O object's to-drive and to-network datalink
 * collections and works with those datalinks. It builds controller tag lists from them, saves and
 * loads their values as config data, reads them from or writes them to the device, and compares
 * them with defaults or with another module. Port 0 takes the owner's port-0 collections, and any
 * other port takes the port-1 collections of the node's primary module. That binding is retried
 * whenever the node's ports change. InitializeDsi must run before the other members are useful:
 * most of them test ToDriveHostDatalinks for null and return an empty or success-only result when
 * binding has not happened. HsDsiCommIoCompareAttributes is a separate holder of four boolean
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml;
using PropertyChanged;
using BRIROTO.BasicObjects;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.CommIo
{
    /// <summary>
    /// Module data for one communication I/O port, identified to the base class by
    /// IHsDsiCommIoGuid; the datalink collections it exposes belong to the host I/O object, not to
    /// this instance.
    /// </summary>
    class HsDsiCommIoClass : DsiModuleData, IHsDsiCommIoClass
    {
        #region Static and Const Members
        /// <summary>
        /// Identifier passed to the base constructor, so every instance, including those made by
        /// CloneWithoutData, carries the same data GUID.
        /// </summary>
        internal const string IHsDsiCommIoGuid = @"980366FF-77CF-453D-8990-3C384BD92E57";
        #endregion

        public HsDsiCommIoClass()
            : base(new Guid(IHsDsiCommIoGuid))
        {
        }

        #region PF520 Versioning
        protected override Version ObjectVersion
        {
            get { return Version2_PF520; }
        }
        #endregion

        #region Overrides of ModuleData

        /// <summary>
        /// Binds the datalink collections for this port. didInitializeFrom starts as
        /// DeviceAlreadyInitialized, so every early return reports that value, and only a completed
        /// binding reports UsedDeviceObject. Each path returns success, even when no host could be
        /// found.
        /// </summary>
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.DeviceAlreadyInitialized;

            // When the device's last-read support bits include BootMode, binding is skipped
            // entirely, so the collections keep their previous values (null if never set) and the
            // tag and compare methods return empty results.
            if (0 != ((ushort)DeviceInfo.SupportBits.LastRead.Value_Data & (ushort)DsiSupportBits.BootMode))
            {
                return ResultInfo.GetSuccessResult();
            }

            // Port 0 is served by the host I/O data of this module's own owner, using the host's
            // port-0 datalink sets.
            if (0 == Port)
            {
                Host = Owner.Data_GetValue<IHsDsiHostIoClass>();
                ToDriveHostDatalinks = Host.ToDrivePort0Datalinks;
                ToNetworkHostDatalinks = Host.ToNetworkPort0Datalinks;
            }
            else
            {
                // The handler is attached before the first binding attempt, so a later port change
                // can still bind the datalinks when the primary module or its host data is missing
                // now.
                Node.PortsChanged += Node_PortsChanged;

                // A failed lookup is not treated as an error; the module simply stays unbound with
                // DeviceAlreadyInitialized reported.
                if (!UpdateHostDL())
                {
                    return ResultInfo.GetSuccessResult();
                }
            }

            didInitializeFrom = InitializeFrom.UsedDeviceObject;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Rebinds after any port change; the result is ignored because UpdateHostDL already clears
        /// the collections on failure.
        /// </summary>
        void Node_PortsChanged(object sender, PortsChanged e)
        {
            UpdateHostDL();
        }

        /// <summary>
        /// Looks up the host I/O data on the node's primary module and takes its port-1 datalink
        /// sets. Returns false when there is no primary module or it has no IHsDsiHostIoClass data.
        /// In that case Host and both collections are set to null together, so no stale references
        /// from an earlier binding remain.
        /// </summary>
        private bool UpdateHostDL()
        {
            IHsDsiHostIoClass host;

            if (Node.PrimaryModule.IsNull() || !Node.PrimaryModule.Data_TryGetValue(out host))
            {
                ToDriveHostDatalinks = null;
                ToNetworkHostDatalinks = null;
                Host = null;

                return false;
            }

            Host = host;
            ToDriveHostDatalinks = Host.ToDrivePort1Datalinks;
            ToNetworkHostDatalinks = Host.ToNetworkPort1Datalinks;

            return true;
        }

        /// <summary>
        /// Produces an unbound copy with the same data GUID; the datalink bindings are not carried
        /// over.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new HsDsiCommIoClass();
        }

        #endregion

        #region Implementation of IHsDsiCommIoClass

        /// <summary>
        /// Builds the tags the drive sends to the controller: a Command word whose value names come
        /// from DsiNetworkCommands, a Reference UINT, and then one tag per to-network datalink up
        /// to the last non-zero slot. Example: slot values [5, 0, 7, 0] end the scan at index 2,
        /// giving tags for parameter 5, a Pad, and parameter 7, so five tags in all; trailing zero
        /// slot 3 is dropped.
        /// </summary>
        public IList<HsDsiCommIoTag> GetToControllerTags()
        {
            List<HsDsiCommIoTag> result = new List<HsDsiCommIoTag>();

            // Unbound modules yield an empty list, without even the Command and Reference tags.
            if (ToNetworkHostDatalinks.IsNull())
            {
                return result;
            }

            List<String> allValues = new List<string>(Enum.GetNames(typeof (DsiNetworkCommands)));

            result.Add(new HsDsiCommIoTag(Properties.Resources.Command, false, CipDataType.WORD, allValues));
            result.Add(new HsDsiCommIoTag(Properties.Resources.Reference, false, CipDataType.UINT, null));

            // Slots 0 to 3 are assumed to exist; scanning starts from the highest one.
            int links = 3;

            // Empty-bodied loop that walks down past zero-valued slots, leaving links at the
            // highest non-zero index or -1 when all four are zero.
            for (; ((0 <= links) && (0 == ToNetworkHostDatalinks[links].LastRead.Value_Data.Value)); links--)
            {
            }

            // All slots zero: only the two fixed tags are returned.
            if (0 > links)
            {
                return result;
            }

            for (int index = 0; index <= links; index++)
            {
                DatalinkValueInfo link = ToNetworkHostDatalinks[index].LastRead.Value_Data;
                // The parameter is looked up by the datalink's value even when that value is zero;
                // in that case the lookup result is not used.
                IDsiParameterItem param = ToNetworkHostDatalinks[index].GetParameter(link.Value);

                // A zero slot below a used slot becomes a Pad placeholder and an unresolvable
                // parameter number becomes InvParam; both are created with the second constructor
                // argument set to true, unlike real parameter tags.
                if (0 == link.Value)
                {
                    result.Add(new HsDsiCommIoTag(Properties.Resources.Pad, true, CipDataType.UINT, null));
                }
                else if (param.IsNull())
                {
                    result.Add(new HsDsiCommIoTag(Properties.Resources.InvParam, true, CipDataType.UINT, null));
                }
                else
                {
                    result.Add(GetControlDatalink(param));
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a parameter's DSI type to a CIP tag type. BitEnum and Boolean become a WORD
        /// carrying 16 bit names, SignedShort becomes INT, and UnsignedShort or any other type
        /// falls through to UINT.
        /// </summary>
        private HsDsiCommIoTag GetControlDatalink(IDsiParameterItem param)
        {
            DsiParameterType dataType = param.Descriptor.ParameterType;

            switch (param.Descriptor.ParameterType)
            {
                case DsiParameterType.BitEnum:
                case DsiParameterType.Boolean:
                    // The direct cast requires BitEnum and Boolean parameters to implement
                    // IDsiParameterEnumItem.
                    return new HsDsiCommIoTag(param.Name, false, CipDataType.WORD, GetEnumText((IDsiParameterEnumItem) param));
                case DsiParameterType.SignedShort:
                    return new HsDsiCommIoTag(param.Name, false, CipDataType.INT, null);
                case DsiParameterType.UnsignedShort:
                default:
                    return new HsDsiCommIoTag(param.Name, false, CipDataType.UINT, null);
            }
        }

        /// <summary>
        /// Returns one text per bit of a 16-bit word, in bit order 0 to 15, or null when param is
        /// null. A bit without an entry in EnumValues gets the Bit_Enum format filled with its
        /// number; for example, if bit 3 has no text, entry 3 is Bit_Enum formatted with "3".
        /// </summary>
        private List<String> GetEnumText(IDsiParameterEnumItem param)
        {
            string text;

            if (param.IsNull())
            {
                return null;
            }

            List<String> result = new List<string>();

            // A byte counter is enough because only values 0 to 15 are visited, matching the 16
            // bits of the WORD tag type.
            for (byte value = 0; value < 16; value++)
            {
                if (!param.EnumValues.TryGetValue(value, out text))
                {
                    text = string.Format(Properties.Resources.Bit_Enum, value.ToString());
                }
                
                result.Add(text);
            }

            return result;
        }

        /// <summary>
        /// Mirror of GetToControllerTags for the opposite direction: a Status word named from
        /// DsiNetworkStatuses, a Feedback UINT, then the to-drive datalinks up to the last non-zero
        /// slot, with the same Pad and InvParam handling.
        /// </summary>
        public IList<HsDsiCommIoTag> GetFromControllerTags()
        {
            List<HsDsiCommIoTag> result = new List<HsDsiCommIoTag>();

            if (ToDriveHostDatalinks.IsNull())
            {
                return result;
            }

            List<String> allValues = new List<string>(Enum.GetNames(typeof(DsiNetworkStatuses)));

            result.Add(new HsDsiCommIoTag(Properties.Resources.Status, false, CipDataType.WORD, allValues));
            result.Add(new HsDsiCommIoTag(Properties.Resources.Feedback, false, CipDataType.UINT, null));
            
            int links = 3;

            // Same downward scan as the to-controller list, so trailing zero slots produce no
            // tags.
            for (; ((0 <= links) && (0 == ToDriveHostDatalinks[links].LastRead.Value_Data.Value)); links--)
            {
            }

            if (0 > links)
            {
                return result;
            }

            for (int index = 0; index <= links; index++)
            {
                DatalinkValueInfo link = ToDriveHostDatalinks[index].LastRead.Value_Data;
                IDsiParameterItem param = ToDriveHostDatalinks[index].GetParameter(link.Value);

                if (0 == link.Value)
                {
                    result.Add(new HsDsiCommIoTag(Properties.Resources.Pad, true, CipDataType.UINT, null));
                }
                else if (param.IsNull())
                {
                    result.Add(new HsDsiCommIoTag(Properties.Resources.InvParam, true, CipDataType.UINT, null));
                }
                else
                {
                    result.Add(GetControlDatalink(param));
                }
            }

            return result;
        }
        #endregion

        #region Implementation of IDsiModuleData

        /// <summary>
        /// Both collections are assigned together by InitializeDsi and UpdateHostDL and are null
        /// while unbound. Several methods therefore test only ToDriveHostDatalinks before also
        /// indexing ToNetworkHostDatalinks.
        /// </summary>
        public ReadOnlyCollection<IHsDsiDatalinkValue> ToDriveHostDatalinks { get; private set; }
        public ReadOnlyCollection<IHsDsiDatalinkValue> ToNetworkHostDatalinks { get; private set; }


        /// <summary>
        /// Copied unchanged into saved config data and back out again on load.
        /// </summary>
        public XmlNode CustomXmlTag { get; set; }

        /// <summary>
        /// DoNotNotify keeps the PropertyChanged weaver from raising change notifications for Host.
        /// </summary>
        [DoNotNotify]
        public IHsDsiHostIoClass Host { get; private set; }

        /// <summary>
        /// Snapshots the raw last-read values of slots 0 to 3 of both directions into the config
        /// object, together with the custom XML, data GUID, a copy of the owner's module ID parts
        /// and the config version. When unbound, the datalink arrays are left as the new config
        /// object created them.
        /// </summary>
        public MelvizaModuleDataStore SaveConfigData()
        {
            HsDsiCommIoConfigData configObj = new HsDsiCommIoConfigData();

            configObj.CustomXmlTag = CustomXmlTag;

            if (ToDriveHostDatalinks.IsNotNull())
            {
                for (int index = 0; index < 4; index++)
                {
                    configObj.ToDriveDatalinks[index] = ToDriveHostDatalinks[index].LastRead.Value_Data.Value;
                    configObj.ToNetworkDatalinks[index] = ToNetworkHostDatalinks[index].LastRead.Value_Data.Value;
                }
            }

            configObj.DataGuid = DataGuid;
            configObj.ModuleID = new UnknownId(Owner.ModuleID.AllIdParts);
            configObj.SavedVersion = ConfigDataVersion;

            return configObj;
        }

        /// <summary>
        /// Restores saved datalink values into the bound parameters without touching the device;
        /// DownloadConfigData later writes these LastRead values out. The cast requires an
        /// HsDsiCommIoConfigData, and nothing is restored into datalinks while unbound, although
        /// CustomXmlTag is still taken.
        /// </summary>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            HsDsiCommIoConfigData loadData = (HsDsiCommIoConfigData) loadObject;

            CustomXmlTag = loadData.CustomXmlTag;

            if (ToDriveHostDatalinks.IsNotNull())
            {
                for (int index = 0; index < 4; index++)
                {
                    DsiParameterInternalValue paramValue = (DsiParameterInternalValue)ToDriveHostDatalinks[index].Parameter.InternalValue;
                    // Each saved raw value is expanded into full internal data stamped with the
                    // saved UTC time, so the restored reading carries the time it was saved rather
                    // than the load time.
                    KindredData<DsiInternalValue> internalValue = paramValue.ParameterItem.GetFullInternalData(loadData.ToDriveDatalinks[index], loadData.UtcTimeStamp);
                    KindredData<DsiScaledValue> scaledValue;

                    paramValue.LastRead = internalValue;
                    // The scaled LastRead is set from whatever the conversion's out value holds,
                    // whether or not it reports success.
                    paramValue.ParameterItem.TryConvertInternalToScaled(internalValue, out scaledValue);
                    ((DsiParameterScaledValue)paramValue.ParameterItem.ScaledValue).LastRead = scaledValue;

                    // Only concrete HsDsiDatalinkValue instances have UpdateValue, so other
                    // implementations keep just the parameter-level update.
                    if (ToDriveHostDatalinks[index] as HsDsiDatalinkValue != null)
                    {
                        ((HsDsiDatalinkValue)ToDriveHostDatalinks[index]).UpdateValue(internalValue.Value_Data.Value, internalValue.UtcTimeStamp);
                    }

                    paramValue = (DsiParameterInternalValue)ToNetworkHostDatalinks[index].Parameter.InternalValue;
                    internalValue = paramValue.ParameterItem.GetFullInternalData(loadData.ToNetworkDatalinks[index], loadData.UtcTimeStamp);
                    paramValue.LastRead = internalValue;
                    paramValue.ParameterItem.TryConvertInternalToScaled(internalValue, out scaledValue);
                    ((DsiParameterScaledValue)paramValue.ParameterItem.ScaledValue).LastRead = scaledValue;

                    if (ToNetworkHostDatalinks[index] as HsDsiDatalinkValue != null)
                    {
                        ((HsDsiDatalinkValue)ToNetworkHostDatalinks[index]).UpdateValue(internalValue.Value_Data.Value, internalValue.UtcTimeStamp);
                    }
                }
            }
        }

        /// <summary>
        /// Supplies an empty config object of the type LoadConfigData casts to.
        /// </summary>
        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new HsDsiCommIoConfigData();
        }

        #region UploadDownload
        /// <summary>
        /// Reads every datalink parameter from the device, to-drive first and then to-network,
        /// storing the results through SynchronousRead. Progress is stepsComplete over the total
        /// count: with 4 + 4 datalinks, three finished reads show 3 / 8 = 0.375. The first failed
        /// read is returned at once, without setting progress to 1. Unbound modules only report
        /// completion and success.
        /// </summary>
        public ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options)
        {
            if (ToDriveHostDatalinks.IsNotNull())
            {
                double progressStep = ToDriveHostDatalinks.Count + ToNetworkHostDatalinks.Count;
                double stepsComplete = 0;

                foreach (IHsDsiDatalinkValue dl in ToDriveHostDatalinks)
                {
                    taskData.ProgressTask.UpdateCompletion(stepsComplete / progressStep, string.Format(Properties.Resources.UploadingDatalink, dl.Parameter.Name));
                    // TryTask runs the read on behalf of the long task and returns its response,
                    // which is checked immediately below.
                    ResponseMessage<KindredData<DsiInternalValue>> readResult = taskData.TryTask(() => dl.Parameter.InternalValue.SynchronousRead());

                    if (!readResult.ResultInfo.IsSuccess)
                    {
                        return readResult;
                    }

                    stepsComplete++;
                }

                foreach (IHsDsiDatalinkValue dl in ToNetworkHostDatalinks)
                {
                    taskData.ProgressTask.UpdateCompletion(stepsComplete / progressStep, string.Format(Properties.Resources.UploadingDatalink, dl.Parameter.Name));
                    ResponseMessage<KindredData<DsiInternalValue>> readResult = taskData.TryTask(() => dl.Parameter.InternalValue.SynchronousRead());

                    if (!readResult.ResultInfo.IsSuccess)
                    {
                        return readResult;
                    }

                    stepsComplete++;
                }
            }

            taskData.ProgressTask.UpdateCompletion(1, String.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }

        /// <summary>
        /// Writes each datalink parameter's current LastRead value back to the device at normal
        /// priority, in the same order and with the same progress and stop-on-first-failure
        /// behaviour as UploadConfigData.
        /// </summary>
        public ResponseMessage DownloadConfigData(LongTaskData taskData)
        {
            if (ToDriveHostDatalinks.IsNotNull())
            {
                double progressStep = ToDriveHostDatalinks.Count + ToNetworkHostDatalinks.Count;
                double stepsComplete = 0;

                foreach (IHsDsiDatalinkValue dl in ToDriveHostDatalinks)
                {
                    taskData.ProgressTask.UpdateCompletion(stepsComplete / progressStep, string.Format(Properties.Resources.DownloadingDatalink, dl.Parameter.Name));
                    ResponseMessage<KindredData<DsiInternalValue>> readResult = taskData.TryTask(() => dl.Parameter.InternalValue.SynchronousWrite(dl.Parameter.InternalValue.LastRead.Value_Data, MessagePriority.Normal));

                    if (!readResult.ResultInfo.IsSuccess)
                    {
                        return readResult;
                    }

                    stepsComplete++;
                }

                foreach (IHsDsiDatalinkValue dl in ToNetworkHostDatalinks)
                {
                    taskData.ProgressTask.UpdateCompletion(stepsComplete / progressStep, string.Format(Properties.Resources.DownloadingDatalink, dl.Parameter.Name));
                    ResponseMessage<KindredData<DsiInternalValue>> readResult = taskData.TryTask(() => dl.Parameter.InternalValue.SynchronousWrite(dl.Parameter.InternalValue.LastRead.Value_Data, MessagePriority.Normal));

                    if (!readResult.ResultInfo.IsSuccess)
                    {
                        return readResult;
                    }

                    stepsComplete++;
                }
            }

            taskData.ProgressTask.UpdateCompletion(1, String.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        #endregion
        #region Compare
        /// <summary>
        /// Lists datalinks whose parameter value differs from its default, excluding parameter
        /// numbers in the owner's ignore list. The Source column shows the datalink's last read
        /// value and the Default column shows the default formatted through GetFullValue. Unbound
        /// modules return a DataSet with no tables.
        /// </summary>
        public DataSet CompareToDefaults()
        {
            DataSet compareResults = new DataSet(Properties.Resources.Datalinks);

            if (ToDriveHostDatalinks.IsNull())
            {
                return compareResults;
            }

            ModuleDataTable resultTable = new ModuleDataTable(Properties.Resources.DefaultCompare, CompareTableType.Integrity);
            DataColumn datalinkColumn = new DataColumn(Properties.Resources.Datalink, typeof(String));
            DataColumn sourceColumn = new DataColumn(Properties.Resources.Source, typeof(String));
            DataColumn defaultColumn = new DataColumn(Properties.Resources.Default, typeof(String));

            resultTable.Columns.Add(datalinkColumn);
            resultTable.Columns.Add(sourceColumn);
            resultTable.Columns.Add(defaultColumn);

            foreach (IHsDsiDatalinkValue dl in ToDriveHostDatalinks)
            {
                // The test compares the parameter's internal value text with the default text,
                // while the row displays the datalink's own last-read text.
                if (!dl.Parameter.Owner.ToIgnore.Contains(dl.Parameter.Number) && dl.Parameter.InternalValue.LastRead.Value_String != dl.Parameter.DefaultInternalData.Value_String)
                {
                    resultTable.Rows.Add(dl.Parameter.Name, dl.LastRead.Value_String, dl.GetFullValue(dl.Parameter.DefaultInternalData.Value_Data.Value).TextEditDisplay);
                }
            }

            foreach (IHsDsiDatalinkValue dl in ToNetworkHostDatalinks)
            {
                if (!dl.Parameter.Owner.ToIgnore.Contains(dl.Parameter.Number) && dl.Parameter.InternalValue.LastRead.Value_String != dl.Parameter.DefaultInternalData.Value_String)
                {
                    resultTable.Rows.Add(dl.Parameter.Name, dl.LastRead.Value_String, dl.GetFullValue(dl.Parameter.DefaultInternalData.Value_Data.Value).TextEditDisplay);
                }
            }

            compareResults.Tables.Add(resultTable);
            return compareResults;
        }

        /// <summary>
        /// Compares this module's datalinks with another module's, slot by slot, adding a row only
        /// where the last-read texts differ or a slot exists on one side only. When the target is
        /// null or has no bound comm I/O data, every non-ignored local datalink is listed with
        /// NotApplicable as its target.
        /// </summary>
        public DataSet Compare(BRIROTO.DataModel.Module target)
        {
            DataSet compareResults = new DataSet(Properties.Resources.Datalinks);

            if (ToDriveHostDatalinks.IsNull())
            {
                return compareResults;
            }

            IHsDsiCommIoClass targetComm = null;
            // Short-circuit order matters: the target is checked for null before its data is
            // queried, and targetComm is used only if the lookup succeeded.
            bool targetHasData = (!ReferenceEquals(target, null)) && target.Data_TryGetValue(out targetComm) && targetComm.ToDriveHostDatalinks.IsNotNull();
            ModuleDataTable resultTable = new ModuleDataTable(Properties.Resources.Datalinks, CompareTableType.Integrity);

            resultTable.Columns.Add(Properties.Resources.Datalink);
            resultTable.Columns.Add(Properties.Resources.Source);
            resultTable.Columns.Add(Properties.Resources.Target);

            if (targetHasData)
            {
                for (int index = 0; index < ToDriveHostDatalinks.Count; index++)
                {
                    // The ignore list is checked only against the local parameter; a skipped slot
                    // is neither compared nor reported.
                    if (ToDriveHostDatalinks[index].Parameter.Owner.ToIgnore.Contains(ToDriveHostDatalinks[index].Parameter.Number))
                    {
                        continue;
                    }

                    if (index < targetComm.ToDriveHostDatalinks.Count)
                    {
                        if (ToDriveHostDatalinks[index].LastRead.Value_String != targetComm.ToDriveHostDatalinks[index].LastRead.Value_String)
                        {
                            resultTable.Rows.Add(ToDriveHostDatalinks[index].Parameter.Name, ToDriveHostDatalinks[index].LastRead.Value_String, targetComm.ToDriveHostDatalinks[index].LastRead.Value_String);
                        }
                    }
                    else
                    {
                        resultTable.Rows.Add(ToDriveHostDatalinks[index].Parameter.Name, ToDriveHostDatalinks[index].LastRead.Value_String, Properties.Resources.NotApplicable);
                    }
                }

                // Target slots beyond the local count are listed with NotApplicable as source and
                // are not filtered by any ignore list; with 4 local and 6 target slots, indices 4
                // and 5 would be added.
                for (int index = ToDriveHostDatalinks.Count; index < targetComm.ToDriveHostDatalinks.Count; index++)
                {
                    resultTable.Rows.Add(targetComm.ToDriveHostDatalinks[index].Parameter.Name, Properties.Resources.NotApplicable, targetComm.ToDriveHostDatalinks[index].LastRead.Value_String);
                }

                for (int index = 0; index < ToNetworkHostDatalinks.Count; index++)
                {
                    if (ToNetworkHostDatalinks[index].Parameter.Owner.ToIgnore.Contains(ToNetworkHostDatalinks[index].Parameter.Number))
                    {
                        continue;
                    }

                    if (index < targetComm.ToNetworkHostDatalinks.Count)
                    {
                        if (ToNetworkHostDatalinks[index].LastRead.Value_String != targetComm.ToNetworkHostDatalinks[index].LastRead.Value_String)
                        {
                            resultTable.Rows.Add(ToNetworkHostDatalinks[index].Parameter.Name, ToNetworkHostDatalinks[index].LastRead.Value_String, targetComm.ToNetworkHostDatalinks[index].LastRead.Value_String);
                        }
                    }
                    else
                    {
                        resultTable.Rows.Add(ToNetworkHostDatalinks[index].Parameter.Name, ToNetworkHostDatalinks[index].LastRead.Value_String, Properties.Resources.NotApplicable);
                    }
                }

                // Same treatment of surplus target slots for the to-network direction.
                for (int index = ToNetworkHostDatalinks.Count; index < targetComm.ToNetworkHostDatalinks.Count; index++)
                {
                    resultTable.Rows.Add(targetComm.ToNetworkHostDatalinks[index].Parameter.Name, Properties.Resources.NotApplicable, targetComm.ToNetworkHostDatalinks[index].LastRead.Value_String);
                }
            }
            else
            {
                foreach (IHsDsiDatalinkValue dl in ToDriveHostDatalinks)
                {
                    if (!dl.Parameter.Owner.ToIgnore.Contains(dl.Parameter.Number))
                    {
                        resultTable.Rows.Add(dl.Parameter.Name, dl.LastRead.Value_String, Properties.Resources.NotApplicable);
                    }
                }

                foreach (IHsDsiDatalinkValue dl in ToNetworkHostDatalinks)
                {
                    if (!dl.Parameter.Owner.ToIgnore.Contains(dl.Parameter.Number))
                    {
                        resultTable.Rows.Add(dl.Parameter.Name, dl.LastRead.Value_String, Properties.Resources.NotApplicable);
                    }
                }
            }

            compareResults.Tables.Add(resultTable);
            return compareResults;
        }

        /// <summary>
        /// Comparison is offered unconditionally; an unbound module simply produces an empty
        /// DataSet.
        /// </summary>
        public bool CanCompare
        {
            get { return true; }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Plain holder of four flags for input and output difference and invalidity; the constructor
    /// sets each one to false.
    /// </summary>
    public class HsDsiCommIoCompareAttributes
    {
        public HsDsiCommIoCompareAttributes()
        {
            InputDifferent = false;
            OutputDifferent = false;
            InputInvalid = false;
            OutputInvalid = false;
        }

        public bool InputDifferent { get; set; }
        public bool OutputDifferent { get; set; }
        public bool InputInvalid { get; set; }
        public bool OutputInvalid { get; set; }
    }
}
