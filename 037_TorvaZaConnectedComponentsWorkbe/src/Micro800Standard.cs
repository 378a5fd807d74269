using System;
using System.Runtime.InteropServices;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// MCU Pipe-supplied class containing common vendor-specific logic and namespace wide constants
    /// </summary>
    [Serializable,  ClassInterface(ClassInterfaceType.None)]        
    public sealed class Micro800Standard
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public Micro800Standard()
        {
        }
        #endregion

        #region Enumerations
        /// <summary>
        /// Controller Modes
        /// </summary>
        public enum eControllerModes
        {
            /// <summary>
            /// Used only for downloading PLC project from IDE to controller 
            /// </summary>
            Download = 0,

            /// <summary>
            /// It is a pseudo mode which is used by the IDE to transition the device from Download mode to Program/Run mode, which are the operative modes.
            /// </summary>
            Ready = 1,

            /// <summary>
            /// Run Mode is a PLC operative mode
            /// </summary>
            Run = 2,

            /// <summary>
            /// Program Mode is a PLC operative mode
            /// </summary>
            Program = 3,
        }
        #endregion

        #region Constants
        /// <summary>
        /// Indicates the CPRO version where CCW transitioned from using the server (publisher) to ordinary OPC communications
        /// </summary>
        public static readonly int CommunicationAccessStartVersion = 8;
        #endregion
    }
}
