/*
 * Holds the state that the device manager shows for one device node: its name, file location,
 * window id, connection state, image and dirty flag. It raises PropertyChanged so bound views
 * refresh. The dirty flag follows the attached root node's DirtyChanged event. Dirty and Caption
 * report the flag only while root creation succeeded, and they count an online device as dirty.
 * Renames go through the owning collection's uniqueness check. Serialization reads and writes no
 * fields, so a deserialized instance starts from defaults.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.MainPage;
using System.IO;
using ElnoVan;
using BRIROTO.GUI.IBaseUserControl;


namespace SELDALOR.DeviceManager
{
    [Serializable()]
    public class RADeviceNodeInfo : ISerializable,IHostNodeInfo, INotifyPropertyChanged
    {
        private string m_name;
        private bool m_dirty;
        /// <summary>
        /// The root node is not serialized; attaching a node again goes through RootNode, which
        /// subscribes to its DirtyChanged event.
        /// </summary>
        [NonSerialized]
        private INode m_rootNode;
        private int m_nWindowID;
        private NodeState m_state;
        private Guid m_deviceGuid;
        private Guid m_onlineImageGuid;
        private Guid m_offlineImageGuid;
        private ProjectOwnedRADeviceNodes m_projectOwnedRADeviceNodes;
        private bool m_bSaving;
        private bool m_bClosing;
        private bool m_bCreating;
        [ReadOnly(true)]
        public bool Closing
        {
            get { return m_bClosing; }
            set { m_bClosing = value; }
        }

        [ReadOnly(true)]
        public string ConnectionPath
        {
            get;
            set;
        }

        internal Guid DeviceGuid
        {
            get { return m_deviceGuid; }
            set { m_deviceGuid = value; }
        }

        internal Guid OnlineImageGuid
        {
            get { return m_onlineImageGuid; }
            set { m_onlineImageGuid = value; }
        }

        internal Guid OfflineImageGuid
        {
            get { return m_offlineImageGuid; }
            set { m_offlineImageGuid = value; }
        }

        /// <summary>
        /// Creating and Loading share the creating image, and Fault has its own. Offline and Online
        /// use the per-device GUIDs held in the internal properties, and any other state falls back
        /// to the generic device image.
        /// </summary>
        public Guid ImageGuid
        {
            get
            {
                switch (State)
                {
                    case NodeState.Creating:
                        return VSCT.GuidRADeviceNodeCreating;
                    case NodeState.Loading:
                        return VSCT.GuidRADeviceNodeCreating;
                    case NodeState.Offline:
                        return OfflineImageGuid;
                    case NodeState.Online:
                        return OnlineImageGuid;
                    case NodeState.Fault:
                        return VSCT.GuidRADeviceNodeFaulted;
                }
                return VSCT.GuidRADeviceNode;
            }
        }
        private string m_sFilePath = String.Empty;

        /// <summary>
        /// Plain concatenation with no separator added. CreateFromFile stores the directory with a
        /// trailing backslash, so "C:\proj\" plus "Dev1" gives "C:\proj\Dev1". SetupFileInfo stores
        /// directoryName exactly as given.
        /// </summary>
        internal string FullFileNameNoExtension { get { return FilePath + Name; } }
        private string FilePath
        {
            get { return m_sFilePath; }
            set
            {
                m_sFilePath = value;
            }
        }

        internal void SetupFileInfo(string directoryName)
        {
            FilePath = directoryName;
        }
        /// <summary>
        /// Only an existing file updates FilePath, and a missing file leaves the previous directory
        /// in place. The backslash is appended because Directory.FullName has none at the end.
        /// </summary>
        internal void CreateFromFile(string fileName)
        {
            FileInfo fileinfo = new FileInfo(fileName);
            if (fileinfo.Exists)
            {
                FilePath = fileinfo.Directory.FullName + @"\";
            }
        }

        [ReadOnly(true)]
        public bool Saving
        {
            get { return m_bSaving; }
            set   
            {
                m_bSaving = value;
            }
        }

        [ReadOnly(true)]
        public bool Creating
        {
            get { return m_bCreating; }
            set { m_bCreating = value; }
        }

        [ReadOnly(true)]
        public string Name
        {
            get { return m_name; }
            set
            {
                bool bNewNameIsUnique = true;
                // The first assignment, while m_name is null, skips the check. Later renames ask
                // the owning collection to replace the old name with the new one, and it reports
                // false when the new name is taken.
                if (m_name != null) bNewNameIsUnique = m_projectOwnedRADeviceNodes.TryUpdateUniqueName(m_name, value);
                if (!bNewNameIsUnique)
                {
                    // On a rejected name the user sees a warning and the old name stays, with no
                    // PropertyChanged raised.
                    System.Windows.Forms.MessageBox.Show(string.Format(Resources.DuplicateDevcieCaption, m_name, value), Resources.DuplicateDeviceHeader, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
                m_name = value;
                NotifyPropertyChanged(PropertyID.Name.ToString());
            }
        }

        [ReadOnly(true)]
        public bool Dirty
        {
            get
            {
                // A failed root creation forces false whatever the stored flag says. Otherwise the
                // result is the stored flag OR IsOnline, so a clean but online device reads dirty
                // and its Caption gets a trailing asterisk.
                return RootNodeCreateResult.IsSuccess ? m_dirty || IsOnline : false;
            }
            set
            {
                m_dirty = value;
                // During creation the flag is stored without raising a change notification.
                if (m_bCreating == false)
                    NotifyPropertyChanged(PropertyID.Dirty.ToString());
            }
        }

        [ReadOnly(true)]
        public string Caption
        {
            get
            {
                return Dirty ? Name + "*" : Name;
            }

        }
        
        [Browsable(false)]
        public string UniqueID
        {
            get
            {
                return DeviceGuid.ToString();
            }
        }

        public ResultInfo RootNodeCreateResult { get; set; }

        public INode RootNode
        {
            get
            {
                return m_rootNode;
            }
            set
            {

                // Unsubscribes from the previous root first, so that node's later events no longer
                // change this instance's flag.
                if (m_rootNode != null) m_rootNode.DirtyChanged -= RootNode_DirtyChanged;

                m_rootNode = value;
                if (m_rootNode.IsNotNull())
                {
                    m_rootNode.DirtyChanged += RootNode_DirtyChanged;
                    // Copies the new node's dirty state into the stored flag, except while a save
                    // is in progress.
                    if (!m_bSaving && m_dirty != m_rootNode.IsDirty)
                    {                        
                            Dirty = m_rootNode.IsDirty;
                    }

                }
            }

        }

        [ReadOnly(true)]
        public int WindowID
        {
			get { return m_nWindowID; }
            set { m_nWindowID = value; }
        }

        public bool IsOnline
        {

            get 
            {
                if (this.RootNode == null)
                    return false;
                // Online means the connection reports both online and connected; with no root node
                // the device counts as offline.
                return RootNode.Connection.IsOnline && RootNode.Connection.IsConnected;
            }
        }

        private string m_lastSavedFileName = String.Empty;
        internal string LastSavedFileName
        {
            get { return m_lastSavedFileName; }
            set { m_lastSavedFileName = value; }
        }

        public RADeviceNodeInfo()
        {
            m_nWindowID = 0;
            RootNodeCreateResult = ResultInfo.GetSuccessResult();

        }
        public RADeviceNodeInfo(ProjectOwnedRADeviceNodes nodeCollection)
        {
            m_nWindowID = 0;
            m_projectOwnedRADeviceNodes = nodeCollection;
            RootNodeCreateResult = ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Reads nothing from info, so name, GUIDs and paths keep their field defaults.
        /// </summary>
        protected RADeviceNodeInfo(SerializationInfo info,
            StreamingContext context)
        {
            m_nWindowID = 0;
            RootNodeCreateResult = ResultInfo.GetSuccessResult();
        }

        private void RootNode_DirtyChanged(object sender, DirtyEventArgs e)
        {
            // The event is compared against the stored flag rather than the effective Dirty,
            // so the node's state is kept even while the device is online.
            if (!m_bSaving && m_dirty != e.IsDirty)
            {
                Dirty = e.IsDirty;
            }
        }

        /// <summary>
        /// Callers pass PropertyID enum members converted with ToString, so the event carries the
        /// member name, for example "Name".
        /// </summary>
        public void NotifyPropertyChanged(string propertyID)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyID));
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region ISerializable Members

        /// <summary>
        /// Writes nothing into info, matching the deserialization constructor, which reads nothing.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

        }

        #endregion

        [ReadOnly(true)]
        public NodeState State
        {
            get
            {
                return m_state;
            }
            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                m_state = value;
                NotifyPropertyChanged(PropertyID.State.ToString());

            }

        }

    }

}
