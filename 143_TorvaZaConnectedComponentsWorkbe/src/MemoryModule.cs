/*
 * Holds the state of a memory-module object. FromPacket decodes a 42-byte reply into catalog text,
 * series, revision, program name and eight flag bits. Backup and restore go out either as single
 * no-reply requests built by ActionToServiceConversion, or as polled requests through AsyncBackup
 * and AsyncRestore. The constructor registers PerformMemoryModuleAction for the five backup and
 * restore verbs, so running any of them goes to CIPConnectionWrapper.ExecuteAction with this
 * object. Both async paths draw ids from m_transactionId: each top-level call takes the next id
 * and reuses it for all of its polls.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using System.Text;
using TorvaZa.DataAccessor.Backport;
   
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeVersion("1.0")]
    public class MemoryModule : CIPFile
    {
        // MW0, 162 bytes data definition 42 bytes
        public const ushort Datalength = 42;
        /// <summary>
        /// Catalog text fills bytes 0-15 of the reply, series and revision follow at 16 and 18, and
        /// the program name therefore starts at byte 20.
        /// </summary>
        public const ushort CatalogNameLength = 16;
        /// <summary>
        /// The program name occupies bytes 20-39 of the 42-byte reply; FromPacket does not read
        /// byte 40, and byte 41 holds the flag bits.
        /// </summary>
        public const ushort UserProgramNameLength = 20;

        // Restore par 
        public const byte RestorePar = 0x10;
        /// <summary>
        /// This is the one path byte sent with Backup (0x16), as RestorePar is with Restore (0x15);
        /// the async variants add a transaction id after it.
        /// </summary>
        public const byte BackupPar = 0x00;

        // UDT Instance ID
        public const ushort WholeOpInsID = 325;     // Whole Operation
        /// <summary>
        /// Only restore has a partial variant, so ActionToServiceConversion never pairs this
        /// instance with Backup.
        /// </summary>
        public const ushort PartialInsID = 326;     // Partial Restore
        public const ushort FautlogInsID = 327;     // Fault Log only

        // Async related data
        private const int MAX_ASYNC_RETRY_NUMBER = 600;
        /// <summary>
        /// With 600 attempts 50 ms apart, a polled backup or restore sleeps about 30 s in total
        /// before it gives up with the last status, not counting request time.
        /// </summary>
        private const int ASYNC_RETRY_PERIOD = 50;      // 50 ms

        /// <summary>
        /// Shared by AsyncBackup and AsyncRestore through GenTransactionId.
        /// </summary>
        private byte m_transactionId = 0;

        /// <summary>
        /// Both StringBuilders are sized to their field widths so FromPacket can assign characters
        /// by index; raising Length pads with '\0' characters.
        /// </summary>
        public MemoryModule()
            : base(309, 18)
        {
            CatalogNum = new StringBuilder();
            CatalogNum.Length = CatalogNameLength;
            UserProgramName = new StringBuilder();
            UserProgramName.Length = UserProgramNameLength;

            // All five verbs share one handler that dispatches on action.Verb; a verb added here
            // but not listed in PerformMemoryModuleAction falls through to base.PerformAction.
            ActionDictionary.Add(SuperTDBConstants.GUID_Restore, new _PerformAction(PerformMemoryModuleAction));
            ActionDictionary.Add(SuperTDBConstants.GUID_Partial_restore, new _PerformAction(PerformMemoryModuleAction));
            ActionDictionary.Add(SuperTDBConstants.GUID_FaultLog_Restore, new _PerformAction(PerformMemoryModuleAction));
            ActionDictionary.Add(SuperTDBConstants.GUID_Backup, new _PerformAction(PerformMemoryModuleAction));
            ActionDictionary.Add(SuperTDBConstants.GUID_FaultLog_Backup, new _PerformAction(PerformMemoryModuleAction));
        }

        /// <summary>
        /// ReadOnly(true) keeps a property grid from editing these; in this class they change only
        /// through FromPacket and ClearMMData.
        /// </summary>
        [ReadOnly(true)]
        public StringBuilder CatalogNum { get; set; }

        [ReadOnly(true)]
        public UInt16 Series { get; set; }

        [ReadOnly(true)]
        public UInt16 Revision { get; set; }

        [ReadOnly(true)]
        public StringBuilder UserProgramName { get; set; }

        [ReadOnly(true)]
        public bool ValidFlag { get; set; }

        [ReadOnly(true)]
        public bool ModeBehavior { get; set; }

        [ReadOnly(true)]
        public bool LoadAlways { get; set; }

        [ReadOnly(true)]
        public bool LoadOnMemoryError { get; set; }

        [ReadOnly(true)]
        public bool FaultOverride { get; set; }

        [ReadOnly(true)]
        public bool LogicalValue { get; set; }

        [ReadOnly(true)]
        public bool MemoryModulePresent { get; set; }

        [ReadOnly(true)]
        public bool UserProgramCompatible { get; set; }

        /// <summary>
        /// Decodes one fixed 42-byte layout; cmd is not consulted, so every reply is parsed the
        /// same way.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Any other length throws before any property is touched, so a rejected reply leaves
            // the previous values as they were.
            if (data.Count() != Datalength) throw new IndexOutOfRangeException();

            // The indexed writes below need the full width, so a builder shorter than the field is
            // padded first.
            if (CatalogNum.Length < CatalogNameLength)
            {
                CatalogNum.Length = CatalogNameLength;
            }

            for (int ii = 0; ii < CatalogNameLength; ii++)
            {
                // Each byte becomes one char, so trailing zero bytes stay as '\0' characters
                // rather than being trimmed.
                CatalogNum[ii] = (char)data[ii];
            }
            // BitConverter uses host byte order; on a little-endian host, bytes 16-17 of 0x02,0x00
            // give Series 2.
            Series = BitConverter.ToUInt16(data, 16);
            Revision = BitConverter.ToUInt16(data, 18);

            // A null builder is replaced here before padding; CatalogNum gets no such check and
            // must already be non-null.
            if (UserProgramName == null) UserProgramName = new StringBuilder();

            if (UserProgramName.Length < UserProgramNameLength)
            {
                UserProgramName.Length = UserProgramNameLength;
            }

            for (int ii = 0; ii < UserProgramNameLength; ii++)
            {
                // UserProgramNameLength also serves as the start offset: 16 catalog bytes plus 2
                // series bytes plus 2 revision bytes put the name at byte 20, so bytes 20-39 are
                // read.
                UserProgramName[ii] = (char)data[UserProgramNameLength + ii];
            }

            // Byte 41 packs eight flags, most significant bit first; for example 0x81 sets
            // UserProgramCompatible and MemoryModulePresent and clears the other six.
            UserProgramCompatible = (data[41] & (1 << 7)) > 0;
            ValidFlag = (data[41] & (1 << 6)) > 0;
            ModeBehavior = (data[41] & (1 << 5)) > 0;
            LoadAlways = (data[41] & (1 << 4)) > 0;
            LoadOnMemoryError = (data[41] & (1 << 3)) > 0;
            FaultOverride = (data[41] & (1 << 2)) > 0;
            LogicalValue = (data[41] & (1 << 1)) > 0;
            MemoryModulePresent = (data[41] & (1 << 0)) > 0;
        }

        /// <summary>
        /// Returns null, so this object supplies no payload of its own for write services.
        /// </summary>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            return null;
        }

        /// <summary>
        /// Each backup or restore verb maps to exactly one no-reply request; any other action is
        /// left to the base class.
        /// </summary>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            var result = new List<ICIPServiceCommand>();

            if (action == SuperTDBConstants.GUID_Restore)
            {
                result.Add(PerformRetore(WholeOpInsID));
            }
            else if (action == SuperTDBConstants.GUID_Partial_restore)
            {
                result.Add(PerformRetore(PartialInsID));
            }
            else if (action == SuperTDBConstants.GUID_FaultLog_Restore)
            {
                result.Add(PerformRetore(FautlogInsID));
            }
            else if (action == SuperTDBConstants.GUID_Backup)
            {
                result.Add(PerformBackup(WholeOpInsID));
            }
            else if (action == SuperTDBConstants.GUID_FaultLog_Backup)
            {
                result.Add(PerformBackup(FautlogInsID));
            }
            else
            {
                return base.ActionToServiceConversion(action);
            }

            return result;
        }

        /// <summary>
        /// Perform a specific action.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns>0 if success or none-zero if failed</returns>
        public int PerformAction(Guid guid)
        {
            // Always overwritten below: it becomes ExecuteAction's code for the five supported
            // verbs, or -1 for any other GUID.
            int result = 0;

            if ((guid == SuperTDBConstants.GUID_Restore)
                || (guid == SuperTDBConstants.GUID_Partial_restore)
                || (guid == SuperTDBConstants.GUID_FaultLog_Restore)
                || (guid == SuperTDBConstants.GUID_Backup)
                || (guid == SuperTDBConstants.GUID_FaultLog_Backup))
            {
                result = CIPConnectionWrapper.ExecuteAction(guid, this);
            }
            else
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Perform action related with memory module,including restore and backup.
        /// </summary>
        /// <param name="action"></param>
        public void PerformMemoryModuleAction(IConfigAction action)
        {
            // The direct path needs a non-null CIPGuiObject; without it, even a supported verb
            // goes to base.PerformAction.
            var cipProxy = action.CCWProxy.CIPGuiObject;

            if (cipProxy != null
                && (action.Verb == SuperTDBConstants.GUID_Restore
                || action.Verb == SuperTDBConstants.GUID_Partial_restore
                || action.Verb == SuperTDBConstants.GUID_FaultLog_Restore
                || action.Verb == SuperTDBConstants.GUID_Backup
                || action.Verb == SuperTDBConstants.GUID_FaultLog_Backup))
            {
                // The result code is dropped here; callers that need it use PerformAction(Guid).
                CIPConnectionWrapper.ExecuteAction(action.Verb, this);
            }
            else
            {
                base.PerformAction(action);
            }
        }

        /// <summary>
        /// Builds a Restore request (service 0x15) with RestorePar as its only path byte and no
        /// reply, so no progress comes back; AsyncRestore is the polled form.
        /// </summary>
        public ICIPServiceCommand PerformRetore(UInt16 InstanceID)
        {
            byte[] ucServicePath = new byte[1];
            ucServicePath[0] = MemoryModule.RestorePar;
            ICIPServiceCommand fl = new CIPServiceRequestNoReply("Restore", 0x15, ClassCode, InstanceID, UInt16.MaxValue, ucServicePath);

            return fl;
        }

        /// <summary>
        /// Backup counterpart of PerformRetore: service 0x16 with BackupPar as the only path byte
        /// and no reply; AsyncBackup is the polled form.
        /// </summary>
        public ICIPServiceCommand PerformBackup(UInt16 InstanceID)
        {
            byte[] ucServicePath = new byte[1];
            ucServicePath[0] = MemoryModule.BackupPar;
            ICIPServiceCommand fl = new CIPServiceRequestNoReply("Backup", 0x16, ClassCode, InstanceID, UInt16.MaxValue, ucServicePath);

            return fl;
        }

        public override Guid GetCategory()
        {
            return SuperTDBConstants.CAT_Memory;
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_MemoryModule;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();

        }

        /// <summary>
        /// Equal only when base.Equals holds and all twelve decoded fields match, the two
        /// StringBuilders compared through StringBuilder.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var isEqual = false;
            if (base.Equals(obj))
            {
                var iObj = obj as MemoryModule;

                if (iObj != null)
                {
                    isEqual = CatalogNum.Equals(iObj.CatalogNum)
                    && Series == iObj.Series
                    && Revision == iObj.Revision
                    && UserProgramName.Equals(iObj.UserProgramName)
                    && UserProgramCompatible == iObj.UserProgramCompatible
                    && ValidFlag == iObj.ValidFlag
                    && ModeBehavior == iObj.ModeBehavior
                    && LoadAlways == iObj.LoadAlways
                    && LoadOnMemoryError == iObj.LoadOnMemoryError
                    && FaultOverride == iObj.FaultOverride
                    && LogicalValue == iObj.LogicalValue
                    && MemoryModulePresent == iObj.MemoryModulePresent;
                }
            }

            return isEqual;
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Only logic-file transfers are described, with the Upload verb and the value 16;
            // every other type returns null.
            if (uploadDownloadType == eUploadDownload.LogicFile)
            {
                var guids = new List<Guid>() { SuperTDBConstants.GUID_Upload };
                return new UploadDownloadInfo(eUploadDownload.LogicFile, guids, 16);
            }

            return null;
        }

        // Clear MM.***, which are provided by GSV MemoryModule.***, don't sync RAM back
        public void ClearMMData()
        {
            // ValidFlag, LogicalValue and MemoryModulePresent keep their values; only these five
            // flags and the program name are reset.
            LoadAlways = false;
            LoadOnMemoryError = false;
            ModeBehavior = false;
            FaultOverride = false;
            UserProgramCompatible = false;
            // Remove empties the builder and returns it, leaving Length 0; the next FromPacket
            // pads it back to 20 before writing.
            UserProgramName = UserProgramName.Remove(0, UserProgramName.Length);
        }

        /// <summary>
        /// Polls the backup service under one transaction id while the device answers 0x0B, the
        /// status on which the single-step overload reads a progress byte; any other code, 0
        /// included, ends the loop.
        /// </summary>
        public int AsyncBackup(UInt16 instance)
        {
            int result = 0;
            int retry = 0;
            byte percentage = 0;
            byte transactionId = GenTransactionId();

            // Because retry++ is post-increment, attempts 0 to 599 run; if all of them return
            // 0x0B, that code is returned and logged as a failure.
            while (retry++ < MAX_ASYNC_RETRY_NUMBER)
            {
                result = AsyncBackup(instance, transactionId, ref percentage);
                // This test is the same as result != 0x0B, so success and every other status both
                // stop polling.
                if (result == 0 || result != 0x0B)
                {
                    break;
                }

                System.Threading.Thread.Sleep(ASYNC_RETRY_PERIOD);
            }

            if (result != 0)
            {
                Utility.LogWrite(String.Format("MemoryModule AsyncBackup failed result={0}", result));
            }

            return result;
        }

        /// <summary>
        /// Same polling as AsyncBackup, but a restore reported at 95 percent or more also counts as
        /// finished, and every success is followed by a 2 s wait.
        /// </summary>
        public int AsyncRestore(UInt16 instance)
        {
            int result = 0;
            int retry = 0;
            byte percentage = 0;
            byte transactionId = GenTransactionId();

            while (retry++ < MAX_ASYNC_RETRY_NUMBER)
            {
                result = AsyncRestore(instance, transactionId, ref percentage);
                if (result == 0 || result != 0x0B)
                {
                    break;
                }
                else if (percentage >= 95)
                {
                    // For example, a 0x0B reply whose second byte is 96 becomes success without
                    // waiting for 100.
                    result = 0;
                    break;
                }

                System.Threading.Thread.Sleep(ASYNC_RETRY_PERIOD);
            }

            if (result != 0)
            {
                Utility.LogWrite(String.Format("MemoryModule AsyncRestore failed result={0}", result));
            }
            else
            {
                // A fixed 2000 ms pause after success, the 95-percent case included, before
                // control returns to the caller.
                System.Threading.Thread.Sleep(2000);
            }

            return result;
        }

        /// <summary>
        /// Sends one Backup request whose path carries BackupPar followed by the transaction id,
        /// and returns the status from SendCIPServiceCode2.
        /// </summary>
        public int AsyncBackup(UInt16 instance, byte transactionId, ref byte percentage)
        {
            int result = 0;
            byte[] receivedData = null;

            byte[] ucServicePath = new byte[2];
            ucServicePath[0] = MemoryModule.BackupPar;
            ucServicePath[1] = transactionId;

            // A new wrapper is created for every poll.
            CIPFileConnectionWrapper cip = new CIPFileConnectionWrapper(this);
            result = cip.SendCIPServiceCode2("Backup", 0x16, ClassCode, instance, UInt16.MaxValue, ucServicePath, out receivedData);

            // Progress is read only for status 0x0B with at least two reply bytes, taking byte 1
            // as the percentage; otherwise the caller's value is left unchanged.
            if (result == 0x0B && receivedData != null && receivedData.Length >= 2)
            {
                percentage = receivedData[1];
            }

            return result;
        }

        /// <summary>
        /// Restore form of the single poll: RestorePar and the transaction id as the path, service
        /// 0x15, and the same progress rule for 0x0B.
        /// </summary>
        public int AsyncRestore(UInt16 instance, byte transactionId, ref byte percentage)
        {
            int result = 0;
            byte[] receivedData = null;

            byte[] ucServicePath = new byte[2];
            ucServicePath[0] = MemoryModule.RestorePar;
            ucServicePath[1] = transactionId;

            CIPFileConnectionWrapper cip = new CIPFileConnectionWrapper(this);
            result = cip.SendCIPServiceCode2("Restore", 0x15, ClassCode, instance, UInt16.MaxValue, ucServicePath, out receivedData);

            if (result == 0x0B && receivedData != null && receivedData.Length >= 2)
            {
                percentage = receivedData[1];
            }

            return result;
        }

        public byte GenTransactionId()
        {
            // Post-increment returns the current value and then advances it, so the first id is 0;
            // in the default unchecked context 255 wraps to 0.
            return m_transactionId++;
        }
    }
}
