/*
 * Represents a PVC alarm service as a node in the solution tree, with most of the framework
 * interfaces it implements answered by empty members, null or fixed values. The name is held
 * twice: in this node and in a PvcAlarmNodeProperties object kept in Selection.Tag, which the
 * property grid edits. PostInit subscribes to that object, so grid edits flow back into the node,
 * while label edits go through the Name setter, which pushes the value out to the properties
 * object and marks the project dirty. On save, OnDocumentSaving records the target path and
 * OnDocumentSaved appends the node's id and name to that file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Vsx.Base;
using System.Windows.Media.Imaging;
using System.IO;
using System.Xml;
using ZalveLia.Acf.Control.Network;
using ZalveLia.Acf.DeviceManagement;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Control;
using System.Runtime.Serialization;
using ZalveLia.Acf.SolutionTree.Aam;
using SELDALOR.PVC.vsx.Nodes;
using SELDALOR.PVC.Globalization;

namespace SELDALOR.PVC.vsx.Nodes
{
    /// <summary>
    /// Tree node for one alarm service; besides its name it keeps only a unique id, a comment and
    /// the last save path as state.
    /// </summary>
    public class PvcAlarmNode:AcfTreeNode, ISerializable,
        IAcfConfiguration, IAcfScope, IAcfVariableCollectionProvider, IAcfResourceCollectionProvider,
        IAcfDeviceNode, IAcfDeviceInfo
    {
        #region "Members"

        /// <summary>
        /// The name shown as the caption, edit label and full name; PvcPropertyChanged writes this
        /// field directly so that it does not go back through the Name setter.
        /// </summary>
        private string m_Name = string.Empty;
        private string m_UniqueID;
        private string m_Comment;
        /// <summary>
        /// Set by OnDocumentSaving and read by OnDocumentSaved, so the saving event has to come
        /// first for the write to reach a real path.
        /// </summary>
        string m_sFilePath = string.Empty;

        #endregion

        #region "Constructors"
        public PvcAlarmNode()
            : base()
        {
            m_UniqueID = string.Empty;
            m_Comment = string.Empty;
        }
        #endregion

        #region "IAcfDeviceNode Interface"
        /// <summary>
        /// The node acts as its own device info, so the getter returns this and any value assigned
        /// is ignored.
        /// </summary>
        public IAcfDeviceInfo Info
        {
            get
            {
                return this;
            }
            set { }
        }

        #endregion

        #region "IAcfDeviceInfo Interface"
        public int Alignment
        {
            get { return 0; }
            set { }
        }

        public BitmapSource Image
        {
            get { return null; }
        }

        public bool IsBigEndian
        {
            get { return false; }
            set { }
        }

        #endregion

        #region "IAcfElement Interface"
        /// <summary>
        /// Caption follows Name, so a rename shows up once Refresh redraws the node.
        /// </summary>
        public override string Caption
        {
            get { return Name; }
        }

        public override string UniqueId
        {
            get { return m_UniqueID; }
        }

        /// <summary>
        /// UniqueId has no setter, so this is the only way to give the node an id after
        /// construction; until then it is the empty string.
        /// </summary>
        public void SetUniqueID(string id)
        {
            m_UniqueID = id;
        }
        public override object GetPropertyObject()
        {
            return null;
        }

        /// <summary>
        /// Needs Selection.Tag to hold a PvcAlarmNodeProperties; any other object makes the as-cast
        /// yield null, and the event subscription then throws NullReferenceException.
        /// </summary>
        public override void PostInit()
        {
            base.PostInit();
            (base.Selection.Tag as PvcAlarmNodeProperties).PropertyChanged += new PropertyChangedEventHandler(PvcPropertyChanged);
        }

        /// <summary>
        /// Handles changes raised by the properties object: a "Name" change is copied into m_Name
        /// and the node redrawn, and every property name is then passed on to this node's own
        /// PropertyChanged listeners.
        /// </summary>
        private void PvcPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // Writes the field rather than Name, so the change is not sent back to the
                // properties object and the two events cannot call each other in a loop.
                this.m_Name = ((PvcAlarmNodeProperties)sender).Name;
                this.Refresh();
            }

            NotifyPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(String info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Keeps the moniker of the document being saved for the append done after saving.
        /// </summary>
        public void OnDocumentSaving( object sender, AcfDocumentSavingEventArgs e )
        {
            m_sFilePath = e.Moniker;
        }

        /// <summary>
        /// Appends rather than overwrites, so each save adds one more line to the file. Every
        /// exception is swallowed, including the one raised when m_sFilePath is still empty because
        /// no saving event ran.
        /// </summary>
        public void OnDocumentSaved( object sender, AcfDocumentSavedEventArgs e )
        {
            try
            {
                System.IO.StreamWriter fileWrite = new System.IO.StreamWriter(m_sFilePath, true);
                // For UniqueId "A1" and Name "Pump" the line written is "A1;Pump;".
                fileWrite.WriteLine(this.UniqueId + ";" + Name + ";");
                fileWrite.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Renaming in place goes through the Name setter, so it also marks the project dirty and
        /// updates the property grid object.
        /// </summary>
        public override void SetEditLabel(string label)
        {
            this.Name = label;
        }

        public override string GetEditLabel()
        {
            return this.Name;
        }
        #endregion
        #region "ISerializable Interface"
        
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion
        #region "IAcfScope Interface"
        public IAcfSymbolicElementTable CreateSymbolicElementTable()
        {
            return null;
        }
        #endregion

        #region "IAcfNamedPart Interface"
        public string Description
        {
            get { return string.Empty; }
        }
        #endregion

        #region "IAcfPart Interface"
        public IAcfDocument Document
        {
            get { return null; }
        }

        #endregion

        #region "IAcfCollectionProvider Interface"
        public IEnumerable<IAcfCollection> GetCollections()
        {
            return null;
        }

        public IEnumerable<T> GetCollectionsItems<T>() where T : IAcfElement
        {
            return null;
        }

        public IEnumerable<T> GetThreadElements<T>() where T : IAcfElement
        {
            return null;
        }

        #endregion

        #region "IAcfElement Interface"
        public IAcfId Id
        {
            get { return null; }
        }

        public IAcfElement Parent
        {
            get { return null; }
            set { }
        }

        public IAcfSymbolicElement ParentSymbolicElement
        {
            get { return null; }
        }

        public IAcfElement Root
        {
            get { return null; }
        }

        /// <summary>
        /// Fixed value; the node never reports any other status.
        /// </summary>
        public AcfElementStatus Status
        {
            get { return AcfElementStatus.ShowError; }
        }
        #endregion

        public IAcfValidator Validator
        {
            get { return null; }
        }

        #region "IAcfSymbolicElement Interface"
        public object SyncRoot
        {
            get { return null; }
            set { }
        }
        #endregion

        #region "IAcfCommentedPart Members"
        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        #endregion
        #region "IAcfVerifiablePart Members"
        public event ListChangedEventHandler ListChanged;

        public void PostInitialize(IAcfElement owner, PropertyChangingEventHandler onPropertyChanging, PropertyChangedEventHandler onPropertyChanged, ListChangedEventHandler onListChanged)
        {

        }
        #endregion
        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region IAcfViewpointProvider Members

        public object GetViewpoint(Guid viewpoint)
        {
            return null;
        }

        public bool HasViewpoint(Guid viewpoint)
        {
            return false;
        }

        #endregion
        #region "IAcfNamedPart Members"
        public string FullName
        {
            get { return Name; }
        }

        /// <summary>
        /// The setter needs Selection.CamProject to be a PvcLibrary and Selection.Tag to be a
        /// PvcAlarmNodeProperties, otherwise the casts yield null and it throws.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                // Setting the properties object's Name makes it raise "Name", which runs
                // PvcPropertyChanged on this node (when PostInit has subscribed), so listeners get
                // "Name" from that handler and again from the call below.
                this.m_Name = value;
                (base.Selection.CamProject as PvcLibrary).IsDirty = true;
                (base.Selection.Tag as PvcAlarmNodeProperties).Name = m_Name;
                NotifyPropertyChanged("Name");
            }
        }
        #endregion
        #region "IAcfConfiguration Members"

        public IAcfAccessPath CreateAccessPath()
        {
            return null;
        }

        public IAcfVariable CreateVariable()
        {
            return null;
        }

        #endregion
        #region "IAcfVariableCollectionProvider Members"

        public IAcfCollection<IAcfVariable> Variables
        {
            get { return null; }
        }

        #endregion
        #region IAcfPartFactory Members
        public IAcfPart CreatePart(Type objectType)
        {
            return null;
        }

        public bool IsAllowCreatePart(Type objectType)
        {
            return false;
        }
        #endregion
        #region IAcfResource Members
        public IAcfResource CreateResource()
        {
            return null;
        }
        #endregion
        #region IAcfResourceCollectionProvider Members
        /// <summary>
        /// Returns a new, empty collection on every call instead of null, so callers can enumerate
        /// it without a null check.
        /// </summary>
        public IAcfCollection<IAcfResource> Resources
        {
            get
            {
                return new AcfCollection<IAcfResource>();
            }
        }

        #endregion
        #region IAcfVariableCollectionProvider Members

        public void ResetVariables()
        {
        }

        #endregion
    }

    /// <summary>
    /// The object placed in the node's Selection.Tag and shown in the property grid; its Name is
    /// shown as "Name" under the "Alarm" category.
    /// </summary>
    public class PvcAlarmNodeProperties
    {
        private string m_Name;

        public PvcAlarmNodeProperties()
        {
            m_Name = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [DescriptionAttribute("PVC Alarm Service Unique Name.")]
        [CategoryAttribute("Alarm"), DisplayName("Name")]
        public string Name
        {
            get
            {
                return this.m_Name;
            }
            // Raises "Name" on every assignment, even when the value is unchanged, and the node's
            // handler then refreshes and notifies again.
            set
            {
                this.m_Name = value;
                NotifyPropertyChanged("Name");
            }
        }
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
