/*
 * Holds an embedded I/O configuration made of input debounce entries, input calibration entries
 * and output calibration entries, each with a count. Changing a count property rebuilds the
 * matching list through ResetInputGroups, keeping existing entries and padding with defaults.
 * ToPacket writes the counts and then every entry, and records its start offset in the fixup
 * table. FromPacket seeks to the config element's address and reads the same layout back. Group id
 * 1 means debounce and 2 means calibration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Windows.Forms;
using System.Drawing.Design;
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class EmbeddedIODataElement820 : EmbeddedIODataElementBase
    {
        public const int AnalogOutputNumber = 1;

        private byte m_CalibrationGroupNumber;

        private byte m_DebounceGroupNumber;

        private byte m_OutputCalibrationGroupNumber;

        private InputCalibrationCollection inputCalibrations;

        private InputDebounceCollection inputDebounces;

        private List<OutputCalibrationconfigurationElement> outputCalibrations;

        /// <summary>
        /// Each list starts with the given count of default entries, and the output list starts
        /// with one.
        /// </summary>
        public EmbeddedIODataElement820(IOObjectEmbedded embedded, byte calibrationNum, byte debounceNum) : base(embedded)
        {
            m_OutputCalibrationGroupNumber = AnalogOutputNumber;
            m_CalibrationGroupNumber = calibrationNum;
            m_DebounceGroupNumber = debounceNum;
            inputCalibrations = new InputCalibrationCollection();
            inputDebounces = new InputDebounceCollection();
            outputCalibrations = new List<OutputCalibrationconfigurationElement>();

            for (int i = 0; i < m_DebounceGroupNumber; i++)
            {
                inputDebounces.Add(new InputDebounceConfigurationElement());
            }
            for (int i = 0; i < m_CalibrationGroupNumber; i++)
            {
                inputCalibrations.Add(new InputCalibrationConfigurationElement());
            }
            for (int i = 0; i < m_OutputCalibrationGroupNumber; i++)
            {
                outputCalibrations.Add(new OutputCalibrationconfigurationElement());
            }
        }

        public InputCalibrationCollection InputCalibrations
        {
            get { return inputCalibrations; }
            set
            {
                inputCalibrations = value;
            }
        }

        public InputDebounceCollection InputDebounces
        {
            get { return inputDebounces; }
            set { inputDebounces = value; }
        }

        public List<OutputCalibrationconfigurationElement> OutputCalibrations
        {
            get { return outputCalibrations; }
            set { outputCalibrations = value; }
        }

        public byte DebounceGroupNumber
        {
            get { return m_DebounceGroupNumber; }
            set
            {
                if (m_DebounceGroupNumber != value)
                {
                    // The field changes before ResetInputGroups runs, so its size check against
                    // the field passes and the list is rebuilt to the new length, growing or
                    // shrinking.
                    m_DebounceGroupNumber = value; 
                    ResetInputGroups(1, value);
                }
            }
        }

        public byte CalibrationGroupNumber
        {
            get { return m_CalibrationGroupNumber; }
            set
            {
                if (m_CalibrationGroupNumber != value)
                {
                    m_CalibrationGroupNumber = value;
                    ResetInputGroups(2, value);
                }
            }
        }

        public override void Initialize()
        {

        }

        /// <summary>
        /// Rebuilds the list to newSize by copying old values into new elements for the first
        /// entries and adding defaults for the rest. For example, 3 debounce entries resized to 5
        /// keep 3 copies and gain 2 with the def filter. It returns false and leaves the list alone
        /// when newSize exceeds the current count field or the id is neither 1 nor 2.
        /// </summary>
        public override bool ResetInputGroups(int configGroudID, int newSize)
        {
            if (configGroudID == 1)
            {
                if (newSize >= 0 && newSize <= m_DebounceGroupNumber)
                {
                    InputDebounceCollection copyInputDebounces = new InputDebounceCollection();
                    // A null list counts as empty, so every new entry is a default.
                    int count = inputDebounces == null ? 0 : inputDebounces.Count;
                    for (int i = 0; i < newSize; i++)
                    {
                        if (i < count)
                        {
                            copyInputDebounces.Add(new InputDebounceConfigurationElement(inputDebounces[i].InputDebounce));
                        }
                        else
                        {
                            copyInputDebounces.Add(new InputDebounceConfigurationElement(InputDebounceConfigurationElement.eInputFilter.def));
                        }
                    }
                    inputDebounces = copyInputDebounces;
                    return true;
                }
            }
            else if (configGroudID == 2)
            {
                if (newSize >= 0 && newSize <= m_CalibrationGroupNumber)
                {
                    InputCalibrationCollection copyInputCalibrations = new InputCalibrationCollection();
                    int count = inputCalibrations == null ? 0 : inputCalibrations.Count;
                    for (int i = 0; i < newSize; i++)
                    {
                        if (i < count)
                        {
                            copyInputCalibrations.Add(new InputCalibrationConfigurationElement(inputCalibrations[i].Multiplier, inputCalibrations[i].OffsetValue));
                        }
                        else
                        {
                            copyInputCalibrations.Add(new InputCalibrationConfigurationElement());
                        }
                    }
                    inputCalibrations = copyInputCalibrations;
                    return true;
                }
            }

            return false;
        }

        public override ushort GetInputGroupsCount(int configGroupsID)
        {
            switch (configGroupsID)
            {
                case 1:
                    return m_DebounceGroupNumber;
                case 2:
                    return m_CalibrationGroupNumber;
                default:
                    return 0;
            }
        }
        public override void ToPacket(OptimusWriter writer)
        {
            // Throws ApplicationException before anything is written unless the current controller
            // is a Micro820.
            if (!DeviceInfo.Instance.Controller.IsMicro820())
            {
                throw new ApplicationException("Not Micro820!");
            }
            // Only the input counts decide: with zero debounce and calibration groups nothing is
            // written and offset 0 is recorded, even though an output entry exists.
            bool hasConfigObject = m_CalibrationGroupNumber + m_DebounceGroupNumber > 0;
            fixup_.PickupBreadcrumb(FixupTable.eSubElement.ConfigObj, hasConfigObject ? (ushort)writer.Count : (ushort)0);

            if (hasConfigObject)
            {
                // The high nibble holds the output count and the low nibble the calibration count,
                // so 1 output and 4 calibrations give 0x14; the calibration count stays out of the
                // high nibble only within 0-15.
                byte group = (byte)(m_OutputCalibrationGroupNumber << 4);
                group |= m_CalibrationGroupNumber;
                writer.Add(group);
                writer.Add(m_DebounceGroupNumber);
                // FromPacket reads the same order: debounce, then calibration, then output
                // entries. Every list entry is written, so the list lengths must match the counts.
                foreach (InputDebounceConfigurationElement e in inputDebounces)
                {
                    e.ToPacket(writer);
                }
                foreach (InputCalibrationConfigurationElement e in inputCalibrations)
                {
                    e.ToPacket(writer);
                }
                foreach (var output in outputCalibrations)
                {
                    output.ToPacket(writer);
                }
            }
        }

        public override void FromPacket(OptimusReader reader)
        {
            // The config element's AddressOffset is doubled to get the stream position.
            reader.BaseStream.Seek(m_Embedded.GetConfigElement().AddressOffset * 2, SeekOrigin.Begin);
            byte group = reader.ReadByte();
            // Splits the group byte back, so 0x14 gives 4 calibrations and 1 output.
            m_CalibrationGroupNumber = (byte)(group & 0x0F);
            m_OutputCalibrationGroupNumber = (byte)(group >> 4);
            m_DebounceGroupNumber = reader.ReadByte();

            // The debounce list is resized whenever its length differs from the count read. The
            // calibration list is resized the same way, so ToPacket writes exactly the count read.
            if (inputDebounces.Count != m_DebounceGroupNumber)
            {
                ResetInputGroups(1, m_DebounceGroupNumber);
            }

            if (inputCalibrations.Count != m_CalibrationGroupNumber)
            {
                ResetInputGroups(2, m_CalibrationGroupNumber);
            }

            // Each entry is replaced by a newly parsed element, read sequentially after the two
            // header bytes.
            for (int i = 0; i < m_DebounceGroupNumber; i++)
            {
                InputDebounceConfigurationElement elment = new InputDebounceConfigurationElement();
                elment.FromPacket(reader);
                inputDebounces[i] = elment;
            }

            for (int i = 0; i < m_CalibrationGroupNumber; i++)
            {
                InputCalibrationConfigurationElement elment = new InputCalibrationConfigurationElement();
                elment.FromPacket(reader);
                inputCalibrations[i] = elment;
            }

            // The output list is not resized, so it must already hold that many entries; the
            // constructor gives one, and a larger count read here throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < m_OutputCalibrationGroupNumber; i++)
            {
                OutputCalibrationconfigurationElement elment = new OutputCalibrationconfigurationElement();
                elment.FromPacket(reader);
                outputCalibrations[i] = elment;
            }
        }

     }
}
