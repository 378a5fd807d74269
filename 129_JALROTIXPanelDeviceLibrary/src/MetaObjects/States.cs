/*
 * Keeps a device's discrete state list for the designer's states editor and writes edits to the
 * runtime through the device data service, under the name "States". Assigning Items deletes states
 * flagged Deleted, creates runtime records for new states, then sends states flagged Updated one
 * at a time. It then clears all flags and restores the runtime's current state index before
 * storing the list and refreshing the device. The current state index is shared across these
 * steps: sending an updated row moves the runtime index to that row, so the setter puts the stored
 * index back afterwards. The device type decides whether the last row of the list is held back
 * from saving.
 */
using System;
using System.Data.Common;
using System.Drawing.Design;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using Enumerations = JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;


using System.Globalization;
using System.Data;
using JALROTIX.PVcGlobalDataService.Interfaces;


namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// States is a collection of State objects which represents the the list of discrete variable values
    /// which a PVcLib measured variable is allowed to take on and the appearance of the device for 
    /// each such state.
    /// 
    /// \ingroup PanelDeviceLibrary
    /// </summary>
    [TypeConverter(typeof(States.StatesTypeConverter))]
    [MergableProperty(false)]
    [Editor(typeof(StatesEditor), typeof(UITypeEditor))]

    public class States : System.Collections.ICollection
    {
        /// <summary>
        /// 1-based index of the state being shown; list position i matches index i + 1. It starts
        /// at 1 and is written to the runtime each time Items is assigned.
        /// </summary>
        uint m_currentState;
        List<State> m_States;
        /// <summary>
        /// Starts with an empty list and current index 1. The device id and data service given here
        /// are used by every runtime call below.
        /// </summary>
        public States(DeviceManager.EnumPanelDeviceType deviceType, int deviceId, bool canAddRemoveItems,
            IDeviceDataService deviceDataSvc, UserControl device, IPVcGlobalDataService globalDataService)
        {
            m_States = new List<State>();
            m_currentState = 1;

            DeviceType = deviceType;
            CanAddRemoveItems = canAddRemoveItems;
            m_DevDataSvc = deviceDataSvc;
            m_GlobalDataService = globalDataService;
            m_DeviceId = deviceId;
            m_Device = device;
        }

        /// <summary>
        /// Returns the global data service passed to the constructor.
        /// </summary>
        public IPVcGlobalDataService GlobalDataService
        {
            get { return m_GlobalDataService; }
        }
        
        
        public List<State> Items
        {
            get
            {
                return m_States;
            }
            // The passed list is edited in place: deleted rows are removed and new rows get Ids.
            // It then becomes the stored list.
            set
            {
                DeleteStatesWithFlagD(value); // deleting any entries marked for deletion
                SaveNewStatesToRuntime(value); // saving the new rows
                SaveModifiesToRuntime(value); // saving any entries marked as updated
                ResetAllStatesFlags(value);

                // SaveModifiesToRuntime leaves the runtime index on the last updated row, so this
                // puts it back to the stored index. For example, with m_currentState 1 and only
                // row 3 (list index 2) updated, the runtime goes to 3 and then back to 1.
                if (m_DevDataSvc != null)
                {
                    m_DevDataSvc.SetRuntimeCurrentStateIndex(m_DeviceId, m_currentState);
                }

                m_States = value;

                // Redraw the device with the new state list.
                m_Device.Refresh();
            }
            
        }

        /// <summary>
        /// Runs after all the saves, since each of them reads the flags.
        /// </summary>
        private void ResetAllStatesFlags(List<State> value)
        {
            foreach (var state in value)
            {
                state.Flag = Enumerations.EditFlagEnum.None;
            }
        }


       
        private void SaveNewStatesToRuntime( List<State> value)
        {
            int count = value.Count;

            // True for every device type except ListSelector, ListIndicator and ScreenSelector.
            // For those other types the last row is left unsaved, so start sits one row earlier.
            bool firstSaveIncomplete = !DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListSelector) &&
                !DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListIndicator) &&
                !DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ScreenSelector);
            // stateDisplay's don't have the extra blank line
            // if there are no states in stateselector or listselector,the grid will have
            //  ... 1 blank row


            int start= firstSaveIncomplete ? count-2 : count-1;
            // For example, with 4 rows and firstSaveIncomplete true, start is 2: rows 2, 1, 0 are
            // visited and row 3 stays unsaved. With firstSaveIncomplete true and fewer than 2
            // rows, nothing is saved. With it false and 0 rows, start is -1 and the loop does not
            // run.
            if ( ! firstSaveIncomplete || count >= 2) // saving rows only if there are rows in the model
            {
                // intentionally not saving last row in the table
                // until done pressed or until states editor closes

                for (int i = start; i >= 0; i--) // save in reverse order
                {
                    State state = value[i];
                    int oid;
                    oid = (state.Id==null? 0 : state.Id.Value);

                    // A row is skipped only when it is not flagged Added and already has an Id.
                    if (!state.Flag.Equals(Enumerations.EditFlagEnum.Added))
                    {
                        if (state.Id != null)
                            continue;
                    }
                    // The first row visited is saved with null as the extra argument. Its new id
                    // comes back through oid.
                    if( i==start)// last row
                    {
                        m_DevDataSvc.NewRuntimeRecord<State>(m_DeviceId, state, ref oid, null, "States");                        
                        state.Id = oid;
                    }
                    else //running save in reverse, so part of the data in the row already saved
                    {
                        // Every other row passes the Id of the row after it, which this reverse
                        // loop has already handled. If that row still has no Id, this row is not
                        // saved and keeps a null Id.
                        if (value[i + 1].Id != null)
                        {
                            int currState = value[i + 1].Id.Value;
                            m_DevDataSvc.NewRuntimeRecord<State>(m_DeviceId, state, ref oid, currState, "States");
                            state.Id = oid;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each Updated row is sent on its own. The runtime index is first moved to the row's
        /// 1-based position (list index i gives i + 1), the device is redrawn, and then the row is
        /// sent. Nothing is sent when there is no service.
        /// </summary>
        private void SaveModifiesToRuntime(List<State> value)
        {           
            for (int i = 0; i < value.Count; i++)
            {
                State state = value[i];
                if (state.Flag.Equals(Enumerations.EditFlagEnum.Updated))
                {
                    if( m_DevDataSvc != null)
                    {
                        uint currState = (uint)(i + 1);
                        m_DevDataSvc.SetRuntimeCurrentStateIndex(m_DeviceId, currState);
                        m_Device.Refresh();
                        m_DevDataSvc.SetRuntimeModifiedRow<State>(m_DeviceId,state,  "States");

                    }
                }
            }
        }

        /// <summary>
        /// Copies each listed state property, Id and Flag included, from original into destination.
        /// </summary>
        private void CopyToDestination(State original, ref State destination)
        {
            destination.Alignment = original.Alignment;
            destination.Blink = original.Blink;
            destination.Color = original.Color;
            destination.FillColor = original.FillColor;
            destination.FillStyle = original.FillStyle;
            destination.FontBold = original.FontBold;
            destination.FontItalic = original.FontItalic;
            destination.FontName = original.FontName;
            destination.FontSize = original.FontSize;
            destination.FontUnderline = original.FontUnderline;
            destination.ImageAlignment = original.ImageAlignment;
            destination.ImageBackgroundColor = original.ImageBackgroundColor;
            destination.ImageForegroundColor = original.ImageForegroundColor;
            destination.ImageName = original.ImageName;
            destination.ImageStretchMode = original.ImageStretchMode;            
            destination.Scroll = original.Scroll;
            destination.Text = original.Text;
            destination.TextColor = original.TextColor;
            destination.Value = original.Value;
            destination.WordWrap = original.WordWrap;
            destination.Id = original.Id;
            destination.Flag = original.Flag;
        }

        /// <summary>
        /// Only states with both an Id and the Deleted flag are removed from the list and gathered
        /// for deletion.
        /// </summary>
        private void DeleteStatesWithFlagD(List<State> value)
        {
            List<int> statesToDelete = new List<int>();
            for (int i = 0; i < value.Count; i++) // foreach can't be used for checking and removing
            {
                State state = value[i];
                if (state.Id != null && state.Flag == Enumerations.EditFlagEnum.Deleted)
                {
                    statesToDelete.Add(state.Id.Value);
                    value.Remove(state); // not deleting it in the runtime at this point to avoid multiple
                                         // accesses for multiples at Done button press time
                    i--; //since the list is one shorter after removing mid-entry
                }
            }
            // One service call removes all gathered Ids. It is skipped when there is no service or
            // nothing to delete.
            if (m_DevDataSvc != null && statesToDelete.Count > 0)
                m_DevDataSvc.DeleteRuntimePanelDeviceT( m_DeviceId , statesToDelete , "States");         
        }




        public List<string> FontList { get; set; }
        
        /// <summary>
        /// Asks the service for this device's screen list on each read.
        /// </summary>
        public DataTable ScreenList
        {
            get {                
                return m_DevDataSvc.GetScreenList(m_DeviceId) ;
            }
        }


        /// <summary>
        /// When a States value is converted to a string, shows the resource text
        /// PVcPanelDeviceLibStrRes.Collection. All other conversions go to CollectionConverter.
        /// </summary>
        internal class StatesTypeConverter : CollectionConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
            {
                if(destType == typeof(string) && value is States)
                    return PVcPanelDeviceLibStrRes.Collection;
                return base.ConvertTo(context, culture, value, destType);
            }
        }

        /// <summary>
        /// Reads and writes m_currentState directly. In this class the value reaches the runtime
        /// when Items is next assigned.
        /// </summary>
        [RuntimeProperty(Name = "StateDisplay.CurStateIndex")]
        public uint CurrentItemIndex { get { return m_currentState; }
            set { m_currentState = value; } }

        /// <summary>
        /// Mapped to the runtime property Name.
        /// </summary>
        [RuntimeProperty(Name = "Name")]
        public string DeviceName { get; set; } // runtime-only property, not in designtime GUI
        /// <summary>
        /// Read by SaveNewStatesToRuntime to decide whether the last row is held back.
        /// </summary>
        public DeviceManager.EnumPanelDeviceType DeviceType { get; set; }
        public bool CanAddRemoveItems { get; set; }

        /// <summary>
        /// This and the ICollection members below forward to the current inner list, so after Items
        /// is assigned they reflect the new list.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)m_States).CopyTo(array, index);
        }

        public int Count { get { return ( (System.Collections.ICollection) m_States ).Count; } }

        public bool IsSynchronized
        {
            get { return ((System.Collections.ICollection)m_States).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((System.Collections.ICollection)m_States).SyncRoot; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((System.Collections.ICollection)m_States).GetEnumerator();
        }

        /// <summary>
        /// Service used for screen lists, the current state index and all runtime creates, modifies
        /// and deletes of states.
        /// </summary>
        protected IDeviceDataService m_DevDataSvc;
        protected IPVcGlobalDataService m_GlobalDataService;
        private int m_DeviceId;
        /// <summary>
        /// The device refreshed after each state change sent to the runtime and after Items is
        /// assigned.
        /// </summary>
        UserControl m_Device;
    }
}
