using SELDALOR.CatalogService;
using BRIROTO.Comm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using log4net;

namespace SELDALOR.IOFramework
{
   /// <summary>
   /// Represents the I/O module catalog.
   ///  This catalog lists the available modules by category.
   /// </summary>
   public class CCWModuleCatalog : IDeviceCatalog, IDeviceCatalogDragEvents
   {
      /// <summary>
      /// Occurs when [module seleted].
      /// </summary>
      public event EventHandler<ModuleSelectedEventArgs> ModuleSeleted;
      /// <summary>
      /// Called when [module selected].
      /// </summary>
      /// <param name="e">The <see cref="SELDALOR.IOFramework.ModuleSelectedEventArgs"/> instance containing the event data.</param>
      private void OnModuleSelected(ModuleSelectedEventArgs e)
      {
         // Raising an event with no subscribers does nothing.
         if (ModuleSeleted != null)
            ModuleSeleted(this, e);
      }

      /// <summary>
      /// Occurs when [module begin drag].
      /// </summary>
      public event EventHandler<ModuleDragAndDropEventArgs> ModuleBeginDrag;
      /// <summary>
      /// Called when [module begin drag].
      /// </summary>
      /// <param name="e">The <see cref="SELDALOR.IOFramework.ModuleDragAndDropEventArgs"/> instance containing the event data.</param>
      private void OnModuleBeginDrag(ModuleDragAndDropEventArgs e)
      {
         if (ModuleBeginDrag != null)
            ModuleBeginDrag(this, e);
      }
      /// <summary>
      /// Occurs when [on module end drag].
      /// </summary>
      public event EventHandler<ModuleDragAndDropEventArgs> ModuleEndDrag;
      /// <summary>
      /// Called when [module end drag].
      /// </summary>
      /// <param name="e">The <see cref="SELDALOR.IOFramework.ModuleDragAndDropEventArgs"/> instance containing the event data.</param>
      private void OnModuleEndDrag(ModuleDragAndDropEventArgs e)
      {
         if (ModuleEndDrag != null)
            ModuleEndDrag(this, e);
      }
      private List<IIOModule> moduleLists;// list of IIOModule
      /// <summary>
      /// Finds the exist module.
      /// </summary>
      /// <param name="module">The module.</param>
      /// <returns></returns>
      private IIOModule FindExistModule(IIOModule module)
      {
         if (module == null) return null;
         if (moduleLists == null) return null;
         // locate a module with the same catalog name
         return moduleLists.Find(m => m.CatalogName == module.CatalogName);
      }
      /// <summary>
      /// Adds the module.
      /// </summary>
      /// <param name="module">The module.</param>
      /// <returns></returns>
      private bool AddModule(IIOModule module)
      {
         if (module == null) return false;
         IIOModule existModule = FindExistModule(module);
         if (existModule != null)
         {
            // A module whose stored entry is the default (lowest) revision is never replaced.
            // Otherwise the incoming module replaces it only when it compares greater, so the list
            // keeps one entry per catalog name.
            if ((!existModule.IsDefaultRevision) &&
                (module.CompareTo(existModule) > 0))
            {
               moduleLists.Remove(existModule);
               moduleLists.Add(module);
               return true;
            }
         }
         else
         {
            moduleLists.Add(module);
            return true;
         }
         // The incoming module is dropped when the stored entry is the default revision or is not
         // older; callers here ignore this false.
         return false;
      }
      private IOModuleManager ioModuleManager;
      /// <summary>
      /// Gets the I/O module manager.
      /// </summary>
      /// <returns></returns>
      private IIOModuleManager GetIOModuleManager()
      {
         // Binding to this catalog happens only once, when an IOModuleManager is first obtained.
         // If Instance is not an IOModuleManager, the field stays null and the lookup runs again
         // on the next call.
         if (ioModuleManager == null)
         {
            ioModuleManager = IOModuleManager.Instance as IOModuleManager;
            if (ioModuleManager != null)
               ioModuleManager.BindToDeviceCatalog(this);
         }
         return ioModuleManager;
      }
      /// <summary>
      /// Initializes the module list.
      /// </summary>
      private void InitModuleList()
      {
         IIOModuleManager ioModuleManager = GetIOModuleManager();

         // The list is rebuilt from scratch on every call, so modules that were filtered out
         // earlier can reappear.
         if (moduleLists == null)
            moduleLists = new List<IIOModule>();
         else
            moduleLists.Clear();
         IModuleCatalogManager modpackMgr = GetModuleCatalogMgr();
         if (modpackMgr == null) return;
         List<IIOModule> superModules = modpackMgr.GetAllModules();
         if ((superModules == null) || (superModules.Count <= 0))
            return;
         // If no IOModuleManager could be obtained, this filter rejects every module and the
         // catalog comes out empty.
         IEnumerable<IIOModule> filteredModules =
             superModules.Where(
                 module =>
                 ioModuleManager != null && ioModuleManager.DoCCWVersionCheck(module));

         // Modules are added in the order the catalog manager returns them. When two modules share
         // a catalog name, which one is kept depends on that order and on their default-revision
         // flags.
         foreach (IIOModule module in filteredModules)
         {
            AddModule(module);
         }
      }
      /// <summary>
      /// Gets the module catalog item.
      /// </summary>
      /// <returns></returns>
      private List<CCWModuleCatalogItem> GetModuleCatalogItem()
      {
         if ((moduleLists == null) || (moduleLists.Count <= 0))
            return null;
         List<CCWModuleCatalogItem> catalogItems = new List<CCWModuleCatalogItem>();
         foreach (IIOModule module in moduleLists)
         {
            // A module whose category cannot be mapped throws in the item constructor. That module
            // is logged and skipped, and the rest are still listed.
            try
            {
               catalogItems.Add(new CCWModuleCatalogItem(module));
            }
            catch (Exception ex)
            {
               logger_.ErrorFormat(ex.Message);
            }
         }
         return catalogItems;
      }
      #region Implementation of IDeviceCatalog

      /// <summary>
      /// Gets the type of the CAM component that is responsible for creating this catalog.
      /// </summary>
      /// <value>The type of the cam.</value>
      public Type CamType
      {
         get
         {
            return typeof(CCWModuleCatalog);
         }
      }
      /// <summary>
      /// Determines whether this instance can create from comm response the specified comm response data.
      /// </summary>
      /// <param name="commResponseData">The comm response data.</param>
      /// <returns>
      ///   <c>true</c> if this instance can create from comm response the specified comm response data; otherwise, <c>false</c>.
      /// </returns>
      public bool CanCreateFromCommResponse(CommConnection commResponseData)
      {
         return false;
      }

      /// <summary>
      /// Raises the module selection for the I/O module of the catalog item.
      /// </summary>
      /// <param name="catalogItem">The catalog item.</param>
      public void CreateFromCatalogItem(IDeviceCatalogItem catalogItem)
      {
         try
         {
            CCWModuleCatalogItem moduleCatalogItem = catalogItem as CCWModuleCatalogItem;
            if (moduleCatalogItem != null)
            {
               // If CatalogItemData is not an IIOModule, subscribers receive null as the module.
               OnModuleSelected(new ModuleSelectedEventArgs(moduleCatalogItem.CatalogItemData as IIOModule));
            }
         }
         catch(Exception e)
         {
            Utilities.ProcessException(e);

         }
      }
      /// <summary>
      /// create catalog item by comm response data.
      /// </summary>
      /// <param name="commResponseData">The comm response data.</param>
      public void CreateFromCommResponse(CommConnection commResponseData)
      {
      }
      /// <summary>
      /// Creates from an object.
      /// </summary>
      /// <param name="o">The object.</param>
      /// <param name="type">The type.</param>
      public void CreateFromObject(Object o, Type type)
      {
      }
      /// <summary>
      /// Gets the module catalog mgr.
      /// It can be mocked by test cases.
      /// </summary>
      /// <returns></returns>
      protected virtual IModuleCatalogManager GetModuleCatalogMgr()
      {
         return ModuleCatalogManager.Instance;
      }
      /// <summary>
      /// Gets the catalog items.
      /// Called by Catalog Root, try to get all modules and return.
      /// </summary>
      /// <returns></returns>
      public List<IDeviceCatalogItem> GetCatalogItems()
      {
         try
         {
            InitModuleList();
            List<CCWModuleCatalogItem> catalogItems = GetModuleCatalogItem();
            if (catalogItems == null)
               return null;
            // Items are ordered case-insensitively by their full category path plus name, so
            // entries in the same category end up next to each other.
            catalogItems.Sort((x, y) => (x.CompareTo(y)));
            List<IDeviceCatalogItem> items = new List<IDeviceCatalogItem>();
            items.AddRange(catalogItems);
            return items;
         }
         catch (Exception ee)
         {
            Utilities.ProcessException(ee);
         }
         // Null is returned both for an empty catalog and after a handled exception.
         return null;
      }
      private static log4net.ILog logger_ = LogManager.GetLogger(typeof(CCWModuleCatalog));
      /// <summary>
      /// Begins the drag event raised.
      /// </summary>
      /// <param name="e">The <see cref="System.Windows.Forms.ItemDragEventArgs"/> instance containing the event data.</param>
      public void BeginDragEventRaised(System.Windows.Forms.ItemDragEventArgs e)
      {
         TreeNode node = e.Item as TreeNode;
         // Only tree nodes tagged with a module catalog item raise the drag event; any other
         // dragged item is ignored.
         if ((node != null) && (node.Tag is CCWModuleCatalogItem))
         {
            CCWModuleCatalogItem moduleCatalogItem = node.Tag as CCWModuleCatalogItem;
            OnModuleBeginDrag(new ModuleDragAndDropEventArgs(moduleCatalogItem.CatalogItemData as IIOModule));
         }

      }
      /// <summary>
      /// Ends the drag event raised.
      /// </summary>
      /// <param name="e">The <see cref="System.Windows.Forms.ItemDragEventArgs"/> instance containing the event data.</param>
      public void EndDragEventRaised(System.Windows.Forms.ItemDragEventArgs e)
      {
         TreeNode node = e.Item as TreeNode;
         if ((node != null) && (node.Tag is CCWModuleCatalogItem))
         {
            CCWModuleCatalogItem moduleCatalogItem = node.Tag as CCWModuleCatalogItem;
            OnModuleEndDrag(new ModuleDragAndDropEventArgs(moduleCatalogItem.CatalogItemData as IIOModule));
         }
      }
      /// <summary>
      /// After selecting the catalog item from Tree node 
      /// </summary>
      /// <param name="e">The <see cref="System.Windows.Forms.TreeViewEventArgs"/> instance containing the event data.</param>
      public void ItemAfterSelectEventRaised(System.Windows.Forms.TreeViewEventArgs e)
      {
      }
      #endregion
   }
}
