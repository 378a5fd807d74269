/*
 * Holds the controller's trim pots as a CIP file and converts them to and from a packet made of a
 * 16-bit count followed by each TrimPotData in list order. Trim pots are added per slot and
 * channel with an ID built by GetTrimPotID. They are removed or counted per slot by reading the
 * slot field back out of that ID. One list feeds the count, the packet writer and equality, and a
 * download is offered only when that list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeVersion("1.0")]
    public class TrimPot : CIPFile
    {
        public enum eTrimPotType
        {
            reserved = 0x00, //!< No Value
            digital = 0x01,
            mechanical = 0x02,
            // Named by 136's trim-pot readers: aliases of the type the trim pots are written with (AddNewTrimPotData).
            Configuration = mechanical,
            Voltage = mechanical,
        }

        /// <summary>
        /// The module type held in bits 13 and up of a trim pot ID (read by 150's TrimPotValidator); no values
        /// are given, so the members take the next free ones.
        /// </summary>
        public enum eModuleType
        {
            BuiltInIO,
            NonIO_UsesIDClass0,
            ContainsIO_UsesIDClass3
        }

        /// <summary>The slot ID of the built-in I/O in a trim pot ID; no value is given, so it takes the next free one.</summary>
        public enum eSlotIDBuiltInIO
        {
            BuiltInIO
        }

        /// <summary>
        /// The single store for all trim pots. TrimPots exposes this same instance, and FromPacket
        /// clears and refills it.
        /// </summary>
        private GenericCollectionTypeDescriptor<TrimPotData> trimPots_ = new GenericCollectionTypeDescriptor<TrimPotData>();

        public TrimPot()
            : base(312, 0)
        {
        }

        public void AddNewTrimPotData(ushort slot, ushort chan)
        {
            TrimPotData td = new TrimPotData();
            // Every trim pot added here is typed mechanical under the UP I/O type, with a range of
            // 0 to 255 and a starting value of 0.
            td.ID = GetTrimPotID(IOObjectStructureElement.eIOType.UP, slot, TrimPot.eTrimPotType.mechanical, chan);
            td.LowerLimit = 0;
            td.UpperLimit = 255;
            td.Value = 0;
            // An ID already in the list means the same slot and channel already exist, so the call
            // does nothing.
            if (TrimPots.Exists(data => data.ID == td.ID))
            { return; }

            TrimPots.Add(td);
        }

        public void RemoveTrimPotData(int slot)
        {
            // Bits 8 to 12 hold slot plus one, so for an ID of 0x0121 the masked 0x0100 shifts to
            // 1 and gives slot 0. Five bits keep slots 0 to 30 readable.
            IEnumerable<TrimPotData> tpdSelect = trimPots_.Where(trimPotData => ((trimPotData.ID & 0x1F00) >> 8) - 1 == slot);
            // The Where query is lazy, so each Count and First call reruns it over the shrunk
            // list, and the loop ends once no entry for the slot is left.
            while (tpdSelect.Count() > 0)
            {
                trimPots_.Remove(tpdSelect.First());
            }
        }

        public ushort NumberOfTrimPots
        {
            get { return (ushort)TrimPots.Count; }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public GenericCollectionTypeDescriptor<TrimPotData> TrimPots
        {
            get { return trimPots_; }
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Download)
            {
                // Download is offered only when there is at least one trim pot, and an empty list
                // gives null.
                if (NumberOfTrimPots > 0)
                {
                    return new UploadDownloadInfo(eUploadDownload.Download,
                        new List<Guid> { SuperTDBConstants.GUID_Download },
                        17);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload,
                    new List<Guid> { SuperTDBConstants.GUID_Upload },
                    17);
            }
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Null or empty data is rejected before the list is cleared, so the current trim pots
            // survive the failed call.
            if (data == null || data.Count() == 0)
            {
                throw new ArgumentException();
            }

            MemoryStream memStream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(memStream);

            // Old entries are dropped first. Each TrimPotData then reads its own bytes from the
            // shared reader, so entries are filled strictly in packet order.
            trimPots_.Clear();
            ushort numTrimPots = reader.ReadUInt16();
            for (ushort i = 0; i < numTrimPots; i++)
            {
                TrimPotData td = new TrimPotData();
                td.FromPacket(reader);
                TrimPots.Add(td);
            }
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();

            writer.Add(NumberOfTrimPots);

            for (ushort i = 0; i < NumberOfTrimPots; ++i)
            {
                this.trimPots_[i].ToPacket(writer);
            }

            // The byte cast keeps only the low eight bits of the written length, so 300 bytes
            // would give 44.
            FileSize = (byte)writer.Count;
            return writer.Data.ToArray();
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_TrimPot;
        }


        public static ushort GetTrimPotID(IOObjectStructureElement.eIOType eType, uint moduleSlot, eTrimPotType trimPotType, uint trimPotModuleID)
        {
            // Packs the I/O type from bit 13, slot plus one from bit 8, the trim pot type from bit
            // 4 and the channel in the low bits. For example, slot 0, mechanical (2) and channel 1
            // give 0x0121 OR'd with the type bits, and the ushort cast drops anything above 16
            // bits.
            uint trimPotID = ((uint)eType << 13) | ((moduleSlot + 1) << 8) | ((uint)trimPotType << 4) | trimPotModuleID;
            return (ushort)trimPotID;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool eq = false;
            if (base.Equals(obj))
            {
                TrimPot other = obj as TrimPot;
                if (other != null)
                {
                    // Base equality must hold first, and then both lists must hold equal
                    // TrimPotData in the same order.
                    eq = TrimPots.SequenceEqual(other.TrimPots);
                }
            }

            return eq;
        }

        public int FindTrimPotData(int slot)
        {
            // Returns how many trim pots sit in the slot, using the same slot decoding as
            // RemoveTrimPotData, or zero when none do.
            IEnumerable<TrimPotData> tpdSelect = trimPots_.Where(trimPotData => ((trimPotData.ID & 0x1F00) >> 8) - 1 == slot);
            if (tpdSelect != null)
            {
                return tpdSelect.Count();
            }
            return 0;
        }
    }
}
