using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using System.ComponentModel.Design;
using System.IO;
using System.Text.RegularExpressions;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.Events;
using JALROTIX.PVcBridgePackage.Services;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.CommonLibrary.Runtime;

namespace JALROTIX.PVcBridgePackage
{
   /// <summary>
   /// This is the class that implements the package exposed by this assembly.
   ///
   /// The minimum requirement for a class to be considered a valid package for Visual Studio
   /// is to implement the IVsPackage interface and register itself with the shell.
   /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
   /// to do it: it derives from the Package class that provides the implementation of the
   /// IVsPackage interface and uses the registration attributes defined in the framework to
   /// register itself and its components with the shell.
   /// </summary>
   // This attribute is used to register the information needed to show this package
   // in the Help/About dialog of Visual Studio.
   [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
   [ProvideService(typeof(SPVcGlobalDataService))]
   [PackageRegistration(UseManagedResourcesOnly = true)]
   [Guid("7a46c0dd-1b99-4da9-ab32-219964dbb73c")]
   [ProvideAutoLoad("ADFC4E64-0397-11D1-9F4E-00A0C911004F")]
   [ProvideService(typeof(SPVcBridgeServices))]

   public sealed class PVcBridgePackagePackage : Package, IPVcGlobalDataService, SPVcGlobalDataService
   {
      private PVcBridgeServicesLocal m_bridgeServicesLocal;
      private List<ScreenInfo> m_ScreenList;

      private class ScreenInfo
      {
         public ScreenInfo(int id, string name, uint number)
         {
            Id     = id;
            Name   = name;
            Number = number;
         }

         public int Id { get; set; }

         public string Name { get; set; }

         public uint Number { get; set; }

         public string DisplayName
         {
            get
            {
               // Number 3 with Name "Main" gives "3 - Main".
               return Number.ToString() + " - " + Name;
            }
         }
      }

      /// <summary>
      /// Default constructor of the package.
      /// Inside this method you can place any initialization code that does not require
      /// any Visual Studio service because at this point the package object is created but
      /// not sited yet inside Visual Studio environment. The place to do all the other
      /// initialization is the Initialize method.
      /// </summary>
      public PVcBridgePackagePackage()
      {
         // Created once here and handed out by CreateService, so every SPVcBridgeServicesLocal
         // request gets this same instance.
         m_bridgeServicesLocal = new PVcBridgeServicesLocal(this);
         Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

         // Proffer the services.
         var serviceContainer = this as IServiceContainer;
         ServiceCreatorCallback callback = CreateService;
         // The true flag promotes these two services to the shell, so other packages can reach
         // them. SPVcBridgeServicesLocal is not promoted and is only reachable through this
         // package.
         serviceContainer.AddService(typeof(SPVcBridgeServices), callback, true);
         serviceContainer.AddService(typeof(SPVcGlobalDataService), callback, true);
         serviceContainer.AddService(typeof(SPVcBridgeServicesLocal), callback); 
      }

      /////////////////////////////////////////////////////////////////////////////
      // Overriden Package Implementation

      #region Package Members

      /// <summary>
      /// Initialization of the package; this method is called right after the package
      /// is sited, so this is the place where you can put all the initialization code
      /// that rely on services provided by VisualStudio.
      /// </summary>
      protected override void Initialize()
      {
         Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
         base.Initialize();

         // Runs before StartBridge so leftover MvRTE processes and cache folders are gone before
         // the new bridge starts.
         CleanupZombieObjects(); //to eliminate MvRTE processes and Cache files, if found

         //Start bridge on package start up - not in OpenOrCreateApplication()
         var bridgeLocalServices = GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;
         // Without the local service the bridge is not started and no screen events are
         // subscribed. The screen list is then only refreshed when it is empty.
         if (bridgeLocalServices == null)
         {
            return;
         }

         bridgeLocalServices.StartBridge();

         IPVcEventPublisher eventPublisher =
            GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;

         var handler =
            new EventHandler<ScreenEventArgs>(
               OnScreenNameChanged);
         eventPublisher.SubscribePVcScreenManagerEvent(PVcScreenManagerEventType.OnScreenNameChanged, handler);

         // Reusing the variable is fine, because each assignment makes a new delegate and the
         // earlier subscriptions keep theirs.
         handler = OnScreenNumberChanged;
         eventPublisher.SubscribePVcScreenManagerEvent(PVcScreenManagerEventType.OnScreenNumberChanged, handler);
 
         handler = OnScreenAdded;
         eventPublisher.SubscribePVcScreenManagerEvent(PVcScreenManagerEventType.OnScreenAdded, handler);

         handler = OnScreenDeleted;
         eventPublisher.SubscribePVcScreenManagerEvent(PVcScreenManagerEventType.OnScreenDeleted, handler);

      }

      /// <summary>
      /// Clean up MvRTE zombies
      /// </summary>
      private void CleanupZombieObjects()
      {
         // Any failure, such as access denied on Kill or a locked file, silently ends the rest of
         // the cleanup. Whatever was already killed or deleted stays that way.
         try
         {
            Process[] aProcess = Process.GetProcessesByName("MvRTE");
            Process[] aProcesses = Process.GetProcessesByName("DesignStationShell");
            Process[] aProcesses2 = Process.GetProcessesByName("CCW.Shell");

            // Cleanup runs only when exactly one DesignStationShell or exactly one CCW.Shell
            // process exists. With none or several of both, nothing is killed or deleted.
            if (aProcesses.Length == 1 || aProcesses2.Length == 1) // Check to ensure that Design Station is not running and no CCW processes are running
            {
               foreach (Process process in aProcess)
               {
                  process.Kill();
                  // Waits up to 5 seconds per process so its handles on cache files are released
                  // before the deletes below.
                  process.WaitForExit(5000);
               }

               DirectoryInfo dirInfo;

               //Remove all cache files
               dirInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
               foreach (DirectoryInfo dir in dirInfo.GetDirectories())
               {
                  // Matches "CHMI_" plus exactly two digits, e.g. CHMI_07, but not CHMI_7 or
                  // CHMI_123.
                  if (Regex.IsMatch(dir.Name, @"^(?:CHMI_)(?:\d\d)$"))
                  {
                     dir.GetFiles().ToList().ForEach(x => x.Delete());
                     dir.Delete(true);
                  }
               }

               // Only files directly under www\Cache are deleted; subfolders are kept.
               dirInfo = new DirectoryInfo(SystemInfo.GetInstallFolder() + @"\www\Cache");
               dirInfo.GetFiles().ToList().ForEach(x => x.Delete());
            }
         }
         catch (System.Exception)
         {
         }
      }

      /// <summary>
      /// Overridden Package Implementation
      /// #region Package Members
      /// Dispose off all the resources held by the bridge package.
      /// </summary>
      /// <param name="disposing">
      /// A value indicating whether the object disposes managed resources.
      /// </param>
      protected override void Dispose(bool disposing)
      {
         try
         {
            if (disposing)
            {
               var bridgeLocalServices = GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;
               if (null == bridgeLocalServices)
               {
                  // base.Dispose still runs through the finally block on this early return.
                  return;
               }

               // The bridge is shut down before cleanup, so any MvRTE process it leaves behind is
               // killed afterwards.
               bridgeLocalServices.ShutdownBridge();

               CleanupZombieObjects(); // Clean up processes and cache if found
            }
         }
         finally
         {
            base.Dispose(disposing);
         }
      }

      /// <summary>
      /// Called by the Visual Studio environment for any service we have proffered.
      /// </summary>
      private object CreateService(IServiceContainer container, Type serviceType)
      {
         // Only requests coming through this package's own container are served.
         if (container != this)
         {
            Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
            return null;
         }
         if (typeof(SPVcBridgeServices) == serviceType)
         {
            return new PVcBridgeServices(this);
         }
         else if (typeof(SPVcBridgeServicesLocal) == serviceType)
         {
            return m_bridgeServicesLocal;
         }
         else if (typeof(SPVcGlobalDataService) == serviceType)
         {
            // The package itself implements the global data service.
            return this;
         }

         Trace.WriteLine("ServicesPackage.CreateService called for an unknown service type.");
         return null;
      }


      #endregion Package Members

      #region IPVcGlobalDataService

      #region Implementation

      #region public Methods

      /// <summary>
      /// Initializes the GlobalDataService when package is loaded and the data is not up to date.
      /// </summary>
      public void InitializeGlobalDataService() //On package startup
      {
        // Rebuilds the list from the screen manager and discards changes made by the event
        // handlers.
        GetScreenInfoList();
      }

      /// <summary>
      /// Get the list of fonts which are available on the PC.
      /// </summary>
      /// <param name="fontList">The list of available fonts</param>
      public void GetFontList(out List<string> fontList)
      {
         var sysInfoManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSystemInfo;
         sysInfoManager.GetFontList(out fontList);
      }

      /// <summary>
      /// Get the display name of the screen with the supplied screen number.
      /// </summary>
      /// <param name="screenNum">Number of a screen item in the application</param>
      /// <returns>Display name of the screen for the supplied screen number</returns>
      public string GetScreenDisplayName(uint screenNum)
      {
         // If no screen has the number, the result is an empty string. With duplicate numbers the
         // first one in the list wins.
         var displayName = string.Empty;
         UpdateScreenInfoList();
         foreach (var screenInfo in m_ScreenList)
         {
            if (screenInfo.Number == screenNum)
            {
               displayName = screenInfo.DisplayName;
               break;
            }
         }
         return displayName;
      }

      /// <summary>
      /// Get the list of screen numbers in the application.
      /// </summary>
      /// <param name="screenNumList">list of screen numbers in the application</param>
      public void GetScreenNumberList(out List<uint> screenNumList)
      {
         // Always a new list, which is empty when the application has no screens.
         screenNumList = new List<uint>();
         UpdateScreenInfoList();
         foreach (var screenInfo in m_ScreenList)
         {
            screenNumList.Add(screenInfo.Number);
         }
      }

      /// <summary>
      /// Get the list of tag names in the application.
      /// </summary>
      /// <param name="tagList">list of tag names in the application</param>
      public void GetTagList(out List<string> tagList)
      {
         var tagManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
         tagManager.GetAllTagNames(out tagList);
      }

      /// <summary>
      /// Get a list of all the access rights(security codes) in the application.
      /// </summary>
      /// <param name="rightList">list of access rights in the application</param>
      public void GetAccessRightList(out List<string> rightList)
      {
         IPVcSecurityManager securityManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSecurityManager;
         // The list is created first because it is passed by ref to the security manager.
         rightList = new List<string>();
         securityManager.GetRightList(ref rightList);
      }

      /// <summary>
      /// Get the list of System images available in the application.
      /// </summary>
      /// <param name="imageList">list of image file names in the application</param>
      public void GetSystemImageList(out List<string> imageList)
      {
         IPVcSystemInfo  sysInfoManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSystemInfo;
         sysInfoManager.GetSystemImageList(out imageList);
      }

      /// <summary>
      /// Get the list of Application images available in the application.
      /// </summary>
      /// <param name="imageList">list of image file names in the application</param>
      public void GetAppImageList(out List<string> imageList)
      {
         IPVcSystemInfo sysInfoManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSystemInfo;
         sysInfoManager.GetAppImageList(out imageList);
      }

      /// <summary>
      /// Get the user application set in the path
      /// </summary>
      /// <param name="applicationName">application name</param>
      public void GetApplicationName(out string applicationName)
      {
         IPVcApplicationManager appManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
         appManager.GetApplicationName(out applicationName);
      }

      /// <summary>
      /// Get the image thumbnail given image name.
      /// </summary>
      /// <param name="imageName">image name</param>
      /// <param name="imagePath">image path</param>
      /// <returns>true for success, otherwise false</returns>
      public bool GetImageThumbnail(string imageName, out string imagePath)
      {
         IPVcApplicationManager appManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
         return appManager.GetImageThumbnail(imageName, out imagePath);
      }

      /// <summary>
      /// GlobalDataService calls this API to check whether the current application is valid
      /// </summary>
      /// <param name="isValid">whether the current application is valid</param>
      public bool IsApplicationValid(out bool isValid)
      {
         var result = false;
         isValid = false;

         // isValid stays false whenever this returns early: no project service, no open
         // application, or no application manager.
         IPVcPrjOrgService prjService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
         if (prjService == null)
         {
            return false;
         }

         bool isOpen = prjService.IsApplicationOpen();
         if (!isOpen)
         {
            return false;
         }

         IPVcApplicationManager appManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
         if (appManager == null)
         {
            return false;
         }

         result = appManager.IsApplicationValid(out isValid);
         return result;
      }

      /// <summary>
      /// Get the MvRTE Process Number
      /// </summary>
      /// <returns>Returns Process Number</returns>
      public int GetMvRTEProcessNumber()
      {
         IPVcSystemInfo sysInfo = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSystemInfo;

         return sysInfo.GetMvRTEProcessNumber();
      }

      /// <summary>
      /// Get the platform series of the currently opened application.
      /// </summary>
      /// <returns>Returns True if the series was read, otherwise False</returns>
      public bool GetCurrentApplicationSeries(ref int CurrentAppSeries)
      {
         bool IsOptoApp = false;
         // Any exception here, including a missing service or application info, yields series 0
         // and false.
         try
         {
            IPVcPrjOrgService prjService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            ApplicationInfo currentAppInfo = null;
            prjService.GetCurrentApplicationInfo(out currentAppInfo);
            CurrentAppSeries = currentAppInfo.PlatformInfo.Series;
            IsOptoApp = true;
         }
         catch (Exception Ex)
         {
            CurrentAppSeries = 0;
            Trace.WriteLine("Exception at GetCurrentApplicationSeries" + Ex.Message);
         }
         return IsOptoApp;
      }

      #endregion public Methods

      #region private methods

      /// <summary>
      /// Get the updated list of screens in the application
      /// </summary>
      private void GetScreenInfoList()
      {
         // The list is cleared in place rather than replaced.
         if (m_ScreenList == null)
         {
            m_ScreenList = new List<ScreenInfo>();
         }
         else
         {
            m_ScreenList.Clear();
         }

         bool rtnVal;
         IPVcScreenManager screenManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
         List<Device> screenList;
         screenManager.GetScreens(out screenList);
         string name;
         int num;
         foreach (Device item in screenList)
         {
            rtnVal = screenManager.GetScreen(item.Id, out name, out num);
            
            if (!rtnVal)
            {
               // The first failed GetScreen ends the scan. Screens read before it are kept and the
               // rest are left out.
               break;
            }

            // Only devices of type "IMvScreen" are listed.
            if (item.DeviceType == "IMvScreen")
            {
                // The cast is unchecked, so a negative number wraps, e.g. -1 becomes 4294967295.
                m_ScreenList.Add(new ScreenInfo(item.Id, name, (uint)num));
            }
         }
      }

      /// <summary>
      /// Update the list of screens
      /// </summary>
      private void UpdateScreenInfoList()
      {
         // The list is reloaded only when it is missing or empty. Otherwise the screen event
         // handlers are what keep it current. An application with no screens is re-queried on
         // every call.
         if (m_ScreenList == null)
         {
            GetScreenInfoList();
            return;
         }

         if (m_ScreenList.Count == 0)
         {
            GetScreenInfoList();
            return;
         }
         return;
      }

      private void OnScreenNumberChanged(object sender, ScreenEventArgs args)
      {
         if (m_ScreenList != null)
         {
            // Every entry with the matching Id is updated. If the list is not loaded yet, nothing
            // changes and the next load reads current data.
            var screens = m_ScreenList.Where(screen => screen.Id == args.Id);
            foreach (var screen in screens)
            {
               screen.Number = (uint)args.Number;
            }
         }
         return;
      }

      private void OnScreenNameChanged(object sender, ScreenEventArgs args)
      {
         if (m_ScreenList != null)
         {
            var screens = m_ScreenList.Where(screen => screen.Id == args.Id);
            foreach (var screen in screens)
            {
               screen.Name = args.Name;
            }
         }
         return;
      }

      private void OnScreenAdded(object sender, ScreenEventArgs args)
      {
         // When the list is not loaded, the added screen is picked up on the next full load
         // instead.
         if (m_ScreenList != null)
         {
            IPVcScreenManager screenManager = GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
            string name;
            int num;
            screenManager.GetScreen(args.Id, out name, out num);
            m_ScreenList.Add(new ScreenInfo(args.Id, name, (uint)num));
         }
      }

      private void OnScreenDeleted(object sender, ScreenEventArgs args)
      {
         try
         {
            if (m_ScreenList != null)
            {
               // Removes every entry with that Id. No match is a no-op.
               m_ScreenList.RemoveAll(Screenitem => Screenitem.Id == args.Id);
            }
         }
         catch (Exception Ex)
         {
            Trace.WriteLine("OnScreenDeleted Method: " + Ex.Message);
            Trace.WriteLine(Ex.StackTrace);
         }
      }

      #endregion private methods

      #endregion Implementation

      #endregion IPVcGlobalDataService
   }
}
