using System;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    #region InputFilterConfigurationElement
    /// <summary>
    /// ZalveLia input debounce filter selection. Use input debounce filter commands to select the input
    /// debounce filter for each embedded I/O input channel on the controller. All embedded I/O input channels
    /// are resistant to noise with debounce filter for a preset ON and OFF timing. However their filter times
    /// are different from each other. Select an appropriate filter time that is fit to input signal property
    /// whose ON duration is longer than selected filter time.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(InputFilterConfigurationElementConverter))]
    public class InputFilterConfigurationElement : IPacketElement
    {
        /// <summary>
        /// The size of this class on the wire, in bytes.
        /// </summary>
        public const int Size = 2;

        /// <summary>
        /// Stored on the wire as a ushort code. The raw-value constructor and FromPacket accept
        /// codes outside this list unchanged.
        /// </summary>
        public enum eInputFilter
        {
            def = 0,
            _DC2 = 1,
            _DC5 = 2,
            _DC12_5 = 3,
            _DC25 = 4,
            _DC75 = 5,
            _DC100 = 6,
            _DC250 = 7,
            _DC500 = 8,
            _DC1ms = 9,
            _DC2ms = 10,
            _DC4ms = 11,
            _DC8ms = 12,
            _DC16ms = 13,
            _DC32ms = 14,
            _AC8ms = 15,
            _AC16ms = 16,
            _AC28ms = 17,
            // The names 136 reads for the same filter times.
            e8ms_AC = _AC8ms,
            e16ms_AC = _AC16ms,
            e28ms_AC = _AC28ms,
            e5us_DC = _DC5,
            e12p5us_DC = _DC12_5,
            e25us_DC = _DC25,
            e75us_DC = _DC75,
            e100us_DC = _DC100,
            e250us_DC = _DC250,
            e500us_DC = _DC500,
            e1ms_DC = _DC1ms,
            e2ms_DC = _DC2ms,
            e4ms_DC = _DC4ms,
            e8ms_DC = _DC8ms,
            e16ms_DC = _DC16ms,
            e32ms_DC = _DC32ms,
            // The names the controller change (106) reads; 5 ms and 10 ms have no value given: the next free ones.
            _100uS = _DC100,
            _500uS = _DC500,
            _1mS = _DC1ms,
            _2mS = _DC2ms,
            _5mS = 18,
            _10mS = 19,
        } // eInputFilter

        /// <summary>
        /// Default constructor.
        /// </summary>
        public InputFilterConfigurationElement()
        {
        } // InputFilterConfigurationElement

        /// <summary>
        /// Constructor taking the eInputFilter enum
        /// </summary>
        /// <param name="filter"></param>
        public InputFilterConfigurationElement(eInputFilter filter)
        {
            InputFilter = (ushort)filter;
        } // InputFilterConfigurationElement

        /// <summary>
        /// Constructor taking the raw filter value
        /// </summary>
        /// <param name="filterVal"></param>
        public InputFilterConfigurationElement(ushort filterVal)
        {
            InputFilter = filterVal;
        } // InputFilterConfigurationElement

        /// <summary>
        /// Refer to eInputFilter.
        /// </summary>
        [TypeConverter(typeof(HexTypeConverter))]
        public ushort InputFilter { get; set; }

        #region IPacketElement Members

        /// <summary>
        /// Reads one ushort, which matches the 2-byte Size above.
        /// </summary>
        public void FromPacket(OptimusReader reader)
        {
            InputFilter = reader.ReadUInt16();
        } // FromPacket

        public void ToPacket(OptimusWriter writer)
        {
            writer.Add(InputFilter);
        } // ToPacket

        #endregion IPacketElement Members

        #region System.Object Members

        /// <summary>
        /// The hash uses the same single field as Equals, so equal elements hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return InputFilter.GetHashCode();
        } // GetHashCode

        public override bool Equals(object obj)
        {
            bool equals = false;
            if (object.ReferenceEquals(this, obj))
            {
                equals = true;
            }
            else
            {
                InputFilterConfigurationElement other = obj as InputFilterConfigurationElement;
                if (other != null)
                {
                    equals = (this.InputFilter == other.InputFilter);
                }
            }

            return equals;
        } // Equals

        public override String ToString()
        {
            return String.Format("Input filter: {0}", InputFilter);
        } // ToString
        #endregion System.Object Members
    } // class InputFilterConfigurationElement
    #endregion InputFilterConfigurationElement

    /// <summary>
    /// EmbeddedIODataElementBase abstract class.
    /// </summary>
    [Serializable]
    public abstract class EmbeddedIODataElementBase : PacketElement
    {
        #region private data member
        /// <summary>
        /// Set once by the constructor and shared with derived classes.
        /// </summary>
        protected IOObjectEmbedded m_Embedded;
        #endregion private data member


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="embedded"></param>
        public EmbeddedIODataElementBase(IOObjectEmbedded embedded)
            : base(embedded.FixupTable)
        {
            // The base constructor reads embedded.FixupTable first, so a null argument throws
            // before this assignment.
            m_Embedded = embedded;
        } // EmbeddedIODataElementBase

        #region Inherited methods
        public abstract void Initialize();
        #endregion Inherited methods

        #region Type constants
        // Constants on embedded input debounce filter ID. It is mapped to input group ID.
        public const int CONFIG_GROUPS_ID_FILTER      = 1;

        // Constants on embedded input latch ID. It is mapped to input group ID.
        public const int CONFIG_GROUPS_ID_LATCH       = 2;

        // Constants on embedded input debounce filter ID. It is mapped to input group ID.
        public const int CONFIG_GROUPS_ID_DEBOUNCE    = 0x1;

        // Constants on embedded input calibration ID. It is mapped to input group ID.
        public const int CONFIG_GROUPS_ID_CALIBRATION = 0x2;

        /// <summary>
        /// Resize (count) the array that holds a group of settings.
        /// </summary>
        /// <param name="configGroupsID">IOEmbedded.CONFIG_GROUPS_ID_FILTER or 
        /// IOEmbedded.CONFIG_GROUPS_ID_LATCH.</param>
        /// <param name="newSize">New group settings size.</param>
        /// <returns>If successful, return true. Else return false.</returns>
        public abstract bool ResetInputGroups(int configGroupsID, int newSize);

        /// <summary>
        /// Refresh the array that holds a group of settings to update member variables
        /// DigitalInputCountPhysical and DigitalOutputCountPhysical of class IOEmbedded since
        /// DigitalInputCountPhysical or DigitalOutputCountPhysical’s value may get changed when
        /// IOEmbedded.ApplyIO() is called.
        /// </summary>
        /// <param name="configGroupsID">IOEmbedded.CONFIG_GROUPS_ID_FILTER or 
        /// IOEmbedded.CONFIG_GROUPS_ID_LATCH.</param>
        /// <returns>The group settings size.</returns>
        public abstract ushort GetInputGroupsCount(int configGroupsID);
        #endregion Type constants
    } // end of class EmbeddedIODataElementBase
} // TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
