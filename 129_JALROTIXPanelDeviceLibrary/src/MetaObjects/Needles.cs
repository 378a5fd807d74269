/*
 * Keeps one panel device's needle list for the designer's needle editor and writes edits to the
 * runtime through the device data service, under the name "Needles". Reading Items hands out the
 * live list. Assigning Items runs the edited list through four passes in a fixed order: remove and
 * delete needles flagged Deleted, send copies of needles flagged Updated, create runtime records
 * for needles flagged Added or lacking an Id, then clear every flag. Only after that is the list
 * stored and the control refreshed. The ICollection members forward to whichever list is current.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using Enumerations = JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Needle is a class of objects which represent an arbitrary-bearing needle or bar associated with a PVcLib
    /// measured variable and controlled by the PVcLib Device Data Service.  The Needles feature includes several
    /// parameters for specifying the appearance of such a needle on that device.
    /// 
    /// \ingroup PanelDeviceLibrary
    /// </summary>
    [MergableProperty(false), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Needles")]
    [Editor(typeof(NeedlesEditor), typeof(UITypeEditor))]
    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Gauge")]
    
    public class Needles : System.Collections.ICollection
    {
        /// <summary>
        /// The control redrawn after each assignment to Items, so the new needles show.
        /// </summary>
        System.Windows.Forms.UserControl m_PanelDev;
        /// <summary>
        /// The current needle list; assigning Items replaces this reference with the caller's list.
        /// </summary>
        List<Needle> m_Needles;
        /// <summary>
        /// Starts with an empty list. The device id and service given here are used by every later
        /// runtime save and delete.
        /// </summary>
        public Needles(DeviceManager.EnumPanelDeviceType deviceType, int deviceId, IDeviceDataService deviceDataSvc,
            UserControl panelDevice)
        {
            m_Needles = new List<Needle>();

            DeviceType = deviceType;
            m_DevDataSvc = deviceDataSvc;
            m_DeviceId = deviceId;
            m_PanelDev = panelDevice;
        }

        public List<Needle> Items
        {
            get
            {
                return m_Needles;
            }
            // The passed list is changed in place: deleted needles are removed from it and new
            // needles get their Ids. It then becomes the stored list itself.
            set
            {
                DeleteNeedlesWithFlagD(value); // deleting any entries marked for deletion
                SaveModifiesToRuntime(value); // saving any entries marked as updated
                SaveNewNeedlesToRuntime(value); // saving the new rows
                // Flags are cleared only after all three passes have read them, so the next edit
                // session starts with every needle at None.
                ResetAllNeedlesFlags(value);


                m_Needles = value;
                // Redraw so the panel device shows the new needle list.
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

        private void ResetAllNeedlesFlags(List<Needle> value)
        {
            foreach (var needle in value)
            {
                needle.Flag = Enumerations.EditFlagEnum.None;
            }
        }


        private void SaveNewNeedlesToRuntime(List<Needle> value)
        {
            int count = value.Count;
            if (count >= 1)
            {
                for (int i = 0; i <= count - 1; i++)
                {
                    Needle needle = value[i];
                    // oid starts at 0 for a needle with no Id, else at its Id. The service writes
                    // the record's id back into it by reference, and that becomes the needle's Id.
                    int oid = (needle.Id==null ? 0:needle.Id.Value);

                    // A needle is skipped only when it is not flagged Added and already has an Id.
                    // So an Added needle, or any needle without an Id, gets a new runtime record.
                    if (!needle.Flag.Equals(Enumerations.EditFlagEnum.Added))
                    {
                        if (needle.Id != null)
                            continue;
                    }

                    m_DevDataSvc.NewRuntimeRecord<Needle>(m_DeviceId, needle, ref oid, null, "Needles");
                    needle.Id = oid;
                }
            }

        }

        private void SaveModifiesToRuntime(List<Needle> value)
        {
            List<Needle> updatedNeedles = new List<Needle>();
            Needle newWithoutDesignStuff;
            foreach (Needle needle in value)
            {
                // Updated needles are sent as fresh copies made by CopyToDestination. They are
                // gathered into one list so the service gets a single call.
                if (needle.Flag.Equals(Enumerations.EditFlagEnum.Updated))
                {
                    newWithoutDesignStuff = new Needle();
                    CopyToDestination(needle, ref newWithoutDesignStuff);
                    updatedNeedles.Add(newWithoutDesignStuff); 
                }
            }          
            // Nothing is sent when no service is set or no needle was updated.
            if (m_DevDataSvc != null && updatedNeedles.Count > 0)
            {
                m_DevDataSvc.SetRuntimeModifies<Needle>(m_DeviceId, updatedNeedles, "Needles");
            }

      
        }

        /// <summary>
        /// Copies each listed property, Id and Flag included, from the edited needle into the fresh
        /// one.
        /// </summary>
        private void CopyToDestination(Needle original, ref Needle destination)
        {
            destination.BackColor = original.BackColor;
            destination.BiColor = original.BiColor;
            destination.CenterX = original.CenterX;
            destination.CenterY = original.CenterY;
            destination.Flag = original.Flag;
            destination.ForeColor = original.ForeColor;
            destination.Id = original.Id;
            destination.Length = original.Length;
            destination.MajorTicks = original.MajorTicks;
            destination.MaxAngle = original.MaxAngle;
            destination.MaxValue = original.MaxValue;
            destination.MinAngle = original.MinAngle;
            destination.MinorTicks = original.MinorTicks;
            destination.MinValue = original.MinValue;
            destination.Pegged = original.Pegged;
            destination.ReadTag = original.ReadTag;
            destination.ScaleVisible = original.ScaleVisible;
            destination.Shadow = original.Shadow;
            destination.Sharpness = original.Sharpness;
            destination.Thickness = original.Thickness;
        }

        /// <summary>
        /// Only needles with both an Id and the Deleted flag are removed from the list. Their Ids
        /// are gathered and sent to the service in one call at the end.
        /// </summary>
        private void DeleteNeedlesWithFlagD(List<Needle> value)
        {
            List<int> needlesToDelete = new List<int>();
            for (int i = 0; i < value.Count; i++)
            {
                Needle needle = value[i];
                if (needle.Id != null && needle.Flag == Enumerations.EditFlagEnum.Deleted)
                {
                    needlesToDelete.Add(needle.Id.Value);
                    value.Remove(needle);
                    // Step back, because Remove shifts the next needle into slot i. For example,
                    // with flags [Deleted, Deleted, None], i returns to 0 after the first removal,
                    // so the second Deleted needle is still checked.
                    i--;
                }
            }
            if (m_DevDataSvc != null && needlesToDelete.Count > 0)
            {
                m_DevDataSvc.DeleteRuntimePanelDeviceT( m_DeviceId , needlesToDelete , "Needles");
            }
        }
     

        
        /// <summary>
        /// Mapped to the runtime property Name.
        /// </summary>
        [RuntimeProperty(Name = "Name")]
        public string DeviceName { get; set; } 
        public DeviceManager.EnumPanelDeviceType DeviceType { get; set; }



        /// <summary>
        /// This and the ICollection members below forward to the current inner list, so after Items
        /// is assigned they reflect the new list.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)m_Needles).CopyTo(array, index);
        }

        public int Count { get { return ((System.Collections.ICollection)m_Needles).Count; } }

        public bool IsSynchronized
        {
            get { return ((System.Collections.ICollection)m_Needles).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((System.Collections.ICollection)m_Needles).SyncRoot; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((System.Collections.ICollection)m_Needles).GetEnumerator();
        }

        /// <summary>
        /// Service used for the tag list and for all runtime creates, modifies and deletes of
        /// needles.
        /// </summary>
        protected IDeviceDataService m_DevDataSvc;
        private int m_DeviceId;
    }
}
