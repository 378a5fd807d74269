/*
 * Holds the configuration of an alarm list panel object as bindable properties layered on Table.
 * The settings are per-column on/off flags, header texts, column widths, header word wrap, an
 * alarm-colour switch, a visibility tag and twelve fore/back colour values. Every setter passes
 * its value through the inherited SetValue with the property name and throws when SetValue reports
 * failure; ValidateWholeNumber checks widths and ValidateColor checks colours first. Both
 * GetProperties overrides run the reflected descriptor list through CheckPropertiesDependency,
 * which reads the column-status fields and makes the header and width of each switched-off column
 * read-only. For that reason the status setters refresh the property browser when UpdateRuntime is
 * set.
 */
using System;
using System.Windows.Forms;

using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcGlobalDataService.Interfaces;

using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using System.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using System.Collections.Generic;
using System.Windows;


namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    #region MOAlarmList
    /// <summary>
    /// Declares only its own backing fields and properties. SetValue, ValidateWholeNumber,
    /// ValidateColor, UpdateRuntime and m_DevDataSvc are inherited members, and every setter below
    /// depends on them.
    /// </summary>
    public class MOAlarmList : Table
    {
        #region Constructor

        /// <summary>
        /// Only forwards the device to Table. Every setting below starts from its field
        /// initializer, so a new instance reports those defaults until a setter runs.
        /// </summary>
        public MOAlarmList(UserControl device)
            : base(device)
        {
        }
        #endregion Constructor;

        #region private members

        /// <summary>
        /// Backing fields for the public properties. Each one is written only through SetValue
        /// inside its own setter and is never assigned anywhere else in this class. Header word
        /// wrap starts on and alarm colours start off.
        /// </summary>
        private bool m_HeaderWordWrap = true;
        private bool m_UseAlarmColors = false;
        /// <summary>
        /// Starts empty. The setter stores whatever string it receives, with no check on its
        /// content.
        /// </summary>
        private string m_VisibilityTag = string.Empty;
        /// <summary>
        /// Column-status flags. CheckPropertiesDependency reads these fields directly to decide
        /// whether the matching header and width are editable. By default trigger value,
        /// acknowledge, inactive time and inactive date are off, and the four occurrence and
        /// acknowledge time/date columns are on. With all defaults, eight descriptors therefore
        /// come back read-only.
        /// </summary>
        private bool m_TriggerValueColumnStatus = false;
        private bool m_AlarmAckColumnStatus = false;
        private bool m_AlarmOccurTimeColumnStatus = true;
        private bool m_AlarmOccurDateColumnStatus = true;
        private bool m_AlarmAckTimeColumnStatus = true;
        private bool m_AlarmAckDateColumnStatus = true;
        private bool m_AlarmInactiveTimeColumnStatus = false;
        private bool m_AlarmInactiveDateColumnStatus = false;
        /// <summary>
        /// Header texts start empty and their setters do no validation. The message header has no
        /// status flag, so it stays editable in every case.
        /// </summary>
        private string m_AlarmMessageHeader = string.Empty;
        private string m_TriggerValueHeader = string.Empty;
        private string m_AlarmAckHeader = string.Empty;
        private string m_AlarmOccurTimeHeader = string.Empty;
        private string m_AlarmOccurDateHeader = string.Empty;
        private string m_AlarmAckTimeHeader = string.Empty;
        private string m_AlarmAckDateHeader = string.Empty;
        private string m_AlarmInactiveTimeHeader = string.Empty;
        private string m_AlarmInactiveDateHeader = string.Empty;
        /// <summary>
        /// Defaults are 30 for the message column, 10 for trigger value, acknowledge and the two
        /// inactive columns, and 15 for the four occurrence and acknowledge time/date columns. Each
        /// setter validates its own value against the bounds 1 and 100. Nothing in this class
        /// relates one width to another or to a total.
        /// </summary>
        private uint m_AlarmMessageColumnWidth = 30;
        private uint m_TriggerValueColumnWidth = 10;
        private uint m_AlarmAckColumnWidth = 10;
        private uint m_AlarmOccurTimeColumnWidth = 15;
        private uint m_AlarmOccurDateColumnWidth = 15;
        private uint m_AlarmAckTimeColumnWidth = 15;
        private uint m_AlarmAckDateColumnWidth = 15;
        private uint m_AlarmInactiveTimeColumnWidth = 10;
        private uint m_AlarmInactiveDateColumnWidth = 10;
        /// <summary>
        /// All twelve colour values start at 0, and each is passed to ValidateColor before it is
        /// stored. By name they pair up as a fore and back value for each of six alarm states.
        /// </summary>
        private uint m_InactiveNoAckReqForeColor = 0;
        private uint m_InactiveNoAckReqBackColor = 0;
        private uint m_ActiveNoAckReqForeColor = 0;
        private uint m_ActiveNoAckReqBackColor = 0;
        private uint m_InactiveAckReqNotRecForeColor = 0;
        private uint m_InactiveAckReqNotRecBackColor = 0;
        private uint m_ActiveAckReqNotRecForeColor = 0;
        private uint m_ActiveAckReqNotRecBackColor = 0;
        private uint m_InactiveAckReqRecForeColor = 0;
        private uint m_InactiveAckReqRecBackColor = 0;
        private uint m_ActiveAckReqRecForeColor = 0;
        private uint m_ActiveAckReqRecBackColor = 0;
        #endregion private members

        #region Public Properties
        //header word wrap
        [RuntimeProperty(Name = "HeaderWordWrap")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderWordWrap")]
        [TypeConverterAttribute(typeof(BooleanStringConverter)), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool HeaderWordWrap
        {
            get
            {
                return m_HeaderWordWrap;
            }

            set
            {
                // The name string passed to SetValue has to match the property name. If SetValue
                // returns false, the setter throws a plain Exception carrying the localized
                // SetValueError text, so a failed store reaches the caller as an exception. Every
                // setter in this class follows the same store-then-throw pattern.
                bool ret = SetValue(ref m_HeaderWordWrap, value, "HeaderWordWrap");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //use alarm color
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "UseAlarmColors")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseAlarmColors")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool UseAlarmColors
        {
            get
            {
                return m_UseAlarmColors;
            }

            set
            {
                // Only stores the flag. No branch of CheckPropertiesDependency reads it, and this
                // setter does not refresh the property browser.
                bool ret = SetValue(ref m_UseAlarmColors, value, "UseAlarmColors");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
         //visibility tag
        [RuntimeProperty(Name = "Visible..snk")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [TypeConverterAttribute(typeof(TagConverter))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        public string VisibilityTag
        {
            get
            {
                return m_VisibilityTag;
            }

            set
            {
                // The RuntimeProperty name on this property differs from the property's own name,
                // while SetValue receives "VisibilityTag". Anyone renaming either string has to
                // keep both in mind. TagConverter governs its text form in the grid.
                bool ret = SetValue(ref m_VisibilityTag, value, "VisibilityTag");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //trigger value column status
        [TypeConverterAttribute(typeof(BooleanStringConverter)),DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayTriggerValueColumn")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [RuntimeProperty(Name = "TriggerValueColumnStatus")]
        public bool TriggerValueColumnStatus
        {
            get
            {
                return m_TriggerValueColumnStatus;
            }
            set
            {

                // The value is stored first, so CheckPropertiesDependency already sees it when the
                // browser is refreshed. It then returns TriggerValueHeader and
                // TriggerValueColumnWidth as editable when true and wrapped read-only when false.
                bool ret = SetValue(ref m_TriggerValueColumnStatus, value, "TriggerValueColumnStatus");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                // UpdateRuntime is inherited, and the browser refresh happens only while it is
                // set. The refresh comes only after a successful store, because a failed store has
                // already thrown.
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();

            }
        }
        //alarm ack column status
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [RuntimeProperty(Name = "AlarmAckColumnStatus")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayAlarmAckColumn")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool AlarmAckColumnStatus
        {
            get
            {
                return m_AlarmAckColumnStatus;
            }
            set
            {
              
                // Governs AlarmAckHeader and AlarmAckColumnWidth. The flag starts false, so both
                // stay read-only in the grid until it is switched on.
                bool ret = SetValue(ref m_AlarmAckColumnStatus, value, "AlarmAckColumnStatus");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                // Uses the same order as the trigger-value setter: store, throw on failure, then
                // refresh. This lets the grid pick up the changed read-only state of the
                // acknowledge pair.
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
            }
        }
        //Alarm Occurrence time Column status;
        [RuntimeProperty(Name = "AlarmOccurTimeColumnStatus")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayAlarmOccurrenceTime")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool AlarmOccurTimeColumnStatus
        {
            get
            {
                return m_AlarmOccurTimeColumnStatus;
            }

            set
            {
                // Governs the occurrence-time header and width, which are editable by default
                // because this flag starts true.
                bool ret = SetValue(ref m_AlarmOccurTimeColumnStatus, value, "AlarmOccurTimeColumnStatus");

                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                // Because the throw check comes first, the browser is never refreshed for a value
                // that failed to store.
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
            }
        }
        //Alarm occurance date column status
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [RuntimeProperty(Name = "AlarmOccurDateColumnStatus")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayAlarmOccurrenceDate")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool AlarmOccurDateColumnStatus
        {
            get
            {
                return m_AlarmOccurDateColumnStatus;
            }

            set
            {

                // Governs AlarmOccurDateHeader and AlarmOccurDateColumnWidth. The flag starts
                // true, so both begin editable.
                bool ret = SetValue(ref m_AlarmOccurDateColumnStatus, value, "AlarmOccurDateColumnStatus");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
            }
        }
        //Alarm ack time column status
        [RuntimeProperty(Name = "AlarmAckTimeColumnStatus")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayAlarmAckTime")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool AlarmAckTimeColumnStatus
        {
            get
            {
                return m_AlarmAckTimeColumnStatus;
            }

            set
            {
                // Governs the acknowledge-time header and width. Setting it false makes
                // CheckPropertiesDependency wrap both of them in ReadOnlyPropertyDescriptor on the
                // next query.
                bool ret = SetValue(ref m_AlarmAckTimeColumnStatus, value, "AlarmAckTimeColumnStatus");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
            }
        }
        //Alarm ack date status
        [RuntimeProperty(Name = "AlarmAckDateColumnStatus")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayAlarmAckDate")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool AlarmAckDateColumnStatus
        {
            get
            {
                return m_AlarmAckDateColumnStatus;
            }

            set
            {
                // Governs AlarmAckDateHeader and AlarmAckDateColumnWidth. The flag starts true.
                bool ret = SetValue(ref m_AlarmAckDateColumnStatus, value, "AlarmAckDateColumnStatus");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
            }
        }
         //alarm inactive time column status
        [RuntimeProperty(Name = "AlarmInactiveTimeColumnStatus")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayAlarmInactiveTime")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool AlarmInactiveTimeColumnStatus
        {
            get
            {
                return m_AlarmInactiveTimeColumnStatus;
            }

            set
            {
                // Governs the inactive-time header and width, which start read-only because this
                // flag defaults to false.
                bool ret = SetValue(ref m_AlarmInactiveTimeColumnStatus, value, "AlarmInactiveTimeColumnStatus");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
            }
        }
        //alarm inactive date column status
        [RuntimeProperty(Name = "AlarmInactiveDateColumnStatus")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayAlarmInactiveDate")]
        [TypeConverterAttribute(typeof(BooleanStringConverter))]
        public bool AlarmInactiveDateColumnStatus
        {
            get
            {
                return m_AlarmInactiveDateColumnStatus;
            }

            set
            {

                // Governs AlarmInactiveDateHeader and AlarmInactiveDateColumnWidth. This is the
                // last of the eight status setters, and all of them share the store, throw,
                // refresh sequence.
                bool ret = SetValue(ref m_AlarmInactiveDateColumnStatus, value, "AlarmInactiveDateColumnStatus");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
            }
        }
        // Alram Message Header
        [RuntimeProperty(Name = "AlarmMessageHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
      [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmMessageHeader")]
      public string AlarmMessageHeader
        {
            get
            {
                return m_AlarmMessageHeader;
            }

            set
            {
               
                // Header setters do not refresh the property browser, since no descriptor's
                // editability depends on a header value. This header has no matching status flag,
                // so the grid always allows editing it.
                bool ret = SetValue(ref m_AlarmMessageHeader, value, "AlarmMessageHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // Trigger Value Header
        [RuntimeProperty(Name = "TriggerValueHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TriggerValueHeader")]
        public string TriggerValueHeader
        {
            get
            {
                return m_TriggerValueHeader;
            }

            set
            {


                // Stored regardless of the trigger-value status. The read-only wrapping in
                // CheckPropertiesDependency affects only editing through the descriptor, so code
                // that sets this property directly can still change it while the column is off.
                bool ret = SetValue(ref m_TriggerValueHeader, value, "TriggerValueHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // Alarm Ack header
        [RuntimeProperty(Name = "AlarmAckHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmAckHeader")]
        public string AlarmAckHeader
        {
            get
            {
                return m_AlarmAckHeader;
            }

            set
            {

                // Editable in the grid only while AlarmAckColumnStatus is true, which it is not by
                // default.
                bool ret = SetValue(ref m_AlarmAckHeader, value, "AlarmAckHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //Alarm Occurance time Header
        [RuntimeProperty(Name = "AlarmOccurTimeHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmOccurrenceTimeHeader")]
        public string AlarmOccurTimeHeader
        {
            get
            {
                return m_AlarmOccurTimeHeader;
            }

            set
            {
               
                // Editable in the grid while AlarmOccurTimeColumnStatus is true, which is the
                // default.
                bool ret = SetValue(ref m_AlarmOccurTimeHeader, value, "AlarmOccurTimeHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //Alarm Occurance date Header
        [RuntimeProperty(Name = "AlarmOccurDateHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmOccurrenceDateHeader")]
        public string AlarmOccurDateHeader
        {
            get
            {
                return m_AlarmOccurDateHeader;
            }

            set
            {
              
                // Editable in the grid while AlarmOccurDateColumnStatus is true.
                bool ret = SetValue(ref m_AlarmOccurDateHeader, value, "AlarmOccurDateHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //alarm ack time header
        [RuntimeProperty(Name = "AlarmAckTimeHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmAckTimeHeader")]
        public string AlarmAckTimeHeader
        {
            get
            {
                return m_AlarmAckTimeHeader;
            }

            set
            {
                // Tied to AlarmAckTimeColumnStatus in CheckPropertiesDependency.
                bool ret = SetValue(ref m_AlarmAckTimeHeader, value, "AlarmAckTimeHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //alarm ack date header
        [RuntimeProperty(Name = "AlarmAckDateHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmAckDateHeader")]
        public string AlarmAckDateHeader
        {
            get
            {
                return m_AlarmAckDateHeader;
            }

            set
            {
             
                // Tied to AlarmAckDateColumnStatus in CheckPropertiesDependency.
                bool ret = SetValue(ref m_AlarmAckDateHeader, value, "AlarmAckDateHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // alarm inactive time header
        [RuntimeProperty(Name = "AlarmInactiveTimeHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmInactiveTimeHeader")]
        public string AlarmInactiveTimeHeader
        {
            get
            {
                return m_AlarmInactiveTimeHeader;
            }

            set
            {
                
                // Read-only in the grid by default, because AlarmInactiveTimeColumnStatus starts
                // false.
                bool ret = SetValue(ref m_AlarmInactiveTimeHeader, value, "AlarmInactiveTimeHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // alarm inactive date header
        [RuntimeProperty(Name = "AlarmInactiveDateHeader")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmInactiveDateHeader")]
        public string AlarmInactiveDateHeader
        {
            get
            {
                return m_AlarmInactiveDateHeader;
            }

            set
            {
              
                // Read-only in the grid by default, because AlarmInactiveDateColumnStatus starts
                // false.
                bool ret = SetValue(ref m_AlarmInactiveDateHeader, value, "AlarmInactiveDateHeader");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // alarm message column width
        [RuntimeProperty(Name = "AlarmMessageColumnWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmMessageColumnWidthPercent")]
        public uint AlarmMessageColumnWidth
        {
            get
            {
                return m_AlarmMessageColumnWidth;
            }

            set
            {
                // ValidateWholeNumber checks the value against the bounds 1u and 100u before
                // SetValue runs, and the default of 30 lies between them. Like the message header,
                // this width has no status flag and always stays editable.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmMessageColumnWidth, value, "AlarmMessageColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // trigger value column width
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [RuntimeProperty(Name = "TriggerValueColumnWidth")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TriggerValueColumnWidthPercent")]
        public uint TriggerValueColumnWidth
        {
            get
            {
                return m_TriggerValueColumnWidth;
            }

            set
            {
                // Defaults to 10. It is read-only in the grid while the trigger-value column is
                // off, which is the default, yet code can still set it directly.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_TriggerValueColumnWidth, value, "TriggerValueColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // alarm ack column width
        [RuntimeProperty(Name = "AlarmAckColumnWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmAckColumnWidthPercent")]
        public uint AlarmAckColumnWidth
        {
            get
            {
                return m_AlarmAckColumnWidth;
            }

            set
            {
                // Defaults to 10 and follows AlarmAckColumnStatus, so it also starts read-only in
                // the grid.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmAckColumnWidth, value, "AlarmAckColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //alarm occur time column width
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmOccurTimeColumnWidthPercent")]
        [RuntimeProperty(Name = "AlarmOccurTimeColumnWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        public uint AlarmOccurTimeColumnWidth
        {
            get
            {
                return m_AlarmOccurTimeColumnWidth;
            }

            set
            {
                // Defaults to 15 and is editable by default, since the occurrence-time column
                // starts on.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmOccurTimeColumnWidth, value, "AlarmOccurTimeColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //alarm occur date column width
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmOccurDateColumnWidthPercent")]
        [RuntimeProperty(Name = "AlarmOccurDateColumnWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        public uint AlarmOccurDateColumnWidth
        {
            get
            {
                return m_AlarmOccurDateColumnWidth;
            }

            set
            {
                // Defaults to 15 and is tied to AlarmOccurDateColumnStatus.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmOccurDateColumnWidth, value, "AlarmOccurDateColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //alarm ack time column width
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [RuntimeProperty(Name = "AlarmAckTimeColumnWidth")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmAckTimeColumnWidthPercent")]
        public uint AlarmAckTimeColumnWidth
        {
            get
            {
                return m_AlarmAckTimeColumnWidth;
            }

            set
            {
                // Defaults to 15 and is tied to AlarmAckTimeColumnStatus.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmAckTimeColumnWidth, value, "AlarmAckTimeColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //alarm ack date column width
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [RuntimeProperty(Name = "AlarmAckDateColumnWidth")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmAckDateColumnWidthPercent")]
        public uint AlarmAckDateColumnWidth
        {
            get
            {
                return m_AlarmAckDateColumnWidth;
            }

            set
            {
                // Defaults to 15 and is tied to AlarmAckDateColumnStatus.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmAckDateColumnWidth, value, "AlarmAckDateColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // alarm inactive time column width
        [RuntimeProperty(Name = "AlarmInactiveTimeColumnWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmInactiveTimeColumnWidthPercent")]
        public uint AlarmInactiveTimeColumnWidth
        {
            get
            {
                return m_AlarmInactiveTimeColumnWidth;
            }

            set
            {
                // Defaults to 10 and starts read-only in the grid, because the inactive-time
                // column is off by default.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmInactiveTimeColumnWidth, value, "AlarmInactiveTimeColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //alarm inactive date column width
        [RuntimeProperty(Name = "AlarmInactiveDateColumnWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlarmInactiveDateColumnWidthPercent")]
        public uint AlarmInactiveDateColumnWidth
        {
            get
            {
                return m_AlarmInactiveDateColumnWidth;
            }

            set
            {
                // Defaults to 10 and starts read-only in the grid, because the inactive-date
                // column is off by default.
                ValidateWholeNumber(1u, 100u, value);
                bool ret = SetValue(ref m_AlarmInactiveDateColumnWidth, value, "AlarmInactiveDateColumnWidth");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //Inactive no ack req fore color

        [RuntimeProperty(Name = "InactiveNoAckReqForeColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "InactiveNoAckReqForeColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]

        public uint InactiveNoAckReqForeColor
        {
            get
            {
                return m_InactiveNoAckReqForeColor;
            }

            set
            {
                // ValidateColor is called on the raw uint before SetValue sees it. The ColorEditor
                // and ColorConverter attributes above govern how the grid edits and displays the
                // number.
                ValidateColor(value);
                bool ret = SetValue(ref m_InactiveNoAckReqForeColor, value, "InactiveNoAckReqForeColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // Inactive no ack req back color
        [RuntimeProperty(Name = "InactiveNoAckReqBackColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "InactiveNoAckReqBackColor"),
        TypeConverter(typeof(ColorConverter)),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]

        public uint InactiveNoAckReqBackColor
        {
            get
            {
                return m_InactiveNoAckReqBackColor;
            }

            set
            {
                // Same validate, store, throw sequence as the fore colour of this state.
                ValidateColor(value);
                bool ret = SetValue(ref m_InactiveNoAckReqBackColor, value, "InactiveNoAckReqBackColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //active no acknowledgement required fore color
    
     [RuntimeProperty(Name = "ActiveNoAckReqForeColor"), 
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"), 
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ActiveNoAckReqForeColor"), 
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)), 
        TypeConverter(typeof(ColorConverter))]
     
        public uint ActiveNoAckReqForeColor
        {
            get
            {
                return m_ActiveNoAckReqForeColor;
            }

            set
            {
                // No colour setter refreshes the browser, because no descriptor's editability
                // depends on a colour.
                ValidateColor(value);
                bool ret = SetValue(ref m_ActiveNoAckReqForeColor, value, "ActiveNoAckReqForeColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //active no acknowledgement required back color
    
     [RuntimeProperty(Name = "ActiveNoAckReqBackColor"), 
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"), 
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ActiveNoAckReqBackColor"), 
        TypeConverter(typeof(ColorConverter)), 
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public uint ActiveNoAckReqBackColor
        {
            get
            {
                return m_ActiveNoAckReqBackColor;
            }

            set
            {
                // Background partner of ActiveNoAckReqForeColor. It is validated and stored on its
                // own, so fore and back never constrain each other.
                ValidateColor(value);
                bool ret = SetValue(ref m_ActiveNoAckReqBackColor, value, "ActiveNoAckReqBackColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // Inactive acknowledgement required not recognised fore color

        [RuntimeProperty(Name = "InactiveAckReqNotRecForeColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "InactiveAckReqNotRecForeColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]

        public uint InactiveAckReqNotRecForeColor
        {
            get
            {
                return m_InactiveAckReqNotRecForeColor;
            }

            set
            {
                // Starts at 0 like every colour field. ValidateColor runs before the value is
                // stored.
                ValidateColor(value);
                bool ret = SetValue(ref m_InactiveAckReqNotRecForeColor, value, "InactiveAckReqNotRecForeColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        //Inactive acknowledgement required not recognized back color

     [RuntimeProperty(Name = "InactiveAckReqNotRecBackColor"), 
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"), 
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "InactiveAckReqNotRecBackColor"), 
        TypeConverter(typeof(ColorConverter)), 
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        
        public uint InactiveAckReqNotRecBackColor
        {
            get
            {
                return m_InactiveAckReqNotRecBackColor;
            }

            set
            {
                // Background partner of InactiveAckReqNotRecForeColor, with the same validation.
                ValidateColor(value);
                bool ret = SetValue(ref m_InactiveAckReqNotRecBackColor, value, "InactiveAckReqNotRecBackColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // Active acknowledgement required not recognised fore color

        [RuntimeProperty(Name = "ActiveAckReqNotRecForeColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ActiveAckReqNotRecForeColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]

        public uint ActiveAckReqNotRecForeColor
        {
            get
            {
                return m_ActiveAckReqNotRecForeColor;
            }

            set
            {
                // Same pattern as the other colour setters: validate, store, throw if SetValue
                // fails.
                ValidateColor(value);
                bool ret = SetValue(ref m_ActiveAckReqNotRecForeColor, value, "ActiveAckReqNotRecForeColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //Active acknowledgement required not recognized back color

     [RuntimeProperty(Name = "ActiveAckReqNotRecBackColor"), 
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"), 
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ActiveAckReqNotRecBackColor"), 
        TypeConverter(typeof(ColorConverter)), 
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public uint ActiveAckReqNotRecBackColor
        {
            get
            {
                return m_ActiveAckReqNotRecBackColor;
            }

            set
            {
                // Background partner of ActiveAckReqNotRecForeColor.
                ValidateColor(value);
                bool ret = SetValue(ref m_ActiveAckReqNotRecBackColor, value, "ActiveAckReqNotRecBackColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // Inactive acknowledgement required recognised fore color
        [RuntimeProperty(Name = "InactiveAckReqRecForeColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "InactiveAckReqRecForeColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]

        public uint InactiveAckReqRecForeColor
        {
            get
            {
                return m_InactiveAckReqRecForeColor;
            }

            set
            {
                // Validated by ValidateColor before it is stored.
                ValidateColor(value);
                bool ret = SetValue(ref m_InactiveAckReqRecForeColor, value, "InactiveAckReqRecForeColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //Inactive acknowledgement required recognised back color

        [RuntimeProperty(Name = "InactiveAckReqRecBackColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "InactiveAckReqRecBackColor"),
        TypeConverter(typeof(ColorConverter)),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public uint InactiveAckReqRecBackColor
        {
            get
            {
                return m_InactiveAckReqRecBackColor;
            }

            set
            {
                // Background partner of InactiveAckReqRecForeColor.
                ValidateColor(value);
                bool ret = SetValue(ref m_InactiveAckReqRecBackColor, value, "InactiveAckReqRecBackColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        // Active acknowledgement required recognised fore color

        [RuntimeProperty(Name = "ActiveAckReqRecForeColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ActiveAckReqRecForeColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]

        public uint ActiveAckReqRecForeColor
        {
            get
            {
                return m_ActiveAckReqRecForeColor;
            }

            set
            {
                // Validated by ValidateColor before it is stored.
                ValidateColor(value);
                bool ret = SetValue(ref m_ActiveAckReqRecForeColor, value, "ActiveAckReqRecForeColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        //Active acknowledgement required recognised back color

            [RuntimeProperty(Name = "ActiveAckReqRecBackColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "AlarmHistory"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ActiveAckReqRecBackColor"),
        TypeConverter(typeof(ColorConverter)),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public uint ActiveAckReqRecBackColor
        {
            get
            {
                return m_ActiveAckReqRecBackColor;
            }

            set
            {
                // Last of the twelve colour setters. Its SetValue name string must match the
                // property name like all the others.
                ValidateColor(value);
                bool ret = SetValue(ref m_ActiveAckReqRecBackColor, value, "ActiveAckReqRecBackColor");
                if (!ret)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        #endregion Public Properties;

        #region public methods and operators
        /// <summary>
        /// Returns a localized resource string as the component's display name rather than the type
        /// name.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOAlarmList;
        }
        /// <summary>
        /// Passing true for noCustomTypeDesc makes TypeDescriptor reflect this instance's
        /// properties without consulting a custom type descriptor, so this override is not
        /// re-entered. The attribute filter is applied before CheckPropertiesDependency sees the
        /// list.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, attributes, true));        
        }
        /// <summary>
        /// Same as the filtered overload but without an attribute filter. Both overloads go through
        /// CheckPropertiesDependency, so every caller sees the same read-only state.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, true));
           
        }
        #endregion public methods and operators;

        #region Private Methods
        /// <summary>
        /// Builds a new descriptor list in the same order as the input. Each header or width whose
        /// column flag is off is wrapped in ReadOnlyPropertyDescriptor, and every other descriptor
        /// passes through unchanged. Matching uses exact property names, so renaming a header,
        /// width or status property without updating the strings here leaves that descriptor always
        /// editable. Example with defaults: trigger value, acknowledge, inactive time and inactive
        /// date are off, giving eight wrapped descriptors out of their sixteen header and width
        /// entries.
        /// </summary>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            // Every branch below adds exactly one descriptor, so the output always has the same
            // count as the input. Nothing is dropped or duplicated.
            List<PropertyDescriptor> newprops = new List<PropertyDescriptor>();
            // Each descriptor is handled independently. A pair's two names share one branch, so a
            // header and its width are always editable or read-only together.
            foreach (PropertyDescriptor prop in properties)
            {
                // update the column width & header props depending on the flag
                if ((prop.Name == "TriggerValueHeader") || (prop.Name == "TriggerValueColumnWidth"))
                {
                    // Reads the field rather than the property, so the currently stored flag
                    // decides. The status descriptor itself falls through to the final else and
                    // stays editable, which lets the user switch the column back on.
                    if (m_TriggerValueColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else if ((prop.Name == "AlarmAckHeader") || (prop.Name == "AlarmAckColumnWidth"))
                {
                    // The acknowledge flag starts false, so with defaults this branch wraps both
                    // AlarmAckHeader and AlarmAckColumnWidth.
                    if (m_AlarmAckColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else if ((prop.Name == "AlarmOccurTimeHeader") || (prop.Name == "AlarmOccurTimeColumnWidth"))
                {
                    // The occurrence-time flag starts true, so with defaults its pair is added
                    // unchanged.
                    if (m_AlarmOccurTimeColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else if ((prop.Name == "AlarmOccurDateHeader") || (prop.Name == "AlarmOccurDateColumnWidth"))
                {
                    // The occurrence-date flag starts true, so with defaults its pair is added
                    // unchanged.
                    if (m_AlarmOccurDateColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else if ((prop.Name == "AlarmAckTimeHeader") || (prop.Name == "AlarmAckTimeColumnWidth"))
                {
                    // The acknowledge-time flag starts true, so with defaults its pair is added
                    // unchanged.
                    if (m_AlarmAckTimeColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else if ((prop.Name == "AlarmAckDateHeader") || (prop.Name == "AlarmAckDateColumnWidth"))
                {
                    // The acknowledge-date flag starts true, so with defaults its pair is added
                    // unchanged.
                    if (m_AlarmAckDateColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else if ((prop.Name == "AlarmInactiveTimeHeader") || (prop.Name == "AlarmInactiveTimeColumnWidth"))
                {
                    // The inactive-time flag starts false, so with defaults both descriptors of
                    // its pair are wrapped.
                    if (m_AlarmInactiveTimeColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else if ((prop.Name == "AlarmInactiveDateHeader") || (prop.Name == "AlarmInactiveDateColumnWidth"))
                {
                    // The inactive-date flag starts false, so with defaults both descriptors of
                    // its pair are wrapped.
                    if (m_AlarmInactiveDateColumnStatus)
                        newprops.Add(prop);
                    else
                        newprops.Add(new CommonLibrary.Designtime.ComponentModel.ReadOnlyPropertyDescriptor(prop));
                }
                else
                {
                    // This branch passes the eight status flags, the message header and width,
                    // word wrap, the alarm-colour switch, the visibility tag, the twelve colours
                    // and any inherited descriptors through unchanged.
                    newprops.Add(prop);
                }
            }
            // The second argument makes the returned collection read-only, so callers cannot add
            // or remove descriptors. A fresh collection is built on every call, so a flag change
            // shows up on the very next query.
            return new PropertyDescriptorCollection(newprops.ToArray(), true);
        }
        #endregion Private Methods;
    }
    #endregion
   
}
