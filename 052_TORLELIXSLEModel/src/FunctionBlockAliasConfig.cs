using System;
using System.Collections.Generic;
using System.Linq;
using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface;
using TORLELIX.ServicesProvider;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// Keeps user-given aliases for SMF and SOF function block instances, keyed by instance ID, and
    /// moves them to and from the alias CIP file. Only IDs below the per-kind maximum given at
    /// construction are accepted.
    /// </summary>
    public class FunctionBlockAliasConfig : SafetyLogicEditorFileConfig, IFunctionBlockAliasConfig
    {
        private int maxSMFInstances_;
        private int maxSOFInstances_;

        /// <summary>
        /// The counts fix both the valid ID range and how many file entries are written and read,
        /// so they must match the entries the CIP file defines for each kind.
        /// </summary>
        public FunctionBlockAliasConfig(int smfCount, int sofCount)
        {
            this.SMFAliases = new Dictionary<int, string>();
            this.SOFAliases = new Dictionary<int, string>();

            maxSMFInstances_ = smfCount;
            maxSOFInstances_ = sofCount;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public FunctionBlockAliasConfig()
            : this((int)BELMEMEXActiveMetadata.SMFMaxInstanceCount, (int)BELMEMEXActiveMetadata.SOFMaxInstanceCount)
        {
        }

        /// <summary>
        /// SMF Alias
        /// </summary>
        private Dictionary<int, string> SMFAliases
        {
            get;
            set;
        }

        /// <summary>
        /// SOF Alias
        /// </summary>
        private Dictionary<int, string> SOFAliases
        {
            get;
            set;
        }

        /// <summary>
        /// Check SMF instance ID
        /// </summary>
        /// <param name="instanceId">ID</param>
        private void CheckSMFInstanceId(int instanceId)
        {
            // Valid IDs run from 0 to maxSMFInstances_ - 1; with a count of 0, every ID throws.
            if (instanceId < 0 || instanceId >= maxSMFInstances_)
            {
                throw new ArgumentOutOfRangeException("SMF InstanceId");
            }
        }

        /// <summary>
        /// Check SOF instance ID
        /// </summary>
        /// <param name="instanceId">ID</param>
        private void CheckSOFInstanceId(int instanceId)
        {
            if (instanceId < 0 || instanceId >= maxSOFInstances_)
            {
                throw new ArgumentOutOfRangeException("SOF InstanceId");
            }
        }

        /// <summary>
        ///Version
        /// </summary>
        public ushort Version
        {
            get;
            set;
        }

        /// <summary>
        /// Set SMF Alias
        /// </summary>
        /// <param name="instanceId">the instance of an SMF.</param>
        /// <param name="alias">the alias of the given instance.</param>
        public void SetSMFAlias(int instanceId, string alias)
        {
            CheckSMFInstanceId(instanceId);

            // A null alias is stored as an empty string, so stored values are never null when they
            // come from this setter.
            SMFAliases[instanceId] = alias ?? string.Empty;
        }

        /// <summary>
        /// Set SOF Alias
        /// </summary>
        /// <param name="instanceId">the instance of an SOF.</param>
        /// <param name="alias">the alias of the given instance.</param>
        public void SetSOFAlias(int instanceId, string alias)
        {
            CheckSOFInstanceId(instanceId);

            SOFAliases[instanceId] = alias ?? string.Empty;
        }

        /// <summary>
        /// Get SMF alias
        /// </summary>
        /// <param name="instanceId">the instance of an SMF.</param>
        /// <returns>the alias of the given instance.</returns>
        public string GetSMFAlias(int instanceId)
        {
            CheckSMFInstanceId(instanceId);

            // An instance that never had an alias set reads back as an empty string, the same as
            // one set to an empty string.
            if (SMFAliases.ContainsKey(instanceId))
            {
                return SMFAliases[instanceId];
            }

            return string.Empty;
        }

        /// <summary>
        /// Get SOF alias
        /// </summary>
        /// <param name="instanceId">the instance of an SOF.</param>
        /// <returns>the alias of the given instance.</returns>
        public string GetSOFAlias(int instanceId)
        {
            CheckSOFInstanceId(instanceId);

            if (SOFAliases.ContainsKey(instanceId))
            {
                return SOFAliases[instanceId];
            }

            return string.Empty;
        }

        /// <summary>
        /// Get a file key
        /// </summary>
        public override string CipFileKey
        {
            get { return CIPDefConsts.CIP_FunctionBlockAliasFile; }
        }

        /// <summary>
        /// Clear data
        /// </summary>
        public override void ClearConfigData()
        {
            SMFAliases.Clear();
            SOFAliases.Clear();
        }

        /// <summary>
        /// Save Aliases to CIP file
        /// </summary>
        public override void SaveToCipFile()
        {
            if (PreCheckCipFile())
            {
                // The version is written as its decimal text, for example 3 becomes "3".
                CipFile.GetCIPDataType(FBAliasesFileFullNames.Revision).Value = this.Version.ToString();

                // Every instance up to the maximum is written, including those with no alias, so
                // an unset entry in the file is overwritten with an empty string.
                int i = 0;
                for (i = 0; i < maxSMFInstances_; i++)
                {
                    SaveAliasToCIPFile(FBAliasesFileFullNames.SMFAliasFormat, i, SMFAliases);
                }

                for (i = 0; i < maxSOFInstances_; i++)
                {
                    SaveAliasToCIPFile(FBAliasesFileFullNames.SOFAliasFormat, i, SOFAliases);
                }
            }
         }

        /// <summary>
        /// Log config data
        /// </summary>
        public override void LogConfigData()
        {
            Logger.Debug("=================== Configure Data for Function Block Aliases [Begin] ===================");
            // Empty aliases are skipped, so only named instances show up in the log.
            foreach (var item in this.SMFAliases)
            {
                string alias = item.Value;
                if (!string.IsNullOrEmpty(alias))
                {
                    Logger.DebugFormat("SMF {0} : {1}", item.Key, alias);
                }
            }

            foreach (var item in this.SOFAliases)
            {
                string alias = item.Value;
                if (!string.IsNullOrEmpty(alias))
                {
                    Logger.DebugFormat("SOF {0} : {1}", item.Key, alias);
                }
            }

            Logger.Debug("=================== Configure Data for Function Block Aliases [END] ===================");
        }

        /// <summary>
        /// Save the alias of the given instance to the file.
        /// </summary>
        /// <param name="fullNameFormat">the format of the value's full name</param>
        /// <param name="instanceId">the instance id</param>
        /// <param name="aliasDictionary">the aliases to save</param>
        private void SaveAliasToCIPFile(string fullNameFormat, int instanceId, Dictionary<int, string> aliasDictionary)
        {
            // The format takes the instance ID as argument {0}, giving one file entry name per
            // instance.
            string valueFullName = string.Format(fullNameFormat, instanceId);
            var typeValue = CipFile.GetCIPDataType(valueFullName);
            // A missing entry throws after logging, which stops the rest of the save partway
            // through; entries written before it keep their new values.
            if (typeValue == null)
            {
                string error = string.Format("Does not find function block:{0}", valueFullName);
                Logger.Debug(error);
                throw new Exception(error);
            }

            string alias = string.Empty;
            // TryGetValue leaves the out value null on a miss, so it is reset to empty before
            // being written.
            if (!aliasDictionary.TryGetValue(instanceId, out alias))
            {
                alias = string.Empty;
            }

            typeValue.Value = alias;
        }

        /// <summary>
        /// Load data from the file.
        /// </summary>
        public override void LoadFromCipFile()
        {
            // Clearing first means a failed pre-check leaves no aliases at all rather than stale
            // ones.
            ClearConfigData();

            if (PreCheckCipFile())
            {
                // The revision value is cast straight to ushort, so a value outside 0 to 65535 is
                // truncated without an error.
                this.Version = (ushort)CipFile.GetCIPDataType(FBAliasesFileFullNames.Revision).RealValue;

                for (int instanceId = 0; instanceId < maxSMFInstances_; instanceId++)
                {
                    LoadAliasFromCIPFile(FBAliasesFileFullNames.SMFAliasFormat, instanceId, SMFAliases);
                }

                for (int instanceId = 0; instanceId < maxSOFInstances_; instanceId++)
                {
                    LoadAliasFromCIPFile(FBAliasesFileFullNames.SOFAliasFormat, instanceId, SOFAliases);
                }
            }
        }

        /// <summary>
        /// Load the alias of the given instance from the file.
        /// </summary>
        private void LoadAliasFromCIPFile(string fullNameFormat, int instanceId, Dictionary<int, string> aliasDictionary)
        {
            string valueFullName = string.Format(fullNameFormat, instanceId);
            var typeValue = CipFile.GetCIPDataType(valueFullName);
            if (typeValue == null)
            {
                string error = string.Format("Does not find function block:{0}", valueFullName);
                Logger.Debug(error);
                throw new Exception(error);
            }

            // The value is stored as read, bypassing the null-to-empty rule of the setters.
            aliasDictionary[instanceId] = typeValue.Value;
        }
    }
}
