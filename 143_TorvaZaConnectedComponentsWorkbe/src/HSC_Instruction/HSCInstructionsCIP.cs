using System;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.Micro800.Controller.AccessDataSvc;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// The HSC instruction configuration file: one record a plug-in slot in the instruction mode,
    /// each with its two counters. Layout, in big-endian words: the record count, then per record
    /// the slot ID, the application mode and the counters (HscCounterDataAccess).
    /// </summary>
    [Serializable]
    public class HSCInstructionsCIP : CIPFile
    {
        private const int BytePerWord = 2;
        private const int RecordHeaderWords = 2;
        private const int CountersPerRecord = 2;

        private List<HSCInstructionInfo> hscInstructionInfos = new List<HSCInstructionInfo>();

        // File instance 362 is chosen here (no file names one); the size starts as the empty file, its record
        // count word, and ToPacket sets it to the written records.
        public HSCInstructionsCIP()
            : base(362, BytePerWord)
        {
        }

        /// <summary>Gets the configured HSC instruction records.</summary>
        public List<HSCInstructionInfo> HscInstructionInfos
        {
            get { return hscInstructionInfos; }
        }

        /// <summary>Adds the record of a plug-in slot (0-based) unless it has one.</summary>
        public void AddHscInstruction(int slot, eMotionHscMode mode)
        {
            ushort slotID = (ushort)(slot + 1);
            if (!hscInstructionInfos.Any(x => x.SlotID == slotID))
            {
                hscInstructionInfos.Add(new HSCInstructionInfo(slotID, mode));
            }
        }

        /// <summary>Removes the record of a plug-in slot (0-based).</summary>
        public void RemoveHscInstruction(int slot)
        {
            hscInstructionInfos.RemoveAll(x => x.SlotID == slot + 1);
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_HSCInstructionCIP;
        }

        public override string GetDescription()
        {
            return "HSC Instruction Configuration";
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            Guid action = uploadDownloadType == eUploadDownload.Download ? SuperTDBConstants.GUID_Download : SuperTDBConstants.GUID_Upload;
            return new UploadDownloadInfo(uploadDownloadType, new List<Guid>() { action }, 29);
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            int recordSize = (RecordHeaderWords * BytePerWord) + (CountersPerRecord * HscCounterDataAccess.CounterSize);
            byte[] data = new byte[BytePerWord + (hscInstructionInfos.Count * recordSize)];
            HscCounterDataAccess.WriteWord(data, 0, (ushort)hscInstructionInfos.Count);
            int offset = BytePerWord;
            foreach (HSCInstructionInfo info in hscInstructionInfos)
            {
                HscCounterDataAccess.WriteWord(data, offset, info.SlotID);
                HscCounterDataAccess.WriteWord(data, offset + BytePerWord, (ushort)info.HSCApplicationMode);
                offset += RecordHeaderWords * BytePerWord;
                for (int id = 0; id < CountersPerRecord; id++)
                {
                    HSCInstructionModeCounter counter = info.HscInstructionModeCounters.FirstOrDefault(x => x.Id == id) ?? new HSCInstructionModeCounter(id);
                    HscCounterDataAccess.Write(counter, data, offset);
                    offset += HscCounterDataAccess.CounterSize;
                }
            }

            FileSize = (uint)data.Length;
            return data;
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            hscInstructionInfos.Clear();
            int count = HscCounterDataAccess.ReadWord(data, 0);
            int offset = BytePerWord;
            for (int index = 0; index < count; index++)
            {
                HSCInstructionInfo info = new HSCInstructionInfo(HscCounterDataAccess.ReadWord(data, offset), (eMotionHscMode)HscCounterDataAccess.ReadWord(data, offset + BytePerWord));
                offset += RecordHeaderWords * BytePerWord;
                foreach (HSCInstructionModeCounter counter in info.HscInstructionModeCounters)
                {
                    HscCounterDataAccess.Read(counter, data, offset);
                    offset += HscCounterDataAccess.CounterSize;
                }

                hscInstructionInfos.Add(info);
            }

            FileSize = (uint)data.Length;
        }
    }

    /// <summary>
    /// The HSC instruction record of one plug-in slot (1-based, as MotionHSCInfo.SlotID).
    /// </summary>
    [Serializable]
    public class HSCInstructionInfo
    {
        private readonly List<HSCInstructionModeCounter> counters = new List<HSCInstructionModeCounter>();

        public HSCInstructionInfo(ushort slotID, eMotionHscMode mode)
        {
            SlotID = slotID;
            HSCApplicationMode = mode;
            counters.Add(new HSCInstructionModeCounter(0));
            counters.Add(new HSCInstructionModeCounter(1));
        }

        public ushort SlotID { get; set; }

        public eMotionHscMode HSCApplicationMode { get; set; }

        public List<HSCInstructionModeCounter> HscInstructionModeCounters
        {
            get { return counters; }
        }
    }

    /// <summary>
    /// One counter of an HSC instruction: its mode and settings.
    /// </summary>
    [Serializable]
    public class HSCInstructionModeCounter
    {
        public HSCInstructionModeCounter(int id)
        {
            Id = id;
            DefaultSet();
        }

        public int Id { get; private set; }

        public uint Mode { get; set; }

        public bool IsCounterWork { get; set; }

        public CounterType RingOrLinear { get; set; }

        public InvertZInputMode InvertZInput { get; set; }

        public DinvMode Dinv { get; set; }

        public DinhMode Dinh { get; set; }

        public TPMode TouchProbe { get; set; }

        public PresetMode Preset { get; set; }

        public HoldMode Hold { get; set; }

        public UserUnitMode UserUnitValue { get; set; }

        public uint NumberOfPulse { get; set; }

        public uint TimePeriod { get; set; }

        public uint PulsePerUserUnit { get; set; }

        /// <summary>
        /// Sets the factory values: the counter disabled, each setting at its first value and the
        /// pulse settings at their defaults.
        /// </summary>
        public void DefaultSet()
        {
            Mode = PPICDConstants.HscInstructionDisabledCounterMode;
            IsCounterWork = false;
            RingOrLinear = default(CounterType);
            InvertZInput = default(InvertZInputMode);
            Dinv = default(DinvMode);
            Dinh = default(DinhMode);
            TouchProbe = default(TPMode);
            Preset = default(PresetMode);
            Hold = default(HoldMode);
            UserUnitValue = default(UserUnitMode);
            NumberOfPulse = PPICDConstants.HscInstructionCounterDefaultNumberofPulse;
            TimePeriod = PPICDConstants.HscInstructionCounterDefaultTimePerid;
            PulsePerUserUnit = PPICDConstants.HscInstructionCounterDefaultPulsePerUserUnit;
        }
    }
}
