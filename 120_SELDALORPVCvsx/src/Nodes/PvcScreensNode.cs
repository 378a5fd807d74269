using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using ZalveLia.Acf;
using System.ComponentModel;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Control.Network;
using ZalveLia.Acf.DeviceManagement;
using SELDALOR.PVC.Globalization;
using Microsoft.VisualStudio.Shell;
using JALROTIX.PVcPrjOrgPackage.Interfaces;

namespace SELDALOR.PVC.vsx.Nodes
{
	/// <summary>
	/// The PvcScreensNode class groups the screens of a PanelView Component
	/// </summary>
	public class PvcScreensNode : AcfTreeNode, ISerializable, IAcfConfiguration, IAcfDeviceNode
	{
		#region VSX Members and Properties

		/// <summary>
		/// The name starts empty rather than null, so Caption and FullName never return null before
		/// a name is set.
		/// </summary>
		string m_Name = string.Empty;
		string m_UniqueID;
		string m_Comment;
		
		string m_sFilePath = string.Empty;
		/// <summary>
		/// Constructor 
		/// </summary>
		public PvcScreensNode()
			: base()
		{
			m_UniqueID = string.Empty;
			m_Comment = string.Empty;
		}

		#endregion

		#region VSX Menus and Commands
		/// <summary>
		/// IAcfDeviceNode members return fixed values, and their setters ignore input.
		/// </summary>
		public IAcfDeviceInfo Info
        {
            get { return this; }
            set { }
        }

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

		/// <summary>
		/// The displayed caption in the tree view
		/// </summary>
		public override string Caption
		{
			// The tree caption is the name itself, and IsNameUnique compares against it.
			get { return Name; }
		}

		public override string UniqueId
		{
			// The id stays empty until SetUniqueID is called. AddPvcScreensNode sets it to the
			// folder name.
			get { return m_UniqueID; }
		}
		public void SetUniqueID(string id)
		{
			m_UniqueID = id;
		}
		#endregion

		#region VSX Property Grid Attributes

		/// <summary>
		/// No property object is displayed in the property grid.
		/// </summary>
		public override object GetPropertyObject()
		{
			// Returning null shows nothing for this node in the property grid.
			return null;
		}

		/// <summary>
		/// After the VSX node is created , we want 
		/// to listen for property changes coming from the Property Grid UI.
		/// </summary>
		public override void PostInit()
		{
			// The tag must be a PvcScreensNodeProperties, or this line throws
			// NullReferenceException.
			base.PostInit();
			(Selection.Tag as PvcScreensNodeProperties).PropertyChanged += new PropertyChangedEventHandler(PvcPropertyChanged);
		}

		/// <summary>
		/// Handle the property change notification coming from the Property Grid UI.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PvcPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a name change needs a redraw, because the caption is the name. Every change is
			// still forwarded to this node's listeners.
			if (e.PropertyName == "Name")
			{
				m_Name = ((PvcScreensNodeProperties)sender).Name;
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

		#endregion

		#region public OnDocument[Saving/Saved] Event Handler

		//report mode
		public void OnDocumentSaving(object sender, AcfDocumentSavingEventArgs e)
		{
			// The moniker recorded here is the file that OnDocumentSaved appends to. It must run
			// first, or the path is empty.
			m_sFilePath = e.Moniker;
		}

		public void OnDocumentSaved(object sender, AcfDocumentSavedEventArgs e)
		{
			try
			{
				// The file is opened in append mode, so each save adds one "id;name;" line. Any
				// I/O error is swallowed, and the save goes on.
				StreamWriter sw = new StreamWriter(this.m_sFilePath, true);
				sw.WriteLine(this.UniqueId + ";" + this.Name + ";");
				sw.Close();
			}
			catch(Exception)
			{}
		}
		#endregion

		#region Delete and Edit Label support
		public override bool CanDeleteItem()
		{
			// The screens folder cannot be deleted from the tree, and Delete does nothing.
			return false;
		}

		public override void Delete()
		{

		}

		//To call after a valid item has been double clicked
		public override void Select()
		{
			base.Select();
		}

		public override void SetEditLabel(string label)
		{
			// A label edit goes through the Name setter. That setter marks the project dirty and
			// updates the tag.
			this.Name = label;
		}

		public override string GetEditLabel()
		{
			return this.Name;
		}
		#endregion

		#region VSX Serialization of the ExecutableLocal
		/// <summary>
		/// Nothing is written, so no state of this node is serialized through ISerializable.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion

        #region IAcfConfiguration Members

        /// <summary>
        /// No symbolic element table is created for this node.
        /// </summary>
        /// <returns></returns>
        public IAcfSymbolicElementTable CreateSymbolicElementTable()
        {
            return null;
        }

        /// <summary>
        /// Read-only property: Description
        /// </summary>
        public string Description
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Read-only property: Document
        /// Documents are collections of closely related Programs and Functions.
        /// </summary>
        public IAcfDocument Document
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the collection of collections supported
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IAcfCollection> GetCollections()
        {
            return null;
        }

        /// <summary>
        /// Returns the items of the collections supported
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> GetCollectionsItems<T>() where T : IAcfElement
        {
            return null;
        }

        /// <summary>
        /// Gets the thread elements.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public IEnumerable<T> GetThreadElements<T>() where T : IAcfElement
        {
            return null;
        }

        /// <summary>
        /// Read-only property: ElementID
        /// </summary>
        public IAcfId Id
        {
            get { return null; }
        }

        /// <summary>
        /// Read-write property: ParentElement
        /// A reference to the parent in the element tree.
        /// </summary>
        public IAcfElement Parent
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Gets the symbolic parent of this element
        /// or null if the element has no parent element.
        /// </summary>
        public IAcfSymbolicElement ParentSymbolicElement
        {
            get { return null; }
        }

        /// <summary>
        /// Read-only property: RootElement
        /// A reference to the root element in the element tree.
        /// </summary>
        public IAcfElement Root
        {
            get { return null; }
        }

        /// <summary>
        /// Read-only property: Flags
        /// Gets the status of the element.
        /// </summary>
        public AcfElementStatus Status
        {
            // This node reports a fixed status of normal and compilable, even though it holds no
            // configuration content.
            get { return AcfElementStatus.Normal | AcfElementStatus.Compilable; }
        }

        /// <summary>
        /// Read-only property: Validator
        /// Gets the element validator.
        /// </summary>
        public IAcfValidator Validator
        {
            get { return null; }
        }

        /// <summary>
        /// Read-write property: SyncObject
        /// This value may be used by a Thread to synchronize for thread safe operation.
        /// Needed by device defined by a thread.
        /// </summary>
        public object SyncRoot
        {
            get { return null; }
            set { }
        }

        #endregion

        #region IAcfDocumentationEx Members

        /// <summary>
        /// Read-write property: Comment
        /// </summary>
        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        #endregion

        #region IAcfNotifyChange Members

        /// <summary>
        /// A list event has changed.
        /// </summary>
        public event ListChangedEventHandler ListChanged;

        #endregion

        #region IAcfPart Members

        /// <summary>
        /// Post initialize function is the place where you setup the component's events.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="onPropertyChanging"></param>
        /// <param name="onPropertyChanged"></param>
        /// <param name="onListChanged"></param>
        public void PostInitialize(IAcfElement owner,
                                    PropertyChangingEventHandler onPropertyChanging, PropertyChangedEventHandler onPropertyChanged,
                                    ListChangedEventHandler onListChanged)
        {
        }

        /// <summary>
        /// A property is changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// A property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IAcfViewpointProvider Members

        /// <summary>
        /// Method related to the viewpoint system
        /// </summary>
        /// <param name="viewpoint"></param>
        /// <returns></returns>
        public Object GetViewpoint(Guid viewpoint)
        {
            return null;
        }

        /// <summary>
        /// Method related to the viewpoint system
        /// </summary>
        /// <param name="viewpoint"></param>
        /// <returns></returns>
        public bool HasViewpoint(Guid viewpoint)
        {
            return false;
        }

        #endregion

        #region IAcfNamed Members

        /// <summary>
        /// Read-only property. This is the full name of this object.
        /// </summary>
        public string FullName
        {
            get { return Name; }
        }

        /// <summary>
        /// Read-write property. Gets or sets the name of this element.
        /// If the name is unknown, the name is an empty string.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                // This requires the project to be a PvcLibrary and the tag to be set. Otherwise
                // the setter throws.
                m_Name = value; (Selection.CamProject as PvcLibrary).IsDirty = true;
                (Selection.Tag as PvcScreensNodeProperties).Name = m_Name;
                NotifyPropertyChanged("Name");
            }
        }

        #endregion

        #region IAcfConfiguration Members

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

        #region IAcfResourceCollectionProvider Members

        /// <summary>
        /// Creates a resource of this element.
        /// </summary>
        /// <returns></returns>
        public IAcfResource CreateResource()
        {
            return null;
        }

        /// <summary>
        /// Gets a new, empty resource collection.
        /// </summary>
        /// <returns></returns>
        public IAcfCollection<IAcfResource> Resources
        {
            get
            {
                // A new empty collection is returned on each read. Items added to it are not kept.
                return new AcfCollection<IAcfResource>();
            }
        }

        #endregion
        #region IAcfVariableCollectionProvider Members

        /// <summary>
        /// Resets the syntax checking status of variables type and bindings
        /// </summary>
        public void ResetVariables()
        {
            
        }
        #endregion
	}
}
