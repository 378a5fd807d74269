namespace JALROTIX.PVcScreenEditorPackage
{
    using System;
    using JALROTIX.PanelDeviceLibrary.MetaObjects;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// The diagnostics screen (number 1001): a screen whose meta object is a
    /// DiagnosticsMetaObject (display phantom on the other screens).
    /// </summary>
    public class DiagnosticsDevice : ScreenDevice
    {
        public DiagnosticsDevice(IServiceProvider sp, ScreenEditor screenEditor)
            : base(sp, screenEditor)
        {
        }

        public override bool Create(int devId)
        {
            return CreateSpecialScreen(this, new DiagnosticsMetaObject(this), devId);
        }

        /// <summary>Reads the screen into its meta object and builds its devices, as ScreenDevice.Create does.</summary>
        internal static bool CreateSpecialScreen(ScreenDevice screen, ScreenMetaObject metaObject, int devId)
        {
            try
            {
                IPVcScreenManager screenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
                if (screenManager == null)
                {
                    return false;
                }
                metaObject.Id = devId;
                metaObject.SetDeviceDataService(screen);
                screen.m_ScreenMetaObject = metaObject;
                screenManager.GetScreen(devId, ref screen.m_ScreenMetaObject);
                return screen.InitScreen();
            }
            catch (Exception)
            {
            }
            return false;
        }
    }

    /// <summary>
    /// The alarm banner screen (number 1002): a screen whose meta object is an
    /// AlarmBannerMetaObject (display phantom on the other screens).
    /// </summary>
    public class AlarmBannerDevice : ScreenDevice
    {
        public AlarmBannerDevice(IServiceProvider sp, ScreenEditor screenEditor)
            : base(sp, screenEditor)
        {
        }

        public override bool Create(int devId)
        {
            return DiagnosticsDevice.CreateSpecialScreen(this, new AlarmBannerMetaObject(this), devId);
        }
    }
}
