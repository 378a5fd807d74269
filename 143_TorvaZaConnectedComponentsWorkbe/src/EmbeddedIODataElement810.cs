/*
 * Keeps the embedded I/O input filter settings for Micro810 and Micro820 controllers: a list of
 * input debounce settings and a list of input calibration settings, each with a group count from 0
 * to 4. The count properties resize their list through ResetInputGroups, which keeps the leading
 * entries and pads with defaults. ToPacket writes both counts, then the debounce entries, then the
 * calibration entries. FromPacket seeks to the configuration element's position and reads them
 * back in that same order, replacing the counts and both lists.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using TorvaZa.ConnectedComponentsWorkbench.InfoModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class EmbeddedIODataElement810 : EmbeddedIODataElementBase
    {
        #region variables
        protected InputCalibrationCollection inputCalibrations_ = null;
        protected InputDebounceCollection inputDebounces_ = null;

        /// <summary>
        /// The default counts of 4 match the 4 default entries the constructor puts in each list.
        /// </summary>
        private byte m_NumberOfCalibrationConfigurationGroups = 4;
        private byte m_NumberOfDebounceConfigurationGroups = 4;
        #endregion

        #region constructor
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="embedded">The reference object.</param>
        public EmbeddedIODataElement810(IOObjectEmbedded embedded)
            : base(embedded)
        {
            this.inputCalibrations_ = new InputCalibrationCollection();
            this.inputDebounces_ = new InputDebounceCollection();
            for (int i = 0; i < 4; i++)
            {
                this.inputDebounces_.Add(new InputDebounceConfigurationElement());
                this.inputCalibrations_.Add(new InputCalibrationConfigurationElement());
            }
        }
        #endregion

        #region Input Filters properties
        /// <summary>
        /// Assigning a list here does not change its count field. ToPacket writes the count field
        /// but then serializes every entry in the list, so a list assigned here needs as many
        /// entries as its count for the written data to agree.
        /// </summary>
        [TypeConverter(typeof(InputCollectionConvert<InputCalibrationCollection, InputCalibrationConfigurationElement>))]
        public InputCalibrationCollection InputCalibrations
        {
            get { return this.inputCalibrations_; }
            set { this.inputCalibrations_ = value; }
        }

        [TypeConverter(typeof(InputCollectionConvert<InputDebounceCollection, InputDebounceConfigurationElement>))]
        public InputDebounceCollection InputDebounces
        {
            get { return this.inputDebounces_; }
            set { this.inputDebounces_ = value; }
        }
        #endregion

        #region extra properties
        public byte NumberOfInputDebounceConfigurationGroups
        {
            get { return m_NumberOfDebounceConfigurationGroups; }
            set
            {
                if (this.m_NumberOfDebounceConfigurationGroups != value)
                {
                    // ID 1 selects the debounce list; a value above 4 is refused by ResetInputGroups
                    // and the count is kept.
                    if (ResetInputGroups(1, value))
                    {
                        m_NumberOfDebounceConfigurationGroups = value;
                    }
                }
            }           
        }

        public byte NumberOfInputCalibrationConfigurationGroups
        {
            get { return m_NumberOfCalibrationConfigurationGroups; }
            set
            {
                if (this.m_NumberOfCalibrationConfigurationGroups != value)
                {
                    // A byte cannot be negative, so only values above 4 are refused here.
                    if (ResetInputGroups(2, value))
                    {
                        m_NumberOfCalibrationConfigurationGroups = value;
                    }
                }    
            }
        }

        #endregion

        #region Public Methods
        public override void Initialize()
        {
            
        }
        
        /// <summary>
        /// Rebuilds the chosen list at newSize. It copies entry values for indexes below the old
        /// count and adds defaults past it: 2 entries grown to 4 keeps the first two and adds two
        /// defaults, and 4 shrunk to 1 keeps only the first. ID 1 is debounce and ID 2 is
        /// calibration; any other ID, or a size outside 0 to 4, returns false and leaves the lists
        /// alone. Entries dropped by shrinking are not restored if the list grows again. The count
        /// fields are not updated here; callers set them.
        /// </summary>
        public override bool ResetInputGroups(int configGroudID, int newSize)
        {
            if (configGroudID == 1)//DebounceConfig
            {
                if (newSize >= 0 && newSize <= 4)
                {
                    InputDebounceCollection tmpList = new InputDebounceCollection();

                    // A null list is treated as empty, so every entry in the rebuilt list is a
                    // default.
                    int tmpCount = inputDebounces_ == null ? 0 : inputDebounces_.Count;

                    for (int i = 0; i < newSize; i++)
                    {
                        if (i < tmpCount)
                        {
                            // Each kept entry is a new element built from the old values, so the
                            // rebuilt list shares no element objects with the old one.
                            tmpList.Add(new InputDebounceConfigurationElement(inputDebounces_[i].InputDebounce));
                        }
                        else
                        {
                            tmpList.Add(new InputDebounceConfigurationElement(InputDebounceConfigurationElement.eInputFilter.def));
                        }
                    }
                    inputDebounces_ = tmpList;
                    return true;
                }
            }
            else if (configGroudID == 2)//CalibrationConfig
            {
                if (newSize >= 0 && newSize <= 4)
                {
                    InputCalibrationCollection tmpList = new InputCalibrationCollection();

                    int tmpCount = inputCalibrations_ == null ? 0 : inputCalibrations_.Count;

                    for (int i = 0; i < newSize; i++)
                    {
                        if (i < tmpCount)
                        {
                            tmpList.Add(new InputCalibrationConfigurationElement(inputCalibrations_[i].Multiplier, inputCalibrations_[i].OffsetValue));
                        }
                        else
                        {
                            tmpList.Add(new InputCalibrationConfigurationElement());
                        }
                    }
                    inputCalibrations_ = tmpList;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports the count fields, not the list lengths; an unknown ID gives 0.
        /// </summary>
        public override UInt16 GetInputGroupsCount(int configGroupsID)
        {
            switch (configGroupsID)
            {
                case 1://DebounceConfig
                    return this.m_NumberOfDebounceConfigurationGroups;
                case 2://CalibrationConfig
                    return this.m_NumberOfCalibrationConfigurationGroups;
                default:
                    return 0;
            }
        }
        #endregion

        #region Public Methods for supporting download/upload/compare with controller       

        /// <summary>
        /// Only a Micro810 or Micro820 controller is accepted; any other throws before anything is
        /// written. When both counts are 0, the breadcrumb records 0 and no bytes are written.
        /// Otherwise it records writer.Count, the position where this block starts, before the
        /// block is added.
        /// </summary>
        public override void ToPacket(OptimusWriter writer)
        { 
            if (!DeviceInfo.Instance.Controller.IsMicro810() && !DeviceInfo.Instance.Controller.IsMicro820())
            {
                throw new ApplicationException("EmbeddedIODataElement810 is expected, but EmbeddedIODataElement830 used");
            }
            bool cfgNeeded = (this.m_NumberOfCalibrationConfigurationGroups + m_NumberOfDebounceConfigurationGroups) > 0;
            fixup_.PickupBreadcrumb(FixupTable.eSubElement.ConfigObj, cfgNeeded ? (UInt16)writer.Count : (UInt16)0);
            if (cfgNeeded)
            {
                // The calibration count is written before the debounce count, but the entries go
                // debounce first, then calibration; FromPacket reads in this same order.
                writer.Add(this.m_NumberOfCalibrationConfigurationGroups);
                writer.Add(this.m_NumberOfDebounceConfigurationGroups);
                foreach (InputDebounceConfigurationElement input in this.inputDebounces_)
                {
                    input.ToPacket(writer);
                }
                foreach (InputCalibrationConfigurationElement input in this.inputCalibrations_)
                {
                    input.ToPacket(writer);
                }
            }
        }

        public override void FromPacket(OptimusReader reader)
        {
            // AddressOffset is scaled by 2 to give a byte position from the stream start, so an
            // offset of 10 seeks to byte 20.
            reader.BaseStream.Seek(m_Embedded.GetConfigElement().AddressOffset * 2, SeekOrigin.Begin);

            byte calibrationGroups = reader.ReadByte();
            byte debounceGroups = reader.ReadByte();
            // Both counts are checked before any field changes, so a bad count throws while the
            // object is still as it was.
            if (calibrationGroups > 4 || debounceGroups > 4)
            {
                throw new InvalidDataException("Embedded IO configuration group count exceeds the supported number of groups.");
            }

            this.m_NumberOfCalibrationConfigurationGroups = calibrationGroups;
            this.m_NumberOfDebounceConfigurationGroups = debounceGroups;
            // Resizing first makes the lists long enough for the index writes below; with counts
            // of at most 4, these calls cannot be refused.
            ResetInputGroups(1, debounceGroups);
            ResetInputGroups(2, calibrationGroups);
            for (int i = 0; i < this.m_NumberOfDebounceConfigurationGroups; i++)
            {
                InputDebounceConfigurationElement input = new InputDebounceConfigurationElement();
                input.FromPacket(reader);
                // Each entry read replaces the placeholder that the resize put at that index.
                this.inputDebounces_[i] = input;
            }

            for (int i = 0; i < this.m_NumberOfCalibrationConfigurationGroups; i++)
            {
                InputCalibrationConfigurationElement input = new InputCalibrationConfigurationElement();
                input.FromPacket(reader);
                this.inputCalibrations_[i] = input;
            }
        }

        #endregion      
    }
}
