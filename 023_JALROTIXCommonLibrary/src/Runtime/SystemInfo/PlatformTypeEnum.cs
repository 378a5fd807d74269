using System.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.SystemInfo
{
    /// <summary>
    /// Kind of target a PVc application runs on: a terminal model or a runtime platform.
    /// </summary>
    public enum PlatformTypeEnum
    {
        /// <summary>
        /// Undefined must stay 0, the enum's default. The other members take consecutive implicit
        /// values, so inserting or reordering one renumbers everything after it.
        /// </summary>
        Undefined = 0,
        WebPlatform,
        DotNetPlatformWPF,
        DotNetPlatform4,
        DotNetPlatformWinForm,
        WindowsCE2005Platform,
        WindowsCE2013Platform,
        eQute,
        NativeWindowsCEPlatform_DX1DARGB565,
        NativeWindowsCEPlatform_VGARGB565,
        NativeWindowsCEPlatform_VGARGB8888,
        QNXPlatformRGB565,
        CCWPlatformAlbTwoCatalog,
        CCWPlatformPersistentMicro,
        CCWPlatformRSGoCatalog,
        /// <summary>
        /// Description carries the hyphenated model text, which an identifier cannot spell.
        /// </summary>
        [Description("2711R-T10T")] PVc_2711R_T10T,
        [Description("2711R-T7T")] PVc_2711R_T7T,
        [Description("2711R-T4T")] PVc_2711R_T4T,
        [Description("2711C-T10C")] PVc_2711C_T10C,
        [Description("2711C-T6C")] PVc_2711C_T6C,
        [Description("2711C-T6T")] PVc_2711C_T6T,
        [Description("2711C-T6M")] PVc_2711C_T6M,
        [Description("2711C-T4T")] PVc_2711C_T4T,
        [Description("2711C-T3M")] PVc_2711C_T3M,
        [Description("2711C-K3M")] PVc_2711C_K3M,
        [Description("2711C-K2M")] PVc_2711C_K2M,
        [Description("2711C-F2M")] PVc_2711C_F2M,
    }
}
