/*
 * Builds one file of a device's file groups, either by querying the device through the owner's
 * translator or from saved definition and language data, and can export that data again. Create
 * sets up the file, then creates each group through DsiGroup.Create, adding it under its group
 * number. GetDefinitionData and GetLanguageData walk the groups in ascending number order.
 * LoadLanguageData(DsiFileLanguageDataV2) pairs saved entries with groups by position, so both
 * sides depend on that same order. Every device step checks the progress task for cancellation and
 * returns at the first canceled or failed result.
 */
using System;
using System.Collections.Generic;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.FileGroups;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Instances are made only through Create, because the constructor is private; the groups
    /// collection is filled there and not changed afterwards in this class.
    /// </summary>
    internal class DsiFile : IDsiFile, IFileGroupInfo
    {
        #region Public Properties
        /// <summary>
        /// Parameter lookups are passed on to the owning file-groups object, so every file of one
        /// owner shares a single parameter set.
        /// </summary>
        internal IDsiParameters Parameters
        {
            get { return Owner.Parameters; }
        }

        public DsiFileGroups Owner
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Read-only view over m_groups, keyed by group number, so groups added in Create show up
        /// here without copying.
        /// </summary>
        public ReadOnlySortedList<ushort, IDsiGroup> Groups
        {
            get { return m_roGroups; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Pairs the groups, in ascending number order, with saved entries by index rather than by
        /// group number; a group with no matching entry gets an empty name.
        /// </summary>
        protected internal virtual void LoadLanguageData(DsiFileLanguageDataV2 fileData)
        {
            Name = fileData.Name;

            DsiGroupLanguageDataV2 groupData;
            int ctr = 0;
            foreach (DsiGroup group in Groups.Values)
            {
                // For example, with three groups and two saved entries, groups 1 and 2 take
                // entries 0 and 1, and group 3 gets a new entry with an empty name.
                if (ctr >= fileData.GroupLanguageData.Count)
                {
                    groupData = new DsiGroupLanguageDataV2();
                    groupData.Name = string.Empty;
                }
                else
                {
                    groupData = fileData.GroupLanguageData[ctr];
                }
                ctr++;

                group.LoadLanguageData(groupData);
            }
        }

        /// <summary>
        /// Re-reads only the file name from the device, using the international request when the
        /// device reports Unicode support and the plain request when it does not.
        /// </summary>
        protected internal virtual ResultInfo LoadLanguageData(ProgressTask progressTask)
        {
            ResponseMessage<string> response;
            if (m_owner.DeviceInfo.Unicode)
            {
                response = m_owner.FileGroupsTranslator.GetInternationalFileName(m_owner.Port, Number, MessagePriority.Normal);
            }
            else
            {
                response = m_owner.FileGroupsTranslator.GetFileName(m_owner.Port, Number, MessagePriority.Normal);
            }
            if (!response.ResultInfo.IsSuccess)
            {
                return response.ResultInfo;
            }
            // Cancellation is checked after a successful reply, so a canceled task leaves Name
            // unchanged even though the device answered.
            if (progressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }
            Name = response.ResponseData;
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region Protected/Internal/Static Methods

        /// <summary>
        /// Sets dsiFile to null first and assigns it only after the definition and language checks
        /// pass; if a group fails later, dsiFile still points at the partly built file while a
        /// failure or cancel result is returned.
        /// </summary>
        internal static ResultInfo Create(DsiFileGroups owner, ushort fileNumber, DsiFileDefinitionDataV2 definitionData,
                                          DsiFileLanguageDataV2 languageData, DsiFileGroups.InitInformation initInfo, out DsiFile dsiFile)
        {
            dsiFile = null;

            ResultInfo result;
            int groupCount = 0;
            initInfo.ProgressTask.UpdateCompletion(string.Format(Properties.Resources.SettingUpFileGroup, fileNumber, 1));
            // Without a saved database, only the group count comes from the device; the definition
            // built here has an empty Groups list, so every group definition below is null and
            // DsiGroup.Create has to fetch it.
            if (!initInfo.DbFromSaved)
            {
                result = TryGetBasicDefinitionData(owner, fileNumber, initInfo, out groupCount, out definitionData);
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
            else
            {
                // With saved data, the number of saved group definitions sets how many groups are
                // created.
                groupCount = definitionData.Groups.Count;
            }
            // The file name is fetched only when no language data was passed in and the init
            // settings allow reading language from the connection.
            if (languageData.IsNull() && initInfo.LangFromConnection)
            {
                result = TryGetBasicLanguageData(owner, fileNumber, initInfo, out languageData);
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

            // Name falls back to an empty string when no language data exists.
            dsiFile = new DsiFile(owner)
            {
                Name = languageData == null ? string.Empty : languageData.Name,
                Number = definitionData.Number,
                Descriptor = definitionData.Descriptor,
            };

            // A missing definition or language entry for index i is passed on as null, which lets
            // DsiGroup.Create decide whether to query the device for it.
            for (int i = 0; i < groupCount; i++)
            {
                DsiGroupDefinitionDataV2 groupDef = null;
                DsiGroupLanguageDataV2 groupLang = null;

                if (definitionData.Groups.Count > i)
                {
                    groupDef = definitionData.Groups[i];
                }

                if (languageData.IsNotNull() && (languageData.GroupLanguageData.Count > i))
                {
                    groupLang = languageData.GroupLanguageData[i];
                }

                initInfo.ProgressTask.UpdateCompletion(string.Format(Properties.Resources.SettingUpFileGroup, fileNumber, i + 1));
                DsiGroup dsiGroup;
                // Group numbers passed on are 1-based: index 0 becomes group 1.
                result = DsiGroup.Create(dsiFile, fileNumber, (ushort)(i + 1), groupDef, groupLang, initInfo, out dsiGroup);
                if (initInfo.ProgressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!result.IsSuccess)
                {
                    return result;
                }
                // Groups are keyed by the number the group reports, not by the loop index.
                dsiFile.m_groups.Add(dsiGroup.Number, dsiGroup);
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Asks the device only for the group count; the returned definition carries the file
        /// number and an empty group list.
        /// </summary>
        internal static ResultInfo TryGetBasicDefinitionData(DsiFileGroups owner, ushort fileNumber, DsiFileGroups.InitInformation initInfo,
                                                             out int groupCount, out DsiFileDefinitionDataV2 definitionData)
        {
            definitionData = null;
            groupCount = 0;

            var response = owner.FileGroupsTranslator.GetNumberOfGroups(owner.DeviceInfo.Port, fileNumber, MessagePriority.Normal);
            if (initInfo.ProgressTask.Cancel)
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
            groupCount = response.ResponseData;

            definitionData = new DsiFileDefinitionDataV2
            {
                Groups = new List<DsiGroupDefinitionDataV2>(),
                Number = fileNumber,
            };

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Fetches the file name; the returned language data has an empty group list, so each
        /// group's language comes from DsiGroup.Create.
        /// </summary>
        internal static ResultInfo TryGetBasicLanguageData(DsiFileGroups owner, ushort fileNumber, DsiFileGroups.InitInformation initInfo, out DsiFileLanguageDataV2 languageData)
        {
            languageData = null;
            ResponseMessage<string> response;
            if (owner.DeviceInfo.Unicode)
            {
                response = owner.FileGroupsTranslator.GetInternationalFileName(owner.DeviceInfo.Port, fileNumber, MessagePriority.Normal);
            }
            else
            {
                response = owner.FileGroupsTranslator.GetFileName(owner.DeviceInfo.Port, fileNumber, MessagePriority.Normal);
            }
            if (initInfo.ProgressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }
            if (!response.ResultInfo.IsSuccess)
            {
                return response.ResultInfo;
            }

            languageData = new DsiFileLanguageDataV2
            {
                Name = response.ResponseData,
                GroupLanguageData = new List<DsiGroupLanguageDataV2>(),
            };

            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region Public Fields

        public string Name {get; private set;}
        public ushort Number { get; private set; }
        public ushort Count { get; private set; }

        #endregion

        #region Private Constructors

        private DsiFile(DsiFileGroups owner)
        {
            m_groups = new SortedList<ushort, IDsiGroup>();
            m_roGroups = new ReadOnlySortedList<ushort, IDsiGroup>(m_groups);
            m_owner = owner;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Groups are written in ascending number order, and each group supplies its own definition
        /// entry.
        /// </summary>
        internal virtual DsiFileDefinitionDataV2 GetDefinitionData()
        {
            DsiFileDefinitionDataV2 fileDefinition = new DsiFileDefinitionDataV2
            {
                Groups = new List<DsiGroupDefinitionDataV2>(),
                Number = Number,
            };

            foreach (DsiGroup group in m_groups.Values)
            {
                fileDefinition.Groups.Add(group.GetDefinitionData());
            }

            return fileDefinition;
        }

        /// <summary>
        /// The output matches what LoadLanguageData(DsiFileLanguageDataV2) reads back, with group
        /// entries in the same order.
        /// </summary>
        protected internal virtual DsiFileLanguageDataV2 GetLanguageData()
        {
            DsiFileLanguageDataV2 fileLanguageData = new DsiFileLanguageDataV2
            {
                GroupLanguageData = new List<DsiGroupLanguageDataV2>(),
                Name = Name,
            };

            foreach (DsiGroup group in m_groups.Values)
            {
                fileLanguageData.GroupLanguageData.Add(group.GetLanguageData());
            }

            return fileLanguageData;
        }

        #endregion

        #region IDsiFile Stuff

        IDsiFileGroups IDsiFile.Owner
        {
            get { return m_owner; }
        }

        #endregion

	    #region IFileGroupInfo Stuff

	    /// <summary>
	    /// Set once in Create from the definition data.
	    /// </summary>
	    public DpiFileGroupDescriptor Descriptor { get; private set; }

	    #endregion

	    #region Private Fields

        private DsiFileGroups m_owner;
        private readonly SortedList<ushort, IDsiGroup> m_groups;
        private readonly ReadOnlySortedList<ushort, IDsiGroup> m_roGroups;
        private static readonly ILog logger = LogManager.GetLogger(typeof(DsiFile));

        #endregion
    }
}
