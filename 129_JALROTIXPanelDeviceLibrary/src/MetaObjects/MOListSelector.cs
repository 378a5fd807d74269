/*
 * Describes a list-selector panel device for design-time editing. On top of the Selector
 * appearance and list settings it inherits, it adds tag connections, a timeout, a write-value type
 * and a States collection of list entries. The tag, timeout, write-type and displayed-state
 * setters pass the change through the inherited SetValue and throw a localized SetValueError when
 * SetValue returns false. States has to exist before Name or CurrentDisplayedState is used,
 * because both read through it; InitMyStates creates it. ShowEditor swaps in the collection that
 * the states dialog produced.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;



namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MOListSelector : Selector
    {
        #region Variables
        /// <summary>
        /// Tag fields start as empty strings rather than null, so their getters return an empty
        /// string until a tag is assigned.
        /// </summary>
        private string m_WriteTag = String.Empty;
        private string m_IndicatorTag = String.Empty;
        private string m_NotifyTag = String.Empty;
        private string m_HandshakeTag = String.Empty;
        /// <summary>
        /// The default of 4 lies inside the 1 to 60 range that the Timeout setter checks.
        /// </summary>
        private uint m_Timeout = 4;
        private EnumWriteValueType m_WriteValueType = EnumWriteValueType.On;
        #endregion

        #region Constructor
        /// <summary>
        /// Passes the hosting control to Selector. States has no initializer, so it stays null
        /// until InitMyStates or the States setter assigns it.
        /// </summary>
        public MOListSelector(UserControl device) : base(device) { }
        #endregion

        #region MO List Selector Properties
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Name"), MergableProperty(false)]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [RuntimeProperty(Name = "Name")]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                // Reads base.Name back instead of using value, so States.DeviceName matches
                // whatever the base setter stored. This line needs a non-null States.
                base.Name = value;
                this.States.DeviceName = base.Name;
            }
        }

        /// <summary>
        /// Holds the list entries and the current index. InitMyStates replaces it as a whole, and
        /// so does ShowEditor when the dialog returns OK.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "States")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        public States States { get; set; }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CurrentDisplayedState")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [TypeConverter(typeof(CurrentDisplayedStateConverter))]
        [MergableProperty(false)]
        [RuntimeProperty(Name = "StateDisplay.CurStateIndex")]
        public uint CurrentDisplayedState
        {
            get
            {
                return this.States.CurrentItemIndex;
            }
            set
            {
                // SetValue receives a local copy of the current index, so it cannot write into
                // States directly. The collection is updated only after SetValue succeeds.
                // Example: with CurrentItemIndex 2, setting 5 passes temp=2 and value=5, and only
                // on success does CurrentItemIndex become 5.
                uint temp = this.States.CurrentItemIndex;

                if (!this.SetValue(ref temp, value, "CurrentDisplayedState"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                this.States.CurrentItemIndex = value;
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WriteTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "WriteTag..src")]
        [TypeConverter(typeof(TagConverter))]
        public string WriteTag
        {
            get
            {
                return m_WriteTag;
            }
            set
            {
                if (!this.SetValue(ref m_WriteTag, value, "WriteTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "IndicatorTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "IndicatorTag..snk")]
        [TypeConverter(typeof(TagConverter))]
        public string IndicatorTag
        {
            get
            {
                return m_IndicatorTag; 
            }
            set 
            {
                if (!this.SetValue(ref m_IndicatorTag, value, "IndicatorTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NotifyTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "NotifyTag..src")]
        [TypeConverter(typeof(TagConverter))]
        public string NotifyTag
        {
            get
            {
                return m_NotifyTag;
            }
            set
            {
                if (!this.SetValue(ref m_NotifyTag, value, "NotifyTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HandshakeTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "HandshakeTag..snk")]
        [TypeConverter(typeof(TagConverter))]
        public string HandshakeTag
        {
            get
            {
                return m_HandshakeTag;
            }
            set
            {
                if (!this.SetValue(ref m_HandshakeTag, value, "HandshakeTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Timeout")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "Timeout")]
        public uint Timeout
        { get { return m_Timeout; } 
          set 
          {
              // The value is checked against 1 to 60 before SetValue is reached. For example, 0
              // and 61 fall outside that range.
              this.ValidateWholeNumber(1u, 60u, value);
              if (!this.SetValue(ref m_Timeout, value, "Timeout"))
              {
                  throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
              }
          } 
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WriteValueType")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "WriteValueType")]
        public EnumWriteValueType WriteValueType
        {
            get
            {
                return m_WriteValueType;
            }
            set
            {
                if (!this.SetValue(ref m_WriteValueType, value, "WriteValueType"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gives a device its name
        /// </summary>
        public override string GetComponentName()
        {
            // Returns a fixed localized resource string, independent of the Name property.
            return PVcPanelDeviceLibStrRes.MOListSelector;
        }

        public override void InitMyStates()
        {
            // Base initialisation runs first. A new ListSelector-type States collection is then
            // built from the inherited device id, services and device. It replaces any earlier
            // collection reference.
            base.InitMyStates();

            this.States = new States(DeviceManager.EnumPanelDeviceType.ListSelector, m_DeviceId, true,
                m_DevDataSvc, m_Device, m_GlobalDataSvc);
        }
        #endregion

        public override void ShowEditor()
        {
            // The dialog receives the current collection. States is reassigned to the dialog's
            // m_DeviceStates only on OK; any other result keeps the existing reference.
            StatesEditorDialog dlgStatesEditor = new StatesEditorDialog(this.States);

            if (dlgStatesEditor.ShowDialog() == DialogResult.OK)
            {
                this.States = dlgStatesEditor.m_DeviceStates;
            }
        }
    }
}
