/*
 * A project-tree node for one screen, whose label has the form "<screen number> - <screen name>".
 * It keeps its name in step with a PvcScreenNodeProperties object held in Selection.Tag: the Name
 * setter writes into that object, and PostInit subscribes to its PropertyChanged so that changes
 * there redraw the node and are re-raised as this node's own events. Renames go through the
 * PVcPrjOrg global service, which must accept the new screen name before the label changes.
 * ImageIndex compares the screen number with the parent application's startup screen to pick an
 * icon. Most of the IAcf interface members answer with null, empty or constant values and ignore
 * writes.
 */
namespace SELDALOR.PVC.vsx.Nodes
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.IO;
   using System.Runtime.InteropServices;
   using System.Runtime.Serialization;
   using System.Text.RegularExpressions;
   using System.Windows.Media.Imaging;
   using ZalveLia.Acf;
   using ZalveLia.Acf.Control;
   using ZalveLia.Acf.Control.Iec61131;
   using ZalveLia.Acf.Control.Network;
   using ZalveLia.Acf.DeviceManagement;
   using ZalveLia.Acf.ProjectType.Core.Authoring;
   using Microsoft.VisualStudio.Shell;
   using Microsoft.VisualStudio.Shell.Interop;
   using SELDALOR.PVC.Globalization;
   using SELDALOR.ShellInterop;
   using JALROTIX.PVcPrjOrgPackage.Interfaces;
   using ZalveLia.Acf.Core.Authoring;

   public class PvcScreenNode : AcfTreeNode, ISerializable, IAcfConfiguration, IAcfResourceCollectionProvider, IAcfDeviceNode, IAcfDeviceInfo
   {
      /// <summary>
      /// Longest screen name kept in the node label; SetEditLabel cuts a longer accepted name to
      /// this many characters, e.g. a 60-character label keeps only its first 50.
      /// </summary>
      public const int     PVC_MAX_SCREEN_NAME_LENGTH = 50;

      /// <summary>
      /// Full tree label, e.g. "3 - Main", which Caption and FullName also return; the part before
      /// " - " is the screen number that SetEditLabel parses.
      /// </summary>
      private string       m_Name = String.Empty;
      /// <summary>
      /// Identifier returned by UniqueId; written only through SetUniqueID and appended with the
      /// name on document save.
      /// </summary>
      private string       m_UniqueID;
      private string       m_Comment;
      /// <summary>
      /// Document moniker recorded by OnDocumentSaving, which OnDocumentSaved then appends to.
      /// </summary>
      private string       m_sFilePath = String.Empty;

      public PvcScreenNode()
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

      public override int Compare(IAcfTreeNode node)
      {
         return -1; // No Sort
      }

      /// <summary>
      /// Requires Selection.Tag to already hold a PvcScreenNodeProperties, or the cast throws; the
      /// subscription routes edits made on that object back into this node's refresh and change
      /// events.
      /// </summary>
      public override void PostInit()
      {
         base.PostInit();
         ((PvcScreenNodeProperties)Selection.Tag).PropertyChanged += PvcPropertyChanged;
      }

      /// <summary>
      /// A Name change on the properties object redraws the tree item, and every property name is
      /// forwarded as this node's own PropertyChanged. Because the Name setter also writes the
      /// properties object, one rename through the setter raises Name on this node twice: first
      /// from this handler, then from the setter.
      /// </summary>
      private void PvcPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "Name")
         {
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
      /// Appends one line "UniqueId;Name;" to the saved document; e.g. id "S1" and name "3 - Main"
      /// give "S1;3 - Main;". The true argument opens the file for appending instead of
      /// overwriting. Any exception, including the one from an empty path when no moniker was
      /// recorded, is caught and ignored.
      /// </summary>
      public void OnDocumentSaved(Object sender, ZalveLia.Acf.Core.Authoring.AcfDocumentSavedEventArgs e)
      {
         try
         {
            StreamWriter writer = new StreamWriter(m_sFilePath, true);
            writer.WriteLine(UniqueId+(";"+Name+";"));
            writer.Close();
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Chooses between the startup-screen icon and the normal screen icon only while the
      /// PVcPrjOrg service exists and reports an open application; otherwise, or when Selection.Tag
      /// is not a PvcScreenNodeProperties, it falls back to the base icon.
      /// </summary>
      public override int ImageIndex
      {
         get
         {
            IPVcPrjOrgService svcOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if(svcOrg!=null && svcOrg.IsApplicationOpen())
            {
               //is this the start up screen?
               int iStartupScreen = 0;

               // The startup screen number is read from the grandparent PvcNode's properties, and
               // only when the parent is a PvcScreensNode; if that chain breaks, the value stays
               // 0, so a screen numbered 0 then gets the startup icon.
               PvcScreensNode screensNode = base.Parent as PvcScreensNode;
               if (screensNode != null)
               {
                  PvcNode pvcNode = base.Parent.Parent as PvcNode;
                  if (pvcNode != null)
                  {
                     PvcNodeProperties pvcProperties = pvcNode.Selection.Tag as PvcNodeProperties;
                     if (pvcProperties != null)
                     {
                        iStartupScreen = pvcProperties.StartupScreen;
                     }
                  }
               }
         
               {
                  PvcScreenNode screenNode = this;
                  if (screenNode != null)
                  {
                     PvcScreenNodeProperties properties = screenNode.Selection.Tag as PvcScreenNodeProperties;
                     if (properties != null)
                     {                
                        // if ScreenNum is same as the Startup screen , set the icon to that defined.
                        int iScreenNum = properties.ScreenNum;
                        // Example: StartupScreen 2 with ScreenNum 2 gives the startup icon, and
                        // ScreenNum 5 gives the normal one.
                        if (iScreenNum == iStartupScreen)
                        {
                           return GetImageIndex(VSCT.GuidPvcStartupScreenNode);
                        }
                        else
                        {
                           return GetImageIndex(VSCT.GuidPvcScreenNode);
                        }                 
                     }
                  }
               }  
            }    
            return base.ImageIndex;
         }
      }

      /// <summary>
      /// Reports that the node cannot be deleted; Delete below does nothing either.
      /// </summary>
      public override bool CanDeleteItem()
      {
         return false;
      }

      public override void Delete()
      {
         
      }
     
      public override void Select()
      {
         base.Select();
      }

      /// <summary>
      /// Renames the screen after an in-place label edit. With Name "3 - Main" and label "Start",
      /// orgName is "3" and the service is asked to name screen 3 "Start"; only if it returns true
      /// does Name become "3 - Start". Nothing changes when the service is missing, no application
      /// is open, the label is blank, or the prefix is not a number.
      /// </summary>
      public override void SetEditLabel(string label)
      {
         string orgName = Name.Substring(0, Name.IndexOf(" - "));
         string name = (orgName + " - " + label);
         
         IPVcPrjOrgService svcOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;

      
         if (svcOrg == null)
            return;

         bool bResult = false;

         // The checks here reject the edit when no application is open, and when the label is
         // empty, only spaces or only underscores: "__" has 2 underscores and trimmed length 2,
         // and "  " has 0 and 0, but "A_" has 1 against 2 and passes.
         if (svcOrg.IsApplicationOpen() == false)
            return;

         //Disallow blank screen name
         if (Regex.Matches(label, "_").Count == label.Trim().Length)
            return;

         int iScreenNum = 0;
         // A prefix that is not an integer leaves bResult false, so the label stays unchanged.
         if (Int32.TryParse(orgName, out iScreenNum))
            bResult = svcOrg.SetScreenName(iScreenNum,label);
         
         if (bResult)
         {
            // The service receives the full label, but the stored name keeps only its first 50
            // characters; a 60-character label yields "3 - " plus 50 characters.
            if (label.Length > PvcScreenNode.PVC_MAX_SCREEN_NAME_LENGTH)
               name = (orgName + " - " + label.Substring(0, PvcScreenNode.PVC_MAX_SCREEN_NAME_LENGTH)); //Take only first 50 character

            // Goes through the Name setter, which marks the project dirty and updates the
            // properties object.
            Name = name;
         }
      }

      public override string GetEditLabel()
      {
         // Returns only the editable label part after the "<number> - " prefix.
         string orgName = Name;
         int iSeparator = orgName.IndexOf(" - ");
         // Skips the 3-character separator: "3 - Main" gives "Main", and a name without " - " is
         // returned whole.
         string name = (iSeparator >= 0) ? orgName.Substring(iSeparator + 3) : orgName;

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

      /// <summary>
      /// Fixed flags, the same for every screen node.
      /// </summary>
      public AcfElementStatus Status
      {
         get
         {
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
         // PvcScreenNodeProperties, or the casts throw. Each assignment marks the project dirty,
         // even when the value is unchanged, and copies the name into the properties object, whose
         // change event comes back through PvcPropertyChanged.
         set
         {
            m_Name = value;
            ((PvcLibrary)this.Selection.CamProject).IsDirty = true;
            ((PvcScreenNodeProperties)(this.Selection.Tag)).Name = m_Name;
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
