/*
 * Keeps a trend device's pen list for the designer's pen editor and writes edits to the runtime
 * through the device data service, under the name "Pens". Reading Items hands out the live list.
 * Assigning Items removes and deletes pens flagged Deleted, sends copies of pens flagged Updated
 * in one call, creates runtime records for pens flagged Added or lacking an Id, and then clears
 * every flag. Only after that is the list stored and the control redrawn. The ICollection members
 * forward to whichever list is current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using Enumerations = JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// TrendPens is a collection of TrendPen objects which represents a list of trend pens 
    /// associated with a PVcLib measured variable and to be controlled by the PVcDeviceDataService.
    /// </summary>
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Pens")]
    [MergableProperty(false)]
    [Editor(typeof(PensEditor), typeof(UITypeEditor))]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
    public class TrendPens : System.Collections.ICollection
    {
        /// <summary>
        /// The control redrawn after each assignment to Items.
        /// </summary>
        System.Windows.Forms.UserControl m_PanelDev;
        /// <summary>
        /// The current pen list; assigning Items replaces this reference with the caller's list.
        /// </summary>
        List<TrendPen> m_Pens;

        /// <summary>
        /// Starts with an empty list. The device id and service given here are used by every later
        /// runtime save and delete.
        /// </summary>
        public TrendPens(DeviceManager.EnumPanelDeviceType deviceType, int deviceId, IDeviceDataService deviceDataSvc,
             UserControl panelDevice)
        {
            m_Pens = new List<TrendPen>();

            DeviceType = deviceType;
            m_DevDataSvc = deviceDataSvc;
            m_DeviceId = deviceId;
            m_PanelDev = panelDevice;
        }

        public List<TrendPen> Items
        {
            get
            {
                return m_Pens;
            }
            // The passed list is changed in place: deleted pens are removed and new pens get Ids.
            // It then becomes the stored list.
            set
            {
                DeletePensWithFlagD(value); // deleting any entries marked for deletion
                SaveModifiesToRuntime(value); // saving any entries marked as updated
                SaveNewPensToRuntime(value); // saving the new rows
                // Cleared last, because the delete, modify and create passes all choose pens by
                // flag.
                ResetAllPensFlags(value);

                m_Pens = value;


                m_PanelDev.Refresh();
            }
           
            
        }

        /// <summary>
        /// Gets a list of the measured variable tags available for the device
        /// </summary>
        public List<string> TagList
        {
            // Queries the service on every read; nothing is cached here.
            get
            {
                // Asking Device Data Service for the list of tags.
                // Doesn't matter which device is asked about tags,
                // theyre all same for all devices.
                return m_DevDataSvc.GetTagList();
                
            }            
        }


        private void ResetAllPensFlags(List<TrendPen> value)
        {
            foreach (TrendPen pen in value)
            {
                pen.Flag = Enumerations.EditFlagEnum.None;
            }
        }

       

        private void SaveNewPensToRuntime(List<TrendPen> value)
        {
            int count = value.Count;
            if (count >= 1)
            {
                for (int i = 0; i <= count - 1; i++)
                {
                    TrendPen pen = value[i];
                    // oid starts at 0 for a pen with no Id, else at its Id. The service writes the
                    // record's id back by reference, and that becomes the pen's Id.
                    int oid = (pen.Id==null ? 0 : pen.Id.Value);

                    // A pen is skipped only when it is not flagged Added and already has an Id. So
                    // any Added pen, or any pen without an Id, gets a new runtime record.
                    if (!pen.Flag.Equals(Enumerations.EditFlagEnum.Added))
                    {
                        if (pen.Id != null)
                            continue;
                    }

                    m_DevDataSvc.NewRuntimeRecord<TrendPen>(m_DeviceId, pen, ref oid, null, "Pens");
                    pen.Id = oid;
                }
            }

        }

        /// <summary>
        /// Updated pens are sent as fresh copies holding only the fields set by CopyToDestination,
        /// all in one service call.
        /// </summary>
        private void SaveModifiesToRuntime(List<TrendPen> value)
        {
            List<TrendPen> updatedPens = new List<TrendPen>();
            TrendPen newWithoutDesignStuff;
            foreach (TrendPen pen in value)
            {
                if (pen.Flag.Equals(Enumerations.EditFlagEnum.Updated))
                {
                    newWithoutDesignStuff = new TrendPen();
                    CopyToDestination(pen, ref newWithoutDesignStuff);
                    updatedPens.Add(newWithoutDesignStuff); 
                }
            }          
            // Nothing is sent when no service is set or no pen was updated.
            if (m_DevDataSvc != null && updatedPens.Count > 0)
            {
                m_DevDataSvc.SetRuntimeModifies<TrendPen>(m_DeviceId, updatedPens, "Pens");
            }      
        }

        /// <summary>
        /// Copies the tag, line color, style and weight, plus Id and Flag, into the fresh pen.
        /// </summary>
        private void CopyToDestination(TrendPen original, ref TrendPen destination)
        {
            destination.ReadTag = original.ReadTag;
            destination.LineColor = original.LineColor;
            destination.LineStyle = original.LineStyle;
            destination.LineWeight = original.LineWeight;           
            destination.Id = original.Id;
            destination.Flag = original.Flag;
        }

        /// <summary>
        /// Only pens with both an Id and the Deleted flag are removed from the list. Their Ids are
        /// gathered for a single delete call.
        /// </summary>
        private void DeletePensWithFlagD(List<TrendPen> value)
        {
            List<int> pensToDelete = new List<int>();
            for (int i = 0; i < value.Count; i++) 
            {
                TrendPen pen = value[i];
                if (pen.Id != null && pen.Flag == Enumerations.EditFlagEnum.Deleted)
                {
                    pensToDelete.Add(pen.Id.Value);
                    value.Remove(pen);
                    // Step back, because Remove shifts the next pen into slot i; otherwise a
                    // Deleted pen right after a removed one would be skipped.
                    i--;
                }
            }
            // Skipped when there is no service or nothing to delete.
            if (m_DevDataSvc != null && pensToDelete.Count > 0)
            {
                m_DevDataSvc.DeleteRuntimePanelDeviceT( m_DeviceId , pensToDelete , "Pens");
            }
        }
     

        
        /// <summary>
        /// Mapped to the runtime property Name.
        /// </summary>
        [RuntimeProperty(Name = "Name")]
        public string DeviceName { get; set; } 
        public DeviceManager.EnumPanelDeviceType DeviceType { get; set; }



        /// <summary>
        /// This and the ICollection members below forward to the current inner list.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)m_Pens).CopyTo(array, index);
        }

        public int Count { get { return ((System.Collections.ICollection)m_Pens).Count; } }

        public bool IsSynchronized
        {
            get { return ((System.Collections.ICollection)m_Pens).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((System.Collections.ICollection)m_Pens).SyncRoot; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((System.Collections.ICollection)m_Pens).GetEnumerator();
        }

        /// <summary>
        /// Service used for the tag list and for all runtime creates, modifies and deletes of pens.
        /// </summary>
        protected IDeviceDataService m_DevDataSvc;
        private int m_DeviceId;
    }
}
