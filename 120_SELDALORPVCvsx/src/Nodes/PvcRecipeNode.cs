/*
 * Represents one recipe entry as a tree node whose visible name stays in step with a separate
 * PvcRecipeNodeProperties object held in the node's Selection.Tag. PostInit subscribes to that
 * object's change event, and the Name setter writes back into it, so a rename from either side
 * reaches the other and is raised again as the node's own PropertyChanged. Around saving, the
 * moniker captured in OnDocumentSaving is the file that OnDocumentSaved later appends a
 * "UniqueId;Name;" line to. Most interface members return fixed defaults such as null, false, zero
 * or an empty string.
 */
using System;
using System.Collections.Generic;
using ZalveLia.Acf.Core;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using ZalveLia.Acf.Control.Network;
using ZalveLia.Acf.DeviceManagement;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using System.Runtime.Serialization;

namespace SELDALOR.PVC.vsx.Nodes
{
    /// <summary>
    /// Tree node for a recipe that also answers the device, configuration and part interfaces,
    /// mostly with fixed defaults rather than stored data.
    /// </summary>
    public class PvcRecipeNode : AcfTreeNode, ISerializable, IAcfDeviceNode, IAcfConfiguration, IAcfPart
    {
        /// <summary>
        /// Identity reported by UniqueId; it stays empty until SetUniqueID is called, which nothing
        /// in this class does.
        /// </summary>
        string m_UniqueID;
        /// <summary>
        /// Backing value for Name, Caption and FullName; it starts empty, so none of them returns
        /// null before a name is assigned.
        /// </summary>
        string m_Name = string.Empty;
        string m_Comment;

        /// <summary>
        /// Target path taken from the most recent OnDocumentSaving call; it stays empty until that
        /// handler has run.
        /// </summary>
        string m_sFilePath = string.Empty;

        public PvcRecipeNode()
        {
            m_UniqueID = string.Empty;
            m_Comment = string.Empty;
        }

        /// <summary>
        /// The node answers as its own device info, and any assigned value is discarded.
        /// </summary>
        public IAcfDeviceInfo Info
        {
            get
            {
                return this;
            }
            set
            {
            }
        }

        public int Alignment
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public BitmapSource Image
        {
            get
            {
                return null;
            }
        }

        public bool IsBigEndian
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// The tree label is the recipe name, so every rename changes the label.
        /// </summary>
        public override string Caption
        {
            get
            {
                return Name;
            }
        }

        public override string UniqueId
        {
            get
            {
                return m_UniqueID;
            }
        }

        /// <summary>
        /// Sets the identity directly, without raising a change event or marking the project dirty.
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
        /// Precondition: Selection.Tag must hold a PvcRecipeNodeProperties, or the cast throws. The
        /// subscription made here is what lets edits on the properties object reach m_Name.
        /// </summary>
        public override void PostInit()
        {
            base.PostInit();
            ((PvcRecipeNodeProperties)(this.Selection.Tag)).PropertyChanged += new PropertyChangedEventHandler(PvcPropertyChanged);
        }       

        /// <summary>
        /// Copies the new name only for "Name", but forwards every property name, including all
        /// others, through the node's own PropertyChanged.
        /// </summary>
        private void PvcPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // Writes the field rather than the Name property, so the change is not pushed back
                // into the properties object and does not loop.
                m_Name = ((PvcRecipeNodeProperties)sender).Name;
                // Redraws the node so the tree picks up the new caption.
                Refresh();
            }
            NotifyPropertyChanged(e.PropertyName);
        }

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Only records the save target. OnDocumentSaved does the writing, so this handler must run
        /// first, or the path is still empty.
        /// </summary>
        public void OnDocumentSaving(object sender, AcfDocumentSavingEventArgs e)
        {
            m_sFilePath = e.Moniker;
        }
        public void OnDocumentSaved(object sender, AcfDocumentSavedEventArgs e)
        {
            try
            {
                // Opens the file in append mode, so each save adds one more line instead of
                // replacing the file. For example, ID "R1" with name "Main" appends "R1;Main;".
                System.IO.StreamWriter sw = new System.IO.StreamWriter(m_sFilePath, true);
                sw.WriteLine(this.UniqueId + ";" + this.Name + ";");
                sw.Close();
            }
            catch (System.Exception)
            {
                // Any exception, such as one caused by an empty path, is caught here and does not
                // reach the caller.
                ;
            }
        }

        /// <summary>
        /// In-place label edits go through Name, so they get the same syncing and dirty marking as
        /// any other rename.
        /// </summary>
        public override void SetEditLabel(string label)
        {
            Name = label;
        }

        public override string GetEditLabel()
        {
            return Name;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        #region IAcfSymbolicElement
        public IAcfSymbolicElementTable CreateSymbolicElementTable()
        {
            return null;
        }
        public string Description
        {
            get { return string.Empty; }
        }
        #endregion

        #region IAcfElement
        public IAcfDocument Document
        {
            get { return null; }
        }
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
        public IAcfId Id
        {
            get { return null; }
        }
        public IAcfElement Parent
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public IAcfSymbolicElement ParentSymbolicElement
        {
            get { return null; }
        }
        public IAcfElement Root
        {
            get { return null; }
        }
        public AcfElementStatus Status
        {
            get
            {
                // Always reports the node as readable, writable and existing.
                AcfElementStatus status = AcfElementStatus.WriteAccess | AcfElementStatus.ReadAccess | AcfElementStatus.Exists;
                return status;
            }
        }
        public IAcfValidator Validator
        {
            get { return null; }
        }
        #endregion

        #region IAcfElement

        public object SyncRoot
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// The comment is stored but is not part of the line that OnDocumentSaved writes.
        /// </summary>
        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        public event ListChangedEventHandler ListChanged;

        public void PostInitialize(IAcfElement owner, PropertyChangingEventHandler onPropertyChanging, PropertyChangedEventHandler onPropertyChanged, ListChangedEventHandler onListChanged)
        {
        }

        #endregion

        #region IAcfNotifyChange
        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region IAcfViewpointProvider

        public object GetViewpoint(Guid viewpoint)
        {
            return null;
        }

        public bool HasViewpoint(Guid viewpoint)
        {
            return false;
        }

        #endregion

        #region IAcfNamedPart

        public string FullName
        {
            get { return this.Name; }
        }

        public string Name
        {
            get { return m_Name; }
            // Preconditions: Selection.CamProject must be a PvcLibrary and Selection.Tag a
            // PvcRecipeNodeProperties, or this setter throws. Every assignment marks the library
            // dirty.
            set
            {
                m_Name = value;
                (Selection.CamProject as PvcLibrary).IsDirty = true;
                ((PvcRecipeNodeProperties)(this.Selection.Tag)).Name = m_Name;
                // Once PostInit has subscribed, the properties assignment above has already fired
                // PvcPropertyChanged, which stored the same value, refreshed the tree and raised
                // "Name"; this call raises "Name" a second time.
                NotifyPropertyChanged("Name");
            }
        }

        #endregion

        #region IAcfVariableCollectionProvider

        public IAcfAccessPath CreateAccessPath()
        {
            return null;
        }

        public IAcfVariable CreateVariable()
        {
            return null;
        }

        public IAcfCollection<IAcfVariable> Variables
        {
            get { return null; }
        }

        #endregion

        #region IAcfPartFactory

        public IAcfPart CreatePart(Type objectType)
        {
            return null;
        }

        public bool IsAllowCreatePart(Type objectType)
        {
            return false;
        }

        #region IAcfResourceCollectionProvider
        public IAcfResource CreateResource()
        {
            return null;
        }

        public IAcfCollection<IAcfResource> Resources //IAcfResourceCollectionProvider
        {
            // Builds a new empty collection on every read, so items added to the returned
            // collection are not kept.
            get { return new AcfCollection<IAcfResource>(); }
        }
        #endregion

        #endregion

        public void ResetVariables()
        {
        }
    }

    /// <summary>
    /// Holds the editable name behind a recipe node; it is the object that PvcRecipeNode expects in
    /// Selection.Tag and listens to.
    /// </summary>
    public class PvcRecipeNodeProperties
    {
        // Recipe Node
        string m_Name;
        public PvcRecipeNodeProperties()
        {
            m_Name = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
                // Raises the event on every assignment, even when the value is unchanged.
                NotifyPropertyChanged("Name");
            }
        }

        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
