using System;

namespace JALROTIX.CommonLibrary.Runtime.SystemInfo
{
    /// <summary>
    /// Enum holding Screen Mode
    /// </summary>
    public enum PlatformOrientation
    {
        Portrait,

        Landscape,

        POR_PORTRAIT = Portrait,

        POR_LANDSCAPE = Landscape
    }

    /// <summary>
    /// Holds the system capabilities values
    /// </summary>
    public struct PLATFORMCAPABILITIES
    {
        /// <summary>
        /// These are plain fields, so a default struct has every capability set to false. Any flag
        /// left out of an initialiser is false.
        /// </summary>
        public bool SupportsEthernet;
        public bool SupportsColors;
        public bool SupportsOrientation;
        public bool SupportsRichSymbols;
        public bool SupportsAnimation;
        public bool SupportsFenleRo;
    }
}
