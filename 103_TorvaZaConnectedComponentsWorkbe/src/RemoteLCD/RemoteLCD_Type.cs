using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.RemoteLCD
{
    /// <summary>
    /// This is a list of RemoteLCD Series
    /// </summary>
    public enum RemoteLCD_Series
    {
        SER_A = 0,
        SER_B = 1,
        SER_C = 2
    }

    /// <summary>
    /// This is a list of RemoteLCD Revisions
    /// </summary>
    public enum RemoteLCD_Revision
    {
        REV_A = 0,
        REV_B = 1,
        REV_C = 2
    }

    /// <summary>
   /// This is a list of RemoteLCD Controller Connection Status
   /// </summary>
    public enum RemoteLCD_ConnectionStatus
    {
        NOT_PRESENT = 0,
        PRESENT_NOT_CONNECTED = 1,
        CONNECTED = 2,
        // Added for 136: its name for the not-connected status.
        NotConnected = PRESENT_NOT_CONNECTED,
    }

    /// <summary>
    /// This is a list of RemoteLCD Type
    /// </summary>
    public enum RemoteLCD_Type
    {
        /// <summary>
        /// Zero means no remote display is configured, so a zero-filled default reads as not
        /// configured.
        /// </summary>
        Type_NotConfigured = 0,
        Type_2080_REMLCDC = 1
    }

    /// <summary>
    /// This is a list of RemoteLCD Display Mode
    /// </summary>
    public enum RemoteLCD_DisplayMode
    {
        NORMAL = 0,
        USER = 1
    }//RemoteLCD_DisplayMode

    /// <summary>
    /// This is a list of RemoteLCD Backlight Mode
    /// </summary>
    public enum RemoteLCD_BacklightMode
    {
        ALWAYS_OFF = 0,
        ON_FOR_TIME = 1,
        ALWAYS_ON = 2
    }//RemoteLCD_BacklightMode

    /// <summary>
    /// This is a list of RemoteLCD Backlight Color
    /// </summary>
    public enum RemoteLCD_BacklightColor
    {
        WHITE = 0,
        BLUE = 1,
        RED = 2,
        GREEN = 3
    }//RemoteLCD_BacklightColor

    /// <summary>
    /// This is a list of RemoteLCD CBM font
    /// </summary>
    public enum RemoteLCD_CBM_FONT
    {
        Default = 0,
        Small = 1,
        Large = 2,
        ExtraLarge = 3,
        // Added for 136: Ecclarge takes the extra-large length (136 RemoteLCDValidator); Font2 names font code 2.
        Ecclarge = ExtraLarge,
        Font2 = Large,
    }//RemoteLCD_CBM_FONT


    /// <summary>
    /// This is a list of RemoteLCD PBUTTON
    /// </summary>
    public enum RemoteLCD_P_BUTTON
    {
        DeActivate = 0,
        Activate = 1
    }//RemoteLCD_P_BUTTON

}
