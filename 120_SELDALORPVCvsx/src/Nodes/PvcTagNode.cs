/*
 * A tree node for the application's tags, which the tag node type opens in the tag editor on
 * double-click. Its name is kept in step with a PvcTagNodeProperties object held in Selection.Tag:
 * the Name setter writes into that object, and PostInit subscribes to its PropertyChanged so that
 * edits there are copied back into the stored name, redraw the node and are re-raised as this
 * node's events. When the document is saved, the node appends its id and name to the saved file.
 * Most of the IAcf interface members answer with null, empty or constant values and ignore writes.
 */
namespace SELDALOR.PVC.vsx.Nodes
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.IO;
   using System.Runtime.InteropServices;
   using System.Runtime.Serialization;
   using System.Windows.Media.Imaging;
   using ZalveLia.Acf;
   using ZalveLia.Acf.Control;
   using ZalveLia.Acf.Control.Iec61131;
   using ZalveLia.Acf.Control.Network;
   using ZalveLia.Acf.DeviceManagement;
   using ZalveLia.Acf.ProjectType.Core.Authoring;
   using Microsoft.VisualStudio;
   using Microsoft.VisualStudio.Shell;
   using PvcGlobalization = SELDALOR.PVC.Globalization;
   using SELDALOR.ShellInterop;
   using JALROTIX.PVcPrjOrgPackage.Interfaces;
   using ZalveLia.Acf.Core.Authoring;

   public class PvcTagNode : AcfTreeNode, ISerializable, IAcfConfiguration, IAcfResourceCollectionProvider, IAcfDeviceNode, IAcfDeviceInfo
   {
      /// <summary>
      /// Label text; PvcTagNodeType sets this and UniqueId to the same resource string when it
      /// creates the node.
      /// </summary>
      private string       m_Name = String.Empty;
      private string       m_UniqueID;
      private string       m_Comment;
      /// <summary>
      /// Document moniker recorded by OnDocumentSaving, which OnDocumentSaved then appends to.
      /// </summary>
      private string       m_sFilePath = String.Empty;

      public PvcTagNode()
      {
         m_UniqueID = String.Empty;
         m_Comment = String.Empty;
      }
    

      /// <summary>
      /// The node acts as its own device info; the setter discards the assigned value.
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

      public override string Caption
      {
         get
         {
            return this.Name;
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
      /// Sole writer of the value that UniqueId returns and that OnDocumentSaved writes out.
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
      /// Requires Selection.Tag to already hold a PvcTagNodeProperties, or the cast throws; the
      /// subscription routes edits made on that object back into this node.
      /// </summary>
      public override void PostInit()
      {
         base.PostInit();
         ((PvcTagNodeProperties)Selection.Tag).PropertyChanged += PvcPropertyChanged;
      }

      /// <summary>
      /// Copies the new name straight into m_Name instead of going through the setter, so a change
      /// made on the properties object does not loop back into it. The tree item is then redrawn,
      /// and every property name is forwarded as this node's own event; a rename through the Name
      /// setter therefore raises Name on this node twice.
      /// </summary>
      private void PvcPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "Name")
         {
            m_Name = ((PvcTagNodeProperties)sender).Name;
            Refresh();
         }
         NotifyPropertyChanged(e.PropertyName);
      }

      public void NotifyPropertyChanged(string info)
      {
         // Raises nothing when no handler is attached.
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
         }
      }

      /// <summary>
      /// Has to run before OnDocumentSaved, which writes to the moniker stored here.
      /// </summary>
      public void OnDocumentSaving(Object sender, ZalveLia.Acf.Core.Authoring.AcfDocumentSavingEventArgs e)
      {
         //save the file name
         m_sFilePath = e.Moniker;
      }

      /// <summary>
      /// Appends one line "UniqueId;Name;" to the saved document; a node created by PvcTagNodeType
      /// with id and name "Tags" writes "Tags;Tags;". Any exception, including the one from an
      /// empty path when no moniker was recorded, is caught and ignored.
      /// </summary>
      public void OnDocumentSaved(Object sender, ZalveLia.Acf.Core.Authoring.AcfDocumentSavedEventArgs e)
      {
         try
         {
            StreamWriter writer = new StreamWriter(m_sFilePath, true);
            writer.WriteLine(UniqueId + (";" + Name + ";"));
            writer.Close();
         }
         catch (Exception)
         {
         }
      }

      public override void Delete()
      {
         
      }


      /// <summary>
      /// The edited label becomes the whole name, with no number prefix to keep; the setter then
      /// marks the project dirty and updates the properties object.
      /// </summary>
      public override void SetEditLabel(string label)
      {
            Name = label;
        }

      /// <summary>
      /// The whole name is returned as the editable text.
      /// </summary>
      public override string GetEditLabel()
      {
            string name = Name;
            return name;
        }

      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         
      }

      public IAcfSymbolicElementTable CreateSymbolicElementTable()
      {
         return null;
      }

      public string Description
      {
         get
         {
            return String.Empty;
         }
      }

      public IAcfDocument Document
      {
         get
         {
            return null;
         }
      }

      #region IAcfElement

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
         get
         {
            return null;
         }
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
         get
         {
            return null;
         }
      }

      public IAcfElement Root
      {
         get
         {
            return null;
         }
      }

      public AcfElementStatus Status
      {
         get
         {
            // Fixed flags, the same for every tag node.
            return AcfElementStatus.Activable | AcfElementStatus.Edited | AcfElementStatus.Runnable;
         }
      }

      public IAcfValidator Validator
      {
         get
         {
            return null;
         }
      }


      #endregion

      #region IAcfCollectionProvider / IAcfPartFactory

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

      #endregion

      #region IAcfCommentedPart

      public string Comment
      {
         get
         {
            return m_Comment;
         }
         set
         {
            m_Comment = value;
         }
      }
      #endregion

      #region IAcfConfiguration

      public event ListChangedEventHandler ListChanged;

      public void PostInitialize(IAcfElement owner, PropertyChangingEventHandler onPropertyChanging, PropertyChangedEventHandler onPropertyChanged, ListChangedEventHandler onListChanged)
      {
      }

      #endregion

      #region IAcfNotifyChange

      public event PropertyChangingEventHandler PropertyChanging;

      public event PropertyChangedEventHandler PropertyChanged;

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
         get
         {
            return this.Name;
         }
      }

      public string Name
      {
         get
         {
            return m_Name;
         }
         // Requires Selection.CamProject to be a PvcLibrary and Selection.Tag a
         // PvcTagNodeProperties, or the casts throw. Each assignment marks the project dirty, even
         // when the value is unchanged, and its write to the properties object comes back through
         // PvcPropertyChanged.
         set
         {
            m_Name = value;
            ((PvcLibrary)this.Selection.CamProject).IsDirty = true;
            ((PvcTagNodeProperties)(this.Selection.Tag)).Name = m_Name;
            NotifyPropertyChanged("Name");
         }
      }

      #endregion

      #region IAcfAccessPathProvider
      public IAcfAccessPath CreateAccessPath()
      {
         return null;
      }

      #endregion IAcfAccessPathProvider

      #region IAcfVariableCollectionProvider
      public IAcfVariable CreateVariable()
      {
         return null;
      }

      public IAcfCollection<IAcfVariable> Variables
      {
         get
         {
            return null;
         }
      }
     
      #endregion

      #region IAcfPartFactory
      public IAcfPart CreatePart(Type objectType)
      {
         return null;
      }

      /// <summary>
      /// Allow create the part with the specified type
      /// </summary>
      /// <param name="objectType">Type to create</param>
      /// <returns>True if this IAcfPartFactory supports it, otherwise False</returns>
      public bool IsAllowCreatePart(Type objectType)
      {
         return false;
      }
      #endregion

      #region IAcfResourceCollectionProvider
      public IAcfResource CreateResource()
      {
         // Not Allowed
         return null;
      }

      /// <summary>
      /// Returns a new empty collection on each read, so nothing added to it is kept by this node.
      /// </summary>
      public IAcfCollection<IAcfResource> Resources
      {
         get
         {
            // Not Allowed
            return new AcfCollection<IAcfResource>();
         }
      }

      public void ResetVariables()
      {
      }
      #endregion
   }
}
