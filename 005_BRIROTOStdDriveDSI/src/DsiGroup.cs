/*
 * Represents one group inside a file: a name object plus an element object holding the parameter
 * numbers that belong to the group. Create takes saved definition and language data when present.
 * Otherwise it queries the device through the file-groups translator for the descriptor, the
 * element count, each element's parameter reference and the group name. It can also re-read the
 * name when the saved language data predates the device's data source version. After construction,
 * Upload reads the name and then the elements from the device, and Download writes them back in
 * the same order. Each step stops at the first failed result.
 */
using System;
using System.Collections.Generic;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns.ParameterItems;
using BRIROTO.StdDrive.DPI.FileGroups;
using ElnoVan;
using BRIROTO.StdDrive.DSI.FileGroup;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiGroup : IDsiGroup, IFileGroupInfo
    {
        #region Public Properties

        /// <summary>
        /// Turns the last-read element numbers into parameter objects through the shared parameter
        /// set; numbers that the set does not contain are skipped, so the list can be shorter than
        /// the element count.
        /// </summary>
        public List<IDsiParameterItem> GroupParamters
        {
            get
            {
                var returnList = new List<IDsiParameterItem>();
                IDsiParameterItem foundParameter;
                foreach (ushort parameterNumber in m_customElements.LastRead.Value_Data)
                {
                    if (Parameters.Parameters.TryGetValue(parameterNumber, out foundParameter))
                    {
                        returnList.Add(foundParameter);
                    }
                }
                return returnList;
            }
        }

        private IDsiParameters Parameters
        {
            get { return Owner.Parameters; }
        }

        public DsiFile Owner
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Sorted view of the last-read element numbers.
        /// </summary>
        public ReadOnlySortedList<ushort, ushort> Elements
        {
            get { return m_customElements.Sorted_LastRead; }
        }

        /// <summary>
        /// Returns the name value last read by the name object, not a separately stored field.
        /// </summary>
        public string Name
        {
            get { return m_groupName.LastRead.Value_Data; }
        }

        public ushort Number { get; private set; }
        public ushort Count { get; private set; }

        #endregion

        #region Private Constructors

        /// <summary>
        /// Requires definitionData to be non-null; languageData may be null, which gives an empty
        /// name.
        /// </summary>
        private DsiGroup(DsiFile owner, DsiGroupDefinitionDataV2 definitionData, DsiGroupLanguageDataV2 languageData)
        {
            m_owner = owner;
            Number = definitionData.Number;
            Descriptor = definitionData.Descriptor;

            string name = languageData.IsNull() ? string.Empty : languageData.Name.TrimNullWhite();
            m_groupName = new DsiGroupName(this, name);

            // Only the parameter number of each element definition is kept.
            var parameters = new List<ushort>();
            foreach (var el in definitionData.Elements)
            {
                parameters.Add(el.Number);
            }
            m_customElements = new DsiGroupElements(this, parameters);
        }

        #endregion




        #region Internal/Protected/Static Methods

        /// <summary>
        /// Sets dsiGroup to null first and assigns it only when construction is reached; a cancel
        /// or failure along the way returns early with dsiGroup still null.
        /// </summary>
        internal static ResultInfo Create(DsiFile owner, ushort fileNumber, ushort groupNumber, DsiGroupDefinitionDataV2 definitionData, DsiGroupLanguageDataV2 languageData,
                                          DsiFileGroups.InitInformation initInfo, out DsiGroup dsiGroup)
        {
            dsiGroup = null;

            ResultInfo result;
            // The definition is read from the device only when none was supplied and the init
            // settings permit reading the database from the connection.
            if (definitionData.IsNull() && initInfo.DbFromConnection)
            {
                result = TryGetBasicDefinitionData(owner.Owner, fileNumber, groupNumber, initInfo, out definitionData);
                if (initInfo.ProgressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!result.IsSuccess)
                {
                    return result;
                }
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }

            // Language is normally read only when none was supplied and reading language from the
            // connection is allowed.
            bool tryReadLanguage = languageData.IsNull() && initInfo.LangFromConnection;

            //double check that we actually have a default name from the file after PF520 for V1s
            if (languageData.IsNotNull() &&
                definitionData.Descriptor.HasBit(DpiFileGroupDescriptor.HasDefaultableName) &&
                initInfo.LanguageData.SavedVersion < DsiModuleData.Version2_PF520 &&
                ((IModuleData)owner.Owner).Translator.DataSourceVersion >= DsiModuleData.Version2_PF520)
            {
                // This forces a re-read even though saved language data exists: the group has a
                // defaultable name, the saved data is older than Version2_PF520, and the device's
                // data source is at least that version.
                tryReadLanguage = true;
            }

            if (tryReadLanguage)
            {
                result = TryGetBasicLanguageData(owner.Owner, fileNumber, groupNumber, initInfo, definitionData, out languageData);
                if (initInfo.ProgressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!result.IsSuccess)
                {
                    return result;
                }
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }

            // The constructor reads definitionData.Number and Elements, so a definition must be
            // available here.
            dsiGroup = new DsiGroup(owner, definitionData, languageData);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Needs one request each for the descriptor and the element count, and then one request
        /// for every element.
        /// </summary>
        internal static ResultInfo TryGetBasicDefinitionData(DsiFileGroups owner, ushort fileNumber, ushort groupNumber, DsiFileGroups.InitInformation initInformation,
                                                             out DsiGroupDefinitionDataV2 definitionData)
        {
            definitionData = null;
            ICollection<ushort> parameterReferences;

            var response1 = owner.FileGroupsTranslator.ReadGroupDescriptor(owner.DeviceInfo.Port, fileNumber, groupNumber);
            if (initInformation.ProgressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }
            if (!response1.ResultInfo.IsSuccess)
            {
                return response1.ResultInfo;
            }
            DpiFileGroupDescriptor descriptor = response1.ResponseData;

            var response2 = owner.FileGroupsTranslator.GetNumberOfElements(owner.DeviceInfo.Port, fileNumber, groupNumber, MessagePriority.Normal);
            if (initInformation.ProgressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }
            if (!response2.ResultInfo.IsSuccess)
            {
                return response2.ResultInfo;
            }

            // Builds element indices 1 through N from the reported count; for example, a count of
            // 3 gives indices 1, 2 and 3.
            var response3 = new List<ushort>(response2.ResponseData);

            for (int i = 1; i <= response2.ResponseData; i++)
            {
                response3.Add((ushort)i);
            }

            parameterReferences = response3;

            var elementDefs = new List<DsiParameterRefDefinitionDataV2>();

            foreach (ushort elementID in parameterReferences)
            {
                if (!response2.ResultInfo.IsSuccess)
                {
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error(response2.ResultInfo);
                    }
                    return response2.ResultInfo;
                }

                var elDef = new DsiParameterRefDefinitionDataV2();
                // Each index is turned into the parameter number it refers to, and the elements
                // keep index order.
                var response = owner.FileGroupsTranslator.GetParameterReference(owner.DeviceInfo.Port, fileNumber, groupNumber, elementID, MessagePriority.Normal);
                if (initInformation.ProgressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!response.ResultInfo.IsSuccess)
                {
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error(response.ResultInfo);
                    }
                    return response.ResultInfo;
                }

                elDef.Number = response.ResponseData;
                elementDefs.Add(elDef);
            }

            // The definition is built only after every element request has succeeded.
            definitionData = new DsiGroupDefinitionDataV2
            {
                Elements = elementDefs,
                Number = groupNumber,
                Descriptor = descriptor,
            };

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// languageData is set to an empty object before any request, so the caller receives a
        /// non-null object even when a cancel or failure result comes back.
        /// </summary>
        internal static ResultInfo TryGetBasicLanguageData(DsiFileGroups owner, ushort fileNumber, ushort groupNumber, DsiFileGroups.InitInformation initInformation,
                                                           DsiGroupDefinitionDataV2 definitionData, out DsiGroupLanguageDataV2 languageData)
        {
            languageData = new DsiGroupLanguageDataV2();

            string fetchedName;
            // If the descriptor has the defaultable-name bit, the default group name is requested;
            // otherwise the regular group name is requested. Either way, the Unicode flag chooses
            // between the international and the plain request.
            if (definitionData.Descriptor.IsBitSetUInt08(DpiFileGroupDescriptor.HasDefaultableName))
            {
                ResponseMessage<string> response = null;
                if (owner.DeviceInfo.Unicode)
                {
                    response = owner.FileGroupsTranslator.GetInternationalDefaultGroupName(owner.DeviceInfo.Port, fileNumber, groupNumber, MessagePriority.Normal);
                }
                else
                {
                    response = owner.FileGroupsTranslator.GetDefaultGroupName(owner.DeviceInfo.Port, fileNumber, groupNumber, MessagePriority.Normal);
                }

                if (initInformation.ProgressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!response.ResultInfo.IsSuccess)
                {
                    return response.ResultInfo;
                }
                fetchedName = response.ResponseData;
            }
            else
            {
                ResponseMessage<string> response = null;
                if (owner.DeviceInfo.Unicode)
                {
                    response = owner.FileGroupsTranslator.GetInternationalGroupName(owner.DeviceInfo.Port, fileNumber, groupNumber, MessagePriority.Normal);
                }
                else
                {
                    response = owner.FileGroupsTranslator.GetGroupName(owner.DeviceInfo.Port, fileNumber, groupNumber, MessagePriority.Normal);
                }

                if (initInformation.ProgressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!response.ResultInfo.IsSuccess)
                {
                    return response.ResultInfo;
                }
                fetchedName = response.ResponseData;
            }
            
            // Null and white characters are trimmed before storing, as the constructor also does
            // with saved names.
            languageData.Name = fetchedName.TrimNullWhite();

            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region IDsiGroup stuff
        IDsiFile IDsiGroup.Owner
        {
            get { return m_owner; }
        }

        public DpiFileGroupDescriptor Descriptor { get; private set; }

        public IDsiGroupElements CustomElements
        {
            get { return m_customElements; }
        }
        #endregion

        #region Internal/Protected Methods

        /// <summary>
        /// Builds a definition from the descriptor and the last-read element numbers.
        /// </summary>
        internal virtual DsiGroupDefinitionDataV2 GetDefinitionData()
        {
            DsiGroupDefinitionDataV2 groupDefinition = new DsiGroupDefinitionDataV2
            {
                Elements = new List<DsiParameterRefDefinitionDataV2>(),
                Number = Number,
                Descriptor = Descriptor,
            };

            bool isDynamicGroup = Descriptor.IsBitSetUInt16(DpiFileGroupDescriptor.HasDefaultableName);
            foreach (ushort element in CustomElements.LastRead.Value_Data)
            {
                var dsipdef = new DsiParameterRefDefinitionDataV2();
                // For groups with the defaultable-name bit, every element number is saved as 0, so
                // the saved definition keeps the element count but not the numbers themselves.
                dsipdef.Number = isDynamicGroup ? (ushort)0 : element;
                groupDefinition.Elements.Add(dsipdef);
            }

            return groupDefinition;
        }

        /// <summary>
        /// Output pairs with LoadLanguageData, which DsiFile calls with entries in the same group
        /// order.
        /// </summary>
        protected internal virtual DsiGroupLanguageDataV2 GetLanguageData()
        {
            DsiGroupLanguageDataV2 groupLanguageData = new DsiGroupLanguageDataV2
            {
                Name = Name.TrimNullWhite(),
            };

            return groupLanguageData;
        }

        /// <summary>
        /// Passes the saved name to the name object rather than setting a field on this class.
        /// </summary>
        protected internal virtual void LoadLanguageData(DsiGroupLanguageDataV2 groupData)
        {
            m_groupName.UpdateLanguage(groupData.Name);
        }

        #endregion




        #region IDsiGroup stuff

        public IDsiGroupName GroupName
        {
            get { return m_groupName; }
        }

        /// <summary>
        /// Reads the name first at normal priority; the element read runs only if the name read
        /// succeeds.
        /// </summary>
        public ResponseMessage Upload(LongTaskData taskData)
        {
            // Task update.
            taskData.ProgressTask.UpdateCompletion(0, string.Format(Properties.Resources.ReadingFileGroupName, Owner.Name, Number));

            // Perform the task.
            ResultInfo result = taskData.TryTask(GroupName.SynchronousRead, MessagePriority.Normal).ResultInfo;
            if (!result.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
            }

            // The elements read uses the same task data, so its progress and cancellation go to
            // the same task.
            result = taskData.TryTask(CustomElements.SynchronousRead, taskData, true).ResultInfo;
            return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
        }

        /// <summary>
        /// Writes back the last-read values, so whatever was read or loaded is what gets sent; the
        /// name is written at critical priority.
        /// </summary>
        public ResponseMessage Download(LongTaskData taskData)
        {
            // Task update.
            taskData.ProgressTask.UpdateCompletion(0, string.Format(Properties.Resources.WritingFileGroupName, Owner.Name, Number));

            // Perform the task.
            ResultInfo result = taskData.TryTask(GroupName.SynchronousWrite, GroupName.LastRead.Value_Data, MessagePriority.Critical).ResultInfo;
            if (!result.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
            }

            // Elements are written only after the name write succeeds, using the elements' own
            // last-read numbers.
            result = taskData.TryTask((ltd, g)=> g.CustomElements.SynchronousWrite(ltd, true, g.CustomElements.LastRead.Value_Data), taskData, this).ResultInfo;
            return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
        }

        #endregion

        #region Private Fields

        private DsiFile m_owner;
        private readonly DsiGroupElements m_customElements;
		private readonly DsiGroupName m_groupName;
        private static readonly ILog logger = LogManager.GetLogger(typeof(DsiGroup));

        #endregion
    }
}
